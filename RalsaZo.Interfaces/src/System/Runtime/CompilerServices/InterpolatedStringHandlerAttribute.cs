using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates which type is used to handle an interpolated string when an interpolated string handler is involved.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class InterpolatedStringHandlerAttribute : Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="InterpolatedStringHandlerAttribute" /> class.</summary>
        /// <remarks>This constructor should not be used. The compiler must provide parameters that a call to this constructor would have.</remarks>
        public InterpolatedStringHandlerAttribute() { }
    }
}
