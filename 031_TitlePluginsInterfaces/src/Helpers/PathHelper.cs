using System;
using System.IO;

namespace TitlePluginsInterfaces.Helpers
{
    public static class PathHelper
    {
        /// <summary>
        /// Creates a relative path from one file or folder to another.
        /// </summary>
        /// <param name="fromPath">
        ///   Contains the directory that defines the start of the relative path.
        /// </param>
        /// <param name="toPath">
        ///   Contains the path that defines the endpoint of the relative path.
        /// </param>
        /// <returns>
        ///   The relative path from the start directory to the end path or <c>toPath</c> if
        ///   the paths are not related.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="toPath"/> is <c>null</c></exception>
        /// <exception cref="UriFormatException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            // An empty fromPath returns toPath unchanged; only an empty toPath throws.
            if (string.IsNullOrEmpty(fromPath))return toPath;
            if (string.IsNullOrEmpty(toPath))throw new ArgumentNullException("toPath");

            // The trailing separator makes Uri treat fromPath as a directory. Without it, "C:\a\b"
            // to "C:\a\b\c.txt" gives "b/c.txt" instead of "c.txt".
            Uri fromUri = new Uri(fromPath + Path.DirectorySeparatorChar);
            Uri toUri = new Uri(toPath);

            // The result uses '/' separators; only %20 is decoded.
            return fromUri.MakeRelativeUri(toUri).ToString().Replace("%20", " ");
        }
    }
}
