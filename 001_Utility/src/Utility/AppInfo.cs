/*
 * Reports facts about the running program, read from the entry assembly, its file on disk and its
 * assembly attributes, plus the operating system version. Every property recomputes its value on
 * each access, so nothing is cached and repeated calls repeat the reflection and file-system
 * lookups. The attribute-backed properties go through GetAssemblyAttribute and map a missing
 * attribute to an empty string. The application data paths are built from Title, so they depend on
 * the entry assembly's name rather than on any title attribute.
 */
namespace Utility
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;

    static class AppInfo
    {
        /// <summary>
        /// Each access builds a new FileInfo from ExePath, and ExeName and ExeBaseName are derived
        /// from it.
        /// </summary>
        public static FileInfo FileInfo { get { return new FileInfo(ExePath); } }
        public static Assembly EntryAssembly { get { return Assembly.GetEntryAssembly(); } }
        public static string Title { get { return EntryAssembly.GetName().Name; } }

        // ReSharper disable PossibleNullReferenceException
        public static string ExePath { get { return EntryAssembly.Location; } }
        public static string ExeName { get { return FileInfo.Name; } }
        /// <summary>
        /// For example, a path ending in MyApp.exe gives ExeName MyApp.exe and ExeBaseName MyApp.
        /// </summary>
        public static string ExeBaseName { get { return Path.GetFileNameWithoutExtension(FileInfo.Name); } }
        /// <summary>
        /// Folder of Application. That is, folder containing the executing assembly.
        /// </summary>
        public static string Folder { get { return new FileInfo(ExePath).DirectoryName; } }

        public static FileVersionInfo VersionInfo { get { return FileVersionInfo.GetVersionInfo(ExePath); } }
        // ReSharper restore PossibleNullReferenceException

        public static string CompanyName
        {
            get
            {
                var ca = GetAssemblyAttribute<AssemblyCompanyAttribute>();
                return (ca == null) ? string.Empty : ca.Company;
            }
        }
        public static string Description
        {
            get
            {
                var da = GetAssemblyAttribute<AssemblyDescriptionAttribute>();
                return (da == null) ? string.Empty : da.Description;
            }
        }
        public static string Copyright
        {
            get
            {
                var ca = GetAssemblyAttribute<AssemblyCopyrightAttribute>();
                return (ca == null) ? string.Empty : ca.Copyright;
            }
        }
        public static string Version { get { return VersionInfo.FileVersion; } }
        /// <summary>
        /// Returns the first attribute of type T declared on the entry assembly itself, with
        /// inherited attributes not searched, or null when there is none; the as-cast turns a
        /// missing element into null rather than throwing.
        /// </summary>
        public static T GetAssemblyAttribute<T>() where T : Attribute {
            return EntryAssembly.GetCustomAttributes(typeof(T), false)
                                .FirstOrDefault() as T;
        }

        public static string Guid
        {
            get
            {
                var ga = GetAssemblyAttribute<GuidAttribute>();
                return (ga == null) ? string.Empty : ga.Value;
            }
        }

        public static string AssemblyTitle {
            get {
                var ta = GetAssemblyAttribute<AssemblyTitleAttribute>();
                var titleAttribute = (ta == null) ? string.Empty : ta.Title;
                // Falls back to the code base file name without extension when the title attribute
                // is missing, since that case was mapped to an empty string just above.
                if (titleAttribute.IsEmpty())
                    return Path.GetFileNameWithoutExtension(EntryAssembly.CodeBase);
                return titleAttribute;
            }
        }

		/// <summary>
		/// Returns the application's sub folder in Application Data 
		/// </summary>
		public static string AppDataSubFolder
		{
			get {
				string dataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				return Path.Combine(dataDir, Title);
			}
		}

        /// <summary>
        /// If CompanyName is empty, combining with the empty segment leaves the path unchanged, so
        /// this yields the same folder as AppDataSubFolder.
        /// </summary>
        public static string AppDataCompanySubFolder
        {
            get
            {
                var dataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                dataDir = Path.Combine(dataDir, CompanyName);
                return Path.Combine(dataDir, Title);
            }
        }

        /// <summary>
        /// Gets file path to specified file (no folders) in AppDataSubFolder.
        /// </summary>
        public static string GetAppDataFile(string filename) {
            // Calls the four-argument form with extension appending switched on.
            return GetAppDataFile(filename, true, false, true);
        }

        /// <summary>
        /// Gets file path to specified file in AppDataSubFolder
        /// and appends ".cfg" to filename if extension not already specified.
        /// </summary>
        public static string GetAppDataFile(string filename, bool inAppDataSubFolder, bool useCompanyName, bool appendExtension) {
            var path = AppDataSubFolder;
            // Only a name with no extension gets .cfg: settings becomes settings.cfg, while
            // log.txt is kept as it is.
            if (appendExtension && Path.GetExtension(filename) == "") filename += ".cfg";
            return Path.Combine(path, filename);
        }

        public static bool RunningOnWin7
        {
            get
            {
                // True for the NT platform at version 6.1 or higher, so later versions such as 6.2
                // also count; a full version like 6.1.7601 compares above 6.1 and passes.
                return Environment.OSVersion.Platform == PlatformID.Win32NT &&
                       Environment.OSVersion.Version.CompareTo(new Version(6, 1)) >= 0;
            }
        }

        /// <summary>
        /// Maps major.minor pairs: 5.0, 5.1 and 5.2 to Win2000, WinXP and WinServer2003, and 6.0
        /// and 6.1 to WinServer2008 and Win7; an unmatched minor breaks out of the switch, so
        /// anything else, for example 6.2 or 10.0, ends at Unknown.
        /// </summary>
        public static WinOs GetOsVer(Version osVer)
        {
            switch (osVer.Major) {
                case 5:
                    switch (osVer.Minor) {
                        case 0: return WinOs.Win2000;
                        case 1: return WinOs.WinXP;
                        case 2: return WinOs.WinServer2003;
                    }
                    break;
                case 6:
                    switch (osVer.Minor) {
                        case 0: return WinOs.WinServer2008;
                        case 1: return WinOs.Win7;
                    }
                    break;
            }
            return WinOs.Unknown;
        }
        public static WinOs GetOsVer()
        {
            return GetOsVer(Environment.OSVersion.Version);
        }
    }
}
