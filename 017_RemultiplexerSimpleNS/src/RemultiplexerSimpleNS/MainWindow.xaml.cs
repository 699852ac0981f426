/*
 * Drives a remultiplexer session from a WPF window. Button handlers call one shared DeviceManager
 * in fixed sequences to connect to a chosen server, load or rebuild a graph, configure programs,
 * and start or stop tasks. After each step that can change the program list, UpdateProgramCtrls
 * rebuilds the per-program controls in mainPanel. Errors are shown in a message box titled with
 * the window title, and several failure paths call btnDisconnect_Click with null arguments to tear
 * the session down. Settings are loaded when the window loads and saved after disconnecting when
 * it closes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using RemultiplexerSimpleNS;
using BeltaDexDialogLib;


namespace RemultiplexerSimpleNS
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Exposes the single DeviceManager created with the window, the same instance handed to
        /// ServersWindow and to every ProgramCtrl.
        /// </summary>
        public DeviceManager DeviceMgr
        {
            get
            {
                return _deviceMgr;
            }
        }
        private DeviceManager _deviceMgr = new DeviceManager();

        public MainWindow()
        {
            InitializeComponent();
            // The window number is the zero-based App.s_remuxerInd plus one, so index 0 gives the
            // title "Remultiplexer simple #1".
            Title = string.Format("Remultiplexer simple #{0}", RemultiplexerSimple.App.s_remuxerInd + 1);
        }

        private bool SelectWorkingServer()
        {
            ServersWindow serversWnd = new ServersWindow(_deviceMgr);
            serversWnd.Owner = this;
            // ShowDialog returns a nullable bool; only an explicit true accepts the choice, while
            // false or null leaves WorkingServerName unchanged and returns false.
            bool ? bRes = serversWnd.ShowDialog();
            if (bRes == true)
            {
                _deviceMgr.WorkingServerName = serversWnd.ServerName;
                return true;
            }

            return false;
        }

        private void UpdateProgramCtrls()
        {
            // The panel is cleared and rebuilt from scratch, so controls for programs that
            // disappeared are removed and none are reused.
            mainPanel.Children.Clear();
	        foreach (var prog in _deviceMgr.Programs)
	        {
                // Entries with Pid 0 get no control.
                if (prog.Pid == 0)
                {
                    continue;
                }

                ProgramCtrl ctrl = new ProgramCtrl(prog, _deviceMgr);
                // Control names embed the PID, so PID 256 becomes Ctrl_256.
                ctrl.Name = String.Format("Ctrl_{0}", prog.Pid.ToString());
                mainPanel.Children.Add(ctrl);
	        }
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
               // Teardown order: the working task is stopped before it and its graph are deleted,
               // then processing tasks are deleted before their graphs, and only then is the graph
               // loaded again.
               _deviceMgr.StopWorkingTask();
                _deviceMgr.DeleteWorkingTask();
                _deviceMgr.DeleteWorkingGraph();
                _deviceMgr.DeleteAllProcessingTasks();
                _deviceMgr.DeleteAllProcessingGraphs();
                // A failed load disconnects the whole session, but the controls are still rebuilt
                // from whatever programs remain.
                if (!_deviceMgr.LoadGraph())
                {
                    btnDisconnect_Click(null, null);
                }
                UpdateProgramCtrls();
            }
            catch (Exception ex)
            {
               MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btnBeginConfigure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The working task is stopped before configuration begins, and the program list is
                // parsed and refreshed before the controls are rebuilt from it.
                _deviceMgr.StopWorkingTask();
                _deviceMgr.BeginConfigure();
                _deviceMgr.ParseProgram();
                _deviceMgr.UpdatePrograms();
                UpdateProgramCtrls();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        private void btnEndConfigure_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _deviceMgr.EndConfigure(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _deviceMgr.Connect();
                // The server list is filled before SelectWorkingServer opens the servers window on
                // the same DeviceManager.
                _deviceMgr.FillServersList();

                // Cancelling the server choice undoes the connection and skips graph loading.
                if (!SelectWorkingServer())
                {
                    _deviceMgr.Disconnect();
                    return;
                }

                // A failed load disconnects but does not return, so state updates are still
                // started and the controls refreshed afterwards.
                if (!_deviceMgr.LoadGraph())
                {
                    btnDisconnect_Click(null, null);
                }

                _deviceMgr.StartStateUpdate();

                UpdateProgramCtrls();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                // Any exception in the sequence also runs the disconnect path after the message is
                // shown.
                btnDisconnect_Click(null, null);
            }
        }

        /// <summary>
        /// Other handlers call this with a null sender and args, which it never reads.
        /// Configuration is ended and state updates stopped before the connection is closed.
        /// </summary>
        private void btnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _deviceMgr.EndConfigure(true);
                _deviceMgr.StopStateUpdate();
                _deviceMgr.Disconnect();
                UpdateProgramCtrls();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void this_Closed(object sender, EventArgs e)
        {
            // The disconnect handler shows its own errors instead of throwing, so Save is still
            // reached.
            btnDisconnect_Click(null, null);
            _deviceMgr.Save();
        }

        private void btnStartGraph_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                 // The working task starts before the processing tasks, and stopping uses the same
                 // order.
                 _deviceMgr.StartWorkingTask();
                _deviceMgr.StartAllProcessingTasks();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btnStopGraph_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _deviceMgr.StopWorkingTask();
                _deviceMgr.StopAllProcessingTasks();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            _deviceMgr.Load();
        }

        private void btnConfigMux_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _deviceMgr.ConfigureMultiplexer();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
       }

        private void ShowAboutDialog()
        {
            // The library class is tried first. Any exception falls back to the BeltaDex.Dialog
            // wrapper, which passes the current UI culture instead of 0.
            try
            {
                ShowAboutDlg cls = new ShowAboutDlg();
                IBeltaDexSetString pBeltaDex = (object)cls as IBeltaDexSetString;
                if (pBeltaDex != null)
                {
                    pBeltaDex.SetString((int)eBeltaDexInfoType.eSLAInfoProgramDescr, StringResources.ProgramDescription);
                }

                bool bShowUserLicense = true;
                WindowInteropHelper owner = new WindowInteropHelper(this);
                cls.ShowAboutDlg2(owner.Handle.ToInt64(), Marshal.GetHINSTANCE(GetType().Module).ToInt64(), 32512, bShowUserLicense ? 1 : 1, 0);
            }
            catch
            {
                BeltaDex.Dialog dlg = new BeltaDex.Dialog();
                dlg.ProgramDescr = StringResources.ProgramDescription;
                bool bShowUserLicense = true;
                WindowInteropHelper owner = new WindowInteropHelper(this);
                // Dialog.Show catches its own errors and returns false, and that result is ignored
                // here.
                dlg.Show(owner.Handle, bShowUserLicense);
            }

        }

        private void miItemClick_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions from both About attempts are swallowed, so a failing dialog has no
                // visible effect.
                ShowAboutDialog();
            }
            catch
            {

            }
        }
    }
}
