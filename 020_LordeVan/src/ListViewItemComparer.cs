/*
 * Orders ListView items by the text of a single sub-item column, whose index is fixed when the
 * comparer is built, so a list can be sorted on one chosen column.
 */
using System.Collections;
using System.Windows.Forms;

namespace LordeVan
{
    /// <summary>
    /// ListViewItem comparer
    /// </summary>
    internal class ListViewItemComparer: IComparer
    {
        public ListViewItemComparer()
        {
            _column = 0;
        }
        public ListViewItemComparer(int column)
        {
            _column = column;
        }

        public int Compare(object x, object y)
        {
            // Uses the current culture's case-sensitive ordering, so "a" and "A" do not compare
            // equal.
            return string.Compare(
                ((ListViewItem)x).SubItems[_column].Text,
                ((ListViewItem)y).SubItems[_column].Text);
        }

        private int _column;
    }
}
