/*
 * Displays one graph as a tree node whose header combines the graph's name and its server's name.
 * It also supplies a three-item context menu, which outside code wires to actions through the
 * public MenuItem properties. Setting Graph or calling Update rebuilds the header. Opening the
 * menu enables the remove item only while the graph is in its configuration state.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SLGraphClient;

namespace DradaTia
{
    public class TaskGraphTreeViewItem : UpdatableTreeViewItem
    {
        private SLGGraph _graph;
        public static readonly DependencyProperty RoleProperty;
        private MenuItem _dependenciesMenuItem;
        private MenuItem _showMenuItem;
        private MenuItem _removeMenuItem;

        static TaskGraphTreeViewItem()
        {
            // Role is registered with Inherits, so a value set on an ancestor element flows down
            // to this item unless the item sets its own. The default is GraphRole.None.
            RoleProperty = DependencyProperty.Register("Role", typeof(GraphRole), typeof(TaskGraphTreeViewItem),
                            new FrameworkPropertyMetadata(GraphRole.None, FrameworkPropertyMetadataOptions.Inherits));
        }

        public TaskGraphTreeViewItem(SLGGraph graph)
        {
            _graph = graph;
            // Update runs before the menu is built and reads _graph directly, so passing a null
            // graph makes the constructor throw here.
            Update();

            // Selecting the node on the preview right-click makes it the selected node before its
            // context menu opens.
            this.PreviewMouseRightButtonDown += TaskGraphTreeViewItem_PreviewMouseRightButtonDown;

            _dependenciesMenuItem = new MenuItem();
            _dependenciesMenuItem.Header = StringResources.GraphDependenciesMenu;
            _showMenuItem = new MenuItem();
            _showMenuItem.Header = StringResources.ShowGraphMenu;
            _removeMenuItem = new MenuItem();
            _removeMenuItem.Header = StringResources.RemoveGraphMenu;
            this.ContextMenu = new ContextMenu();
            this.ContextMenu.Items.Add(_dependenciesMenuItem);
            this.ContextMenu.Items.Add(_showMenuItem);
            this.ContextMenu.Items.Add(_removeMenuItem);

            this.ContextMenuOpening += TaskGraphTreeViewItem_ContextMenuOpening;
        }

        public SLGGraph Graph
        {
            get { return _graph; }
            set { _graph = value; Update(); }
        }

        public GraphRole Role
        {
            get { return (GraphRole)GetValue(RoleProperty); }
            set { SetValue(RoleProperty, value); }
        }

        public MenuItem DependenciesMenuItem
        {
            get { return _dependenciesMenuItem; }
        }

        public MenuItem ShowMenuItem
        {
            get { return _showMenuItem; }
        }

        public MenuItem RemoveMenuItem
        {
            get { return _removeMenuItem; }
        }

        public override void Update()
        {
            Header = String.Format(StringResources.TaskGraphNodeFormat, _graph.Name, _graph.Server.Name);
            base.Update();
        }

        private void TaskGraphTreeViewItem_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // This check runs on each opening, so the enabled state follows the graph's current
            // state rather than its state at construction.
            _removeMenuItem.IsEnabled = _graph.State == SLGGraphState.Configuration;
        }

        private void TaskGraphTreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }
    }
}
