using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WindowsTutorial
{
	/// <summary>
	/// A borderless top-most window that magnifies a screen area: it captures the pixels of
	/// <see cref="TargetRect"/> and grows from that rectangle to the rectangle inflated by
	/// <see cref="InflateBy"/> in <see cref="ZoomSteps"/> steps, drawing the capture stretched to
	/// its size; it can shrink back and repeat the cycle.
	/// </summary>
	public class ZoomOverlay : Form
	{
		/// <summary>Width of the inner border, drawn over the edge of the magnified image.</summary>
		private const int InnerBorderWidth = 2;
		/// <summary>Width of the outer border, drawn around the magnified image.</summary>
		private const int OuterBorderWidth = 1;

		private enum Phase { Idle, Growing, Shrinking, Waiting }

		private readonly Timer _timer = new Timer();
		private Bitmap _capture;
		private Rectangle _targetRect;
		private Rectangle _zoomRect;
		private int _inflateWidth;
		private int _inflateHeight;
		private int _step;
		private int _repeatCount;
		private bool _reverse;
		private bool _closeWhenDone;
		private bool _display = true;
		private bool _startingCycle;
		private Phase _phase = Phase.Idle;

		/// <summary>Raised at the start of each zoom: before growing and, when reversing, before shrinking.</summary>
		public event EventHandler ZoomStart;
		/// <summary>Raised once all the repeats of <see cref="ShowZoom"/> are done.</summary>
		public event EventHandler ZoomComplete;

		public ZoomOverlay()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			TopMost = true;
			BackColor = Color.Black;
			DoubleBuffered = true;
			PreserveAspectRatio = true;
			ZoomSteps = 5;
			ZoomStepInterval = 30;
			_timer.Tick += Timer_Tick;
		}

		#region Properties

		/// <summary>The screen area to magnify. A new area takes effect at the next zoom.</summary>
		public Rectangle TargetRect
		{
			get { return _targetRect; }
			set { _targetRect = value; }
		}

		/// <summary>
		/// Keeps the magnified rectangle in the target's proportions: the side given the larger
		/// growth sets the scale of both sides.
		/// </summary>
		public bool PreserveAspectRatio { get; set; }

		/// <summary>Pixels added to each of the left and right sides when zoomed.</summary>
		public int InflateWidth
		{
			get { return InflateBy.Width; }
			set { _inflateWidth = value; }
		}

		/// <summary>Pixels added to each of the top and bottom sides when zoomed.</summary>
		public int InflateHeight
		{
			get { return InflateBy.Height; }
			set { _inflateHeight = value; }
		}

		/// <summary>
		/// The growth of each side when zoomed (as in <see cref="Rectangle.Inflate(Size)"/>). Read
		/// back, it is the growth in effect for the current <see cref="TargetRect"/>, the aspect
		/// ratio applied.
		/// </summary>
		public Size InflateBy
		{
			get { return GetEffectiveInflate(); }
			set
			{
				_inflateWidth = value.Width;
				_inflateHeight = value.Height;
			}
		}

		/// <summary>Color of the borders; black when empty.</summary>
		public Color BorderColor { get; set; }

		/// <summary>Draws a border in <see cref="BorderColor"/> over the edge of the magnified image.</summary>
		public bool ShowInnerBorder { get; set; }

		/// <summary>Adds a dark frame around the magnified image.</summary>
		public bool ShowOuterBorder { get; set; }

		/// <summary>Whether showing the overlay makes it the active window.</summary>
		public bool ActivateWhenShown { get; set; }

		/// <summary>Number of steps from the target rectangle to the magnified one.</summary>
		public int ZoomSteps { get; set; }

		/// <summary>Milliseconds between two steps.</summary>
		public int ZoomStepInterval { get; set; }

		/// <summary>Milliseconds between the end of one zoom and the start of the next repeat.</summary>
		public int DelayBeforeRepeat { get; set; }

		/// <summary>
		/// Whether the overlay shows during the zoom cycle. When false the cycle goes on (events
		/// and repeats) with the window hidden.
		/// </summary>
		public bool Display
		{
			get { return _display; }
			set
			{
				_display = value;
				if (IsDisposed)
					return;
				if (!value)
					Visible = false;
				else if (!_startingCycle && (_phase == Phase.Growing || _phase == Phase.Shrinking) && !Visible)
					ShowOverlay();
			}
		}

		/// <summary>True while the overlay shrinks back to the target rectangle.</summary>
		public bool Reversing { get; private set; }

		/// <summary>The 0-based number of the zoom cycle under way (the count of cycles done).</summary>
		public int CurrentRepeatCount { get; private set; }

		protected override bool ShowWithoutActivation
		{
			get { return !ActivateWhenShown; }
		}

		#endregion

		#region Zoom

		/// <summary>
		/// Starts zooming: grows the overlay from <see cref="TargetRect"/> to its magnified size,
		/// then with <paramref name="reverse"/> shrinks it back; this cycle runs
		/// <paramref name="repeatCount"/> times (at least once), <see cref="DelayBeforeRepeat"/> ms
		/// apart. When done, <see cref="ZoomComplete"/> is raised and with
		/// <paramref name="closeWhenDone"/> the overlay closes.
		/// </summary>
		public void ShowZoom(bool reverse, int repeatCount, bool closeWhenDone)
		{
			_reverse = reverse;
			_repeatCount = Math.Max(1, repeatCount);
			_closeWhenDone = closeWhenDone;
			CurrentRepeatCount = 0;
			_timer.Stop();
			// With a handle, closing the overlay from a ZoomStart handler closes and disposes it
			// even before it was first shown.
			if (!IsHandleCreated)
				CreateHandle();
			StartCycle();
		}

		/// <summary>Drops the captured image, so the next zoom captures the screen again.</summary>
		public void ClearCapture()
		{
			if (_capture != null)
			{
				_capture.Dispose();
				_capture = null;
			}
		}

		private void StartCycle()
		{
			Reversing = false;
			_phase = Phase.Growing;
			_step = 0;

			// The handlers may move the target, clear the capture, hide or close the overlay.
			_startingCycle = true;
			try
			{
				OnZoomStart();
			}
			finally
			{
				_startingCycle = false;
			}
			if (IsDisposed || _phase == Phase.Idle)
				return;

			// The overlay is hidden here (between cycles), so the capture shows what lies below it.
			if (_capture == null)
				CaptureScreen();

			_zoomRect = _targetRect;
			_zoomRect.Inflate(GetEffectiveInflate());
			SetImageBounds(_targetRect);
			if (_display)
				ShowOverlay();

			StartTimer(ZoomStepInterval);
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			switch (_phase)
			{
				case Phase.Growing:
					_step++;
					SetImageBounds(StepRect());
					if (_step >= Math.Max(1, ZoomSteps))
					{
						if (!_reverse)
						{
							EndCycle();
							return;
						}

						Reversing = true;
						_phase = Phase.Shrinking;
						OnZoomStart();
					}
					break;

				case Phase.Shrinking:
					_step--;
					SetImageBounds(StepRect());
					if (_step <= 0)
						EndCycle();
					break;

				case Phase.Waiting:
					_timer.Stop();
					StartCycle();
					break;

				default:
					_timer.Stop();
					break;
			}
		}

		private void EndCycle()
		{
			_timer.Stop();
			CurrentRepeatCount++;
			if (CurrentRepeatCount >= _repeatCount)
			{
				_phase = Phase.Idle;
				Reversing = false;
				OnZoomComplete();
				if (_closeWhenDone && !IsDisposed)
					Close();
				return;
			}

			// Hidden until the next cycle, which captures the screen without the overlay on it.
			Visible = false;
			_phase = Phase.Waiting;
			StartTimer(DelayBeforeRepeat);
		}

		private void StartTimer(int interval)
		{
			_timer.Interval = Math.Max(1, interval);
			_timer.Start();
		}

		/// <summary>The image rectangle at the current step, between the target and the magnified rectangle.</summary>
		private Rectangle StepRect()
		{
			int steps = Math.Max(1, ZoomSteps);
			int step = Math.Max(0, Math.Min(steps, _step));
			return Rectangle.FromLTRB(
				_targetRect.Left + (_zoomRect.Left - _targetRect.Left) * step / steps,
				_targetRect.Top + (_zoomRect.Top - _targetRect.Top) * step / steps,
				_targetRect.Right + (_zoomRect.Right - _targetRect.Right) * step / steps,
				_targetRect.Bottom + (_zoomRect.Bottom - _targetRect.Bottom) * step / steps);
		}

		/// <summary>Places the window so that its image (inside the outer border, if any) covers the rectangle.</summary>
		private void SetImageBounds(Rectangle imageRect)
		{
			if (ShowOuterBorder)
				imageRect.Inflate(OuterBorderWidth, OuterBorderWidth);
			Bounds = imageRect;
			Invalidate();
		}

		private void ShowOverlay()
		{
			if (!Visible)
				Show();
			if (ActivateWhenShown)
				Activate();
		}

		/// <summary>The growth of each side for the current target, the aspect ratio applied.</summary>
		private Size GetEffectiveInflate()
		{
			int w = _targetRect.Width, h = _targetRect.Height;
			if (!PreserveAspectRatio || w <= 0 || h <= 0)
				return new Size(_inflateWidth, _inflateHeight);

			// Scale of the side that grows the most, applied to both sides.
			double scale = Math.Max((w + 2.0 * _inflateWidth) / w, (h + 2.0 * _inflateHeight) / h);
			return new Size(
				(int)Math.Round((w * scale - w) / 2),
				(int)Math.Round((h * scale - h) / 2));
		}

		private void CaptureScreen()
		{
			if (_targetRect.Width <= 0 || _targetRect.Height <= 0)
				return;

			var bmp = new Bitmap(_targetRect.Width, _targetRect.Height);
			using (var g = Graphics.FromImage(bmp))
				g.CopyFromScreen(_targetRect.Location, Point.Empty, _targetRect.Size);
			_capture = bmp;
		}

		protected virtual void OnZoomStart()
		{
			var handler = ZoomStart;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		protected virtual void OnZoomComplete()
		{
			var handler = ZoomComplete;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion

		#region Painting and closing

		protected override void OnPaint(PaintEventArgs e)
		{
			var g = e.Graphics;
			var rc = ClientRectangle;
			var color = BorderColor.IsEmpty ? Color.Black : BorderColor;

			if (ShowOuterBorder)
			{
				DrawFrame(g, SystemColors.WindowFrame, rc, OuterBorderWidth);
				rc.Inflate(-OuterBorderWidth, -OuterBorderWidth);
			}

			if (_capture != null && rc.Width > 0 && rc.Height > 0)
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.DrawImage(_capture, rc);
			}

			if (ShowInnerBorder)
				DrawFrame(g, color, rc, InnerBorderWidth);

			base.OnPaint(e);
		}

		/// <summary>Fills a frame of the given width along the inside of the rectangle.</summary>
		private static void DrawFrame(Graphics g, Color color, Rectangle rc, int width)
		{
			using (var brush = new SolidBrush(color))
			{
				g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, width);
				g.FillRectangle(brush, rc.Left, rc.Bottom - width, rc.Width, width);
				g.FillRectangle(brush, rc.Left, rc.Top, width, rc.Height);
				g.FillRectangle(brush, rc.Right - width, rc.Top, width, rc.Height);
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_timer.Stop();
			_phase = Phase.Idle;
			base.OnFormClosed(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_timer.Dispose();
				ClearCapture();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
