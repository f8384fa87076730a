#nullable enable

namespace System.Diagnostics.CodeAnalysis;

/// <summary>Specifies that an output can be null even if its corresponding type disallows it.</summary>
[AttributeUsage(
    AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue,
    Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class MaybeNullAttribute : Attribute { }
