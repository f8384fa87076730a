namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Indicates that a reference may escape the scope of the method it is declared in.
    /// </summary>
    /// <remarks>This can only be applied to instance methods or properties.</remarks>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    internal sealed class UnscopedRefAttribute : Attribute;
}
