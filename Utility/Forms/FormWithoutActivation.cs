/*
 * ExtendedForm whose parameterless constructor shows it without activation. Unless allowUserClicks
 * is set, CreateParams also adds the Win32 no-activate and tool-window extended styles, so clicks
 * do not activate it and it stays off the taskbar.
 */
using System.Windows.Forms;

namespace Utility.Forms {
    [System.ComponentModel.DesignerCategory("code")]
    class FormWithoutActivation : ExtendedForm {
        bool _allowUserClicks = false;
        public FormWithoutActivation() {
            ActivateWhenShown = false;
        }

        public FormWithoutActivation(bool activateWhenShown, bool allowUserClicks) {
            ActivateWhenShown = activateWhenShown;
            _allowUserClicks = allowUserClicks;
        }

        protected override CreateParams CreateParams {
            get {
                var cp = base.CreateParams;
                if (!_allowUserClicks) cp.ExStyle |= 0x8000000 /* WS_EX_NOACTIVATE */ | 0x80 /* WS_EX_TOOLWINDOW */;
                return cp;
            }
        }
    }
}
