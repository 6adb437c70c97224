/*
 * ExtendedForm subclass that turns on double buffering when constructed.
 */
using System.Windows.Forms;

namespace Utility.Forms {
    [System.ComponentModel.DesignerCategory("code")]
    class DoubleBufferedForm : ExtendedForm {
        public DoubleBufferedForm() {
            DoubleBuffered = true;
        }
    }
}
