/*
 * Static helpers for manipulating path strings that treat both platform separator characters as
 * equivalent, plus a few file-system queries and a recursive folder copy. The separator set and
 * the fallback separator are mutable static properties filled in by the static constructor.
 * IsDirSeparator and GetPathSepChar read those properties, and Combine and AddSlash reuse the
 * first separator found in their input so the output keeps the input's style. GetPart strips
 * trailing separators before handing the path to System.IO.Path, and GetNumberedPath uses it to
 * split off an extension before searching for an unused name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

namespace Utility.IO
{
#region PathTools Class
	public static class PathTools
	{
		/// <summary>
		/// Windows-only shell32 call; the SpecialFolders value is passed unchanged as the nFolder
		/// id.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetFolderPath")]
		static extern int SHGetFolderPath(
			IntPtr hwndOwner,
			int nFolder,
			IntPtr hToken,
			uint dwFlags,
			[Out] StringBuilder pszPath);

		/// <summary>
		/// Used only when the input holds no separator to copy, e.g. in GetPathSepChar and in
		/// AddSlash on an empty path; reassigning DirSeparators changes what every method here
		/// treats as a separator.
		/// </summary>
		public static char DefaultDirSeparator { get; set; }
		public static char[] DirSeparators { get; set; }


		static PathTools() {
			DefaultDirSeparator = Path.DirectorySeparatorChar;
			DirSeparators = new char[2] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
		}
		public static string GetSpecialFolder(SpecialFolders folder) {
			StringBuilder sb = new StringBuilder(260);
			// The buffer is sized to MAX_PATH and the return code is ignored, so a
			// failed lookup yields whatever the builder holds rather than an exception.
			SHGetFolderPath(IntPtr.Zero, (int)folder, IntPtr.Zero, 0, sb);
			return sb.ToString();
		}
		public static void CopyFolder(string source, string target, bool overWriteExistingFiles = true) {
			CopyFolder(new DirectoryInfo(source), new DirectoryInfo(target), overWriteExistingFiles);
		}
		public static void CopyFolder(DirectoryInfo source, DirectoryInfo target, bool overWriteExistingFiles = true) {
			// Returns without copying when source and target name the same folder, compared
			// without regard to case.
			if(source.FullName.ToLower() == target.FullName.ToLower()) { return; }
			if(!Directory.Exists(target.FullName))
				Directory.CreateDirectory(target.FullName);
			FileInfo[] files = source.GetFiles();
			foreach(FileInfo file in files) {
				string dest = Path.Combine(target.FullName, file.Name);
				// With overwriting off, existing destination files are skipped; CopyTo still gets
				// true because the existence check has already been made.
				if(overWriteExistingFiles || !File.Exists(dest)) {
					Debug.Print("Copying file {0} to {1}".Fmt(file.FullName, dest));
					file.CopyTo(dest, true);
				}
			}
			DirectoryInfo[] dirs = source.GetDirectories();
			foreach(DirectoryInfo subDir in dirs) {
				// CreateSubdirectory also returns an already existing subfolder, so the recursion
				// merges into an existing target tree.
				DirectoryInfo targetDI = target.CreateSubdirectory(subDir.Name);
				CopyFolder(subDir, targetDI, overWriteExistingFiles);
			}
		}
		public static string GetRelativePath(string fullPath, string basePath) {
			return GetRelativePath(fullPath, basePath, false);
		}
		/// <summary>
		/// Prefix matching is case-sensitive, and the separator check after the prefix stops base
		/// "C:\a" from matching "C:\ab". With partial matches on, base "C:\a\b" and full
		/// "C:\a\c\d.txt" fail the direct test; the loop trims base to "C:\a", which matches,
		/// giving "..\c\d.txt". When nothing matches, fullPath is returned unchanged.
		/// </summary>
		public static string GetRelativePath(string fullPath, string basePath, bool allowPartialMatches) {
			if(fullPath == basePath) return string.Empty;
			if(basePath.Length == 0) return fullPath;
			if(IsDirSeparator(basePath[basePath.Length - 1]) )
				basePath = basePath.Substring(0, basePath.Length - 1);
			if(fullPath.StartsWith(basePath)) {
				if(fullPath.Length == basePath.Length) return string.Empty;
				if(IsDirSeparator(fullPath[basePath.Length]))
					return fullPath.Substring(basePath.Length+1);
			}
			if(allowPartialMatches) {
				// The "up" step uses the separator style found in fullPath.
				string upData = ".." + GetPathSepChar(fullPath);
				string newBase = upData;

				while(true) {
					int p = basePath.LastIndexOfAny(DirSeparators);
					if(p == -1) {
						break;
					}
					basePath = basePath.Substring(0, p);
					if(fullPath.StartsWith(basePath)) {
						if(fullPath.Length == basePath.Length)
							return newBase;
						if(IsDirSeparator(fullPath[basePath.Length]))
							return newBase + fullPath.Substring(basePath.Length+1);
					}
					// Each further trimmed level of basePath adds one more "..\" to the result.
					newBase += upData;
				}
			}
			return fullPath;
		}

		public static bool IsDirSeparator(char chr) {
			return -1 != Array.IndexOf(DirSeparators, chr);
		}
		/// <summary>
		/// Null, empty, or a position past the end returns false instead of throwing, which lets
		/// callers pass Length - 1 without checking first.
		/// </summary>
		public static bool IsDirSeparator(string s, int pos) {
			if(s == null || s.Length == 0 || s.Length <= pos) return false;
			return -1 != Array.IndexOf(DirSeparators, s[pos]);
		}
		/// <summary>
		/// The separator is the first one found in either argument, else the default. "a\" + "\b"
		/// drops one separator to give "a\b", "a" + "b" gives "a\b", and an empty operand returns
		/// the other one as is.
		/// </summary>
		public static string Combine(string path1, string path2) {
			bool sep1, sep2;

			if(string.IsNullOrEmpty(path1)) return path2;
			if(string.IsNullOrEmpty(path2)) return path1;

			char sepChar = GetPathSepChar(path1, path2);
			sep1 = IsDirSeparator(path1, path1.Length - 1);
			sep2 = IsDirSeparator(path2, 0);

			if(sep1 && sep2) return path1 + path2.Substring(1);
			if(sep2 || sep1) return path1 + path2;
			return path1 + sepChar + path2;
		}
		/// <summary>
		/// An empty path becomes a lone default separator; a path already ending in a separator is
		/// returned unchanged.
		/// </summary>
		public static string AddSlash(string path) {
			char sepChar;

			if(string.IsNullOrEmpty(path)) {
				return DefaultDirSeparator.ToString();
			}
			sepChar = GetPathSepChar(path);
			bool sep1 = IsDirSeparator(path, path.Length - 1);
			if(sep1) return path;
			return path + sepChar;
		}
		public static char GetPathSepChar(string path) {
			return GetPathSepChar(path, DefaultDirSeparator);
		}
		public static char GetPathSepChar(string path, char defaultSep) {

			int p = path.IndexOfAny(DirSeparators);
			if (p == -1) return defaultSep;

			return path[p];
		}
		public static char GetPathSepChar(params string[] paths) {
			foreach(string path in paths) {
				int p = path.IndexOfAny(DirSeparators);
				if (p != -1) return path[p];
			}
			return DefaultDirSeparator;
		}
		/// <summary>
		/// Each piece is compared only with the piece before it, and one separator is chosen for
		/// the whole call. ("a", "b\", "c") gives "a\b\c".
		/// </summary>
		public static string Combine(params string[] paths) {
			if(paths.Length == 0) return string.Empty;

			string result = paths[0];
			StringBuilder sb = new StringBuilder(result);
			char	sepChar = GetPathSepChar(paths);
			bool sep1 = false;
			bool sep2;

			for(int i = 1; i < paths.Length; i++) {
				string path2 = paths[i];
				sep1 = IsDirSeparator(result, result.Length - 1);
				sep2 = IsDirSeparator(path2, 0);
				if(sep1 && sep2) sb.Append(path2, 1, path2.Length-1);
				else if (sep2 || sep1) sb.Append(path2);
				else sb.Append(sepChar + path2);
				result = path2;
			}
			return sb.ToString();
		}
		/// <summary>
		/// "dir\file.txt" gives "dir" and "file.txt", and a path with no separator gives an empty
		/// folder. When the only separator is the first character, folder is that character and
		/// name is the whole path.
		/// </summary>
		public static void SplitPath(string path, out string folder, out string name) {
			int p = path.LastIndexOfAny(DirSeparators);
			if(p == 0) {
				folder = path.Substring(0, 1);
				name = path;
			} else if(p == -1) {
				folder = string.Empty;
				name = path;
			} else {
				folder = path.Substring(0, p);
				name = path.Substring(p + 1);
			}
		}
		public static string GetParentFolder(string path) {
			string	folder;
			string	name;
			SplitPath(path, out folder, out name);
			return folder;
		}
		public static string GetItemName(string path) {
			string	folder;
			string	name;
			SplitPath(path, out folder, out name);
			return name;
		}
		public static bool IsFolder(string path) {
			return Directory.Exists(path);
		}
		public static bool IsFile(string path) {
			return File.Exists(path);
		}


		public static string GetName(string path) {
			return GetPart(path, PathPart.Name);
		}
		public static string GetExt(string path) {
			return GetPart(path, PathPart.Ext);
		}
		public static string GetBaseName(string path) {
			return GetPart(path, PathPart.BaseName);
		}
		public static string GetDrive(string path) {
			return GetPart(path, PathPart.Drive);
		}
		public static string GetFileName(string path) {
			return GetPart(path, PathPart.FileName);
		}
		public static string GetFullPath(string path) {
			return GetPart(path, PathPart.FullPath);
		}
		/// <summary>
		/// A path that ends in a separator or names an existing directory counts as a folder, so
		/// Ext and FileName stay empty for it. Drive example: "C:\x" has root "C:\", which becomes
		/// "C:" and then "C". A null result, as GetDirectoryName gives for a root, becomes "".
		/// </summary>
		public static string GetPart(string path, PathPart part) {
			string result = "";
			bool hasSlash = IsFolder (path) || DirSeparators.Contains (path[path.Length - 1]);
			if(hasSlash) path = RemoveSlash(path);
			switch(part) {
			case PathPart.Name:
				// The name is taken from the path with any trailing separator already removed.
				result = Path.GetFileName(path);
				break;
			case PathPart.BaseName:
				result = Path.GetFileNameWithoutExtension(path);
				break;
			case PathPart.Ext:
				if(!hasSlash) result = Path.GetExtension(path);
				break;
			case PathPart.FileName:
				if(!hasSlash) result = Path.GetFileName(path);
				break;
			case PathPart.ParentFolder:
				result = Path.GetDirectoryName(path);
				break;
			case PathPart.FullPath:
				result = Path.GetFullPath(path);
				break;
			case PathPart.Drive:
				result = RemoveSlash(Path.GetPathRoot(path)).TrimEnd(':');
				break;
			}
			if(result == null) result = "";
			return RemoveSlash(result);
		}

		public static string RemoveSlash(string path) {
			return path.TrimEnd(DirSeparators);
		}

		public static string GetNumberedPath(string path) {
			return GetNumberedPath(path, "0", 1);
		}

		/// <summary>
		/// '?' marks where the number goes; if it is absent it is inserted before the extension, so
		/// "report.txt" becomes "report?.txt" and the first candidate is "report1.txt". The loop
		/// then increments until no file or folder exists. A negative start first tries the name
		/// with no number, and n = |start| - 2 makes the first retry use |start| - 1, so start -2
		/// tries "report.txt" and then "report1.txt".
		/// </summary>
		public static string GetNumberedPath(string path, string format, int start) {
			if(format == null || format.Length == 0) format = "0";

			int n;
			string result;

			if(path.IndexOf('?') == -1) {
				string ext = GetPart(path, PathPart.Ext);
				path = path.Substring(0, path.Length - ext.Length) + '?' + ext;
			}
			if(start < 0) {
				n = Math.Abs(start) - 2;
				result = path.Replace("?", "");
			} else {
				n = start;
				result = path.Replace("?", n.ToString(format));
			}
			while(IsFolder(result) || IsFile(result)) {
				result = path.Replace("?", (++n).ToString(format));
			}
			return result;
		}
		/// <summary>
		/// Each invalid character becomes '%' plus two hex digits. The leading "0" pads one-digit
		/// codes, so 0x9 becomes "%09", while 0x3A gives "03A", trimmed to "3A" and then "%3A". For
		/// codes above 0xFF only the low two digits are kept.
		/// </summary>
		internal static string FixInvalidFileNameChars(string fileName) {
			char[] invalidChars = Path.GetInvalidFileNameChars();
			string NameWithBadCharsReplaced = fileName;

			foreach(char chr in invalidChars) {
				string code = "0" + ((int)chr).ToString("X");
				if(code.Length > 2)
					code = code.Substring(code.Length - 2, 2); // just use hex value of 0..255
				NameWithBadCharsReplaced = NameWithBadCharsReplaced.Replace(new string(chr, 1), '%' + code);
			}
			return NameWithBadCharsReplaced;
		}
		// Counts the number of '..\' at the start of a string.
		// Expects the role of '\' to be filled by any directory
		// separator.
		public static int CountUpDirsAtStart(string path) {
			// The loop steps through whole three-character groups, so "..\..\x" gives 2, while a
			// trailing ".." with no separator after it is not counted.
			char[] chars = path.ToCharArray();
			int n = 0;
			for(int i = 2; i < chars.Length; i += 3) {
				if( !(chars[i-2] == '.') ||
					!(chars[i-1] == '.') ||
					!IsDirSeparator(chars[i]) )
					return n;
				++n;
			}
			return n;
		}
		public static bool Exists(string pathToFileOrFolder) {
			// Any exception from the checks is swallowed and reported as false.
			try {
				return Directory.Exists(pathToFileOrFolder) ||
						File.Exists(pathToFileOrFolder);
			} catch {}
			return false;
		}
		public static System.IO.FileSystemInfo GetInfo(string pathToFileOrFolder) {
			return GetInfo(pathToFileOrFolder, false);
		}
		/// <summary>
		/// Missing paths are typed by extension when existence isn't required, so a path with no
		/// extension becomes a DirectoryInfo. Exceptions, or a missing path when existence is
		/// required, return null.
		/// </summary>
		public static System.IO.FileSystemInfo GetInfo(string pathToFileOrFolder, bool requireExistance) {
			try {
				if (Directory.Exists(pathToFileOrFolder))
					return new DirectoryInfo(pathToFileOrFolder);
				if (File.Exists(pathToFileOrFolder))
					return new FileInfo(pathToFileOrFolder);
				if (!requireExistance) {
					if (Path.GetExtension(pathToFileOrFolder).Length == 0)
						return new DirectoryInfo(pathToFileOrFolder);
					return new FileInfo(pathToFileOrFolder);
				}

			}
			catch { }
			return null;
		}

	}
#endregion
}
