namespace System.Runtime.CompilerServices;

/// <summary>
/// Defined as internal so that code targeting .NET Standard 2.0, which does not ship this
/// attribute, can still use it.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Enum |
                AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Method,
                Inherited = false)]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal sealed class AsyncMethodBuilderAttribute : Attribute
{
    /// <summary>Initializes the <see cref="AsyncMethodBuilderAttribute"/>.</summary>
    /// <param name="builderType">The <see cref="Type"/> of the associated builder.</param>
    public AsyncMethodBuilderAttribute(Type builderType) => this.BuilderType = builderType;

    /// <summary>Gets the <see cref="Type"/> of the associated builder.</summary>
    public Type BuilderType { get; }
}
