namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Indicates that the specified method sets all required members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class SetsRequiredMembersAttribute : Attribute
    {
    }
}
