/*
 * Ties one InputProgram to the DeviceManager. Every handler goes through Run, which shows any
 * exception in a message box and then refreshes the controls from the program's flags. A flag is
 * set only after the calls before it have returned, so a failed step leaves the checkboxes showing
 * the last state that was reached.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RemultiplexerSimpleNS
{
    /// <summary>
    /// The controls of one program: a direct link from the demultiplexer to the multiplexer, or a
    /// route through the program's own receive/send devices and processing graphs (NR + VP, or a
    /// splicer) with their tasks; configuring those devices and graphs; starting and stopping them.
    /// </summary>
    public partial class ProgramCtrl : UserControl
    {
        /// <summary>
        /// The program's flags are the only source for the checkbox states.
        /// </summary>
        private readonly InputProgram _program;
        private readonly DeviceManager _deviceMgr;

        public ProgramCtrl(InputProgram program, DeviceManager deviceMgr)
        {
            InitializeComponent();
            _program = program;
            _deviceMgr = deviceMgr;
            tbProgram.Text = string.Format("Program {0}", program.Pid);
            UpdateControls();
        }

        /// <summary>
        /// Splicing can be chosen only while the program is direct, before processing is switched
        /// on. The device buttons work only on the processed route.
        /// </summary>
        private void UpdateControls()
        {
            cbDirect.IsChecked = _program.DirectConnect;
            cbSplicing.IsChecked = _program.IsSplicing;
            cbSplicing.IsEnabled = _program.DirectConnect;
            btnReceive.IsEnabled = btnSend.IsEnabled = btnProcessing.IsEnabled = !_program.DirectConnect;
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                // The owning window's title is the caption; it is null if the control is not in a
                // window.
                MessageBox.Show(ex.Message, Window.GetWindow(this)?.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Runs after a failure too, so a click that failed snaps cbDirect back to
            // DirectConnect.
            UpdateControls();
        }

        private void cbDirect_Click(object sender, RoutedEventArgs e)
        {
            Run(() =>
            {
                uint pid = _program.Pid;
                // The click has already toggled IsChecked, so this is the state the user asked
                // for.
                if (cbDirect.IsChecked == true)
                {
                    // The task, the graphs and the program devices are deleted before the direct
                    // link is made.
                    _deviceMgr.DeleteProcessingTask(pid);
                    _deviceMgr.DeleteProcessingGraphs(pid);
                    _deviceMgr.RemoveInputProgramDevices(pid);
                    _deviceMgr.ConnectDirect(pid);
                    _program.DirectConnect = true;
                }
                else
                {
                    // Read before anything changes; the box is editable only while direct.
                    bool bSplicing = cbSplicing.IsChecked == true;
                    _deviceMgr.RemoveInputProgram(pid);
                    // If adding fails, partly added devices are removed and the direct link is
                    // restored. DirectConnect stays true, so the box is checked again.
                    if (!_deviceMgr.AddInputProgramDevices(pid))
                    {
                        _deviceMgr.RemoveInputProgramDevices(pid);
                        _deviceMgr.ConnectDirect(pid);
                        return;
                    }
                    // Graphs come before the task that uses them; the flags change only after both
                    // calls.
                    _deviceMgr.CreateProcessingGraphs(bSplicing, pid);
                    _deviceMgr.CreateProcessingTask(bSplicing, pid);
                    _program.IsSplicing = bSplicing;
                    _program.DirectConnect = false;
                }
            });
        }

        private void btnReceive_Click(object sender, RoutedEventArgs e)
        {
            Run(() =>
            {
                string configuration = _program.InputDeviceConfig;
                // The stored configuration goes in and the edited one comes back; IsSplicing
                // chooses which device is configured.
                _deviceMgr.ConfigureInputProgramInputDevice(_program.IsSplicing, _program.Pid, ref configuration);
                _program.InputDeviceConfig = configuration;
            });
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            Run(() =>
            {
                string configuration = _program.OutputDeviceConfig;
                _deviceMgr.ConfigureInputProgramOutputDevice(_program.IsSplicing, _program.Pid, ref configuration);
                _program.OutputDeviceConfig = configuration;
            });
        }

        /// <summary>
        /// The NR and VP wizards return the configuration they applied to the program's base device
        /// ("" when cancelled); the splicer wizard sets the base devices itself.
        /// </summary>
        private void btnProcessing_Click(object sender, RoutedEventArgs e)
        {
            Run(() =>
            {
                uint pid = _program.Pid;
                if (_program.IsSplicing)
                {
                    string splInputConfiguration, splOutputConfiguration;
                    // The returned configurations are not stored; the program's fields stay as
                    // they were.
                    _deviceMgr.ConfigureProcessingSplGraph(pid, out splInputConfiguration, out splOutputConfiguration);
                    return;
                }
                // The NR result is stored as OutputDeviceConfig and the VP result as
                // InputDeviceConfig; an empty result leaves the field unchanged.
                string configuration = _deviceMgr.ConfigureProcessingNRGraph(pid);
                if (!string.IsNullOrEmpty(configuration))
                    _program.OutputDeviceConfig = configuration;
                configuration = _deviceMgr.ConfigureProcessingVPGraph(pid);
                if (!string.IsNullOrEmpty(configuration))
                    _program.InputDeviceConfig = configuration;
            });
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Start and stop errors reach the user through Run's message box.
            Run(() => _deviceMgr.StartProcessingTask(_program.Pid));
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            Run(() => _deviceMgr.StopProcessingTask(_program.Pid));
        }
    }
}
