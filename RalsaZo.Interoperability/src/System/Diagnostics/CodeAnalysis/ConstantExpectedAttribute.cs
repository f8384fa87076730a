namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Indicates that an argument to a method must be a constant expression.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ConstantExpectedAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the minimum bound of the expected constant.
        /// </summary>
        public object? Min { get; set; }
        /// <summary>
        /// Gets or sets the maximum bound of the expected constant.
        /// </summary>
        public object? Max { get; set; }
    }
}
