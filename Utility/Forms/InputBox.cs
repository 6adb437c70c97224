/*
 * Wraps an InputBoxForm to prompt for a single text value, with optional password masking,
 * autocomplete, a browse button, extra auxiliary buttons and validation. Show records the starting
 * text for Reset, opens the form modally, and copies the text back into the caller's variable only
 * when the result is OK. When the form closes with OK, the FormClosing handler first rejects blank
 * text if AllowBlank is false. It then lets BeforeAccept handlers cancel. Either rejection keeps
 * the form open and shows a warning tip over the text box.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;


namespace Utility.Forms
{
	public class InputBox
	{
		#region Properties
        /// <summary>
        /// One form per InputBox, created in the constructor and reused by every Show call on this
        /// instance.
        /// </summary>
        private InputBoxForm frmInput;
		private TextBox txtValue;
        public event EventHandler<AuxButtonEventArgs> AuxButtonClick;
        public event EventHandler BrowseClick;
        public event CancelEventHandler BeforeAccept;
		private bool pAllowBlank = true;
		private bool pShowBrowse = false;
		private string pCancelReason = "The current value is unacceptable.";
		/// <summary>
		/// Texts of the auxiliary buttons added so far, used to ignore a second button with the
		/// same text.
		/// </summary>
		private StringCollection pAuxButtons;
        private CommonDialog fileDlg;		
        private IWin32Window pOwner = null;
		/// <summary>
		/// Text in the box when Show last opened the form; Reset and the form's reset button
		/// restore it.
		/// </summary>
		private string pStartValue = String.Empty;

        #endregion
		
		#region Constructors

		public InputBox()
		{
            frmInput = new InputBoxForm();
            txtValue = frmInput.txtInput;
            pAuxButtons = new StringCollection();
            frmInput.btnBrowse.Click += new EventHandler(btnBrowse_Click);
            frmInput.btnReset.Click += new EventHandler(btnReset_Click);
            frmInput.FormClosing += new FormClosingEventHandler(InputBox_FormClosing);
            // The default title is the entry assembly's name; a non-empty title passed to Show
            // replaces it.
            frmInput.Text = AppTitle;
		}

		public InputBox(IWin32Window owner) :
            this()
        {
            pOwner = owner;
        }

		#endregion
				
		#region Public Methods
        public void Reset()
        {
            Value = pStartValue;
        }

		public void AddAuxButton(string text)
		{
            AddAuxButton(text, null);
		}

        public void AddAuxButton(string text, EventHandler clickHandler)
        {
            // A duplicate text is ignored, so a second call with the same text but a different
            // handler keeps only the first button and its handler.
            if (!pAuxButtons.Contains(text))
            {
                pAuxButtons.Add(text);
                Button btnAux = new Button();
                btnAux.Size = frmInput.btnOk.Size;
                btnAux.AutoSize = true;
                // Names are numbered from the count after adding, so the first button is btnAux1
                // and the second btnAux2.
                btnAux.Name = "btnAux" + pAuxButtons.Count.ToString();
                // A supplied handler replaces the default one, so AuxButtonClick is not raised for
                // that button.
                if (clickHandler == null)
                    btnAux.Click += new EventHandler(btnAux_Click);
                else
                    btnAux.Click += clickHandler;
                btnAux.Text = text;
                btnAux.SendToBack();
                frmInput.btnOk.Parent.Controls.Add(btnAux);
            }
        }

		public void AddAuxButtons(params string[] texts) 
		{
            foreach (string t in texts)
            {
                AddAuxButton(t);
            }
		}

		public static DialogResult Show(string prompt, ref string value)  
		{
		    return Show(null, prompt, ref value, String.Empty);	
		}
		public static DialogResult Show(IWin32Window owner, string prompt, ref string value, 
						string title)
		{
			// Each static call builds a fresh InputBox with default settings, shown over the given
			// owner.
			InputBox box = new InputBox(owner);
			return box.Show(prompt, ref value, title);			
		}

		public DialogResult Show(ref string value)
		{	
			return this.Show(String.Empty, ref value, String.Empty);
		}

        /// <summary>
        /// A simplified version that shows an InputBox using default settings
        /// and returns the input value directly.
        /// </summary>
        public string Show()
        {
            // Starts from the current text; after OK the edited text is returned, and after any
            // other result strValue stays unassigned, so the text from before opening is returned.
            string strValue = txtValue.Text;

            this.Show(String.Empty, ref strValue, String.Empty);

            return strValue;
        }
		
		public DialogResult Show(string prompt, ref string value, string title)
		{
            // A null or empty title or prompt leaves the form's current text unchanged.
            if (title != null & title != String.Empty)
                frmInput.Text = title;

            if (prompt != null & prompt != String.Empty)
                frmInput.lblPrompt.Text = prompt;                    
            
            // Browse visibility that was set before the form existed is applied here.
            frmInput.btnBrowse.Visible = pShowBrowse;
            
            // A null value keeps whatever the text box already holds, such as text left from a
            // previous Show.
            if (value != null)
                txtValue.Text = value;
            pStartValue = txtValue.Text;
            txtValue.SelectAll();
            // SelectAll followed by Select focuses the box with its content highlighted, so typing
            // replaces it.
            txtValue.Select();
            DialogResult res = frmInput.ShowDialog(pOwner);
            // On Cancel or any other non-OK result, the ref variable keeps its original value.
            if (res == DialogResult.OK) value = txtValue.Text;
            return res;
		}	
        public DialogResult Result { 
            get { return frmInput.DialogResult; }
            set { frmInput.DialogResult = value; } 
        }

		public string Value
		{
			get 
			{
				return txtValue.Text;
			}
			set 
			{
                txtValue.Text = value;
			}
		}
        public string Prompt 
        {
			get 
			{
				return frmInput.lblPrompt.Text;
			}
			set 
			{
                frmInput.lblPrompt.Text =  value;
			}
        }
		public bool IsPassword
		{
			get 
			{
				// Only the '*' mask counts; any other PasswordChar set elsewhere reads as false.
				return txtValue.PasswordChar == '*';
			}
			set 
			{
				if(value)
					txtValue.PasswordChar = '*';
				else
					txtValue.PasswordChar = '\0';
			}
        }

		public string Title
		{
			get 
			{
				return frmInput.Text;
			}
			set 
			{
                frmInput.Text =  value;
			}
		}

		public bool ShowBrowse
		{
			get 
			{
				return pShowBrowse;
			}
			set 
			{
				pShowBrowse = value;
                // Before the form exists, the flag is only stored, and Show applies it.
                if (frmInput.Created)
                {
                        frmInput.btnBrowse.Visible = pShowBrowse;
                }
			}
		}

		public bool AllowBlank
		{
			get 
			{
				return pAllowBlank;
			}
			set 
			{
				pAllowBlank = value;
			}
		}

        public AutoCompleteSource AutoComplete
        {
            get
            {
                return txtValue.AutoCompleteSource;
            }
            set
            {
                txtValue.AutoCompleteSource = value;
            }
        }

        public AutoCompleteStringCollection AutoCompleteList
        {
            get
            {
                return txtValue.AutoCompleteCustomSource;
            }
            set
            {
                txtValue.AutoCompleteCustomSource = value;
            }
        }

        public IntPtr Handle { 
            // Reading Form.Handle would create the window, so Zero is returned until the form has
            // been created.
            get { if (frmInput.Created) return frmInput.Handle; else return IntPtr.Zero; }
        }
		public int Width
		{
			get 
			{
                return frmInput.Width;
			}
			set 
			{
                frmInput.Width =  value;
			}
		}

		public int Height
		{
			get 
			{
                return frmInput.Height;
			}
        }

		public System.Drawing.Point Location
		{
			get 
			{
				return frmInput.Location;
			}
			set 
			{
				frmInput.Location = value;
			}
		}

        public System.Windows.Forms.FormStartPosition StartPosition
        {
            get
            {
                return frmInput.StartPosition;
            }
            set
            {
                frmInput.StartPosition = value;
            }
        }
        private void btnAux_Click(object sender, EventArgs e)
        {
            if (AuxButtonClick != null)
            {
                // Handlers receive the clicked button's text, which identifies the button because
                // AddAuxButton keeps texts unique.
                AuxButtonEventArgs ea = new AuxButtonEventArgs((sender as Button).Text);
                this.AuxButtonClick(this, ea);
            }
        }

        void InputBox_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close whose DialogResult is OK is validated; any other result closes without
            // checks.
            if (frmInput.DialogResult == DialogResult.OK)
            {
                // Whitespace-only text counts as blank: "   " trims to empty and is rejected when
                // AllowBlank is false.
                if (pAllowBlank == false & txtValue.Text.Trim() == String.Empty)
                {
                    e.Cancel = true;
                    ShowTip("Invalid Entry", "Blank values are not allowed.", ToolTipIcon.Warning);
                }

                else if (BeforeAccept != null)
                {
                    // BeforeAccept runs only if the blank check passed; handlers share one args
                    // object, so the Cancel value set last decides whether the dialog stays open.
                    var ea = new CancelEventArgs(false);
                    BeforeAccept(this, ea);
                    e.Cancel = ea.Cancel;
                    if (e.Cancel)
                        ShowTip("Invalid Entry", pCancelReason, ToolTipIcon.Warning);
                }
            }
        }
        public void ShowTip(string title, string message, ToolTipIcon icon)
        {
            ToolTip t = frmInput.toolTip;
            t.ToolTipTitle = title;
            t.ToolTipIcon = icon;
            t.Show("", txtValue);
            // The tip appears one sixth of the box width across and 5 pixels down, for example x =
            // 50 for a 300-pixel box, and hides after 1500 ms.
            t.Show(message, txtValue, txtValue.Width / 6, 5, 1500);
        }

		public string CancelReason
		{
			get 
			{
				return pCancelReason;
			}
			set 
			{
				pCancelReason = value;
			}
		}

        public CommonDialog BrowseDialog
        {
            get { return fileDlg; }
            set { fileDlg = value; }
        }
		/// <summary>
		/// btnBrowse_Click occurs on clicking browse button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnBrowse_Click(object sender, EventArgs e)
		{
            CommonDialog dlg = BrowseDialog;
            if (dlg != null)
            {
                if (dlg.ShowDialog(frmInput) == DialogResult.OK)
                {
                    // Other CommonDialog types are still shown, but only file and folder dialogs
                    // write their selection into Value.
                    if (dlg is FileDialog)
                    {
                        var f = dlg as FileDialog;
                        Value = (dlg as FileDialog).FileNames.Join(", ");
                    }
                    else if (dlg is FolderBrowserDialog)
                    {
                        Value = (dlg as FolderBrowserDialog).SelectedPath;
                    }
                }
			}
			// BrowseClick is raised on every browse click, even when no dialog is assigned or the
			// dialog is cancelled.
			if (BrowseClick != null) BrowseClick(this, new EventArgs());
		}

		private void btnReset_Click(object sender, EventArgs e)
		{
            Reset();
		}
        private string AppTitle {
            get { return Assembly.GetEntryAssembly().GetName().Name; }
        }
		#endregion Public Methods

        #region Types
        #region Events

        public class AuxButtonEventArgs : EventArgs
        {
            public string buttonText;
            public AuxButtonEventArgs(string text)
            {
                buttonText = text;
            }
        }
        #endregion Events
        #endregion
	}
}
