/*
 * Shows a dialog that collects a block of text under a prompt, with a configurable row of result
 * buttons. The constructor makes the designer's text box the active editor, resets the button
 * captions and results, and makes the OK button the default. The Buttons setter maps btnOk,
 * btnCancel and btnAlt onto a MessageBoxButtons set, and DefaultResult chooses which of them gets
 * focus. DoLayout stacks the prompt, editor and buttons; it runs only after the window handle
 * exists and is called from OnShown, OnResize and several setters. When the dialog closes with OK
 * or Yes, BeforeAccept handlers get the closing CancelEventArgs and can set Cancel to keep it
 * open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Utility.Forms;
using Utility;

namespace Utility.Forms {
    public partial class TextInputForm : Form {
        /// <summary>
        /// Active editor; it starts as txtMain but TextEditor can replace it, and every text
        /// property, SelectText and ValueChanged go through it.
        /// </summary>
        TextBoxBase _txt;
        public event CancelEventHandler BeforeAccept;

        public TextInputForm() {
            InitializeComponent();
            _txt = txtMain;
            SetButtonDefaults();
            _defaultButton = btnOk;
            // The array order decides which button wins when two share a result: by default
            // btnCancel and btnAlt are both Cancel, so a Cancel default picks btnCancel.
            resultButtons = new[] { btnOk, btnCancel, btnAlt };
        }

        public bool SaveWindowPos { get; set; }

        public TextBoxBase TextEditor {
            get { return _txt; }
            // The add accessor of ValueChanged binds to whichever editor is current, so handlers
            // subscribed before a replacement stay on the old editor.
            set {
                Controls.Remove(_txt);
                _txt = value;
                Controls.Add(_txt);
                DoLayout();
            }
        }

        /// <summary>
        /// Subscriptions go straight to btnHelp.Click; the button is hidden until HelpVisible is
        /// set to true.
        /// </summary>
        public event EventHandler HelpClicked {
            add { btnHelp.Click += value; }
            remove { btnHelp.Click -= value; }
        }

        public event EventHandler ValueChanged {
            add { _txt.TextChanged += value; }
            remove { _txt.TextChanged -= value; }
        }

        public void SelectText(int start, int length) {
            _txt.Select(start, length);
        }

        public bool HelpVisible {
            get { return btnHelp.Visible; }
            set { btnHelp.Visible = value; }
        }

        public bool Multiline {
            get { return _txt.Multiline; }
            set {
                _txt.Multiline = value;
                // Only a multiline editor gets a resizable border; for a single-line editor,
                // DoLayout also shrinks the client height to fit.
                FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            }
        }

        public bool ReadOnly {
            get { return _txt.ReadOnly; }
            set { _txt.ReadOnly = value; DoLayout(); }
        }

        Button _defaultButton = null;
        /// <summary>
        /// While _defaultButton is set, DefaultResult reports that button's current result (OK, or
        /// Yes after Buttons = YesNo); otherwise it reports the last requested value.
        /// </summary>
        DialogResult _defaultButtonResult = DialogResult.None;
        public DialogResult DefaultResult {
            get {
                return _defaultButton == null ? _defaultButtonResult : _defaultButton.DialogResult;
            }
            // Clears the chosen button and searches again; e.g. DefaultResult = No under YesNo
            // picks and focuses btnCancel, while a result no button has leaves nothing chosen.
            set {
                _defaultButtonResult = value;
                _defaultButton = null;
                TrySetDefaultButton();
            }
        }

        Button[] resultButtons = null;
        /// <summary>
        /// Returns at the first button whose DialogResult matches. Because DoLayout calls this
        /// again, a default set before the form is shown still gets focus once the form is laid
        /// out.
        /// </summary>
        private bool TrySetDefaultButton() {
            foreach (var b in resultButtons) {
                if (b.DialogResult == _defaultButtonResult) {
                    _defaultButton = b;
                    b.Focus();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resets to the OK/Cancel baseline so that no caption or result from an earlier Buttons
        /// value carries over into the new mapping.
        /// </summary>
        private void SetButtonDefaults() {
            btnOk.Text = "&Ok";
            btnOk.DialogResult = DialogResult.OK;
            btnCancel.Text = "&Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnAlt.Text = "&Cancel";
            btnAlt.DialogResult = DialogResult.Cancel;
            btnOk.Visible = btnCancel.Visible = true;
            btnAlt.Visible = false;
        }

        MessageBoxButtons _buttons = MessageBoxButtons.OKCancel;
        public MessageBoxButtons Buttons {
            get { return _buttons; }
            set {
                // The field starts as OKCancel, which matches the constructor's defaults, so
                // assigning OKCancel first changes nothing; any value not listed below also keeps
                // those defaults.
                if (_buttons == value) return;
                _buttons = value;
                SetButtonDefaults();
                switch (_buttons) {
                    case MessageBoxButtons.OK:
                        btnCancel.Visible = false;
                        break;
                    case MessageBoxButtons.YesNo:
                        btnOk.Text = "&Yes";
                        btnOk.DialogResult = DialogResult.Yes;
                        btnCancel.Text = "&No";
                        btnCancel.DialogResult = DialogResult.No;
                        break;
                    // The buttons run btnAlt, btnCancel, btnOk from left to right, so this shows
                    // Cancel, No, Yes: btnAlt keeps its baseline Cancel and the YesNo case
                    // relabels the other two.
                    case MessageBoxButtons.YesNoCancel:
                        btnAlt.Visible = true;
                        goto case MessageBoxButtons.YesNo;
                    // btnCancel keeps its baseline Cancel result, so only the right-hand button
                    // changes.
                    case MessageBoxButtons.RetryCancel:
                        btnOk.Text = "&Retry";
                        btnOk.DialogResult = DialogResult.Retry;
                        break;
                    // Shows Ignore, Retry, Abort from left to right.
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

        public string DisplayText {
            get { return _txt.Text; }
            set { _txt.Text = value; }
        }

        /// <summary>
        /// Value from text input form to facilitate uniform code when using a text or combo input form.
        /// </summary>
        public string Value {
            get { return _txt.Text; }
            set { _txt.Text = value; }
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // A minimized window has no usable client area to lay out into.
            if (WindowState == FormWindowState.Minimized) return;
            DoLayout();
        }

        public string Title {
            get { return Text; }
            set { Text = value; }
        }

        public string Prompt {
            get { return lblPrompt.Text; }
            set {
                lblPrompt.Text = value;
                DoLayout();
            }
        }

        /// <summary>
        /// Assigns the text, title and prompt, then shows the dialog modally; on a first showing,
        /// the layout waits for OnShown.
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, string text, string title, string prompt) {
            DisplayText = text;
            Title = title;
            Prompt = prompt;
            return base.ShowDialog(owner);
        }

        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            DoLayout();
        }

        /// <summary>
        /// Puts the editor 6 px below the auto-sized prompt and 10 px in from each side, filling
        /// down to 6 px above the buttons. For a single-line editor whose bottom is at 45, the
        /// client height becomes 45 + 25 (button height) + 9 = 79, and the buttons, anchored to the
        /// bottom, move up with it.
        /// </summary>
        private void DoLayout() {
            // Before the handle exists the sizes are not final, and a later OnShown runs the
            // layout.
            if (!IsHandleCreated) return;
            lblPrompt.AutoSizeLabelHeight();
            _txt.Location = new Point(10, lblPrompt.Bottom + 6);
            _txt.Size = new Size(ClientSize.Width - 20, btnOk.Top - 6 - _txt.Top);
            // The editor is anchored only left and right, so its height comes from this method on
            // every resize and not from anchoring.
            _txt.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            if (_txt.Multiline == false) ClientSize = new Size(ClientSize.Width, _txt.Bottom + btnOk.Height + 9);
            TrySetDefaultButton();
        }

        protected override void OnLoad(EventArgs e) {
            // Centers on the owner's display area in screen coordinates before the base load runs.
            if (StartPosition == FormStartPosition.CenterParent && Owner != null)
                Bounds = Bounds.CenteredInside(Owner.RectangleToScreen(Owner.DisplayRectangle));
            base.OnLoad(e);
        }

        protected override void OnClosing(CancelEventArgs e) {
            if(DialogResult==DialogResult.None) MessageBox.Show("hi");
            // Only accepting results raise BeforeAccept; base.OnClosing then raises Closing with
            // the same arguments, so a Cancel set by a handler carries through.
            if (DialogResult == DialogResult.OK || DialogResult == DialogResult.Yes)
                if (BeforeAccept != null) BeforeAccept(this, e);
            base.OnClosing(e);
        }

        private void TextInputForm_FormClosing(object sender, FormClosingEventArgs e) {

        }
    }
}
