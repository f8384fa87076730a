using System;
using System.IO;
using System.Reflection;

namespace RalsaZo.Library
{
    public static class IO
    {
        /// <summary>
        /// The full path of a file or folder given relative to the folder of the assembly. Both '\'
        /// and '/' separate folders in the relative path.
        /// </summary>
        public static string GetFullPathFromRelative(Assembly assembly, string relativePath, bool throwIfNotFound = false)
        {
            string baseFolder = Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);
            string relative = relativePath.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar);
            string fullPath = Path.GetFullPath(Path.Combine(baseFolder, relative));
            if (throwIfNotFound && !File.Exists(fullPath) && !Directory.Exists(fullPath))
                throw new FileNotFoundException(string.Format("Arquivo não encontrado: {0}", fullPath), fullPath);
            return fullPath;
        }
    }
}
