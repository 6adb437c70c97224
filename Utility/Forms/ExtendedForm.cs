/*
 * Form base in which ActivateWhenShown (true by default) drives ShowWithoutActivation, so setting
 * it to false shows the window without taking focus; it also exposes DoubleBuffered publicly.
 */
using System.Windows.Forms;

namespace Utility.Forms {
    [System.ComponentModel.DesignerCategory("code")]
    class ExtendedForm : Form {
        public ExtendedForm() {
            ActivateWhenShown = true;
        }
        public bool ActivateWhenShown { get; set; }
        public bool IsDoubleBuffered {
            get { return this.DoubleBuffered; }
            set { this.DoubleBuffered = value; }
        }
        protected override bool ShowWithoutActivation {
            get { return !ActivateWhenShown; }
        }
    }
}
