/*
 * Cuts baseDirectory off the front of path, ignoring case: "C:\Proj\a.txt" under "C:\Proj" gives
 * "a.txt". If the next character is not a separator, path comes back unchanged.
 */
using System.IO;
namespace LordeVan
{
	class Utils
	{
		public static string GetRelativePath(string path, string baseDirectory)
		{
			if (string.Compare(path, 0, baseDirectory, 0, baseDirectory.Length, true) == 0)
			{
				if (path.Length == baseDirectory.Length)
				{
					return "";
				}
				else if (path[baseDirectory.Length] == Path.DirectorySeparatorChar)
				{
					return path.Substring(baseDirectory.Length + 1, path.Length - baseDirectory.Length - 1);
				}
			}
			return path;
		}
	}
}
