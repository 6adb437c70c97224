/*
 * Finds the directory holding a file or folder, either as a path from Path.GetDirectoryName on its
 * full name or wrapped in a DirectoryInfo.
 */
using System.IO;

namespace Utility
{
    internal static class PathExtensions
    {
        public static string ParentFolder(this FileSystemInfo fsi)
        {
            return Path.GetDirectoryName(fsi.FullName);
        }

        public static DirectoryInfo ParentInfo(this FileSystemInfo fsi)
        {
            return new DirectoryInfo(fsi.ParentFolder());
        }
    }

}
