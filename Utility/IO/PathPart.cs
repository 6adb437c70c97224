namespace Utility.IO {
	/// <summary>Used to select which part of a file or folder path to get or set.</summary>
	public enum PathPart {
		Name,        ///<summary>Whole File or Folder Name</summary>
		BaseName,    ///<summary>File base name (minus path, extension, and separators)</summary>
		Ext,         ///<summary>File extension (without dot (.) separator)</summary>
		ParentFolder,///<summary>Folder path without terminating folder name</summary>
		FileName,    ///<summary>File base name plus extension</summary>
		Drive,       ///<summary>Drive letter, if specified (never contains trailing colon)</summary>
		FullPath,    ///<summary>Complete path and file name (including drive prefix if specified)</summary>
	}
	/// <summary>
	/// Members are matched by number, not by position, so never renumber; no member has 15, 41, 42,
	/// 44 or 46.
	/// </summary>
	public enum SpecialFolders {
		Desktop = 0,
		Internet = 1,
		Programs = 2,
		Controls = 3,
		Printers = 4,
		Personal = 5,
		Favorites = 6,
		Startup = 7,
		Recent = 8,
		SendTo = 9,
		BitBucket = 10,
		StartMenu = 11,
		MyDocuments = 12,
		MyMusic = 13,
		MyVideo = 14,
		DesktopDirectory = 16,
		Drives = 17,
		Network = 18,
		NetHood = 19,
		Fonts = 20,
		Templates = 21,
		CommonStartMenu = 22,
		CommonPrograms = 23,
		CommonStartUp = 24,
		CommonDesktopDirectory = 25,
		AppData = 26,
		PrintHood = 27,
		LocalAppData = 28,
		AltStartUp = 29,
		CommonAltStartUp = 30,
		CommonFavorites = 31,
		InternetCache = 32,
		Cookies = 33,
		History = 34,
		CommonAppData = 35,
		Windows = 36,
		System = 37,
		ProgramFiles = 38,
		MyPictures = 39,
		Profile = 40,
		ProgramFilesCommon = 43,
		CommonTemplates = 45,
		CommonAdminTools = 47,
		AdminTools = 48,
		/// <summary>
		/// Listed ahead of 53 to 55 but valued 59; only the number counts.
		/// </summary>
		CDBurnArea = 59,
		CommonMusic = 53,
		CommonPictures = 54,
		CommonVideo = 55,
		Profiles = 62,
		/// <summary>
		/// Not a folder: a bit above every folder value, to combine with one, e.g. AppData |
		/// FlagCreate = 0x801A.
		/// </summary>
		FlagCreate = 0x8000
	}
}
