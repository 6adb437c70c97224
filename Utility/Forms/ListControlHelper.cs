/*
 * Sets a list control's text by item lookup or direct assignment, returning false instead of
 * throwing when either step fails.
 */
using System.Windows.Forms;

namespace Utility.Forms
{
    internal static class ListControlHelper
    {
        /// <summary>
        /// Set the text/selectedindex from a <c>ComboBox</c>.
        /// </summary>
        public static bool SafeSelect(this ListControl c, string text, bool selectNoneOnError)
        {
            try
            {
                // An editable combo box that already has a selection is matched exactly, ignoring
                // case; with no match, index -1 clears the selection and the text is assigned
                // below.
                if (c is ComboBox && ((c as ComboBox).DropDownStyle == ComboBoxStyle.DropDown) && c.SelectedIndex != -1)
                {
                    ComboBox cmb = c as ComboBox;
                    int index = cmb.FindStringExact(text);
                    cmb.SelectedIndex = index;
                    if (index != -1) return true;
                }
                c.Text = text;
                return true;
            }
            catch
            {
                return false;
            }
        }


    }
}
