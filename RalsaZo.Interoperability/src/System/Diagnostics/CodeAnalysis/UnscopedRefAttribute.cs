namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Used to indicate to the compiler that a <see langword="ref" /> or <c>in</c> parameter, or a <see langword="ref" /> return value can escape the current method.
    /// </summary>
    /// <remarks>
    /// Should only be used as a last resort when normal ref semantics cannot be used.
    /// </remarks>
    /// <example>
    /// <code>
    /// ref int M1([UnscopedRef] ref int i) /* i can escape this method */ { ... }
    /// void M2()
    /// { 
    ///     M1(ref local); // error: this ref-escapes local out of M2, but it can't because it has a ref-safe-to-escape of local. 
    /// }	
    /// 
    /// struct MyStruct
    /// {
    ///     private int _value;
    /// 
    ///     // M has an implicit this parameter of type ref MyStruct, which ref-escapes into _value.
    ///     [UnscopedRef] public ref int M() => ref _value;
    /// }
    ///
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class UnscopedRefAttribute : Attribute
    {
    }
}
