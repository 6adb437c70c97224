/*
 * Holds the application's settings as properties whose Category, DefaultValue, Browsable,
 * Description and Editor attributes describe them to a property grid. File and folder values are
 * stored relative and expanded on read. Setters pass values through RelativePath, which strips a
 * leading RootFolder. Getters pass them through FullPath, which joins them back onto RootFolder
 * only while AppendFullPath is true. RootFolder is the base-folder field, or AppInfo.Folder when
 * that field is empty. WindowInfoConfig is a separate holder whose Reset, also run by its
 * constructor, restores its own defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Utility;
using System.Windows.Forms;

namespace WindowsTutorial
{
	public class AppConfig
	{
		/// <summary>
		/// Attribute arguments must be compile-time constants, so these DEF_ values are consts.
		/// Each one feeds both the constructor and the matching DefaultValue attribute, so changing
		/// one here keeps the two in step.
		/// </summary>
		private const bool DEF_MuteMenuSounds = true;
		private const bool DEF_SkipMenuFade = false;
		private const bool DEF_SkipSplashScreen = true;
		private const bool DEF_AutoSizeMenu = true;
		private const bool DEF_MultiThreadFlash = true;
		private const int DEF_MenuSizePercent = 90;
		private const string DEF_DebugHotKey = "Ctrl+Shift+F12";
		private const string DEF_HelpFile = "pcAssistant.chm";
		private const string DEF_DocsFolder = "Documents";
		private const string DEF_PauseLessonHotkey = "Shift+Escape";
		private const string DEF_StopLessonHotkey = "Escape";
		private const string DEF_LessonSkipWaitHotkey = "Ctrl+F11";
		private const string DEF_LessonCopyLogHotkey = "Ctrl+Shift+F11";
		private const int DEF_MovieFadeDuration = 500;
		/// <summary>
		/// A comma-separated list whose entries begin with ~. RedoStepMovies is a plain
		/// auto-property, so these entries never go through FullPath or RelativePath.
		/// </summary>
		private const string DEF_RedoStepMovies = @"~\0\0.8.flv,~\0\0.9.flv,~\0\0.10.flv";
		public const string DefaultValueConst = @"<default>";

		public readonly string  CompanyName = "Sample Vendor Ltd";
		public readonly string  CompanyUrl = "http://www.samplevendor.example/";

		/// <summary>
		/// The Data Source value is wrapped in doubled quotes inside the verbatim string, so the
		/// connection string carries literal quotes around it. {file} is left as literal text here.
		/// </summary>
		public readonly string  DbConnStr = @"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=""{file}"";Persist Security Info=False;";
		public readonly string  DbLessonSelectQry = "SELECT * FROM [tblLessons] ORDER BY LessonsID";
		public readonly string  DbTopicsSelectQry = "SELECT * FROM [tblTopics] ORDER BY TopicID";

		public readonly int MenuFadeSteps		= 10;
		public readonly int MenuFadeInterval	= 50;

		/// <summary>
		/// Backing fields keep paths in the form RelativePath produced; the initial values are
		/// relative to RootFolder.
		/// </summary>
		private string  _FlashPlayerFile		= @"Resources\FLVPlayer.swf";
		private string  _SplashSoundFile		= @"Media\pcAssistantChime.mp3";
		private string  _MenuSoundFile			= @"Media\MenuMusic.mp3";
		private string  _LessonDBFile			= @"Lessons.accdb";
		private string  _HelpFile				= DEF_HelpFile;
		private string  _DocsFolder				= DEF_DocsFolder;
		/// <summary>
		/// Left empty, this makes RootFolder fall back to AppInfo.Folder.
		/// </summary>
		private string 	_BaseFolder				= @"";
		private string 	_MovieFolder			= @"Content";
		private string 	_ScriptFolder			= @"Lessons";

		[AdminEditable]
		public int	RunCount			{ get; set; }
		/// <summary>
		/// Wraps instead of running past int.MaxValue. int.MaxValue is odd, so the reset value is 3
		/// + 1 = 4, and counting then resumes from 4.
		/// </summary>
		public int IncrementRunCount()
		{
			if( RunCount == int.MaxValue ) RunCount = 3 + ( RunCount & 1 );
			else RunCount += 1;
			return RunCount;
		}

		public bool AppendFullPath	{ get; set; }
		/// <summary>
		/// Joins a path onto RootFolder only when AppendFullPath is true and the path is not
		/// rooted. For example, with root C:\App, "Media\x.mp3" becomes "C:\App\Media\x.mp3". A
		/// rooted path, or any path while AppendFullPath is false, comes back unchanged. Any
		/// exception is swallowed and the input is returned as given.
		/// </summary>
		public string FullPath( string path )
		{
			try
			{
				if( !(Path.IsPathRooted( path ) || (false == AppendFullPath)) )
					return Path.Combine( RootFolder, path );
			}
			catch {}
			return path;
		}
		/// <summary>
		/// Case-insensitive prefix test against RootFolder plus one separator, done by lowering
		/// both strings. With root C:\App, "c:\app\Lessons" becomes "Lessons". Paths outside the
		/// root stay absolute. This runs regardless of AppendFullPath, so setters strip the root
		/// even when getters will not add it back.
		/// </summary>
		public string RelativePath( string path )
		{
			try
			{
				if( path.ToLower().StartsWith( ( RootFolder + Path.DirectorySeparatorChar ).ToLower() ) )
					return path.Substring( RootFolder.Length + 1 );
			}
			catch {}
			return path;
		}

		public      Point       MenuLocation    { get; set; }
		public      Size        MenuSize        { get; set; }
							  
		/// <summary>
		/// Auto-properties get their starting values from the DEF_ constants. CompletedLessons gets
		/// a fresh list so ResetCompletedLessons has something to clear. Properties not set here,
		/// such as DebugMode, start at the type default, which matches their DefaultValue(false).
		/// </summary>
		public AppConfig()
		{
			MuteMenuSounds		= DEF_MuteMenuSounds;
			SkipMenuFade		= DEF_SkipMenuFade;
			SkipSplashScreen	= DEF_SkipSplashScreen;
			AutoSizeMenu		= DEF_AutoSizeMenu;
			MenuSizePercent		= DEF_MenuSizePercent;
			CompletedLessons	= new List<int>();
			MultiThreadFlash	= DEF_MultiThreadFlash;
			LessonHotkeyShowDebugger = DEF_DebugHotKey;
			MovieFadeDuration	= DEF_MovieFadeDuration;
			RedoStepMovies      = DEF_RedoStepMovies;

			LessonHotkeyPause = DEF_PauseLessonHotkey;
			LessonHotkeyStop = DEF_StopLessonHotkey;
			LessonHotkeySkipWait = DEF_LessonSkipWaitHotkey;
			LessonHotkeyCopyLog = DEF_LessonCopyLogHotkey;
		}

									  
		[AdminEditable]
		[Category("Debug Settings")]
		[DefaultValue( false )]
		public bool	SkipMenuIntros		{ get; set; }
		[AdminEditable]
		[Category( "Debug Settings" )]
		[DefaultValue( false )]
		public bool	DebugMode			{ get; set; }
		[Category( "Debug Settings" )][DefaultValue( false )][AdminEditable]
		public bool	AllowAllInputToProcess	{ get; set; }
		[Category( "Debug Settings" )][DefaultValue( false )][AdminEditable]
		public bool	DisableBlockInput	{ get; set; }
		[Category( "Debug Settings" )][DefaultValue( false )][AdminEditable]
		public bool AlwaysUseHelper64	{ get; set; }
		[Category( "Debug Settings" )][DefaultValue( DEF_DebugHotKey )][AdminEditable]
		public string LessonHotkeyShowDebugger { get; set; }

		[Category( "Performance Options" )][DefaultValue( false )][AdminEditable]
		public bool SimpleMenuGraphics		{ get; set; }
		[Category( "Performance Options" )][DefaultValue( DEF_MultiThreadFlash )][AdminEditable]
		public bool MultiThreadFlash		{ get; set; }
		[Category( "Performance Options" )][DefaultValue( DEF_MovieFadeDuration )][AdminEditable]
		public int MovieFadeDuration { get; set; }


		/// <summary>
		/// ResetCompletedLessons calls Clear on this list, so it relies on the list being non-null.
		/// The setter is public, so a caller can replace the list.
		/// </summary>
		[Category( "Lessons" )][AdminEditable]
		public List<int> CompletedLessons { get; set; }
		[Category( "Lessons" )][DefaultValue( 0 )][AdminEditable]
		public int LastLessonCompleted { get; set; }
		[Category( "Lessons" )][DefaultValue( 0 )][AdminEditable]
		public int MaxLessonCompleted { get; set; }

		public void ResetCompletedLessons()
		{
			CompletedLessons.Clear();
		}

		[Category("Preferences")]
		[DefaultValue( DEF_MuteMenuSounds )]
		[Browsable( false )]
		public bool	MuteMenuSounds		{ get; set; }
		[Category("Preferences")]
		[DefaultValue( DEF_SkipSplashScreen )]
		[Browsable( false )]
		public bool	SkipSplashScreen	{ get; set; }
		[UserEditable]
		[Category("Preferences")]
		[DefaultValue( DEF_SkipMenuFade )]
		public bool	SkipMenuFade		{ get; set; }

		[UserEditable]
		[Category( "Preferences" )]
		[DefaultValue( DEF_AutoSizeMenu )]
		[Description( "Set to true if you want the Main Menu to be auto-sized and centered each time it starts." )]
		public bool	AutoSizeMenu		{ get; set; }
		[UserEditable]
		[Category("Preferences")]
		[DefaultValue( DEF_MenuSizePercent )]
		[Description( "What percentage of the screen should be occupied by the menu. Used only if AutoSizeMenu is true. Default: 90" )]
		public int	MenuSizePercent		{ get; set; }
		
		[Category("Preferences")][DefaultValue(DEF_PauseLessonHotkey)][UserEditable]
		[Description( "Pressing this key on the keyboard while a Lesson is playing will pause the Lesson." )]
		public string LessonHotkeyPause { get; set; }
		[Category("Preferences")][DefaultValue(DEF_StopLessonHotkey)][UserEditable]
		[Description( "Pressing this key on the keyboard during a Lesson will Stop the Lesson and show the Main menu." )]
		public string LessonHotkeyStop { get; set; }
		[Category("Preferences")][DefaultValue(DEF_LessonSkipWaitHotkey)]
		[Description( "Pressing this key on the keyboard during a Lesson will skip any wait conditions and continue on to the next step." )]
		public string LessonHotkeySkipWait { get; set; }
		[Category("Preferences")][DefaultValue(DEF_LessonCopyLogHotkey)]
		[Description( "Pressing this key on the keyboard during a Lesson will copy the script log to the clipboard." )]
		public string LessonHotkeyCopyLog { get; set; }

		/// <summary>
		/// Reads the _BaseFolder field rather than the BaseFolder property. That property's getter
		/// calls FullPath, which reads RootFolder again, so going through it would recurse.
		/// </summary>
		public string RootFolder
		{
			get
			{
				var path = _BaseFolder;
				if (path.IsEmpty()) path = AppInfo.Folder;
				return path;
			}
		}


		/// <summary>
		/// This DefaultValue literal repeats the _FlashPlayerFile initializer, so change both
		/// together. The same pairing applies to the other Files and Folders properties that use
		/// literals.
		/// </summary>
		[Category("Files")]
		[DefaultValue(@"Resources\FLVPlayer.swf")]
		[AdminEditable]
		[Editor( typeof( System.Windows.Forms.Design.FileNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string FlashPlayerFile {
			get {
				return FullPath( _FlashPlayerFile );
			}
			set {
				_FlashPlayerFile = RelativePath( value );
			}
		}

		/// <summary>
		/// Browsable(false) keeps this out of the property grid, though the getter and setter still
		/// apply the path conversion.
		/// </summary>
		[Category("Files")]
		[DefaultValue( @"Media\pcAssistantChime.mp3" )]
		[Browsable( false )]
		[Editor( typeof( System.Windows.Forms.Design.FileNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string SplashSoundFile {
			get {
				return FullPath( _SplashSoundFile );
			}
			set {
				_SplashSoundFile = RelativePath( value );
			}
		}

		[Category("Files")]
		[DefaultValue( @"Media\MenuMusic.mp3" )]
		[Browsable( false )]
		[Editor( typeof( System.Windows.Forms.Design.FileNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string MenuSoundFile {
			get {
				return FullPath( _MenuSoundFile );
			}
			set {
				_MenuSoundFile = RelativePath( value );
			}
		}

		[Category("Files")]
		[DefaultValue( @"Lessons.accdb" )]
		[AdminEditable]
		[Editor( typeof( System.Windows.Forms.Design.FileNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string LessonDBFile {
			get {
				return FullPath( _LessonDBFile );
			}
			set {
				_LessonDBFile = RelativePath( value );
			}
		}

		[Category("Files")]
		[DefaultValue( DEF_HelpFile  )]
		[AdminEditable]
		[Editor( typeof( System.Windows.Forms.Design.FileNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string HelpFile {
			get {
				return FullPath( _HelpFile );
			}
			set {
				_HelpFile = RelativePath( value );
			}
		}

		[Category("Folders")]
		[AdminEditable]
		[DefaultValue( DEF_DocsFolder )]
		[Editor( typeof( System.Windows.Forms.Design.FolderNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string DocsFolder {
			get {
				return FullPath( _DocsFolder );
			}
			set {
				_DocsFolder = RelativePath( value );
			}
		}
									
		[Category("Folders")]
		[AdminEditable]
		[DefaultValue( @"" )]
		[Editor( typeof( System.Windows.Forms.Design.FolderNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string BaseFolder {
			get {
				return FullPath( _BaseFolder );
			}
			set {
				_BaseFolder = value;
			}
		}

		[Category("Folders")]
		[AdminEditable]
		[DefaultValue( @"Content" )]
		[Editor( typeof( System.Windows.Forms.Design.FolderNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string MovieFolder {
			get {
				return FullPath( _MovieFolder );
			}
			set {
				_MovieFolder = RelativePath( value );
			}
		}

		[Category("Folders")]
		[AdminEditable]
		[DefaultValue( @"Lessons" )]
		[Editor( typeof( System.Windows.Forms.Design.FolderNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public string ScriptFolder {
			get {
				return FullPath( _ScriptFolder );
			}
			set {
				_ScriptFolder = RelativePath( value );
			}
		}


		/// <summary>
		/// Kept as one string; the comma split and the order of playback are not done in this
		/// class.
		/// </summary>
		[Category("Files")]
		[DefaultValue( DEF_RedoStepMovies )]
		[AdminEditable]
		[Editor( typeof( System.Windows.Forms.Design.FileNameEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		[Description("A comma-separated list of movies to play when a script time-out occurs while waiting for the user to complete a task. The files will be played one at a time, in succession, each time the user fails to complete a task.")]
		public string RedoStepMovies { get; set; }
	}


	/// <summary>
	/// Settings for window listing: a refresh hotkey, periodic auto-update, excluded window class
	/// names and a window size.
	/// </summary>
	public class WindowInfoConfig
	{
		public WindowInfoConfig()
		{
			Reset();
		}
		/// <summary>
		/// Restores only the hotkey, the auto-update pair and ExcludeClasses. IncludeHiddenWindows
		/// and WindowSize keep whatever value they had, so a later Reset does not touch them.
		/// </summary>
		public void Reset()
		{
			HotKeyRefresh = "Win+Ctrl+F5";
			AutoUpdate = false;
			AutoUpdateInterval = 5000; // miliseconds
			// these are phantom windows likely to be present
			// Note that the White Tooltips behind the Help & Support Text are a serious annoyance in Win7 Beta
			// But the new ones as of RC are less than annoying. Leaving this in for now. (Also affects Word 2010 tooltips for ribbons.) 12/22/2009
			//
			// VBFloatingPalette - Sent by Visual Studio, annoying
			// VsTipWindow - also sent my Visual Studio
			// TPUtilWindow - appears when unlocking and re-locking the taskbar, annoying
			// IME - used by Asian language-input
			// MSCTFIME UI - used by Asian language-input
			ExcludeClasses = "tooltips_class32|VBFloatingPalette|VsTipWindow|TPUtilWindow|IME|MSCTFIME UI";
		}

		public bool IncludeHiddenWindows { get; set; }
		public string HotKeyRefresh { get; set; }
		/// <summary>
		/// A single pipe-separated string of class names, as set in Reset; it is not split here.
		/// </summary>
		public string ExcludeClasses { get; set; }
		public bool AutoUpdate { get; set; }
		public int AutoUpdateInterval { get; set; }
		public Size WindowSize { get; set; }
	}
}
