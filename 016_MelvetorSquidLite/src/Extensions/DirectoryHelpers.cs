using System;
using System.IO;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class DirectoryHelpers
    {
        /// <summary>
        /// The folder the program runs from.
        /// </summary>
        public static string GetExecutingDirectoryPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// A rooted path as it is; a relative one taken from the folder the program runs from.
        /// </summary>
        public static string GetFullyQualifiedFileName(this string fileName)
        {
            return Path.IsPathRooted(fileName) ? fileName : Path.GetFullPath(Path.Combine(GetExecutingDirectoryPath(), fileName));
        }
    }
}
