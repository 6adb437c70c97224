using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Drawing;

namespace Utility.Forms
{
	/// <summary>
	/// Extends RoundedRectangle to provide button capability, including drawing an image etc
	/// </summary>
	[DefaultProperty("Text"),
	Designer("System.Windows.Forms.Design.ControlDesigner, System.Design", typeof(System.ComponentModel.Design.IDesigner)),
	DefaultEvent("Click")]
	public class RoundedButton : RoundedRectangle		
	{
		#region Constructors
		
		/// <summary>
		/// Default constructor requries no arguments to construct a new control
		/// </summary>
        public RoundedButton()
		{           
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Initializes control and prepares default values
		/// </summary>
		private void InitializeComponent() 
		{					
			this.SuspendLayout();				
			BackColor = SystemColors.ButtonFace;
			Name = "RoundedButton";			
			Size = new Size(80, 25);
			this.ResumeLayout(false);

			//If attempting compile for .NET Compact Framework 1.0 comment out next line
			//because it is a new property for .NET CF 1.1 and above
			TabStop = true;
		}

		#endregion				
	
		#region Form Event Handlers

		/// <summary>
		/// Overrides OnEnter event trigger since .NET CF 1.0 doesn't have one
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnEnter(EventArgs e)
		{			
			// Raises the GotFocus event in place of Enter; unlike OnLeave, this does not call
			// AppearanceChanged.
			base.OnGotFocus (e);
		}

		/// <summary>
		/// Overrides OnLeave event trigger since .NET CF 1.0 doesn't have one
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnLeave(EventArgs e)
		{
			AppearanceChanged(false, "Focus");
			base.OnLostFocus (e);
		}

		/// <summary>
		/// Overrides OnPaint event trigger to paint custom "round" button
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnPaint(PaintEventArgs e)
		{										
			Rectangle innerRect = this.ClientRectangle;

			//Draw the main button
			base.OnPaint (e);

			//Shrink the area used for the image and focus rectangle
			innerRect.Inflate(-CornerSize/4, -CornerSize/4);

			//Draw the image if present
			if(_mainImage != null)
			{
                // Magenta pixels become transparent; this changes the Bitmap in place, so other
                // users of the same image see the change.
                if (_mainImage is Bitmap)
                {
                    (_mainImage as Bitmap).MakeTransparent(Color.Magenta);
                }
				Rectangle imgRect = innerRect;
				if(_imgAlign == ContentAlignment.MiddleLeft || _imgAlign == ContentAlignment.MiddleRight)
				{
					imgRect.Width = Math.Min(_mainImage.Width, innerRect.Width);
					imgRect.Height = Math.Min(_mainImage.Height, innerRect.Height);
					imgRect.Y = innerRect.Y + (innerRect.Height - imgRect.Height) / 2;
					if(_imgAlign == ContentAlignment.MiddleRight)
						imgRect.X = innerRect.Right - imgRect.Width;
				}
				e.Graphics.DrawImage(_mainImage, imgRect); 
			}
				            

            if (Focused)
            {
                // The focus rectangle uses the same inset as the image, a quarter of CornerSize on
                // each side.
                ControlPaint.DrawFocusRectangle(e.Graphics, innerRect);
            }
		}

		#endregion

		#region Properties

		/// <summary>
		/// Sets and retrieves the way an image will be aligned, valid types are any combination of MiddleCenter, MiddleLeft and MiddleRight
		/// </summary>
		[Browsable(true),
		Category("Appearance"),
		DefaultValue(ContentAlignment.MiddleCenter)]
		public ContentAlignment ImageAlign
		{
			get{ return _imgAlign; }
			set
			{
				_imgAlign = value;
				AppearanceChanged(false, "ImageAlign");
			}
		}

		/// <summary>
		/// The pressed colour follows the current BackColor, so it stays darker than any chosen
		/// colour.
		/// </summary>
		public override Color DefaultMouseDownBackColor
		{
			get { return ControlPaint.Dark(BackColor); }
		}

		/// <summary>
		/// Sets or retrieves the image for the control
		/// </summary>
		[Category("Appearance"),
		Browsable(true),
		DefaultValue((string)null)]
		public Image Image
		{
			get{ return _mainImage; }
			set
			{
				_mainImage = value;
				Invalidate();
			}
		}

		/// <summary>
		/// If the Repeat Interval > 0, the control will continuously fire its Click event until the button is released
		/// </summary>
		[Description("If the button is held down, it will fire the Click event after this interval. Set to 0 for no repeat."),
		DefaultValue(DEF_INTERVAL),
		Browsable(true), 
		Category("Behavior")]
		public int RepeatInterval
		{
			get{ return _repeatInterval; }
			set{ _repeatInterval = value;}
		}
    
		#endregion

		#region Member Variables

		private const int DEF_INTERVAL = 0;
		private const ContentAlignment DEF_IMGALIGN = ContentAlignment.MiddleCenter;

		ContentAlignment _imgAlign = ContentAlignment.MiddleCenter;
		
		private int _repeatInterval = DEF_INTERVAL;
		private Image _mainImage = null;
		private System.Windows.Forms.Timer _repeatTimer = null;
		/// <summary>
		/// Set by a timer tick so that the Click which follows mouse-up is not raised again after
		/// repeated clicks.
		/// </summary>
		private bool _timerClicked = false;

		#endregion

		#region Mouse Events

		/// <summary>
		/// Overrides OnMouseDown to take focus and start the repeat timer
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{						
			this.Select();
			_timerClicked = false;

			//Set up timer to repeat the Click event
			if(_repeatTimer == null && RepeatInterval != 0)
			{
				_repeatTimer = new Timer();
				_repeatTimer.Interval = _repeatInterval;
				_repeatTimer.Tick += new EventHandler(RepeatTimer_Tick);
				_repeatTimer.Start();
			}

			base.OnMouseDown(e);
			MouseAppearanceChanged();
		}

		/// <summary>
		/// Fired by repeat event timer
		/// </summary>
		/// <param name="sender">Object sending the event</param>
		/// <param name="e">Event arguments</param>
		void RepeatTimer_Tick(object sender, EventArgs e)
		{
			_timerClicked = true;
			// Calls base.OnClick directly, because this class's OnClick ignores clicks once a tick
			// has happened.
			base.OnClick(new EventArgs());
		}

		/// <summary>
		/// Overrides Click event to bypass events generated by the timer
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnClick(EventArgs e)
		{
			//We need to override this method so we can prevent CF from firing
			//a Click event for us that we didn't really want
			if(!_timerClicked)
				base.OnClick (e);
		}				

		/// <summary>
		/// Overrides OnMouseUp event 
		/// </summary>
		/// <param name="e">Event Arguments</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			//Handle repeat events
			if(_repeatTimer != null)
			{
				// Disposes the timer on release so a fresh one with the current interval is made
				// on the next press.
				_repeatTimer.Stop();
				_repeatTimer.Dispose();
				_repeatTimer = null;
			}

			base.OnMouseUp(e);
			MouseAppearanceChanged();
		}

		#endregion
	}
}
