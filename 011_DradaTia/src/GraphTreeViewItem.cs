/*
 * Tree node for one graph, with a header showing the graph's name and state and a context menu for
 * rename, delete, CPU usage, licences and save. The menu items are built here with no Click
 * handlers and are exposed through properties; this class only manages whether rename and delete
 * are enabled. Update also refreshes the log of the associated GraphControl.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace DradaTia
{
    class GraphTreeViewItem : UpdatableTreeViewItem
    {
        private SLGraphClient.SLGGraph _graph;
        private GraphControl _graphControl;
        private MenuItem _renameMenuItem;
        private MenuItem _deleteMenuItem;
        private MenuItem _cpuUsageMenuItem;
        private MenuItem _licencesMenuItem;
        private MenuItem _saveMenuItem;

        /// <summary>
        /// _graph and _graphControl are stored before Update runs, because Update reads the graph's
        /// state and calls into the control.
        /// </summary>
        public GraphTreeViewItem(SLGraphClient.SLGGraph graph, GraphControl graphControl)
        {
            _graph = graph;
            _graphControl = graphControl;
            Update();

            PreviewMouseRightButtonDown += GraphTreeViewItem_PreviewMouseRightButtonDown;

            _renameMenuItem = new MenuItem();
            _renameMenuItem.Header = StringResources.RenameGraphMenu;

            _deleteMenuItem = new MenuItem();
            _deleteMenuItem.Header = StringResources.DeleteGraphMenu;

            _cpuUsageMenuItem = new MenuItem();
            _cpuUsageMenuItem.Header = StringResources.CPUUsageMenu;
            _licencesMenuItem = new MenuItem();
            _licencesMenuItem.Header = StringResources.LicencesMenu;

            _saveMenuItem = new MenuItem();
            _saveMenuItem.Header = StringResources.SaveGraphMenu;

            ContextMenu = new ContextMenu();
            ContextMenu.Items.Add(_renameMenuItem);
            ContextMenu.Items.Add(_deleteMenuItem);
            ContextMenu.Items.Add(new Separator());
            ContextMenu.Items.Add(_cpuUsageMenuItem);
            ContextMenu.Items.Add(_licencesMenuItem);
            ContextMenu.Items.Add(new Separator());
            ContextMenu.Items.Add(_saveMenuItem);

            ContextMenuOpening += GraphTreeViewItem_ContextMenuOpening;
        }
        public SLGraphClient.SLGGraph Graph
        {
            get
            {
                return _graph;
            }
            set
            {
                _graph = value;
                Update();
            }
        }
        public GraphControl GraphControl
        {
            get
            {
                return _graphControl;
            }
        }
        public MenuItem RenameMenuItem
        {
            get
            {
                return _renameMenuItem;
            }
        }
        public MenuItem DeleteMenuItem
        {
            get
            {
                return _deleteMenuItem;
            }
        }
        public MenuItem CPUUsageMenuItem
        {
            get
            {
                return _cpuUsageMenuItem;
            }
        }
        public MenuItem LicencesMenuItem
        {
            get
            {
                return _licencesMenuItem;
            }
        }
        public MenuItem SaveMenuItem
        {
            get
            {
                return _saveMenuItem;
            }
        }

        /// <summary>
        /// Running uses GraphNodeFormat, while Stopped and Configuration use TaskNodeFormat; any
        /// other state leaves the header as it was. The control's log is refreshed on every call,
        /// whatever the state.
        /// </summary>
        public override void Update()
        {
            if (_graph.State == SLGraphClient.SLGGraphState.Running)
            {
                Header = string.Format(StringResources.GraphNodeFormat, _graph.Name, StringResources.Running);
            }
            else if (_graph.State == SLGraphClient.SLGGraphState.Stopped)
            {
                Header = string.Format(StringResources.TaskNodeFormat, _graph.Name, StringResources.Stopped);
            }
            else if (_graph.State == SLGraphClient.SLGGraphState.Configuration)
            {
                Header = string.Format(StringResources.TaskNodeFormat, _graph.Name, StringResources.Configuration);
            }

            _graphControl.UpdateLog();

            base.Update();
        }

        /// <summary>
        /// Right-click selects the node first, so it is the selected item when its menu opens.
        /// </summary>
        private void GraphTreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsSelected = true;
        }

        /// <summary>
        /// Checked each time the menu opens: rename and delete are enabled only while the graph is
        /// Stopped; the other items are never disabled here.
        /// </summary>
        private void GraphTreeViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            _deleteMenuItem.IsEnabled = _graph.State == SLGraphClient.SLGGraphState.Stopped;
            _renameMenuItem.IsEnabled = _graph.State == SLGraphClient.SLGGraphState.Stopped;
        }
    }
}
