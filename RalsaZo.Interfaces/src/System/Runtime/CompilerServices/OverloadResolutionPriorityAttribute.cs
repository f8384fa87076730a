using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// This attribute is an indication to the compiler that a member should participate in overload resolution with
    /// lower priority than other overloads.
    /// This doesn't guarantee that the attributed overload will never be chosen,
    /// but instead that it will be chosen if and only if there are no other overloads that match the arguments.
    /// </summary>
    /// <remarks>
    /// Initializes an instance of <see cref="OverloadResolutionPriorityAttribute"/>.
    /// </remarks>
    /// <param name="priority">
    /// Overloads may be given a priority. If an overload has a higher priority, then it will be preferred over overloads of
    /// lower priority (including the default priority of 0).
    /// A negative priority may also be given to an overload to indicate that it should be considered after other overloads
    /// with a default priority of 0, but still can be chosen if all other overloads fail to match.
    /// </param>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute(int priority) : Attribute
    {
        /// <summary>The priority of the attributed member. Higher numbers are prioritized, lower numbers are deprioritized. 0 is the default if no attribute is present.</summary>
        public int Priority { get; } = priority;
    }
}
