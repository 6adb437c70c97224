/*
 * Lists recent files inline in the dropdown that owns the placeholder item rather than in a
 * submenu. firstMenuItem heads the block: it starts as the placeholder and SetFirstFile moves it
 * to a file entry. Disable swaps the placeholder back into that slot, and Enable just removes the
 * placeholder.
 */
using System.Windows.Forms;

namespace Utility.Forms {
    public class MruMenuInline : MruMenu {

        /// <summary>
        /// Top item of the block; StartIndex and Disable find the block through it.
        /// </summary>
        protected ToolStripMenuItem firstMenuItem;

        #region Constructors

        #region Constructor w/Inline MRU Placement

        /// <summary>
        /// Each overload sets maxShortenPathLength and firstMenuItem before calling Init; overloads
        /// without a registry key pass null and false, and those without a count pass 4 entries.
        /// </summary>
        public MruMenuInline(ToolStripMenuItem _recentFileMenuItem, ClickedHandler _clickedHandler) {
            maxShortenPathLength = 128;
            firstMenuItem = _recentFileMenuItem;
            Init(_recentFileMenuItem, _clickedHandler, null, false, 4);
        }

        public MruMenuInline(ToolStripMenuItem _recentFileMenuItem, ClickedHandler _clickedHandler, int _maxEntries) {
            maxShortenPathLength = 128;
            firstMenuItem = _recentFileMenuItem;
            Init(_recentFileMenuItem, _clickedHandler, null, false, _maxEntries);
        }

        public MruMenuInline(ToolStripMenuItem _recentFileMenuItem, ClickedHandler _clickedHandler, string _registryKeyName) {
            maxShortenPathLength = 128;
            firstMenuItem = _recentFileMenuItem;
            Init(_recentFileMenuItem, _clickedHandler, _registryKeyName, true, 4);
        }

        public MruMenuInline(ToolStripMenuItem _recentFileMenuItem, ClickedHandler _clickedHandler, string _registryKeyName, int _maxEntries) {
            maxShortenPathLength = 128;
            firstMenuItem = _recentFileMenuItem;
            Init(_recentFileMenuItem, _clickedHandler, _registryKeyName, true, _maxEntries);
        }

        public MruMenuInline(ToolStripMenuItem _recentFileMenuItem, ClickedHandler _clickedHandler, string _registryKeyName, bool loadFromRegistry) {
            maxShortenPathLength = 128;
            firstMenuItem = _recentFileMenuItem;
            Init(_recentFileMenuItem, _clickedHandler, _registryKeyName, loadFromRegistry, 4);
        }

        public MruMenuInline(ToolStripMenuItem _recentFileMenuItem, ClickedHandler _clickedHandler, string _registryKeyName, bool loadFromRegistry, int _maxEntries) {
            maxShortenPathLength = 128;
            firstMenuItem = _recentFileMenuItem;
            Init(_recentFileMenuItem, _clickedHandler, _registryKeyName, loadFromRegistry, _maxEntries);
        }

        #endregion
        #endregion

        /// <summary>
        /// The placeholder's OwnerItem must be a ToolStripMenuItem, otherwise the cast yields null
        /// and this throws.
        /// </summary>
        public override ToolStripItemCollection MenuItems => (firstMenuItem.OwnerItem as ToolStripMenuItem).DropDownItems;
        public override int StartIndex => MruMenuItem.GetIndex(firstMenuItem);
        /// <summary>
        /// StartIndex plus numEntries: a block at index 2 with numEntries 3 gives 5.
        /// </summary>
        public override int EndIndex => StartIndex + numEntries;

        protected override void Enable() {
            MenuItems.Remove(recentFileMenuItem);
        }

        protected override void SetFirstFile(ToolStripMenuItem menuItem) {
            firstMenuItem = menuItem;
        }

        protected override void Disable() {
            // The placeholder is inserted at the first entry's index before that entry is removed,
            // so it lands in the same slot; firstMenuItem then points back at the placeholder.
            MenuItems.Insert(MruMenuItem.GetIndex(firstMenuItem), recentFileMenuItem);
            MenuItems.Remove(firstMenuItem);
            firstMenuItem = recentFileMenuItem;
        }
    }
}
