using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Utility.Forms;

namespace WindowsTutorial
{
    /// <summary>
    /// The main menu: lists the lessons of the lesson list and opens the settings editor.
    /// </summary>
    internal class MainMenuForm : Form
    {
        internal readonly ListView lstLessons = new ListView();
        readonly FlowLayoutPanel pnlButtons = new FlowLayoutPanel();

        public MainMenuForm()
        {
            Text = "Windows Tutorial";
            ClientSize = new Size(560, 400);
            StartPosition = FormStartPosition.CenterScreen;
            lstLessons.Dock = DockStyle.Fill;
            lstLessons.View = View.Details;
            lstLessons.FullRowSelect = true;
            lstLessons.HideSelection = false;
            lstLessons.MultiSelect = false;
            lstLessons.Columns.Add("Number", 70);
            lstLessons.Columns.Add("Lesson", 300);
            lstLessons.Columns.Add("Topic", 160);
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.AutoSize = true;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            AddButton("Exit", (s, e) => Close());
            AddButton("Settings", (s, e) => EditSettings());
            Controls.Add(lstLessons);
            Controls.Add(pnlButtons);
        }

        Button AddButton(string text, EventHandler click)
        {
            var btn = new Button { Text = text, AutoSize = true, Name = "btn" + text };
            btn.Click += click;
            pnlButtons.Controls.Add(btn);
            return btn;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadLessons();
        }

        /// <summary>
        /// Fills the list from the lesson list file; a file that can't be read is reported and
        /// leaves the list empty.
        /// </summary>
        internal void LoadLessons()
        {
            lstLessons.Items.Clear();
            try
            {
                foreach (var lesson in LessonsDB.GetLessons())
                    lstLessons.Items.Add(new ListViewItem(new[] { lesson.Number, lesson.Name, lesson.Topic }) { Tag = lesson });
            }
            catch (Exception ex) when (ex is FormatException || ex is IOException)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Edits Config.App as the debugger's main configuration editor does (Shift shows the
        /// user-editable set), then applies the changes.
        /// </summary>
        void EditSettings()
        {
            Config.App.AppendFullPath = false;
            Attribute attr = new AdminEditableAttribute();
            if (ModifierKeys == Keys.Shift)
                attr = new UserEditableAttribute();
            using (var frm = new ObjectPropertyEditorForm
            {
                SelectedObject = Config.App,
                BrowseableAttributes = new AttributeCollection(attr),
                Size = new Size(650, 500)
            })
                frm.ShowDialog(this);
            Config.App.AppendFullPath = true;
            Config.ConfigUpdated();
            LoadLessons();
        }
    }
}
