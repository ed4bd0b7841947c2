using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace pridaLia.iTOrganize
{
	/// <summary>
	/// Sorts the rows of a ListView by the text of one column. Rows that compare equal, and every
	/// row while no order is chosen, keep the order they were added in.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		public int SortColumn = 0;
		public SortOrder Order = SortOrder.None;

		private ConditionalWeakTable<ListViewItem, object> added = new ConditionalWeakTable<ListViewItem, object>();
		private int addedCount = 0;

		public int Compare(object x, object y)
		{
			ListViewItem itemX = (ListViewItem)x;
			ListViewItem itemY = (ListViewItem)y;
			int result = 0;

			if(Order != SortOrder.None)
				result = String.Compare(itemX.SubItems[SortColumn].Text, itemY.SubItems[SortColumn].Text, true);
			if(Order == SortOrder.Descending)
				result = -result;

			if(result == 0)
				result = AddedAt(itemX).CompareTo(AddedAt(itemY));

			return result;
		}//end Compare

		//The list may sort after every add, so a row not seen before is numbered, with any other
		//new rows, by where it stands in the list before that sort moves anything.
		private int AddedAt(ListViewItem item)
		{
			object number;

			if(!added.TryGetValue(item, out number))
			{
				foreach(ListViewItem row in item.ListView.Items)
				{
					if(!added.TryGetValue(row, out number))
						added.Add(row, addedCount++);
				}//end foreach

				added.TryGetValue(item, out number);
			}//end if

			return (int)number;
		}//end AddedAt
	}//end class ListViewColumnSorter
}//end namespace
