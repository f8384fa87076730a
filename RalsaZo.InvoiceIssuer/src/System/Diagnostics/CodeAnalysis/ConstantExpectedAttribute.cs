#nullable enable

namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// Indicates that the specified method parameter expects a constant.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ConstantExpectedAttribute : Attribute
{
    /// <summary>
    /// The minimum bound of a numeric constant.
    /// </summary>
    public object? Min { get; set; }

    /// <summary>
    /// The maximum bound of a numeric constant.
    /// </summary>
    public object? Max { get; set; }
}
