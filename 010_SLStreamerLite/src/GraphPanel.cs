/*
 * Draws the graph held in an SLGGraph as a canvas of item controls joined by Connection controls,
 * and drives the graph's configuration mode. UpdateGraph rebuilds every child from the graph's
 * enumerators: output devices first, then each input device with its chain of input programs,
 * title engines, encoders, splicers and output programs, each linked to its source's output
 * connector. MeasureOverride and ArrangeOverride then walk those connections from each input
 * device's output connector to lay the items out as rows of a tree, with each item type in a fixed
 * column and the output devices in one row beneath. BeginConfiguration and EndConfiguration
 * bracket an editing session, and the latter lists uninitialized components by the same traversal
 * and asks whether to save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;

using SLGraphClient;

namespace SLStreamerLite
{
    /// <summary>
    /// Graph must be set before BeginConfiguration, EndConfiguration or ParseProgram; only
    /// UpdateGraph checks it for null.
    /// </summary>
    public class GraphPanel : System.Windows.Controls.Canvas
    {
        public GraphPanel()
        {
            _scaleTransform.ScaleX = 1.0;
            _scaleTransform.ScaleY = 1.0;
        }

        public SLGGraph Graph
        {
            get { return _graph; }
            // Assigning a graph does not redraw; UpdateGraph must be called to rebuild the
            // children.
            set
            {
                _graph = value;
            }
        }
        public bool IsConfiguring
        {
            // True from a successful BeginConfiguration until an EndConfiguration call that
            // returns true.
            get { return _isConfiguring; }
        }

        public IGraphItem SelectedItem
        {
            get { return _selectedItem; }
            // Clears the flag on the old item only when it differs from the new one, so
            // reassigning the same item leaves it selected; null clears the selection.
            set
            {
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

        public bool BeginConfiguration()
        {
            // A nonzero result is treated as failure by every graph call here, but only this one
            // aborts; IsConfiguring then stays false.
            if (_graph.BeginConfigure() != 0)
            {
                ErrorMessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.StartCfgError, _graph);
                return false;
            }
            _graph.RepairComponents();
            // Parse and usage-update failures are only reported; configuration mode is still
            // entered.
            if (_graph.ParseProgram() != 0)
            {
                ErrorMessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.ParseError, _graph);
            }
            uint cpuUsage;
            ulong memUsage, memAvail;
            // The usage figures are read into locals and discarded; only the call's success is
            // checked.
            if (_graph.UpdateCPUUsage(out cpuUsage, out memUsage, out memAvail) != 0)
            {
                ErrorMessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.UpdateCfgError, _graph);
            }
            _isConfiguring = true;
            return true;
        }
        public bool EndConfiguration(bool bUpdate)
        {
            bool bSave = false;
            bool verify = true;
            // An empty string means every component reports itself initialized.
            string uninitialized = GetUninitializedComponents();
            if (!string.IsNullOrEmpty(uninitialized))
            {
                // No keeps configuration mode and returns false; Yes skips the change check, so
                // configuration ends without a save question and without saving.
                if (MessageBoxResult.No == MessageBox.Show(System.Windows.Window.GetWindow(this), string.Format(StringResources.ComponentsCfgError, uninitialized), StringResources.AbortCfgCap, MessageBoxButton.YesNo, MessageBoxImage.Warning))
                {
                    return false;
                }
                else
                {
                    verify = false;
                }
            }
            if (verify)
            {
                // The save question appears only when CheckChanges returns zero; for any other
                // result bSave stays false.
                if (_graph.CheckChanges() == 0)
                {
                    MessageBoxResult result = MessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.SaveCfgMsg, StringResources.SaveCap, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Cancel)
                    {
                        // Cancel returns false and leaves configuration mode active.
                        return false;
                    }
                    bSave = result == MessageBoxResult.Yes;
                }
            }
            if (_graph.EndConfigure(bSave) != 0)
            {
                // An EndConfigure failure is reported, but IsConfiguring is still cleared and true
                // returned.
                ErrorMessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.EndCfgError, _graph);
            }
            _isConfiguring = false;
            if (bUpdate)
            {
                // Reloads from the graph, then rebuilds the controls.
                UpdateGraph(true);
            }
            return true;
        }

        public void ParseProgram()
        {
            if (_graph.ParseProgram() != 0)
            {
                ErrorMessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.ParseError, _graph);
            }
        }

        public void UpdateGraph(bool bReload)
        {
            if (_graph == null)
            {
                return;
            }

            if (bReload)
            {
                // If the reload fails the method returns before clearing, so the previous drawing
                // stays on screen.
                if (_graph.Update() != 0)
                {
                    ErrorMessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.UpdateCfgError, _graph);
                    return;
                }
            }

            // Everything is rebuilt from scratch; the lists and Children are cleared together so
            // layout never sees controls from the old graph.
            _inputDevices.Clear();
            _outputDevices.Clear();
            _connections.Clear();

            this.Children.Clear();

            // Output devices are created first because UpdateOutputPrograms links each output
            // program to an already created OutputDevice; built later, those links would be
            // missing.
            System.Collections.Generic.IEnumerator<SLGOutputDevice> outDevEnum = _graph.GetOutputDevicesEnumerator();
            outDevEnum.Reset();

            while (outDevEnum.MoveNext())
            {
                var outDev = new OutputDevice(this, outDevEnum.Current);
                _outputDevices.Add(outDev);
                this.Children.Add(outDev);
            }

            System.Collections.Generic.IEnumerator<SLGInputDevice> inDevEnum = _graph.GetInputDevicesEnumerator();
            inDevEnum.Reset();
            while (inDevEnum.MoveNext())
            {
                var inDev = new InputDevice(this, inDevEnum.Current);
                _inputDevices.Add(inDev);
                this.Children.Add(inDev);

                // Each input device's subtree is built depth-first from its output connector.
                UpdateInputPrograms(inDev.OutputConnector, inDevEnum.Current.GetInputProgramsEnumerator());
            }
        }

        public void UpdateClocks()
        {
            foreach (var inDev in _inputDevices)
            {
                inDev.UpdateClocks();
            }
            foreach (var outDev in _outputDevices)
            {
                outDev.UpdateClocks();
            }
        }

        /// <summary>
        /// Returns the stored directory only when it still exists; otherwise, and on any registry
        /// error, an empty string.
        /// </summary>
        public string GetPropertiesDirectory()
        {
            try
            {
                // If the key is missing, OpenSubKey returns null and the following call throws,
                // which the catch turns into an empty result.
                using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\SLStreamerLite"))
                {
                    var directory = regKey.GetValue("PropertiesDirectory", string.Empty) as string;
                    // A missing or non-string value gives null, for which Directory.Exists returns
                    // false.
                    return System.IO.Directory.Exists(directory) ? directory : string.Empty;
                }
            }
            catch
            {
            }
            return string.Empty;
        }
        public void SetPropertiesDirectory(string directory)
        {
            try
            {
                // CreateSubKey opens the key or creates it; any failure to write is silently
                // ignored.
                using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\SLStreamerLite"))
                {
                    regKey.SetValue("PropertiesDirectory", directory);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// An input program can feed title engines, encoders, splicers and output programs
        /// directly; each gets a control, a Connection from the parent's output connector, and its
        /// own subtree.
        /// </summary>
        private void UpdateInputPrograms(Connector sourceConnector, System.Collections.Generic.IEnumerator<SLGInputProgram> inProgEnum)
        {
            inProgEnum.Reset();
            while (inProgEnum.MoveNext())
            {
                var inProg = new InputProgram(this, inProgEnum.Current);
                this.Children.Add(inProg);
                var conn = new Connection(sourceConnector, inProg.InputConnector);
                _connections.Add(conn);
                this.Children.Add(conn);

                UpdateTitleEngines(inProg.OutputConnector, inProgEnum.Current.GetTitleEnginesEnumerator());

                UpdateEncoders(inProg.OutputConnector, inProgEnum.Current.GetEncodersEnumerator());

                UpdateSplicers(inProg.OutputConnector, inProgEnum.Current.GetSplicersEnumerator());

                UpdateOutputPrograms(inProg.OutputConnector, inProgEnum.Current.GetOutputProgramsEnumerator());
            }
        }
        /// <summary>
        /// Title engines, encoders and splicers follow the same pattern; title engines feed
        /// encoders and output programs, and the other two feed output programs only.
        /// </summary>
        private void UpdateTitleEngines(Connector sourceConnector, System.Collections.Generic.IEnumerator<SLGTitleEngine> teEnum)
        {
            teEnum.Reset();
            while (teEnum.MoveNext())
            {
                var te = new TitleEngine(this, teEnum.Current);
                this.Children.Add(te);
                var conn = new Connection(sourceConnector, te.InputConnector);
                _connections.Add(conn);
                this.Children.Add(conn);

                UpdateEncoders(te.OutputConnector, teEnum.Current.GetEncodersEnumerator());

                UpdateOutputPrograms(te.OutputConnector, teEnum.Current.GetOutputProgramsEnumerator());
            }
        }
        private void UpdateEncoders(Connector sourceConnector, System.Collections.Generic.IEnumerator<SLGEncoder> encoderEnum)
        {
            encoderEnum.Reset();
            while (encoderEnum.MoveNext())
            {
                var enc = new Encoder(this, encoderEnum.Current);
                this.Children.Add(enc);
                var conn = new Connection(sourceConnector, enc.InputConnector);
                _connections.Add(conn);
                this.Children.Add(conn);

                UpdateOutputPrograms(enc.OutputConnector, encoderEnum.Current.GetOutputProgramsEnumerator());
            }
        }
        private void UpdateSplicers(Connector sourceConnector, System.Collections.Generic.IEnumerator<SLGSplicer> splicerEnum)
        {
            splicerEnum.Reset();
            while (splicerEnum.MoveNext())
            {
                var splicer = new Splicer(this, splicerEnum.Current);
                this.Children.Add(splicer);
                var conn = new Connection(sourceConnector, splicer.InputConnector);
                _connections.Add(conn);
                this.Children.Add(conn);

                UpdateOutputPrograms(splicer.OutputConnector, splicerEnum.Current.GetOutputProgramsEnumerator());
            }
        }

        private void UpdateOutputPrograms(Connector sourceConnector, System.Collections.Generic.IEnumerator<SLGOutputProgram> outProgEnum)
        {
            outProgEnum.Reset();
            while (outProgEnum.MoveNext())
            {
                var outProg = new OutputProgram(this, outProgEnum.Current);
                this.Children.Add(outProg);
                var conn = new Connection(sourceConnector, outProg.InputConnector);
                _connections.Add(conn);
                this.Children.Add(conn);

                // Links the output program to the first OutputDevice whose Component equals (==)
                // its Device; with no match it stays unlinked to any device.
                foreach (var outDev in _outputDevices)
                {
                    if (outDev.Component == outProgEnum.Current.Device)
                    {
                        conn = new Connection(outProg.OutputConnector, outDev.InputConnector);
                        _connections.Add(conn);
                        this.Children.Add(conn);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Width allows one column for input devices, four for the processing stages and one per
        /// output device: with 2 output devices, 100 + 6 × (100 + 40) + 2 × 10 = 960. Height is the
        /// stacked input trees plus the tallest output device and a bottom margin.
        /// </summary>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            //input device panel
            double panelHeight = _margin;
            foreach (var inDev in _inputDevices)
            {
                double inDevPanelHeight = panelHeight;
                // Example: from panelHeight 10, an input device 50 high whose one input program
                // (80 high, with an output connector but nothing after it) yields max(10 + 80 +
                // 10, 10 + 50 + 10) = 100, where the next input device starts.
                MeasureGraphItems(inDev.OutputConnector, ref panelHeight);
                panelHeight = Math.Max(panelHeight, inDevPanelHeight + inDev.Height + _verticalPadding);
            }

            //output device panel
            double activeHeight = 0;
            foreach (var outDev in _outputDevices)
            {
                activeHeight = Math.Max(activeHeight, outDev.Height);

            }
            //4 = 4 stages of input stream processing + output devices


            System.Windows.Size desiredSize = new System.Windows.Size(_itemWidth + (4 + _outputDevices.Count) * (_itemWidth + _horizontalPadding) + 2 * _margin,
                panelHeight + activeHeight + _margin);

            return desiredSize;
        }
        /// <summary>
        /// Advances panelHeight past each sink's subtree; a sink's row ends at the larger of its
        /// own height plus padding and the rows its descendants used. Sinks without an output
        /// connector add no height.
        /// </summary>
        private void MeasureGraphItems(Connector connector, ref double panelHeight)
        {
            if (connector == null)
            {
                return;
            }

            foreach (var conn in connector.Connections)
            {
                double inputPanelHeight = panelHeight;

                IGraphItem item = conn.Sink.GraphItem as IGraphItem;

                if (item.OutputConnector != null)
                {
                    MeasureGraphItems(item.OutputConnector, ref panelHeight);
                    panelHeight = Math.Max(panelHeight, inputPanelHeight + conn.Sink.GraphItem.Height + _verticalPadding);
                }
            }
        }

        /// <summary>
        /// Repeats MeasureOverride's height walk while placing items, so both must keep the same
        /// arithmetic.
        /// </summary>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            //input device panel
            double panelHeight = _margin;
            foreach (var inDev in _inputDevices)
            {
                double inDevPanelHeight = panelHeight;
                ArrangeGraphItems(inDev.OutputConnector, ref panelHeight);
                panelHeight = Math.Max(panelHeight, inDevPanelHeight + inDev.Height + _verticalPadding);

                // An input device sits in column 0 at the top of its own rows, level with its
                // first descendant.
                inDev.Arrange(new System.Windows.Rect(_margin, inDevPanelHeight, _itemWidth, inDev.Height));
            }

            //output device panel
            double activeY = 0;
            // Output devices start after the five item columns: (40 + 100) × 5 + 10 = 710, then
            // step right by 140 each, all in one row below every input tree.
            double panelX = (_horizontalPadding + _itemWidth) * 5 + _margin;
            foreach (var outDev in _outputDevices)
            {
                activeY = Math.Max(activeY, outDev.Height);

                outDev.Arrange(new System.Windows.Rect(panelX, panelHeight, _itemWidth, outDev.Height));
                panelX += _itemWidth + _horizontalPadding;
            }

            System.Windows.Size actualSize = new System.Windows.Size(_itemWidth + (4 + _outputDevices.Count) * (_itemWidth + _horizontalPadding) + 2 * _margin,
                panelHeight + activeY + _margin);
            var panelOrigin = new System.Windows.Point(0, 0);
            foreach (var conn in _connections)
            {
                // Connections are arranged last, after every item has its place, each over the
                // whole panel area.
                conn.Arrange(new System.Windows.Rect(panelOrigin, actualSize));
                conn.UpdatePathGeometry();
            }

            return actualSize;
        }
        private void ArrangeGraphItems(Connector connector, ref double panelHeight)
        {
            if (connector == null)
            {
                return;
            }

            foreach (var conn in connector.Connections)
            {
                double inputPanelHeight = panelHeight;

                IGraphItem item = conn.Sink.GraphItem as IGraphItem;

                // Sinks without an output connector are neither recursed into nor arranged here.
                if (item.OutputConnector != null)
                {
                    ArrangeGraphItems(item.OutputConnector, ref panelHeight);
                    panelHeight = Math.Max(panelHeight, inputPanelHeight + conn.Sink.GraphItem.Height + _verticalPadding);

                    // The column comes from the item type, not its depth: an encoder fed by a
                    // title engine and one fed straight by an input program both land in column 3
                    // at x = 3 × 140 + 10 = 430. Types not listed stay in column 0.
                    int sequenceNumber = 0;
                    if (conn.Sink.GraphItem is InputProgram)
                    {
                        sequenceNumber = 1;
                    }
                    else if (conn.Sink.GraphItem is TitleEngine)
                    {
                        sequenceNumber = 2;
                    }
                    else if (conn.Sink.GraphItem is Encoder || conn.Sink.GraphItem is Splicer)
                    {
                        sequenceNumber = 3;
                    }
                    else if (conn.Sink.GraphItem is OutputProgram)
                    {
                        sequenceNumber = 4;
                    }
                    // Each item's top is the row height captured before its subtree, so its first
                    // child shares its row and later siblings start below the earlier ones'
                    // subtrees.
                    conn.Sink.GraphItem.Arrange(new System.Windows.Rect((_horizontalPadding + _itemWidth) * sequenceNumber + _margin,
                        inputPanelHeight, _itemWidth, conn.Sink.GraphItem.Height));
                }
            }
        }

        /// <summary>
        /// Walks the graph itself, not the controls, and returns one line per uninitialized
        /// component: two spaces, its ToString text and a newline, so a component whose text is X
        /// adds the line "  X".
        /// </summary>
        private string GetUninitializedComponents()
        {
            string str = "";

            var inDevEnum = _graph.GetInputDevicesEnumerator();
            inDevEnum.Reset();
            while (inDevEnum.MoveNext())
            {
                if (!inDevEnum.Current.IsInitialized)
                {
                    str = str + "  " + inDevEnum.Current + "\n";
                }

                var inProgEnum = inDevEnum.Current.GetInputProgramsEnumerator();
                inProgEnum.Reset();
                while (inProgEnum.MoveNext())
                {
                    if (!inProgEnum.Current.IsInitialized)
                    {
                        str = str + "  " + inProgEnum.Current + "\n";
                    }

                    // Descends in the same shape as UpdateInputPrograms, so every component the
                    // drawing shows is checked.
                    str += GetUninitializedTitleEngines(inProgEnum.Current.GetTitleEnginesEnumerator());
                    str += GetUninitializedEncoders(inProgEnum.Current.GetEncodersEnumerator());
                    str += GetUninitializedSplicers(inProgEnum.Current.GetSplicersEnumerator());
                    str += GetUninitializedOutputPrograms(inProgEnum.Current.GetOutputProgramsEnumerator());
                }
            }

            var outDevEnum = _graph.GetOutputDevicesEnumerator();
            outDevEnum.Reset();
            while (outDevEnum.MoveNext())
            {
                if (!outDevEnum.Current.IsInitialized)
                {
                    str = str + "  " + outDevEnum.Current + "\n";
                }
            }

            return str;
        }
        private string GetUninitializedOutputPrograms(System.Collections.Generic.IEnumerator<SLGOutputProgram> outProgEnum)
        {
            string str = "";

            outProgEnum.Reset();
            while (outProgEnum.MoveNext())
            {
                if (!outProgEnum.Current.IsInitialized)
                {
                    str = str + "  " + outProgEnum.Current + "\n";
                }
            }
            return str;
        }
        private string GetUninitializedSplicers(System.Collections.Generic.IEnumerator<SLGSplicer> splicerEnum)
        {
            string str = "";

            splicerEnum.Reset();
            while (splicerEnum.MoveNext())
            {
                if (!splicerEnum.Current.IsInitialized)
                {
                    str = str + "  " + splicerEnum.Current + "\n";
                }
                str += GetUninitializedOutputPrograms(splicerEnum.Current.GetOutputProgramsEnumerator());
            }
            return str;
        }
        private string GetUninitializedEncoders(System.Collections.Generic.IEnumerator<SLGEncoder> encoderEnum)
        {
            string str = "";

            encoderEnum.Reset();
            while (encoderEnum.MoveNext())
            {
                if (!encoderEnum.Current.IsInitialized)
                {
                    str = str + "  " + encoderEnum.Current + "\n";
                }
                str += GetUninitializedOutputPrograms(encoderEnum.Current.GetOutputProgramsEnumerator());
            }
            return str;
        }
        private string GetUninitializedTitleEngines(System.Collections.Generic.IEnumerator<SLGTitleEngine> teEnum)
        {
            string str = "";

            teEnum.Reset();
            while (teEnum.MoveNext())
            {
                if (!teEnum.Current.IsInitialized)
                {
                    str = str + "  " + teEnum.Current + "\n";
                }
                // Output programs are listed before the encoders here, the reverse of the drawing
                // order.
                str += GetUninitializedOutputPrograms(teEnum.Current.GetOutputProgramsEnumerator());
                str += GetUninitializedEncoders(teEnum.Current.GetEncodersEnumerator());
            }

            return str;
        }

        private SLGGraph _graph;
        private bool _isConfiguring;
        private IGraphItem _selectedItem;
        /// <summary>
        /// Kept in step with Children by UpdateGraph; layout walks these lists, not Children.
        /// </summary>
        private List<InputDevice> _inputDevices = new List<InputDevice>();
        private List<OutputDevice> _outputDevices = new List<OutputDevice>();
        private List<Connection> _connections = new List<Connection>();
        /// <summary>
        /// Layout constants in device-independent units: each column is 100 wide with 40 between
        /// columns, a pitch of 140.
        /// </summary>
        private double _itemWidth = 100.0;
        private double _margin = 10.0;
        private double _horizontalPadding = 40.0;
        private double _verticalPadding = 10.0;
        private System.Windows.Media.ScaleTransform _scaleTransform = new System.Windows.Media.ScaleTransform();
    }
}
