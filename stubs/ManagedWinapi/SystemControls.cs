// Stand-in for the ManagedWinapi.Windows control wrappers and DesktopIcons (ManagedWinapi is not
// served by any package registry). A wrapper is a SystemWindow seen as a given kind of control; on
// this host the desktop is the program itself, which shows no desktop icon list.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WindowsTutorial;

namespace ManagedWinapi.Windows
{
    public class SystemListView : SystemWindow
    {
        public SystemListView(SystemWindow window) : base(window) { }
    }

    /// <summary>An item of a list view, as the desktop icons are listed.</summary>
    public class SystemListViewItem
    {
        public string Text { get; private set; }
        public int State { get; private set; }
        public ApiRectangle Rectangle { get; private set; }
        public int Image { get; private set; }
    }

    public class SystemTreeView : SystemWindow
    {
        public SystemTreeView(SystemWindow window) : base(window) { }

        /// <summary>The root items of the tree, or none when the window is not a tree view.</summary>
        public SystemTreeViewItem[] Items
        {
            get
            {
                var tree = GetControl() as TreeView;
                if (tree == null) return new SystemTreeViewItem[0];
                return tree.Nodes.Cast<TreeNode>().Select(n => new SystemTreeViewItem(n)).ToArray();
            }
        }
    }

    public class SystemTreeViewItem
    {
        private readonly TreeNode _node;

        internal SystemTreeViewItem(TreeNode node)
        {
            _node = node;
        }

        public string Text
        {
            get { return _node.Text; }
        }

        /// <summary>The item's bounds on the screen.</summary>
        public Rectangle Rectangle
        {
            get { return _node.TreeView.RectangleToScreen(_node.Bounds); }
        }
    }

    public class SystemComboBox : SystemWindow
    {
        public SystemComboBox(SystemWindow window) : base(window) { }
    }

    public class SystemListBox : SystemWindow
    {
        public SystemListBox(SystemWindow window) : base(window) { }
    }

    public class SystemToolbar : SystemWindow
    {
        public SystemToolbar(SystemWindow window) : base(window) { }
    }

    /// <summary>
    /// The desktop's icon list. This host's desktop is the program itself, which has no icon
    /// list, so every call reports that.
    /// </summary>
    public static class DesktopIcons
    {
        private const string NoDesktop = "This host has no desktop icon list.";

        public static SystemListView GetDesktopListView()
        {
            throw new InvalidOperationException(NoDesktop);
        }

        public static List<SystemListViewItem> GetAllIcons()
        {
            throw new InvalidOperationException(NoDesktop);
        }

        public static void OverlayIcon(string iconText, Color color)
        {
            throw new InvalidOperationException(NoDesktop);
        }
    }
}
