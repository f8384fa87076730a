namespace System.Runtime.CompilerServices;

/// <summary>
/// Specifies the priority of a member during overload resolution.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal sealed class OverloadResolutionPriorityAttribute : Attribute
{
    /// <summary>
    /// Candidates with a higher priority are chosen first during overload resolution; the default
    /// is zero.
    /// </summary>
    public OverloadResolutionPriorityAttribute(int priority) => Priority = priority;

    public int Priority { get; }
}
