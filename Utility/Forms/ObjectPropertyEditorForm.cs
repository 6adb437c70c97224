/*
 * Shows an object in a PropertyGrid by wrapping it in an ObjectPropertyFilter and giving the
 * filter to the grid, so the grid reads its properties through the filter. Nothing reaches the
 * grid until the form is shown: OnShown, SelectedObject changes and the filter's Changed event all
 * go through UpdateValue, which returns early before then. The advanced toggle adds or removes a
 * filter keyed on AdvancedUsersOnlyAttribute, and the title follows the object's type name unless
 * Text is set explicitly.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using Utility;

namespace Utility.Forms
{
    public partial class ObjectPropertyEditorForm : Form
    {
        IPropertyFilter HideAdvanced = new HidePropsByAttributeFilter(AdvancedUsersOnlyAttribute.Default);

        bool _autoText;
        bool _shown = false;
        object _value = null;
        
        public ObjectPropertyEditorForm()
        {
            InitializeComponent();
            prgMain.Dock = DockStyle.Fill;
            btnClose.Dock = DockStyle.Bottom;
            // The grid is brought to the front so it docks after the bottom-docked button and
            // fills the space above it.
            prgMain.BringToFront();
            Filter = new ObjectPropertyFilter();
            // Subscribed before the filter is first changed; any Changed raised now ends in
            // UpdateValue, which returns early because _shown is still false.
            Filter.Changed += this.Filter_Changed;
            // With the menu unchecked and the filter empty, this adds HideAdvanced, so advanced
            // properties start hidden.
            UpdateAdvancedUi();
            // InitializeComponent assigns Text through the override, which clears _autoText, so it
            // is restored here.
            _autoText = true;
            SplitterPercent = 25;
            DescriptionLines = 4;
        }
        void UpdateAdvancedUi()
        {
            // Acts only when the check mark and the filter disagree: checked with HideAdvanced
            // present removes it, unchecked with it absent adds it.
            if(mnuShowAdvanced.Checked == Filter.Contains(HideAdvanced))
            {
                if(mnuShowAdvanced.Checked) Filter.Remove(HideAdvanced);
                else Filter.Add(HideAdvanced);
            }
        }
        public bool AllowShowAdvanced
        {
            get{ return mnuShowAdvanced.Visible; } 
            set { mnuShowAdvanced.Visible = value; }
        }

        public ObjectPropertyFilter Filter { get; set; }
        public int SplitterPercent { get; set; }
        public int DescriptionLines { get; set; }

        public object SelectedObject
        {
            get
            {
                return _value;
            }
            set
            {
                // Reference comparison, so assigning the same object again does not refresh the
                // grid.
                if (_value != value)
                {
                    _value = value;
                    UpdateValue();
                }
            }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                // An explicit title turns off automatic titles; UpdateValue writes base.Text so
                // this flag stays as it is.
                _autoText = false;
            }
        }

        public AttributeCollection BrowseableAttributes
        {
            get { return prgMain.BrowsableAttributes; }
            set { prgMain.BrowsableAttributes = value; }
        }

        private void mnuProp_Opening(object sender, CancelEventArgs e)
        {
            // Check marks are read back from the grid each time the menu opens, and Reset is
            // enabled only when a selected property's descriptor says it can be reset.
            this.mnuShowCategories.Checked = prgMain.PropertySort == PropertySort.CategorizedAlphabetical;
            this.mnuShowDescription.Checked = prgMain.HelpVisible;
            if (prgMain.SelectedGridItem != null && prgMain.SelectedGridItem.PropertyDescriptor != null)
                this.mnuResetValue.Enabled = prgMain.SelectedGridItem.PropertyDescriptor.CanResetValue(prgMain.SelectedObject);
            else
                this.mnuResetValue.Enabled = false;
        }

        private void mnuResetValue_Click(object sender, EventArgs e)
        {
            if (prgMain.SelectedGridItem != null) prgMain.ResetSelectedProperty();
        }

        private void mnuShowCategories_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already toggled Checked before Click fires, so the new state is
            // read here.
            if (mnuShowCategories.Checked) prgMain.PropertySort = PropertySort.CategorizedAlphabetical;
            else prgMain.PropertySort = PropertySort.Alphabetical;
        }

        private void mnuShowDescription_Click(object sender, EventArgs e)
        {
            prgMain.HelpVisible = mnuShowDescription.Checked;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // _shown is set before UpdateValue so the pending object is pushed to the grid;
            // splitter and description sizes are applied after it.
            _shown = true;
            UpdateValue();
            UpdateUi();
        }

        void UpdateUi()
        {        
            PropertyGridHelper.MoveSplitterPercent(this.prgMain, SplitterPercent, null);
            PropertyGridHelper.ResizeDescriptionArea(this.prgMain, DescriptionLines);
        }

        private void UpdateValue()
        {
            if (!_shown) return;
            if (_value == null)
            {
                prgMain.SelectedObject = null;
                if (_autoText) base.Text = "Object Properties";
            }
            else
            {
                // The filter gets the object before it becomes the grid's object, so the grid
                // reads properties through it.
                this.Filter.SelectedObject = _value;
                prgMain.SelectedObject = this.Filter;
                prgMain.Refresh();
                // For example a System.Drawing.Point value gives the title "Point Properties".
                if (_autoText) base.Text = _value.GetType().Name + " Properties";
            }
        }

        private void Filter_Changed(object sender, EventArgs e)
        {
            UpdateValue();
        }

        private void mnuShowAdvanced_Click(object sender, EventArgs e)
        {
            UpdateAdvancedUi();
        }
    }

    /// <summary>
    /// Modal type editor that opens a new ObjectPropertyEditorForm on the value through the host's
    /// editor service.
    /// </summary>
    class PropertyGridObjectEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }

        public override void PaintValue(System.Drawing.Design.PaintValueEventArgs e)
        {
            base.PaintValue(e);
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var wfes = provider.GetService(typeof (System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;
            wfes.ShowDialog(new ObjectPropertyEditorForm { SelectedObject = value });
            // The same reference is returned; changes made in the dialog were made on that object.
            return value;
        }
    }

}
