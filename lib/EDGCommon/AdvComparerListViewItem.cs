using System;
using System.Collections;
using System.Windows.Forms;

namespace EDGCommon
{
	/// <summary>
	/// ListView item sorter: compares the text of one column (SubItems[Column]) in the Sorting
	/// order; None keeps the order. Texts that both read as numbers compare as numbers.
	/// </summary>
	public class AdvComparerListViewItem : IComparer
	{
		#region Member Variables
		private int m_Column = 0;
		private SortOrder m_Sorting = SortOrder.None;
		#endregion

		#region Properties
		public int Column
		{
			get
			{
				return m_Column;
			}
			set
			{
				m_Column = value;
			}
		}

		public SortOrder Sorting
		{
			get
			{
				return m_Sorting;
			}
			set
			{
				m_Sorting = value;
			}
		}
		#endregion

		#region IComparer
		public int Compare(object x, object y)
		{
			if (m_Sorting == SortOrder.None)
				return 0;

			string textX = ColumnText(x as ListViewItem);
			string textY = ColumnText(y as ListViewItem);
			int result;
			double numberX, numberY;
			if (Double.TryParse(textX, out numberX) && Double.TryParse(textY, out numberY))
				result = numberX.CompareTo(numberY);
			else
				result = String.Compare(textX, textY, StringComparison.CurrentCultureIgnoreCase);

			return m_Sorting == SortOrder.Descending ? -result : result;
		}
		#endregion

		#region Private Methods
		private string ColumnText(ListViewItem item)
		{
			if (item == null || m_Column < 0 || m_Column >= item.SubItems.Count)
				return String.Empty;
			return item.SubItems[m_Column].Text;
		}
		#endregion
	}
}
