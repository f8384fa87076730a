namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>Indicates that the specified method parameter expects a constant.</summary>
    /// <remarks>
    /// Initializes a new instance of the <see cref="ConstantExpectedAttribute"/> class.
    /// </remarks>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    internal sealed class ConstantExpectedAttribute : Attribute
    {
        /// <summary>Gets or sets the minimum bounds of the expected constant.</summary>
        public object? Min { get; set; }

        /// <summary>Gets or sets the maximum bounds of the expected constant.</summary>
        public object? Max { get; set; }
    }
}
