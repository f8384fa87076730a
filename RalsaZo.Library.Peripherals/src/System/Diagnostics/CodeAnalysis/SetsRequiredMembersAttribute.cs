#nullable enable
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Indicates that a constructor sets all required members for the containing type.
    /// </summary>
    /// <seealso href="https://github.com/dotnet/csharplang/issues/5811"/>
    /// <seealso href="https://github.com/dotnet/csharplang/blob/main/proposals/csharp-11.0/required-members.md"/>
    [AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class SetsRequiredMembersAttribute : Attribute
    {
    }
}
