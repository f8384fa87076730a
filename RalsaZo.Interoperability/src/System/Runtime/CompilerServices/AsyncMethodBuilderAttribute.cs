using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates the type of the async method builder that should be used by a language compiler to
    /// build the attributed async method or to build the attributed type when used as the return type
    /// of an async method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Method |
                    AttributeTargets.Interface | AttributeTargets.Struct,
                    Inherited = false, AllowMultiple = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class AsyncMethodBuilderAttribute(Type builderType) : Attribute
    {
        /// <summary>
        /// Gets the <see cref="System.Type"/> of the associated builder.
        /// </summary>
        public Type BuilderType => builderType;
    }
}
