using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates the priority of a member. This member is preferred when there is
    /// an ambiguous call between it and other members with other priorities. The
    /// priority defaults to 0. Higher priorities are preferred.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Method,
                    AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class OverloadResolutionPriorityAttribute(int priority) : Attribute
    {
        /// <summary>
        /// Gets the priority of attributed member relative to other overloads.
        /// </summary>
        public int Priority => priority;
    }
}
