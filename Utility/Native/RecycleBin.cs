using System;
using System.IO;

namespace Utility.Native
{
	/// <summary>
	/// Moves files and folders to the user's recycle bin (the desktop's trash folder).
	/// </summary>
	public static class RecycleBin
	{
		/// <summary>
		/// Moves the file or folder to the bin without asking; false when it could not be moved.
		/// </summary>
		public static bool SendSilent(string path)
		{
			try
			{
				var bin = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Trash", "files");
				Directory.CreateDirectory(bin);
				var target = Path.Combine(bin, Path.GetFileName(path.TrimEnd('/', '\\')));
				// An item of the same name already in the bin keeps its place: the new one gets a
				// numbered name.
				for (int i = 2; File.Exists(target) || Directory.Exists(target); i++)
					target = Path.Combine(bin, Path.GetFileNameWithoutExtension(path) + "." + i + Path.GetExtension(path));
				if (Directory.Exists(path))
					Directory.Move(path, target);
				else
					File.Move(path, target);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
