using System.Drawing;
using System.Windows.Forms;

namespace Utility.Forms
{
    /// <summary>
    /// The dialog that InputBox shows: a prompt, a text box and a row of buttons that InputBox
    /// adds its own buttons to.
    /// </summary>
    public class InputBoxForm : Form
    {
        internal Label lblPrompt;
        internal TextBox txtInput;
        internal Button btnOk, btnCancel, btnBrowse, btnReset;
        internal ToolTip toolTip;

        public InputBoxForm()
        {
            toolTip = new ToolTip();
            lblPrompt = new Label { AutoSize = true, Dock = DockStyle.Top, Padding = new Padding(6), MaximumSize = new Size(400, 0) };
            txtInput = new TextBox { Dock = DockStyle.Top };
            btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
            btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            btnBrowse = new Button { Text = "Browse...", AutoSize = true, Visible = false };
            btnReset = new Button { Text = "Reset", AutoSize = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btnCancel, btnOk, btnReset, btnBrowse });
            Controls.Add(txtInput);
            Controls.Add(lblPrompt);
            Controls.Add(buttons);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 120);
        }
    }
}
