/*
 * Coordinates two Movie instances, one for SWF and one for FLV, plus an optional dimming
 * background form. Play loads the SWF and then the FLV with the same State object, pumping
 * messages while any earlier background fade finishes. Completion events from the movies decide
 * when the background fades out and when MoviesComplete is raised. Status events from both movies
 * are forwarded, and errors are relayed with a mode found by comparing the sender.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Utility.Configuration;

namespace WindowsTutorial {
    public class FlashPlayParams {
        public FlashMode Mode = FlashMode.None;
        public bool SmallMode = false;
        public object State = null;
        public string Path = string.Empty;
        /// <summary>
        /// When true, Movie.Play creates the canvas on a new STA thread with its own message loop.
        /// </summary>
        public bool StartThread = false;
        public bool DarkenFade = false;
        public Movie Sibling = null;
    }

    public class MovieManager : IDisposable {
        private Movie _swf = null;
        private Movie _flv = null;
        /// <summary>
        /// Paused reports this only while something is playing.
        /// </summary>
        private bool _paused = false;
        /// <summary>
        /// ShowBg replaces this whenever the current form is gone, hidden or still fading.
        /// </summary>
        private MovieBackgroundForm _movieBg = null;

        #region " Events "
        public event EventHandler<MovieStatusArgs> Status;
        public event EventHandler<MovieErrorEventArgs> AsyncError;
        public event EventHandler<MovieStatusArgs> MoviesComplete;
        #endregion

        #region " Constructor "
        /// <summary>
        /// Both movies live as long as the manager; only their canvases come and go.
        /// </summary>
        public MovieManager() {
            _swf = CreateMovie();
            _flv = CreateMovie();
        }
        #endregion

        #region " Properties "
        public Movie Swf { get { return _swf; } }
        public Movie Flv { get { return _flv; } }
        public Movie GetMovie(FlashMode mode) {
            return mode == FlashMode.Swf ? _swf : _flv;
        }
        public bool MultiThreaded {get;set;}
        #endregion

        #region "Setup"
        private Movie CreateMovie() {
            var mv = new Movie();
            mv.MovieEvent += Movie_MovieEvent;
            mv.AsyncError += Movie_AsyncError;

            mv.UseAsyncCalls = true;
            return mv;
        }

        private void Movie_AsyncError(object sender, MovieErrorEventArgs e) {
            var mode = FlashMode.None;
            // The sender's identity picks the mode for the status line; an unknown sender reports
            // FlashMode.None.
            if (sender == _flv) mode = FlashMode.Flv;
            else if (sender == _swf) mode = FlashMode.Swf;
            OnStatus(mode, "Movie Async Error: " + e.Ex.Message);
            if (AsyncError != null)
                AsyncError(this, e);
        }

        private void Movie_MovieEvent(object sender, MovieStatusArgs e) {
            OnStatus(e);
            // When the SWF finishes, the dimmer is removed; a SWF played without an FLV of its
            // set ends the set. When the FLV finishes, the SWF is hidden as well and
            // MoviesComplete is raised.
            if (e.Mode == FlashMode.Swf && e.Complete) HideBg();
            // The != compares references, so a state object that is equal but a distinct instance
            // counts as a different set.
            if (e.Mode == FlashMode.Swf && e.Complete && _flv.State != e.State) OnMoviesCompleted(e);
            if (e.Mode == FlashMode.Flv && e.Complete) OnMoviesCompleted(e);
        }


        private void OnMoviesCompleted(MovieStatusArgs e) {
            // Hide does nothing when the SWF canvas is already closed, because Show checks
            // IsValid.
            _swf.Hide();
            HideBg();
            if (MoviesComplete != null)
                MoviesComplete(this, e);
        }
        #endregion

        #region " Public Interface "
        public bool FadeFlv { get {
                return _flv.UseFadeInOut;
            } set {
                _flv.UseFadeInOut = value;
            }
        }
        public bool FadeSwf {
            get {
                return _swf.UseFadeInOut;
            }
            set {
                _swf.UseFadeInOut = value;
            }
        }
        public void Dispose() {
            // Closes both canvases; the background is faded out rather than closed at once.
            StopAll(true);
        }

        public void ShowAll() {
            ShowAll(true);
        }

        public void HideAll() {
            ShowAll(false);
        }

        public void ShowAll(bool show) {
            _flv.Show(show);
            _swf.Show(show);
        }

        /// <summary>
        /// The SWF is always closed; with closeFlv false the FLV canvas stays open but paused.
        /// </summary>
        public void StopAll(bool closeFlv) {
            HideBg();
            _paused = false;
            _swf.Close();
            if (closeFlv) {
                _flv.Close();
            } else {
                _flv.Pause();
            }
        }

        private void OnStatus(FlashMode mode, string message) {
            if (Status != null)
                Status(this, new MovieStatusArgs { Message = message, Mode = mode });
        }

        private void OnStatus(MovieStatusArgs e) {
            if (Status != null)
                Status(this, e);
        }

        public ContextMenuStrip MovieContextMenu {get;set;}

        /// <summary>
        /// Either path may be null or empty to skip that movie. On any exception both movies are
        /// closed and the exception is rethrown.
        /// </summary>
        public void Play(string swfPath, string flvPath, bool smallSwf, object state, bool showFade) {
            _paused = false;
            try {
                bool playingSwf = !string.IsNullOrEmpty(swfPath);
                bool playingFlv = !string.IsNullOrEmpty(flvPath);

                if (playingSwf) {
                    _swf.Stop();
                    // Waits for any fade of the old background to end before ShowBg decides
                    // whether to replace it.
                    WaitBGFaded();
                    if (showFade) ShowBg(true);
                    // The SWF always loads on the calling thread.
                    _swf.Play(new FlashPlayParams {
                        SmallMode = smallSwf,
                        Path = swfPath,
                        Mode = FlashMode.Swf,
                        StartThread = false,
                        State = state,
                        Sibling = playingFlv ? _flv : null
                    });
                }
                // Pumps pending window messages once between starting the SWF and starting the
                // FLV.
                Application.DoEvents();
                if (playingFlv) {
                    WaitBGFaded();
                    // The FLV runs on its own thread when MultiThreaded is set, and DarkenFade is
                    // set only when a SWF plays too.
                    _flv.Play(new FlashPlayParams {
                        SmallMode = false,
                        Path = flvPath,
                        Mode = FlashMode.Flv,
                        StartThread = MultiThreaded,
                        State = state,
                        DarkenFade = playingSwf,
                        Sibling = playingSwf ? _swf : null
                    });
                }
            } catch {
                StopAll(true);
                throw;
            }
        }

        private void WaitBGFaded() {
            // Pumps messages in a loop, so other handlers can run re-entrantly during the wait.
            // The loop exits when the form is missing, disposed or no longer fading.
            while (_movieBg != null &&
                    !_movieBg.IsDisposed && 
                    _movieBg.IsFading) {
                Application.DoEvents();
            }
        }
        private void HideBg() {
            if (_movieBg == null || _movieBg.IsDisposed) return;
            _movieBg.FadeOut();
        }

        private void ShowBg(bool waitFade) {
            // A visible, settled dimmer is reused. A new one is created only when the current one
            // is missing, disposed, hidden or still fading.
            if (_movieBg == null || _movieBg.IsDisposed ||
                !_movieBg.Visible || _movieBg.IsFading) {
                _movieBg = new MovieBackgroundForm();
                _movieBg.Show();
                _movieBg.FadeIn();
                if (waitFade) WaitBGFaded();
            }
        }

        public bool AnyPlaying {
            get { return _flv.IsPlaying || _swf.IsPlaying; }
        }
        public bool Paused {
            // Reads false once nothing is playing, even if it was set earlier.
            get { return  AnyPlaying && _paused; }
            set {
                // Applied to both movies; each one ignores it when its canvas is closed.
                _paused = value;
                _swf.Paused = _paused;
                _flv.Paused = _paused;
            }
        }
        #endregion
    }
}
