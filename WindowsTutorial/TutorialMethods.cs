/*
 * Hooks global mouse and keyboard input, filters it against allow rules, and provides
 * script-callable methods that move and click the mouse, find windows and controls, show overlays,
 * magnifiers and mouse blockers, and wait for input, windows or areas. The constructor captures
 * the creating thread's SynchronizationContext, and PostEvent marshals events raised from hook
 * callbacks or the 50 ms System.Timers tick back to that thread. Each long-running operation is an
 * AsyncWait registered by its script token in _disposeOnAbort. MarkComplete posts Completed and
 * then removes and disposes the wait, while Abort disposes every wait and stored object. Area
 * specifier strings become RectItems through ParseRectItem, and window descriptors are resolved by
 * FindAllWins, FilterWindows and StringMatcher.
 */
using ManagedWinapi;
using ManagedWinapi.Windows;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Utility.Accessibility;
using Utility;
using System.Windows.Automation;
using System.Windows.Forms;
using Utility.Forms;
using Utility.Windows;
using System.ComponentModel;
using System.Threading;
using System.Timers;

namespace WindowsTutorial
{
	/// <summary>
	/// A class to perform various OS manipulation actions.
	/// The public methods of the class are intended to be called by name from a tutorial script.
	/// </summary>
	internal class TutorialMethods : IDisposable
	{
		const bool DEBUG_INPUT = false;
		/// <summary>
		/// Both hooks are created in CreateInputHooks from the constructor, so the public
		/// MouseEvent and KeyEvent accessors can forward to them right away.
		/// </summary>
		private MouseHook _mouseEvents = null;
		private KeyHook _keybdEvents = null;
		/// <summary>
		/// Set to DateTime.Now at the start of every hook callback, before any filtering, and reset
		/// to DateTime.MinValue by Init, so MinValue means no input since the script started.
		/// </summary>
		public DateTime LastKeyboardInput { get;private set; }
		public DateTime LastMouseInput { get; private set; }
		/// <summary>
		/// Read once when the type is initialised; AllowAllCurrentProcessInput compares the owning
		/// process of the target window against it.
		/// </summary>
		private static int _currentProcId = Process.GetCurrentProcess().Id;

		/// <summary>
		/// Lies outside FormWindowState's defined values, so GetWindowState can return it when no
		/// window matches without clashing with a real state.
		/// </summary>
		public const FormWindowState WindowNotFound = (FormWindowState)(-1);

		/// <summary>
		/// Occurs when an async operation called by the script completes 
		/// successfully or otherwise.
		/// </summary>
		public event EventHandler<TutorialCompleteArgs> Completed;
		
		/// <summary>
		/// Occurs when a status message is generated for diagnostic purposes.
		/// </summary>
		public event EventHandler<TutorialStatusArgs> StatusUpdate;
		
		/// <summary>
		/// Occurs when an async thread of TutorialMethods throws an exception.
		/// It is raised on the main thread.
		/// </summary>
		public event EventHandler<TutorialErrorArgs> AsyncError;

		/// <summary>
		/// Holds every active operation keyed by its Token. AddWait uses Dictionary.Add, so a
		/// second operation with the same token throws. ClearAllWaits, PauseActions and
		/// FindMagnifier all work from this map.
		/// </summary>
		private Dictionary<object, AsyncWait> _disposeOnAbort = new Dictionary<object, AsyncWait>();
		/// <summary>
		/// Maps a helper object, such as an Overlay form, to the AsyncWait that owns it, so an
		/// event handler that only receives the sender can find its operation. ClearStore disposes
		/// any key that is IDisposable.
		/// </summary>
		private Dictionary<object, AsyncWait> _asyncStoredData = new Dictionary<object, AsyncWait>();
		/// <summary>
		/// Allow rules consulted by InnerFilterUserInput when filtering is on; the first rule whose
		/// IsMatch succeeds lets the event through. BlockInput and Abort clear it.
		/// </summary>
		private List<UserInput> _allowedInput = new List<UserInput>();
		/// <summary>
		/// Areas inside which mouse moves are blocked. Outside all of them, moves pass without the
		/// allow rules being consulted.
		/// </summary>
		private List<RectItem> _blockMouseMoves = new List<RectItem>();
		/// <summary>
		/// Replaced by a fresh 50 ms timer in CreateInputHooks; its ticks drive Timer_Tick and
		/// through it every AsyncWait.RegisterTimer callback.
		/// </summary>
		private System.Timers.Timer _timeEvents = new System.Timers.Timer(50);
		/// <summary>
		/// Keys whose KeyDown passed the filter. Their KeyUp is later forced through even if the
		/// rules have changed, so the target never sees a press without a release. Init and
		/// resuming from a pause clear it.
		/// </summary>
		private HashSet<Keys> _keysAllowedUp = new HashSet<Keys>();
		/// <summary>
		/// Same role for mouse buttons, tracked only through LButtonDown and LButtonUp actions.
		/// </summary>
		private HashSet<MouseButtons> _buttonsAllowedUp = new HashSet<MouseButtons>();

		/// <summary>
		/// Flag value: the Mouse bit routes mouse hook events through FilterUserInput and the Key
		/// bit does the same for keyboard events. None turns filtering off while the hooks still
		/// timestamp input.
		/// </summary>
		public UserInputType FilterInput { get;set; }
		public bool AllowAllCurrentProcessInput { get; set; }
		/// <summary>
		/// Target of PostEvent and PostAction. Handlers for Completed, StatusUpdate, AsyncError,
		/// InputBlocked and Timer_Tick run on this context.
		/// </summary>
		private SynchronizationContext _threadSyncContext = null;
		/// <summary>
		/// Remembered by FindWin so that "&lt;win&gt;" can return the last window found and
		/// "&lt;last&gt;" or "~" can reuse the last descriptor.
		/// </summary>
		private SystemWindow _lastFoundWin = null;
		private string _lastWinInfo = string.Empty;


		/// <summary>
		/// Initializes a new instance of the <see cref="TutorialMethods"/> class.
		/// </summary>
		public TutorialMethods()
		{
			// Construction must happen on a thread that already has a context, such as a Windows
			// Forms UI thread. Without one, events could not be marshaled, so construction throws.
			_threadSyncContext = SynchronizationContext.Current;
			if (_threadSyncContext == null)
				throw new Exception("Thread Synchronization Context is null!");

			this.FilterInput = UserInputType.None;
			// Hook subscriptions are made here, before any caller can attach handlers through
			// MouseEvent or KeyEvent. The hooks are enabled separately by Init or
			// EnableInputHooks.
			CreateInputHooks();
		}

		#region User Input Hooks
		/// <summary>
		/// Occurs when a mouse button or wheel event occurs.
		/// </summary>
		public event EventHandler<MouseHookEventArgs> MouseEvent
		{
			// Handlers are attached straight to the hook and are not routed through PostEvent, so
			// they run wherever the hook raises its event. MouseWaitInfo relies on this to see
			// events as they occur.
			add { _mouseEvents.MouseEvent += value; }
			remove { _mouseEvents.MouseEvent -= value; }
		}

		/// <summary>
		/// Occurs when a keydown or keyup event occurs on the keyboard.
		/// </summary>
		public event EventHandler<KeyHookEventArgs> KeyEvent
		{
			add { _keybdEvents.KeyEvent += value; }
			remove { _keybdEvents.KeyEvent -= value; }
		}

		/// <summary>
		/// Occurs when user input is blocked by the input filter.
		/// </summary>
		public event EventHandler<InputHookEventArgs> InputBlocked;


        /// <summary>
        /// Occurs every 0.05 seconds.
        /// </summary>
        public event EventHandler<EventArgs> Timer_Tick;

		/// <summary>
		/// Filters the user input.
		/// </summary>
		/// <param name="e">The <see cref="InputHookEventArgs"/> instance containing the event data.</param>
		private void FilterUserInput(InputHookEventArgs e)
		{
			// InnerFilterUserInput decides whether the event is blocked. Events that pass are then
			// recorded here, so the matching up event can be let through later.
			InnerFilterUserInput(e);
			if (e.Handled)
				return;

			// For mouse events only LButtonDown adds and LButtonUp removes, keyed by the event's
			// Button value; other actions leave the set alone.
			if (e is MouseHookEventArgs)
			{
				var ea = e as MouseHookEventArgs;
				if (ea.Action == MouseActions.LButtonDown)
					this._buttonsAllowedUp.Add(ea.Button);
				else if (ea.Action == MouseActions.LButtonUp)
					this._buttonsAllowedUp.Remove(ea.Button);
			}
			else
			{
				// Any event that is not a mouse event is treated as a keyboard event, and every
				// event other than KeyDown removes the key from the set.
				var ea = e as KeyHookEventArgs;
				if (ea.Event == KeyEventType.KeyDown)
					this._keysAllowedUp.Add(ea.Key);
				else
					this._keysAllowedUp.Remove(ea.Key);
			}
		}

		/// <summary>
		/// Filters the user input.
		/// </summary>
		/// <param name="e">The <see cref="InputHookEventArgs"/> instance containing the event data.</param>
		private void InnerFilterUserInput(InputHookEventArgs e)
		{
			// An event that another handler has already marked as handled is left untouched.
			if (e.Handled) return;
			var mea = e as MouseHookEventArgs;
			var kea = e as KeyHookEventArgs;
			bool isMouse = (mea != null);

			// Example: A is allowed and pressed, so its KeyDown passes and A is added to
			// _keysAllowedUp. BlockInput then clears every rule, yet A's KeyUp still passes here.
			// Without this check, the application would see A stuck down.
			var allowUp = isMouse
				? (mea.Action == MouseActions.LButtonUp && this._buttonsAllowedUp.Contains(mea.Button))
				: (kea.Event == KeyEventType.KeyUp && this._keysAllowedUp.Contains(kea.Key));

			if (allowUp)
			{
				OnStatus(null, StatusLevel.Debug, "Forced allow Up input event: " + e.ToString());
				return;
			}

			// Moves are blocked only if their location falls inside one of the move-block areas,
			// tested with RectOrDefault. A blocked move still gets a last chance through the
			// process and allow-rule checks below.
			if (isMouse && mea.Action == MouseActions.Move)
			{
				var blocked = false;
				var count = _blockMouseMoves.Count;
				for (int i = 0; i < count; i++)
				{
					var blockArea = _blockMouseMoves[i];
					if (blockArea.RectOrDefault.Contains(mea.Location))
					{
						blocked = true;
						break;
					}
				}

				// If no rect is blocking it, allow the move.
				if (!blocked)
					return;
			}

			// When set, input aimed at a window of this process passes. For mouse events that is
			// the window under the cursor; for keys it is the foreground window. Errors while
			// looking up the window or process are reported, and the event falls through to the
			// allow rules.
			if (AllowAllCurrentProcessInput)
			{
				try
				{
					SystemWindow win = null;
					if (isMouse)
						win = SystemWindow.FromPoint(mea.Location);
					else
						win = SystemWindow.ForegroundWindow;

					if (win != null && win.Process.Id == _currentProcId)
					{
						OnStatus(null, StatusLevel.Debug, "Allowed input to current process " + e.ToString());
						return;
					}
				}
				catch (Exception ex)
				{
					OnStatus(null, StatusLevel.Error, "Error with AllowAllCurrentProcessInput: " + ex.Message);
				}
			}

			foreach (var input in _allowedInput)
			{
				var allowed = input.IsMatch(e);
				if (allowed)
					return;
			}

			// The event is marked handled before InputBlocked is raised, and Send waits for the
			// host's handlers on the owner thread. A host handler can therefore clear Handled to
			// let the event through, and its decision is in place before the hook callback
			// returns.
			e.Handled = true;

			this.PostEvent(InputBlocked, e, true);
			if (e.Handled)
				OnStatus(null, StatusLevel.Debug, "Blocked input " + e.ToString());
			else
				OnStatus(null, StatusLevel.Debug, "Host Allowed Pre-blocked Input: " + e.ToString());

			// The configuration switch is applied after the InputBlocked event and the log entry,
			// so blocking is still reported but the input is never actually suppressed.
			if (Config.App.DisableBlockInput)
				e.Handled = false;
		}

		/// <summary>
		/// Handles the mouse hook event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="MouseHookEventArgs"/> instance containing the event data.</param>
		private void UserInput_MouseEvent(object sender, MouseHookEventArgs e)
		{
			try
			{
				this.LastMouseInput = DateTime.Now;
				// Fast path: when moves are allowed and no move-block areas exist, moves skip
				// filtering entirely.
				if (e.Action == MouseActions.Move && AllowMouseMoves && this._blockMouseMoves.Count == 0)
				{
					return;
				}

				// Click and DoubleClick actions are never filtered here; only button down and up,
				// wheel and blocked moves can be suppressed.
				if (e.Action == MouseActions.Click || e.Action == MouseActions.DoubleClick)
					return;

				if (UserInputType.None != ((this.FilterInput & UserInputType.Mouse)))
					this.FilterUserInput(e);
			}
			catch (Exception ex)
			{
				// Exceptions from the hook callback are posted as AsyncError with a null token
				// instead of propagating into the hook.
				OnAsyncError(ex);
			}
		}

		/// <summary>
		/// Handles the keyboard hook event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="KeyHookEventArgs"/> instance containing the event data.</param>
		private void UserInput_KeyboardEvent(object sender, KeyHookEventArgs e)
		{
			try
			{
				this.LastKeyboardInput = DateTime.Now;
				if (UserInputType.None != ((this.FilterInput & UserInputType.Key)))
					this.FilterUserInput(e);
			}
			catch (Exception ex)
			{
				OnAsyncError(ex);
			}
		}


		/// <summary>
		/// Allow mouse move events without filtering when no move-blocking areas are set?
		/// </summary>
		public bool AllowMouseMoves { get;set; }

		/// <summary>
		/// Creates the input hooks.
		/// </summary>
		private void CreateInputHooks()
		{
			this._mouseEvents = new MouseHook();
			this._mouseEvents.MouseEvent += UserInput_MouseEvent;
			this._keybdEvents = new KeyHook();
			this._keybdEvents.KeyEvent += UserInput_KeyboardEvent;

			// The timer created by the field initializer is replaced here. AsyncWait timers are
			// checked only on these ticks, so their resolution is about 50 ms.
			_timeEvents = new System.Timers.Timer(50);
			_timeEvents.Elapsed += TimeEvents_Elapsed;
            _timeEvents.Start();
		}

        private void TimeEvents_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A System.Timers.Timer without a synchronizing object raises Elapsed on a thread-pool
            // thread, so the tick is posted without waiting to the owner thread.
            // AsyncWait.OnTimerTick therefore runs there.
            if (Timer_Tick != null)
                this.PostEvent(Timer_Tick, EventArgs.Empty);
        }

        /// <summary>
        /// Enables or disables input filtering.
        /// </summary>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public void EnableInputHooks(bool enable)
		{
			// Both hooks are switched together; Init, PauseActions and Abort all go through this
			// method.
			this._mouseEvents.Enabled = enable;
			this._keybdEvents.Enabled = enable;
		}

		/// <summary>
		/// Gets the allowed input.
		/// </summary>
		public ICollection<UserInput> AllowedInput
		{
			// Returns the live list, so rules added by the caller take effect on the very next
			// hook event.
			get { return this._allowedInput; }
		}

		/// <summary>
		/// Gets the block mouse moves.
		/// </summary>
		public ICollection<RectItem> BlockMouseMoves
		{
			get { return this._blockMouseMoves; }
		}
		#endregion

		#region Event Invocation - Explicit Event to Share Context 
		/// <summary>
		/// Posts an event Asynchronously.
		/// </summary>
		/// <typeparam name="TEventArgs">The type of the event args.</typeparam>
		/// <param name="handler">The event handler to call.</param>
		/// <param name="args">The args.</param>
		void PostEvent<TEventArgs>(EventHandler<TEventArgs> handler, TEventArgs args) where TEventArgs : EventArgs
		{
			this.PostEvent(handler, args, false);
		}

		void PostEvent<TEventArgs>(EventHandler<TEventArgs> handler, TEventArgs args, bool waitForReturn) where TEventArgs : EventArgs
		{
			if (handler == null)
				return;

			// If the caller is already on the owner thread, the handler is invoked directly.
			// Otherwise Send blocks until the handler returns, while Post only queues the call.
			if (_threadSyncContext != SynchronizationContext.Current)
			{
				SendOrPostCallback callback = delegate(object obj)
				{
					// The callback receives the args as object and casts them back with as, so
					// handlers see the same instance that was posted.
					handler(this, obj as TEventArgs);
				};

				if (waitForReturn)
					_threadSyncContext.Send(callback, args);
				else
					this._threadSyncContext.Post(callback, args);
			}
			else
				handler(this, args);
		}

		/// <summary>
		/// Runs an action on the owner thread.
		/// </summary>
		/// <typeparam name="T">The type of the action argument.</typeparam>
		/// <param name="action">The action.</param>
		/// <param name="arg">The argument.</param>
		/// <param name="waitReturn">if set to <c>true</c> waits for the action to return.</param>
		void PostAction<T>(Action<T> action, T arg, bool waitReturn)
		{
			// Same dispatch rule as PostEvent: direct on the owner thread, otherwise Send to wait
			// for completion or Post to queue.
			if (_threadSyncContext != SynchronizationContext.Current)
			{
				if (waitReturn)
					_threadSyncContext.Send(delegate(object o) { action((T)o); }, arg);
				else
					_threadSyncContext.Post(delegate(object o) { action((T)o); }, arg);
			}
			else
				action(arg);
		}
		#endregion

		/// <summary>
		/// Called when the async operation completed successfully.
		/// </summary>
		private void OnComplete(object token, bool success)
		{
			// Used when an operation finishes without an AsyncWait, such as WaitExist finding its
			// area at once. Completed is posted, then any wait registered under the token is
			// removed and disposed; an unregistered token is ignored.
			this.PostEvent(Completed, new TutorialCompleteArgs(token, success));
			RemAssocWait(token);
		}

		private void OnComplete(AsyncWait aw)
		{
			// Reached from AsyncWait.MarkComplete. Completed is posted with the wait's token and
			// result, then the wait is removed and disposed, which also disposes its children.
			this.PostEvent(Completed, new TutorialCompleteArgs(aw.Token, aw.Success));
			this.RemWait(aw);
		}

		/// <summary>
		/// Called when the async operation failed with an exception.
		/// </summary>
		/// <param name="ex">The ex.</param>
		private void OnAsyncError(Exception ex)
		{
			// Errors not tied to an operation carry a null token.
			this.PostEvent(AsyncError, new TutorialErrorArgs(null, ex));
		}

		/// <summary>
		/// Called when the async operation failed with an exception.
		/// </summary>
		/// <param name="ex">The ex.</param>
		private void OnAsyncError(AsyncWait aw, Exception ex)
		{
			// RemWait throws when the token is null, so the operation is removed and disposed only
			// when it has a token. That removal ends the operation after the error is posted.
			object tag = null;
			if (aw != null) tag = aw.Token;

			this.PostEvent(AsyncError, new TutorialErrorArgs(tag, ex));
			if (tag != null)
				RemWait(aw);
		}

		private void OnStatus(object token, StatusLevel level, string status)
		{
			this.PostEvent(StatusUpdate, new TutorialStatusArgs(token, status, level));
		}

		private void OnStatus(object token, StatusLevel level, string status, params object[] args)
		{
			OnStatus(token, level, string.Format(status, args));
		}

		#region Storage and Helpers for WaitXXXX Methods

		/// <summary>
		/// Dictionary.Add throws if the same helper object is stored twice.
		/// </summary>
		private void Store(object key, AsyncWait data)
		{
			lock (_asyncStoredData)
				this._asyncStoredData.Add(key, data);
		}

		void SafeDispose(IDisposable obj)
		{
			if (obj != null) obj.Dispose();
		}

		void RemStore(object key)
		{
			if (key != null)
			{
				lock (_asyncStoredData)
					this._asyncStoredData.Remove(key);
			}
		}

		/// <summary>
		/// Reverse lookup: every key mapped to this wait is removed. The ToArray snapshot allows
		/// removal while iterating.
		/// </summary>
		void RemAssocStore(AsyncWait val)
		{
			if (val != null)
			{
				lock (_asyncStoredData)
				{
					foreach (KeyValuePair<object, AsyncWait> pair in _asyncStoredData.ToArray())
					{
						if (pair.Value == val)
							this._asyncStoredData.Remove(pair.Key);
					}
				}
			}			
		}

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException when the key is absent, for example
		/// when a form's Click fires after its entry was already removed.
		/// </summary>
		AsyncWait Retrieve(object key, bool remove)
		{
			AsyncWait info = null;
			lock (_asyncStoredData)
			{
				info = _asyncStoredData[key];
				if (remove)
					this._asyncStoredData.Remove(key);
			}
			return info;
		}

		/// <summary>
		/// Disposes the operation without raising Completed, so the host gets no completion for a
		/// cancelled token.
		/// </summary>
		public void CancelOperation(object token)
		{
			RemAssocWait(token);
		}

		/// <summary>
		/// Keys are copied and the map cleared under the lock, then disposed outside it. Dispose
		/// code that calls RemStore or RemAssocStore therefore finds an already empty map.
		/// </summary>
		public void ClearStore()
		{
			object[] keys = null;
			lock (_asyncStoredData)
			{
				keys = _asyncStoredData.Keys.ToArray();
				_asyncStoredData.Clear();
			}

			foreach (object o in keys)
			{
				SafeDispose(o as IDisposable);
			}
		}

		/// <summary>
		/// Each wait's Dispose unhooks events, stops its timer and disposes its children. The map
		/// is emptied first so those calls find nothing left to remove.
		/// </summary>
		public void ClearAllWaits()
		{
			AsyncWait[] info = null;
			lock (_disposeOnAbort)
			{
				info = _disposeOnAbort.Values.ToArray();
				_disposeOnAbort.Clear();
			}

			foreach (AsyncWait o in info)
				SafeDispose(o);
		}

		/// <summary>
		/// Reads the map without taking the lock; WaitInfo and MouseWaitInfo use it so that a wait
		/// already registered by its caller is not added twice.
		/// </summary>
		bool IsWaitListed(AsyncWait waitInfo)
		{
			if (waitInfo.Token == null)
				throw new ArgumentException("waitInfo", "The Token field of the waitInfo argument cannot be null.");

			return _disposeOnAbort.ContainsKey(waitInfo.Token);
		}

		/// <summary>
		/// A duplicate token makes Dictionary.Add throw ArgumentException, so only one active
		/// operation per token can exist.
		/// </summary>
		void AddWait(AsyncWait waitInfo)
		{
			if (waitInfo.Token == null)
				throw new ArgumentException("waitInfo", "The Token field of the waitInfo argument cannot be null.");

			lock (_disposeOnAbort)
				this._disposeOnAbort.Add(waitInfo.Token, waitInfo);
		}

		void RemWait(AsyncWait waitInfo)
		{
			if (waitInfo.Token == null)
				throw new ArgumentException("waitInfo", "The Token field of the waitInfo argument cannot be null.");

			RemAssocWait(waitInfo.Token);
		}

		/// <summary>
		/// The entry is removed under the lock and disposed outside it. A null token returns at
		/// once, and an unknown token yields null, which the null-tolerant dispose skips.
		/// </summary>
		void RemAssocWait(object token)
		{
			if (token == null) return;

			AsyncWait info = null;
			lock (_disposeOnAbort)
			{
				info = _disposeOnAbort.GetOrDefault(token);
				this._disposeOnAbort.Remove(token);
			}

			SafeDispose(info);
		}

		/// <summary>
		/// Pausing disables both hooks so no input is filtered or awaited. Resuming clears the up
		/// lists, so presses made during the pause do not force their releases through. Each wait
		/// then applies its own pause behaviour.
		/// </summary>
		public void PauseActions(bool paused)
		{
			EnableInputHooks(!paused);
			if (!paused)
				ClearInputAllowedUpLists();

			foreach (var aw in this._disposeOnAbort)
				aw.Value.Pause(paused);
		}

		public void PauseActions(bool paused, object token)
		{
			// The indexer throws KeyNotFoundException for a token with no active operation.
			this._disposeOnAbort[token].Pause(paused);
		}

		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			// Disposing behaves exactly like aborting: filtering off, hooks disabled, allow rules
			// cleared, and every wait and stored object disposed.
			this.Abort();
		}
		#endregion

		#region Script Methods

		public void Init()
		{
			// Resetting to MinValue lets the script tell that no input has arrived since it
			// started.
			LastKeyboardInput = DateTime.MinValue;
			LastMouseInput = DateTime.MinValue;
			ClearInputAllowedUpLists();
			EnableInputHooks(true);
		}

		private void ClearInputAllowedUpLists()
		{
			_keysAllowedUp.Clear();
			_buttonsAllowedUp.Clear();
		}

		/// <summary>
		/// Cancels the currently running script or any object that is waiting for
		/// OS events, like a mouse or keyboard event.
		/// </summary>
		public void Abort()
		{
			// FilterInput is reset first so hook events still in flight stop being filtered. The
			// waits are disposed before ClearStore, so their own Dispose calls remove their store
			// entries and ClearStore then disposes only what is left.
			this.FilterInput = UserInputType.None;
			this.EnableInputHooks(false);
			this._allowedInput.Clear();
			this.ClearAllWaits();
			this.ClearStore();
		}

		#region MouseMove, Mouse, WaitMouse, WaitMouseMove
		/// <summary>
		/// Moves the mouse to an area specifier.
		/// </summary>
		/// <param name="args">The args.</param>
		[TutorialMethod(Immediate = true)]
		public void MouseMove(string[] args, object token)
		{
			// ParseRect throws on any area error here, and only the top-left corner is used,
			// including any sub-rectangle offset from the specifier.
			var rc = ParseRect(args[0]);
			OnStatus(token, StatusLevel.Debug, string.Format("MouseMove {0}", rc.Location));
			ManagedWinapi.Mouse.Move(rc.Location);
		}

		[TutorialMethod(Immediate = true, AcceptsObjects=true)]
        public void Mouse(object[] args, object token)
        {
            // The button and action names are parsed case-insensitively.
            var button = (MouseButtons)Enum.Parse(typeof(MouseButtons), (string)args[0], true);
            var action = (MouseActions)Enum.Parse(typeof(ManagedWinapi.MouseActions), (string)args[1], true);
            var wheelCount = 0;
            Point? loc = null;

			// For Wheel and HWheel the third argument is the wheel count and no location is
			// passed. For other actions an optional third argument is a target whose top-left
			// corner becomes the location.
			if (action == ManagedWinapi.MouseActions.Wheel ||
				action == ManagedWinapi.MouseActions.HWheel)
			{
				wheelCount = Utility.TypeHelper.Cast<int>(args[2]);
			}
			else if (args.Length > 2)
			{
				// Cached gives a resolved snapshot. An invalid target throws a TutorialException
				// carrying the error type of the RectItem's own error.
				var ri = CreateRectItem(args[2]).Cached;
				if (!ri.IsValid)
					throw new TutorialException(Utility.StringExtensions.Fmt("The Target passed to the \"Mouse\" method is invalid. Description: \"{0}\" Error: \"{1}\"", args[2], ri.Error.Message), TryGetErrorType(ri.Error));

				loc = ri.Rect.Location;
			}

            OnStatus(token, StatusLevel.Debug, string.Format("Mouse {0}-{1} {2}", button, action, loc));
            ManagedWinapi.Mouse.Send(button, action, loc, wheelCount);
        }
		#endregion


		/// <summary>
		/// Displays a semi-transparent window of a specified color over a specified area.
		/// </summary>
		/// <param name="args">The args.</param>
		[TutorialMethod]
		public void Overlay(string[] args, object token)
		{
			var rcSpec = args[0];
			// Optional arguments are a colour name (default Lime) and a window title; the colour
			// goes through Color.FromName.
			var color = args.Try(1, "Lime");
			var title = args.Try(2, "Window Overlay");
			var rc = ParseRect(rcSpec);
			// The wait is created before the size check, so an empty area can still report a
			// failed completion for the token right away.
			var wait = new AsyncWait(this, token){ Name = Utility.StringExtensions.Fmt("Overlay [{0}]", rcSpec)};
			// Size.IsEmpty is true only when both width and height are zero, so a zero-width but
			// non-zero-height area still gets a form.
			if (rc.Size.IsEmpty)
			{
				OnStatus(token, StatusLevel.Debug, "Warning: Empty Overlay Rect: " + rc);
				wait.MarkComplete(false);
				return;
			}

			OnStatus(token, StatusLevel.Debug, "Display Overlay at " + rc);
			var frm = new Form()
			{
				StartPosition = FormStartPosition.Manual,
				FormBorderStyle = FormBorderStyle.None,
				ControlBox = false,
				TopMost = true,
				Text = title,
				Name = "WindowOverlayForm",
				BackColor = Color.FromName(color),
				Opacity = .25,
				Location = rc.Location,
				Size = rc.Size
			};
			// The form is disposed with the wait, the wait is registered under the script token,
			// and the form-to-wait mapping lets the Click handler find the wait from the sender.
			wait.Tag = frm;
			wait.AddDispose(frm);
			this.AddWait(wait);
			this.Store(frm, wait);
			frm.Click += (s, e) => 
			{ 
				// Retrieve removes the mapping before the form closes. MarkComplete then posts
				// Completed and disposes the wait, which disposes the already closed form.
				var info = Retrieve(s, true); 
				(s as Form).Close(); 
				info.MarkComplete(true);
			};
			frm.Show();
			// If showing the form changed its size, the requested size is applied again.
			if (frm.Size != rc.Size)
				frm.Size = rc.Size;
		}

		/// <summary>
		/// Sets the win state.
		/// </summary>
		/// <param name="args">The args.</param>
		/// <exception cref="TutorialException">
		/// The window state is invalid, or the window was not found.
		/// </exception>
		[TutorialMethod(Immediate = true)]
		public void SetWinState(string[] args, object token)
		{
			// A visible window is required; FindWin throws a runtime TutorialException when none
			// matches.
			var sw = FindWin(args[0], true, true);
			FormWindowState state;
			var cur = sw.WindowState;
			// The current state is read before the change so the log shows both. An unknown state
			// name raises a syntax error listing every FormWindowState name.
			if (!Utility.EnumHelper.TryParse(args[1], out state))
			{
				string msg = "Invalid Window State: {0}. Valid values are {1}.";
				throw new TutorialException(msg.Fmt(args[1], String.Join(", ", Enum.GetNames(typeof(FormWindowState)))), TutorialError.Syntax);
			}

			sw.WindowState = state;
			OnStatus(token, StatusLevel.Info, ("WinState Current: {0} New: {1}").Fmt(cur, sw.WindowState));
		}

        /// <summary>
        /// Highlights the border of a specified window.
        /// </summary>
        [TutorialMethod(Immediate=true)]
        public void DrawWinBorder(string[] args, object token)
        {
            var winD = args[0];
            // The optional colour name defaults to Red and is resolved with Color.FromName.
            var color = args.Try(1, "Red");

            var win = FindWin(args[0], true, true);
            OnStatus(token, StatusLevel.Debug, "Highlighting window: " + WinDesc(winD));

			win.Highlight(Color.FromName(color));
        }

        

        #region WaitMouseMove and WaitMouse
        /// <summary>
        /// Pauses script execution until the mouse cursor enters a specified area.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod(AcceptsObjects=true)]
        public void WaitMouseMove(object[] args, object token)
        {
			// A refresh interval of 250 ms means the area is re-resolved at most that often, while
			// the test polls every 50 ms.
			var rcItem = CreateRectItem(args[0],250);
            var wi = new WaitInfo<RectItem>(this, token){ State = rcItem, Interval = 50 };
            wi.Name = Utility.StringExtensions.Fmt( "Mouse move [{0}]", rcItem.ToString());

            // An error or empty area ends the wait as failed; otherwise the wait succeeds once
            // Control.MousePosition lies inside the area.
            wi.Test = ewi =>
                {
					var item = ewi.State;
					var rc = ewi.State.RectOrDefault;
					if (item.Error != null)
					{
						ewi.OnStatus(StatusLevel.Warning, "The specified MouseMove area is invalid. Aborting Wait. Details: " + item.Error.Message);
						ewi.MarkComplete(false);
					}
					else if (rc.Size.IsEmpty)
					{
						ewi.OnStatus(StatusLevel.Warning, "The specified MouseMove area is empty. Aborting Wait.");
						ewi.MarkComplete(false);
					}
	

					return rc.Contains(Control.MousePosition);
                };
            // The second argument is a timeout in seconds; when it is missing the empty string
            // parses as 0, which waits forever.
            wi.SetTimeout(args.Try(1, string.Empty).ToString());
			wi.Start();
        }



        /// <summary>
        /// Pauses script execution until a mouse button is pressed.
        /// </summary>
        /// <param name="args">The args.</param> 
        [TutorialMethod(AcceptsObjects=true)]
        public void WaitMouse(object[] args, object token)
        {
            // Without a target the whole screen is the target, so any matching click completes the
            // wait.
            RectItem rcItem = NamedRect.Everywhere;
			if (args.Length > 2)
			{
				// A refresh interval of 0 leaves the RectItem's own interval unchanged, and an
				// invalid target is rejected before waiting starts.
				rcItem = CreateRectItem(args[2], 0);
				if (!rcItem.IsValid)
					throw new TutorialException(Utility.StringExtensions.Fmt("The Target passed to the \"WaitMouse\" method is invalid. Description: \"{0}\" Error: \"{1}\"", args[2], rcItem.Error.Message), TryGetErrorType(rcItem.Error));
			}

			var wi = new MouseWaitInfo(this, token)
                  {
                      Button = Utility.EnumHelper.Parse<MouseButtons>(args[0].ToString()), 
                      Action = Utility.EnumHelper.Parse<MouseActions>(args[1].ToString()),
                      SubjectRect = rcItem
                  };

			// Unless the fourth argument is true, an allow rule for this button, action and target
			// is added, so the awaited click can reach the application while input is filtered.
			var allow = AsBool(args.Try(3));
			if (!allow)
			{
                var input = new MouseInput()
                {
                    Action = wi.Action,
                    Button = wi.Button,
                    Target = wi.SubjectRect
                };

                _allowedInput.Add(input);
			}

			if (wi.Action == MouseActions.Move)
				throw new TutorialException("WaitMouse cannot be used to detect Move events. Use WaitMouseMove instead.", TutorialError.Syntax);

			wi.Name = "WaitMouse {0} {1} [{2}]".Fmt(wi.Button, wi.Action, wi.SubjectRect.ToStringSafe("anywhere"));
            OnStatus(token, StatusLevel.Debug, wi.Name);
            // Start hooks MouseEvent and registers the wait under its token.
            wi.Start();
        }
        #endregion


        #region WaitKey
        /// <summary>
        /// Pauses script execution until a key is pressed.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod]
        public void WaitKey(string[] args, object token)
        {
            KeyWaitInfo wi = new KeyWaitInfo(this, token);
            wi.Name = "WaitKeys " + args[0];
            // The first argument lists alternative combinations separated by '|', for example
            // "A|B"; pressing any one of them completes the wait.
            var keyToks = args[0].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var keys = new HashSet<KeyCombination>();
			KeyCombination kc;

            foreach (var tok in keyToks)
			{
				kc = KeyCombination.Parse(tok);
				keys.Add(kc);
			}

            // Unless the second argument is true, every key used by any of the combinations is
            // added as an allow rule, so the awaited keys reach the application while input is
            // filtered.
            if (!AsBool(args.Try(1)))
            {
                var allow = new HashSet<Keys>();
                foreach (var combo in keys)
                    allow.UnionWith(combo.GetAllKeysUsed(true, true));

                var input = new KeyInput() { KeyList = allow };
                _allowedInput.Add(input);
            }

            wi.RequireKeys = keys;
            // KeyWaitInfo.Start only hooks the keyboard event, so the wait is registered here
            // first.
            this.AddWait(wi);
            OnStatus(token, StatusLevel.Debug, wi.Name);
            wi.Start();
        }
        #endregion

        /// <summary>
        /// Injects a string of keyboard events.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod(Immediate=true)]
        public void SendKeys(string[] args, object token)
        {
            var keyStr = args[0];
            // A true second argument uses SendWait, which blocks until the keys have been
            // processed; otherwise Send returns at once.
            var wait = AsBool(args.Try(1));

            if (wait)
                System.Windows.Forms.SendKeys.SendWait(keyStr);
            else
                System.Windows.Forms.SendKeys.Send(keyStr);
        }

       
        #region WaitWinClose, WaitWin, WaitWinState

        /// <summary>
        /// Pauses script execution until an area is not found.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod]
        public void WaitNotExist(string[] args, object token)
        {
            var rcSpec = args[0];
            var timeExpr = args.Try(1);
            var ignoreMissingArea = AsBool(args.Try(2));
            // With ignoreError, errors other than syntax errors yield an empty rectangle, so an
            // area whose window is missing already counts as not existing.
            Rectangle rc = ParseRect(rcSpec, true);
            if (rc.IsEmpty)
            {
                // The wait completes at once as a success, with a warning unless the third
                // argument is true.
                if(!ignoreMissingArea)
                    OnStatus(token, StatusLevel.Warning,"WaitNotExist: Object not found: " + rcSpec);
                this.OnComplete(token, true);
                return;
            }

            OnStatus(token, StatusLevel.Debug, "WaitNotExist: Waiting for object to close: " + rcSpec);
            var wi = new WaitInfo<String>(this, token) { State = rcSpec };
            wi.Name = "WaitNotExist [{0}]".Fmt(rcSpec);
            // The specifier is re-parsed on every poll, so the window or control is looked up
            // again each time.
            wi.Test = ewi => this.ParseRect(ewi.State, true).IsEmpty;
            wi.CompleteMsg = ewi => "WaitNotExist: Object Successfully Closed: {0}".Fmt(ewi.State);
            wi.TimeoutMsg = ewi =>  "WaitNotExist: Timeout waiting for object to close: {0}".Fmt(ewi.State);
            
            wi.Start(timeExpr);
        }


        /// <summary>
        /// Pauses script execution until an area if found.
        /// </summary>
        /// <param name="args">The area specifier.</param>
        [TutorialMethod]
        public void WaitExist(string[] args, object token)
        {
            var rcSpec = args[0];
            var timeExpr = args.Try(1);


            Rectangle rc = ParseRect(rcSpec, true);
            // If the area already resolves to a non-empty rectangle, the operation completes at
            // once without creating a wait.
            if (!rc.IsEmpty)
            {
                OnStatus(token, StatusLevel.Debug, "WaitExist: Object already exists: " + rcSpec);
                this.OnComplete(token, true);
                return;
            }

            OnStatus(token, StatusLevel.Debug, "WaitExist: Waiting for object: " + rcSpec);
            var wi = new WaitInfo<String>(this, token) { State = rcSpec };
            wi.Test = ewi =>
            {
                var area = ParseRect(ewi.State, true);
                // The rectangle found is kept in Tag so the completion message can show it.
                ewi.Tag = area;
                return !area.IsEmpty;
            };
            wi.Name = "WaitExist [{0}]".Fmt(rcSpec);
            wi.CompleteMsg = ewi => "WaitExist: Object Found: {0} {1}".Fmt(ewi.State, ewi.Tag);
            wi.TimeoutMsg = ewi => "WaitExist: Timeout waiting for object: " + ewi.State;

            wi.Start(timeExpr);
        }

        /// <summary>
        /// Pauses script execution until a context menu is opened.
        /// </summary>
        /// <param name="args">The window and control specifier.</param>
        [TutorialMethod]
        public void WaitMenu(string[] args, object token)
        {
            // With "<menu>" placed first, WaitWin receives that as its window descriptor, which
            // FindAllWins resolves to the active context menu.
            WaitWin(args.PushFirst("<menu>"),token);
        }

        /// <summary>
        /// Pauses script execution until a window is opened.
        /// </summary>
        /// <param name="args">The window and control specifier.</param>
        [TutorialMethod]
        public void WaitWin(string[] args, object token)
        {
            var winD = args[0];
            var timeExpr = args.Try(1);

            this.OnStatus(token, StatusLevel.Debug, String.Format("Waiting for Window Creation: {0}", WinDesc(winD)));
            var wi = new WaitInfo<String>(this, token) { State = winD };
            wi.Test = ewi =>
            {
                // No exception when missing and a visible window is required. The window found is
                // kept in Tag, where CompleteMsg reads it; that only runs after Test has
                // succeeded.
                var win = FindWin(ewi.State, false, true);
                ewi.Tag = win;
                return win != null;
            };
            wi.CompleteMsg = ewi => "Window Created: {0} [{1}]".Fmt(WinDesc(ewi.State), (ewi.Tag as SystemWindow).HWnd);
            wi.TimeoutMsg = ewi => "WaitWin: Timeout occurred while waiting for window: " + ewi.State;

            wi.Start(timeExpr);
        }

        /// <summary>
        /// Pauses script execution until a window is closed.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod]
        public void WaitWinClose(string[] args, object token)
        {
            var winD = args[0];
            var timeExpr = args.Try(1);
            var ignoreMissingWin = AsBool(args.Try(2));
            var winName = WinDesc(winD);


            // The window must be visible now. If it is missing, the call throws unless the third
            // argument is true, in which case the operation completes at once as a success.
            var win = FindWin(winD, false, true);
            if (win == null)
            {
                if (!ignoreMissingWin)
                    throw new TutorialException("Window was not found (So cannot wait for close): " + winName, TutorialError.Runtime);

                OnStatus(token, StatusLevel.Debug, "Window not found: {0}. Assumed already closed.".Fmt( winName));
                this.OnComplete(token, true);
                return;
            }

            OnStatus(token, StatusLevel.Debug, String.Format("Waiting for window to close: {0} [{1}].", winName, win.HWnd));
            // The specific SystemWindow found now is polled. Another window that later matches the
            // same description does not matter, and a window that is gone or hidden counts as
            // closed.
            var wi = new WaitInfo<SystemWindow>(this, token) { State = win };
            wi.Tag = winName;
            wi.Test = ewi => !ewi.State.Exists || !ewi.State.Visible;
            wi.CompleteMsg = ewi => "Window Closed: {0} [{1}]".Fmt(ewi.Tag, ewi.State.HWnd);
            wi.TimeoutMsg = ewi => "Timeout occurred while waiting for window to close: " + ewi.Tag;
            wi.Start(timeExpr);
        }

        #endregion

        /// <summary>
        /// Makes the specified window active.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <exception cref="TutorialException">The window was not found.</exception>
        [TutorialMethod(Immediate = true)]
        public void Activate(string[] args, object token)
        {
            var winD = args[0];
            var win = FindWin(winD, true, true);
            OnStatus(token, StatusLevel.Debug, String.Format("Activating Window {0} [{1}].", WinDesc(winD), win.HWnd));
            // A minimized window is restored to Normal before Activate so that activation shows
            // it.
            if (win.WindowState == FormWindowState.Minimized)
                win.WindowState = FormWindowState.Normal;

            win.Activate();
        }

        /// <summary>
        /// Brings the specified window to the top of the desktop.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <exception cref="TutorialException">The window was not found.</exception>
        [TutorialMethod(Immediate=true)]
        public void BringToTop(string[] args, object token)
        {
            var winD = args[0];
            var win = FindWin(winD, true, true);
            OnStatus(token, StatusLevel.Debug, String.Format("Bringing Window To Top {0} [{1}].", WinDesc(winD), win.HWnd));

            win.BringToTop();
        }

        /// <summary>
        /// Pauses script execution until a magnify window is closed.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod]
        public void WaitMagnify(string[] args, object token)
        {
            var id = args.Try(0);
            // FindMagnifier falls back to the first active magnifier when the id is missing or
            // unmatched. The wait then polls every 50 ms until that magnifier's zoom window is
            // null or disposed.
            var magnifier = FindMagnifier(id);
            var wi = new WaitInfo<Magnifier>(this, token) { Interval = 50, Name = "WaitMagnify", State = magnifier };
            wi.Test = wmi => wmi.State.IsClosed;
            wi.Start(args.Try(1));
        }

        /// <summary>
        /// Closes an existing Magnify window.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod(Immediate=true)]
        public void CloseMagnify(string[] args, object token)
        {
            var searchId = args.Try(0);
			// The ignore flag defaults to "true", so a missing magnifier is silent unless the
			// second argument is false-like.
			var ignoreMissingWin = AsBool(args.Try(1, "true"));
            var item = FindMagnifier(searchId);
            if (item == null)
            {
                if(!ignoreMissingWin)
                    OnStatus(token, StatusLevel.Warning, "Cannot close magnify window. The specified window or id was not found.");
                return;
            }

            OnStatus(token, StatusLevel.Debug, "Closing magnify window.");
            // Disposing closes the zoom window inside Stop, where _isStopping suppresses
            // DestroyMe, so no Completed event is raised for the magnifier's own token.
            this.RemWait(item);
        }

        /// <summary>
        /// Displays a magnify window over an area.
        /// </summary>
        [TutorialMethod(AcceptsObjects=true)]
        public void Magnify(object[] args, object token)
        {
            var obj = args[0];
            // Arguments after the target are "name:value" properties handled by
            // Magnifier.SetProps.
            var nvArgs = args.SubArray(1).Select(o => o.ToString());

            // The Magnifier constructor registers itself through AddWait, so the token must not
            // already be in use.
            var ir = new Magnifier(this, token, CreateRectItem(obj, 0));
            ir.SetProps(nvArgs);

			// UnlockInput defaults to "Left Click", so by default a left click on the magnified
			// area is allowed through the filter. "m:false" sets it to null and adds no rule,
			// while "r" is shorthand for "Right Click".
			if (ir.UnlockInput.NotEmpty())
			{
				if (ir.UnlockInput == "r")
					ir.UnlockInput = "Right Click";

                // The rule is parsed from "Mouse " plus the text, then bound to the magnifier's
                // Subject, so clicks count only inside that area.
                var input = UserInput.Parse("Mouse " + ir.UnlockInput) as MouseInput;

                input.Target = ir.Subject;
                _allowedInput.Add(input);
			}

			ir.Start();
        }

		/// <summary>
		/// Creates a window over a specified area which blocks mouse input to controls or applications
		/// behind the block window.
		/// </summary>
		/// <param name="args">The args.</param>
		[TutorialMethod(AcceptsObjects = true)]
		public void BlockMouseOver(object[] args, object token)
		{
			var spec = args[0];
			var nvArgs = args.SubArray(1).Select(o => o.ToString());

			var rcItem = CreateRectItem(spec, 0);
			// The MouseBlocker constructor registers the wait; Start shows the blocking form and,
			// unless "u:false" is given, tracks the area every 200 ms.
			var ir = new MouseBlocker(this, token, rcItem);
			ir.SetProps(nvArgs);
			ir.Start();
		}

        /// <summary>
        /// Allows the specified keyboard input to pass through to the application, if input 
        /// filtering is activated automatically by work-product methods such as Magnify or BlockMouseOver.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod(Immediate=true, AcceptsObjects=true)]
        public void AllowInput(object [] args, object token)
        {
            // The first up to three arguments are parsed as a UserInput rule. An optional fourth
            // argument gives a mouse rule its target area.
            var input = UserInput.Parse(args.Take(Math.Min(3,args.Length)).Cast<string>().ToArray());
            if (args.Length > 3)
            {
                if (args[3] == null)
                    throw new TutorialException("The target item passed to AllowInput is null.", TutorialError.Runtime);

                var item = CreateRectItem(args[3]);
                (input as MouseInput).Target = item;
                if (!item.IsValid)
                    throw new TutorialException("The target item passed to AllowInput is invalid.", TutorialError.Syntax);
            }

            _allowedInput.Add(input);
        }

        /// <summary>
        /// Clears the allowed input and filters the specified input types.
        /// </summary>
        /// <param name="args">The args.</param>
        [TutorialMethod(Immediate=true)]
        public void BlockInput(string[] args, object token)
        {
            // Existing allow rules and move-block areas are cleared before the new filter applies.
            // The default string names both input types.
            _allowedInput.Clear();
            _blockMouseMoves.Clear();
            FilterInput = Utility.EnumHelper.Parse<UserInputType>(args.Try(0, "Mouse|Key"));
        }

		/// <summary>
		/// Blocks all input from the system until finished.
		/// </summary>
		/// <param name="args">The args.</param>
		/// <param name="token">The token.</param>
		[TutorialMethod]
		public void BlockAllInput(string[] args, object token)
		{
			var wait = new AsyncWait(this, token);
			// The InputBlocker lives only as long as the wait. Nothing here completes the wait, so
			// blocking lasts until the token is cancelled or the script is aborted.
			wait.AddDispose(new InputBlocker());
			AddWait(wait);
		}

		/// <summary>
		/// Calls Process.Start(args[0]) with any extra args as arguments.
		/// </summary>
		/// <param name="args">The args.</param>
		[TutorialMethod(Immediate=true)]
		public void Run(string[] args, object token)
		{
			// Environment variables are expanded first. Without a separate argument string, a
			// command starting with a quote is split after the closing quote: "\"my app.exe\" -v"
			// gives the executable "\"my app.exe\"" and the arguments "-v".
			var exe = Environment.ExpandEnvironmentVariables(args[0]);
			var argsStr = args.Try(1);
			if (argsStr == null)
			{
				// Quote problem.
				if (exe.StartsWith("\""))
				{
					var ind = exe.IndexOf('"', 1);
					if (ind != -1)
					{
						argsStr = exe.Substring(ind + 1).TrimStart();
						exe = exe.Substring(0, ind + 1);
					}
				}
			}

			Process.Start(new ProcessStartInfo(exe, argsStr));
		}

		[TutorialMethod(Immediate = true)]
		public void Test(string[] args, object token)
		{
			Action<string> Disp = s => OnStatus(token, StatusLevel.Info, s);
			// Reports each item of the tree view under the mouse cursor together with its
			// rectangle.
			var win = SystemWindow.FromPoint(Control.MousePosition);
			var list = new SystemTreeView(win);
			foreach (var item in list.Items)
				Disp("{0} [Rect: {1}]".Fmt(item.Text, item.Rectangle));
		}

		[TutorialMethod(Immediate = true)]
		public void FlashTaskbar(string[] args, object token)
		{
			var win = FindWin(args[0], true, true);
			var cText = args.Try(1, "");
			// The flash count defaults to 3, and the third argument defaults to "1", so flashing
			// is on unless a false-like value is given.
			int count = 3;
			if (cText.NotEmpty())
				count = int.Parse(cText);

			var flash = AsBool(args.Try(2, "1"));
			Taskbar.FlashTaskbarTab(win.HWnd, count, flash);
		}

		/// <summary>
		/// Lists the items in a TreeView or ListView sub-window.
		/// </summary>
		/// <param name="args">The args.</param>
		[TutorialMethod(Immediate = true)]
		public void ListItems(string[] args, object token)
		{
			// Arguments are the list type, the parent window descriptor and the control
			// descriptor. A missing parent throws inside FindCtl, while a missing control returns
			// null and is reported here.
			var ctl = FindCtl(args[1], args[2]);
			if (ctl == null)
				throw new TutorialException("Child/Control window not found in the specified parent window: {0}".Fmt(CtlDesc(args[2])), TutorialError.Runtime);

			string items = null;
			var type = args[0];
			// Only the lowercase names "treeview" and "listview" are accepted. Tree items come out
			// as an indented tree string and list items as names joined by CRLF.
			if (type == "treeview")
				items = GetTreeViewItems(ctl.HWnd).ToTreeString(true);
			else if (type == "listview")
				items = GetListViewItems(ctl.HWnd).Join("\r\n");
			else throw new TutorialException("Invalid type for ListItems: " + type, TutorialError.Syntax);

			this.OnStatus(token, StatusLevel.Info, items);
		}
		#endregion

		#region Diagnostic Methods
		/// <summary>
		/// Executes a delegate after a specified delay.
		/// </summary>
		/// <param name="milliseconds">The milliseconds.</param>
		/// <param name="action">The action.</param>
		private void StartDelayedAction(double milliseconds, Action action, AsyncWait parent)
		{
			StartDelayedAction(milliseconds, action, false, parent);
		}

		/// <summary>
		/// Executes a delegate after a specified delay.
		/// </summary>
		/// <param name="milliseconds">The milliseconds.</param>
		/// <param name="action">The action.</param>
		/// <param name="runOnBackgroundThread">if set to <c>true</c> runs the delegate on the .NET thread pool.</param>
		private void StartDelayedAction(double milliseconds, Action action, bool runOnBackgroundThread, AsyncWait parent)
		{
			AsyncWait waitOp;
			// A zero delay runs the action immediately, on this thread or queued to the pool,
			// without creating a wait.
			if (milliseconds == 0d)
			{
				DoAction(action, runOnBackgroundThread);
			}
			else
			{
				// A fresh object() token cannot collide with script tokens in _disposeOnAbort.
				// Adding the wait to the parent's dispose list means disposing the parent, for
				// example a magnifier cancelled during its start delay, also cancels the pending
				// action.
				waitOp = new AsyncWait<Action>(this, new object()) { State = action, Name = "Start Delayed: " + parent.Name };
				this.AddWait(waitOp);
				parent.AddDispose(waitOp);
				// The delay is checked only on 50 ms ticks, so it fires on the first tick at or
				// after the interval; a 1500 ms delay fires at about 1500 to 1550 ms. After
				// running, the wait removes and disposes itself.
				waitOp.Timer += (wi) =>
				{
					DoAction((wi as AsyncWait<Action>).State, runOnBackgroundThread);
					this.RemWait(wi);
				};

				waitOp.RegisterTimer(milliseconds.ToInt());
			}
		}

		private void DoAction(Action action, bool background)
		{
			if (background)
			{
				// Background actions are queued to the .NET thread pool and run off the owner
				// thread.
				WaitCallback cb = delegate { action(); };
				ThreadPool.QueueUserWorkItem(cb);
			}
			else
				action();
		}


		/// <summary>
		/// Gets the desktop list view.
		/// </summary>
		/// <value>The desktop list view.</value>
		public SystemListView DesktopListView
		{
			get
			{
				try
				{
					// Failures are posted as AsyncError with no token and yield null, so "<desk>"
					// then finds no window.
					return DesktopIcons.GetDesktopListView();
				}
				catch (Exception ex)
				{
					this.OnAsyncError(null, ex);
					return null;
				}
			}	
		}


		static public string[] GetListViewItems(IntPtr listViewWindowHandle)
		{
			var uie = AccessItem.FromHandle(listViewWindowHandle);
			if (uie == null)
				throw new ArgumentException("The specified window handle did not correspond to a ui element.");

			// Only direct children whose control type is "list item" are listed, by their
			// accessible names.
			return uie.Children
					.Where(a => a.ControlType == "list item")
					.Select(a => a.Name)
					.ToArray();
		}

		static public TreeList<String> GetTreeViewItems(IntPtr treeViewWindowHandle)
		{
			var uie = AccessItem.FromHandle(treeViewWindowHandle);
			if (uie == null)
				throw new ArgumentException("The specified window handle did not correspond to a ui element.");

			var tree = new TreeList<String>(null);
			// The tree is built from the root element with a child selector limited to "tree view
			// item" elements and a selector that takes each element's name.
			tree.Add(uie,
					uie1 => uie1.Children.Where(ch => ch.ControlType == "tree view item"),
					uie1 => uie1.Name);

			return tree;
		}
		#endregion

		#region Parsing Methods

		/// <summary>
		/// Joins the arguments from start onward with single spaces; a start at or beyond the array
		/// length gives an empty string.
		/// </summary>
		public string JoinArgs(string[] args, int start)
		{
			var sb = new StringBuilder();
			for (int i = start; i < args.Length; i++)
			{
				if (i != start)
					sb.Append(' ');

				sb.Append(args[i]);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Splits script arguments that are seperated by whitespace, but require quote escaping.
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		public static string[] SplitArgs(string arg)
		{
			// Splits on spaces using StringParser with the grouping specification given here.
			return StringParser.SplitArgs(arg, "\"\"[]\v\v", " ");
		}
		#endregion

		#region Helpers

		public static TutorialError TryGetErrorType(Exception ex)
		{
			// Exceptions that are not TutorialException map to Unknown.
			return ex is TutorialException ? (ex as TutorialException).ErrorType : TutorialError.Unknown;
		}

		public static bool IsSyntaxError(Exception ex)
		{
			// Any TutorialException whose type is not Runtime counts as a syntax error, including
			// Unknown, while other exceptions and null do not. ParseRect rethrows these and
			// returns runtime errors instead.
			return ex is TutorialException && (ex as TutorialException).ErrorType != TutorialError.Runtime;
		}

		#region Area Related

		/// <summary>
		/// Creates a RectItem from a RectItem, an area specifier string or another object.
		/// </summary>
		/// <param name="subject">The subject.</param>
		/// <param name="cacheDelay">The refresh interval, if not zero.</param>
		/// <returns></returns>
		public RectItem CreateRectItem(object subject, int cacheDelay = 0)
		{
			// An existing RectItem is used as is, so changing its RefreshInterval affects every
			// holder. Strings go through ParseRectItem, which can throw, and any other object goes
			// to RectItemFactory.
			if (subject == null)
				throw new TutorialException("The subject passed to CreateRectItem is null", TutorialError.Syntax);

			RectItem ri;
			if (subject is RectItem)
				ri = subject as RectItem;
			else if (subject is string)
				ri = this.ParseRectItem(subject as String);
			else
				ri = RectItemFactory.Create(subject, false);

			// A cacheDelay of 0 leaves the RectItem's refresh interval unchanged.
			if (cacheDelay != 0)
				ri.RefreshInterval = cacheDelay;

			return ri;
		}

		/// <summary>
		/// Creates a RectItem with the specified sub-rectangle and alignment.
		/// Errors other than syntax errors produce a RectItem holding the error.
		/// </summary>
		/// <param name="subject">The subject.</param>
		/// <param name="subRect">The sub rectangle.</param>
		/// <param name="subRectAlign">The sub rectangle alignment.</param>
		/// <returns></returns>
		public RectItem CreateRectItemSafe(object subject, Rectangle subRect, InternalContentAlign subRectAlign)
		{
			RectItem ir;
			try
			{
				// An empty subRect and an Undefined alignment mean leave the item's own values as
				// they are.
				ir = CreateRectItem(subject);
				if (!subRect.IsEmpty) ir.SubRect = subRect;
				if (subRectAlign != InternalContentAlign.Undefined) ir.SubRectAlign = subRectAlign;
			}
			catch (Exception ex)
			{
				// Syntax errors still throw, while runtime failures such as a missing window
				// become a RectItem holding the error.
				if(IsSyntaxError(ex))
					throw ex;

				ir = RectItemFactory.CreateFromError(ex);
			}

			return ir;
		}

		/// <summary>
		/// Parses an area specifier string. Throws any exception generated by processing the area
		/// specifier.
		/// </summary>
		/// <param name="rectArgs"></param>
		/// <returns></returns>
		public Rectangle ParseRect(string rectArgs)
		{
			return this.ParseRect(rectArgs, false);
		}

		/// <summary>
		/// Parses an area specifier string.
		/// </summary>
		/// <param name="rectArgs">The rect args.</param>
		/// <param name="ignoreError">if set to <c>true</c> [ignore error].</param>
		/// <returns></returns>
		public Rectangle ParseRect(string rectArgs, bool ignoreError)
		{
			Exception error;
			var rc = this.ParseRect(rectArgs, out error);
			if (error != null && !ignoreError)
				throw error;

			return rc;
		}


		/// <summary>
		/// Parses an area specifier string. Throws syntax errors only.
		/// The Rectangle assocaited with the parsed specifier is returned, and the exception (usually
		/// ignorable, such as a window not found or an image not matching onscreen) is placed
		/// in the specified referenced variable.
		/// </summary>
		/// <param name="rectArgs"></param>
		/// <returns></returns>
		public Rectangle ParseRect(string rectArgs, out Exception rectError)
		{
			Rectangle rc = Rectangle.Empty;
			try
			{
				var loc = this.ParseRectItem(rectArgs);
				// The item is read only once here, so its refresh interval is set to the maximum
				// before RectOrDefault is read.
				loc.RefreshInterval = int.MaxValue;
				rc = loc.RectOrDefault;
				rectError = loc.Error;
			}
			catch (Exception ex)
			{
				rc = Rectangle.Empty;
				rectError = ex;
			}

			// Syntax errors are rethrown whatever the caller asked for, while runtime errors are
			// handed back through rectError.
			if (IsSyntaxError(rectError)) throw rectError;

			return rc;
		}


		/// <summary>
		/// Parses an Area Specifier String.
		/// </summary>
		/// <param name="rectArgs">The rect args.</param>
		/// <exception cref="TutorialException">The area specifier is invalid or its window, control or menu was not found.</exception>
		public RectItem ParseRectItem(string rectArgs)
		{
			var args = SplitArgs(rectArgs);
			SubRectInfo rai;

			RectItem locator;
			NamedRectType rcType;
			// A first token naming a NamedRectType value selects that named area. All other tokens
			// are matched case-insensitively against the keywords below.
			if (Utility.EnumHelper.TryParse(args[0], out rcType))
			{
				locator = new NamedRect(rcType);
				// Named areas take no required arguments; anything after the name is the optional
				// sub-rectangle and alignment.
				rai = ParseRectArgs(args);
			}
			else
			{
				SystemWindow win;
				switch (args[0].ToLower())
				{
					case "all":
					case "anywhere":
						rai = ParseRectArgs(args);
						locator = NamedRect.Everywhere;
						break;

					case "empty":
						rai = ParseRectArgs(args);
						locator = NamedRect.Nowhere;
						break;

					// win "<args>" "<args>"
					// Window Rect
					case "win":
						// Syntax "win <WinDesc> [L,T[,W,H]] [align]". FindWin throws when no
						// window matches, and hidden windows are accepted.
						ParseRectArgs(args, "Win", "WinDesc", 1, out rai);
						locator = new WindowRect(FindWin(args[1], true, false));
						break;

					case "ctl":
						// Two required descriptors. The parent must exist, and a missing control
						// raises a runtime error.
						ParseRectArgs(args, "Ctl", "ParentWinDesc ControlDesc", 2, out rai);
						win = FindWin(args[1], true, false);
						win = FindCtl(win, args[2]);
						if (win == null)
							throw new TutorialException("Control not found in the specified parent window.", TutorialError.Runtime);

						locator = new WindowRect(win);
						break;

					// context {Left Rect Coord} {Top Rect Coord}
					// Context Menu Rect
					case "menu":
						// Resolves whichever context menu is active at parse time; no menu is a
						// runtime error.
						ParseRectArgs(args, "Menu", "", 0, out rai);
						var menu = SystemMenu.Active;
						if (menu == null)
							throw new TutorialException("Context Menu not found in Area specifier " + rectArgs + ".", TutorialError.Runtime);

						locator = new WindowRect(menu.Window);
						break;

					// menu "<text>"
					// Menu Item Rect
					case "menuitem":
						{
							// The item text is searched across all active menus using
							// FindMenuItem's matching rules.
							ParseRectArgs(args, "MenuItem", "Text", 1, out rai);
							var text = args[1];
							if (SystemMenu.Active == null)
								throw new TutorialException("No menu is currently active. Cannot retrieve MenuItem.", TutorialError.Runtime);

							var item = FindMenuItem(text, true);
							if (item == null)
								throw new TutorialException("Menuitem not found: " + args[1], TutorialError.Runtime);

							locator = new MenuItemRect(item);
						}
						break;

					default:
						throw new TutorialException(String.Format("Invalid Area specifier: \"{0}\"", args[0]), TutorialError.Syntax);
				}
			}

			// Common to every type.
			locator.Description = rectArgs;
			// With no sub-arguments the sub-rectangle is empty and the alignment is TL. For
			// example, "win 'report' 10,20" sets a sub-rectangle located at (10,20) with zero
			// size.
			locator.SubRect = rai.Rect;
			locator.SubRectAlign = rai.Align;

			return locator;
		}

		/// <summary>
		/// Returns the Point of the specified alignment of the a rectangle's
		/// bounds. That is, if ca == Right, the top right corner will be returned.
		/// If ca == Middle|Center, the centerpoint of the rectangle will be returned.
		/// </summary>
		/// <param name="containerRc"></param>
		/// <param name="ca"></param>
		/// <returns></returns>
		public static Point GetAlignPoint(Rectangle containerRc, InternalContentAlign ca)
		{
			// Right takes precedence over Center and Bottom over Middle, and no flags gives the
			// top-left corner. Example: rectangle (100,50,40,20) with Center and Middle gives x=20
			// and y=10, so the result is (120,60).
			int x = 0, y = 0;

			if ((ca & InternalContentAlign.Right) != 0)
				x = containerRc.Width;
			else if ((ca & InternalContentAlign.Center) != 0)
				x = containerRc.Width / 2;

			if ((ca & InternalContentAlign.Bottom) != 0)
				y = containerRc.Height;
			else if ((ca & InternalContentAlign.Middle) != 0)
				y = containerRc.Height / 2;

			return containerRc.Location.Add(x, y);
		}

		/// <summary>
		/// Matching modes shared by FindMenuItem and StringMatcher; MatchAll and MatchNone are used
		/// only by StringMatcher's shared instances.
		/// </summary>
		private enum SearchTextType
		{
			MatchNone,
			Equals,
			Contains,
			StartsWith,
			EndsWith,
			Regex,
			MatchAll,
		}
		public static SystemMenuItem FindMenuItem(string text, bool searchAllMenus)
		{
			var menus = SystemMenu.AllActive;
			SearchTextType st = SearchTextType.Equals;
			string find = text;
			Regex rex = null;
			// A '!' followed by '*', '^', '$' or '~' selects the mode, and the search text starts
			// after those two characters. Any other second character falls back to an exact match
			// on the whole text, '!' included.
			if (text.Length > 1 && text[0] == '!')
			{
				find = text.Substring(2);
				switch (text[1])
				{
					case '*': st = SearchTextType.Contains; break;
					case '^': st = SearchTextType.StartsWith; break;
					case '$': st = SearchTextType.EndsWith; break;
					// The regex is built from the raw text before lowercasing and '&' removal, and
					// the IgnoreCase option covers letter case.
					case '~': st = SearchTextType.Regex; rex = new Regex(find, RegexOptions.IgnoreCase); break;
					default: find = text; break;
				}
			}

			// Both sides are lowercased with '&' removed, so "!^save" matches an item "&Save As"
			// because "save as" starts with "save".
			find = find.ToLower().Replace("&", "");

			string itemText;
			foreach (var menu in menus)
			{
				foreach (var item in menu.Items)
				{
					itemText = item.Text.ToLower().Replace("&", "");
					switch (st)
					{
						case SearchTextType.Equals: if (itemText == find) return item; break;
						case SearchTextType.Contains: if (itemText.Contains(find)) return item; break;
						case SearchTextType.StartsWith: if (itemText.StartsWith(find)) return item; break;
						case SearchTextType.EndsWith: if (itemText.EndsWith(find)) return item; break;
						case SearchTextType.Regex: if (rex.IsMatch(itemText)) return item; break;
						default: break;
					}
				}

				// With searchAllMenus false, only the first menu in SystemMenu.AllActive is
				// searched.
				if (!searchAllMenus)
					break;
			}

			return null;
		}

		public AccessItem GetUi(bool fromWinDesc, string window, string path)
		{
			Exception error;
			// Throwing wrapper over the out-error overload.
			var ui = GetUi(fromWinDesc, window, path, out error);
			if (error != null)
				throw error;

			return ui;
		}

		public AccessItem GetUi(bool fromWinDesc, string window, string path, out Exception error)
		{
			AccessItem target = null;
			error = null;
			try
			{
				// With fromWinDesc, window is a window descriptor. Otherwise it is "active",
				// "root", "focused" or a path searched from the root element.
				if (fromWinDesc)
				{
					var win = FindWin(window, true, false);
					if (win == null)
						throw new TutorialException("Window not found: {0}".Fmt(WinDesc(window)), TutorialError.Runtime);

					target = AccessItem.FromHandle(win.HWnd);
				}
				else
				{
					switch (window.ToLower())
					{
						case "active": target = AccessItem.ActiveWindow; break;
						case "root": target = AccessItem.Root; break;
						case "focused": target = AccessItem.Focused; break;

						default: target = AccessItem.Find(window, AccessItem.Root); break;
					}
				}

				if (target == null)
					throw new TutorialException("Ui path not found: {0}".Fmt(window), TutorialError.Runtime);

				// A non-empty path is then resolved beneath the element found; a missing child
				// becomes a runtime error.
				if (target != null && path.NotEmpty())
					target = target.Find(path);

				if (target == null)
					throw new TutorialException("Ui child-path not found: {0}".Fmt(path), TutorialError.Runtime);
			}
			catch (Exception ex)
			{
				// Every failure, including syntax errors from FindWin, is returned through error
				// instead of being thrown.
				error = ex;
			}

			return target;
		}

		#endregion

		#region Window and Control Handling

		/// <summary>
		/// Filters the windows.
		/// </summary>
		/// <param name="className"></param>
		/// <param name="text"></param>
		/// <param name="parent"></param>
		/// <returns></returns>
		private SystemWindow[] FilterWindows(string className, string text, SystemWindow parent)
		{
			// A null class name or text matches anything. When searching beneath a parent, '&' is
			// removed from both pattern and window text, so "Save" matches "&Save".
			var classMatcher = className == null ? StringMatcher.MatchAll : new StringMatcher(className);
			var textMatcher = text == null ? StringMatcher.MatchAll : new StringMatcher(text);
			if (parent != null)
				textMatcher.RemoveFromSearch = new string[] { "&" };

			// Prepare must run before IsMatch, because it builds the normalised search text or
			// regex.
			classMatcher.Prepare();
			textMatcher.Prepare();

			SystemWindow[] wins;
			// Top-level windows are searched when there is no parent; otherwise every descendant
			// of the parent is searched.
			if (parent == null)
				wins = SystemWindow.AllToplevelWindows;
			else
				wins = parent.AllDescendantWindows;


            int c = wins.Length;
            var matched = new List<SystemWindow>(c);
            for (int i = 0; i < c; i++)
            {
                var win = wins[i];
                // An exception while reading one window's class or text is printed to debug
                // output, and that window is skipped.
                try
                {
                    if (classMatcher.IsMatch(win.ClassName) && textMatcher.IsMatch(win.Text))
                        matched.Add(win);
                }
                catch (Exception ex)
                {
                    Debug.Print("FilterWindows Exception: " + ex.Message);
                }
            }

            return matched.ToArray();
        }

		public SystemWindow FindWin(string info)
		{
			return FindWin(info, false, false);
		}

		public SystemWindow FindWin(string info, bool showNotFoundError, bool requireVisible)
		{
			SystemWindow found = null;
			var hits = FindAllWins(info);
			if (hits.Length > 0)
			{
				// With requireVisible, the first visible hit is returned even if hidden hits come
				// earlier; otherwise the first hit is returned whatever its visibility.
				if(requireVisible)
					found = hits.FirstOrDefault(w=>w.Visible);
				else
					found = hits[0];
			}

			if (found == null && showNotFoundError)
				throw new TutorialException("The specified window was not found: " + WinDesc(info), TutorialError.Runtime);

			// The descriptor and result are remembered even when the result is null, so a later
			// "<win>" can yield null.
			_lastFoundWin = found;
			_lastWinInfo = info;
			return found;
		}

		public SystemWindow[] FindAllWins(string winDesc)
		{
			var winInfo = winDesc.ToLower();
			// "<last>" and "~" reuse the previous descriptor in its stored case.
			if (winInfo == "<last>" || winInfo == "~")
				winInfo = this._lastWinInfo;

			int winHwnd;
			SystemWindow result = null;
			// "#n" is taken as a raw window handle n. "#32770", which the inline comment ties to
			// dialogs, falls through to matching by class name.
			if (winInfo.StartsWith("#") && int.TryParse(winInfo.Mid(1), out winHwnd) && winHwnd != 32770 /* Dialog */)
			{
				result = new SystemWindow(new IntPtr(winHwnd));
			}
			else if (winInfo == "<active>")
				result = SystemWindow.ForegroundWindow;
			else if (winInfo == "<menu>")
			{
				var menu = SystemMenu.Active;
				result = menu == null ? null : menu.Window;
			}
			else if (winInfo == "<win>")
				result = this._lastFoundWin;
			else if (winInfo == "<desk>" || winInfo == "<desktop>")
				result = this.DesktopListView;
			else if (winInfo.StartsWith("<mag:"))
			{
				// The id is the text between "<mag:" and the final character, so "<mag:help>"
				// gives Substring(5, 10-6) = "help".
				var zo = this.FindMagnifier(winInfo.Substring(5, winInfo.Length - 6));
				if (zo != null)
					result = new SystemWindow(zo.ZoomWindow as Control);
			}
			else
			{
				SystemWindow[] wins = null;
				
				// Parse win description
				string text = null;
				string classN = null;
				// General descriptors are first matched against all top-level windows;
				// SystemWindow.Find is consulted only when that finds nothing.
				this.SplitWindowDesc(winInfo, ref text, ref classN);

				// ManagedWinapi does not search very thoroughly for system windows. 
				// So we will do it selves. (Descendants pretty much, for now)
				wins = this.FilterWindows(classN, text, null);
				if (null != wins && wins.Length > 0)
					return wins;

				result = SystemWindow.Find(classN, text);
			}

			if (result == null)
				return new SystemWindow[0];

			return new SystemWindow[] { result };
		}

		public SystemWindow FindCtl(string parentWinDesc, string ctlDesc)
		{
			// The parent is found without requiring visibility, and a missing parent throws.
			var parentWin = FindWin(parentWinDesc);
			if (parentWin == null)
				throw new TutorialException("Parent Window now found: " + WinDesc(parentWinDesc), TutorialError.Runtime);

			return FindCtl(parentWin, ctlDesc);
		}

		public SystemWindow FindCtl(SystemWindow parent, string ctlDesc)
		{
			// Parse win info
			string text = null;
			string classN = null;
			this.SplitWindowDesc(ctlDesc, ref text, ref classN);

			// If no text and a control id, lets find the first control with the id - or return null if not exists
			
			if (text == null && classN != null && classN.IndexOf('#') != -1)
			{
				var ids = TutorialTools.GetControlList(parent);
				if (ids.ContainsKey(classN))
					return new SystemWindow(ids[classN]);
			}

			
			// ManagedWinapi does not search very thoroughly for system windows. 
			// So we will do it selves. (Descendants pretty much, for now)
			var wins = FilterWindows(classN, text, parent);
			// Returns the first matching descendant, or null.
			return wins.FirstOrDefault();
		}

		public SystemWindow ConvertWindow(SystemWindow win, string type)
		{
			// Wraps the window in a typed wrapper chosen by name; an unknown type name returns
			// null.
			switch (type)
			{
				case "combo": return new SystemComboBox(win);
				case "list": return new SystemListBox(win);
				case "treeview": return new SystemTreeView(win);
				case "listview": return new SystemListView(win);
				case "toolbar": return new SystemToolbar(win);
			}

			return null;
		}

        string CtlDesc(string info)
        {
            // Builds a readable, lowercased description of a control descriptor for messages.
            info = info.ToLower();
            // Parse win info
            string textM = null;
            string classN = null;
            this.SplitWindowDesc(info, ref textM, ref classN);

            if (textM == null)
                return string.Format("Control{{Class:{0}}}", classN);
            else if (classN == null)
                return string.Format("Control{{Text:\"{0}\"}}", textM);
            else
                return string.Format("Control{{Text:\"{0}\" Class:{1}}}", textM, classN);
        }

        string WinDesc(string info)
        {
            info = info.ToLower();
            string textM = null;
            string classN = null;

            // Special tokens get fixed descriptions, "<last>" and "~" are expanded to the last
            // descriptor, and anything else is described by its text and class parts.
            if (info == "<active>")
                return "Currently Active Window";
            if (info == "<menu>")
                return "Currently Active Menu";
			if (info == "<win>")
                return "Last Found Window";
            if (info.StartsWith("<mag:"))
                return "Magnifier Window";
            if (info == "<desk>")
                return "Desktop Window";

            if (info == "<last>" || info == "~")
                info = _lastWinInfo;

            // Parse win info
            SplitWindowDesc(info, ref textM, ref classN);
            if (textM == null)
                return string.Format("Window{{Class:{0}}}", classN);
            else if (classN == null)
                return string.Format("Window{{Text:\"{0}\"}}", textM);
            else
                return string.Format("Window{{Text:\"{0}\" Class:{1}}}", textM, classN);
        }

        void SplitWindowDesc(string desc, ref string text, ref string classN)
        {
            // Format is 'text'class. Example: "'save as'#32770" puts the closing quote at index 8,
            // so text = Substring(1,7) = "save as" and class = "#32770". Without a leading quote
            // the whole string is the class.
            if (desc.StartsWith("'"))
            {
                var ind = desc.IndexOf("'", 1);
                if (ind == -1)
                    throw new TutorialException(String.Format("Invalid Window Specifier \"{0}\". Unclosed quotation.", desc), TutorialError.Syntax);

                text = desc.Substring(1, ind - 1);
                ind++;
                if (desc.Length > ind)
                    classN = desc.Substring(ind);
            }
            else
                classN = desc;

            // "*" for text, or "*" or empty for class, becomes null, which FilterWindows treats as
            // match anything.
            if (text == "*")
                text = null;

            if (classN == "*" || classN == string.Empty)
                classN = null;

            // Because a single quote ends the text, a doubled backtick stands for a literal quote
            // inside it.
            if (text != null)
                text = text.Replace("``", "'");
        }

        InternalContentAlign ToAlign(string s)
        {
            // A missing alignment defaults to TL. Other values must be exact InternalContentAlign
            // names, since Enum.Parse here is case-sensitive.
            if (string.IsNullOrEmpty(s))
                return InternalContentAlign.TL;

            try
            {
                return (InternalContentAlign)Enum.Parse(typeof(InternalContentAlign), s);
            }
            catch (Exception ex)
            {
                throw new TutorialException(String.Format("Area Specifier Alignment must have exactly two characters. Invalid: \"{0}\"", s), TutorialError.Syntax, ex);
            }
        }

        /// <summary>
        /// Default value: empty rectangle and default alignment; ParseRectArgs sets the alignment
        /// to TL.
        /// </summary>
        private struct SubRectInfo
        {
            public Rectangle Rect;
            public InternalContentAlign Align;
        }

        private void ParseRectArgs(string[] args, string name, string example, int requiredArgs, out SubRectInfo ri)
        {
            ri = new SubRectInfo();

            // Anything left is the sub-args
            var aLen = args.Length - 1;
            // aLen counts the arguments after the keyword and must lie from requiredArgs to
            // requiredArgs+2. For "win 'x' 5,6,30,40 TL", aLen=3 and requiredArgs=1, which is
            // accepted.
            if (aLen < requiredArgs || aLen > requiredArgs + 2)
            {
                var msg = "The Area specifier \"{0}\" accepts {1} required argument(s) and two optional ones: {0} {2} [(L,T)|(L,T,W,H)] [PT]. Found: {3}.".Fmt(
                    name, requiredArgs, example, aLen);

                throw new TutorialException(msg, TutorialError.Syntax);
            }

            ri.Align = InternalContentAlign.TL;

            if (aLen > requiredArgs)
            {
                // Parse rectangle - not negative or float pixels. (Reserved for percentages if negative or double.) 
                String[] rcArgs = args[requiredArgs + 1].Split(',');

                try
                {
                    // "L,T" sets only the location and "L,T,W,H" also sets the size. Three numbers
                    // set only the location, while one number fails on rcArgs[1] and becomes a
                    // syntax error.
                    ri.Rect.Location = new Point(int.Parse(rcArgs[0]), int.Parse(rcArgs[1]));
                    if (rcArgs.Length == 4)
                        ri.Rect.Size = new Size(int.Parse(rcArgs[2]), int.Parse(rcArgs[3]));
                }
                catch (Exception ex)
                {
                    throw new TutorialException("Error parsing sub-Area following Area specifier \"{0}\": {1}".Fmt(name, ex.Message), TutorialError.Syntax, ex);
                }
            }

            // A second optional argument is the alignment, parsed by ToAlign.
            if (aLen > requiredArgs + 1)
                ri.Align = ToAlign(args[requiredArgs + 2]);
        }

        /// <summary>
        /// Rips off any area spec args and returns them. 
        /// Assumes the Area spec. name and required args
        /// have been stripped.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private SubRectInfo ParseRectArgs(string[] args)
        {
            SubRectInfo ri;
            var rcType = args[0];
            // The keyword serves as both name and example in error messages, with no required
            // arguments.
            this.ParseRectArgs(args, rcType, rcType, 0, out ri);
            return ri;
        }
		#endregion

		#region Additional Window Manipulation Methods

	
		public FormWindowState GetWindowState(string windowDesc)
		{
			var win = FindWin(windowDesc);
			// Returns WindowNotFound instead of throwing when no window matches.
			if (win == null)
				return WindowNotFound;

			return win.WindowState;
		}

		/// <summary>
		/// Converts an object to bool. The object can be a general Area specifier string, a number
		/// or a string.  If it is a null, "" or "false", then false is returned. All other values
		/// return true.
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		public static bool AsBool(object o)
		{
			// Checks run in order. Strings are trimmed and lowercased, and only "", "false", "no",
			// "0" and "off" are false, so "0.0" is true because the string branch returns before
			// the numeric parse. Other objects fall to double.TryParse on ToString, so 0 is false
			// and 2.5 is true.
			if (o is bool)
				return (bool)o;

			if (o == null)
				return false;


			string s = o as string;
			if (s != null)
			{
				s = s.Trim().ToLower();
				return s.Length != 0 && s != "false" && s != "no" && s != "0" && s != "off";
			}

			// Geometric values are true when not empty, windows and UI elements when they exist,
			// and RectItems when valid.
			if (o is Rectangle)
				return !(o as Rectangle? ?? Rectangle.Empty).IsEmpty;

			if (o is Point)
				return !(o as Point? ?? Point.Empty).IsEmpty;

			if (o is ApiRectangle)
				return !(o as ApiRectangle?  ?? ApiRectangle.Empty).IsEmpty;

			if (o is SystemWindow)
				return (o as SystemWindow).Exists;

			if (o is AccessItem)
				return (o as AccessItem).Exists;

			if (o is RectItem)
				return (o as RectItem).IsValid;

			double odVal;
			if (double.TryParse(o.ToString(), out odVal))
				return odVal != 0d;

			return true;
		}

		public bool IsWinActive(string winInfo)
		{
			var win = FindWin(winInfo);
			if (win == null)
				throw new TutorialException("Window not found: " + WinDesc(winInfo), TutorialError.Runtime);

			// True only when the matched window is the current foreground window.
			return win == SystemWindow.ForegroundWindow;
		}

		public bool IsCtlActive(string winInfo, string classNN)
		{
			var win = FindWin(winInfo);
			if (win == null)
				throw new TutorialException("Window not found: " + WinDesc(winInfo), TutorialError.Runtime);

			win = FindCtl(win, classNN);
			if (win == null)
				throw new TutorialException("Control not found: " + CtlDesc(classNN), TutorialError.Runtime);

			// The control found is compared with the foreground window itself, not with that
			// window's focused child.
			return win == SystemWindow.ForegroundWindow;
		}
		#endregion

		#region Magnifier and BlockMouseOver Helpers
		/// <summary>
		/// Finds a specified magnify window by id, does not require that it is visible.
		/// If the specified key is not found the first magnifier instance is returned.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		private Magnifier FindMagnifier(string key)
		{
			// Scans registered waits for magnifiers. The id is compared with ==, so a null key
			// matches magnifiers left without an id. When nothing matches, the first magnifier or
			// null is returned.
			var wis = from v in _disposeOnAbort.Values
					  where v is Magnifier
					  select (Magnifier)v;

			Magnifier mi = null;
			foreach (var item in wis)
			{
				if (item.UniqueId == key)
				{
					mi = item;
					break;
				}
			}

			if (mi == null)
				mi = wis.FirstOrDefault();

			return mi;
		}
		#endregion
		#endregion

		/// <summary>
		/// Base class for asynchronous script operations that are disposed when the script is aborted.
		/// </summary>
		private class AsyncWait : IDisposable
		{
			/// <summary>
			/// The owner registers, completes and disposes this wait. MarkComplete calls
			/// Owner.OnComplete, which posts Completed and then disposes the wait through RemWait.
			/// </summary>
			public TutorialMethods Owner { get; private set; }
			public string Name { get; set; }
			public object Tag { get; set; }
			/// <summary>
			/// Key in the owner's _disposeOnAbort; AddWait, RemWait and IsWaitListed all throw when
			/// it is null.
			/// </summary>
			public object Token { get; private set; }
			public bool IsComplete { get; private set; }
			public bool IsDisposed { get; private set; }
			public bool IsPaused { get; private set; }
			/// <summary>
			/// Set while paused and reset to MinValue on resume; WaitInfo reads it to extend its
			/// expiry by the paused time.
			/// </summary>
			public DateTime PausedAtTime { get; private set; }
			public bool Success { get; private set; }

			public event Action<AsyncWait> Disposed;
			public event Action<AsyncWait> Completed;
			public event Action<AsyncWait> Paused;
			public event Action<AsyncWait> Timer;

			/// <summary>
			/// Objects disposed together with this wait, each also removed from the owner's store.
			/// </summary>
			public IEnumerable<IDisposable> DisposeChildren = null;
			/// <summary>
			/// Measures time between timer checks; created by RegisterTimer and stopped while
			/// paused.
			/// </summary>
			protected Stopwatch TimerWatch = null;
			protected int TimerInterval = 0;

			public AsyncWait(TutorialMethods owner, object token)
			{
				PausedAtTime = DateTime.MinValue;
				Owner = owner;
				this.Token = token;
			}

			public virtual void Dispose()
			{
				// Dispose runs only once. The timer is unregistered first so no tick arrives
				// during teardown, then the Disposed event fires, the children are disposed, and
				// store entries pointing at this wait are dropped.
				if (IsDisposed)
					return;

				RegisterTimer(0);
				IsDisposed = true;
				if (Disposed != null)
					Disposed(this);

				if (DisposeChildren != null)
				{
					foreach (var child in DisposeChildren)
					{
						child.Dispose();
						Owner.RemStore(child);
					}
				}

				Owner.RemAssocStore(this);
			}

			public virtual void MarkComplete(bool success)
			{
				// A second completion throws. Completed handlers run before IsComplete and Success
				// are set, and the owner then posts the result and disposes this wait.
				if (IsComplete)
					throw new InvalidOperationException("Already complete.");

				if (Completed != null)
					Completed(this);

				IsComplete = true;
				Success = success;
				OnComplete();
			}

			public virtual void Pause(bool paused)
			{
				// Pausing records the time and stops the stopwatch, so paused time does not count
				// toward the interval. Overrides that read PausedAtTime must do so before calling
				// base.Pause(false), which clears it.
				if (IsPaused == paused)
					return;

				IsPaused = paused;
				if (paused)
				{
					PausedAtTime = DateTime.Now;
					if (TimerWatch != null) TimerWatch.Stop();
				}

				if (Paused != null)
					Paused(this);

				if (!paused)
				{
					PausedAtTime = DateTime.MinValue;
					if (TimerWatch != null) TimerWatch.Start();
				}

				OnStatus(StatusLevel.Debug, "{0} {1}.".Fmt(Name, paused ? "paused" : "resumed"));
			}

			public void RegisterTimer(int intervalMilliseconds)
			{
				// Always unsubscribes first, so repeated calls never attach the handler twice; an
				// interval of 0 only stops the timer.
				Owner.Timer_Tick -= OnTimerTick;
				if (TimerWatch != null)
					TimerWatch.Reset();

				if (intervalMilliseconds != 0)
				{
					TimerInterval = intervalMilliseconds;
					Owner.Timer_Tick += OnTimerTick;
					TimerWatch = new Stopwatch();
					TimerWatch.Start();
				}
			}

			protected virtual void OnTimerTick(object sender, EventArgs e)
			{
				if (TimerWatch == null)
					return;

				// With a 200 ms interval and 50 ms ticks, the callback fires on about the fourth
				// tick. The stopwatch is stopped during the callback and restarted afterwards, and
				// a paused stopwatch is not running, so nothing fires while paused.
				if (TimerWatch.ElapsedMilliseconds >= TimerInterval && TimerWatch.IsRunning)
				{
					TimerWatch.Stop();
					OnTimerElapsed();
					if (TimerWatch != null)
						TimerWatch.Restart();
				}
			}

			protected virtual void OnTimerElapsed()
			{
				if (Timer != null)
					Timer(this);
			}

			public void AddDispose(params IDisposable[] objects)
			{
				ICollection<IDisposable> list = null;
				// The first call creates a list from the given objects, and later calls append. If
				// DisposeChildren was assigned a collection that is not an ICollection, this
				// throws.
				if (DisposeChildren == null)
				{
					DisposeChildren = new List<IDisposable>(objects);
				}
				else if ((list = DisposeChildren as ICollection<IDisposable>) != null)
				{
					foreach (var obj in objects)
						list.Add(obj);
				}
				else
					throw new InvalidOperationException("AddDispose cannot be used to add objects to an existing list that does not expose ICollection<IDisposable>");
			}

			public void OnStatus(StatusLevel level, string status)
			{
				// Status reports use this AsyncWait object as their token, not its Token value.
				Owner.OnStatus(this, level, status);
			}

			public void OnStatus(StatusLevel level, string status, params object[] args)
			{
				Owner.OnStatus(this, level, string.Format(status, args));
			}

			private void OnComplete()
			{
				Owner.OnComplete(this);
			}

			public void OnAsyncError(Exception ex)
			{
				// Reports the error and, when Token is set, removes and disposes this wait, ending
				// it.
				Owner.OnAsyncError(this, ex);
			}
		}

		/// <summary>
		/// An asynchronous operation holding a state object.
		/// </summary>
		private class AsyncWait<TState> : AsyncWait
		{
			/// <summary>
			/// Operation-specific data, such as the specifier string or window that a WaitInfo test
			/// polls.
			/// </summary>
			public TState State { get; set; }

			public AsyncWait(TutorialMethods owner, object token)
				: base(owner, token)
			{
			}
		}

		/// <summary>
		/// Waits for a mouse button action over an area.
		/// </summary>
		private class MouseWaitInfo : AsyncWait
		{
			public MouseButtons Button { get; set; }
			public MouseActions Action { get; set; }
			public RectItem SubjectRect { get; set; }
			public int MoveCount = 0;

			public MouseWaitInfo(TutorialMethods owner, object token)
				: base(owner, token)
			{
			}

			public void Start()
			{
				// The hook is attached first; registration is skipped when the caller has already
				// registered this wait.
				HookEvent(true);
				if (!Owner.IsWaitListed(this))
					Owner.AddWait(this);
			}

			private void HookEvent(bool addHook)
			{
				// Removing before adding keeps the handler attached at most once.
				Owner.MouseEvent -= MouseWaitEvent;
				if (addHook)
					Owner.MouseEvent += MouseWaitEvent;
			}

			private void MouseWaitEvent(object sender, MouseHookEventArgs e)
			{
				// Moves are ignored, so only button and wheel actions can complete the wait.
				if (e.Action == MouseActions.Move)
					return;

				try
				{
					OnStatus(StatusLevel.Debug, string.Format("Mouse {0} {1}@{2} Time:{3} (Wheel: {4})", e.Button, e.Action, e.Location, e.Time, e.Delta));
					if (e.Button == this.Button && e.Action == this.Action)
					{
						// A matching action inside a valid area succeeds. An area error ends the
						// wait as failed, and a click outside a valid area is ignored.
						var rcItem = this.SubjectRect.Cached;
						if (rcItem.IsValid && rcItem.Rect.Contains(e.Location))
						{
							OnStatus(StatusLevel.Warning, Name + " Complete ( {0} {1}@{2} )".Fmt(e.Button, e.Action, e.Location));
							this.MarkComplete(true);
						}
						else if (rcItem.Error != null)
						{
							OnStatus(StatusLevel.Warning, Name + " Aborted due to Empty/Invalid Area: " + rcItem.Error.Message);
							this.MarkComplete(false);
						}
					}
				}
				catch (Exception ex)
				{
					OnAsyncError(ex);
				}
			}

			public override void Pause(bool paused)
			{
				// The handler is detached while paused, so clicks during a pause cannot complete
				// the wait.
				if (paused)
					HookEvent(false);
				else
					HookEvent(true);

				base.Pause(paused);
			}

			public override void Dispose()
			{
				// Unhooking first stops new events from arriving during disposal. An incomplete
				// wait is reported as cancelled.
				HookEvent(false);
				if (!IsComplete)
					OnStatus(StatusLevel.Warning, Name + " Canceled");

				base.Dispose();
			}
		}

		/// <summary>
		/// Waits for one of a set of key combinations to be pressed.
		/// </summary>
		private class KeyWaitInfo : AsyncWait
		{
			public IEnumerable<KeyCombination> RequireKeys { get; set; }

			public KeyWaitInfo(TutorialMethods owner, object token)
				: base(owner, token)
			{
			}

			public void Start()
			{
				// Only attaches the handler; WaitKey registers the wait before calling this.
				HookEvent(true);
			}

			private void HookEvent(bool addHook)
			{
				Owner.KeyEvent -= KeyWaitEvent;
				if (addHook)
					Owner.KeyEvent += KeyWaitEvent;
			}

			private void KeyWaitEvent(object sender, KeyHookEventArgs e)
			{
				try
				{
					OnStatus(StatusLevel.KeyboardEvent, string.Format("{0} {1} Time:{2}", e.Event, e.Key, e.Time));
					// Only KeyDown events are matched against the combinations.
					if (e.Event != KeyEventType.KeyDown)
						return;

					// Empty serves as the no-match result; the first combination IsKeyPressed
					// accepts for this key completes the wait.
					var pressed = KeyCombination.Empty;
					foreach (var combo in RequireKeys)
					{
						if (KeyCombination.IsKeyPressed(combo, false, e.Key, true))
						{
							pressed = combo;
							break;
						}
					}

					if (pressed.IsEmpty)
						return;

					OnStatus(StatusLevel.Info, "WaitKey Complete. Pressed: {0}".Fmt(pressed));
					MarkComplete(true);
				}
				catch (Exception ex)
				{
					// On error the handler is detached before reporting, and reporting disposes
					// the wait.
					HookEvent(false);
					OnAsyncError(ex);
				}
			}

			public override void Dispose()
			{
				if (!IsComplete)
					OnStatus(StatusLevel.Warning, Name + " Canceled");

				HookEvent(false);
				base.Dispose();
			}

			public override void Pause(bool paused)
			{
				// Detached while paused, so key presses during a pause cannot complete the wait.
				if (paused)
					HookEvent(false);
				else
					HookEvent(true);

				base.Pause(paused);
			}
		}

		/// <summary>
		/// Shows a nearly transparent window over an area to block mouse input to it.
		/// </summary>
		private class MouseBlocker : AsyncWait
		{
			/// <summary>
			/// DestroyIfEmptyRect compares the counter with &gt;, so updates tolerate four
			/// consecutive empty areas, reporting 3, 2, 1 and 0 retries remaining, and close on the
			/// fifth. At the 200 ms update rate that is about one second.
			/// </summary>
			private const int MAX_DESTROY = 3;

			public RectItem Subject { get; set; }
			/// <summary>
			/// When set, the area counts as empty whenever this window descriptor finds no visible,
			/// existing window.
			/// </summary>
			public string VerifyWindowDesc { get; set; }
			/// <summary>
			/// When true, the form follows the area on a 200 ms timer.
			/// </summary>
			public bool Update { get; set; }
			/// <summary>
			/// A very low default opacity keeps the form nearly invisible while it still covers the
			/// area.
			/// </summary>
			public double Opacity { get; set; }
			public Color BackColor { get; set; }
			/// <summary>
			/// Rectangle.Inflate grows each side: (10,10,100,50) inflated by (2,2) becomes
			/// (8,8,104,54).
			/// </summary>
			public Size Inflate { get; set; }

			private Form frm = null;
			private Rectangle LastArea = Rectangle.Empty;
			private int _destroyCount = 0;
			private bool _isStopping = false;

			public MouseBlocker(TutorialMethods owner, object token, RectItem subject)
				: base(owner, token)
			{
				Subject = subject;
				// The constructor registers the wait, so a duplicate token throws here.
				Owner.AddWait(this);
				Update = true;
				Opacity = 0.005;
				BackColor = Color.Gray;
				Inflate = new Size(2, 2);
			}

			public void SetProps(IEnumerable<string> args)
			{
				string name, value;
				foreach (var arg in args)
				{
					// Each argument must be "name:value"; unknown names throw ArgumentException.
					if (!arg.Divide(":", out name, out value))
						throw new ArgumentException("Invalid Magnify property {0}".Fmt(name));

					switch (name)
					{
						case "a":
						case "area":
							// Changes the shared Subject RectItem in place.
							Subject.SubRect = Utility.TypeHelper.ConvertFromString<Rectangle>(value);
							break;
						case "ca":
						case "align":
							Subject.SubRectAlign = Utility.EnumHelper.Parse<InternalContentAlign>(value);
							break;
						case "o":
						case "opacity":
							// Parsed with the invariant culture, so decimals use a period, as in
							// "0.2".
							Opacity = double.Parse(value, CultureInfo.InvariantCulture);
							break;
						case "c":
						case "color":
							BackColor = Color.FromName(value);
							break;
						case "w":
						case "win":
							VerifyWindowDesc = value;
							break;
						case "u":
						case "update":
							Update = AsBool(value);
							break;
						case "i":
						case "inflate":
							Inflate = Utility.TypeHelper.ConvertFromString<Size>(value);
							break;
						default:
							throw new ArgumentException("Invalid MouseBlocker property {0}".Fmt(name));
					}
				}
			}

			public void Start()
			{
				CreateAndShow();
			}

			public void CreateAndShow()
			{
				try
				{
					// An empty area at creation ends the wait as failed right away, because
					// required is true.
					LastArea = GetArea();
					_destroyCount = 0;
					if (!DestroyIfEmptyRect(LastArea, true))
						return;

					frm = new FormWithoutActivation(false, true);
					AddDispose(frm);
					frm.Bounds = LastArea;
					frm.ShowInTaskbar = false;
					frm.FormBorderStyle = FormBorderStyle.None;
					frm.Opacity = Opacity;
					frm.BackColor = BackColor;
					OnStatus(StatusLevel.Debug, "MouseBlock shown over area " + LastArea.ToString());
					ShowForm();
					// Updates start only after the form has been shown.
					if (Update)
						RegisterTimer(200);
				}
				catch (Exception ex)
				{
					OnAsyncError(ex);
				}
			}

			protected override void OnTimerElapsed()
			{
				// The area is updated before the base class raises the Timer event.
				UpdateArea();
				base.OnTimerElapsed();
			}

			private void UpdateArea()
			{
				try
				{
					// Nothing is done once the form is gone or disposed.
					if (frm == null || frm.IsDisposed)
						return;

					var area = GetArea();
					if (!area.IsEmpty && VerifyWindowDesc.NotEmpty())
					{
						var win = Owner.FindWin(VerifyWindowDesc, false, true);
						if (win == null || !win.Exists)
							area = Rectangle.Empty;
					}

					// An empty area leaves the form where it is and counts toward closing; a
					// usable area moves the form and reasserts TopMost.
					if (!DestroyIfEmptyRect(area, false))
						return;

					frm.Bounds = area;
					frm.TopMost = true;
				}
				catch (Exception ex)
				{
					OnAsyncError(ex);
				}
			}

			private Rectangle GetArea()
			{
				// Uses a cached snapshot of the subject, and an error is reported as a warning on
				// every call. An empty rectangle is not inflated, so it stays empty.
				var item = Subject.Cached;
				var rc = item.RectOrDefault;
				if (item.Error != null)
					OnStatus(StatusLevel.Warning, "MouseBlock area is invalid: " + item.Error.Message);

				if (!rc.IsEmpty)
					rc.Inflate(Inflate);

				return rc;
			}

			private bool DestroyIfEmptyRect(Rectangle r, bool required = false)
			{
				// An area with zero width or height counts as empty. Any usable area resets the
				// retry counter.
				if (r.Height == 0 || r.Width == 0)
				{
					if (_destroyCount > MAX_DESTROY || required)
					{
						OnStatus(StatusLevel.Warning, "Closing MouseBlock window. Area is no longer valid.");
						DestroyMe();
					}
					else
					{
						OnStatus(StatusLevel.Warning, "MouseBlock window is not currently valid ({0} retries remaining).".Fmt(MAX_DESTROY - _destroyCount));
						_destroyCount++;
					}

					return false;
				}

				_destroyCount = 0;
				return true;
			}

			public void DestroyMe()
			{
				// Stop clears the form first, so the Dispose that follows MarkComplete(false)
				// finds nothing left to close.
				Stop();
				if (!IsComplete)
					MarkComplete(false);
			}

			public override void Pause(bool paused)
			{
				// Pausing hides the form; resuming refreshes the area and shows it again.
				if (paused)
					frm.Visible = false;
				else
				{
					UpdateArea();
					ShowForm();
				}

				base.Pause(paused);
			}

			public void ShowForm()
			{
				// Bounds come from LastArea, the area captured in CreateAndShow, and are set both
				// before and after Show.
				if (frm != null && !frm.IsDisposed)
				{
					frm.TopMost = true;
					frm.Bounds = LastArea;
					frm.Show();
					frm.Bounds = LastArea;
				}
			}

			public void Stop()
			{
				// _isStopping stops close callbacks from re-entering. The active context menu is
				// captured before the form closes and brought back to the top afterwards, so
				// closing the blocker does not leave the menu behind other windows.
				if (_isStopping)
					return;

				if (frm != null && !frm.IsDisposed)
				{
					_isStopping = true;
					var menu = SystemMenu.Active;
					frm.Close();
					if (menu != null && menu.Exists)
						menu.Window.BringToTop();

					_isStopping = false;
				}

				frm = null;
			}

			public override void Dispose()
			{
				// Closes the form, then reports a cancellation if the wait never completed.
				Stop();
				if (!IsComplete)
					OnStatus(StatusLevel.Debug, "MouseBlock Canceled for {0}".Fmt(Subject));

				base.Dispose();
			}
		}

		/// <summary>
		/// Shows a zooming magnify window over an area.
		/// </summary>
		private class Magnifier : AsyncWait
		{
			private const int MAX_DESTROY = 3;

			public ZoomOverlay ZoomWindow
			{
				get { return zo; }
			}

			public RectItem Subject { get; set; }
			/// <summary>
			/// 0 means repeat indefinitely (int.MaxValue cycles in ShowZoom).
			/// </summary>
			public int Repeat { get; set; }
			public Color BorderColor { get; set; }
			public Size InflateBy { get; set; }
			public string UniqueId { get; set; }
			public string VerifyWindowDesc { get; set; }
			public bool VerifyVisible { get; set; }
			public bool HideOnHover { get; set; }
			/// <summary>
			/// Delay in seconds before the zoom window is created; defaults to 1.5.
			/// </summary>
			public float DelayBeforeStart { get; set; }
			public string UnlockInput { get; set; }

			private ZoomOverlay zo = null;
			/// <summary>
			/// Remembers whether the last cycle was shown, so hide and reappear messages are logged
			/// only on changes.
			/// </summary>
			private bool _prevShowed = true;
			private int _destroyCount = 0;
			private bool _isStopping = false;

			public Magnifier(TutorialMethods owner, object token, RectItem subject)
				: base(owner, token)
			{
				Subject = subject;
				Repeat = 0;
				BorderColor = Color.Empty;
				InflateBy = Size.Empty;
				DelayBeforeStart = 1.5f;
				HideOnHover = true;
				// The constructor registers the wait, so a duplicate token throws here.
				Owner.AddWait(this);
				UniqueId = null;
				VerifyVisible = true;
				UnlockInput = "Left Click";
			}

			public void SetProps(IEnumerable<string> args)
			{
				string name, value;
				foreach (var arg in args)
				{
					if (!arg.Divide(":", out name, out value))
						throw new ArgumentException("Invalid Magnify property {0}".Fmt(name));

					switch (name)
					{
						case "a":
						case "area":
							Subject.SubRect = Utility.TypeHelper.ConvertFromString<Rectangle>(value);
							break;
						case "ca":
						case "align":
							Subject.SubRectAlign = Utility.EnumHelper.Parse<InternalContentAlign>(value);
							break;
						case "r":
						case "repeat":
							Repeat = int.Parse(value);
							break;
						case "c":
						case "color":
							BorderColor = Color.FromName(value);
							break;
						case "z":
						case "zoom":
							// Parsed with the Size type converter, for example "10,10". A -1 in
							// one dimension zooms only along the other dimension.
							InflateBy = (Size)TypeDescriptor.GetConverter(InflateBy).ConvertFrom(value);
							break;
						case "i":
						case "id":
							UniqueId = value;
							break;
						case "w":
						case "win":
							VerifyWindowDesc = value;
							break;
						case "h":
						case "hide":
							HideOnHover = AsBool(value);
							break;
						case "d":
						case "delay":
							DelayBeforeStart = float.Parse(value, CultureInfo.InvariantCulture);
							break;
						case "v":
						case "verify":
							VerifyVisible = AsBool(value);
							break;
						case "m":
						case "mouse":
							// A false-like value clears UnlockInput, so no allow rule is added;
							// any other value is kept as the mouse input text, for example "Right
							// Click".
							UnlockInput = AsBool(value) ? value : null;
							break;
						default:
							throw new ArgumentException("Invalid Magnify property {0}".Fmt(name));
					}
				}
			}

			public void Start()
			{
				// Converts seconds to milliseconds, so the default 1.5 becomes 1500 ms.
				Start(DelayBeforeStart * 1000f);
			}

			public void Start(double delay)
			{
				if (delay == 0d)
					CreateAndShow();
				else
					Owner.StartDelayedAction(delay, CreateAndShow, this);
			}

			public void CreateAndShow()
			{
				try
				{
					_destroyCount = 0;
					zo = new ZoomOverlay();
					var area = GetArea();
					zo.TargetRect = area;
					// An invalid area at creation forces immediate failure with no retries.
					if (!TestValid(area))
					{
						DestroyBecauseInvalid(true);
						return;
					}

					OnStatus(StatusLevel.Debug, "Magnifying area " + area.ToString());
					zo.PreserveAspectRatio = true;
					// With no zoom size given, the larger side picks the amount: 400x100 gives 10
					// + (int)Math.Sqrt(400)/20 = 11 on the width. Sides under 20 px give 3. The
					// square root always uses the width, so 100x900 gives 10 + 10/20 = 10 on the
					// height.
					if (InflateBy.IsEmpty || (InflateBy.Width == -1 && InflateBy.Height == -1))
					{
						int inflate = area.Width > area.Height ? area.Width : area.Height;
						if (inflate < 20)
							inflate = 3;
						else
							inflate = 10 + (int)Math.Sqrt(area.Width) / 20;

						if (area.Width > area.Height)
							zo.InflateWidth = inflate;
						else
							zo.InflateHeight = inflate;
					}
					else if (InflateBy.Width == -1)
						zo.InflateHeight = InflateBy.Height;
					else if (InflateBy.Height == -1)
						zo.InflateWidth = InflateBy.Width;
					else
					{
						// Both dimensions given means both are inflated and the aspect ratio is no
						// longer kept.
						zo.PreserveAspectRatio = false;
						zo.InflateBy = InflateBy;
					}

					zo.BorderColor = BorderColor;
					// The inner border is shown only when a colour was set.
					zo.ShowInnerBorder = !BorderColor.IsEmpty;
					zo.ShowOuterBorder = false;
					zo.ActivateWhenShown = false;
					zo.ZoomSteps = 5;
					zo.ZoomStepInterval = 30;
					if (HideOnHover)
						zo.MouseEnter += zo_MouseEnter;

					zo.FormClosed += zo_FormClosed;
					zo.ZoomStart += zo_ZoomStart;
					zo.ZoomComplete += zo_ZoomComplete;
					// The zoom repeats Repeat times, or indefinitely when Repeat is 0;
					// ZoomComplete reports success.
					zo.ShowZoom(true, Repeat == 0 ? int.MaxValue : Repeat, true);
				}
				catch (Exception ex)
				{
					OnAsyncError(ex);
				}
			}

			private void zo_ZoomComplete(object sender, EventArgs e)
			{
				MarkComplete(true);
			}

			private void zo_FormClosed(object sender, FormClosedEventArgs e)
			{
				// A close that does not come from Stop, such as the user closing the window, ends
				// the wait as failed. A close inside Stop is ignored so disposal does not complete
				// the wait.
				if (!_isStopping)
					DestroyMe();
			}

			private void zo_MouseEnter(object sender, EventArgs e)
			{
				zo.Visible = false;
			}

			private void zo_ZoomStart(object sender, EventArgs e)
			{
				try
				{
					var zoom = sender as ZoomOverlay;
					if (zoom == null || zoom.IsDisposed)
						return;

					// Each zoom cycle is hidden while paused; that is how a paused magnifier stays
					// invisible.
					if (IsPaused)
					{
						zoom.Display = false;
						return;
					}

					var area = GetArea();
					if (!TestValid(area))
					{
						_prevShowed = zoom.Display = false;
						// An invalid area hides the zoom; retries are counted only on forward
						// cycles, not while reversing.
						if (!zoom.Reversing)
							DestroyBecauseInvalid(false);
						return;
					}

					// Every third cycle waits longer: repeat counts 0 and 1 wait 100 ms, 2 waits
					// 3000 ms, 3 and 4 wait 100 ms, and 5 waits 3000 ms again.
					if (zoom.CurrentRepeatCount % 3 == 2)
						zoom.DelayBeforeRepeat = 3000;
					else
						zoom.DelayBeforeRepeat = 100;

					var hoverArea = area;
					hoverArea.Inflate(zoom.InflateBy);
					// The hover area is the target grown by the zoom's InflateBy; the mouse inside
					// it hides the zoom when HideOnHover is set.
					bool show = !HideOnHover || !hoverArea.Contains(Control.MousePosition);
					if (!show && _prevShowed)
						OnStatus(StatusLevel.Warning, "Magnify rect is under mouse. Hiding on hover.");

					// Visibility is checked at the area's centre. With VerifyWindowDesc, that
					// window must be directly under the centre; otherwise the Subject itself must
					// be.
					if (VerifyVisible && show && !zoom.Reversing)
					{
						string desc = Subject.ToString();
						var center = new Point(area.Left + area.Width / 2, area.Top + area.Height / 2);
						if (VerifyWindowDesc.NotEmpty())
						{
							var win = Owner.FindWin(VerifyWindowDesc, false, true);
							show = win != null && win.IsDirectlyUnderPoint(center);
							desc = Owner.WinDesc(VerifyWindowDesc);
						}
						else if (!Subject.IsDirectlyUnderPoint(center))
						{
							show = false;
						}

						if (!show && _prevShowed)
							OnStatus(StatusLevel.Warning, "Required magnify item is covered: {0}".Fmt(desc));
					}

					if (show)
					{
						// While reversing, the target is kept; if the area has moved since, the
						// zoom is hidden instead of shrinking to the old place. Forward cycles
						// retarget and clear the previous capture.
						if (zoom.Reversing)
						{
							if (zoom.TargetRect != area)
								show = false;
						}
						else
						{
							zoom.TargetRect = area;
							zoom.ClearCapture();
						}
					}

					// Display is set on forward cycles, or while reversing only to hide.
					if (!zoom.Reversing || !show)
					{
						zoom.Display = show;
						if (!_prevShowed && show)
							OnStatus(StatusLevel.Info, "Magnify window reappear.");
						_prevShowed = show;
					}
				}
				catch (Exception ex)
				{
					OnAsyncError(ex);
				}
			}

			private Rectangle GetArea()
			{
				var item = Subject.Cached;
				var rc = item.RectOrDefault;
				if (item.Error != null)
					OnStatus(StatusLevel.Warning, "Magnify area is invalid: " + item.Error.Message);

				return rc;
			}

			private bool TestValid(Rectangle r)
			{
				bool invalid = r.Height == 0 || r.Width == 0;
				// A valid area resets the retry counter, so only consecutive invalid cycles count
				// toward closing.
				if (!invalid)
					_destroyCount = 0;

				return !invalid;
			}

			public void DestroyBecauseInvalid(bool force)
			{
				// Counts the same way as MouseBlocker: four tolerated invalid cycles with 3 to 0
				// retries remaining, then closing on the fifth unless forced.
				if (_destroyCount > MAX_DESTROY || force)
				{
					OnStatus(StatusLevel.Warning, "Closing magnify window. Area is no longer valid.");
					DestroyMe();
				}
				else
				{
					OnStatus(StatusLevel.Warning, "Magnify window is not currently valid ({0} retries remaining).".Fmt(MAX_DESTROY - _destroyCount));
					_destroyCount++;
				}
			}

			public void DestroyMe()
			{
				Stop();
				if (!IsComplete)
					MarkComplete(false);
			}

			public override void Pause(bool paused)
			{
				// Pausing hides the zoom window now; zo_ZoomStart keeps later cycles hidden until
				// resumed.
				if (paused && zo != null)
					zo.Visible = false;

				base.Pause(paused);
			}

			public void Stop()
			{
				if (_isStopping)
					return;

				// Same guarded close as MouseBlocker.Stop, bringing any active context menu back
				// to the top after closing.
				if (zo != null && !zo.IsDisposed)
				{
					_isStopping = true;
					var menu = SystemMenu.Active;
					zo.Close();
					if (menu != null && menu.Exists)
						menu.Window.BringToTop();

					_isStopping = false;
				}

				zo = null;
			}

			public bool IsDisplayed
			{
				get { return !IsClosed; }
			}

			public bool IsClosed
			{
				// Also true before CreateAndShow runs, while the zoom window is still null during
				// the start delay.
				get { return zo == null || zo.IsDisposed; }
			}

			public override void Dispose()
			{
				// Closes the zoom, then reports a cancellation if the wait never completed.
				Stop();
				if (!IsComplete)
					OnStatus(StatusLevel.Debug, "Magnify Canceled for {0}".Fmt(Subject));

				base.Dispose();
			}
		}

		/// <summary>
		/// Matches strings by a search descriptor ("!*", "!^", "!$" or "!~" prefixes, or exact text).
		/// </summary>
		private class StringMatcher
		{
			/// <summary>
			/// A preset Regex is used as is; otherwise Prepare compiles FindText.
			/// </summary>
			public Regex Regex { get; set; }
			public SearchTextType SearchType { get; set; }
			public IEnumerable<string> RemoveFromSearch { get; set; }
			public string FindText { get; set; }
			public bool IgnoreCase { get; set; }
			/// <summary>
			/// When false, IsMatch throws ArgumentNullException for a null subject.
			/// </summary>
			public bool IgnoreNullSubjects { get; set; }

			static StringMatcher()
			{
				// Shared instances: MatchAll always returns true and MatchNone always false, and
				// Prepare does nothing for either.
				MatchAll = new StringMatcher() { SearchType = SearchTextType.MatchAll };
				MatchNone = new StringMatcher() { SearchType = SearchTextType.MatchNone };
			}

			public static StringMatcher MatchAll { get; private set; }
			public static StringMatcher MatchNone { get; private set; }

			private int _removeCount = 0;
			private string _find = null;
			private string[] _remove = null;
			private Regex _rex = null;

			public StringMatcher()
			{
				IgnoreCase = true;
				SearchType = SearchTextType.Equals;
			}

			public StringMatcher(string searchDescriptor)
				: this()
			{
				FindText = searchDescriptor;
				// Same prefix rules as FindMenuItem: "!*report" selects Contains with "report". A
				// '!' followed by any other character keeps the whole descriptor as exact text,
				// and a lone "!" is exact text too.
				if (searchDescriptor.Length > 1 && searchDescriptor[0] == '!')
				{
					FindText = searchDescriptor.Substring(2);
					switch (searchDescriptor[1])
					{
						case '*': SearchType = SearchTextType.Contains; break;
						case '^': SearchType = SearchTextType.StartsWith; break;
						case '$': SearchType = SearchTextType.EndsWith; break;
						case '~': SearchType = SearchTextType.Regex; break;
						default: FindText = searchDescriptor; break;
					}
				}
			}

			public void Prepare()
			{
				// Normalises the search text once: uppercased with the invariant culture when
				// IgnoreCase is set, with every RemoveFromSearch string deleted. Regex mode
				// compiles instead, using the IgnoreCase option.
				if (SearchType == SearchTextType.MatchAll || SearchType == SearchTextType.MatchNone)
					return;

				if (RemoveFromSearch == null)
					_removeCount = 0;
				else
				{
					_remove = RemoveFromSearch.ToArray();
					_removeCount = _remove.Length;
				}

				var options = IgnoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
				if (SearchType == SearchTextType.Regex)
				{
					_rex = Regex;
					if (_rex == null)
						_rex = new Regex(FindText, options);
				}
				else
				{
					if (IgnoreCase)
						_find = FindText.ToUpperInvariant();
					else
						_find = FindText;

					for (int i = 0; i < _removeCount; i++)
						_find = _find.Replace(_remove[i], string.Empty);
				}
			}

			public bool IsMatch(string subject)
			{
				if (SearchType == SearchTextType.MatchAll)
					return true;

				if (SearchType == SearchTextType.MatchNone)
					return false;

				if (subject == null && !IgnoreNullSubjects)
					throw new ArgumentNullException("The 'subject' argument to StringMatcher.IsMatch cannot be null unless IgnoreNullSubjects is true.");

				// The subject is normalised the same way as the search text. With '&' removal,
				// "!^save" prepares "SAVE", and "&Save As" becomes "SAVE AS", which matches.
				if (IgnoreCase)
					subject = subject.ToUpperInvariant();

				for (int i = 0; i < _removeCount; i++)
					subject = subject.Replace(_remove[i], string.Empty);

				switch (SearchType)
				{
					case SearchTextType.Equals: return subject.Equals(_find);
					case SearchTextType.Contains: return subject.Contains(_find);
					case SearchTextType.StartsWith: return subject.StartsWith(_find);
					case SearchTextType.EndsWith: return subject.EndsWith(_find);
					case SearchTextType.Regex: return _rex.IsMatch(subject);
					default: throw new InvalidOperationException("Unknown Search Type: " + SearchType);
				}
			}
		}

		/// <summary>
		/// Polls a test delegate until it succeeds or the timeout expires.
		/// </summary>
		private class WaitInfo<TInfo> : AsyncWait<TInfo>
		{
			/// <summary>
			/// MaxValue means no timeout.
			/// </summary>
			private DateTime _expires = DateTime.MaxValue;
			/// <summary>
			/// A Windows Forms timer raises Tick on the message loop of the thread that created it;
			/// WaitTimer_Elapsed asserts that this is the owner thread.
			/// </summary>
			private System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer();
			public Func<WaitInfo<TInfo>, bool> Test = null;
			public Func<WaitInfo<TInfo>, string> CompleteMsg = null;
			public Func<WaitInfo<TInfo>, string> TimeoutMsg = null;

			public WaitInfo(TutorialMethods owner, object token)
				: base(owner, token)
			{
				// Polls every 50 ms by default; Interval can change that, and the timer is
				// disposed with the wait.
				_timer.Interval = 50;
				Name = "Wait Operation";
				_timer.Tick += WaitTimer_Elapsed;
				AddDispose(_timer);
			}

			/// <summary>
			/// Gets or sets the timeout in milliseconds. Zero waits forever.
			/// </summary>
			public int Timeout { get; set; }

			public void Start(string timeoutText)
			{
				SetTimeout(timeoutText);
				Start();
			}

			public void Start()
			{
				// The expiry is fixed when Start runs, and registration is skipped if the caller
				// already registered the wait.
				if (Timeout == 0)
					_expires = DateTime.MaxValue;
				else
					_expires = DateTime.Now + TimeSpan.FromMilliseconds(Timeout);

				if (!Owner.IsWaitListed(this))
					Owner.AddWait(this);

				_timer.Start();
			}

			/// <summary>
			/// Sets the timeout from a number of seconds.
			/// </summary>
			public void SetTimeout(string timeText)
			{
				// Seconds are parsed with the invariant culture and converted to milliseconds, so
				// "2.5" gives 2500 and an empty value gives 0, which means wait forever.
				Timeout = (float.Parse(timeText.IfEmpty("0"), CultureInfo.InvariantCulture) * 1000f).ToInt();
			}

			public int Interval
			{
				get { return _timer.Interval; }
				set { _timer.Interval = value; }
			}

			public bool IsTimeOut
			{
				get { return DateTime.Now > _expires; }
			}

			private void WaitTimer_Elapsed(object sender, EventArgs e)
			{
				Debug.Assert(Owner._threadSyncContext == SynchronizationContext.Current);
				try
				{
					// The timer is stopped while the test runs so slow tests cannot overlap, and
					// it is restarted only when neither success nor timeout occurred. The test
					// runs before the timeout check, so a condition met at the last moment still
					// succeeds.
					_timer.Stop();
					if (IsComplete)
						return;

					string msg;
					if (Test(this))
					{
						msg = CompleteMsg == null ? Name + " Complete." : CompleteMsg(this);
						OnStatus(StatusLevel.Debug, msg);
						MarkComplete(true);
					}
					else if (IsTimeOut)
					{
						msg = TimeoutMsg == null ? Name + " Timeout occurred." : TimeoutMsg(this);
						OnStatus(StatusLevel.Warning, msg);
						MarkComplete(false);
					}
					else
						_timer.Start();
				}
				catch (Exception ex)
				{
					OnAsyncError(ex);
				}
			}

			public override void Pause(bool paused)
			{
				_timer.Enabled = !paused;
				// The expiry moves back by the paused time. A 10 s timeout paused after 3 s for 4
				// s expires 13 s after Start. PausedAtTime is still set here because base.Pause
				// clears it afterwards.
				if (!paused && _expires != DateTime.MaxValue)
					_expires += DateTime.Now - PausedAtTime;

				base.Pause(paused);
			}

			public override void Dispose()
			{
				_timer.Stop();
				// A wait that neither completed nor timed out is reported as cancelled.
				if (!(IsComplete || IsTimeOut))
					OnStatus(StatusLevel.Warning, Name + " Canceled");

				base.Dispose();
			}
		}
	}
}
