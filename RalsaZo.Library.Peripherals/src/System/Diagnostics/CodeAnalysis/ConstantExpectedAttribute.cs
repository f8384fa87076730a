#nullable enable
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Indicates that the parameter expects a constant value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ConstantExpectedAttribute : Attribute
    {
        /// <summary>
        /// Min and Max are typed as object so a single attribute can carry bounds of any numeric
        /// type.
        /// </summary>
        public object? Min { get; set; }
        public object? Max { get; set; }
    }
}
