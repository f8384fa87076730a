using System;

namespace RalsaZo.Interoperability
{
    /// <summary>
    /// The operating system the process runs on.
    /// </summary>
    public static class Platform
    {
        public static bool IsWindows
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }
}
