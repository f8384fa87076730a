using System;
using System.Runtime.InteropServices;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// The shim's struct curlresponse (native/curlshim.c), as safe_curlresponse returns it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CURLNativeResponse
    {
        public CURLCode CURLPerformCode;
        public Int64 HttpStatusCode;
        public IntPtr ResponseStreamPtr;
        public IntPtr HeadersStreamPtr;
        public IntPtr DebugStreamPtr;
    }
}
