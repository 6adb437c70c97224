using System;

namespace Utility
{
    /// <summary>
    /// A convenience class to store pairs of data - typically used to hold a box and a string for display in another control.
    /// </summary>
    public class ListItem
    {
        private string _display;
        private object _item;

        // =============================
        // = Properties
        // =============================
        
        public String Display {
            get { return _display; }
            set { _display = value; }
        }

        public object Item
        {
            get { return _item; }
            set { _item = value; }
        }

        // =============================

        public override string ToString()
        {
            // The display text is what list controls show, so a null Display leaves an empty
            // entry.
            return Display;
        }
    }

    /// <summary>
    /// A generic form of a ListItem; usefel for when the type of Item is known ahead of time and for binding to collection controls
    /// such as ListView and ComboBox, where the items are known to be all of a specific type
    /// </summary>
    public class ListItem<T>
    {
        private string _display;
        private T _item;

        public ListItem()
        {
        }

        public ListItem(String display, T item)
        {
            Display = display;
            Item = item;
        }

        public string Display
        {
            get { return _display; }
            set { _display = value; }
        }

        public T Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public override string ToString()
        {
            return Display;
        }
    }
}
