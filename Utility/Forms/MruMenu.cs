using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Utility.Forms {
    /// <summary>
    /// A most-recently-used file list shown as menu items. The entries sit in the drop-down of
    /// recentFileMenuItem; MruMenuInline places them in the parent menu instead. Newest first.
    /// </summary>
    public class MruMenu {
        public delegate void ClickedHandler(int number, string filename);

        protected ClickedHandler clickedHandler;
        protected ToolStripMenuItem recentFileMenuItem;
        protected string registryKeyName;
        protected int numEntries;
        protected int maxEntries = 4;
        protected int maxShortenPathLength = 96;

        protected void Init(ToolStripMenuItem _recentFileMenuItem, ClickedHandler _clickedHandler, string _registryKeyName, bool loadFromRegistry, int _maxEntries) {
            recentFileMenuItem = _recentFileMenuItem;
            clickedHandler = _clickedHandler;
            registryKeyName = _registryKeyName;
            maxEntries = _maxEntries;
            // Shown disabled until the first file is added.
            recentFileMenuItem.Enabled = false;
            if (loadFromRegistry && registryKeyName != null) LoadFromRegistry();
        }

        public virtual ToolStripItemCollection MenuItems => recentFileMenuItem.DropDownItems;
        public virtual int StartIndex => 0;
        public virtual int EndIndex => numEntries;

        protected virtual void Enable() {
            recentFileMenuItem.Enabled = true;
        }

        protected virtual void Disable() {
            recentFileMenuItem.Enabled = false;
            recentFileMenuItem.DropDownItems.Clear();
        }

        protected virtual void SetFirstFile(ToolStripMenuItem menuItem) {
        }

        /// <summary>
        /// Lowering the maximum drops the oldest entries.
        /// </summary>
        public int MaxEntries {
            get { return maxEntries; }
            set {
                maxEntries = Math.Max(1, value);
                while (numEntries > maxEntries) RemoveFile(numEntries - 1);
            }
        }

        public string[] GetFiles() {
            var files = new string[numEntries];
            for (int i = 0; i < numEntries; i++) files[i] = ((MruMenuItem)MenuItems[StartIndex + i]).Filename;
            return files;
        }

        /// <summary>
        /// Puts the file first; a file already listed (compared without case) moves up.
        /// </summary>
        public void AddFile(string filename) {
            string path = Path.GetFullPath(filename);
            int found = Array.FindIndex(GetFiles(), f => string.Equals(f, path, StringComparison.OrdinalIgnoreCase));
            if (found >= 0) RemoveFile(found);
            if (numEntries == maxEntries) RemoveFile(numEntries - 1);
            var item = new MruMenuItem(path, ShortenPath(path), OnItemClick);
            MenuItems.Insert(StartIndex, item);
            SetFirstFile(item);
            if (numEntries++ == 0) Enable();
            Renumber();
        }

        public void RemoveFile(int number) {
            if (number < 0 || number >= numEntries) return;
            if (numEntries == 1) {
                Disable();
                numEntries = 0;
                return;
            }
            var item = MenuItems[StartIndex + number];
            if (number == 0) SetFirstFile((ToolStripMenuItem)MenuItems[StartIndex + 1]);
            MenuItems.Remove(item);
            numEntries--;
            Renumber();
        }

        public void SaveToRegistry() {
            if (registryKeyName == null) return;
            using (var key = Registry.CurrentUser.CreateSubKey(registryKeyName)) {
                var files = GetFiles();
                key.SetValue("max", maxEntries);
                for (int i = 0; i < maxEntries; i++) {
                    if (i < files.Length) key.SetValue("File" + (i + 1), files[i]);
                    else key.DeleteValue("File" + (i + 1), false);
                }
            }
        }

        public void LoadFromRegistry() {
            using (var key = Registry.CurrentUser.OpenSubKey(registryKeyName)) {
                if (key == null) return;
                maxEntries = (int)key.GetValue("max", maxEntries);
                // Added oldest first, so the newest ends on top.
                for (int i = maxEntries; i > 0; i--) {
                    var file = key.GetValue("File" + i) as string;
                    if (!string.IsNullOrEmpty(file)) AddFile(file);
                }
            }
        }

        string ShortenPath(string path) {
            if (path.Length <= maxShortenPathLength) return path;
            string name = Path.GetFileName(path);
            int keep = Math.Max(0, maxShortenPathLength - name.Length - 4);
            return path.Substring(0, keep) + "..." + Path.DirectorySeparatorChar + name;
        }

        void Renumber() {
            for (int i = 0; i < numEntries; i++) {
                var item = (MruMenuItem)MenuItems[StartIndex + i];
                item.Text = "&" + (i + 1) + " " + ShortenPath(item.Filename).Replace("&", "&&");
            }
        }

        void OnItemClick(object sender, EventArgs e) {
            var item = (MruMenuItem)sender;
            clickedHandler?.Invoke(MruMenuItem.GetIndex(item) - StartIndex, item.Filename);
        }
    }

    /// <summary>
    /// A menu item of the recent-file list, holding the full file name.
    /// </summary>
    public class MruMenuItem : ToolStripMenuItem {
        public MruMenuItem(string filename, string text, EventHandler onClick) : base(text, null, onClick) {
            Filename = filename;
            ToolTipText = filename;
        }

        public string Filename { get; }

        /// <summary>
        /// The item's index in the collection of the menu that holds it, or -1.
        /// </summary>
        public static int GetIndex(ToolStripMenuItem item) {
            var owner = item.OwnerItem as ToolStripMenuItem;
            var items = owner != null ? owner.DropDownItems : item.Owner?.Items;
            return items == null ? -1 : items.IndexOf(item);
        }
    }
}
