using System;
using System.Runtime.InteropServices;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// CURLOPT_WRITEFUNCTION / CURLOPT_HEADERFUNCTION callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate UIntPtr DataHandler(IntPtr data, UIntPtr size, UIntPtr nmemb, IntPtr userData);

    /// <summary>
    /// CURLOPT_DEBUGFUNCTION callback.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int DebugHandler(IntPtr handle, int infoType, IntPtr data, UIntPtr size, IntPtr userData);
}
