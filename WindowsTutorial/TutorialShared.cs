using System;
using Utility;
using ManagedWinapi;
using System.Windows.Forms;
using System.IO;

namespace WindowsTutorial
{
	public static class TutorialShared
	{
		/// <summary>Given a lesson number, builds the default movie directory for it, assuming
		/// the movies follow our standard nested directory structure.</summary>
		public static string GetDefaultMovieFolder(string lessonNumber)
		{
			// "3.2.10"
			string[] pieces = lessonNumber.Split(new char[] { '.' });
			// [3, 2, 10]

			string path = String.Empty;
			string numberPrefix = String.Empty;

			foreach (string n in pieces)
			{
				// numberPrefix still holds the previous levels with a trailing dot at this point.
				path = Path.Combine(path, numberPrefix + n);
				numberPrefix += n + ".";
			}

			return path;
		}
	}

	/// <summary>Represents all possible exceptions to the Dlg syntax.</summary>
	[Serializable()]
	public class TutorialException : System.ApplicationException
	{
		public TutorialError ErrorType
		{
			get
			{
				return _errType;
			}
		}

		private TutorialError _errType = TutorialError.Unknown;

		public TutorialException()
		{
		}

		public TutorialException(string message, TutorialError errType)
			: base(message)
		{
			_errType = errType;
		}

		public TutorialException(string message, TutorialError errType, System.Exception inner)
			: base(message, inner)
		{
			_errType = errType;
		}

		protected TutorialException(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
