/*
 * A control with no text that is 200 pixels wide and 1 pixel high by default, giving a thin
 * horizontal bar.
 */
using System.Windows.Forms;
using SWF = System.Windows.Forms;

namespace Utility.Forms
{
    class LineShape : SWF.Control
    {
        public LineShape()
        {
            Text = "";
            Height = 1;
            Width = 200;
        }
    }
}
