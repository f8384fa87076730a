/*
 * Wraps a native libcurl easy handle in a SafeHandle, treats a zero pointer as invalid, and passes
 * the handle to CURLLibrary.Cleanup on release.
 */
using System;
using System.Runtime.InteropServices;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    /// <summary>
    /// A libcurl easy handle (CURL *), as curl_easy_init returns it.
    /// </summary>
    public class CURLEasyHandle : SafeHandle
    {
        /// <summary>
        /// Parameterless for interop marshaling, which fills in the pointer when a native call
        /// returns this type.
        /// </summary>
        private CURLEasyHandle() : base(IntPtr.Zero, false) { }

        public override bool IsInvalid
        {
            get
            {
                return this.handle == IntPtr.Zero;
            }
        }

        override protected bool ReleaseHandle()
        {
            CURLLibrary.Cleanup(this);
            return true;
        }
    }
}
