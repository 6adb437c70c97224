using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FlashPlayer;

namespace WindowsTutorial {
    /// <summary>
    /// Borderless window that hosts the flash player for one SWF or FLV movie. It sits at the
    /// screen rectangle of its mode, shows without taking focus, passes on the player's metadata
    /// and status as MovieEvent and raises MovieComplete when the movie reaches its end.
    /// </summary>
    [System.ComponentModel.DesignerCategory("code")]
    public class FlashCanvas : Form {
        private readonly FlashPlayerControl _player;
        private bool _closing = false;
        private FlashMode _mode = FlashMode.None;
        private string _moviePath = string.Empty;
        private Rectangle _screenRect = Rectangle.Empty;

        #region " Events "

        /// <summary>
        /// Raised when the movie plays to its end (not on Stop). A SWF reports it only while
        /// DetectCompleted is set.
        /// </summary>
        public event EventHandler MovieComplete;
        public event EventHandler<MovieEventArgs> MovieEvent;

        #endregion

        #region " Constructor "

        public FlashCanvas() {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            BackColor = Color.Black;
            _player = new FlashPlayerControl { Dock = DockStyle.Fill };
            _player.PlayComplete += Player_PlayComplete;
            _player.MouseDown += Player_MouseDown;
            Controls.Add(_player);
        }

        #endregion

        #region " Properties "

        /// <summary>Set to have a SWF report its completion through MovieComplete.</summary>
        public bool DetectCompleted { get; set; }

        /// <summary>True once the form has accepted a close.</summary>
        public bool IsClosing { get { return _closing; } }

        /// <summary>True while a movie plays, paused included.</summary>
        public bool IsPlaying { get { return _player.IsPlaying; } }

        /// <summary>The FLV's metadata by name ("duration" in seconds); empty for a SWF.</summary>
        public IDictionary<string, object> MetaData { get { return _player.MetaData; } }

        public FlashMode Mode { get { return _mode; } }
        public string ModeStr { get { return _mode.ToString(); } }
        public string MoviePath { get { return _moviePath; } }

        public bool Paused {
            get { return _player.Paused; }
            set { _player.Paused = value; }
        }

        /// <summary>Where the canvas shows the current movie, in screen coordinates.</summary>
        public Rectangle ScreenRect { get { return _screenRect; } }

        /// <summary>Frame count of the current SWF (0 for an FLV).</summary>
        public int TotalFrames { get { return _player.TotalFrames; } }

        /// <summary>Caller data carried with the movie's events.</summary>
        public object UserState { get; set; }

        /// <summary>The canvas never takes activation from the window the user works in.</summary>
        protected override bool ShowWithoutActivation {
            get { return true; }
        }

        #endregion

        #region " Public Interface "

        /// <summary>
        /// Screen rectangle for a movie of the given mode, in the primary screen's working area:
        /// the FLV in a 4:3 pane a quarter of the width wide at the bottom right; a small SWF in
        /// the same size of pane at the top right; a full SWF as the largest 4:3 rectangle centred
        /// in the area left of the FLV pane.
        /// </summary>
        public static Rectangle CalcScreenRect(FlashMode mode, bool smallMode) {
            var area = Screen.PrimaryScreen.WorkingArea;
            int paneW = area.Width / 4;
            int paneH = paneW * 3 / 4;
            if (mode == FlashMode.Flv)
                return new Rectangle(area.Right - paneW, area.Bottom - paneH, paneW, paneH);
            if (smallMode)
                return new Rectangle(area.Right - paneW, area.Top, paneW, paneH);

            const int margin = 16;
            int availW = area.Width - paneW - 2 * margin;
            int availH = area.Height - 2 * margin;
            int w = Math.Min(availW, availH * 4 / 3);
            int h = w * 3 / 4;
            return new Rectangle(area.Left + margin + (availW - w) / 2,
                area.Top + margin + (availH - h) / 2, w, h);
        }

        /// <summary>Loads the SWF file and plays it from the start.</summary>
        public void PlaySWF(string path, bool smallMode) {
            Play(FlashMode.Swf, path, smallMode);
        }

        /// <summary>Loads the FLV file and plays it from the start.</summary>
        public void PlayFLV(string path) {
            Play(FlashMode.Flv, path, false);
        }

        /// <summary>Ends playback; MovieComplete is not raised.</summary>
        public void Stop() {
            if (!_player.IsPlaying) return;
            _player.Stop();
            OnMovieEvent(FlashEvents.Status, "Stopped");
        }

        /// <summary>Shows the canvas at ScreenRect without activating it.</summary>
        public void ShowNoActivate() {
            if (!Visible) Show();
            // Showing may place the window elsewhere, so the rectangle is applied afterwards.
            if (!_screenRect.IsEmpty) Bounds = _screenRect;
        }

        /// <summary>An image of what the canvas shows now, at its client size.</summary>
        public Image CaptureImage() {
            var bmp = new Bitmap(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height));
            DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            return bmp;
        }

        #endregion

        #region " Internal "

        private void Play(FlashMode mode, string path, bool smallMode) {
            _player.LoadMovie(path);
            var expected = mode == FlashMode.Swf ? MovieFormat.Swf : MovieFormat.Flv;
            if (_player.Format != expected)
                throw new FlashMovieException(string.Format("\"{0}\" is not a {1} movie.", path, mode.ToString().ToUpper()));
            _mode = mode;
            _moviePath = path;
            _screenRect = CalcScreenRect(mode, smallMode);
            Bounds = _screenRect;
            OnMovieEvent(FlashEvents.MetaData, string.Format("{0:0.###} s", _player.Duration));
            _player.Play();
            OnMovieEvent(FlashEvents.Status, "Playing");
        }

        private void OnMovieEvent(FlashEvents ev, string message) {
            if (MovieEvent != null)
                MovieEvent(this, new MovieEventArgs(ev, _mode, message));
        }

        private void Player_PlayComplete(object sender, EventArgs e) {
            OnMovieEvent(FlashEvents.Status, "Complete");
            if (_mode == FlashMode.Swf && !DetectCompleted)
                return;
            if (MovieComplete != null)
                MovieComplete(this, EventArgs.Empty);
        }

        private void Player_MouseDown(object sender, MouseEventArgs e) {
            // The player fills the canvas; its clicks are the canvas's clicks.
            OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, e.X + _player.Left, e.Y + _player.Top, e.Delta));
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            base.OnFormClosing(e);
            if (e.Cancel) return;
            _closing = true;
            _player.Stop();
        }

        #endregion
    }
}
