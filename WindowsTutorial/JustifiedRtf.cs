/*
 * A rich text box that selects all its text and sets its paragraph alignment to Justify whenever
 * Text is set, then clears the selection.
 */
using Utility.Forms;

namespace WindowsTutorial
{
    public class JustifiedRtf : RichTextBoxEx
    {
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				SelectAll();
				ParagraphAlignment = ParagraphAlign.Justify;
				Select(0, 0);
			}
		}
    }
}
