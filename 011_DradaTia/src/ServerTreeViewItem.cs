/*
 * Tree node for a server, headed with its name and address, whose create, create-from-template,
 * load and licences menu items are exposed for handlers set elsewhere. It also holds the panel
 * that hosts graph controls, so DeleteItems can remove a deleted graph node's control from that
 * panel along with the node.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace DradaTia
{
    class ServerTreeViewItem: UpdatableTreeViewItem
    {
        private SLGraphClient.SLGServer _server;
        private MenuItem _createMenuItem;
        private MenuItem _createFromTemplateMenuItem;
        private MenuItem _loadMenuItem;
        private MenuItem _licencesMenuItem;
        private Panel _graphsPanel;

        /// <summary>
        /// The server is stored before Update, which formats the header from its name and address.
        /// </summary>
        public ServerTreeViewItem(SLGraphClient.SLGServer server, Panel graphsPanel)
        {
            _server = server;
            _graphsPanel = graphsPanel;
            Update();

            PreviewMouseRightButtonDown += ServerTreeViewItem_PreviewMouseRightButtonDown;
            
            _createMenuItem = new MenuItem();
            _createMenuItem.Header = StringResources.CreateGraphMenu;
            _createFromTemplateMenuItem = new MenuItem();
            _createFromTemplateMenuItem.Header = StringResources.CreateGraphFromTemplateMenu;
            _loadMenuItem = new MenuItem();
            _loadMenuItem.Header = StringResources.LoadGraphMenu;
            _licencesMenuItem = new MenuItem();
            _licencesMenuItem.Header = StringResources.LicencesMenu;

            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(_createMenuItem);
            ContextMenu.Items.Add(_createFromTemplateMenuItem);
            ContextMenu.Items.Add(_loadMenuItem);
            ContextMenu.Items.Add(new Separator());
            ContextMenu.Items.Add(_licencesMenuItem);
        }
        public SLGraphClient.SLGServer Server
        {
            get
            {
                return _server;
            }
            set
            {
                _server = value;
                Update();
            }
        }
        public MenuItem CreateMenuItem
        {
            get
            {
                return _createMenuItem;
            }
        }
        public MenuItem CreateFromTemplateMenuItem
        {
            get
            {
                return _createFromTemplateMenuItem;
            }
        }
        public MenuItem LoadMenuItem
        {
            get
            {
                return _loadMenuItem;
            }
        }
        public MenuItem LicencesMenuItem
        {
            get
            {
                return _licencesMenuItem;
            }
        }
        public Panel GraphsPanel
        {
            get
            {
                return _graphsPanel;
            }
        }

        public override void Update()
        {
            Header = string.Format(StringResources.ServerNodeFormat, _server.Name, _server.Address);

            base.Update();
        }

        /// <summary>
        /// Right-click selects the node first, so it is the selected item when its menu opens.
        /// </summary>
        private void ServerTreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }

        /// <summary>
        /// Removes child items flagged for deletion and recurses into the rest; entries that are
        /// not updatable tree items are ignored. Flagged items are gathered first and removed in a
        /// second loop, because removing them in the first loop would change Items while it is
        /// being enumerated.
        /// </summary>
        public override void DeleteItems()
        {
            List<UpdatableTreeViewItem> itemsToDelete = new List<UpdatableTreeViewItem>();
            foreach(object it in Items)
            {
                UpdatableTreeViewItem updItem = it as UpdatableTreeViewItem;
                if(updItem != null)
                {
                    if (updItem.DeleteFlag)
                        itemsToDelete.Add(updItem);
                    else
                        updItem.DeleteItems();
                }
            }
            foreach(UpdatableTreeViewItem it in itemsToDelete)
            {
                Items.Remove(it);

                // A removed graph node also takes its GraphControl off the graphs panel; other
                // flagged nodes, such as name-only ones, are only removed from the tree.
                GraphTreeViewItem graphItem = it as GraphTreeViewItem;
                if (graphItem != null)
                    _graphsPanel.Children.Remove(graphItem.GraphControl);
            }
        }
    }
}
