using System;
using System.Windows.Forms;

namespace BriviTor
{
    /// <summary>
    /// Checked list used as the column chooser; Stretch sizes it to show every item.
    /// </summary>
    public class CustomCheckedListBox : CheckedListBox
    {
        public void Stretch()
        {
            int width = 0;
            foreach (object item in Items)
            {
                width = Math.Max(width, TextRenderer.MeasureText(item.ToString(), Font).Width);
            }
            Width = width + SystemInformation.VerticalScrollBarWidth + 24;
            Height = ItemHeight * Math.Max(Items.Count, 1) + 6;
        }
    }
}
