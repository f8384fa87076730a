/*
 * Declares RequiresLocationAttribute for parameters, hidden from editor completion and excluded
 * from code coverage.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
    // Polyfill: .NET Standard 2.0 does not ship this attribute.
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class RequiresLocationAttribute : Attribute
    {
        public RequiresLocationAttribute() { }
    }
}
