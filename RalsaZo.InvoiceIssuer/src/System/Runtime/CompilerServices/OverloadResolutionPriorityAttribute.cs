using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace System.Runtime.CompilerServices;

/// <summary>
/// Specifies that a method that would otherwise be considered ambiguous with another method,
/// should be prioritized higher than the other method.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class OverloadResolutionPriorityAttribute : Attribute
{
    /// <summary>
    /// Initializes an instance of the <see cref="OverloadResolutionPriorityAttribute"/> with the specified priority.
    /// </summary>
    /// <param name="priority">The priority of the attributed member. Higher numbers are prioritized, lower numbers are deprioritized. Default is 0.</param>
    public OverloadResolutionPriorityAttribute(int priority)
    {
        // Higher values win overload resolution among otherwise ambiguous candidates; 0 is the
        // default for members without the attribute.
        Priority = priority;
    }

    /// <summary>
    /// The priority of the member.
    /// </summary>
    public int Priority { get; }
}
