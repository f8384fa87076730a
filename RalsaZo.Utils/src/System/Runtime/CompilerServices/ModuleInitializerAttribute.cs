/*
 * Defines internally the method attribute that makes the compiler run a method when the module
 * initializes.
 */
using System;

namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Method, Inherited = false)]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal sealed class ModuleInitializerAttribute : Attribute
{
    public ModuleInitializerAttribute()
    {
    }
}
