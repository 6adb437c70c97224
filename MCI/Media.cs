using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices; // for mci calls
using System.Runtime.CompilerServices;
using System.Threading;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;

namespace MCI
{
	public class Media : IDisposable
	{
		public const int MM_MCINOTIFY = 0x03B9; // from mmsystem.h - MCI notification

		#region "Members"
		private bool _repeat = false;
		private bool _pause = false;
		private string _mediaFileId = null;
		private static int instanceNumber = 0;
		private bool _running = false;
		private int _prevPos = -1; // previous position value
		private bool _mute = false;
		private MciNotifyWindow _notify = null;
		#endregion
		/// <summary>
		/// this event fires when a time duration has elapsed
		/// </summary>
		public event PositionEventHandler PositionChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_posChanged += value;
				InitTimer(true);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_posChanged -= value;
				if (_posChanged == null)
					InitTimer(false);
			}
		}
		private event PositionEventHandler _posChanged;
		System.Windows.Forms.Timer tmrPositionChanged = null;


		/// <summary>
		/// this event fires when play-back has finished
		/// </summary>
		public event EventHandler PlayComplete
		{
			add
			{
				if (_notify == null)
					_notify = new MciNotifyWindow();
				_notify.MciNotify += value;
			}
			remove
			{
				if (_notify != null)
					_notify.MciNotify -= value;
			}
		}


		#region "Public Methods"
		public Media()
		{
			// The alias makes each instance's MCI device distinct; the static counter is not
			// locked, so instances are assumed to be created on one thread.
			_mediaFileId = "MediaFile" + instanceNumber;
			instanceNumber++;
		}

		public void Dispose()
		{
			if (FileIsOpen) Close();
		}

		void InitTimer(bool init)
		{
			if (init)
			{
				if (tmrPositionChanged == null)
				{
					tmrPositionChanged = new System.Windows.Forms.Timer();
					// The timer is disabled first and then enabled only if play-back is running,
					// so subscribing does not start polling on a stopped file.
					tmrPositionChanged.Enabled = false;
					tmrPositionChanged.Interval = 100;
					tmrPositionChanged.Tick += new EventHandler(tmrPositionChanged_Tick);
				}
				StartTimer(_running);
			}
			else
			{
				if (tmrPositionChanged != null)
				{
					tmrPositionChanged.Stop();
					tmrPositionChanged.Dispose();
				}
				tmrPositionChanged = null;
			}
		}

		private void StartTimer(bool start)
		{
			_running = start;
			if (tmrPositionChanged != null)
				tmrPositionChanged.Enabled = _running;
		}

		private void tmrPositionChanged_Tick(object sender, EventArgs e)
		{
			int currPos = Position;
			// Position is in whole seconds, so with a 100 ms interval the event fires at most once
			// per second of play-back.
			if (_prevPos != currPos)
			{
				_prevPos = currPos;
				if (_posChanged != null)
					_posChanged(this, new PositionChangedEventArgs(currPos));
			}
		}

		/// <summary>
		/// this function provides the ability to send MCI commands
		/// to the media API. For details on the commands available,
		/// see the help file mciwin32.hlp AVAILABLE FROM MICROSOFT)
		/// </summary>
		/// <param name="command">
		/// The command to be sent.  For example: "stop {id}"
		/// ({id} is replaced with the alias of the opened file).
		/// </param>
		public void SendMci(string command)
		{
			SendMci(command, false);
		}

		public string SendMci(string command, bool expectResponse)
		{
			command = command.Replace("{id}", _mediaFileId);

			if (expectResponse)
			{
				// Replies longer than 127 characters are truncated by the buffer size.
				StringBuilder feedback = new StringBuilder(128);
				SendMciInternal(command, feedback, 128);
				return feedback.ToString();
			}
			else
			{
				SendMciInternal(command, null, 0);
				return null;
			}
		}

		private void SendMciInternal(string cmd, StringBuilder sb, int bufferLen)
		{
			// With a notify window present its handle receives MCI completion messages; otherwise
			// no callback is registered.
			IntPtr hwnd = _notify == null ? IntPtr.Zero : _notify.Handle;
			int rv = mciSendString(cmd, sb, bufferLen, hwnd);
			// Any non-zero MCI result becomes an exception carrying the MCI text and code.
			if (rv != 0) throw new MediaException(GetError(rv), rv);
		}

		private string GetError(int errNo)
		{
			StringBuilder buffer = new StringBuilder(128);
			mciGetErrorString(errNo, buffer, buffer.Capacity);
			return buffer.ToString();
		}

		public void Close()
		{
			if (FileIsOpen)
			{
				try
				{
					// Errors on close are ignored so that Dispose and Open can always reset the
					// state.
					string cmd = "close {id}";
					SendMci(cmd);
				}
				catch (Exception)
				{
					// swallow for no error
				}
			}
			StartTimer(false);
			FileIsOpen = false;
		}

		public void Stop()
		{
			if (FileIsOpen)
			{
				string cmd = "stop {id}";
				SendMci(cmd);
				StartTimer(false);
				// Back to the start, stopped.
				SendMci("seek {id} to start");
			}
		}

		/// <summary>
		/// Use this property to set and toggle the pausing of the play-back.
		/// Returns a Boolean, True if paused, False otherwise.
		/// </summary>
		/// <remarks>
		/// I don't know for sure but mci doesn't seem keep track
		/// of the paused state, so that's the reason for this property
		/// </remarks>
		public bool Pause
		{
			get
			{
				return _pause;
			}
			set
			{
				_pause = value;
				string cmd = _pause ? "pause {id}" : "resume {id}";
				SendMci(cmd);
			}
		}

		/// <summary>
		/// IsOpen returns a Boolean, True if the file is open, False 
		/// otherwise.
		/// </summary>
		private bool _isOpen;
		public bool FileIsOpen
		{
			get { return _isOpen; }
			private set { _isOpen = value; }
		}

		public bool IsPlaying
		{
			get { return (Status == "playing"); }
		}
		#endregion

		#region "Media Setup & Play-back"
		/// <summary>
		/// Provide a file to open and prepare it for play-back
		/// </summary>
		/// <param name="sFileName">Pass the complete path of the file to open</param>
		public void Open(string sFileName)
		{
			// Any earlier file is closed first, since the alias of this instance can name only one
			// open device.
			Close();
			const string cmd = "open \"{0}\" type mpegvideo alias {{id}}";
			SendMci(string.Format(cmd, sFileName)); // works for all media types except MIDI
			FileIsOpen = true;
		}

		/// <summary>
		/// Provide a file to open and prepare it for play-back - sent to a PictureBox
		/// </summary>
		/// <param name="sFileName">Pass the complete path of the file to open</param>
		/// <param name="videobox">Pass the picturebox object that will serve as the video window</param>
		public void Open(string sFileName, PictureBox videobox)
		{
			Close();
			// The video is drawn as a child of the picture box and sized to its current
			// dimensions; later resizing of the box is not followed.
			string cmd = "open \"" + sFileName + "\" type mpegvideo alias {id} style child parent " + videobox.Handle.ToInt32();
			SendMci(cmd);
			cmd = "put {id} window at 0 0 " + videobox.Width + " " + videobox.Height;
			SendMci(cmd);
			FileIsOpen = true;
		}

		/// <summary>
		/// Begins the play-back of a file that has been opened and prepared for
		/// play-back. If the file has been paused, it will resume from the position
		/// of the pause.
		/// </summary>
		public void Play()
		{
			if (FileIsOpen)
			{
				// Notify is only requested when a PlayComplete handler exists, because otherwise
				// there is no window to receive it.
				string cmd = _notify == null ? "" : " notify";
				cmd = "play {id}" + cmd;
				if (Repeat) cmd += " repeat";
				SendMci(cmd);
				StartTimer(true);
			}
		}

		public void FullScreen()
		{
			string cmd = "play {id} FullScreen";
			SendMci(cmd);
		}
		#endregion

		#region "Media Player"
		/// <summary>
		/// Use this property to get the current position of the play-back
		/// of a media file. You can also set this property to jump to a particular
		/// position within the media file if it is playing.
		/// </summary>
		public int Position
		{
			get
			{
				string strPos = SendMci("status {id} position", true);
				// MCI reports milliseconds here because the device is opened with the default time
				// format; whole seconds are returned, dropping the remainder.
				int milliseconds = int.Parse(strPos);
				return milliseconds / 1000;
			}
			set
			{
				// Seconds are converted to milliseconds; values above about 2,147,483 seconds
				// overflow.
				int milliseconds = value * 1000;
				SendMci("play {id} from " + milliseconds);
			}
		}

		/// <summary>
		/// Use this property to get the total length, in seconds, of a
		/// play-back file.
		/// </summary>
		public int Duration
		{
			get
			{
				string strLength = SendMci("status {id} length", true);
				int milliseconds = int.Parse(strLength);
				return milliseconds / 1000;
			}
		}

		/// <summary>
		/// Returns the current MCI operating mode
		/// </summary>
		public string Status
		{
			get
			{
				if (FileIsOpen)
					return SendMci("status {id} mode", true);
				else
					return "closed";
			}
		}

		/// <summary>
		/// Allows you to set and read the volume of the speakers without
		/// adjusting the volume on the system itself. The valid range is
		/// 0 to 1,000 with 0 being no sound and 1,000 being full volume.
		/// </summary>
		public int Volume
		{
			get
			{
				if (FileIsOpen)
				{
					string volume = SendMci("status {id} volume", true);
					return int.Parse(volume);
				}
				else
				{
					return 0;
				}
			}
			set
			{
				// Only the upper limit is checked; negative values go straight to MCI.
				if (value <= 1000)
				{
					SendMci("setaudio {id} volume to " + value.ToString());
				}
				else
				{
					throw new MediaException("Volume value must be between 0 and 1000", -1);
				}
			}
		}

		/// <summary>
		/// Makes it possible to loop a media file, such as a WAV, AVI, etc
		/// </summary>
		public bool Repeat
		{
			get
			{
				return _repeat;
			}
			set
			{
				_repeat = value;
			}
		}

		public bool Mute
		{
			get
			{
				return _mute;
			}
			set
			{
				_mute = value;
				if (FileIsOpen)
					SendMci("setaudio {id} " + (_mute ? "off" : "on"));
			}
		}
		#endregion

		#region "Utilities"
		/// <summary>
		/// Provides an easy way to display the play-back time using
		/// the Position property.
		/// </summary>
		/// <param name="seconds">
		/// Pass the value of the Position (or Duration) property
		/// to this function to get back a string value for display
		/// </param>
		public static string SecondsToTime(int seconds)
		{
			const int SECS_PER_HOUR = 3600, SECS_PER_MIN = 60;

			int hours = seconds / SECS_PER_HOUR;
			// Minutes wrap at 60, e.g. 3725 seconds gives 01:02:05; hours are not wrapped.
			int mins = seconds / SECS_PER_MIN; mins %= SECS_PER_MIN;
			seconds %= SECS_PER_MIN;

			return hours.ToString("00") + ":" + mins.ToString("00") + ":" + seconds.ToString("00");
		}
		#endregion

		#region "Extras"
		#region API
		[DllImport("winmm.dll", EntryPoint = "mciSendString")]
		private static extern int mciSendString(string command, StringBuilder buffer, int bufferSize, IntPtr hwndCallback);

		[DllImport("winmm.dll", EntryPoint = "mciGetErrorString")]
		private static extern int mciGetErrorString(int errorCode, StringBuilder errorText, int errorTextSize);
		#endregion

		/// <summary>
		/// A "fire and forget" kind of method for playing a Wave file stored
		/// as an embedded resource within your app
		/// </summary>
		/// <param name="wav">Pass in the name of the wav file, such as click.wav, tada.wav, etc</param>
		public static void PlayWavResource(string wav)
		{
			// set up our assembly for dynamic resource loading, based on the wav name we pass in
			string name = Assembly.GetExecutingAssembly().GetName().Name;
			Stream str = Assembly.GetExecutingAssembly().GetManifestResourceStream(name + "." + wav);
			if (str == null) return;
			// read the stream 
			byte[] snd = new byte[str.Length];
			// A single Read is assumed to fill the buffer for an embedded resource stream.
			str.Read(snd, 0, (int)str.Length);
			// play the stream
			const uint dwFlags = 0x00000001 | 0x00000004; // make sounds asyncrhonous and from memory, not the file
														  // the wav files are set as Embedded Resources, so they aren't available to play directly
			// The sound is read from the buffer after PlaySound returns, so the buffer stays pinned
			// until the next sound, which stops this one, has started.
			var playing = _wavBuffer;
			_wavBuffer = GCHandle.Alloc(snd, GCHandleType.Pinned);
			PlaySound(snd, IntPtr.Zero, dwFlags);
			if (playing.IsAllocated) playing.Free();
		}
		private static GCHandle _wavBuffer;

		[DllImport("Winmm.dll")]
		private static extern long PlaySound(byte[] data, IntPtr hMod, uint dwFlags);
		#endregion

		/// <summary>
		/// Handles one specific MCI notification: the play-back is complete.
		/// </summary>
		private class MciNotifyWindow : System.Windows.Forms.NativeWindow
		{
			protected override void WndProc(ref System.Windows.Forms.Message m)
			{
				// Every MCI notification raises the event, whatever its status code, so
				// completion, abort and superseded plays all look the same.
				if (m.Msg == MM_MCINOTIFY)
				{
					if (MciNotify != null)
						MciNotify(this, EventArgs.Empty);
				}
				base.WndProc(ref m);
			}

			public event EventHandler MciNotify;

			public MciNotifyWindow()
			{
				// Creating the handle in the constructor gives MCI a window to post to before any
				// play command.
				base.CreateHandle(new CreateParams { Caption = "" });
			}
		}
	}

	public class PositionChangedEventArgs : EventArgs
	{
		public int Position { get; private set; }

		public PositionChangedEventArgs(int num)
		{
			Position = num;
		}
	}

	[Serializable]
	public class MediaException : Exception
	{
		public int MciErrorNumber { get; private set; }

		public MediaException()
		{ }

		public MediaException(string message, int errNum) : base(message)
		{
			MciErrorNumber = errNum;
		}

		public MediaException(string message, int errNum, Exception inner) : base(message, inner)
		{
			MciErrorNumber = errNum;
		}

		protected MediaException(SerializationInfo info, StreamingContext context) : base(info, context)
		{ }
	}

	#region Delegates



	public delegate void PositionEventHandler(object sender, PositionChangedEventArgs e);
	#endregion
}
