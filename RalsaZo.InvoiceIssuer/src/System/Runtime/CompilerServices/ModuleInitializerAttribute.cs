using System.Diagnostics.CodeAnalysis;

#nullable enable

namespace System.Runtime.CompilerServices;

/// <summary>
/// Used to indicate to the compiler that a method should be called
/// in its containing module's initializer.
/// </summary>
/// <remarks>
/// <para>
/// When one or more valid methods are annotated with this attribute, the compiler will emit a module initializer which calls
/// each of the annotated methods.
/// </para>
/// <para>
/// A valid method is one which:
/// <list type="bullet">
/// <item><description>Is static</description></item>
/// <item><description>Is non-generic</description></item>
/// <item><description>Is non-virtual</description></item>
/// <item><description>Has no parameters</description></item>
/// <item><description>Returns <see langword="void"/></description></item>
/// <item><description>Is not a local function</description></item>
/// <item><description>Is accessible from the enclosing module (i.e. it is declared <see langword="internal"/> or <see langword="public"/>)</description></item>
/// </list>
/// </para>
/// </remarks>
[AttributeUsage(AttributeTargets.Method, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ModuleInitializerAttribute : Attribute
{
}
