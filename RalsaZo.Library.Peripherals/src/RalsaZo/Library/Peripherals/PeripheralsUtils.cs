/*
 * Gives the folder name for the peripheral native libraries. Both branches return the same
 * relative name, `PeripheralsReferences`, and the list wraps it as its only element.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Library.Peripherals
{
    public class PeripheralsUtils
    {
        public static string GetDllFolderPath()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return $@"PeripheralsReferences";
            }
            else
            {
                return $@"PeripheralsReferences";
            }
        }

        public static List<string> ListReferenceFoldersPath()
        {
            return new List<string> { GetDllFolderPath() };
        }
    }
}
