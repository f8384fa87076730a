using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace System.Runtime.CompilerServices;

/// <summary>
/// Indicates that the attributed type is to be used as an interpolated string handler.
/// </summary>
[AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Struct,
    Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class InterpolatedStringHandlerAttribute : Attribute
{
}
