namespace Utility.Forms
{
    partial class ObjectPropertyEditorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.prgMain = new System.Windows.Forms.PropertyGrid();
            this.mnuProp = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuResetValue = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuShowCategories = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowDescription = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowAdvanced = new System.Windows.Forms.ToolStripMenuItem();
            this.btnClose = new System.Windows.Forms.Button();
            this.mnuProp.SuspendLayout();
            this.SuspendLayout();
            // 
            // prgMain
            // 
            this.prgMain.ContextMenuStrip = this.mnuProp;
            this.prgMain.Location = new System.Drawing.Point(48, 23);
            this.prgMain.Name = "prgMain";
            this.prgMain.Size = new System.Drawing.Size(161, 210);
            this.prgMain.TabIndex = 0;
            this.prgMain.ToolbarVisible = false;
            // 
            // mnuProp
            // 
            this.mnuProp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuResetValue,
            this.toolStripMenuItem1,
            this.mnuShowCategories,
            this.mnuShowDescription,
            this.mnuShowAdvanced});
            this.mnuProp.Name = "mnuProp";
            this.mnuProp.Size = new System.Drawing.Size(205, 98);
            this.mnuProp.Opening += new System.ComponentModel.CancelEventHandler(this.mnuProp_Opening);
            // 
            // mnuResetValue
            // 
            this.mnuResetValue.Name = "mnuResetValue";
            this.mnuResetValue.Size = new System.Drawing.Size(204, 22);
            this.mnuResetValue.Text = "&Reset to Defalt Value";
            this.mnuResetValue.Click += new System.EventHandler(this.mnuResetValue_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(201, 6);
            // 
            // mnuShowCategories
            // 
            this.mnuShowCategories.CheckOnClick = true;
            this.mnuShowCategories.Name = "mnuShowCategories";
            this.mnuShowCategories.Size = new System.Drawing.Size(204, 22);
            this.mnuShowCategories.Text = "&Show Categories";
            this.mnuShowCategories.Click += new System.EventHandler(this.mnuShowCategories_Click);
            // 
            // mnuShowDescription
            // 
            this.mnuShowDescription.CheckOnClick = true;
            this.mnuShowDescription.Name = "mnuShowDescription";
            this.mnuShowDescription.Size = new System.Drawing.Size(204, 22);
            this.mnuShowDescription.Text = "Show &Description";
            this.mnuShowDescription.Click += new System.EventHandler(this.mnuShowDescription_Click);
            // 
            // mnuShowAdvanced
            // 
            this.mnuShowAdvanced.CheckOnClick = true;
            this.mnuShowAdvanced.Name = "mnuShowAdvanced";
            this.mnuShowAdvanced.Size = new System.Drawing.Size(204, 22);
            this.mnuShowAdvanced.Text = "Show &Advanced Settings";
            this.mnuShowAdvanced.Visible = false;
            this.mnuShowAdvanced.Click += new System.EventHandler(this.mnuShowAdvanced_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(12, 239);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(130, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ObjectPropertyEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(270, 312);
            this.Controls.Add(this.prgMain);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.Name = "ObjectPropertyEditorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Object Properties";
            this.mnuProp.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PropertyGrid prgMain;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.ContextMenuStrip mnuProp;
        private System.Windows.Forms.ToolStripMenuItem mnuResetValue;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuShowCategories;
        private System.Windows.Forms.ToolStripMenuItem mnuShowDescription;
        private System.Windows.Forms.ToolStripMenuItem mnuShowAdvanced;
       

    }
}
