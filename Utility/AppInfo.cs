#region

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

#endregion

namespace Utility
{
  /// <summary>
  ///   Easy way to compile all information for a program.
  /// </summary>
  /// <remarks>This is a static class since it uses the entry assembly to retrieve all the information.</remarks>
  internal static class AppInfo
  {
    #region Assembly Properties

    /// <summary>
    ///   Gets a FileInfo object for the EXE file for the program.
    /// </summary>
    public static FileInfo FileInfo
    {
      get
      {
        // Each call builds a new FileInfo from the entry assembly's path.
        return new FileInfo(ExePath);
      }
    }

    /// <summary>
    ///   Gets the Assembly of the entry process for the current app domain.
    /// </summary>
    public static Assembly EntryAssembly
    {
      get
      {
        // GetEntryAssembly can return null when the code is not started from a managed executable.
        // Then every property that goes through it throws.
        return Assembly.GetEntryAssembly();
      }
    }

    /// <summary>
    /// This is the assembly's simple name. It also names the application data folder.
    /// </summary>
    public static string Title { get { return EntryAssembly.GetName().Name; } }

    /// <summary>
    ///   Gets the complete location and assembly name of the current program exe.
    /// </summary>
    public static string ExePath
    {
      get
      {
        return EntryAssembly.Location;
      }
    }

    /// <summary>
    ///   Gets just the name of the current program exe.
    /// </summary>
    public static string ExeName
    {
      get
      {
        return FileInfo.Name;
      }
    }

    /// <summary>
    ///   Gets just the name of the current program exe without the extension.
    /// </summary>
    public static string ExeBaseName
    {
      get
      {
        return Path.GetFileNameWithoutExtension(FileInfo.Name);
      }
    }

    /// <summary>
    ///   Gets the folder of the executing assembly.
    /// </summary>
    public static string Folder
    {
      get
      {
        return new FileInfo(ExePath).DirectoryName;
      }
    }

    /// <summary>
    ///   Gets the FileVersionInfo for the EXE file of the current program.
    /// </summary>
    public static FileVersionInfo VersionInfo
    {
      get
      {
        return FileVersionInfo.GetVersionInfo(ExePath);
      }
    }

    /// <summary>
    ///   Gets the Company name from the assemblies attributes.
    /// </summary>
    public static string CompanyName
    {
      get
      {
        var attr = GetAssemblyAttribute<AssemblyCompanyAttribute>();
        return attr == null ? string.Empty : attr.Company;
      }
    }

    /// <summary>
    ///   Gets the application description from the assemblies attributes.
    /// </summary>
    public static string Description
    {
      get
      {
        var attr = GetAssemblyAttribute<AssemblyDescriptionAttribute>();
        return attr == null ? string.Empty : attr.Description;
      }
    }

    /// <summary>
    ///   Gets the copyright info from the assemblies attributes.
    /// </summary>
    public static string Copyright
    {
      get
      {
        var attr = GetAssemblyAttribute<AssemblyCopyrightAttribute>();
        return attr == null ? string.Empty : attr.Copyright;
      }
    }

    /// <summary>
    ///   Gets the file version number from the assemblies file version attributes.
    ///   <para>This is created at compile time and is the manual version setting.</para>
    /// </summary>
    public static string Version
    {
      get
      {
        return VersionInfo.FileVersion;
      }
    }

    #endregion

    #region Assembly Attribute Accessors

    /// <summary>
    ///   Gets the specified assembly attribute, or null.
    ///   <para>
    ///     Ex: AppInfo.GetAssemblyAttribute&lt;System.Reflection.AssemblyCompanyAttribute&gt;().DoSomething();
    ///   </para>
    /// </summary>
    /// <typeparam name="T">AssemblyAttribute type</typeparam>
    /// <returns>Null -or- the assembly attribute found.</returns>
    public static T GetAssemblyAttribute<T>() where T : Attribute
    {
      // Takes the first attribute declared on the entry assembly itself (inherit is false). The
      // result is null when none is present.
      return EntryAssembly.GetCustomAttributes(typeof (T), false).FirstOrDefault() as T;
    }

    #endregion

    #region Useful methods

    public static string Guid
    {
      get
      {
        var attr = GetAssemblyAttribute<GuidAttribute>();
        return attr == null ? string.Empty : attr.Value;
      }
    }

    public static string AssemblyTitle
    {
      get
      {
        var attr = GetAssemblyAttribute<AssemblyTitleAttribute>();
        var v = attr == null ? string.Empty : attr.Title;
        // Falls back to the CodeBase file name when the title attribute is missing or empty.
        // CodeBase is a URI, so only its final segment is used.
        if (v.IsEmpty()) return Path.GetFileNameWithoutExtension(EntryAssembly.CodeBase);
        return v;
      }
    }

    public static string AppDataSubFolder
    {
      get
      {
        var root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        return Path.Combine(root, Title);
      }
    }

    /// <summary>
    /// This is ApplicationData\CompanyName\Title. When CompanyName is empty, Path.Combine just
    /// skips it.
    /// </summary>
    public static string AppDataCompanySubFolder
    {
      get
      {
        var root = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        root = Path.Combine(root, CompanyName);
        return Path.Combine(root, Title);
      }
    }

    public static string GetAppDataFile(string filename)
    {
      return GetAppDataFile(filename, true, false, true);
    }

    /// <summary>
    /// The inAppDataSubFolder and useCompanyName parameters have no effect here. The path always
    /// sits under AppDataSubFolder. ".cfg" is appended only when filename has no extension at all.
    /// </summary>
    public static string GetAppDataFile(string filename, bool inAppDataSubFolder, bool useCompanyName, bool appendExtension)
    {
      var path = AppDataSubFolder;

      if (appendExtension && Path.GetExtension(filename) == "")
        filename += ".cfg";

      return Path.Combine(path, filename);
    }

    public static bool RunningOnWin7
    {
      get
      {
        // True for NT version 6.1 or later, which includes versions later than Windows 7.
        return Environment.OSVersion.Platform == PlatformID.Win32NT
          && Environment.OSVersion.Version.CompareTo(new Version(6, 1)) >= 0;
      }
    }

    /// <summary>
    ///   Takes the given Environment.OSVersion.Version and returns a platform
    ///   constant for a specific version of windows.
    /// </summary>
    /// <param name="osVer"></param>
    /// <returns></returns>
    public static WinOs GetOsVer(Version osVer)
    {
      // Maps only major versions 5 and 6 with the listed minors. Anything else returns Unknown,
      // including 6.2 and above.
      switch (osVer.Major )
      {
        case 5: switch (osVer.Minor) {
                  case 0: return WinOs.Win2000;
                  case 1: return WinOs.WinXP;
                  case 2: return WinOs.WinServer2003;
                  default: break;
                } break;
        case 6: switch ( osVer.Minor )
                {
                  case 0: return WinOs.WinServer2008;
                  case 1: return WinOs.Win7;
                  default: break;
                } break;
        default: break;
      }

      return WinOs.Unknown;
    }

    /// <summary>
    ///   Determines the current OS version based on the Environment.OSVersion.Version.
    /// </summary>
    /// <returns>A WinOs object (WinOsEnum) identifying the OS.</returns>
    public static WinOs GetOsVer()
    {
      return GetOsVer(Environment.OSVersion.Version);
    }

    #endregion
  }
}
