using System;

namespace WindowsTutorial
{
	/// <summary>
	/// Event data for a notification from a flash canvas: what happened, to which movie, and a
	/// short text about it.
	/// </summary>
	public class MovieEventArgs : EventArgs
	{
		public MovieEventArgs(FlashEvents ev, FlashMode mode, string message) {
			Event = ev;
			Mode = mode;
			Message = message;
		}

		public FlashEvents Event { get; private set; }
		public FlashMode Mode { get; private set; }
		public string Message { get; private set; }

		public override string ToString() {
			return string.Format("{0} {1}: {2}", Mode.ToString().ToUpper(), Event, Message);
		}
	}
}
