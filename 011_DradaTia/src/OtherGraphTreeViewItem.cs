/*
 * Tree node that shows a graph by name only, with a context menu holding a single delete item
 * exposed through DeleteMenuItem; no Click handler is attached here.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace DradaTia
{
    public class OtherGraphTreeViewItem : UpdatableTreeViewItem
    {
        private string _name;
        private MenuItem _deleteMenuItem;

        public OtherGraphTreeViewItem(string name)
        {
            _name = name;
            Update();

            PreviewMouseRightButtonDown += OtherGraphTreeViewItem_PreviewMouseRightButtonDown;

            _deleteMenuItem = new MenuItem();
            _deleteMenuItem.Header = StringResources.DeleteGraphMenu;

            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(_deleteMenuItem);
        }

        public string GraphName
        {
            get
            {
                return _name;
            }
            // Setting the name rewrites the header at once.
            set
            {
                _name = value;
                Update();
            }
        }
        public MenuItem DeleteMenuItem
        {
            get
            {
                return _deleteMenuItem;
            }
        }

        public override void Update()
        {
            Header = _name;

            base.Update();
        }

        /// <summary>
        /// Right-click selects the node first, so it is the selected item when its menu opens.
        /// </summary>
        private void OtherGraphTreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }
    }
}
