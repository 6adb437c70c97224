using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Utility.Forms
{
	/// <summary>
	/// Dialog that measures its prompt, sizes itself to fit, paints the text as a filled path and
	/// can extend the glass frame over the whole client area.
	/// </summary>
	internal class GlassMessageBox : System.Windows.Forms.Form
	{
		#region Member Variables

		//Constant Width and Height by which the MessageBox will automatically resize
		private const int MAX_WIDTH = 800;
		/// <summary>
		/// MIN_WIDTH is not read by the shown code; the lower bound in CalcSize comes from the
		/// form's MinimumSize.
		/// </summary>
		private const int MIN_WIDTH = 800;
		private const int DEF_PADDING = 5;

		//Main private properties used internally by the control
		private Padding _textPadding = new Padding(DEF_PADDING);
		private string _prompt;
		/// <summary>
		/// Total width of the button row, kept so CalcSize can widen the window enough to show
		/// every button.
		/// </summary>
		private int _fullButtonsWidth = 0;
		private Icon _icon = null;
		private bool _glassEnabled = true;
		private MessageBoxIcon _iconType = MessageBoxIcon.None;
		private MessageBoxButtons _buttons = MessageBoxButtons.OK;
		/// <summary>
		/// Read by LayoutButtons, so it must be assigned before Buttons; SetupForShow keeps that
		/// order.
		/// </summary>
		private MessageBoxDefaultButton _defaultButton = MessageBoxDefaultButton.Button1 ;

		#endregion

		#region Constructor

		public GlassMessageBox()
		{
			//Default Constructor
			InitializeComponent();

			//This Dialog can use a font other than MS Sans Serif 10pt (Form's default)
			this.Font = new Font("Tahoma", 15, GraphicsUnit.Pixel);

			//Padding of text from the client window
			_textPadding = new Padding(DEF_PADDING);

		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Initializes the form's default layout
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Font = new Font("Microsoft Sans Serif", 10f);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "GlassMessageBox";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Glass Message Box";
			ClientSize = new Size(300, 120);
			this.ResumeLayout(false);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Prompt message
		/// </summary>
		public string Prompt
		{
			get { return _prompt; }
			set { _prompt = value; }
		}

		/// <summary>
		/// MessageBoxButtons value
		/// </summary>
		public MessageBoxButtons Buttons
		{
			// Setting this adds a new set of buttons each time, so it is meant to be set once per
			// dialog.
			set
			{
				_buttons = value;
				LayoutButtons();
			}
			get { return _buttons;}
		}

		/// <summary>
		/// MessageBoxIcon to draw
		/// </summary>
		public MessageBoxIcon MessageIcon
		{
			get { return _iconType; }
			// The left text padding follows the icon: with an icon it becomes DEF_PADDING + 10 +
			// icon width, e.g. 5 + 10 + 32 = 47 for a 32-pixel icon.
			set					
			{
				_iconType = value;
				_icon = TranslateIcon(_iconType);

				//Retain normal padding if no icon available
				if(_icon == null)
					_textPadding.Left = DEF_PADDING;
				else
					_textPadding.Left = DEF_PADDING + 10 + _icon.Width;
			}
		}

		public bool EnableAeroGlass
		{
			// Reapplies the background and frame right away, so toggling after the form is shown
			// takes effect without reopening it.
			set
			{
				_glassEnabled = value;
				SetupGlass();
			}
			get { return _glassEnabled; }
		}

		#endregion

		#region Statics Methods

		/// <summary>
		/// Displays a basic OK message box with no icon
		/// </summary>
		/// <param name="prompt">Message</param>
		/// <returns>DialogResult</returns>
		public static DialogResult Show(string prompt)
		{
			return Show( prompt, MessageBoxIcon.None );
		}

		/// <summary>
		/// Displays a message box with a given icon
		/// </summary>
		/// <param name="prompt">Message</param>
		/// <param name="icon">MessageBoxIcon</param>
		/// <returns>DialogResult</returns>
		public static DialogResult Show(string prompt, MessageBoxIcon icon)
		{			
			return Show(prompt, Application.ProductName, MessageBoxButtons.OK, icon);						
		}


		/// <summary>
		/// Displays a message box with the specified text, caption, buttons, and icon
		/// </summary>
		/// <param name="prompt">Message</param>
		/// <param name="title">Window caption</param>
		/// <param name="buttons">MessageBoxButtons</param>
		/// <param name="icon">MessageBoxIcon</param>
		/// <returns></returns>
		public static DialogResult Show(string prompt, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(null,prompt,title,buttons,icon);
		}

		/// <summary>
		/// Displays a message box with the specified text, owner, caption, buttons, and icon
		/// </summary>
		/// <param name="owner">Owner</param>
		/// <param name="prompt">Message</param>
		/// <param name="title">Window caption</param>
		/// <param name="buttons">MessageBoxButtons</param>
		/// <param name="icon">MessageBoxIcon</param>
		/// <returns></returns>
		public static DialogResult Show(IWin32Window owner, string prompt, string title, MessageBoxButtons buttons, MessageBoxIcon icon )
		{
			return Show( owner, prompt, title, buttons, icon, MessageBoxDefaultButton.Button1 );
		}

        /// <summary>
        /// Displays a message box with the specified text, owner, caption, buttons, and icon
        /// </summary>
        /// <param name="owner">Owner</param>
        /// <param name="prompt">Message</param>
        /// <param name="title">Window caption</param>
        /// <param name="buttons">MessageBoxButtons</param>
        /// <param name="icon">MessageBoxIcon</param>
        /// <param name="defaultButton">MessageBoxDefaultButton</param>
        /// <returns></returns>
        public static DialogResult Show(IWin32Window owner, string prompt, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            GlassMessageBox msgBox = new GlassMessageBox();

            msgBox.SetupForShow(prompt, title, buttons, icon, defaultButton);

            // Without an owner the dialog is modal to the application, not to a particular window.
            if (owner == null) return msgBox.ShowDialog();
            return msgBox.ShowDialog(owner);
        }

		#endregion

		#region Instance Methods

		/// <summary>
		/// Sets up a message box for display
		/// </summary>
		/// <param name="prompt">Message</param>
		/// <param name="title">Window caption</param>
		/// <param name="buttons">MessageBoxButtons</param>
		/// <param name="icon">MessageBoxIcon</param>
		/// <param name="defaultButton">MessageBoxDefaultButton</param>
		public void SetupForShow(string prompt, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			//Prepare Internal Properties
			_defaultButton = defaultButton;
			// Order matters: Buttons sets the bottom padding and button width, and MessageIcon
			// sets the left padding, and CalcSize reads all three, so it must run last.
			Prompt = prompt;
			Text = title;
			Buttons = buttons;
			MessageIcon = icon;

			//Decide initial size
			CalcSize();
		}

		/// <summary>
		/// Updates the displayed text
		/// </summary>
		/// <param name="prompt">Message</param>
		/// <param name="resize">Whether to re-size the window as necessary</param>
		public void Update(string prompt, bool resize)
		{
			// Without resize the text is only repainted and may be clipped if it no longer fits.
			Prompt = prompt;
			if(resize)
				CalcSize();
			
			Refresh();
		}

		/// <summary>
		/// Translates from a .NET Framework internal MessageBoxIcon enum to a System.Drawing.Icon of the type requested
		/// </summary>
		/// <param name="iconType">The MessageBoxIcon to convert</param>
		/// <returns>The matching Icon</returns>
		private Icon TranslateIcon(MessageBoxIcon iconType)
		{
			// Hand, Exclamation and Asterisk share values with Error, Warning and Information, so
			// those aliases map here too; None gives null and no icon is drawn.
			switch(iconType)
			{
				case MessageBoxIcon.Asterisk: return SystemIcons.Information;
				case MessageBoxIcon.Hand: return SystemIcons.Error;
				case MessageBoxIcon.Exclamation: return SystemIcons.Exclamation;
				case MessageBoxIcon.Question: return SystemIcons.Question;
				default: return null;
			}
		}

		/// <summary>
		/// Lay out the MessageBox buttons based on the currently set MessageBoxButtons
		/// </summary>
		private void LayoutButtons()
		{
			// Starts as a lone OK button, so an unlisted value still shows one button.
			DialogResult[] buttons = {DialogResult.OK};

			//What buttons do we have?
			switch(_buttons)
			{
				case MessageBoxButtons.AbortRetryIgnore:
					buttons = new DialogResult[]{DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore};
					break;

				case MessageBoxButtons.OK:
					//Done - Default
					break;

				case MessageBoxButtons.OKCancel:
					buttons = new DialogResult[]{DialogResult.OK, DialogResult.Cancel};
					break;

				case MessageBoxButtons.RetryCancel:
					buttons = new DialogResult[]{DialogResult.Retry, DialogResult.Cancel};
					break;

				case MessageBoxButtons.YesNo:
					buttons = new DialogResult[]{DialogResult.Yes, DialogResult.No};
					break;

				case MessageBoxButtons.YesNoCancel:
					buttons = new DialogResult[]{DialogResult.Yes, DialogResult.No, DialogResult.Cancel};
					break;
			}

			//Prepare the button objects
			Button[] msgButtons = new Button[buttons.Length];
			Button tmp = null;
			// Each button is 75 wide with a 3-pixel gap, minus the trailing gap: three buttons
			// give 3 * 78 - 3 = 231.
			_fullButtonsWidth = (msgButtons.Length * (75+3)) - 3;

			// Centres the row in the current client width; bottom anchoring keeps it on the bottom
			// edge as CalcSize resizes the form.
			int left = (this.ClientSize.Width - _fullButtonsWidth) / 2;
			for(int i = 0; i < buttons.Length; i++)
			{									
				tmp = msgButtons[i] = new Button();
				tmp.DialogResult = buttons[i];
				tmp.Text = "&" + buttons[i].ToString();
				tmp.Size = new System.Drawing.Size(75, 25);
				tmp.Left = left;
				// Places buttons 3 pixels above the bottom edge; the 36-pixel bottom text padding
				// set below keeps text clear of this 25-pixel row.
				tmp.Top = this.ClientSize.Height - (25+3);
				tmp.Anchor = AnchorStyles.Bottom;
				tmp.Visible = true;
				tmp.Click += new EventHandler(Button_Click);

				left += 75+3;
			}			

			this.SuspendLayout();
			this.Controls.AddRange(msgButtons);			
			this.ResumeLayout();

			if(msgButtons.Length == 0)
				_textPadding.Bottom = DEF_PADDING;
			else
				_textPadding.Bottom = 36;

			// The default button gets TabIndex 0 so it takes focus first; an index beyond the
			// buttons created is ignored.
			switch(this._defaultButton)
			{
				case MessageBoxDefaultButton.Button1:
					if(buttons.Length > 0)
						msgButtons[0].TabIndex = 0;
					break;
				case MessageBoxDefaultButton.Button2:
					if(buttons.Length > 1)
					{
						msgButtons[1].TabIndex = 0;
						this.ActiveControl = msgButtons[1];
					}
					break;
				case MessageBoxDefaultButton.Button3:
					if(buttons.Length > 2)
					{
						msgButtons[2].TabIndex = 0;
						this.ActiveControl = msgButtons[2];
					}
					break;

			}
		}

		/// <summary>
		/// Handlers Click event for MessageBox buttons
		/// </summary>
		/// <param name="sender">Object firing the event</param>
		/// <param name="e">Arguments</param>
		private void Button_Click(object sender, EventArgs e)
		{
			Button b = sender as Button;
			
			// A modal dialog closes by itself through the button's DialogResult, so only a
			// modeless one is closed here.
			if(!Modal)
				Close();
		}

		#endregion

		#region Form Handlers

		/// <summary>
		/// Form Re-Size event, overrides control handler to make invalidate the client area to prevent painting artifacts
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnResize(EventArgs e)
		{
			// Repaints the whole client area on each resize, because the prompt is drawn as a path
			// and would otherwise leave stale text.
			Refresh();
			base.OnResize(e);
		}

		/// <summary>
		/// Captures Load event to setup Aero Glass
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnLoad(EventArgs e)
		{
			SetupGlass();

			base.OnLoad (e);
		}

		/// <summary>
		/// WndProc Override to handle WM_NCHITTEST and translate mouse message to client co-ordinates
		/// to allow the mouse to drag the window when enabling Aero Glass
		/// </summary>
		/// <param name="msg">Message</param>
		protected override void WndProc(ref Message msg) 
		{			
			// The base handler runs first so its hit-test result can be checked and replaced.
			base.WndProc (ref msg);
			switch(msg.Msg)
			{
				//Handle the WM_NCHITTEST message to cause form to be moved by
				//dragging with the mouse anywhere on it
				case 0x84:
					// A result of 1 is HTCLIENT; changing it to 2 (HTCAPTION) lets the user drag
					// the window from any client point. The translated point is not used.
					if(1 == msg.Result.ToInt32())
					{
						//Translate to client co-ordinates
						Point pt = new Point();
						pt.X = msg.LParam.ToInt32() & 0xFFFF;
						pt.Y = msg.LParam.ToInt32() >> 16;
						pt = PointToClient(pt);
					
						//Convert to HTCAPTION
						msg.Result = new IntPtr(2);
					}
					break;

				//Setup Aero Glass after Aero Glass composition toggle (WM_DWMCOMPOSITIONCHANGED)
				case 0x31E:
					SetupGlass();
					break;
			}
		}

		/// <summary>
		/// Extend Aero Glass if available
		/// </summary>
		private void SetupGlass()
		{
			// DWM calls exist only on Windows 6.0 and later, so the version check must come before
			// DwmIsCompositionEnabled.
			if(	this._glassEnabled	&&
				System.Environment.OSVersion.Version.Major >= 6 && 
				VistaDWM.DwmApi.DwmIsCompositionEnabled())
			{
				//Extend the Glass frame inwards by arbitrary part, and make (we hope) our text
				//contrast against the glass background
				this.BackColor = Color.Black;
				// A margin of -1 extends the glass over the whole client area; the black
				// background is what DWM makes show through as glass.
				VistaDWM.DwmApi.MARGINS margins = new VistaDWM.DwmApi.MARGINS(-1, 0, 0, 0);
				VistaDWM.DwmApi.DwmExtendFrameIntoClientArea(this.Handle, margins);
			}
			else				
				this.BackColor = SystemColors.Control;

		
		}

		/// <summary>
		/// Calculates the Height and Width of the form based on the message.  Currently limited to acceptable MessageBox values.
		/// </summary>
		private void CalcSize()
		{			
			//Get the measured size of the prompt based on a maximum width
			Rectangle size = GetTextRect( 
				new Size(MAX_WIDTH, Screen.PrimaryScreen.WorkingArea.Height),
				null);	

			//Ensure minimum size maintained
			size.Width = System.Math.Max(this.MinimumSize.Width - _textPadding.Horizontal, size.Width);
			// Subtracts the padding so that MinimumSize applies to the whole client area once the
			// padding is added back.
			size.Height = System.Math.Max(this.MinimumSize.Height - _textPadding.Vertical, size.Height);

			//Ensure buttons can be seen
			size.Width = System.Math.Max(size.Width, _fullButtonsWidth);

			//Ensure icon can be seen
			if(_icon != null)
				size.Height = System.Math.Max(size.Height, DEF_PADDING+_icon.Height);
			
			//Re-size the client area
			ClientSize = size.Size + _textPadding.Size;
		}

		/// <summary>
		/// Gets the rectangle (relative to the client area) enclosing the prompt given a graphics object and size constraint
		/// </summary>
		/// <param name="maxSize">Maximum available size to be used for rendering the prompt</param>
		/// <param name="g">Graphics object to use for measurement</param>
		/// <returns>Rectangle enclosing the text</returns>
		private Rectangle GetTextRect(Size maxSize, Graphics g)
		{
			// Creates and disposes its own Graphics only when the caller gives none, so a caller's
			// paint Graphics is never disposed here.
			bool ownGraphics = g == null;

			try
			{
				if(ownGraphics)
					g = this.CreateGraphics();

				//Decide on maximum width for text
				Size textRegion = maxSize - _textPadding.Size;
				// Measures with the width limited to the space inside the padding, so long prompts
				// wrap; Ceiling rounds up so the last line is not cut off.
				textRegion = Size.Ceiling(g.MeasureString(Prompt, Font, textRegion, StringFormat.GenericDefault));

				//Return the size
				return new Rectangle(_textPadding.Left, _textPadding.Top, textRegion.Width, textRegion.Height);
			}
			finally
			{
				if(ownGraphics && g != null)
					g.Dispose();
			}
		}

		/// <summary>
		/// Overrides OnPaint to draw the prompt as a filled GraphicsPath, followed by the icon
		/// </summary>
		/// <param name="e">Paint event arguments</param>
		protected override void OnPaint(PaintEventArgs e)
		{			
			Graphics g = e.Graphics;

			//Create a graphics path of our message
			GraphicsPath path = new GraphicsPath();					

			// Font.Size is in the font's own unit; the font set in the constructor uses pixels,
			// which matches what AddString expects.
			float size = Font.Size;			

			// Lays out the text in the same rectangle that GetTextRect measured, so the painted
			// text matches the size CalcSize chose.
			path.AddString(Prompt, Font.FontFamily, 0, size, GetTextRect(ClientSize, g), StringFormat.GenericDefault);				

			//Smooth the path and layout
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			//Fill the main path
			Brush fill = new SolidBrush(ForeColor);
			g.FillPath(fill, path);						

			//Draw Icon if requested
			if(_icon != null)
				g.DrawIcon(_icon, DEF_PADDING, DEF_PADDING);

			//Cleanup
			path.Dispose();			
			fill.Dispose();					

			base.OnPaint (e);
		}

		#endregion
	}
}
