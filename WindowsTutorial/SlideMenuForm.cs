/*
 * A borderless media-button form, kept out of the taskbar, that slides and fades between an exit
 * and an enter position. StartDisplay sets the direction, runs one animation step at once and
 * starts a 30 ms timer; Update_Tick blends opacity and location in 5 percent steps until progress
 * passes 100, then snaps to the end state, raises DisplayComplete and, on exit, may close the
 * form. A click maps the picture box to a LessonAction and raises ActionButtonClick. Static image
 * sets built once give each button its normal, hover, pressed and disabled look, and
 * ButtonsEnabled chooses between normal and disabled and swaps Pause for Resume.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WindowsTutorial.Properties;
using Utility.Drawing;

namespace WindowsTutorial
{
    public class SlideMenuForm : Form
    {
        /// <summary>
        /// Opacity applied just before Show on entering, so the form appears with no visible flash
        /// before the first step.
        /// </summary>
        private const double OP_MIN = 0;

        /// <summary>
        /// Percent added per step: progress runs 0, 5, ... 100, which is 21 steps (one immediate
        /// plus 20 timer ticks, about 600 ms), before 105 ends the animation.
        /// </summary>
        private const int DEF_STEP = 5;

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox picButtonPause;
        private System.Windows.Forms.PictureBox picButtonPrev;
        private System.Windows.Forms.PictureBox picButtonNext;
        private System.Windows.Forms.PictureBox picButtonStop;
        private System.Windows.Forms.PictureBox picButtonRestart;
        private ToolTip toolTip1;
        private System.Windows.Forms.PictureBox picButtonResume;
        /// <summary>
        /// Disposes the designer container, which owns the tooltip, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.picButtonPause = new System.Windows.Forms.PictureBox();
            this.picButtonPrev = new System.Windows.Forms.PictureBox();
            this.picButtonNext = new System.Windows.Forms.PictureBox();
            this.picButtonStop = new System.Windows.Forms.PictureBox();
            this.picButtonRestart = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.picButtonResume = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonPause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonPrev)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonStop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonRestart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonResume)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.BackColor = Color.FromArgb(65, 65, 65);
            this.pictureBox1.Image = WindowsTutorial.Properties.Resources.mini_menu_title;
            this.pictureBox1.Location = new System.Drawing.Point(42, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(20, 200);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // picButtonPause
            // 
            this.picButtonPause.Image = global::WindowsTutorial.Properties.Resources.pausebutton;
            this.picButtonPause.Location = new System.Drawing.Point(2, 2);
            this.picButtonPause.Margin = new System.Windows.Forms.Padding(2);
            this.picButtonPause.Name = "picButtonPause";
            this.picButtonPause.Size = new System.Drawing.Size(36, 36);
            this.picButtonPause.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picButtonPause.TabIndex = 1;
            this.picButtonPause.TabStop = false;
            this.toolTip1.SetToolTip(this.picButtonPause, "Pause lesson.");
            this.picButtonPause.MouseLeave += new System.EventHandler(this.picButton_MouseLeave);
            this.picButtonPause.Click += new System.EventHandler(this.MediaButton_Click);
            this.picButtonPause.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseDown);
            this.picButtonPause.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseUp);
            this.picButtonPause.MouseEnter += new System.EventHandler(this.picButton_MouseEnter);
            // 
            // picButtonPrev
            // 
            this.picButtonPrev.Image = global::WindowsTutorial.Properties.Resources.previousbutton;
            this.picButtonPrev.Location = new System.Drawing.Point(2, 42);
            this.picButtonPrev.Margin = new System.Windows.Forms.Padding(2);
            this.picButtonPrev.Name = "picButtonPrev";
            this.picButtonPrev.Size = new System.Drawing.Size(36, 36);
            this.picButtonPrev.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picButtonPrev.TabIndex = 2;
            this.picButtonPrev.TabStop = false;
            this.toolTip1.SetToolTip(this.picButtonPrev, "Play previous lesson.");
            this.picButtonPrev.MouseLeave += new System.EventHandler(this.picButton_MouseLeave);
            this.picButtonPrev.Click += new System.EventHandler(this.MediaButton_Click);
            this.picButtonPrev.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseDown);
            this.picButtonPrev.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseUp);
            this.picButtonPrev.MouseEnter += new System.EventHandler(this.picButton_MouseEnter);
            // 
            // picButtonNext
            // 
            this.picButtonNext.Image = global::WindowsTutorial.Properties.Resources.nextbutton;
            this.picButtonNext.Location = new System.Drawing.Point(2, 82);
            this.picButtonNext.Margin = new System.Windows.Forms.Padding(2);
            this.picButtonNext.Name = "picButtonNext";
            this.picButtonNext.Size = new System.Drawing.Size(36, 36);
            this.picButtonNext.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picButtonNext.TabIndex = 3;
            this.picButtonNext.TabStop = false;
            this.toolTip1.SetToolTip(this.picButtonNext, "Skip to next lesson.");
            this.picButtonNext.MouseLeave += new System.EventHandler(this.picButton_MouseLeave);
            this.picButtonNext.Click += new System.EventHandler(this.MediaButton_Click);
            this.picButtonNext.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseDown);
            this.picButtonNext.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseUp);
            this.picButtonNext.MouseEnter += new System.EventHandler(this.picButton_MouseEnter);
            // 
            // picButtonStop
            // 
            this.picButtonStop.Image = global::WindowsTutorial.Properties.Resources.stopbutton;
            this.picButtonStop.Location = new System.Drawing.Point(2, 122);
            this.picButtonStop.Margin = new System.Windows.Forms.Padding(2);
            this.picButtonStop.Name = "picButtonStop";
            this.picButtonStop.Size = new System.Drawing.Size(36, 36);
            this.picButtonStop.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picButtonStop.TabIndex = 4;
            this.picButtonStop.TabStop = false;
            this.toolTip1.SetToolTip(this.picButtonStop, "Stop lesson and return to main menu.");
            this.picButtonStop.MouseLeave += new System.EventHandler(this.picButton_MouseLeave);
            this.picButtonStop.Click += new System.EventHandler(this.MediaButton_Click);
            this.picButtonStop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseDown);
            this.picButtonStop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseUp);
            this.picButtonStop.MouseEnter += new System.EventHandler(this.picButton_MouseEnter);
            // 
            // picButtonRestart
            // 
            this.picButtonRestart.Image = global::WindowsTutorial.Properties.Resources.replaybutton;
            this.picButtonRestart.Location = new System.Drawing.Point(2, 162);
            this.picButtonRestart.Margin = new System.Windows.Forms.Padding(2);
            this.picButtonRestart.Name = "picButtonRestart";
            this.picButtonRestart.Size = new System.Drawing.Size(36, 36);
            this.picButtonRestart.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picButtonRestart.TabIndex = 5;
            this.picButtonRestart.TabStop = false;
            this.toolTip1.SetToolTip(this.picButtonRestart, "Replay current lesson.");
            this.picButtonRestart.MouseLeave += new System.EventHandler(this.picButton_MouseLeave);
            this.picButtonRestart.Click += new System.EventHandler(this.MediaButton_Click);
            this.picButtonRestart.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseDown);
            this.picButtonRestart.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseUp);
            this.picButtonRestart.MouseEnter += new System.EventHandler(this.picButton_MouseEnter);
            // 
            // picButtonResume
            // 
            this.picButtonResume.Image = global::WindowsTutorial.Properties.Resources.playbutton;
            this.picButtonResume.Location = new System.Drawing.Point(42, 0);
            this.picButtonResume.Margin = new System.Windows.Forms.Padding(2);
            this.picButtonResume.Name = "picButtonResume";
            this.picButtonResume.Size = new System.Drawing.Size(36, 36);
            this.picButtonResume.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picButtonResume.TabIndex = 6;
            this.picButtonResume.TabStop = false;
            this.toolTip1.SetToolTip(this.picButtonResume, "Resume lesson.");
            this.picButtonResume.MouseLeave += new System.EventHandler(this.picButton_MouseLeave);
            this.picButtonResume.Click += new System.EventHandler(this.MediaButton_Click);
            this.picButtonResume.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseDown);
            this.picButtonResume.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picButton_MouseUp);
            this.picButtonResume.MouseEnter += new System.EventHandler(this.picButton_MouseEnter);
            // 
            // SlideMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(47, 47, 47);
            this.ClientSize = new System.Drawing.Size(62, 201);
            this.Controls.Add(this.picButtonResume);
            this.Controls.Add(this.picButtonRestart);
            this.Controls.Add(this.picButtonStop);
            this.Controls.Add(this.picButtonNext);
            this.Controls.Add(this.picButtonPrev);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.picButtonPause);
            this.ForeColor = Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SlideMenuForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "pcAssistant MiniMenu";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SlideMenu_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonPause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonPrev)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonStop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonRestart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picButtonResume)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        
        /// <summary>
        /// Created in InitializeComponent; owns toolTip1 and is released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Timer _tmrUpdate = new Timer();
        /// <summary>
        /// Animation progress in percent; reset to 0 by StartDisplay and stopped once it exceeds
        /// 100.
        /// </summary>
        private int _displayState = 0;
        /// <summary>
        /// True while entering; false reverses the percent so the same interpolation runs from
        /// enter back to exit.
        /// </summary>
        private bool _displayShow = true;
        /// <summary>
        /// These five dictionaries are static, so every instance shares one image of each kind per
        /// single LessonAction flag.
        /// </summary>
        private static Dictionary<LessonAction, Image> _imgOriginal=null;
        private static Dictionary<LessonAction, Image> _imgDisabled=null;
        private static Dictionary<LessonAction, Image> _imgNormal=null;
        private static Dictionary<LessonAction, Image> _imgHover=null;
        private static Dictionary<LessonAction, Image> _imgPressed = null;
        /// <summary>
        /// The six picture boxes; UpdateEnabledControls casts each to PictureBox.
        /// </summary>
        private Control[] _mediaButtons = null; 

        /// <summary>
        /// Builds the shared images once per type; the later call in OnLoad returns early because
        /// _imgOriginal is already set.
        /// </summary>
        static SlideMenuForm()
        {
            CreateButtonImages();
        }

        public SlideMenuForm()
        {
            InitializeComponent();
            _mediaButtons = new Control[]{picButtonNext,picButtonPause,picButtonPrev,
                picButtonRestart,picButtonResume,picButtonStop };
            // Resume sits exactly over Pause; ButtonsEnabled makes only one of them visible.
            this.picButtonResume.Location = picButtonPause.Location;            
            _tmrUpdate.Interval = 30;
            _tmrUpdate.Tick += new EventHandler(Update_Tick);
            this.OpacityExit = 0.0f;
            this.OpacityEnter = 1.0f;
            this.LocationEnter = Point.Empty;
            // Width is known only after InitializeComponent; with the 62-pixel client and no
            // border the exit point is (-62, 0), just off the left edge.
            this.LocationExit = new Point(-this.Width, 0);
            this.Slide = true;
            this.Fade = true;
            this.ExitOnEscape = true;
            this.CloseAfterHide = true;
        }
        protected override void OnLoad(EventArgs e)
        {
            CreateButtonImages();
            base.OnLoad(e);
        }      
        /// <summary>
        /// Example, exiting at progress 25: percent 0.75, opacity 0 + (1 - 0) * 0.75 = 0.75, X =
        /// -62 + (0 + 62) * 0.75 = -15.5, truncated to -15.
        /// </summary>
        private void Update_Tick(object sender, EventArgs e)
        {
            double percent = _displayState / 100.0;
            if (!_displayShow)
                percent = 1.0 - percent;
            if (Fade)
            {
                this.Opacity = this.OpacityExit + (this.OpacityEnter - this.OpacityExit) * percent;
            }

            if (Slide)
            {
                Point smooth = default(Point);
                smooth.X = (int)(this.LocationExit.X + (this.LocationEnter.X - this.LocationExit.X) * percent);
                smooth.Y = (int)(this.LocationExit.Y + (this.LocationEnter.Y - this.LocationExit.Y) * percent);
                this.Location = smooth;
            }
            
            // The step is added after drawing, so the 100 percent frame is drawn before the end
            // state is applied.
            _displayState += DEF_STEP;
            if (_displayState > 100)
            {
                _tmrUpdate.Stop();
                if (_displayShow)
                {
                    this.Opacity = this.OpacityEnter;
                    this.Location = this.LocationEnter;
                }
                else
                {
                    this.Opacity = this.OpacityExit;
                    this.Location = this.LocationExit;
                }

                // Raised before Close, so handlers still see an open form.
                if (DisplayComplete != null)
                    DisplayComplete(this, EventArgs.Empty);

                if (!_displayShow)
                {
                    if (CloseAfterHide)
                        this.Close();
                }
            }
        }             
        public bool ExitOnEscape
        {
            get;
            set;
        }       
        public bool CloseAfterHide
        {
            get;
            set;
        }
        public bool Fade
        {
            get;
            set;
        }              
        public bool Slide
        {
            get;
            set;
        }               
        /// <summary>
        /// LocationEnter and LocationExit are the positions at 100 and 0 percent; Location is set
        /// directly, matching the Manual start position.
        /// </summary>
        public Point LocationEnter
        {
            get;
            set;
        }            
        public Point LocationExit
        {
            get;
            set;
        }
        /// <summary>
        /// The opacity pair is used only when Fade is true.
        /// </summary>
        public double OpacityEnter
        {
            get;
            set;
        }       
        public double OpacityExit
        {
            get;
            set;
        }
        /// <summary>
        /// A sender that is not one of the six buttons produces LessonAction.None.
        /// </summary>
        private void MediaButton_Click(object sender, EventArgs e)
        {            
            OnActionButtonClick(
                new MediaButtonEventArgs(){
                    Action=this.GetButtonAction(sender),
                });
        }
        /// <summary>
        /// Compares references against each field; any other object yields None.
        /// </summary>
        private LessonAction GetButtonAction(object btn)
        {
            if(btn==this.picButtonNext)
                return LessonAction.Next;
            else if(btn==this.picButtonPause)
                return LessonAction.Pause;
            else if(btn==this.picButtonPrev)
                return LessonAction.Prev;
            else if(btn==this.picButtonRestart)
                return LessonAction.Restart;
            else if(btn==this.picButtonResume)
                return LessonAction.Resume;
            else if(btn==this.picButtonStop)
                return LessonAction.Stop;
            return LessonAction.None;
        }
        /// <summary>
        /// Inverse of GetButtonAction; only a single flag matches, so a combined or None value
        /// returns null.
        /// </summary>
        private Control GetActionButton(LessonAction action)
        {
            if(action==LessonAction.Next)
                return this.picButtonNext;
            else if(action==LessonAction.Pause)
                return this.picButtonPause;
            else if(action==LessonAction.Prev)
                return this.picButtonPrev;
            else if(action==LessonAction.Restart)
                return this.picButtonRestart;
            else if(action==LessonAction.Resume)
                return this.picButtonResume;
            else if(action==LessonAction.Stop)
                return this.picButtonStop;
            return null;
        }
        /// <summary>
        /// Treats LessonAction as flags: the getter ORs the actions of enabled buttons, the setter
        /// enables a button when its flag intersects the value. Example: Next | Pause enables those
        /// two, disables the other four, hides Resume and shows Pause.
        /// </summary>
        public LessonAction ButtonsEnabled
        {
            get
            {
                LessonAction action = LessonAction.None;
                foreach(var b in _mediaButtons)
                {
                    if(b.Enabled)
                        action|=GetButtonAction(b);                    
                }
                return action;
            }
            set
            {
                var action = value;                
                foreach(var b in _mediaButtons)
                {
                    if(LessonAction.None==(GetButtonAction(b)&action))
                        b.Enabled=false;
                    else
                        b.Enabled=true;
                }

                // Pause is shown whenever Resume is disabled, even if Pause itself is disabled.
                this.picButtonResume.Visible = this.picButtonResume.Enabled;
                this.picButtonPause.Visible = !this.picButtonResume.Enabled;
                
                UpdateEnabledControls();
            }
        }
        /// <summary>
        /// Must finish before any button image lookup; every later dictionary is derived from
        /// _imgOriginal.
        /// </summary>
        private static void CreateButtonImages()
        {
            if (_imgOriginal != null)
                return;

            _imgOriginal = new Dictionary<LessonAction, Image>();
            _imgDisabled =new Dictionary<LessonAction, Image>();
            _imgNormal = new Dictionary<LessonAction, Image>();
            _imgHover = new Dictionary<LessonAction, Image>();
            _imgPressed = new Dictionary<LessonAction, Image>();

            _imgOriginal.Add(LessonAction.Pause, Resources.pausebutton);
            _imgOriginal.Add(LessonAction.Next, Resources.nextbutton);
            _imgOriginal.Add(LessonAction.Prev, Resources.previousbutton);
            _imgOriginal.Add(LessonAction.Restart, Resources.replaybutton);
            _imgOriginal.Add(LessonAction.Stop, Resources.stopbutton);
            _imgOriginal.Add(LessonAction.Resume, Resources.playbutton);

            foreach (var kvp in _imgOriginal)
            {
                // The grayscale copy exists only to feed ReColorImage and is disposed once the
                // disabled image is made.
                Image gray = ImageHelper.GetGrayscaleImage(kvp.Value);
                Image disabled = ImageHelper.ReColorImage(gray, 1f, 1f, 1F, 0.2f);
                gray.Dispose();
                _imgDisabled.Add(kvp.Key, disabled);
            }

            // Normal and hover images come from the originals through ImageHelper.ReColorImage
            // with factors 0.75 and 0.8, and 1.2 and 1.
            foreach (var kvp in _imgOriginal)
            {
                Image normal = ImageHelper.ReColorImage(kvp.Value, 0.75f, 0.75f, 0.75f, 0.8f);
                _imgNormal.Add(kvp.Key, normal);
            }

            foreach (var kvp in _imgOriginal)
            {
                Image hover = ImageHelper.ReColorImage(kvp.Value, 1.2f, 1.2f, 1.2f, 1f);
                _imgHover.Add(kvp.Key, hover);
            }

            // Pressed images start from the normal set, are recolored again with 0.75 factors and
            // drawn into a new bitmap at offset (20, 20).
            foreach (var kvp in _imgNormal)
            {
                Image img = ImageHelper.ReColorImage(kvp.Value, 0.75f, 0.75f, 0.75f, 0.75f);
                Bitmap bmp = new Bitmap(img.Height, img.Width);
                Graphics g = Graphics.FromImage(bmp);
                int delt = 5 * img.Width / 36;
                g.DrawImage(img,20,20);
                g.Dispose();
                _imgPressed.Add(kvp.Key, bmp);
            }
        }
        /// <summary>
        /// Replaces each button image with its normal or disabled version, so it must run after any
        /// change to Enabled.
        /// </summary>
        private void UpdateEnabledControls()
        {
            foreach (PictureBox p in _mediaButtons)
            {
                if (p.Enabled)
                    p.Image = _imgNormal[GetButtonAction(p)];
                else
                    p.Image = _imgDisabled[GetButtonAction(p)];
            }
        }

        public event EventHandler<MediaButtonEventArgs> ActionButtonClick;
        /// <summary>
        /// With no subscriber a click does nothing beyond the image changes.
        /// </summary>
        private void OnActionButtonClick(MediaButtonEventArgs e)
        {
            if (ActionButtonClick != null)
                ActionButtonClick(this, e);
        }
        /// <summary>
        /// Raised once when an enter or exit animation reaches its end.
        /// </summary>
        public event EventHandler DisplayComplete;

        public void StartEnter()
        {
            StartDisplay(true);
        }

        public void StartExit()
        {
            StartDisplay(false);
        }

        /// <summary>
        /// Entering saves size and location before Show and reapplies them after it. Calling again
        /// mid-animation restarts progress at 0 in the new direction.
        /// </summary>
        public void StartDisplay(bool enter)
        {
            _displayShow = enter;
            _displayState = 0;
            var s = this.Size;
            var l = this.Location;
            if (_displayShow)
            {
                this.Opacity = OP_MIN;
                this.Show();
                this.Location = l;
                this.Size = s;
            }
            // The immediate step applies the 0 percent frame without waiting for the first tick.
            Update_Tick(this, EventArgs.Empty);
            _tmrUpdate.Start();
        }
        /// <summary>
        /// Escape starts the exit animation; with CloseAfterHide that animation ends in Close.
        /// </summary>
        private void SlideMenu_KeyDown(object sender, KeyEventArgs e)
        {
            if (ExitOnEscape & (e.KeyCode == Keys.Escape))
                this.StartExit();
        }

        private void picButton_MouseEnter(object sender, EventArgs e)
        {
            this.SetImage(sender, _imgHover);
        }

        private void picButton_MouseLeave(object sender, EventArgs e)
        {
            this.SetImage(sender, _imgNormal);
        }

        private void picButton_MouseDown(object sender, MouseEventArgs e)
        {
            this.SetImage(sender, _imgPressed);
        }
        /// <summary>
        /// Only the six buttons have image entries; any other sender looks up None, which no
        /// dictionary holds.
        /// </summary>
        private void SetImage(object button, Dictionary<LessonAction, Image> images)
        {
            (button as PictureBox).Image = images[this.GetButtonAction(button)];
        }

        /// <summary>
        /// Releasing inside the button restores the hover image, releasing outside it restores the
        /// normal one.
        /// </summary>
        private void picButton_MouseUp(object sender, MouseEventArgs e)
        {
            Control c = sender as Control;
            if (c.ClientRectangle.Contains(e.Location))
                this.SetImage(sender, _imgHover);
            else
                this.SetImage(sender, _imgNormal);

        }
    }
}
