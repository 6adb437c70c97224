/*
 * Shows text either in a resizable window or in a dialog laid out like a message box, using a
 * read-only multiline text box or a label, and can size the window to fit the text. Property
 * setters and Setup store state and call UpdateLayout, which places the optional icon, works out
 * the minimum and maximum client sizes, resizes to the measured text when the mode asks for it,
 * and then rebuilds or re-centres the button row. Layout is skipped until _loaded is set by OnLoad
 * or by ShowText/ShowDialog, and OnClosed clears it so a reused form lays out again. Clicks go
 * through Button_Click, which either sets DialogResult or raises CustomButtonClick. The static
 * Show overloads build a new form and always show it modally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Utility.Forms
{
    public partial class TextDisplayForm : Form
    {
        /// <summary>
        /// Both sentinels are negative, so they cannot clash with the MessageBoxButtons members and
        /// LayoutButtons can tell them apart. ShowCloseButton gives a single OK button labelled
        /// "Cl&amp;ose", and ShowNoButtons gives no standard buttons.
        /// </summary>
        public const MessageBoxButtons ShowCloseButton = (MessageBoxButtons)(-2);
        public const MessageBoxButtons ShowNoButtons = (MessageBoxButtons)(-1);
        private const int MAX_WIDTH = 800;

        public event EventHandler<DialogButtonClickEventArgs> CustomButtonClick;

        private MessageBoxIcon _dialogIconType = MessageBoxIcon.None;
        /// <summary>
        /// The default is the Close sentinel, so a form built directly shows one Close button
        /// unless Buttons is set.
        /// </summary>
        private MessageBoxButtons _buttons = ShowCloseButton;
        private MessageBoxDefaultButton _defaultButton = MessageBoxDefaultButton.Button1;
        private bool _showCopyButton = true;
        /// <summary>
        /// False until the first layout in OnLoad or ShowText/ShowDialog, and reset by OnClosed.
        /// While it is false, the plain UpdateLayout() calls from the setters do nothing, so
        /// setting several properties before showing costs one layout.
        /// </summary>
        private bool _loaded = false;
        /// <summary>
        /// Holds per-DialogResult caption overrides read by the indexer. Setup can replace it with
        /// the caller's own dictionary, and later SetButtonText calls then write into that
        /// dictionary.
        /// </summary>
        private IDictionary<DialogResult, string> _buttonTextMap = new Dictionary<DialogResult, string>();

        public TextDisplayForm()
        {
            InitializeComponent();

            // Stretches the button panel to the client width and pins it to the bottom edge. From
            // there its Bottom/Left/Right anchors keep it in place when the window resizes.
            pnlButtons.Width = ClientSize.Width;
            pnlButtons.Top = ClientSize.Height - pnlButtons.Height;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Clears any selection and puts the caret at the start, so the text does not show up
            // selected when the box gets focus.
            txtMain.Select(0, 0);
            // ShowText and ShowDialog already set _loaded after a forced layout, so this branch
            // only runs for forms shown through the plain Form.Show/ShowDialog.
            if (!_loaded)
            {
                _loaded = true;
                UpdateLayout();
            }

            // Focus and centring run after layout so they see the final button set and window
            // size.
            FocusDefaultButton();
            CheckStartPosition();
            base.OnLoad(e);
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            // An empty text box clears the clipboard instead of copying, because Clipboard.SetText
            // does not accept an empty string.
            if (txtMain.Text.Length == 0)
                Clipboard.Clear();
            else
                Clipboard.SetText(txtMain.Text);
        }

        public string DisplayText
        {
            get { return txtMain.Text; }
            // Setting the text relays out, so in auto-size modes the window grows or shrinks to
            // fit the new text once the form is loaded.
            set
            {
                txtMain.Text = value;
                UpdateLayout();
            }
        }

        public BorderStyle TextBorder
        {
            get { return txtMain.BorderStyle; }
            set
            {
                txtMain.BorderStyle = value;
                // Applied to both display controls, so switching Mode later keeps the same border.
                lblMain.BorderStyle = value;
                UpdateLayout();
            }
        }

        public MessageBoxButtons Buttons
        {
            get { return _buttons; }
            set
            {
                _buttons = value;
                // A button change marks the row stale (_buttonsOkay = false), so the next layout
                // rebuilds it instead of only re-centring.
                ButtonsChanged();
            }
        }

        public Size ButtonSize
        {
            get { return btnCopy.Size; }
            set
            {
                // btnCopy's size is the template every generated button copies in CreateButton, so
                // this resizes all of them on the next rebuild.
                btnCopy.Size = value;
                ButtonsChanged();
            }
        }

        public TextDisplayMode Mode
        {
            get { return _mode; }
            set
            {
                _mode = value;
                UpdateLayout();
            }
        }

        /// <summary>
        /// The tag becomes CustomDialogResult and the event's Tag when this button is clicked;
        /// without a tag the button text is used.
        /// </summary>
        public void AddButton(string text, object tag)
        {
            var b = AddButton(text);
            b.Tag = tag;
        }
        public void AddButton(string text, EventHandler onClick)
        {
            var b = AddButton(text);
            // This handler is attached after Button_Click, so it runs after CustomButtonClick has
            // been raised and after any close from CloseOnCustomButtonClick.
            b.Click += onClick;
        }
        public Button AddButton(string text)
        {
            // DialogResult.None marks the button as custom. Button_Click identifies it through
            // _customButtons, not through this value.
            var b = CreateButton(DialogResult.None);
            b.Text = text;
            // CreateButton already checked the width against the "&None" caption, so this checks
            // it again for the real text.
            VerifyButtonWidth(b);
            _customButtons.Add(b);
            ButtonsChanged();
            return b;
        }

        private void ButtonsChanged()
        {
            _buttonsOkay = false;
            UpdateLayout();
        }

        public void SetButtonText(DialogResult dr, string text) { this[dr] = text; }
        public string GetButtonText(DialogResult dr) { return this[dr]; }
        public void UseDefaultButtonText(DialogResult dr) { this[dr] = null; }

        /// <summary>
        /// Without an override the caption is "&amp;" plus the enum name, so DialogResult.Retry
        /// shows as "&amp;Retry" with R as its access key. Setting null removes the override and
        /// brings the default back.
        /// </summary>
        public string this[DialogResult dr]
        {
            get
            {
                if (_buttonTextMap.ContainsKey(dr))
                    return _buttonTextMap[dr];
                else
                    return "&" + dr.ToString();
            }
            set
            {
                if (_buttonTextMap.ContainsKey(dr))
                {
                    if (value == null)
                        _buttonTextMap.Remove(dr);
                    else
                        _buttonTextMap[dr] = value;
                }
                else if (value != null)
                    _buttonTextMap.Add(dr, value);

                // Runs on every set, including a null set for a key that had no override, so the
                // row is rebuilt even when no caption changed.
                ButtonsChanged();
            }
        }

        public bool ShowCopyButton
        {
            get { return _showCopyButton; }
            set
            {
                _showCopyButton = value;
                ButtonsChanged();
            }
        }

        /// <summary>
        /// Set only for custom buttons, to the clicked button's Tag or its Text. Standard buttons
        /// leave it unchanged.
        /// </summary>
        public object CustomDialogResult { get; private set; }

        public bool CloseOnCustomButtonClick { get; set; }

        public MessageBoxIcon DialogIcon
        {
            get { return _dialogIconType; }
            set
            {
                _dialogIconType = value;
                UpdateLayout();
            }
        }

        private Size _internalMinSize = Size.Empty, _internalMaxSize = Size.Empty;
        private bool _buttonsOkay = false;
        private TextDisplayMode _mode = TextDisplayMode.AutoSizeTextBox;

        /// <summary>
        /// Shows the lblTextSize overlay, which marks the area the text measurement produced. It is
        /// repositioned on every auto-size layout and drawn by lblTextSize_Paint.
        /// </summary>
        public void DebugAutosize()
        {
            lblTextSize.Visible = true;
        }

        /// <summary>
        /// Turns the internal minimum client size into a window size by adding the border and
        /// caption difference (Size - ClientSize), then combines it with the caller's base minimum
        /// through AtLeast.
        /// </summary>
        public override Size MinimumSize
        {
            get
            {
                return base.MinimumSize.AtLeast(_internalMinSize + Size - ClientSize);
            }
            set
            {
                base.MinimumSize = value;
            }
        }

        /// <summary>
        /// Holds only buttons added through AddButton. Button_Click uses it to tell custom buttons
        /// from the generated DialogResult buttons.
        /// </summary>
        private HashSet<Control> _customButtons = new HashSet<Control>();
        
        public void SetupLikeMsgBox()
        {
            // The label mode plus a fixed border and no minimize/maximize box gives message-box
            // behaviour. The 10-pixel margins and the icon at (25, 25) widen the spacing that the
            // layout arithmetic adds up.
            Mode = TextDisplayMode.AutoSizeLabel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            picIcon.Location = new Point(25, 25);
            lblMain.Margin = txtMain.Margin = new Padding(10);
            
            UpdateLayout();
        }

        public void ShowText(IWin32Window owner, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Setup(text, title, buttons, icon, MessageBoxDefaultButton.Button1);
            // Forcing the layout before Show lets the window open at its final size. Setting
            // _loaded afterwards stops OnLoad from doing the same work again.
            UpdateLayout(force: true);
            _loaded = true;

            // Modeless: ShowCore returns DialogResult.OK at once, so the user's choice is only
            // available later through DialogResult or CustomButtonClick.
            this.ShowCore(owner, showDialog: false);
        }
        public DialogResult ShowDialog(IWin32Window owner, string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Setup(text, title, buttons, icon, MessageBoxDefaultButton.Button1);
            UpdateLayout(force: true);
            _loaded = true;

            return this.ShowCore(owner, showDialog: true);
        }

        protected void CheckStartPosition()
        {
            if (StartPosition == FormStartPosition.CenterParent && Owner != null)
                FormHelper.CenterInside(this, Owner);
        }

        private void UpdateLayout()
        {
            UpdateLayout(false);
        }
        private void UpdateLayout(bool force)
        {
            // Calls from setters before the first show are ignored here, and OnLoad or the Show
            // methods do the pending layout later.
            if (!(_loaded || force))
                return;

            // The mode is read as flags: the Label bit chooses lblMain over txtMain, and the
            // AutoSize bit lets the window resize to the text.
            var isLabel = (_mode & TextDisplayMode.Label) != 0;
            var isSizable = (_mode & TextDisplayMode.AutoSize) != 0;

            var ctrl = isLabel ? lblMain : (Control)txtMain;
            // The label always mirrors the text box, which stays the single source of DisplayText
            // in both modes.
            lblMain.Text = txtMain.Text;

            if (_dialogIconType == MessageBoxIcon.None)
            {
                // With no icon, the text control takes the icon's place at the top-left.
                ctrl.Location = picIcon.Location;
                picIcon.Visible = false;
            }
            else
            {
                var icon = TranslateIcon(_dialogIconType);

                picIcon.Image = icon.ToBitmap();
                picIcon.Size = icon.Size;
                picIcon.Visible = true;

                // The text starts right of the icon, with both margins between them. Its top
                // aligns with the icon's top edge once the margins are allowed for.
                ctrl.Left = picIcon.Right + picIcon.Margin.Right + ctrl.Margin.Left;
                ctrl.Top = picIcon.Top - picIcon.Margin.Top + ctrl.Margin.Top;
            }

            // account for buttons
            var btnW = 3 * (btnCopy.Width + btnCopy.Margin.Horizontal);
            // Minimum height: the icon's bottom, plus the larger bottom margin, plus the button
            // panel. With the designer values that is 56 + 4 + 39 = 99.
            var btnH = picIcon.Bottom + Math.Max(picIcon.Margin.Bottom, ctrl.Margin.Bottom) + pnlButtons.Height;

            _internalMinSize = new Size(btnW, btnH);
            // The maximum is 800 pixels wide and 80% of the working-area height of the screen the
            // form is on, so 832 for a 1040-pixel working area.
            _internalMaxSize = new Size(MAX_WIDTH, (int)(Screen.GetWorkingArea(this).Height * 0.8));

            // account for resizing window
            if (isSizable)
            {
                var cs = CalcRequiredSize(ctrl);
                // The size is only assigned when it changed, so no Resize event and re-centring
                // happens without a need.
                if (cs != ClientSize)
                {
                    ClientSize = cs;
                }
            }

            // The text control fills the space to the right edge minus its margin and down to the
            // button panel. Math.Max keeps both values at zero or above when the window is smaller
            // than the offsets.
            ctrl.Width = Math.Max(0, ClientSize.Width - ctrl.Left - ctrl.Margin.Right);
            ctrl.Height = Math.Max(0, pnlButtons.Top - ctrl.Top);

            lblMain.Visible = isLabel;
            txtMain.Visible = !isLabel;

            // A full rebuild happens only after a button change. Otherwise the buttons that exist
            // are only re-centred for the new width.
            if (_buttonsOkay)
                CenterButtons();
            else
            {
                LayoutButtons();
                _buttonsOkay = true;
            }
            // Keeps the debug overlay above the text control it marks.
            lblTextSize.BringToFront();
        }

        private Size CalcRequiredSize(Control canvas)
        {
            // The wrapper is everything around the text area: the control's own border (Size -
            // ClientSize), its offset and margin, and the button panel below it.
            var wrapper = canvas.Size - canvas.ClientSize;
            wrapper.Height += canvas.Top + canvas.Margin.Bottom + pnlButtons.Height;
            wrapper.Width += canvas.Left + canvas.Margin.Right;
            // vertical ScrollBar
            if (canvas is TextBox)
                wrapper.Width += 20;

            // The text is measured only within the space left inside the maximum size after the
            // wrapper is taken off, so wrapping happens at that width.
            var canvasSize = ControlHelper.GetTextAutoSize(_internalMaxSize - wrapper, canvas);

            lblTextSize.Location = canvas.Location;
            // The debug overlay gets the raw measured text box before the wrapper is added.
            lblTextSize.Size = canvasSize;
            
            canvasSize += wrapper;
            // Adding the wrapper back turns the text size into a client size, which Bounded then
            // fits between the internal minimum and maximum.
            return canvasSize.Bounded(_internalMinSize, _internalMaxSize);
        }

        private void LayoutButtons()
        {
            // Starts as a single OK button, so OK, ShowCloseButton and any value not listed all
            // end up with one OK button.
            DialogResult[] dialogResults = { DialogResult.OK };
            switch (_buttons)
            {
                case ShowNoButtons:
                    dialogResults = new DialogResult[0]; break;

                case ShowCloseButton: break;

                case MessageBoxButtons.AbortRetryIgnore:
                    dialogResults = new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.OK: break;
                case MessageBoxButtons.OKCancel:
                    dialogResults = new[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.RetryCancel:
                    dialogResults = new[] { DialogResult.Retry, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo:
                    dialogResults = new[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.YesNoCancel:
                    dialogResults = new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
            }

            var newButtons = new Button[dialogResults.Length];
            for (int i = 0; i < dialogResults.Length; i++)
            {
                newButtons[i] = CreateButton(dialogResults[i]);
                // Only the Close sentinel relabels its OK button. Its DialogResult stays OK.
                if (dialogResults[i] == DialogResult.OK && _buttons == ShowCloseButton)
                    newButtons[i].Text = "Cl&ose";
            }

            pnlButtons.SuspendLayout();
            // Removes the previous generated buttons and btnCopy before adding the new set. The
            // panel's order decides both the left-to-right position and the index
            // FocusDefaultButton uses.
            pnlButtons.Controls.Clear();
            pnlButtons.Controls.AddRange(newButtons);
            // Custom buttons come after the standard ones, and the copy button, when shown, comes
            // last.
            pnlButtons.Controls.AddRange(_customButtons.ToArray());
            if (ShowCopyButton)
                pnlButtons.Controls.Add(btnCopy);

            CenterButtons();
            pnlButtons.ResumeLayout();
        }

        private Button CreateButton(DialogResult dr)
        {
            var b = new Button();
            b.DialogResult = dr;
            b.Text = GetButtonText(dr);
            // Copies btnCopy's size so all buttons match; VerifyButtonWidth then widens this one
            // if its caption needs more room.
            b.Size = btnCopy.Size;
            VerifyButtonWidth(b);
            b.Visible = true;
            b.Anchor = AnchorStyles.None;

            // Every generated and custom button goes through Button_Click, which decides from
            // _customButtons how to handle it.
            b.Click += Button_Click;
            return b;
        }

        private void VerifyButtonWidth(Button b)
        {
            var reqSz = TextRenderer.MeasureText(b.Text, b.Font);
            // Adds 30 pixels of padding to the measured text. The width is only ever increased, so
            // "&Cancel" measuring about 50 gives 80, and a 90-pixel button stays 90.
            reqSz.Width += 30;
            if (b.Width < reqSz.Width)
                b.Width = reqSz.Width;
        }

        private void FocusDefaultButton()
        {
            // Maps Button1–Button3 to 1-based positions in the panel's control order. Any other
            // value uses its raw number as the position.
            int defaultIndex = 0;
            switch (_defaultButton)
            {
                case MessageBoxDefaultButton.Button1:
                    defaultIndex = 1;
                    break;
                case MessageBoxDefaultButton.Button2:
                    defaultIndex = 2;
                    break;
                case MessageBoxDefaultButton.Button3:
                    defaultIndex = 3;
                    break;
                default:
                    defaultIndex = (int)_defaultButton;
                    break;
            }

            var ctrls = pnlButtons.Controls;
            defaultIndex--; // convert to zero-based indexing
            // A position past the last control leaves focus as it is. With YesNoCancel and
            // Button2, index 1 picks "No".
            if (defaultIndex < ctrls.Count)
                ActiveControl = ctrls[defaultIndex];
        }

        private void CenterButtons()
        {
            int width = 0;
            foreach (Control c in pnlButtons.Controls)
                width += c.Width + c.Margin.Horizontal;
            // Total row width plus the panel's side padding. For three 90-pixel buttons with
            // 4-pixel margins that is 294 + 16 = 310.
            int preferredWidth = width + pnlButtons.Padding.Horizontal;

            // Raises the internal minimum width to the row width, so MinimumSize cannot let the
            // window shrink until buttons overlap.
            _internalMinSize.Width = _internalMinSize.Width.Bounded(preferredWidth, int.MaxValue);
            if (ClientSize.Width < preferredWidth)
            {
                // Widening the client once loaded raises Resize, and TextDisplayForm_Resize calls
                // CenterButtons again at the new width. That is why this call returns early
                // instead of positioning against the old panel width.
                ClientSize = new Size(preferredWidth, ClientSize.Height);
                if (_loaded)
                    return;
            }

            // Starting x that centres the row inside the padding. A 676-pixel panel with a
            // 294-pixel row gives (676 - 16 - 294) / 2 + 8 = 191.
            int lx = (pnlButtons.ClientSize.Width - pnlButtons.Padding.Horizontal - width) / 2 + pnlButtons.Padding.Left;
            var my = pnlButtons.ClientSize.Height;
            foreach (Control c in pnlButtons.Controls)
            {
                c.Left = lx + c.Margin.Left;
                lx += c.Width + c.Margin.Horizontal;
                // Each control is centred vertically in the panel on its own, so buttons of
                // different heights share one centre line.
                c.Top = (my - c.Height) / 2;
            }
        }

        private void OnCustomButtonClick(Control c) 
        {
            // Uses the Tag when there is one, otherwise the caption, and passes the same value to
            // the event handlers.
            CustomDialogResult = c.Tag ?? c.Text;
            CustomButtonClick?.Invoke(this, new DialogButtonClickEventArgs(c.Tag ?? c.Text));
        }

        private void Button_Click(object sender, EventArgs e)
        {
            var ctrl = sender as Control;
            // Custom buttons raise the event and close only when CloseOnCustomButtonClick is set.
            // Generated buttons always close and report their DialogResult.
            if (_customButtons.Contains(ctrl))
            {
                OnCustomButtonClick(ctrl);

                if (CloseOnCustomButtonClick)
                    Close();
            }
            else
            {
                // Generated buttons are the only other controls wired to this handler, so the cast
                // to Button holds.
                DialogResult = (sender as Button).DialogResult;
                Close();
            }
        }

        private void TextForm_KeyDown(object sender, KeyEventArgs e)
        {
            // msgbox
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        private Icon TranslateIcon(MessageBoxIcon iconType)
        {
            // Information, Error/Stop and Warning share their values with Asterisk, Hand and
            // Exclamation, so these four cases cover those names as well.
            switch (iconType)
            {
                case MessageBoxIcon.Asterisk: return SystemIcons.Information;
                case MessageBoxIcon.Hand: return SystemIcons.Error;
                case MessageBoxIcon.Exclamation: return SystemIcons.Exclamation;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                default: return null;
            }
        }

        private void Setup(
                string text, 
                string caption, 
                MessageBoxButtons buttons, 
                MessageBoxIcon icon, 
                MessageBoxDefaultButton defaultButton) 
        {
            Setup(text, caption, buttons, icon, defaultButton, null, null, null);
        }
        private void Setup(
                string text, 
                string caption, 
                MessageBoxButtons buttons, 
                MessageBoxIcon icon, 
                MessageBoxDefaultButton defaultButton,
                IDictionary<DialogResult, string> buttonTextMap,
                IEnumerable<string> customButtons,
                EventHandler<DialogButtonClickEventArgs> onCustomButtonClick) 
        {
            // DisplayText and DialogIcon go through their setters, while the buttons are written
            // to the fields directly with _buttonsOkay cleared, so the next layout rebuilds the
            // row.
            Text = caption;
            DisplayText = text;
            DialogIcon = icon;

            _buttons = buttons;
            _buttonsOkay = false;
            _defaultButton = defaultButton;
            if (buttonTextMap != null)
                _buttonTextMap = buttonTextMap;

            if (customButtons != null)
                foreach (var buttonText in customButtons)
                    AddButton(buttonText);

            // The handler is added, not assigned, so handlers already subscribed still run.
            if (onCustomButtonClick != null)
                CustomButtonClick += onCustomButtonClick;
        }

        private DialogResult ShowCore(IWin32Window owner, bool showDialog)
        {
            if (showDialog)
            {
                if (owner == null)
                    return base.ShowDialog();
                else
                    return base.ShowDialog(owner);
            }
            else
            {
                if (owner == null)
                    base.Show();
                else
                    base.Show(owner);

                // A modeless show has no result yet, so OK is returned no matter what the user
                // does later.
                return DialogResult.OK;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // to cause Layout recalc, because the form may be reused
            _loaded = false;
            base.OnClosed(e);
        }

        #region Static Methods

        private static DialogResult ShowCore(
                IWin32Window owner,
                string text,
                string caption,
                MessageBoxButtons buttons,
                MessageBoxIcon icon,
                MessageBoxDefaultButton defaultButton)
        {
            return ShowCore(owner, text, caption, buttons, icon, defaultButton, null, null, null);
        }
        private static DialogResult ShowCore(
                IWin32Window owner,
                string text,
                string caption,
                MessageBoxButtons buttons,
                MessageBoxIcon icon,
                MessageBoxDefaultButton defaultButton,
                IDictionary<DialogResult, string> buttonTextMap,
                IEnumerable<string> customButtons,
                EventHandler<DialogButtonClickEventArgs> onCustomButtonClick)
        {
            // Each static call builds a new form and always shows it modally.
            var dlg = new TextDisplayForm();
            dlg.Setup(text, caption, buttons, icon, defaultButton, buttonTextMap, customButtons, onCustomButtonClick);
            return dlg.ShowCore(owner, showDialog: true);
        }

        public static DialogResult Show(string text)
        {
            return ShowCore(null, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }
        public static DialogResult Show(IWin32Window owner, string text)
        {
            return ShowCore(owner, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption)
        {
            return ShowCore(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return ShowCore(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return ShowCore(null, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
        {
            return ShowCore(owner, text, caption, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowCore(null, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowCore(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return ShowCore(null, text, caption, buttons, icon, defaultButton);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return ShowCore(owner, text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, IDictionary<DialogResult, string> buttonTextMap)
        {
            return ShowCore(null, text, caption, buttons, icon, defaultButton, buttonTextMap, null, null);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, IDictionary<DialogResult, string> buttonTextMap)
        {
            return ShowCore(owner, text, caption, buttons, icon, defaultButton, buttonTextMap, null, null);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, IEnumerable<string> customButtons, EventHandler<DialogButtonClickEventArgs> onCustomButtonClick)
        {
            return ShowCore(null, text, caption, buttons, icon, defaultButton, null, customButtons, onCustomButtonClick);
        }
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, IEnumerable<string> customButtons, EventHandler<DialogButtonClickEventArgs> onCustomButtonClick)
        {
            return ShowCore(owner, text, caption, buttons, icon, defaultButton, null, customButtons, onCustomButtonClick);
        }

        #endregion

        private void txtMain_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects all text in the read-only box.
            if (e.KeyCode == Keys.A && e.Control)
                txtMain.SelectAll();
        }

        private void TextDisplayForm_Resize(object sender, EventArgs e)
        {
            // Re-centres the buttons on every resize after load, including resizes made by
            // CenterButtons itself.
            if (_loaded)
                CenterButtons();
        }

        /// <summary>
        /// Carries the clicked custom button's Tag, or its text when it has no Tag.
        /// </summary>
        public class DialogButtonClickEventArgs : EventArgs
        {
            public DialogButtonClickEventArgs(object tag)
            {
                Tag = tag;
            }

            public object Tag { get; private set; }
        }

        private void lblTextSize_Click(object sender, EventArgs e)
        {
            lblTextSize.Visible = false; // hide for two seconds
            // Hides the debug overlay for 2000 ms so the text under it can be seen, then
            // SetTimeout shows it again.
            this.SetTimeout(2000, () => lblTextSize.Visible = true);
        }

        private void lblTextSize_Paint(object sender, PaintEventArgs e)
        {
            using (var pen = new Pen(Color.Red, 1))
            {
                pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                // An inset pen keeps the 1-pixel outline inside the client rectangle, so all four
                // edges are visible.
                e.Graphics.DrawRectangle(pen, lblTextSize.ClientRectangle);
            }
            // Draws the text with the label's font into the measured box, so a mismatch between
            // measuring and real drawing shows up as text spilling past the red outline.
            ControlHelper.DrawTextAutoSize(lblTextSize.ClientSize, DisplayText, lblMain.Font, e.Graphics, SystemColors.ControlText, Color.Transparent);
        }
    }
}
