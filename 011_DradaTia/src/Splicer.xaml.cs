/*
 * Graph node control for one splicer component drawn on a GraphPanel. UpdateInfo copies the
 * component's name, brief info and initialization state into dependency properties, running after
 * construction and after each properties dialog closes. The context menu opens a property editor,
 * exports or imports the settings as XML, shows live statistics, adds an output program or removes
 * the splicer. Changes to the graph end with _panel.UpdateGraph(false). The menu items shown
 * depend on the panel's configuring mode, checked each time the menu opens.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SLGraphClient;
using Microsoft.Win32;
using System.Xml;

namespace DradaTia
{
    public partial class Splicer : UserControl, IGraphItem
    {
        /// <summary>
        /// Dependency properties let XAML bindings and triggers follow selection and component
        /// state; their defaults are false or an empty string.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(Splicer), new FrameworkPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty ComponentNameProperty = DependencyProperty.Register("ComponentName", typeof(string), typeof(Splicer), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty ComponentInfoProperty = DependencyProperty.Register("ComponentInfo", typeof(string), typeof(Splicer), new FrameworkPropertyMetadata(string.Empty));
        public static readonly DependencyProperty IsComponentInitializedProperty = DependencyProperty.Register("IsComponentInitialized", typeof(bool), typeof(Splicer), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Both are set once in the constructor; the panel provides selection, configuring mode,
        /// the remembered properties folder and graph redraw.
        /// </summary>
        private GraphPanel _panel;
        private SLGSplicer _component;

        public SLGSplicer Component => _component;

        public Connector InputConnector => _inputConnector;
        public Connector OutputConnector => _outputConnector;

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

        public Splicer(GraphPanel panel, SLGSplicer component)
        {
            InitializeComponent();
            _component = component;
            _panel = panel;
            UpdateInfo();
            ContextMenuOpening += Splicer_ContextMenuOpening;
        }

        /// <summary>
        /// Takes a snapshot of the component's state; the control does not watch the component, so
        /// callers refresh after anything that may change it.
        /// </summary>
        public void UpdateInfo()
        {
            ComponentName = _component.ToString();
            ComponentInfo = _component.BriefInfo;
            IsComponentInitialized = _component.IsInitialized;
        }

        public void DeleteFromGraph()
        {
            // The item feeding the first connection of the input connector is treated as the
            // parent; removal goes through that input program's component, and the node disappears
            // when the panel rebuilds the graph. If that source is not an InputProgram, nothing
            // happens.
            InputProgram prog = _inputConnector.Connections[0].Source.GraphItem as InputProgram;
            if (prog != null)
            {
                int err = prog.Component.RemoveSplicer(_component);
                // On failure the graph is not redrawn, so the node stays on the panel.
                if (err != HR.S_OK) { ErrorMessageBox.Show(Window.GetWindow(this), StringResources.DeleteSplicerError, _component); return; }
                _panel.UpdateGraph(false);
            }
        }

        /// <summary>
        /// Selection is set in the tunneling preview phase so a click on any child element selects
        /// the node; leaving Handled false lets the click still reach the child and the
        /// double-click handler.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            _panel.SelectedItem = this;
            e.Handled = false;
        }

        private void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The editor opens read-only when the panel is not configuring; UpdateInfo afterwards
            // picks up any settings applied in the dialog.
            SplicerWindow wnd = new SplicerWindow(_component, !_panel.IsConfiguring);
            wnd.Owner = Window.GetWindow(this);
            wnd.ShowDialog();
            UpdateInfo();
        }

        private void _propertiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SplicerWindow wnd = new SplicerWindow(_component, !_panel.IsConfiguring);
            wnd.Owner = Window.GetWindow(this);
            wnd.ShowDialog();
            UpdateInfo();
        }

        private void _exportPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // hr starts as E_FAIL so an exception swallowed by the catch still ends in the error
            // box; a cancelled dialog returns early with no message.
            int hr = HR.E_FAIL;
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.AddExtension = true;
                dlg.DefaultExt = "xml";
                dlg.Filter = StringResources.XmlFilter;
                dlg.Title = StringResources.SelectFileCap;
                dlg.InitialDirectory = _panel.GetPropertiesDirectory();

                if (dlg.ShowDialog(Window.GetWindow(this)) != true) { return; }

                // The chosen folder is stored on the panel so the next export or import dialog
                // opens there.
                _panel.SetPropertiesDirectory(Path.GetDirectoryName(dlg.FileName));
                hr = _component.ExportConfiguration(dlg.FileName);
            }
            catch { }

            if (hr != HR.S_OK)
            {
                MessageBox.Show(Window.GetWindow(this), StringResources.ExportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void _importPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int hr = HR.E_FAIL;
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.AddExtension = true;
                dlg.DefaultExt = "xml";
                dlg.Filter = StringResources.XmlFilter;
                dlg.Title = StringResources.SelectFileCap;
                dlg.InitialDirectory = _panel.GetPropertiesDirectory();

                if (dlg.ShowDialog(Window.GetWindow(this)) != true) { return; }
                _panel.SetPropertiesDirectory(Path.GetDirectoryName(dlg.FileName));

                XmlDocument doc = new XmlDocument();
                doc.Load(dlg.FileName);
                // Only a file whose root element is named Splicer is accepted; a wrong root shows
                // its own message and returns before the generic error check. A missing file,
                // malformed XML or any other exception leaves hr at E_FAIL and shows the import
                // error.
                if (doc.DocumentElement.Name != "Splicer")
                {
                    MessageBox.Show(Window.GetWindow(this), StringResources.NotSplicerCfg, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The XML that XmlHelper.GetChildsXml extracts for the Settings child goes to the
                // component; the graph is redrawn only when the component accepts it.
                if ((hr = _component.SetConfiguration(XmlHelper.GetChildsXml(doc.DocumentElement, "Settings"))) == HR.S_OK) _panel.UpdateGraph(false);
            }
            catch { }

            if (hr != HR.S_OK)
            {
                MessageBox.Show(Window.GetWindow(this), StringResources.ImportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void _statisticsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            string statistics;
            // A successful call that returns null or empty text shows an informational message
            // instead of an empty statistics window.
            if (_component.GetStatistics(out statistics) == HR.S_OK)
            {
                if (string.IsNullOrEmpty(statistics))
                {
                    MessageBox.Show(Window.GetWindow(this), StringResources.NoStatisticsMsg, StringResources.NoStatisticsCap, MessageBoxButton.OK);
                    return;
                }

                StatisticsWindow wnd = new StatisticsWindow(_component, statistics);
                wnd.Owner = Window.GetWindow(this);
                wnd.ShowDialog();
            }
            else
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.GetStatisticsError, _component);
            }
        }

        private void _addOutputProgramMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Walks upstream from this node until it reaches an InputProgram, passing only through
            // input connectors with exactly one connection. A missing connector or any other
            // connection count aborts silently. For example, splicer <- splicer <- input program
            // reaches the program in two steps. A source that is not an IGraphItem ends the loop
            // with null, and the check below returns.
            IGraphItem item = this;
            while (item != null)
            {
                if (item is InputProgram) { break; }
                if (item.InputConnector == null || item.InputConnector.Connections.Count != 1) { return; }

                item = item.InputConnector.Connections[0].Source.GraphItem as IGraphItem;
            }

            InputProgram prog = item as InputProgram;
            if (prog == null) { return; }

            // The dialog gets the panel, the Encoded data type, the input program's component and
            // this splicer's current output programs. The new program is added to this splicer,
            // not to the input program.
            AddOutputProgramWindow wnd = new AddOutputProgramWindow(_panel, eDataType.Encoded, prog.Component, _component.GetOutputProgramsEnumerator());
            wnd.Owner = Window.GetWindow(this);
            if (wnd.ShowDialog() != true) { return; }

            SLGOutputProgram outputProgram;
            if (_component.AddOutputProgram2(wnd.OutputDevice, wnd.Index, wnd.PID, wnd.PidPCR, wnd.ProgramName, wnd.ProgramProvider, wnd.InputPIDs, wnd.OutputPIDs, out outputProgram) != HR.S_OK)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddOutputProgramError, _component);
                return;
            }
            _panel.UpdateGraph(false);
        }

        private void _deleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteFromGraph();
        }

        /// <summary>
        /// Runs before each opening so the menu follows the current mode. Configuring mode shows
        /// the add, delete, import and separator items and hides statistics. Otherwise statistics
        /// is shown, but enabled only while the graph is Running. Export is visible in both modes
        /// and needs an initialized component.
        /// </summary>
        private void Splicer_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (_panel.IsConfiguring)
            {
                _statisticsMenuItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                _statisticsMenuItem.Visibility = Visibility.Visible;
                _statisticsMenuItem.IsEnabled = _component.Graph.State == SLGGraphState.Running;
            }

            Visibility visibility = _panel.IsConfiguring ? Visibility.Visible : Visibility.Collapsed;
            _separator1.Visibility = visibility;
            _addOutputProgramMenuItem.Visibility = visibility;
            _separator2.Visibility = visibility;
            _deleteMenuItem.Visibility = visibility;

            _exportPropertiesMenuItem.IsEnabled = IsComponentInitialized;
            _importPropertiesMenuItem.Visibility = visibility;
        }
    }
}
