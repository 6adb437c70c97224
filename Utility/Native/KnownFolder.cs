using System;
using System.Collections.Generic;
using System.IO;

namespace Utility.Native
{
	/// <summary>
	/// Looks up the user's special folders by their known-folder names ("Documents", "Desktop",
	/// "Downloads", ...); names of Environment.SpecialFolder members are accepted too.
	/// </summary>
	public static class KnownFolder
	{
		static readonly Dictionary<string, Environment.SpecialFolder> _names = new Dictionary<string, Environment.SpecialFolder>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Documents", Environment.SpecialFolder.MyDocuments },
			{ "Pictures", Environment.SpecialFolder.MyPictures },
			{ "Music", Environment.SpecialFolder.MyMusic },
			{ "Videos", Environment.SpecialFolder.MyVideos },
			{ "Profile", Environment.SpecialFolder.UserProfile },
			{ "AppData", Environment.SpecialFolder.ApplicationData },
			{ "LocalAppData", Environment.SpecialFolder.LocalApplicationData },
		};

		/// <summary>
		/// The folder's path, or null for a name that is not known.
		/// </summary>
		public static string GetPathByName(string name)
		{
			Environment.SpecialFolder folder;
			if (string.Equals(name, "Downloads", StringComparison.OrdinalIgnoreCase))
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
			if (!_names.TryGetValue(name, out folder) && !Enum.TryParse(name, true, out folder))
				return null;
			return Environment.GetFolderPath(folder);
		}
	}
}
