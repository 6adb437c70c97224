using System;
using Utility;

namespace WindowsTutorial
{
	/// <summary>Standard event arg types for async event handlers.</summary>
	internal class TutorialEventArgs : EventArgs
	{
		/// <summary>
		/// The token is passed back unchanged so a handler can tell which request raised the event.
		/// </summary>
		public TutorialEventArgs(object token) { this.Token = token; }
		public object Token { get; private set; }
	}

	/// <summary>Event callback's argument type for: Completed</summary>
	internal class TutorialCompleteArgs : TutorialEventArgs
	{
		public TutorialCompleteArgs(object token, bool success)
			: base(token) { Success = success; }

		public bool Success { get; set; }
	}

	/// <summary>Event callback's argument type for: Error</summary>
	internal class TutorialErrorArgs : TutorialEventArgs
	{
		public TutorialErrorArgs(object token, Exception ex)
			: base(token) { Error = ex; }

		public Exception Error { get; private set; }
	}

	/// <summary>Event callback's argument type for: Status</summary>
	internal class TutorialStatusArgs : TutorialEventArgs
	{
		public TutorialStatusArgs(object token, string status, StatusLevel level) : base(token)
		{
			Status = status; Level = level;
		}

		public string Status { get; private set; }
		public StatusLevel Level { get; private set; }
	}
}
