using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Utility
{
    /// <summary>
    /// Inside namespace Utility this type takes precedence over the framework
    /// ObservableCollection&lt;T&gt;. It raises ListChanged and Changed, not CollectionChanged.
    /// </summary>
    public class ObservableCollection<T> : Collection<T>
    {
        private bool _inChange = false;

        // Raised after the collection has changed, with details of the change.
        public event ListChangedEventHandler ListChanged;

        // Raised after the collection has changed.
        public event EventHandler Changed;

        // Raises both change events.
        protected virtual void OnListChanged(ListChangedEventArgs e)
        {
            // The flag is set while handlers run. The finally block clears it even when a handler
            // throws.
            _inChange = true;
            try
            {
                if (ListChanged != null)
                    ListChanged(this, e);
                // Changed receives the same ListChangedEventArgs, typed as plain EventArgs.
                if (Changed != null)
                    Changed(this, e);
            }
            finally
            {
                _inChange = false;
            }
        }

        private void CheckReentry()
        {
            if (_inChange)
                throw new InvalidOperationException(
                    "The Collection cannot be changed during a ListChanged event.");
        }

        // Notify listeners when the collection is cleared.    
        protected override void ClearItems()
        {
            base.ClearItems();
            // A clear reports one Reset with index -1 rather than one removal per item.
            OnListChanged(new ListChangedEventArgs(
                    ListChangedType.Reset, -1));
        }

        // Notify listeners when an item is inserted    
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnListChanged(new ListChangedEventArgs(
                    ListChangedType.ItemAdded, index));
        }

        // Notify listeners when an item is removed. 
        protected override void RemoveItem(int index)
        {
            // Events fire after the base change, so this index is where the removed item used to
            // be.
            base.RemoveItem(index);
            OnListChanged(new ListChangedEventArgs(
                    ListChangedType.ItemDeleted, index));
        }

        // Notify listeners when an item is replaced.  
        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            OnListChanged(new ListChangedEventArgs(
                    ListChangedType.ItemChanged, index));
        }
    }
}
