/*
 * Two EventArgs payloads with plain read-write properties and no validation. One carries a status
 * message and a completion flag, and the other an exception. Both also carry a FlashMode value and
 * an arbitrary State object that handlers can use to relate the event to its context.
 */
using System;

namespace WindowsTutorial
{
	public class MovieStatusArgs : System.EventArgs
	{
		private string		mMsg;
		private bool		mComplete;
		private FlashMode	mMode;
		private object		mState;

		public string Message {
			get { return mMsg; }
			set { mMsg = value; }
		}

		public bool Complete {
			get { return mComplete; }
			set { mComplete = value; }
		}

		public FlashMode Mode {
			get { return mMode; }
			set { mMode = value; }
		}

		public object State {
			get { return mState; }
			set { mState = value; }
		}
	}

	public class MovieErrorEventArgs : System.EventArgs
	{
		private Exception	mError;
		private FlashMode	mMode;
		private object		mState;

		public Exception Ex {
			get { return mError; }
			set { mError = value; }
		}

		public FlashMode Mode {
			get { return mMode; }
			set { mMode = value; }
		}

		public object State {
			get { return mState; }
			set { mState = value; }
		}


	}

}
