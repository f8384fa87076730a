/*
 * Defines internally the parameter attribute that marks arguments expected to be constants, with
 * optional untyped Min and Max bounds.
 */
using System;

namespace System.Diagnostics.CodeAnalysis;

[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
[ExcludeFromCodeCoverage]
internal sealed class ConstantExpectedAttribute : Attribute
{
#pragma warning disable CA1019 // Define accessors for attribute arguments
    public object? Min { get; set; }
    public object? Max { get; set; }
#pragma warning restore CA1019
}
