using System.IO;

namespace Utility
{
    internal static class PathExtensions
    {
        /// <summary>
        /// Gets a file or folder's containing folder, returning a string.
        /// </summary>
        public static string ParentFolder(this FileSystemInfo fsi)
        {
            // Returns null for a root such as C:\, and new DirectoryInfo(null) in ParentInfo then
            // throws.
            return Path.GetDirectoryName(fsi.FullName);
        }

        /// <summary>
        /// Gets a file or folder's containing folder, returning a DirectoryInfo.
        /// </summary>
        public static DirectoryInfo ParentInfo(this FileSystemInfo fsi)
        {
            return new DirectoryInfo(fsi.ParentFolder());
        }
    }
}
