using System;

using System.Windows.Forms;

namespace Utility.Forms
{
	internal static class ListBoxHelper
	{
        /// <summary>
        /// Move the selected list item by the given step on the listbox.
        /// </summary>
		public static void MoveListItem(ListBox lst, int step)
		{
           
            bool isChecked = false;
			// Lists with fewer than two items or no selection are left unchanged.
			if(lst.Items.Count < 2) return;

            int currentIndex = lst.SelectedIndex;
            if(currentIndex < 0) return;

			// get the new position and clamp it to the list count.
            int newIndex = currentIndex + step;
			// Steps past either end clamp to the first or last position, so a large step moves the
			// item to the end.
			if(newIndex >= lst.Items.Count) newIndex = lst.Items.Count - 1;
			else if(newIndex <= -1) newIndex = 0;

			// if we are changing positions...
			if(currentIndex != newIndex)
			{
				// save the new location and the object.
				if(lst is CheckedListBox) isChecked = (lst as CheckedListBox).GetItemChecked(currentIndex);
				object item = lst.Items[currentIndex];
				lst.Items.RemoveAt(currentIndex);
				if(newIndex == lst.Items.Count) lst.Items.Add(item);
				else lst.Items.Insert(newIndex, item);

				if(lst is CheckedListBox) (lst as CheckedListBox).SetItemChecked(newIndex, isChecked);

				// Reselects the moved item so repeated calls keep moving the same item.
				lst.SelectedIndex = newIndex; lst.Select();

			}
		}


		public static int ItemsShowing(ListBox lst)
		{
			// Counts only whole items; a partly shown item at the bottom is not counted.
			return lst.ClientSize.Height / lst.ItemHeight;
		}
	}
}
