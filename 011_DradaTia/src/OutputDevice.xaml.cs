/*
 * Shows one output device of the graph as a node control on a GraphPanel, and provides the dialog
 * that edits that device. The control copies the device's name, brief info and initialized state
 * into dependency properties for binding, and refreshes them after dialogs close. Its context menu
 * opens properties, exports or imports the configuration as XML, deletes the device, shows
 * statistics or sets clocks. Which menu items appear depends on the panel's IsConfiguring flag.
 * The window is read-only when the panel is not configuring, and it keeps a working copy of the
 * configuration string that reaches the device only when OK calls SetConfiguration.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SLGraphClient;
using System.IO;
using Microsoft.Win32;
using System.Xml;

namespace DradaTia
{
    #region OutputDevice

    public partial class OutputDevice : UserControl, IGraphItem
    {
        /// <summary>
        /// Backing store for the IGraphItem IsSelected flag, registered as a dependency property so
        /// the XAML can bind to it; it defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(OutputDevice),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// This property and the two below hold copies of component state for binding. They do not
        /// follow the component by themselves, so they are only as current as the last UpdateInfo
        /// or UpdateClocks call.
        /// </summary>
        public static readonly DependencyProperty ComponentNameProperty =
            DependencyProperty.Register("ComponentName", typeof(string), typeof(OutputDevice),
                new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty ComponentInfoProperty =
            DependencyProperty.Register("ComponentInfo", typeof(string), typeof(OutputDevice),
                new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty IsComponentInitializedProperty =
            DependencyProperty.Register("IsComponentInitialized", typeof(bool), typeof(OutputDevice),
                new FrameworkPropertyMetadata(false));

        #region Members

        /// <summary>
        /// Host panel that supplies the graph, the current selection, the configuring mode and the
        /// remembered properties directory.
        /// </summary>
        private GraphPanel _panel;
        /// <summary>
        /// Server-side output device shown by this control; it is set once in the constructor.
        /// </summary>
        private SLGOutputDevice _component;

        #endregion

        #region Constructor

        /// <summary>
        /// Both fields must be assigned before UpdateInfo and UpdateClocks run, because both read
        /// _component.
        /// </summary>
        public OutputDevice(GraphPanel panel, SLGOutputDevice component)
        {
            InitializeComponent();
            _component = component;
            _panel = panel;
            UpdateInfo();
            UpdateClocks();
            ContextMenuOpening += OutputDevice_ContextMenuOpening;
        }

        #endregion

        #region IGraphItem

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        #endregion

        #region IOutputDevice

        public SLGOutputDevice Component
        {
            get { return _component; }
        }

        #endregion

        #region Connectors

        /// <summary>
        /// An output device only receives: the input connector comes from the XAML, and
        /// OutputConnector returns null, so nothing can be connected out of this node.
        /// </summary>
        public Connector InputConnector
        {
            get { return _inputConnector; }
        }

        public Connector OutputConnector
        {
            get { return null; }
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
        /// Pulls the current values from the component. It is called after a properties dialog
        /// closes because the dialog may have renamed or reconfigured the device.
        /// </summary>
        public void UpdateInfo()
        {
            ComponentName = _component.ToString();
            ComponentInfo = _component.BriefInfo;
            IsComponentInitialized = _component.IsInitialized;
        }

        /// <summary>
        /// Shows the clocks image only when the component reports clocks. Hidden, unlike Collapsed,
        /// keeps the image's layout space. The remaining assignments match UpdateInfo.
        /// </summary>
        public void UpdateClocks()
        {
            _clocksImage.Visibility = (_component.HasClocks ? Visibility.Visible : Visibility.Hidden);
            ComponentName = _component.ToString();
            ComponentInfo = _component.BriefInfo;
            IsComponentInitialized = _component.IsInitialized;
        }

        #endregion

        #region Programm Logic

        /// <summary>
        /// A nonzero result from RemoveOutputDevice counts as failure: the error box is shown and
        /// the panel is not redrawn. Zero redraws the panel with UpdateGraph(false).
        /// </summary>
        public void DeleteFromGraph()
        {
            var res = _panel.Graph.RemoveOutputDevice(_component);
            if (res != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.DeleteOutputDeviceError, _component);
                return;
            }
            _panel.UpdateGraph(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// A press anywhere inside the control, seen in the tunneling preview phase, selects this
        /// node on the panel. Handled is set back to false so child elements and the double-click
        /// handler still receive the press.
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
            var dlg = new OutputDeviceWindow(_component, !_panel.IsConfiguring);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
            UpdateInfo();
        }

        private void _exportPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // res starts as a nonzero failure code, so an exception thrown before
            // ExportConfiguration returns still leads to the error box. Cancelling the file dialog
            // returns early with no message.
            int res = unchecked((int)0x80004005);
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.AddExtension = true;
                dlg.DefaultExt = "xml";
                dlg.Filter = StringResources.XmlFilter;
                dlg.Title = StringResources.SelectFileCap;
                dlg.InitialDirectory = _panel.GetPropertiesDirectory();
                if (dlg.ShowDialog(Window.GetWindow(this)) != true)
                    return;
                // Stores the chosen folder on the panel so that the next export or import dialog
                // opens there.
                _panel.SetPropertiesDirectory(Path.GetDirectoryName(dlg.FileName));
                res = _component.ExportConfiguration(dlg.FileName);
            }
            catch { }
            if (res != 0)
            {
                MessageBox.Show(Window.GetWindow(this), StringResources.ExportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void _importPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Same failure-first pattern as export: any swallowed exception leaves res nonzero and
            // shows the import error.
            int res = unchecked((int)0x80004005);
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.AddExtension = true;
                dlg.DefaultExt = "xml";
                dlg.Filter = StringResources.XmlFilter;
                dlg.Title = StringResources.SelectFileCap;
                dlg.InitialDirectory = _panel.GetPropertiesDirectory();
                if (dlg.ShowDialog(Window.GetWindow(this)) != true)
                    return;
                _panel.SetPropertiesDirectory(Path.GetDirectoryName(dlg.FileName));
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops Load from resolving external resources, such as a DTD,
                // referenced by the file.
                doc.XmlResolver = null;
                doc.Load(dlg.FileName);
                // A root element other than OutputDevice is rejected. This return leaves the
                // method before the final check, so only this specific message is shown.
                if (doc.DocumentElement.Name != "OutputDevice")
                {
                    MessageBox.Show(Window.GetWindow(this), StringResources.NotOutputDeviceCfg, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Any exception from these attribute lookups, or from Load above, is swallowed by
                // the catch, and the generic import error follows because res is still nonzero.
                string filterName = XmlHelper.GetAttributeByName(doc.DocumentElement, "FilterName").Value;
                string templateName = XmlHelper.GetAttributeByName(doc.DocumentElement, "TypeDevice").Value;
                // ищем тип устройства в списке
                var e1 = _component.Graph.Server.GetOutputDevicesEnumenator();
                e1.Reset();
                // Linear search over the server's output device types for one whose FilterName and
                // DeviceType both match the file. The first match wins, and null after the loop
                // means the server offers no such type.
                SLGDeviceType type = null;
                while (e1.MoveNext())
                {
                    if (e1.Current.FilterName == filterName && e1.Current.DeviceType == templateName)
                    {
                        type = e1.Current;
                        break;
                    }
                }
                if (type == null)
                {
                    MessageBox.Show(Window.GetWindow(this), StringResources.DeviceTypeInvalid, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // проверяем совместимость
                if (_component.DeviceType != null)
                {
                    if (type.DeviceType != _component.DeviceType.DeviceType)
                    {
                        MessageBox.Show(Window.GetWindow(this), StringResources.DeviceTypeDiffers, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (_component.DeviceType != type)
                    {
                        if (MessageBoxResult.Yes != MessageBox.Show(Window.GetWindow(this), StringResources.FilterNameDiffers, StringResources.ImportCap, MessageBoxButton.YesNo, MessageBoxImage.Question))
                            return;
                    }
                }
                // применяем cfg
                if ((res = _component.SetConfiguration(null, type, doc.DocumentElement.InnerXml)) == 0)
                {
                    _panel.UpdateGraph(false);
                }
            }
            catch { }
            if (res != 0)
            {
                MessageBox.Show(Window.GetWindow(this), StringResources.ImportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void _deleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            DeleteFromGraph();
        }

        /// <summary>
        /// A zero result with empty text shows an informational box instead of the window. Any
        /// nonzero result shows the error box with the component.
        /// </summary>
        private void _statisticsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            string s;
            if (_component.GetStatistics(out s) == 0)
            {
                if (string.IsNullOrEmpty(s))
                {
                    MessageBox.Show(Window.GetWindow(this), StringResources.NoStatisticsMsg, StringResources.NoStatisticsCap, MessageBoxButton.OK);
                    return;
                }
                StatisticsWindow dlg = new StatisticsWindow(_component, s);
                dlg.Owner = Window.GetWindow(this);
                dlg.ShowDialog();
                return;
            }
            ErrorMessageBox.Show(Window.GetWindow(this), StringResources.GetStatisticsError, _component);
        }

        /// <summary>
        /// _panel.UpdateClocks runs whether or not SetClocks succeeded.
        /// </summary>
        private void _setClocksMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var res = _component.SetClocks();
            if (res != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.SetClocksError, _component);
            }
            _panel.UpdateClocks();
        }

        private void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var dlg = new OutputDeviceWindow(_component, !_panel.IsConfiguring);
            dlg.Owner = Window.GetWindow(this);
            dlg.ShowDialog();
            UpdateInfo();
        }

        /// <summary>
        /// The menu is rebuilt on each opening. In configuring mode, delete, set clocks and import
        /// are shown and statistics is collapsed. Otherwise statistics is shown, enabled only while
        /// the graph is Running. Export is enabled only for an initialized component, in either
        /// mode.
        /// </summary>
        private void OutputDevice_ContextMenuOpening(object sender, ContextMenuEventArgs e)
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
            const Visibility flag = Visibility.Visible;
            _deleteMenuItem.Visibility = (_panel.IsConfiguring ? flag : Visibility.Collapsed);
            _setClocksMenuItem.Visibility = (_panel.IsConfiguring ? flag : Visibility.Collapsed);
            _exportPropertiesMenuItem.IsEnabled = IsComponentInitialized;
            _importPropertiesMenuItem.Visibility = (_panel.IsConfiguring ? flag : Visibility.Collapsed);
        }

        #endregion
    }

    #endregion

    #region OutputDeviceWindow

    public partial class OutputDeviceWindow : Window
    {
        #region Members

        /// <summary>
        /// Device being edited; it is changed only through SetConfiguration when OK is pressed.
        /// </summary>
        private SLGOutputDevice _outputDevice;
        /// <summary>
        /// Type currently chosen in the dialog, starting as the device's own type, which may be
        /// null.
        /// </summary>
        private SLGDeviceType _deviceType;
        private bool _isReadOnly;
        /// <summary>
        /// Working configuration that PropertiesWindow edits and OK applies. _defaultConfiguration
        /// holds the chosen type's configuration and is passed to PropertiesWindow alongside it.
        /// </summary>
        private string _configuration;
        private string _defaultConfiguration;

        #endregion

        #region Constructor

        /// <summary>
        /// A device without a type leaves _defaultConfiguration unset. In read-only mode the combo
        /// box holds only the current type, and OK and Cancel are hidden.
        /// </summary>
        public OutputDeviceWindow(SLGOutputDevice outputDevice, bool isReadOnly)
        {
            InitializeComponent();
            _outputDevice = outputDevice;
            _isReadOnly = isReadOnly;
            _deviceType = outputDevice.DeviceType;
            if (_deviceType != null)
            {
                _deviceType.GetConfiguration(out _defaultConfiguration);
            }
            _outputDevice.GetConfiguration(out _configuration);
            // device type
            if (_isReadOnly)
            {
                _nameTextBox.IsReadOnly = true;
                _typeComboBox.Items.Add(outputDevice.DeviceType);
                _typeComboBox.SelectedIndex = 0;
                _okButton.Visibility = System.Windows.Visibility.Collapsed;
                _cancelButton.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // add posible items
                var e = outputDevice.Graph.Server.GetOutputDevicesEnumenator();
                e.Reset();
                while (e.MoveNext())
                {
                    if (outputDevice.DeviceType == null ||
                        outputDevice.DeviceType.DeviceType == e.Current.DeviceType)
                        _typeComboBox.Items.Add(e.Current);
                }
                // Selecting the current type raises SelectionChanged. The handler returns early
                // because _deviceType already equals that type, or because the selection is null,
                // so the loaded configuration is kept.
                if (_typeComboBox.Items.Count > 0)
                {
                    _typeComboBox.SelectedItem = outputDevice.DeviceType;
                }
            }
            _nameTextBox.Text = outputDevice.Name;
            // HasConfiguration returning zero is taken to mean that the type has properties to
            // edit.
            _propertiesButton.IsEnabled = (outputDevice.DeviceType != null && (outputDevice.DeviceType.HasConfiguration() == 0));
        }

        #endregion

        #region Events

        /// <summary>
        /// When the dialog is editable, the name, the selected type and the working configuration
        /// are applied in one call. On a nonzero result the dialog stays open after the error box.
        /// </summary>
        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_isReadOnly)
            {
                if (_outputDevice.SetConfiguration(
                        _nameTextBox.Text,
                        _typeComboBox.SelectedItem as SLGDeviceType,
                        _configuration) != 0)
                {
                    ErrorMessageBox.Show(this, StringResources.ApplyCfgError, _outputDevice);
                    return;
                }
            }
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Edits are kept only when PropertiesWindow returns true and this dialog is editable. They
        /// reach the device later through OK.
        /// </summary>
        private void _propertiesButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new PropertiesWindow(_configuration, _defaultConfiguration, _isReadOnly);
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                if (!_isReadOnly)
                {
                    _configuration = dlg.Configuration;
                }
            }
        }

        /// <summary>
        /// Choosing a different type throws away the edited configuration and replaces it with the
        /// new type's default. The properties button then follows that type's HasConfiguration
        /// result.
        /// </summary>
        private void _typeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var type = _typeComboBox.SelectedItem as SLGDeviceType;
            if (type == null)
                return;
            if (_deviceType == type)
                return;
            _deviceType = type;
            _deviceType.GetConfiguration(out _defaultConfiguration);
            _configuration = _defaultConfiguration;
            _propertiesButton.IsEnabled = (type.HasConfiguration() == 0);
        }

        /// <summary>
        /// Moves the window back if its left or top edge would start off-screen at a negative
        /// coordinate.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Left < 0)
                Left = 0;
            if (Top < 0)
                Top = 0;
        }

        /// <summary>
        /// OK needs both a non-empty name and at least one listed type.
        /// </summary>
        private void _nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            _okButton.IsEnabled = (_typeComboBox.Items.Count > 0 && !string.IsNullOrEmpty(_nameTextBox.Text));
        }

        #endregion
    }

    #endregion
}
