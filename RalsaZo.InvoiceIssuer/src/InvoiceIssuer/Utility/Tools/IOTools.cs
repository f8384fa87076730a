/*
 * Returns the folder holding the executing assembly, wrapping any failure in an
 * InvalidOperationException that carries the original message and exception.
 */
using System;
using System.IO;
using System.Reflection;

namespace RalsaZo.InvoiceIssuer.Utility.Tools
{
    public static class IOTools
    {
        public static string GetExecutableFolderPath()
        {
            try
            {
                var uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                // UnescapeDataString turns URI escapes such as %20 back into file system
                // characters.
                var codeBase = Uri.UnescapeDataString(uri.Path);

                return Path.GetDirectoryName(codeBase);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("Erro no método -- GetExecutableFolderPath -- " + e.Message, e);
            }
        }
    }
}
