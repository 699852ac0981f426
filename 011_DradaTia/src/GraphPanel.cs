/*
 * Draws a graph-client graph on a WPF canvas as a left-to-right diagram and runs its configuration
 * session. UpdateGraph rebuilds every visual from the graph. It creates the output devices first,
 * then each input device with its chain of input programs, title engines, encoders, splicers and
 * output programs. Each parent's output connector is joined to its child's input connector by a
 * Connection. MeasureOverride and ArrangeOverride then follow those connections from each input
 * device, stacking subtrees vertically in fixed columns with the output devices in a row beneath.
 * BeginConfiguration and EndConfiguration bracket an editing session and set IsConfiguring, and
 * the add methods rebuild the view after changing the graph.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.Win32;
using System.IO;
using SLGraphClient;

namespace DradaTia
{
    public class GraphPanel : Canvas
    {
        /// <summary>
        /// Graph client object that everything here reads and edits; UpdateGraph does nothing while
        /// it is null, but the other public methods call into it directly, so it has to be set
        /// first.
        /// </summary>
        private SLGGraph _graph;
        /// <summary>
        /// Set only after BeginConfiguration succeeds, and cleared by EndConfiguration whenever the
        /// user does not back out, even if EndConfigure reports an error.
        /// </summary>
        private bool _isConfiguring;
        /// <summary>
        /// Rebuilt on every UpdateGraph; the layout passes read the two device lists, and
        /// ArrangeOverride lays out every entry of _connections.
        /// </summary>
        private List<InputDevice> _inputDevices = new List<InputDevice>();
        private List<OutputDevice> _outputDevices = new List<OutputDevice>();
        private List<Connection> _connections = new List<Connection>();
        private IGraphItem _selectedItem;

        /// <summary>
        /// Layout constants in device-independent units: each column is _itemWidth wide, columns
        /// are _itemWidth + _horizontalPadding = 140 apart, and the first starts _margin from the
        /// left edge.
        /// </summary>
        private double _itemWidth = 100;
        private double _margin = 10;
        private double _horizontalPadding = 40;
        private double _verticalPadding = 10;
        
        public SLGraphClient.SLGGraph Graph
        {
            get
            {
                return _graph;
            }
            set
            {
                _graph = value;
            }
        }
        public bool IsConfiguring
        {
            get
            {
                return _isConfiguring;
            }
        }
        public IGraphItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // The old item is deselected only when a different item is chosen, so re-selecting
                // the same item keeps it selected; assigning null deselects without selecting
                // anything.
                if (_selectedItem != null && _selectedItem != value)
                {
                    _selectedItem.IsSelected = false;
                }
                _selectedItem = value;
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = true;
                }
            }
        }

        private ScaleTransform _scaleTransform = new ScaleTransform();

        public GraphPanel()
        {
            _scaleTransform.ScaleX = 1;
            _scaleTransform.ScaleY = 1;
        }

        /// <summary>
        /// Refreshes the info of every OutputProgram currently on the canvas; other children fail
        /// the as-cast and are skipped.
        /// </summary>
        public void UpdateAllOutputProgramInfo()
        {
            foreach(UIElement child in Children)
            {
                OutputProgram outOut = child as OutputProgram;
                if (outOut != null)
                    outOut.UpdateInfo();
            }
        }
        /// <summary>
        /// Only a failing BeginConfigure aborts, returning false and leaving IsConfiguring
        /// unchanged. Repair, parse and CPU-usage failures are reported, but the canvas is still
        /// rebuilt from the local graph without reloading and the session is marked open.
        /// </summary>
        public bool BeginConfiguration()
        {
            if(_graph.BeginConfigure() != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.StartCfgError, _graph);
                return false;
            }
            _graph.RepairComponents();
            if(_graph.ParseProgram() != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.ParseError, _graph);
            }
            UInt32 devCount;
            UInt64 totalUsage, availableUsage;
            // Only the returned status is checked; the out values are not read here.
            if(_graph.UpdateCPUUsage(out devCount, out totalUsage, out availableUsage) != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.UpdateCfgError, _graph);
            }
            UpdateGraph(false);
            _isConfiguring = true;
            return true;
        }
        /// <summary>
        /// Returns false when the user backs out, leaving the session open. With, say, an
        /// uninitialized encoder the user is warned: No returns false, while Yes skips the save
        /// prompt so EndConfigure(false) runs. Otherwise, when CheckChanges returns 0, the user
        /// picks Yes (save), No (do not save) or Cancel (return false).
        /// </summary>
        public bool EndConfiguration(bool bUpdate)
        {
            bool bSave = false;
            bool bCheck = true;
            string uninililized = GetUninitializedComponents();
            if(!string.IsNullOrEmpty(uninililized))
            {
                if(
                    MessageBoxResult.No ==
                    System.Windows.MessageBox.Show(
                        Window.GetWindow(this),
                        string.Format(StringResources.ComponentsCfgError, uninililized),
                        StringResources.AbortCfgCap,
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Warning))
                {
                    return false;
                }
                bCheck = false;
            }
            if(bCheck && (_graph.CheckChanges() == 0))
            {
                MessageBoxResult result = System.Windows.MessageBox.Show(Window.GetWindow(this), StringResources.SaveCfgMsg, StringResources.SaveCap, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if(result == MessageBoxResult.Cancel)
                {
                    return false;
                }
                bSave = (result == MessageBoxResult.Yes);
            }
            // A failing EndConfigure is only reported; the panel still leaves configuration mode
            // and reloads when bUpdate is set.
            if(_graph.EndConfigure(bSave) != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.EndCfgError, _graph);
            }
            _isConfiguring = false;
            if(bUpdate)
            {
                UpdateGraph(true);
            }
            return true;
        }
        /// <summary>
        /// Runs up to two dialogs: the device-type picker, then a property editor seeded with the
        /// type's configuration when that configuration is non-empty. Cancelling either adds
        /// nothing. After a successful add, the program is re-parsed and the canvas rebuilt without
        /// reloading.
        /// </summary>
        public void AddInputDevice()
        {
            AddInputDeviceWindow window = new AddInputDeviceWindow(_graph.Server);
            window.Owner = Window.GetWindow(this);
            string cfg;
            if(window.ShowDialog() != true)
                return;

            window.DeviceType.GetConfiguration(out cfg);
            if (!string.IsNullOrEmpty(cfg))
            {
                PropertiesWindow editWindow = new PropertiesWindow(cfg, cfg, false);
                editWindow.Owner = Window.GetWindow(this);

                if (editWindow.ShowDialog() != true)
                    return;

                cfg = editWindow.Configuration;
            }

            SLGraphClient.SLGInputDevice newDevice;
            if (_graph.AddInputDevice(window.DeviceType, window.DeviceName, cfg, out newDevice) != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddInputDeviceError, _graph);
                return;
            }
            if(_graph.ParseProgram() != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.ParseError, _graph);
            }
            UpdateGraph(false);
        }

        /// <summary>
        /// Lets the user pick any output device type and a name, then hands off to the overload
        /// that edits the configuration and adds the device.
        /// </summary>
        public void AddOutputDevice()
        {
            AddOutputDeviceWindow window = new AddOutputDeviceWindow(_graph.Server);
            window.Owner = Window.GetWindow(this);
            string cfg;

            if(window.ShowDialog() != true)
                return;

            window.DeviceType.GetConfiguration(out cfg);

            AddOutputDevice(window.DeviceType, window.DeviceName);
        }

        /// <summary>
        /// Same flow, with dataType passed to the picker; returns the new device, or null when a
        /// dialog is cancelled or the add fails.
        /// </summary>
        public SLGOutputDevice AddOutputDevice(eDataType dataType)
        {
            AddOutputDeviceWindow  window = new AddOutputDeviceWindow(_graph.Server, dataType);
            window.Owner = Window.GetWindow(this);
            string cfg;

            if (window.ShowDialog() != true)
                return null;

            window.DeviceType.GetConfiguration(out cfg);

            return AddOutputDevice(window.DeviceType, window.DeviceName);
        }

        /// <summary>
        /// Shows the property editor only when the type supplies a non-empty configuration; an
        /// empty one is passed to the graph as it is. On success the canvas is rebuilt without
        /// reloading.
        /// </summary>
        public SLGOutputDevice AddOutputDevice(SLGDeviceType deviceType, string name)
        {
            string cfg;
            deviceType.GetConfiguration(out cfg);

            if (!string.IsNullOrEmpty(cfg))
            {
                PropertiesWindow editWindow = new PropertiesWindow(cfg, cfg, false);
                editWindow.Owner = Window.GetWindow(this);

                if (editWindow.ShowDialog() != true)
                    return null;

                cfg = editWindow.Configuration;
            }

            SLGraphClient.SLGOutputDevice componentOut;
            if (_graph.AddOutputDevice(deviceType, name, cfg, out componentOut) != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddOutputDeviceError, _graph);
                return null;
            }

            UpdateGraph(false);

            return componentOut;
        }

        /// <summary>
        /// Re-parses the graph's program and only reports a failure; the canvas is not rebuilt.
        /// </summary>
        public void ParseProgram()
        {
            if (_graph.ParseProgram() != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.ParseError, _graph);
            }
        }

        /// <summary>
        /// With bReload, _graph.Update() runs first, and a failure there leaves the current visuals
        /// untouched. Otherwise, or after a successful update, every child, device list entry and
        /// connection is discarded and recreated.
        /// </summary>
        public void UpdateGraph(bool bReload)
        {
            if (_graph == null)
                return;

            if (bReload)
            {
                if (_graph.Update() != 0)
                {
                    ErrorMessageBox.Show(Window.GetWindow(this), StringResources.UpdateCfgError, _graph);
                    return;
                }
            }
            _inputDevices.Clear();
            _outputDevices.Clear();
            _connections.Clear();
            Children.Clear();

            // Output devices are created before any program so that UpdateOutputPrograms can find
            // them in _outputDevices and link each output program to its device.
            IEnumerator<SLGOutputDevice> outEnum = _graph.GetOutputDevicesEnumerator();
            outEnum.Reset();
            while(outEnum.MoveNext())
            {
                OutputDevice device = new OutputDevice(this, outEnum.Current);
                _outputDevices.Add(device);
                Children.Add(device);
            }
            IEnumerator<SLGInputDevice> inEnum = _graph.GetInputDevicesEnumerator();
            inEnum.Reset();
            while(inEnum.MoveNext())
            {
                InputDevice device = new InputDevice(this, inEnum.Current);
                _inputDevices.Add(device);
                Children.Add(device);

                // Builds the input device's whole downstream tree, attached to the device's output
                // connector.
                UpdateInputPrograms(device.OutputConnector, inEnum.Current.GetInputProgramsEnumerator());
            }
        }
        /// <summary>
        /// Forwards the clock refresh to devices only; programs, title engines, encoders and
        /// splicers are not asked.
        /// </summary>
        public void UpdateClocks()
        {
            foreach (InputDevice inDevice in _inputDevices)
            {
                inDevice.UpdateClocks();
            }
            foreach (OutputDevice outDevice in _outputDevices)
            {
                outDevice.UpdateClocks();
            }
        }

        /// <summary>
        /// Returns the stored directory if it still exists. Returns an empty string when the value
        /// is missing, not a string or names no existing directory. Returns null when reading
        /// throws, which includes the key being absent, because OpenSubKey then returns null.
        /// </summary>
        public string GetPropertiesDirectory()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\PrivaDor-NSK\\DradaTia"))
                {
                    string directory = key.GetValue("PropertiesDirectory", string.Empty) as string;
                    return Directory.Exists(directory) ? directory : string.Empty;
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Creates the key if needed and stores the value; any failure is swallowed, so callers get
        /// no sign that the value was not saved.
        /// </summary>
        public void SetPropertiesDirectory(string directory)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\PrivaDor-NSK\\DradaTia"))
                {
                    key.SetValue("PropertiesDirectory", directory);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each input program, adds a node and a link from the source, then builds its title
        /// engines, encoders, splicers and output programs, all fed from the program's output
        /// connector.
        /// </summary>
        private void UpdateInputPrograms(Connector sourceConnector, IEnumerator<SLGInputProgram> inProgEnum)
        {
            inProgEnum.Reset();
            while(inProgEnum.MoveNext())
            {
                InputProgram outProg = new InputProgram(this, inProgEnum.Current);
                Children.Add(outProg);

                Connection connection = new Connection(sourceConnector, outProg.InputConnector);
                _connections.Add(connection);
                Children.Add(connection);

                UpdateTitleEngines(outProg.OutputConnector, inProgEnum.Current.GetTitleEnginesEnumerator());
                UpdateEncoders(outProg.OutputConnector, inProgEnum.Current.GetEncodersEnumerator());
                UpdateSplicers(outProg.OutputConnector, inProgEnum.Current.GetSplicersEnumerator());
                UpdateOutputPrograms(outProg.OutputConnector, inProgEnum.Current.GetOutputProgramsEnumerator());
            }
        }
        /// <summary>
        /// Title engines can feed both encoders and output programs, so both are built from the
        /// engine's output connector.
        /// </summary>
        private void UpdateTitleEngines(Connector sourceConnector, IEnumerator<SLGTitleEngine> teEnum)
        {
            teEnum.Reset();
            while (teEnum.MoveNext())
            {
                TitleEngine outTitleEngine = new TitleEngine(this, teEnum.Current);
                Children.Add(outTitleEngine);

                Connection connection = new Connection(sourceConnector, outTitleEngine.InputConnector);
                _connections.Add(connection);
                Children.Add(connection);

                UpdateEncoders(outTitleEngine.OutputConnector, teEnum.Current.GetEncodersEnumerator());
                UpdateOutputPrograms(outTitleEngine.OutputConnector, teEnum.Current.GetOutputProgramsEnumerator());
            }
        }
        /// <summary>
        /// Each encoder's output connector feeds only output programs.
        /// </summary>
        private void UpdateEncoders(Connector sourceConnector, IEnumerator<SLGEncoder> encoderEnum)
        {
            encoderEnum.Reset();
            while(encoderEnum.MoveNext())
            {
                Encoder outEncoder = new Encoder(this, encoderEnum.Current);
                Children.Add(outEncoder);

                Connection connection = new Connection(sourceConnector, outEncoder.InputConnector);
                _connections.Add(connection);
                Children.Add(connection);

                UpdateOutputPrograms(outEncoder.OutputConnector, encoderEnum.Current.GetOutputProgramsEnumerator());
            }
        }
        /// <summary>
        /// Splicers are built like encoders: a node, a link from the source, then their output
        /// programs.
        /// </summary>
        private void UpdateSplicers(Connector sourceConnector, IEnumerator<SLGSplicer> splicerEnum)
        {
            splicerEnum.Reset();
            while(splicerEnum.MoveNext())
            {
                Splicer outSplicer = new Splicer(this, splicerEnum.Current);
                Children.Add(outSplicer);

                Connection connection = new Connection(sourceConnector, outSplicer.InputConnector);
                _connections.Add(connection);
                Children.Add(connection);

                UpdateOutputPrograms(outSplicer.OutputConnector, splicerEnum.Current.GetOutputProgramsEnumerator());
            }
        }
        /// <summary>
        /// Besides the link from its source, each output program is linked to the first entry of
        /// _outputDevices whose Component equals the program's Device; when none matches, it gets
        /// no outgoing link.
        /// </summary>
        private void UpdateOutputPrograms(Connector sourceConnector, IEnumerator<SLGOutputProgram> outProgEnum)
        {
            outProgEnum.Reset();
            while(outProgEnum.MoveNext())
            {
                OutputProgram outProg = new OutputProgram(this, outProgEnum.Current);
                Children.Add(outProg);

                Connection connection = new Connection(sourceConnector, outProg.InputConnector);
                _connections.Add(connection);
                Children.Add(connection);

                foreach(OutputDevice outOut in _outputDevices)
                {
                    if(outOut.Component == outProgEnum.Current.Device)
                    {
                        connection = new Connection(outProg.OutputConnector, outOut.InputConnector);
                        _connections.Add(connection);
                        Children.Add(connection);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Computes the panel size with the same vertical stacking as ArrangeOverride, without
        /// placing anything. The width holds one input column, four program columns and one column
        /// per output device; with two output devices that is 100 + 6 × 140 + 20 = 960.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double panelHeight = _margin;
            foreach(InputDevice inDevice in _inputDevices)
            {
                double startPanelHeight = panelHeight;
                MeasureGraphItems(inDevice.OutputConnector, ref panelHeight);
                // An input device reserves at least its own height plus padding even when its
                // subtree is shorter, and the next device starts below whichever is taller.
                panelHeight = Math.Max(panelHeight, startPanelHeight + inDevice.Height + _verticalPadding);
            }
            double maxHeight = 0;
            foreach(OutputDevice outDevice in _outputDevices)
            {
                maxHeight = Math.Max(maxHeight, outDevice.Height);
            }

            // The output-device row sits below all subtrees, so its tallest member adds to the
            // height.
            return new Size(
                _itemWidth + (4 + _outputDevices.Count) * (_itemWidth + _horizontalPadding) + 2 * _margin,
                panelHeight + maxHeight + _margin);
        }
        /// <summary>
        /// Advances panelHeight depth first by the height of each subtree under connector. A sink
        /// whose OutputConnector is null adds nothing here; any other sink reserves at least its
        /// own height plus padding.
        /// </summary>
        private void MeasureGraphItems(Connector connector, ref double panelHeight)
        {
            if(connector != null)
            {
                foreach(Connection connection in connector.Connections)
                {
                    double startPanelHeight = panelHeight;

                    IGraphItem graphItem = connection.Sink.GraphItem as IGraphItem;
                    if(graphItem.OutputConnector != null)
                    {
                        MeasureGraphItems(graphItem.OutputConnector, ref panelHeight);
                        panelHeight = Math.Max(panelHeight, startPanelHeight + connection.Sink.GraphItem.Height + _verticalPadding);
                    }
                }
            }
        }
        /// <summary>
        /// Places each input device in column 0 at the top of its subtree, places the subtree items
        /// through ArrangeGraphItems, then places the output devices left to right in a row below
        /// everything.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double panelHeight = _margin;
            foreach(InputDevice inDevice in _inputDevices)
            {
                double startPanelHeight = panelHeight;
                ArrangeGraphItems(inDevice.OutputConnector, ref panelHeight);
                panelHeight = Math.Max(panelHeight, startPanelHeight + inDevice.Height + _verticalPadding);

                inDevice.Arrange(new Rect(_margin, startPanelHeight, _itemWidth, inDevice.Height));
            }

            double maxHeight = 0;
            // Output devices start after the input column and the four program columns, at 5 × 140
            // + 10 = 710. With two devices they sit at x 710 and 850, and the second ends 10 short
            // of the 960 width.
            double outputsX = (2 + 2 + 1) * (_horizontalPadding + _itemWidth) + _margin;
            foreach(OutputDevice outDevice in _outputDevices)
            {
                maxHeight = Math.Max(maxHeight, outDevice.Height);
                outDevice.Arrange(new Rect(outputsX, panelHeight, _itemWidth, outDevice.Height));
                outputsX += _itemWidth + _horizontalPadding;
            }

            // Same formula as MeasureOverride, so the arranged size equals the measured one.
            Size graphPanelSize = new Size(
                _itemWidth + (4 + _outputDevices.Count) * (_itemWidth + _horizontalPadding) + 2 * _margin,
                panelHeight + maxHeight + _margin);

            // Each connection spans the whole panel and recomputes its path here, after every
            // graph item has been placed.
            Point startPoint = new Point(0, 0);
            foreach(Connection connection in _connections)
            {
                connection.Arrange(new Rect(startPoint, graphPanelSize));
                connection.UpdatePathGeometry();
            }
            return graphPanelSize;
        }
        /// <summary>
        /// Places each sink at the vertical offset where its subtree starts, in the column for its
        /// type. Example, with nothing deeper: an input program of height 50 at y 10 feeds two
        /// output programs of height 30. They go to y 10 and y 50, and panelHeight reaches 90. The
        /// caller's minimum, 10 + 50 + 10 = 70, is smaller, so 90 stands.
        /// </summary>
        private void ArrangeGraphItems(Connector connector, ref double panelHeight)
        {
            if(connector != null)
            {
                foreach(Connection connection in connector.Connections)
                {
                    double startPanelHeight = panelHeight;

                    IGraphItem graphItem = connection.Sink.GraphItem as IGraphItem;
                    if(graphItem.OutputConnector != null)
                    {
                        ArrangeGraphItems(graphItem.OutputConnector, ref panelHeight);
                        panelHeight = Math.Max(panelHeight, startPanelHeight + connection.Sink.GraphItem.Height + _verticalPadding);
                        double posX;

                        // Column by sink type: 1 input program (x 150), 2 title engine (290), 3
                        // encoder or splicer (430), 4 output program (570); any other type stays
                        // in column 0.
                        int n = 0;
                        if(connection.Sink.GraphItem is InputProgram)
                            n = 1;
                        else if(connection.Sink.GraphItem is TitleEngine)
                            n = 2;
                        else if(connection.Sink.GraphItem is Encoder ||
                            connection.Sink.GraphItem is Splicer)
                        {
                            n = 3;
                        }
                        else if(connection.Sink.GraphItem is OutputProgram)
                            n = 4;

                        posX = (_horizontalPadding + _itemWidth) * n + _margin;

                        connection.Sink.GraphItem.Arrange(new Rect(posX, startPanelHeight, _itemWidth, connection.Sink.GraphItem.Height));
                    }
                }
            }
        }

        /// <summary>
        /// Lists every component whose IsInitialized is false, one per line as two spaces, its
        /// ToString text and a newline. It walks the same tree UpdateGraph builds and then the
        /// output devices. An empty result is what EndConfiguration takes to mean that nothing is
        /// uninitialized.
        /// </summary>
        private string GetUninitializedComponents()
        {
            string uninitialized = "";
            IEnumerator<SLGInputDevice> inEnum = _graph.GetInputDevicesEnumerator();
            inEnum.Reset();
            while (inEnum.MoveNext())
            {
                if (!inEnum.Current.IsInitialized)
                {
                    uninitialized += "  " + inEnum.Current.ToString() + "\n";
                }
                IEnumerator<SLGInputProgram> inProgEnum = inEnum.Current.GetInputProgramsEnumerator();
                inProgEnum.Reset();
                while (inProgEnum.MoveNext())
                {
                    if (!inProgEnum.Current.IsInitialized)
                    {
                        uninitialized += "  " + inProgEnum.Current.ToString() + "\n";
                    }

                    uninitialized += GetUninitializedTitleEngines(inProgEnum.Current.GetTitleEnginesEnumerator());
                    uninitialized += GetUninitializedEncoders(inProgEnum.Current.GetEncodersEnumerator());
                    uninitialized += GetUninitializedSplicers(inProgEnum.Current.GetSplicersEnumerator());
                    uninitialized += GetUninitializedOutputPrograms(inProgEnum.Current.GetOutputProgramsEnumerator());
                }
            }
            IEnumerator<SLGOutputDevice> outEnum = _graph.GetOutputDevicesEnumerator();
            outEnum.Reset();
            while(outEnum.MoveNext())
            {
                if (!outEnum.Current.IsInitialized)
                {
                    uninitialized += "  " + outEnum.Current.ToString() + "\n";
                }
            }

            return uninitialized;
        }
        /// <summary>
        /// Output programs are leaves in this walk; their devices are covered by the output-device
        /// loop.
        /// </summary>
        private string GetUninitializedOutputPrograms(IEnumerator<SLGOutputProgram> outProgEnum)
        {
            string uninitialized = "";
            outProgEnum.Reset();
            while(outProgEnum.MoveNext())
            {
                if (!outProgEnum.Current.IsInitialized)
                {
                    uninitialized += "  " + outProgEnum.Current.ToString() + "\n";
                }
            }
            return uninitialized;
        }
        /// <summary>
        /// Each encoder is listed before its own output programs.
        /// </summary>
        private string GetUninitializedEncoders(IEnumerator<SLGEncoder> encoderEnum)
        {
            string uninitialized = "";
            encoderEnum.Reset();
            while(encoderEnum.MoveNext())
            {
                if (!encoderEnum.Current.IsInitialized)
                {
                    uninitialized += "  " + encoderEnum.Current.ToString() + "\n";
                }
                uninitialized += GetUninitializedOutputPrograms(encoderEnum.Current.GetOutputProgramsEnumerator());
            }
            return uninitialized;
        }
        private string GetUninitializedSplicers(IEnumerator<SLGSplicer> splicerEnum)
        {
            string uninitialized = "";
            splicerEnum.Reset();
            while (splicerEnum.MoveNext())
            {
                if (!splicerEnum.Current.IsInitialized)
                {
                    uninitialized += "  " + splicerEnum.Current.ToString() + "\n";
                }
                uninitialized += GetUninitializedOutputPrograms(splicerEnum.Current.GetOutputProgramsEnumerator());
            }
            return uninitialized;
        }
        /// <summary>
        /// A title engine's output programs are listed before its encoders and their output
        /// programs.
        /// </summary>
        private string GetUninitializedTitleEngines(IEnumerator<SLGTitleEngine> teEnum)
        {
            string uninitialized = "";
            teEnum.Reset();
            while (teEnum.MoveNext())
            {
                if (!teEnum.Current.IsInitialized)
                {
                    uninitialized += "  " + teEnum.Current.ToString() + "\n";
                }
                uninitialized += GetUninitializedOutputPrograms(teEnum.Current.GetOutputProgramsEnumerator());
                uninitialized += GetUninitializedEncoders(teEnum.Current.GetEncodersEnumerator());
            }
            return uninitialized;
        }

    }
}
