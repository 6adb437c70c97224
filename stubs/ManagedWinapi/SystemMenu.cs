// Stand-in for ManagedWinapi.Windows.SystemMenu / SystemMenuItem (ManagedWinapi is not served by
// any package registry). On this host the only menus are the program's own: a SystemMenu is an
// open WinForms drop-down (a context menu, or a menu or toolbar drop-down) of one of its forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace ManagedWinapi.Windows
{
    public class SystemMenu
    {
        private readonly ToolStripDropDown _dropDown;

        private SystemMenu(ToolStripDropDown dropDown)
        {
            _dropDown = dropDown;
        }

        /// <summary>The menu being shown (the innermost open submenu), or null.</summary>
        public static SystemMenu Active
        {
            get { return AllActive.FirstOrDefault(); }
        }

        /// <summary>All open menus, the innermost first.</summary>
        public static SystemMenu[] AllActive
        {
            get { return OpenDropDowns().Select(d => new SystemMenu(d)).ToArray(); }
        }

        public bool Exists
        {
            get { return !_dropDown.IsDisposed && _dropDown.Visible; }
        }

        /// <summary>The window that shows the menu.</summary>
        public SystemWindow Window
        {
            get { return new SystemWindow(_dropDown); }
        }

        public SystemMenuItem[] Items
        {
            get
            {
                var items = new List<SystemMenuItem>();
                for (int i = 0; i < _dropDown.Items.Count; i++)
                    items.Add(new SystemMenuItem(this, _dropDown.Items[i], i));
                return items.ToArray();
            }
        }

        internal ToolStripDropDown DropDown
        {
            get { return _dropDown; }
        }

        /// <summary>
        /// The visible drop-downs of the program's forms, innermost first. They are found on the
        /// forms' tool strips, on their controls' context menus and among the forms' components.
        /// </summary>
        internal static List<ToolStripDropDown> OpenDropDowns()
        {
            var found = new List<ToolStripDropDown>();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                AddFromControl(form, found);
                FieldInfo field = form.GetType().GetField("components", BindingFlags.Instance | BindingFlags.NonPublic);
                IContainer components = field == null ? null : field.GetValue(form) as IContainer;
                if (components == null) continue;
                foreach (IComponent comp in components.Components)
                {
                    if (comp is ToolStripDropDown)
                        AddDropDown((ToolStripDropDown)comp, found);
                    else if (comp is ToolStrip)
                        AddFromItems(((ToolStrip)comp).Items, found);
                }
            }
            found.Reverse();
            return found;
        }

        private static void AddFromControl(Control c, List<ToolStripDropDown> found)
        {
            if (c.ContextMenuStrip != null)
                AddDropDown(c.ContextMenuStrip, found);
            if (c is ToolStrip)
                AddFromItems(((ToolStrip)c).Items, found);
            foreach (Control child in c.Controls)
                AddFromControl(child, found);
        }

        private static void AddDropDown(ToolStripDropDown dropDown, List<ToolStripDropDown> found)
        {
            if (dropDown.IsDisposed || !dropDown.Visible || found.Contains(dropDown))
                return;
            found.Add(dropDown);
            AddFromItems(dropDown.Items, found);
        }

        private static void AddFromItems(ToolStripItemCollection items, List<ToolStripDropDown> found)
        {
            foreach (ToolStripItem item in items)
            {
                var ddi = item as ToolStripDropDownItem;
                if (ddi != null && ddi.HasDropDownItems)
                    AddDropDown(ddi.DropDown, found);
            }
        }
    }

    public class SystemMenuItem
    {
        private readonly ToolStripItem _item;

        internal SystemMenuItem(SystemMenu menu, ToolStripItem item, int position)
        {
            Menu = menu;
            _item = item;
            Position = position;
        }

        public SystemMenu Menu { get; private set; }

        /// <summary>Index of the item in its menu.</summary>
        public int Position { get; private set; }

        public string Text
        {
            get { return _item.Text ?? string.Empty; }
        }

        /// <summary>The item's name, which identifies its command.</summary>
        public string ID
        {
            get { return _item.Name; }
        }

        /// <summary>"Separator", "Popup" (opens a submenu) or "String".</summary>
        public string MenuType
        {
            get
            {
                if (_item is ToolStripSeparator) return "Separator";
                var ddi = _item as ToolStripDropDownItem;
                return ddi != null && ddi.HasDropDownItems ? "Popup" : "String";
            }
        }

        /// <summary>The item's state, e.g. "Enabled, Checked, Highlighted".</summary>
        public string State
        {
            get
            {
                var parts = new List<string> { _item.Enabled ? "Enabled" : "Disabled" };
                var mi = _item as ToolStripMenuItem;
                if (mi != null && mi.Checked) parts.Add("Checked");
                if (_item.Selected) parts.Add("Highlighted");
                return string.Join(", ", parts);
            }
        }

        public Rectangle ScreenRectangle
        {
            get { return Menu.DropDown.RectangleToScreen(_item.Bounds); }
        }
    }
}
