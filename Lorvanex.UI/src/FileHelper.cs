/*
 * Finds the folder that holds the running assembly by turning its code-base URI into an unescaped
 * file path and keeping only the directory part.
 */
using System;
using System.IO;
using System.Reflection;

namespace Lorvanex.UI
{
    public static class FileHelper
    {
        public static string AssemblyDirectory
        {
            get
            {
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }
    }
}
