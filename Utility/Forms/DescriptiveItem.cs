/*
 * Holds the text, image, tag, enabled flag and back color that describe one item, and raises
 * Updated after any set of Title, Name, Description or Image so a listener can refresh what it
 * shows. ItemEventArgs pairs an index with an item object for events that report a single entry.
 */
using System;
using System.Drawing;

namespace Utility.Forms
{
    public class ItemEventArgs : EventArgs
    {
        public int Index { get; private set; } 
        public object Item { get; private set; }

        public ItemEventArgs(int index, object item)
        {
            this.Item = item;
            this.Index = index;
        }
    }

    public class DescriptiveItem:IDescriptiveItem
    {
        /// <summary>
        /// Raised on every set of Title, Name, Description or Image, even when the new value equals
        /// the old one; Enabled, Tag and BackColor never raise it.
        /// </summary>
        public event EventHandler Updated;

        private string _title=string.Empty;
        private string _desc=string.Empty;
        private string _name=string.Empty;
        private System.Drawing.Image _img=null;
        private object _tag=null;

        public string Title
        {
            get { return _title; }
            set 
            {
                _title = value; 
                OnUpdated();
            }
        }

        public string Name
        {
            get { return _name; }
            set 
            {
                _name = value;
                OnUpdated();
            }
        }

        public string Description
        {
            get { return _desc; }
            set 
            {
                _desc = value;
                OnUpdated();
            }
        }

        public Image Image
        {
            get { return _img; }
            set 
            {
                _img = value;
                OnUpdated();
            }
        }

        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the text and image properties, setting Tag raises no Updated event.
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set 
            {
                _tag = value;
            }
        }

        public Color BackColor
        {
            get;
            set;
        }

        /// <summary>
        /// With no subscriber the null check makes a property set a plain field store.
        /// </summary>
        private void OnUpdated()
        {
            if (Updated != null)
                Updated(this, EventArgs.Empty);
        }
    }
}
