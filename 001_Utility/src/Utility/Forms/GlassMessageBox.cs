/*
 * Shows a modal message box whose prompt is drawn as a filled text path, optionally over a DWM
 * glass background. Every static Show overload funnels into the one that builds the form, calls
 * SetupForShow and runs ShowDialog. SetupForShow stores the default button, then the Buttons
 * setter lays out one button per DialogResult, the MessageIcon setter picks a system icon, and
 * CalcSize sizes the client area from the measured prompt. The padding in _textPadding is shared
 * state: the icon sets its left side, the button row its bottom, and both measurement and painting
 * read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VistaDWM;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Utility.Forms
{
	internal class GlassMessageBox : Form
	{
		public string Prompt { get; set; }

		/// <summary>
		/// Left is widened by the MessageIcon setter and Bottom by LayoutButtons; Top and Right
		/// stay at DEF_PADDING.
		/// </summary>
		private Padding _textPadding = new Padding(DEF_PADDING);
		/// <summary>
		/// Width of the centred button row, written by LayoutButtons and read by CalcSize as the
		/// narrowest allowed text width; three buttons give 3 * (76 + 2) - 3 = 231.
		/// </summary>
		private int _fullButtonsWidth = 0;
		private Icon _icon = null;
		private bool _glassEnabled = true;
		private MessageBoxIcon _iconType = MessageBoxIcon.None;
		private MessageBoxButtons _buttons = MessageBoxButtons.OK;
		private MessageBoxDefaultButton _defaultButton = MessageBoxDefaultButton.Button1;

		/// <summary>
		/// Caps the measured prompt width, so longer lines wrap within 800 pixels.
		/// </summary>
		const int MAX_WIDTH = 800;
		const int MIN_WIDTH = 800;
		const int DEF_PADDING = 5;

		public GlassMessageBox()
		{
			InitializeComponent();
			// Replaces the designer font; GraphicsUnit.Pixel makes Font.Size a pixel height, which
			// OnPaint passes directly to GraphicsPath.AddString, and it must be set before
			// CalcSize measures the prompt.
			this.Font = new Font("Tahoma", 15, GraphicsUnit.Pixel);
			_textPadding = new Padding(DEF_PADDING);
		}

		static public DialogResult Show(String prompt)
		{
			return GlassMessageBox.Show(prompt, MessageBoxIcon.None);
		}

		static public DialogResult Show(String prompt, MessageBoxIcon icon)
		{
			// The title falls back to Application.ProductName and the button set to a single OK.
			return GlassMessageBox.Show(prompt, Application.ProductName, MessageBoxButtons.OK, icon);
		}

		static public DialogResult Show(String prompt, String title, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return GlassMessageBox.Show(null, prompt, title, buttons, icon);
		}

		static public DialogResult Show(IWin32Window owner, string prompt, string title,
			MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(owner, prompt, title, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		static public DialogResult Show(IWin32Window owner, string prompt, string title,
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			GlassMessageBox mb = new GlassMessageBox();
			mb.SetupForShow(prompt, title, buttons, icon, defaultButton);
			// With no owner the dialog is shown unowned; either way the designer's CenterScreen
			// start position places it.
			if (owner == null)
				return mb.ShowDialog();
			return mb.ShowDialog(owner);
		}

		public void SetupForShow(string prompt, string title,
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			// The default button must be stored before Buttons is set because LayoutButtons reads
			// it, and Buttons and MessageIcon must both run before CalcSize since they fill in the
			// padding and button width it measures against.
			_defaultButton = defaultButton;
			Prompt = prompt;
			Text = title;
			Buttons = buttons;
			MessageIcon = icon;
			CalcSize();
		}

		/// <summary>
		/// Replaces the prompt on a box already shown; without resize the new text is laid out
		/// within the existing client area.
		/// </summary>
		public void Update(string prompt, bool resize)
		{
			Prompt = prompt;
			if (resize)
				CalcSize();
			this.Refresh();
		}

		public MessageBoxButtons Buttons
		{
			get
			{
				return _buttons;
			}
			set
			{
				_buttons = value;
				// Rebuilds the button row at once, so the new row width and bottom padding are in
				// place for the next CalcSize.
				LayoutButtons();
			}
		}

		public MessageBoxIcon MessageIcon
		{
			get
			{
				return _iconType;
			}
			set
			{
				_iconType = value;
				_icon = TranslateIcon(_iconType);
				// With an icon the text starts 15 pixels to its right, so a 32-pixel icon gives a
				// left padding of 47; OnPaint draws the icon at (5, 5).
				if (_icon == null)
					_textPadding.Left = DEF_PADDING;
				else
					_textPadding.Left = 15 + _icon.Width;
			}
		}

		public bool EnableAeroGlass
		{
			get
			{
				return _glassEnabled;
			}
			set
			{
				_glassEnabled = value;
				SetupGlass();
			}
		}

		private Icon TranslateIcon(MessageBoxIcon iconType)
		{
			// Information, Error, Stop and Warning share values with these four members and map
			// the same way; None and any other value give null.
			switch (iconType)
			{
				case MessageBoxIcon.Asterisk: return System.Drawing.SystemIcons.Information;
				case MessageBoxIcon.Hand: return System.Drawing.SystemIcons.Error;
				case MessageBoxIcon.Exclamation: return System.Drawing.SystemIcons.Exclamation;
				case MessageBoxIcon.Question: return System.Drawing.SystemIcons.Question;
			}
			return null;
		}

		private void LayoutButtons()
		{
			// A single OK is the fallback for any value not listed below.
			DialogResult[] results = { DialogResult.OK };
			switch (_buttons)
			{
				case MessageBoxButtons.AbortRetryIgnore: results = new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
				case MessageBoxButtons.OK: break;
				case MessageBoxButtons.OKCancel: results = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
				case MessageBoxButtons.RetryCancel: results = new DialogResult[] { DialogResult.Retry, DialogResult.Cancel }; break;
				case MessageBoxButtons.YesNo: results = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
				case MessageBoxButtons.YesNoCancel: results = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
			}

			// Create and initialize buttons
			Button[] buttons = new Button[results.Length];
			Button button = null;
			const int BUTTON_WIDTH = 76;
			const int BUTTON_PADDING = 2;
			_fullButtonsWidth = buttons.Length * (BUTTON_WIDTH + BUTTON_PADDING) - 3;
			// Centres the row in the current client width; with the designer's 300-pixel width and
			// two buttons, (300 - 153) / 2 = 73.
			int buttonLeft = (this.ClientSize.Width - _fullButtonsWidth) / 2;

			for (int i = 0; i < results.Length; i++)
			{
				button = buttons[i] = new Button();
				button.DialogResult = results[i];
				// The enum name becomes the caption, and the leading '&' makes its first letter
				// the keyboard mnemonic, as in "&Yes".
				button.Text = "&" + results[i];
				button.Size = new Size(75, 25);
				button.Left = buttonLeft;
				// Places each 25-pixel-high button 3 pixels above the client bottom.
				button.Top = this.ClientSize.Height - 25 - 3;
				// Anchoring only to Bottom keeps the row on the bottom edge and moves it by half
				// of any width change, so it stays centred when CalcSize resizes the form.
				button.Anchor = AnchorStyles.Bottom;
				button.Visible = true;
				
				// In a modal dialog the button's DialogResult closes the form; Button_Click only
				// closes a non-modal one.
				button.Click += new System.EventHandler(Button_Click);
				buttonLeft += BUTTON_WIDTH + BUTTON_PADDING;
			}
			this.SuspendLayout();
			this.Controls.AddRange(buttons);
			this.ResumeLayout();

			// Set up form padding. This must be SET after the buttons are set up for proper button-based padding.
			if (buttons.Length == 0)
				_textPadding.Bottom = DEF_PADDING;
			else
				_textPadding.Bottom = 25 + 3 + 3 + DEF_PADDING;

			// Giving the chosen button TabIndex 0 puts it first in the tab order; a choice beyond
			// the number of buttons changes nothing.
			switch (_defaultButton)
			{
				case MessageBoxDefaultButton.Button1:
					{
						if (results.Length > 0)
							buttons[0].TabIndex = 0;
						break;
					}
				case MessageBoxDefaultButton.Button2:
					{
						if (results.Length > 1)
							buttons[1].TabIndex = 0;
						break;
					}
				case MessageBoxDefaultButton.Button3:
					{
						if (results.Length > 2)
							buttons[2].TabIndex = 0;
						break;
					}
			}
		}

		private void Button_Click(Object sender, System.EventArgs e)
		{
			// Using Modal is important. Otherwise, client doesn't get a chance to read
			// the DialogResult that is set. We call our own Close function. 
			// Note that the Dialog result Close will look at is the last one that is set.
			if (!this.Modal)
				this.Close();
		}

		protected override void OnResize(System.EventArgs e)
		{
			// Repaints the whole form so the prompt is redrawn for the new client size.
			this.Refresh();
			base.OnResize(e);
		}

		/// <summary>Customizes the form.</summary>
		protected override void OnLoad(System.EventArgs e)
		{
			// SetupGlass runs at load, once the window handle it passes to DWM is available.
			SetupGlass();
			base.OnLoad(e);
		}

		protected override void WndProc(ref Message msg)
		{
			// Base processing runs first so its hit-test result can be inspected and replaced.
			base.WndProc(ref msg);

			// A hit in the client area (HTCLIENT, 1) is reported as the caption, so dragging
			// anywhere on the box moves it.
			if (WM.NCHITTEST == msg.Msg)
			{
				// First, we check whether we're in the glass, since that's on top of the border...
				if (1 == msg.Result.ToInt32())
				{
					Point pos = new Point();
					pos.X = msg.LParam.ToInt32() & 0xffff;
					pos.Y = msg.LParam.ToInt32() >> 16;
					pos = PointToClient(pos);

					// We just return the result (we'd change this is we wanted to 
					// handle mouse clicks into our glass. For these, we'll just
					// pretend they clicked on our caption, which invokes the window moves.
					msg.Result = new IntPtr((int)HT.CAPTION);
				}
			}
			else if (WM.DWMCOMPOSITIONCHANGED == msg.Msg)
			{
				// Reapplies or removes glass when desktop composition is switched on or off while
				// the box is open.
				SetupGlass();
			}
		}

		private void SetupGlass()
		{
			// Glass needs the setting on, Windows Vista or later (major version 6) and active
			// composition; otherwise the ordinary control colour is used.
			if (_glassEnabled && Environment.OSVersion.Version.Major >= 6 && DwmApi.DwmIsCompositionEnabled())
			{
				// Black client pixels show as glass once the frame is extended.
				this.BackColor = Color.Black;
				// A negative margin asks DWM to extend the frame over the whole client area.
				DwmApi.MARGINS margins = new DwmApi.MARGINS(-1, 0, 0, 0);
				DwmApi.DwmExtendFrameIntoClientArea(this.Handle, margins);
			}
			else
				this.BackColor = SystemColors.Control;
		}

		/// <summary>Calculates and sets an appropriate ClientSize for the form.</summary>
		/// <remarks>This function depends on several items in the form including padding
		/// and prompt spacing.</remarks>
		private void CalcSize()
		{
			// Get max size for text
			Rectangle rect = GetTextRect(new Size(MAX_WIDTH, Screen.PrimaryScreen.WorkingArea.Height), null);
			// MinimumSize less padding sets a floor; with the default empty MinimumSize the
			// differences are negative and leave the measurement unchanged.
			rect.Width = Math.Max(this.MinimumSize.Width - _textPadding.Horizontal, rect.Width);
			rect.Height = Math.Max(this.MinimumSize.Height - (_textPadding.Vertical), rect.Height);
			// Keeps the box at least as wide as the button row.
			rect.Width = Math.Max(rect.Width, _fullButtonsWidth);

			// Check against the icon size...
			if (_icon != null)
				rect.Height = Math.Max(rect.Height, 5 + _icon.Height);

			// A 200 x 40 prompt with one OK button and no icon gives 210 x 81, since padding adds
			// 5 + 5 across and 5 + 36 down.
			this.ClientSize = rect.Size + _textPadding.Size;
		}

		/// <summary>Returns a rectangle of the text within its boundaries.</summary>
		private Rectangle GetTextRect(Size maxSize, Graphics g)
		{
			// Only a Graphics created here is disposed; one passed in by a caller, such as
			// OnPaint, is left open.
			bool disposeG = (g == null);
			try
			{
				if (disposeG)
					g = this.CreateGraphics();

				// The text wraps within the maximum size minus padding, Ceiling rounds the float
				// measurement up to whole pixels, and the rectangle is offset by the top-left
				// padding.
				Size s = maxSize - _textPadding.Size;
				s = Size.Ceiling(g.MeasureString(this.Prompt, this.Font, s, StringFormat.GenericDefault));
				Rectangle rect = new Rectangle(_textPadding.Left, _textPadding.Top, s.Width, s.Height);
				return rect;
			}
			finally
			{
				if (disposeG && g != null)
					g.Dispose();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// The prompt is laid out in the text rectangle for the current client size and filled
			// with ForeColor under high-quality smoothing.
			GraphicsPath path = new GraphicsPath();
			float ySize = this.Font.Size;
			path.AddString(this.Prompt,
				this.Font.FontFamily,(int)FontStyle.Regular, ySize, GetTextRect(this.ClientSize, g),
				StringFormat.GenericDefault);

			g.SmoothingMode = SmoothingMode.HighQuality;
			Brush foreBrush = new SolidBrush(this.ForeColor);
			g.FillPath(foreBrush, path);

			if (_icon != null)
				g.DrawIcon(_icon, DEF_PADDING, DEF_PADDING);

			path.Dispose();
			foreBrush.Dispose();

			base.OnPaint(e);
		}

		#region InitializeComponent
		/// <summary>
		/// Designer defaults: a 300 x 120 client area centred on screen with a sizable tool-window
		/// border; the constructor replaces the font set here.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);

			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "GlassMessageBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

			this.Text = "Glass Message Box";
			this.ClientSize = new System.Drawing.Size(300, 120);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
