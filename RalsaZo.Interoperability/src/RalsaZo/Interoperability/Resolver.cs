/*
 * Maps a Library value to a file name and joins it with the application's base directory, giving
 * an absolute path next to the running application.
 */
using System;
using System.IO;

namespace RalsaZo.Interoperability
{
    /// <summary>
    /// Path of a <see cref="Library"/> as the installer places it beside the application.
    /// </summary>
    public static class Resolver
    {
        public static string ResolveApplicationLibrary(Library library)
        {
            string fileName;
            // Only CURL depends on the platform: libcurl.dll on Windows and libcurl.so elsewhere.
            // Every other value that is not PKCS11Engine falls to the default name. Example: CURL
            // on Linux with base directory /app/ gives /app/libcurl.so.
            switch (library)
            {
                case Library.CURL:
                    fileName = Platform.IsWindows ? "libcurl.dll" : "libcurl.so";
                    break;
                case Library.PKCS11Engine:
                    fileName = "libcurl-pkcs11.dll";
                    break;
                default:
                    fileName = "eTPKCS11.dll";
                    break;
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }
    }
}
