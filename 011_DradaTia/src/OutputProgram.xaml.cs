/*
 * Shows one output program of the graph as a node control on a GraphPanel. It copies the
 * component's name, brief info and initialized state into bindable dependency properties and
 * refreshes them after OutputProgramWindow closes. It has connectors on both sides. It is removed
 * through the graph item connected to its input, since the InputProgram, TitleEngine or Encoder
 * component that feeds it does the removal. Double-click and the properties menu open the dialog,
 * which is read-only unless the panel is configuring.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using SLGraphClient;

namespace DradaTia
{
    #region OutputProgram

    public partial class OutputProgram : UserControl, IGraphItem
    {
        /// <summary>
        /// Registered for XAML binding of the IGraphItem selection flag, with a default of false.
        /// The three properties below hold copies of component state set by UpdateInfo.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(OutputProgram),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ComponentNameProperty =
            DependencyProperty.Register("ComponentName", typeof(string), typeof(OutputProgram),
                new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty ComponentInfoProperty =
            DependencyProperty.Register("ComponentInfo", typeof(string), typeof(OutputProgram),
                new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty IsComponentInitializedProperty =
            DependencyProperty.Register("IsComponentInitialized", typeof(bool), typeof(OutputProgram),
                new FrameworkPropertyMetadata(false));

        #region Members

        /// <summary>
        /// Host panel that supplies selection, configuring mode and the graph redraw.
        /// </summary>
        private GraphPanel _panel;
        private SLGOutputProgram _component;

        #endregion

        #region Constructor

        /// <summary>
        /// The fields are assigned before UpdateInfo reads _component.
        /// </summary>
        public OutputProgram(GraphPanel panel, SLGOutputProgram component)
        {
            InitializeComponent();
            _component = component;
            _panel = panel;
            UpdateInfo();
            ContextMenuOpening += OutputProgram_ContextMenuOpening;
        }

        #endregion

        #region IGraphItem

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        #endregion

        #region IOutputProgram

        public SLGOutputProgram Component
        {
            get { return _component; }
        }

        #endregion

        #region Connectors

        /// <summary>
        /// Both connectors come from the XAML, so this node can be connected on its input and its
        /// output side.
        /// </summary>
        public Connector InputConnector
        {
            get { return _inputConnector; }
        }

        public Connector OutputConnector
        {
            get { return _outputConnector; }
        }

        #endregion

        #region Info

        public string ComponentName
        {
            get { return (string)GetValue(ComponentNameProperty); }
            set { SetValue(ComponentNameProperty, value); }
        }

        public string ComponentInfo
        {
            get { return (string)GetValue(ComponentInfoProperty); }
            set { SetValue(ComponentInfoProperty, value); }
        }

        public bool IsComponentInitialized
        {
            get { return (bool)GetValue(IsComponentInitializedProperty); }
            set { SetValue(IsComponentInitializedProperty, value); }
        }

        /// <summary>
        /// Called after the properties dialog closes, because the dialog may have changed the
        /// component.
        /// </summary>
        public void UpdateInfo()
        {
            ComponentName = _component.ToString();
            ComponentInfo = _component.BriefInfo;
            IsComponentInitialized = _component.IsInitialized;
        }

        #endregion

        #region Programm Logic

        /// <summary>
        /// The graph item behind the first connection on the input connector is asked to remove
        /// this program. InputProgram, TitleEngine and Encoder are tried in that order, and the
        /// first match decides. If the source is none of these, nothing happens and no message is
        /// shown. A nonzero result shows the error box and skips the redraw.
        /// </summary>
        public void DeleteFromGraph()
        {
            var inputProgram = _inputConnector.Connections[0].Source.GraphItem as InputProgram;
            if (inputProgram != null)
            {
                if (inputProgram.Component.RemoveOutputProgram(_component) != 0)
                {
                    ErrorMessageBox.Show(Window.GetWindow(this), StringResources.DeleteOutputProgramError, _component);
                    return;
                }
                _panel.UpdateGraph(false);
                return;
            }

            var engine = _inputConnector.Connections[0].Source.GraphItem as TitleEngine;
            if (engine != null)
            {
                if (engine.Component.RemoveOutputProgram(_component) != 0)
                {
                    ErrorMessageBox.Show(Window.GetWindow(this), StringResources.DeleteOutputProgramError, _component);
                    return;
                }
                _panel.UpdateGraph(false);
                return;
            }

            var encoder = _inputConnector.Connections[0].Source.GraphItem as Encoder;
            if (encoder != null)
            {
                if (encoder.Component.RemoveOutputProgram(_component) != 0)
                {
                    ErrorMessageBox.Show(Window.GetWindow(this), StringResources.DeleteOutputProgramError, _component);
                    return;
                }
                _panel.UpdateGraph(false);
                return;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Any press inside the control, seen in the preview phase, selects this node. Handled is
        /// set back to false so that the press still reaches child elements and the double-click
        /// handler.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            _panel.SelectedItem = this;
            e.Handled = false;
        }

        /// <summary>
        /// The dialog is read-only unless the panel is configuring. UpdateInfo runs however the
        /// dialog was closed.
        /// </summary>
        private void _propertiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OutputProgramWindow(_component, !_panel.IsConfiguring);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
            UpdateInfo();
        }

        private void _deleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteFromGraph();
        }

        private void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var dlg = new OutputProgramWindow(_component, !_panel.IsConfiguring);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
            UpdateInfo();
        }

        /// <summary>
        /// The separator and the delete item are shown only in configuring mode. The handler leaves
        /// every other menu item as it is.
        /// </summary>
        private void OutputProgram_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var visibility = (_panel.IsConfiguring ? Visibility.Visible : Visibility.Collapsed);
            _separator1.Visibility = visibility;
            _deleteMenuItem.Visibility = visibility;
        }

        #endregion
    }

    #endregion
}
