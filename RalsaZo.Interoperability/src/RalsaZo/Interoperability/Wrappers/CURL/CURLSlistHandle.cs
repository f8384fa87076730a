/*
 * Wraps a libcurl string-list pointer in a SafeHandle, treats a zero pointer as invalid, and frees
 * the list through CURLLibrary.SListFreeAll.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    public class CURLSlistHandle : SafeHandle
    {
        private CURLSlistHandle() : base(IntPtr.Zero, false) { }
        
        public override bool IsInvalid
        {
            get
            {
                return this.handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Each access builds a new instance that holds a zero pointer.
        /// </summary>
        public static CURLSlistHandle Null { get { return new CURLSlistHandle(); } }

        override protected bool ReleaseHandle()
        {
            CURLLibrary.SListFreeAll(this);
            return true;
        }
    }
}
