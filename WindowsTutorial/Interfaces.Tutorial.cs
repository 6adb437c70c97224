/*
 * Enums, an input hook contract and event delegates shared by the tutorial window, its scripts and
 * its input capture.
 */
using System;
using System.Windows.Forms;

namespace WindowsTutorial {
	internal enum NamedRectType { Nowhere, Mouse, Screen, ActiveWin, ActiveMenu, Everywhere }
	/// <summary>Defines possible modes to use the Tutorial in.</summary>
	public enum TutorialMode {
		/// <summary>Window contains is for in-app tutorials</summary>
		Standalone,
		/// <summary>User clicked specific dictionary Lesson from pcAssistant</summary>
		Lessons,
		/// <summary>User clicked Browse from pcAssistant to Load any tutorial Lesson</summary>
		Browse,
		Search
	}
	public enum TutorialError { Unknown, Syntax, Runtime }
	/// <summary>
	/// Backed by uint because ALIAS_ONLY, 0x80000000, is above the int range; values are single
	/// bits meant to be combined.
	/// </summary>
	public enum KnownFolderFlags : uint {
		None = 0,
		CREATE = 0x00008000,
		DONT_VERIFY = 0x00004000,
		DONT_UNEXPAND = 0x00002000,
		NO_ALIAS = 0x00001000,
		INIT = 0x00000800,
		DEFAULT_PATH = 0x00000400,
		NOT_PARENT_RELATIVE = 0x00000200,
		SIMPLE_IDLIST = 0x00000100,
		ALIAS_ONLY = 0x80000000,
	}
	/// <summary>
	/// Implicit values make None 0, Mouse 1 and Key 2, so Mouse | Key is 3.
	/// </summary>
	[Flags()]
	internal enum UserInputType { None, Mouse, Key }

	/// <summary>
	/// Horizontal bits sit in 1 to 4 and vertical bits in 16 to 64, so TR is 16 + 2 = 18; masking
	/// with 7 or 112 splits the two axes.
	/// </summary>
	[Flags()]
	internal enum InternalContentAlign {
		Undefined = 0,
		Left = 1, Right = 2, Center = 4,
		Top = 16, Middle = 32, Bottom = 64,
		TR = Top + Right, TL = Top + Left, TC = Top + Center,
		BR = Bottom + Right, BL = Bottom + Left, BC = Bottom + Center,
		MR = Middle + Right, ML = Middle + Left, MC = Middle + Center
	}
	public enum FlashMode { None, Swf, Flv }
	public enum FlashEvents { FSCommand, FlashCall, ReadyState, CanvasError, MetaData, Status }
	public interface IInputHook {
		void Start();
		void Stop();
		bool Enabled { get; set; }
	}

	//Events
	public enum KeyEventType { KeyDown, KeyUp }//Keyboard
	internal delegate void TutorialCompleteHandler(object sender, TutorialCompleteArgs e);
	internal delegate void TutorialErrorHandler(object sender, TutorialErrorArgs e);
	internal delegate void TutorialEventHandler(object sender, TutorialEventArgs e);
	internal delegate void TutorialStatusHandler(object sender, TutorialStatusArgs e);
}
