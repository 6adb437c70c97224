/*
 * Plays SWF or FLV content in a playback window, one window per Movie. Play first checks that the
 * file exists. It then loads the content into the live canvas, or builds a new canvas either on a
 * new background STA thread with its own message loop or on the calling thread. Public getters and
 * commands go through FcCall, which marshals onto the canvas thread with Invoke when needed and
 * returns a fallback when no live canvas exists. Canvas events become MovieStatusArgs and, when
 * raised on another thread, are posted back through the SynchronizationContext captured at
 * construction. MovieBackgroundForm is a separate black full-work-area form whose opacity is faded
 * in and out.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using Utility;
using Utility.Forms;
using Utility.Drawing;
using ManagedWinapi.Windows;

namespace WindowsTutorial {
    public class Movie {
        /// <summary>
        /// Captured when the Movie is constructed. IsOtherThread compares against it, and events
        /// raised on any other thread are posted through it.
        /// </summary>
        private SynchronizationContext _threadCtx = SynchronizationContext.Current;
        /// <summary>
        /// Guards the swapping of _fc and _cp, and is taken through GetLock.
        /// </summary>
        private readonly object _syncLock = new object();
        private readonly object _invokeFailed = new object();
        private FlashCanvas _fc = null;
        /// <summary>
        /// Parameters of the current or last play. Mode, SmallMode, State and Path read from it,
        /// and CloseFlash replaces it with a fresh default instance.
        /// </summary>
        private FlashPlayParams _cp = new FlashPlayParams();

        #region " Events "

        public event EventHandler<MovieErrorEventArgs> AsyncError;
        public event EventHandler<MovieStatusArgs> MovieEvent;
        public event MouseEventHandler MouseDown;

        #endregion

        #region " Public Interface "

        public bool ShowInTaskbar { get; set; }
        #region " Properties "

        public bool IsValid {
            // True only while a canvas exists and is neither disposed nor closing; most members
            // check this before touching _fc.
            get { return _fc != null && !(_fc.IsDisposed | _fc.IsClosing); }
        }

        public bool Paused {
            get { return IsValid && _fc.Paused; }
            // The set is marshalled to the canvas thread and silently ignored when there is no
            // valid canvas.
            set { FcInvoke(() => _fc.Paused = value); }
        }

        public void Pause() {
            Paused = true;
        }

        public void Resume() {
            Paused = false;
        }

        public IntPtr CanvasHandle {
            get { return FcGet(() => _fc.Handle, IntPtr.Zero); }
        }

        public bool MultiThreaded {
            get {
                // True when the caller is on a different thread from the canvas, so calls must be
                // marshalled; false when there is no canvas.
                if (IsValid)
                    return _fc.InvokeRequired;
                return false;
            }
        }

        public bool SmallMode {
            get { return _cp.SmallMode; }
        }

        public FlashMode Mode {
            get { return _cp.Mode; }
        }

        public object State {
            get { return _cp.State; }
        }

        public string Path {
            get { return _cp.Path; }
        }
        public void Close() {
            // Runs CloseFlash on the canvas thread, because CreateFadeOverlay throws anywhere
            // else.
            FcInvoke(CloseFlash);
        }

        public Rectangle ScreenRect {
            get { return FcGet(() => _fc.ScreenRect, Rectangle.Empty); }
        }

        public bool IsPlaying {
            get { return FcGet(() => _fc.IsPlaying, false); }
        }

        public void Stop() {
            FcInvoke(() => StopCanvas());
        }

        public void Show() {
            Show(true);
        }

        public void Hide() {
            Show(false);
        }

        public void Show(bool show) {
            Action invoke = null;
            // Off the canvas thread this method re-enters itself through FcInvoke, so the else
            // branch always runs on the canvas thread.
            if (IsValid && _fc.InvokeRequired) {
                if (invoke == null) invoke = () => Show(show);
                FcInvoke(invoke);
            } else if (IsValid) {
                if (show) {
                    _fc.ShowNoActivate();
                } else _fc.Visible = false;
                // Taskbar hiding works on the window handle, so it is reapplied after each show or
                // hide, and only once a handle exists.
                if (!ShowInTaskbar && _fc.IsHandleCreated)
                    Utility.Windows.Taskbar.ShowTab(_fc.Handle, false);
            }
        }

        public bool UseFadeInOut { get; set; }
        public bool UseAsyncCalls { get; set; }
        #endregion

        #endregion

        #region "Internal Methods"

        /// <summary>
        /// The overlay captures only the current video frame, with no screen background. Because
        /// owned is false it has no owner, so closing the canvas under it does not close it.
        /// </summary>
        private void CloseFlash() {
            if (!IsValid) return;
            try {
                if (UseFadeInOut) {
                    var fadeForm = CreateFadeOverlay(false, true);
                    if (fadeForm != null)
                        BeginFade(fadeForm, false, false);
                }
                // The canvas is closed and the parameters are reset under the same lock that
                // SetCanvas and StartPlay use.
                using (GetLock()) {
                    _fc.Close();
                    _cp = new FlashPlayParams();
                }
            } catch (Exception ex) {
                // Failures are reported through AsyncError and not thrown to the caller.
                OnAsyncError(ex);
            }
        }

        private class MovieFadeForm : FormWithoutActivation {
        }

        /// <summary>
        /// The form is shown fully opaque at its own bounds, then handed to FormHelper.DoFade with
        /// the configured duration split into duration/50 steps (500 ms gives 10 steps). The
        /// callback closes the form when the fade ends.
        /// </summary>
        public void BeginFade(Form fadeForm, bool owned, bool darkenFade) {
            int mseconds = Config.App.MovieFadeDuration;
            var fade = fadeForm;
            if (fade == null || fade.IsDisposed) return;

            // When the overlay closes, this runs the check in AppForm_FormClosed that may end the
            // thread's message loop.
            fade.FormClosed += AppForm_FormClosed;

            // Size and location are saved before Show and reapplied after it, so showing the form
            // cannot move or resize it.
            var size = fade.Size;
            var loc = fade.Location;

            fade.Opacity = 0;
            // When owned and the canvas is alive, the canvas becomes the overlay's owner, which
            // keeps the overlay above it.
            if (owned & !_fc.IsDisposed)
                fade.Show(_fc);
            else fade.Show();

            fade.Size = size;
            fade.Location = loc;

            fade.Opacity = 1.0;
            FormHelper.DoFade(fade, true, mseconds, mseconds / 50,
                frm => (frm as Form).Close(), fade, 1.0);
        }

        /// <summary>
        /// Builds a borderless, topmost form with no taskbar tab that covers the computed screen
        /// rectangle. Its background is a snapshot: the screen behind it when includeBg is set,
        /// then the canvas's captured frame on top. Lime is both the back colour and the
        /// transparency key, so lime pixels show through. Returns null if building the snapshot
        /// throws.
        /// </summary>
        private MovieFadeForm CreateFadeOverlay(bool includeBg, bool includeVideo) {
            if (_fc.InvokeRequired) throw new InvalidOperationException("Overlay must be created on the same thread as the flash canvas.");
            var frm = new MovieFadeForm();
            var scrRect = FlashCanvas.CalcScreenRect(Mode, SmallMode);
            frm.StartPosition = FormStartPosition.Manual;
            frm.FormBorderStyle = FormBorderStyle.None;
            frm.BackColor = frm.TransparencyKey = Color.Lime;

            Graphics g = null;
            Bitmap bmp = null;
            try {
                bmp = new Bitmap(scrRect.Width, scrRect.Height);
                g = Graphics.FromImage(bmp);
                if (includeBg)
                    g.CopyFromScreen(scrRect.Location, Point.Empty, scrRect.Size);
                if (includeVideo && _fc != null && !_fc.IsDisposed && _fc.Visible) {
                    var video = _fc.CaptureImage();
                    // With no screen background, the captured frame goes through FlattenAlpha(100)
                    // before it is drawn.
                    if (!includeBg)
                        video = video.FlattenAlpha(100);
                    if (video != null)
                        g.DrawImage(video, Point.Empty);
                }

                // In debug mode a red outline is drawn 2 px inside the edge; for a 640×480
                // rectangle it is 636×476 at (2,2).
                if (Config.App.DebugMode) {
                    var rc = scrRect;
                    rc.Location = new Point(0, 0);
                    rc.Inflate(-2, -2);
                    g.DrawRectangle(Pens.Red, rc);
                }
                // Only the Graphics is released here; the bitmap stays alive as the form's
                // BackgroundImage.
                g.Dispose();
            } catch {
                if (g != null) g.Dispose();
                if (bmp != null) bmp.Dispose();
                return null;
            }
            frm.BackgroundImage = bmp;
            frm.Text = "Flash Overlay";
            frm.Size = scrRect.Size;
            frm.Location = scrRect.Location;
            frm.ShowInTaskbar = false;
            frm.TopMost = true;
            return frm;
        }
        #endregion

        /// <summary>
        /// A live canvas receives the new content on its own thread. Otherwise a canvas is built on
        /// a new thread when cp.StartThread is set, or on the calling thread.
        /// </summary>
        public void Play(FlashPlayParams cp) {
            // A missing file throws synchronously, before any thread starts; the message
            // upper-cases the mode.
            if (!File.Exists(cp.Path))
                throw new FileNotFoundException(string.Format(
                    "Could not find {0} movie file, {1}.",cp.Mode.ToString().ToUpper(), cp.Path));
            if (IsValid) {
                FcInvoke(() => StartPlay(_fc, cp) );
            } else if (cp.StartThread) {
                Thread th = new Thread(CreateFlash);
                // Windows Forms windows need an STA thread.
                th.SetApartmentState(ApartmentState.STA);
                // Background, so this thread does not keep the process alive.
                th.IsBackground = true;
                th.Start(cp);
            } else CreateFlash(cp);
        }

        private void StopCanvas() {
            if (_fc != null && !_fc.IsDisposed)
                _fc.Stop();
        }

        /// <summary>
        /// Runs on the thread that will own the canvas. It creates the canvas, publishes it as _fc
        /// and starts play. On a thread other than the constructing one, it then blocks in a
        /// message loop; if play fails, the new canvas is closed instead.
        /// </summary>
        private void CreateFlash(object createParams) {
            var cp = createParams as FlashPlayParams;
            var fc = CreateCanvas();
            SetCanvas(fc);
            if (StartPlay(fc, cp)) {
                if (cp.StartThread) StartThreadApp();
            } else fc.Close();
        }

        #region " Async Functions "

        private void FcInvoke(Action method) {
            // An Action returns null, which is discarded.
            FcCall(method, null);
        }
        private T FcGet<T>(Func<T> func, T defaultReturnValue) {
            // The cast holds because FcCall returns either the func's T result or
            // defaultReturnValue.
            return (T)FcCall(func, defaultReturnValue);
        }
        /// <summary>
        /// Returns defaultReturnValue when there is no valid canvas. Otherwise it runs the delegate
        /// directly, or through Invoke via FcGetInThread, which checks validity again on the canvas
        /// thread in case the canvas closed meanwhile. An ObjectDisposedException on either path
        /// also yields the default; other exceptions propagate.
        /// </summary>
        private object FcCall(Delegate method, object defaultReturnValue) {
            try {
                Func<Delegate, object, object> doGet = FcGetInThread;
                object[] args = { method, defaultReturnValue };
                if (!IsValid)
                    return defaultReturnValue;
                if (_fc.InvokeRequired) {
                    return _fc.Invoke(doGet, args);
                } else {
                    return method.DynamicInvoke();
                }
            } catch (ObjectDisposedException) {
                return defaultReturnValue;
            }
        }
        private object FcGetInThread(Delegate method, object defaultReturnValue) {
            if (!IsValid)
                return defaultReturnValue;
            if (_fc.InvokeRequired)
                throw new InvalidOperationException("FcGetInThread called from another thread.");
            return method.DynamicInvoke();
        }
        #endregion

        #region " Internal Functions "
        /// <summary>
        /// Every lock uses the same object and passes TimedLock.Lock a one-second span.
        /// </summary>
        private TimedLock GetLock() {
            return TimedLock.Lock(_syncLock, TimeSpan.FromSeconds(1));
        }
        private bool IsOtherThread {
            // True when the current thread's context differs from the one captured at
            // construction, such as on the STA thread started by Play.
            get { return _threadCtx != SynchronizationContext.Current; }
        }
        private void SetCanvas(FlashCanvas fc) {
            using (GetLock()) {
                _fc = fc;
            }
        }
        /// <summary>
        /// Returns true once the content is loading and the canvas is shown. It returns false if fc
        /// is no longer the current canvas, or if loading fails on another thread. There the error
        /// goes to AsyncError unless the canvas is already disposed. On the constructing thread a
        /// failure is rethrown as FlashMovieException wrapping the original.
        /// </summary>
        private bool StartPlay(FlashCanvas fc, FlashPlayParams cp) {
            string mode = cp.Mode.ToString().ToLower();
            try {
                // Rejects a stale canvas, so a late call cannot load content into a canvas that
                // has been replaced.
                if (fc != _fc)
                    return false;

                using (GetLock()) {
                    // Capture old form, load new video
                    _cp = cp;
                    fc.Name = mode;
                    fc.Text = mode;
                    fc.UserState = cp.State;
                    MovieFadeForm fadeFrm = null;
                    // The overlay is captured before the new file loads, so it shows the screen
                    // and the old frame.
                    if (UseFadeInOut)
                        fadeFrm = CreateFadeOverlay(true, true);
                    if (fadeFrm != null) {
                        BeginFade(fadeFrm, true, cp.DarkenFade);
                    }
                    // SWF honours SmallMode and sets DetectCompleted; FLV ignores SmallMode.
                    if (cp.Mode == FlashMode.Swf) {
                        fc.PlaySWF(cp.Path, cp.SmallMode);
                        fc.DetectCompleted = true;
                    } else fc.PlayFLV(cp.Path);
                    // Runs directly, because StartPlay is already on the canvas thread.
                    Show(true);
                }
                // Raised after the lock is released, with Mode and State now read from the new cp.
                OnMovieEvent(Mode, "#playing#", State);
                return true;
            } catch (Exception ex) {
                if (IsOtherThread) {
                    if (fc != null && fc.IsDisposed)
                        return false;
                    
                    OnAsyncError(ex);
                } else throw new FlashMovieException(
                    string.Format("Error loading Flash {0} Movie: \"{1}\" ({2})",
                    mode.ToUpper(), cp.Path, ex.Message), ex);
            }
            return false;
        }

        private FlashCanvas CreateCanvas() {
            var fc = new FlashCanvas();
            fc.MovieEvent += FlashCanvas_MovieEvent;
            fc.MovieComplete += FlashMovie_Complete;
            fc.MouseDown += FlashCanvas_MouseDown;
            fc.TopMost = true;
            // Only a canvas on another thread gets this hook, so closing it can end that thread's
            // message loop.
            if (IsOtherThread)
                fc.FormClosed += AppForm_FormClosed;
            return fc;
        }

        private void StartThreadApp() {
            if (IsOtherThread) {
                try {
                    // With no form argument, the loop keeps pumping until AppForm_FormClosed calls
                    // Application.ExitThread.
                    Application.Run();
                } catch (Exception ex) {
                    OnAsyncError(ex);
                } 
            }
        }
        /// <summary>
        /// Ends this thread's message loop only when no other open form belongs to this thread,
        /// judged by InvokeRequired being false; one such form keeps the loop alive.
        /// </summary>
        private void AppForm_FormClosed(object sender, FormClosedEventArgs e) {
            Debug.Print("Exit movie app");
            foreach (Form f in Application.OpenForms)
                if (f != sender && !f.InvokeRequired) return;
            Application.ExitThread();
        }
        private void FlashCanvas_MouseLeave(object sender, EventArgs e) {
            var fc = sender as FlashCanvas;
            OnMovieEvent(fc.Mode, "#mouseleave#", fc.UserState);
        }

        private void FlashCanvas_MouseEnter(object sender, EventArgs e) {
            var fc = sender as FlashCanvas;
            OnMovieEvent(fc.Mode, "#mouseenter#", fc.UserState);
        }

        /// <summary>
        /// Ignores events from any canvas other than the current one. MetaData becomes a "Playing"
        /// message giving the length in frames for SWF or seconds for FLV. Status and ReadyState
        /// are dropped, and every other event uses its ToString.
        /// </summary>
        private void FlashCanvas_MovieEvent(object sender, MovieEventArgs e) {
            var fc = sender as FlashCanvas;
            if (fc == null || fc != _fc)
                return;

            string sMessage;
            if (e.Event == FlashEvents.MetaData) {
                string duration;
                if (e.Mode == FlashMode.Swf)
                    duration = _fc.TotalFrames + " frames";
                else duration = _fc.MetaData["duration"] + " s";

                sMessage = "Playing \"{0}\" [{1}]".Fmt(_fc.MoviePath, duration);
            } else if (e.Event == FlashEvents.Status || e.Event == FlashEvents.ReadyState)
                return;
            else
                sMessage = e.ToString();

            OnMovieEvent(e.Mode, sMessage, fc.UserState);
        }

        /// <summary>
        /// When posted from another thread, the handler receives this Movie as sender; on the same
        /// thread it receives the canvas.
        /// </summary>
        private void FlashCanvas_MouseDown(object sender, MouseEventArgs e) {
            if (MouseDown != null)
                if (IsOtherThread) {
                    _threadCtx.Post(o => MouseDown(this, (MouseEventArgs)o), e);
                } else {
                    MouseDown(sender, e);
                }
        }
        #endregion

        #region " Event Handlers "
        private void OnAsyncError(Exception ex) {
            // Mode and State are read from _cp at the moment of the error.
            MovieErrorEventArgs e = new MovieErrorEventArgs {
                Ex = ex,
                Mode = Mode, State = State
            };
            // Posting is asynchronous, so subscribers see the error only after this method
            // returns.
            if (AsyncError != null)
                if (IsOtherThread) {
                    _threadCtx.Post(o => AsyncError(this, (MovieErrorEventArgs)o), e);
                } else {
                    AsyncError(this, e);
                }
        }

        private void OnMovieEvent(FlashMode mode, string message, object state) {
            OnMovieEvent(new MovieStatusArgs {
                Mode = mode, Message = message, State = state
            });
        }

        private void OnMovieEvent(MovieStatusArgs e) {
            if (MovieEvent != null) {
                if (IsOtherThread) {
                    _threadCtx.Post(o => MovieEvent(this, (MovieStatusArgs)o), e);
                } else {
                    MovieEvent(this, e);
                }
            }
        }

        /// <summary>
        /// Unlike FlashCanvas_MovieEvent, completion is reported even when the sender is no longer
        /// the current canvas.
        /// </summary>
        private void FlashMovie_Complete(object sender, EventArgs e) {
            var fc = sender as FlashCanvas;
            Debug.Print("Movie complete " + fc.Mode);
            OnMovieEvent(new MovieStatusArgs {
                Complete = true,
                Message = "Movie complete: " + fc.ModeStr.ToUpper(),
                Mode = fc.Mode,
                State = fc.UserState
            });
        }
        #endregion

    }

    /// <summary>
    /// A black, borderless form covering the primary screen's working area. It starts at zero
    /// opacity, fades to MaxOpacity, and is closed once it has faded out.
    /// </summary>
    class MovieBackgroundForm : Form {
        bool _closing = false;
        bool _isFading = false;

        /// <summary>
        /// The defaults give 5 steps × 50 ms = 250 ms per fade.
        /// </summary>
        public int FadeSteps = 5;
        public int FadeInterval = 50;
        public double MaxOpacity = 0.8;
        #region " Constructor "
        public MovieBackgroundForm() {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            this.Bounds = Screen.PrimaryScreen.WorkingArea;
            this.BackColor = Color.Black;
            Opacity = 0;
            Text = "Screen Overlay";
            ShowInTaskbar = false;
        }
        #endregion

        public bool IsFading { get { return _isFading; } }
        public bool IsClosing { get { return _closing; } }
        public void FadeOut() {
            // Repeated calls do nothing; the form closes when the fade-out completes.
            if (_closing)
                return;
            _closing = true;
            Fade(true);
        }

        public void FadeIn() {
            // The form is made the foreground window before fading, and a form that has begun
            // fading out cannot fade in again.
            var sWnd = new SystemWindow(this);
            SystemWindow.ForegroundWindow = sWnd;
            if (_closing)
                throw new InvalidOperationException("FadeForm already closing or closed");
            Fade(false);
        }

        /// <summary>
        /// Called by DoFade, or directly for a single step. It clears IsFading and closes the form
        /// when the fade was a fade-out.
        /// </summary>
        private void FadeComplete(object state) {
            _isFading = false;
            if (_closing) Close();
        }

        private void Fade(bool fadeOut) {
            _isFading = true;
            // With a single step, opacity jumps straight to its target instead of going through
            // DoFade.
            if (FadeSteps == 1) {
                Opacity = fadeOut ? 0 : MaxOpacity;
                FadeComplete(this);
            } else FormHelper.DoFade(this, fadeOut, FadeSteps * FadeInterval, FadeSteps, FadeComplete, this, MaxOpacity);
        }
    }
}
