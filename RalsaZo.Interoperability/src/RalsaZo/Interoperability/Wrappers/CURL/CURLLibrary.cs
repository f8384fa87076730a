/*
 * Binds libcurl's easy-handle and string-list functions, plus helper exports from the same bundled
 * native file, and wraps some of them in thin static helpers. The static constructor runs
 * curl_global_init before the class is first used, so callers can go straight to Initialize and
 * SetOption. Header lists are started with SListCreate, extended with SListAppend and released
 * with SListFreeAll. GetCURLResponse returns an unmanaged block that CURLResponse copies out and
 * later frees with safe_curlresponse_free. Cleanup, SListFreeAll and the global init swallow any
 * exception from the native side.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace RalsaZo.Interoperability.Wrappers.CURL
{
    internal static class CURLLibrary
    {
        /// <summary>
        /// Every import resolves against this one file name, so the file must be loadable from the
        /// process's DLL search path when the first call is made.
        /// </summary>
        private const string CURL_LIBRARY = "RalsaZo.Interoperability.Library.CURL.dll";

        #region CURL Library Functions Imports

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern IntPtr curl_version();

        /// <summary>
        /// Strings sent to imports that set no CharSet are marshalled as ANSI, which is the C#
        /// DllImport default.
        /// </summary>
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLEngineLoadStatus enable_engine(string pkcs11Path, string modulePath, string engineName);
        
        /// <summary>
        /// The default argument selects all global init flags, and the static constructor passes
        /// the same value explicitly.
        /// </summary>
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_global_init(CURLGlobal flags = CURLGlobal.ALL);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void curl_global_cleanup();

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLEasyHandle curl_easy_init();

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void curl_easy_cleanup(CURLEasyHandle handle);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        [HandleProcessCorruptedStateExceptions]
        internal static extern CURLCode curl_easy_perform(CURLEasyHandle handle);
        
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void curl_easy_reset(CURLEasyHandle handle);

        /// <summary>
        /// curl_easy_setopt is variadic in C, so each overload fixes one type for the third
        /// argument. The caller must pick the overload that matches what the option expects: an
        /// integer, a string, a pointer, a list, a callback or a file.
        /// </summary>
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_setopt(CURLEasyHandle handle, CURLOption curlOption, int value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CURLCode curl_easy_setopt(CURLEasyHandle handle, CURLOption curlOption, string value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_setopt(CURLEasyHandle handle, CURLOption curlOption, IntPtr value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_setopt(CURLEasyHandle handle, CURLOption curlOption, CURLEasyHandle value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_setopt(CURLEasyHandle handle, CURLOption curlOption, CURLSlistHandle value);

        /// <summary>
        /// A delegate passed as a callback must stay referenced by the caller for as long as the
        /// handle may call it, or the garbage collector can reclaim the native thunk.
        /// </summary>
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_setopt(CURLEasyHandle handle, CURLOption curlOption, DataHandler value);


        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_setopt(CURLEasyHandle handle, CURLOption curlOption, DebugHandler value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_setopt(CURLEasyHandle handle, CURLOption curlOption, SafeFileHandle value);

        /// <summary>
        /// The getinfo overloads likewise fix the type of the out slot, and that type must match
        /// the width the native side writes. GetInfo uses the Int64 form.
        /// </summary>
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_getinfo(CURLEasyHandle handle, CURLInformation information, out int value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_getinfo(CURLEasyHandle handle, CURLInformation information, out IntPtr value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLCode curl_easy_getinfo(CURLEasyHandle handle, CURLInformation information, out Int64 value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CURLCode curl_easy_getinfo(CURLEasyHandle handle, CURLInformation information, IntPtr value);

        /// <summary>
        /// libcurl copies the string into a new node and returns the list head. When the first
        /// argument is null, that head belongs to a brand-new list.
        /// </summary>
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLSlistHandle curl_slist_append(CURLSlistHandle handle, string value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern CURLSlistHandle curl_slist_append(IntPtr handle, string value);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void curl_slist_free_all(CURLSlistHandle handle);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern string curl_easy_strerror(CURLCode code);

        #endregion


        #region Custom Safe Defined functions
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern string safe_append_memorystruct(CURLEasyHandle handle, CURLOption functionOption, CURLOption dataFunctionOption, IntPtr memoryStructHandle);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern string safe_append_memorystruct_debug(CURLEasyHandle handle, IntPtr memoryStructHandle);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr safe_get_memorystruct_ptr(IntPtr memoryStructHandle);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern UInt32 safe_get_memorystruct_size(IntPtr memoryStructHandle);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr safe_init_memorystruct();

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void safe_free_memorystruct(IntPtr memoryStructHandle);

        /// <summary>
        /// The pointer returned here is read as a CURLNativeResponse by the CURLResponse
        /// constructor and must be released with safe_curlresponse_free.
        /// </summary>
        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr safe_curlresponse(CURLEasyHandle handle);

        [DllImport(CURL_LIBRARY, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void safe_curlresponse_free(IntPtr curlNativeResponse);
        #endregion

        static CURLLibrary()
        {
            // A failure here, including the native file not loading, is swallowed, so it only
            // shows up on the next import call.
            try
            {
                curl_global_init(CURLGlobal.ALL);
            }
            catch { }
        }

        public static CURLEasyHandle Initialize()
        {
            return curl_easy_init();
        }

        /// <summary>
        /// The SetOption overloads only forward the call and return the CURLCode unchanged, so a
        /// rejected option is never thrown.
        /// </summary>
        public static CURLCode SetOption(CURLEasyHandle curlClientHandle, CURLOption curlOption, int optionValue)
        {
            return curl_easy_setopt(curlClientHandle, curlOption, optionValue);
        }

        public static CURLCode SetOption(CURLEasyHandle curlClientHandle, CURLOption curlOption, CURLSlistHandle optionValue)
        {
            return curl_easy_setopt(curlClientHandle, curlOption, optionValue);
        }

        public static CURLCode SetOption(CURLEasyHandle curlClientHandle, CURLOption curlOption, string optionValue)
        {
            return curl_easy_setopt(curlClientHandle, curlOption, optionValue);
        }

        /// <summary>
        /// The getinfo result code is dropped and value starts at 0. CURLResponse casts this Int64
        /// to an HttpStatusCode when it asks for RESPONSE_CODE.
        /// </summary>
        public static Int64 GetInfo(CURLEasyHandle curlClientHandle, CURLInformation curlInformation)
        {
            Int64 value = 0;
            CURLLibrary.curl_easy_getinfo(curlClientHandle, curlInformation, out value);
            return value;
        }

        /// <summary>
        /// Forwards to enable_engine and returns its load status unchanged.
        /// </summary>
        public static CURLEngineLoadStatus LoadEngine(string pkcs11Path, string modulePath, string engineName)
        {
            return CURLLibrary.enable_engine(pkcs11Path, modulePath, engineName);
        }

        public static IntPtr GetCURLResponse(CURLEasyHandle handle)
        {
            return CURLLibrary.safe_curlresponse(handle);
        }

        /// <summary>
        /// A handle that is already invalid or closed returns at once, so repeated calls do
        /// nothing.
        /// </summary>
        public static void Cleanup(CURLEasyHandle clientHandle)
        {
            // Security Checks !
            if (clientHandle.IsInvalid || clientHandle.IsClosed) return;
            try
            {
                IntPtr used_url;
                // Reading EFFECTIVE_URL serves as a probe: curl_easy_cleanup runs only if the
                // handle answers a getinfo query with CURLE_OK.
                if (CURLLibrary.curl_easy_getinfo(clientHandle, CURLInformation.EFFECTIVE_URL, out used_url) == CURLCode.CURLE_OK) // Not Empty/Invalid handle ?
                {
                    CURLLibrary.curl_easy_cleanup(clientHandle);
                }
            }
            catch { } // Ignore !
        }

        /// <summary>
        /// On failure libcurl returns null, which arrives as an invalid handle, and the existing
        /// list is left as it was.
        /// </summary>
        public static CURLSlistHandle SListAppend(CURLSlistHandle existingSlistHandle, string data)
        {
            return curl_slist_append(existingSlistHandle, data);
        }

        /// <summary>
        /// Passing IntPtr.Zero makes libcurl start a new list holding just this string.
        /// </summary>
        public static CURLSlistHandle SListCreate(string data)
        {
            return curl_slist_append(IntPtr.Zero, data);
        }

        /// <summary>
        /// Frees every node of the list. Any exception from the native call is swallowed, so this
        /// never throws.
        /// </summary>
        public static void SListFreeAll(CURLSlistHandle slistHandle)
        {
            try
            {
                CURLLibrary.curl_slist_free_all(slistHandle);
            }
            catch { }
        }
    }
}
