/*
 * Modal dialog that asks for a text value under a prompt label, with a button set chosen the way a
 * MessageBox's is. Callers set Prompt, Title and the text, or use the four-argument ShowDialog,
 * and can swap the editor through TextEditor and choose Buttons and DefaultResult. DoLayout stacks
 * the editor below the prompt and above the bottom-anchored buttons; the setters, OnShown and
 * OnResize call it, but it does nothing until the window handle exists. When the dialog closes
 * with OK or Yes, BeforeAccept handlers receive the closing CancelEventArgs and can keep it open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Utility;

namespace Utility.Forms
{
	public class TextInputForm : Form
	{
		private System.ComponentModel.CancelEventHandler BeforeAcceptEvent;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.TextBox txtMain;
		private System.Windows.Forms.Label lblPrompt;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnAlt;
		private bool _saveWindowPos;
		private MessageBoxButtons _buttons = MessageBoxButtons.OKCancel;
		/// <summary>
		/// The current editor; it starts as the designer's txtMain, and every text property and
		/// DoLayout act on it.
		/// </summary>
		private TextBoxBase _txt;
		private Button _defaultButton = null;
		private DialogResult _defaultButtonResult = DialogResult.None;
		/// <summary>
		/// Searched in this order when choosing the default button, so when two buttons share a
		/// result, the earlier one wins.
		/// </summary>
		private Button[] resultButtons = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
			
		public TextInputForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_txt = txtMain;
			SetButtonDefaults();
			_defaultButton = btnOk;
			resultButtons = new Button[]{btnOk, btnCancel, btnAlt};
		}

		public bool SaveWindowPos
		{
			get{return _saveWindowPos;}
			set{_saveWindowPos = value;}
		}
		/// <summary>
		/// The old editor is removed from Controls and the new one is added and laid out; handlers
		/// attached earlier through ValueChanged stay on the old editor.
		/// </summary>
		public TextBoxBase TextEditor
		{
			get{return _txt;}
			set
			{
				this.Controls.Remove(_txt);
				_txt = value;
				this.Controls.Add(_txt);
				DoLayout();
			}
		}

		public event EventHandler HelpClicked
		{
			add{btnHelp.Click += value;}
			remove{btnHelp.Click -= value;}
		}
		/// <summary>
		/// Subscribes to whichever editor is current at the time of the add.
		/// </summary>
		public event EventHandler ValueChanged
		{
			add{_txt.TextChanged += value;}
			remove{_txt.TextChanged -= value;}
		}

		public void SelectText(int start, int length)
		{
			_txt.Select(start, length);
		}
		public event System.ComponentModel.CancelEventHandler BeforeAccept
		{
			add{BeforeAcceptEvent += value;}
			remove{BeforeAcceptEvent -= value;}
		}

		
		public bool HelpVisible
		{
			get{return btnHelp.Visible;}
			set{btnHelp.Visible = value;}
		}
		/// <summary>
		/// A multiline editor gets a sizable border so the user can enlarge it; single-line uses a
		/// fixed border because DoLayout fits the height.
		/// </summary>
		public bool Multiline 
		{
			get{return _txt.Multiline;}
			set
			{
				_txt.Multiline = value;
				FormBorderStyle = value? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
			}
		}
		public bool ReadOnly
		{
			get{return _txt.ReadOnly;}
			set{_txt.ReadOnly = value;DoLayout();}
		}
		/// <summary>
		/// The getter returns the chosen button's current result, or the requested result when no
		/// button matched. The setter drops the old choice and searches again.
		/// </summary>
		public DialogResult DefaultResult
		{
			get
			{
				if (_defaultButton == null)
					return _defaultButtonResult;
				return _defaultButton.DialogResult;
			}
			set
			{
				_defaultButtonResult = value;
				_defaultButton = null;
				TrySetDefaultButton();
			}
		}

		/// <summary>
		/// Takes the first button in resultButtons whose DialogResult equals the requested one and
		/// focuses it. DoLayout calls it again, so the choice follows a changed Buttons set. It
		/// returns false and leaves _defaultButton unchanged when nothing matches.
		/// </summary>
		bool TrySetDefaultButton()
		{
			foreach (Button b in resultButtons)
			{
				if (b.DialogResult == _defaultButtonResult)
				{
					_defaultButton = b;
					b.Focus();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Resets all three buttons to the OKCancel texts and results; Buttons calls this first so
		/// no text or result carries over from the previous set.
		/// </summary>
		void SetButtonDefaults()
		{
			btnOk.Text = "&Ok";
			btnOk.DialogResult = DialogResult.OK;
			btnCancel.Text = "&Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnAlt.Text = "&Cancel";
			btnAlt.DialogResult = DialogResult.Cancel;
			btnOk.Visible = btnCancel.Visible = true;
			btnAlt.Visible = false;
		}
		public MessageBoxButtons Buttons
		{
			get{return _buttons;}
			set
			{
				// Returning early on an unchanged value works because the field starts at
				// OKCancel, which the constructor has already applied.
				if (_buttons == value)
					return;
				_buttons = value;
				SetButtonDefaults();
				switch (_buttons)
				{
					case MessageBoxButtons.OK:
						btnCancel.Visible = false;
						break;
					// The form's CancelButton stays btnCancel, so Escape returns No for this set.
					case MessageBoxButtons.YesNo:
						btnOk.Text = "&Yes";
						btnOk.DialogResult = DialogResult.Yes;
						btnCancel.Text = "&No";
						btnCancel.DialogResult = DialogResult.No;
						break;
					// Shows btnAlt with its default Cancel result, then reuses the YesNo case to
					// rename the other two, so the buttons read Cancel, No, Yes from left to
					// right.
					case MessageBoxButtons.YesNoCancel:
						btnAlt.Visible = true;
						goto case MessageBoxButtons.YesNo;
					case MessageBoxButtons.RetryCancel:
						btnOk.Text = "&Retry";
						btnOk.DialogResult = DialogResult.Retry;
						break;
					case MessageBoxButtons.AbortRetryIgnore:
						btnOk.Text = "&Abort";
						btnOk.DialogResult = DialogResult.Abort;
						btnCancel.Text = "&Retry";
						btnCancel.DialogResult = DialogResult.Retry;
						btnAlt.Text = "&Ignore";
						btnAlt.DialogResult = DialogResult.Ignore;
						btnAlt.Visible = true;
						break;
				}
			}
		}
		public string DisplayText
		{
			get{return _txt.Text;}
			set
			{
				_txt.Text = value;
			}
		}

		public string Value
		{
			get{return _txt.Text;}
			set
			{
				_txt.Text = value;
			}
		}

		/// <summary>
		/// Layout is skipped while the form is minimized.
		/// </summary>
		protected override void OnResize(System.EventArgs e) 
		{
			base.OnResize (e);
			if (WindowState == FormWindowState.Minimized)
				return;
			DoLayout();
		}

		public string Title
		{
			get{return Text;}
			set{Text = value;}
		}
		public string Prompt
		{
			get{return lblPrompt.Text;}
			set
			{
				lblPrompt.Text = value;
				DoLayout();
			}
		}
		public DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, string text, string title, string prompt)
		{
			DisplayText = text;
			Title = title;
			Prompt = prompt;
			return ShowDialog(owner);
		}
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			DoLayout();
		}
		
		/// <summary>
		/// Example: a prompt bottom of 19 puts the editor top at 25, and with the buttons' top at
		/// 236 and client width 473 the editor becomes 453 by 205. A single-line editor instead
		/// sets the client height to the editor's bottom plus one button height plus 9, and the
		/// bottom-anchored buttons move up with it.
		/// </summary>
		void DoLayout()
		{
			// Before the handle exists this returns at once; OnShown runs the layout once the form
			// is on screen.
			if (!IsHandleCreated)
				return;
			LabelHelper.AutoSizeLabelHeight(lblPrompt);
			_txt.Location = new Point(10, lblPrompt.Bottom + 6);
			_txt.Size = new Size(ClientSize.Width - 20, btnOk.Top - 6 - _txt.Top);
			_txt.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			if (!_txt.Multiline)
				ClientSize = new Size(ClientSize.Width, _txt.Bottom + btnOk.Height + 9);
			TrySetDefaultButton();
		}

		/// <summary>
		/// With CenterParent and an owner set, Bounds is replaced by the result of CenteredInside
		/// on the owner's display rectangle in screen coordinates, before the base load runs.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
          if (StartPosition == FormStartPosition.CenterParent && Owner != null)
            Bounds = Bounds.CenteredInside(Owner.RectangleToScreen(Owner.DisplayRectangle));
			  base.OnLoad(e);
		}

		/// <summary>
		/// BeforeAccept is raised only for OK or Yes and receives this same CancelEventArgs, so a
		/// handler that sets Cancel keeps the dialog open when base.OnClosing runs.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (DialogResult == DialogResult.None)
				MessageBox.Show("hi");
			if (DialogResult == DialogResult.OK || DialogResult == DialogResult.Yes)
				if (BeforeAcceptEvent != null)
					BeforeAcceptEvent(this, e);
			base.OnClosing(e);
		}

		private void TextInputForm_FormClosing(object sender, FormClosingEventArgs e)
		{

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.txtMain = new System.Windows.Forms.TextBox();
			this.lblPrompt = new System.Windows.Forms.Label();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnAlt = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(307, 236);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 25);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(388, 236);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 25);
			this.btnOk.TabIndex = 5;
			this.btnOk.Text = "&Ok";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// txtMain
			// 
			this.txtMain.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.txtMain.Location = new System.Drawing.Point(10, 34);
			this.txtMain.Multiline = true;
			this.txtMain.Name = "txtMain";
			this.txtMain.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtMain.Size = new System.Drawing.Size(453, 187);
			this.txtMain.TabIndex = 1;
			// 
			// lblPrompt
			// 
			this.lblPrompt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPrompt.Location = new System.Drawing.Point(7, 6);
			this.lblPrompt.Name = "lblPrompt";
			this.lblPrompt.Size = new System.Drawing.Size(454, 13);
			this.lblPrompt.TabIndex = 0;
			this.lblPrompt.Text = "Please enter a value.";
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.Location = new System.Drawing.Point(145, 236);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(75, 25);
			this.btnHelp.TabIndex = 2;
			this.btnHelp.Text = "&Help";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Visible = false;
			// 
			// btnAlt
			// 
			this.btnAlt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAlt.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnAlt.Location = new System.Drawing.Point(226, 236);
			this.btnAlt.Name = "btnAlt";
			this.btnAlt.Size = new System.Drawing.Size(75, 25);
			this.btnAlt.TabIndex = 3;
			this.btnAlt.Text = "&Cancel";
			this.btnAlt.UseVisualStyleBackColor = true;
			this.btnAlt.Visible = false;
			// 
			// TextInputForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(473, 267);
			this.Controls.Add(this.btnAlt);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.txtMain);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.Name = "TextInputForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Text Input";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TextInputForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
