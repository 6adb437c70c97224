using System.Windows.Forms;
using Utility.Forms;

namespace WindowsTutorial
{
	/// <summary>
	/// The message box of a lesson: a <see cref="GlassMessageBox"/> that stays on top of the
	/// windows being taught. Its own type lets the script engine recognise it and let the user's
	/// input through to it while other input is blocked.
	/// </summary>
	internal class TutorialMessageBox : GlassMessageBox
	{
		public TutorialMessageBox()
		{
			TopMost = true;
			ShowInTaskbar = false;
		}

		/// <summary>
		/// Shows a modal message box with the text, caption, buttons and icon, the first button
		/// being the default, and returns the button clicked.
		/// </summary>
		public static new DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			using (var msgBox = new TutorialMessageBox())
			{
				msgBox.SetupForShow(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
				return msgBox.ShowDialog();
			}
		}
	}
}
