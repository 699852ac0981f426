using System.ComponentModel;
using System.Text;

namespace LordeVan.Timers
{
    /// <summary>
    /// Description: OrderedDisplayNameAttribute is the approach to implement ordered
    /// properties in property grid; it does not work for events
    /// </summary>
    internal class OrderedDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// Prefixes (total − position) tabs. Tabs sort before visible text, so position 1 of 7 gets
        /// 6 tabs and is listed first, and 7 of 7 gets none.
        /// </summary>
        public OrderedDisplayNameAttribute(int position, int total, string displayName)
        {
            StringBuilder strBuilder = new StringBuilder();
            for (int i = position; i < total; i++)
            {
                strBuilder.Append('\t');
            }
            // The display name is a resource key. A missing key yields null, which appends
            // nothing.
            strBuilder.Append(SR.GetString(displayName));
            DisplayNameValue = strBuilder.ToString();
        }
    }

}
