namespace System.Runtime.CompilerServices;

/// <summary>
/// Specifies that a type has required members or that a member is required.
/// </summary>
/// <seealso href="https://github.com/dotnet/csharplang/issues/5811"/>
/// <seealso href="https://github.com/dotnet/csharplang/blob/main/proposals/csharp-11.0/required-members.md"/>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal sealed class RequiredMemberAttribute : Attribute
{
}
