/*
 * Carries a playlist row and its item's new play state to StateOfPlayChanged handlers.
 */
using System.Windows.Forms;

namespace LordeVan.Playlists
{
    class StateOfPlayEventArg
    {
        internal StateOfPlayEventArg(ListViewItem item, PlayStatus newState)
        {
            this.Item = item;
            this.State = newState;
        }

        internal PlayStatus State { get; private set; }
        internal ListViewItem Item { get; private set; }
    }
}
