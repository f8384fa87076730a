using System;
using System.Runtime.InteropServices;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// The shim's struct memorystruct (native/curlshim.c).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CURLNativeMemoryStream
    {
        public IntPtr DataPointer;
        public UInt32 Size;
    }
}
