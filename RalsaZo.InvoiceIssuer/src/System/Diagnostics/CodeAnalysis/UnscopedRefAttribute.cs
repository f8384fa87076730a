#nullable enable

namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// Used to indicate a byref escapes and is not scoped.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property,
                AllowMultiple = false, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class UnscopedRefAttribute : Attribute
{
}
