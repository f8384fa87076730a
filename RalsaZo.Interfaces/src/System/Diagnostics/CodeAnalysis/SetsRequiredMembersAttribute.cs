namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Indicates that the specified constructor sets all required members for the current type,
    /// and callers do not need to set any required members themselves.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    internal sealed class SetsRequiredMembersAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SetsRequiredMembersAttribute"/> class.
        /// </summary>
        public SetsRequiredMembersAttribute() { }
    }
}
