using System;
using System.Windows.Forms;
using Utility;
using Utility.Forms;

namespace WindowsTutorial
{
    /// <summary>
    /// Tells the user about a script error: the line it happened on, its message and the parser's
    /// full error information, in a window over the given owner from which it can be copied.
    /// </summary>
    public class BugReporter
    {
        private readonly Form _owner;

        public BugReporter(Form owner)
        {
            _owner = owner;
        }

        public void DisplayError(ScriptParser parser)
        {
            ScriptException error = parser.LastError;
            if (error == null)
                return;

            // A compile error, or one with no known line, has no line reference (-1).
            string where = "The script stopped with an error";
            if (error.InternalLineRef >= 0)
                where += " on line {0} of {1}".Fmt(parser.GetSourceLineFromLineRef(error.InternalLineRef),
                    parser.GetFileFromLineRef(error.InternalLineRef));

            string details;
            try
            {
                details = parser.GetFullErrorInfo();
            }
            catch (Exception ex)
            {
                details = "(The full error information is not available: " + ex.Message + ")";
            }

            string text = where + ":\r\n" + error.Message + "\r\n\r\n" + details;
            using (var form = new TextDisplayForm())
                form.ShowDialog(_owner, text, "Script Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
