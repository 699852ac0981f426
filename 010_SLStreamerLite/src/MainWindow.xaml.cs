/*
 * Main window that connects the scheduler to "localhost" and shows one GraphControl tab for each
 * graph on the matching server, letting the user create, rename, remove, start, stop and configure
 * graphs. Connect builds the tabs and stores the server, and a one-second timer then refreshes
 * graphs, headers, logs and button states. Configuration mode is held in cfgGraphControl,
 * cfgCanvas and the configure check box; while it is on, other tabs are disabled, and
 * EndConfiguration must succeed before reconnecting or closing. Window layout and language are
 * kept in the registry, and a language change relaunches the process on close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32;
using SLGraphClient;
using DradaTia;

namespace SLStreamerLite
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created once in the constructor; connections, tasks and the schedule all go through it.
        /// </summary>
        private SLGScheduler scheduler;
        /// <summary>
        /// Set by Connect to the first server whose Address is "localhost"; while it is null,
        /// handlers return early and ProcessButtons disables most actions.
        /// </summary>
        private SLGServer server;
        /// <summary>
        /// Templates passed to CreateGraphWindow; stays null if UpdatePresets throws before
        /// assigning it.
        /// </summary>
        private SLGGraphTemplate[] presets;
        /// <summary>
        /// Tab currently in configuration mode, or null; cleared only after its panel agrees to end
        /// configuration.
        /// </summary>
        private GraphControl cfgGraphControl;
        /// <summary>
        /// GraphPanel of cfgGraphControl, used by the parse button while configuring.
        /// </summary>
        private GraphPanel cfgCanvas;
        /// <summary>
        /// Set by onLanguage so that Window_Closing starts a new instance of the executable.
        /// </summary>
        private bool bRestart;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so its handler can touch controls directly;
        /// started in Window_Loaded.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Relative name, made absolute in the constructor against the executable's folder.
        /// </summary>
        private string presetsFolder = "Templates";
        /// <summary>
        /// Captured when the window is built; onLanguage compares its LCID with the chosen culture
        /// to decide whether anything changed.
        /// </summary>
        private CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

        public MainWindow()
        {
            InitializeComponent();
            // Resolving against the executable's folder keeps template lookup independent of the
            // current working directory.
            string exeFolder = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            presetsFolder = Path.Combine(exeFolder, presetsFolder);
            scheduler = new SLGScheduler();
            scheduler.Initialize(Thread.CurrentThread.CurrentUICulture.LCID);
            UpdatePresets();
        }

        /// <summary>
        /// Loads every *.xml file in presetsFolder and keeps only templates whose Load returns 0,
        /// so with three files of which one fails, presets holds two. A missing folder makes
        /// Directory.GetFiles throw, and the catch leaves presets as it was.
        /// </summary>
        private void UpdatePresets()
        {
            try
            {
                List<SLGGraphTemplate> templates = new List<SLGGraphTemplate>();
                string[] files = Directory.GetFiles(presetsFolder, "*.xml");
                if (files != null)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        SLGGraphTemplate template = new SLGGraphTemplate();
                        // Nonzero results from the library calls are treated as failure throughout
                        // this window; a failed template is dropped without a message.
                        if (template.Load(files[i]) == 0)
                        {
                            templates.Add(template);
                        }
                    }
                }
                presets = templates.ToArray();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears the tabs first so a reconnect does not duplicate them; if connecting or getting
        /// the server enumerator fails, it returns with no tabs and server unchanged.
        /// </summary>
        private void Connect()
        {
            graphsTabControl.Items.Clear();
            if (scheduler.Connect("localhost") != 0)
            {
                return;
            }
            IEnumerator servers = null;
            if (scheduler.GetServersEnumerator(out servers) != 0)
            {
                return;
            }
            servers.Reset();
            while (servers.MoveNext())
            {
                SLGServer current = servers.Current as SLGServer;
                if (current != null && current.Address == "localhost")
                {
                    // The matching server's licences, devices, engines, encoder types, splicers
                    // and graphs are refreshed before its graphs are enumerated into tabs.
                    current.UpdateLicences();
                    current.UpdateInputDevices();
                    current.UpdateOutputDevices();
                    current.UpdateTitleEngines();
                    current.UpdateEncodersTypes();
                    current.UpdateSplicers();
                    current.UpdateGraphs();
                    IEnumerator<SLGGraph> graphs = current.GetGraphsEnumerator();
                    graphs.Reset();
                    while (graphs.MoveNext())
                    {
                        GraphControl control = new GraphControl(scheduler, graphs.Current);
                        graphsTabControl.Items.Add(control);
                    }
                    // Only the first server with Address "localhost" is used; the break ignores
                    // any later match.
                    server = current;
                    break;
                }
            }
            scheduler.UpdateTaskList();
            scheduler.Schedule.Update();
            if (graphsTabControl.Items.Count > 0)
            {
                graphsTabControl.SelectedItem = graphsTabControl.Items[0];
            }
            // Each tab updates its tasks only after the scheduler's task list and schedule have
            // been refreshed above.
            foreach (GraphControl control in graphsTabControl.Items)
            {
                control.UpdateTasks();
            }
        }

        /// <summary>
        /// Returns true when no tab is configuring and false when the panel refuses to end, leaving
        /// the state intact so callers can abort. The unchecking handler passes true; closing and
        /// reconnecting pass false.
        /// </summary>
        private bool EndConfiguration(bool bUpdate)
        {
            if (cfgGraphControl == null || !cfgGraphControl.GraphPanel.IsConfiguring)
            {
                return true;
            }
            if (!cfgGraphControl.GraphPanel.EndConfiguration(bUpdate))
            {
                return false;
            }
            // State is cleared before unchecking the box, because unchecking fires
            // configureCheckBox_Unchecked, whose own EndConfiguration call then returns true at
            // once and goes on to re-enable the tabs.
            cfgGraphControl = null;
            cfgCanvas = null;
            if (configureCheckBox.IsChecked == true)
            {
                configureCheckBox.IsChecked = false;
            }
            return true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // OpenSubKey returns null when no layout was saved, so the first GetValue throws
                // and the catch keeps the default layout.
                RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\PrivaDor-NSK\\SLStreamerLite\\Layout");
                // Values are stored as invariant-culture strings, so they parse the same whatever
                // language is selected.
                Left = Convert.ToDouble(key.GetValue("Left", Left), CultureInfo.InvariantCulture);
                Top = Convert.ToDouble(key.GetValue("Top", Top), CultureInfo.InvariantCulture);
                Width = Convert.ToDouble(key.GetValue("Width", Width), CultureInfo.InvariantCulture);
                Height = Convert.ToDouble(key.GetValue("Height", Height), CultureInfo.InvariantCulture);
                // The state is stored as the enum name and turned back into a WindowState through
                // its type converter.
                WindowState = (WindowState)TypeDescriptor.GetConverter(WindowState).ConvertFrom(key.GetValue("WindowState", WindowState.ToString()));
            }
            catch
            {
            }
            Connect();
            ProcessButtons();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Closing is cancelled when configuration cannot be ended; otherwise the scheduler is
        /// disconnected before the layout is saved.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!EndConfiguration(false))
            {
                e.Cancel = true;
                return;
            }
            scheduler.Disconnect();
            try
            {
                RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\PrivaDor-NSK\\SLStreamerLite\\Layout");
                key.SetValue("Left", Left.ToString(CultureInfo.InvariantCulture));
                key.SetValue("Top", Top.ToString(CultureInfo.InvariantCulture));
                key.SetValue("Width", Width.ToString(CultureInfo.InvariantCulture));
                key.SetValue("Height", Height.ToString(CultureInfo.InvariantCulture));
                // A minimized window is saved as Normal so the next launch does not open
                // minimized.
                if (WindowState == WindowState.Minimized)
                {
                    key.SetValue("WindowState", WindowState.Normal.ToString());
                }
                else
                {
                    key.SetValue("WindowState", WindowState.ToString());
                }
            }
            catch
            {
            }
            // The new instance reads the Language value written by onLanguage when its App starts.
            if (bRestart)
            {
                Process process = new Process();
                process.StartInfo.FileName = Process.GetCurrentProcess().MainModule.FileName;
                process.Start();
            }
        }

        /// <summary>
        /// Does nothing until Connect has found a server; then it refreshes graph states and each
        /// tab before recomputing the buttons.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (server != null)
            {
                server.UpdateGraphs();
                foreach (GraphControl control in graphsTabControl.Items)
                {
                    control.UpdateHeader();
                    control.UpdateLog();
                }
                ProcessButtons();
            }
        }

        /// <summary>
        /// Ends configuration without applying it, then rebuilds all tabs from a fresh connection.
        /// </summary>
        private void reconnectButton_Click(object sender, RoutedEventArgs e)
        {
            if (!EndConfiguration(false))
            {
                return;
            }
            scheduler.Disconnect();
            Connect();
            ProcessButtons();
        }

        /// <summary>
        /// Asks for a name and template, rejects names already used by a graph or a task, creates
        /// the graph and a task of the same name, then links them. ProcessButtons enables this
        /// button only when server is set.
        /// </summary>
        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            CreateGraphWindow dialog = new CreateGraphWindow(presets);
            dialog.Owner = this;
            SLGGraph graph;
            SLGTask task;
            GraphControl control;
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            // A result of 0 here means a graph with that name was found.
            if (server.GetGraphByName(dialog.GraphName, out graph) == 0)
            {
                MessageBox.Show(this, StringResources.GraphExistsError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (scheduler.GetTask(dialog.GraphName, out task) == 0)
            {
                MessageBox.Show(this, StringResources.TaskExistsError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (server.CreateGraph(dialog.GraphName, dialog.GraphTemplate, out graph) != 0)
            {
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.CreateGraphError, server);
                return;
            }
            if (scheduler.CreateTask(dialog.GraphName, out task) != 0)
            {
                // Undoes the graph creation so no graph is left without its task.
                server.DeleteGraph(dialog.GraphName);
                ErrorMessageBox.Show(Window.GetWindow(this), StringResources.CreateGraphError, scheduler);
                return;
            }
            task.AddGraph(graph);
            control = new GraphControl(scheduler, graph);
            graphsTabControl.Items.Add(control);
            graphsTabControl.SelectedItem = control;
            // Setting IsChecked fires configureCheckBox_Checked, which enters configuration for
            // the tab just selected.
            configureCheckBox.IsChecked = true;
        }

        /// <summary>
        /// The dialog reopens, prefilled with the last entered name, after each conflict; the loop
        /// ends on cancel, an unchanged name, success or a failed rename. For graph "A", entering
        /// an existing "B" shows an error and reopens the dialog with "B".
        /// </summary>
        private void renameButton_Click(object sender, RoutedEventArgs e)
        {
            GraphControl control = graphsTabControl.SelectedItem as GraphControl;
            if (control == null)
            {
                return;
            }
            bool accepted = true;
            string name = control.Graph.Name;
            while (accepted)
            {
                RenameGraphWindow dialog = new RenameGraphWindow(name);
                dialog.Owner = this;
                accepted = dialog.ShowDialog() == true;
                if (accepted)
                {
                    name = dialog.GraphName;
                    if (name == control.Graph.Name)
                    {
                        break;
                    }
                    SLGGraph existingGraph;
                    if (server.GetGraphByName(name, out existingGraph) == 0)
                    {
                        MessageBox.Show(this, StringResources.GraphExistsError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                    else
                    {
                        SLGTask existingTask;
                        if (scheduler.GetTask(name, out existingTask) == 0)
                        {
                            MessageBox.Show(this, StringResources.TaskExistsError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                        else
                        {
                            // The graph is renamed first, and the task only after that succeeds;
                            // the task's result is not checked.
                            if (control.Graph.SetConfiguration(name) != 0)
                            {
                                ErrorMessageBox.Show(this, StringResources.ApplyCfgError, control.Graph);
                                return;
                            }
                            control.Task.SetConfiguration(name);
                            control.UpdateHeader();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The graph is deleted on the server first; only when that returns 0 are its schedule
        /// entry and task removed and the tab dropped.
        /// </summary>
        private void removeButton_Click(object sender, RoutedEventArgs e)
        {
            if (server == null)
            {
                return;
            }
            GraphControl control = graphsTabControl.SelectedItem as GraphControl;
            if (control == null)
            {
                return;
            }
            if (MessageBoxResult.Cancel == MessageBox.Show(this, StringResources.DeleteGraphMsg, StringResources.DeleteCap, MessageBoxButton.OKCancel, MessageBoxImage.Question))
            {
                return;
            }
            if (server.DeleteGraph(control.Graph.Name) != 0)
            {
                return;
            }
            if (control.ScheduleTask != null)
            {
                scheduler.Schedule.RemoveTask(control.ScheduleTask);
            }
            if (control.Task != null)
            {
                scheduler.DeleteTask(control.Task.Name);
            }
            graphsTabControl.Items.Remove(control);
        }

        /// <summary>
        /// Puts the selected tab's task on the schedule; the ScheduleTask check keeps a task from
        /// being added twice.
        /// </summary>
        private void startButton_Click(object sender, RoutedEventArgs e)
        {
            GraphControl control = graphsTabControl.SelectedItem as GraphControl;
            if (control == null || control.Task == null || control.ScheduleTask != null)
            {
                return;
            }
            SLGScheduleTask scheduleTask;
            scheduler.Schedule.AddTask(control.Task, DateTime.MinValue, DateTime.MinValue, false, out scheduleTask);
            control.ScheduleTask = scheduleTask;
            ProcessButtons();
        }

        /// <summary>
        /// Takes the task off the schedule and clears the tab's reference, which re-enables start
        /// in ProcessButtons.
        /// </summary>
        private void stopButton_Click(object sender, RoutedEventArgs e)
        {
            GraphControl control = graphsTabControl.SelectedItem as GraphControl;
            if (control == null || control.Task == null || control.ScheduleTask == null)
            {
                return;
            }
            scheduler.Schedule.RemoveTask(control.ScheduleTask);
            control.ScheduleTask = null;
            ProcessButtons();
        }

        /// <summary>
        /// Asks the selected tab's panel to refresh its graph, then recomputes the buttons.
        /// </summary>
        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            GraphControl control = graphsTabControl.SelectedItem as GraphControl;
            if (control != null)
            {
                control.GraphPanel.UpdateGraph(true);
            }
            ProcessButtons();
        }

        /// <summary>
        /// Returns early when the selected tab is already configuring, which happens when the
        /// Unchecked handler re-checks the box after a refused end. If BeginConfiguration fails,
        /// the box is unchecked again.
        /// </summary>
        private void configureCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GraphControl control = graphsTabControl.SelectedItem as GraphControl;
            if (control == null || control == cfgGraphControl)
            {
                return;
            }
            if (control.GraphPanel.BeginConfiguration())
            {
                control.Graph.RepairComponents();
                uint usage;
                ulong userTime, kernelTime;
                // Other tabs are disabled so the selection cannot leave the tab being configured.
                foreach (TabItem item in graphsTabControl.Items)
                {
                    if (!ReferenceEquals(item, control))
                    {
                        item.IsEnabled = false;
                    }
                }
                cfgGraphControl = control;
                cfgCanvas = control.GraphPanel;
                // Parse and CPU-usage errors are only reported; configuration stays active.
                if (control.Graph.ParseProgram() != 0)
                {
                    ErrorMessageBox.Show(this, StringResources.ParseError, control.Graph);
                }
                if (control.Graph.UpdateCPUUsage(out usage, out userTime, out kernelTime) != 0)
                {
                    ErrorMessageBox.Show(this, StringResources.UpdateCfgError, control.Graph);
                }
                ProcessButtons();
                return;
            }
            configureCheckBox.IsChecked = false;
        }

        /// <summary>
        /// Ends configuration and applies it; on refusal, re-checking the box reaches the Checked
        /// handler, which returns because the tab is still cfgGraphControl.
        /// </summary>
        private void configureCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!EndConfiguration(true))
            {
                configureCheckBox.IsChecked = true;
                return;
            }
            foreach (TabItem item in graphsTabControl.Items)
            {
                item.IsEnabled = true;
            }
            ProcessButtons();
        }

        private void licencesButton_Click(object sender, RoutedEventArgs e)
        {
            if (server == null)
            {
                return;
            }
            new LicencesWindow(server) { Owner = this }.ShowDialog();
        }

        private void cpuButton_Click(object sender, RoutedEventArgs e)
        {
            GraphControl control = graphsTabControl.SelectedItem as GraphControl;
            if (control == null)
            {
                return;
            }
            // The second argument is true when the selected tab is not the one being configured.
            new CPUUsageWindow(control.Graph, cfgGraphControl != control) { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// Enabled only during configuration, when cfgCanvas is set.
        /// </summary>
        private void _parseButton_Click(object sender, RoutedEventArgs e)
        {
            if (cfgCanvas != null)
            {
                cfgCanvas.ParseProgram();
            }
        }

        /// <summary>
        /// When a different culture is chosen, its name is stored for App to read at the next
        /// start, and the window closes with bRestart set.
        /// </summary>
        private void onLanguage(object sender, RoutedEventArgs e)
        {
            LanguageWindow dialog = new LanguageWindow(culture);
            dialog.Owner = this;
            if (dialog.ShowDialog() == true && culture.LCID != dialog.CultureInfo.LCID)
            {
                try
                {
                    RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\PrivaDor-NSK\\SLStreamerLite");
                    key.SetValue("Language", dialog.CultureInfo.Name);
                    key.Close();
                }
                catch
                {
                }
                bRestart = true;
                Close();
            }
        }

        /// <summary>
        /// Tries the COM about dialog and falls back to AboutWindow on any exception.
        /// </summary>
        private void ShowAboutDialog()
        {
            try
            {
                BeltaDexDialogLib.IShowAboutDlgDispatch aboutDialog = new BeltaDexDialogLib.ShowAboutDlg();
                BeltaDexDialogLib.IBeltaDexSetString stringSetter = aboutDialog as BeltaDexDialogLib.IBeltaDexSetString;
                if (stringSetter != null)
                {
                    stringSetter.SetString(3, StringResources.ProgramDescription);
                }
                int flags = 1;
                WindowInteropHelper helper = new WindowInteropHelper(this);
                aboutDialog.ShowAboutDlg2(helper.Handle.ToInt64(), Marshal.GetHINSTANCE(GetType().Module).ToInt64(), 32512, flags, Thread.CurrentThread.CurrentUICulture.TextInfo.LCID);
            }
            catch
            {
                new AboutWindow { Owner = this }.ShowDialog();
            }
        }

        private void onAbout(object sender, RoutedEventArgs e)
        {
            ShowAboutDialog();
        }

        private void onGraphChanged(object sender, SelectionChangedEventArgs e)
        {
            ProcessButtons();
        }

        /// <summary>
        /// Decides button states in order: configuration mode, no connection or server, no selected
        /// tab, no task, then graph state and scheduling. For a connected, unscheduled, Stopped
        /// graph with a task, rename, start and configure are enabled and stop is not.
        /// </summary>
        private void ProcessButtons()
        {
            GraphControl control;
            if (configureCheckBox.IsChecked == true)
            {
                reconnectButton.IsEnabled = false;
                newButton.IsEnabled = false;
                renameButton.IsEnabled = false;
                removeButton.IsEnabled = false;
                startButton.IsEnabled = false;
                stopButton.IsEnabled = false;
                refreshButton.IsEnabled = false;
                languageButton.IsEnabled = false;
                licencesButton.IsEnabled = true;
                cpuButton.IsEnabled = true;
                _parseButton.IsEnabled = true;
                configureCheckBox.ToolTip = StringResources.FinishGraphCfg;
                return;
            }
            // The configuration branch above leaves configureCheckBox.IsEnabled unchanged, so the
            // box stays usable for finishing configuration.
            _parseButton.IsEnabled = false;
            configureCheckBox.ToolTip = StringResources.ConfigureGraph;
            reconnectButton.IsEnabled = true;
            languageButton.IsEnabled = true;
            if (!scheduler.IsConnected || server == null)
            {
                newButton.IsEnabled = false;
                renameButton.IsEnabled = false;
                removeButton.IsEnabled = false;
                startButton.IsEnabled = false;
                stopButton.IsEnabled = false;
                refreshButton.IsEnabled = false;
                configureCheckBox.IsEnabled = false;
                licencesButton.IsEnabled = false;
                cpuButton.IsEnabled = false;
                return;
            }
            newButton.IsEnabled = true;
            licencesButton.IsEnabled = true;
            control = graphsTabControl.SelectedItem as GraphControl;
            if (control == null)
            {
                renameButton.IsEnabled = false;
                removeButton.IsEnabled = false;
                startButton.IsEnabled = false;
                stopButton.IsEnabled = false;
                refreshButton.IsEnabled = false;
                configureCheckBox.IsEnabled = false;
                cpuButton.IsEnabled = false;
                return;
            }
            removeButton.IsEnabled = true;
            refreshButton.IsEnabled = true;
            cpuButton.IsEnabled = true;
            if (control.Task == null)
            {
                startButton.IsEnabled = false;
                configureCheckBox.IsEnabled = false;
                stopButton.IsEnabled = false;
                renameButton.IsEnabled = false;
                return;
            }
            renameButton.IsEnabled = control.Graph.State == SLGGraphState.Stopped;
            if (control.ScheduleTask == null)
            {
                startButton.IsEnabled = control.Graph.State == SLGGraphState.Stopped;
                // Configuring is allowed on a stopped graph, or on a graph in Configuration state
                // when it belongs to the tab being configured.
                configureCheckBox.IsEnabled = control.Graph.State == SLGGraphState.Stopped || (control.Graph.State == SLGGraphState.Configuration && cfgGraphControl == control);
                stopButton.IsEnabled = false;
                return;
            }
            // A scheduled task can only be stopped; start and configure stay off until it is
            // removed.
            startButton.IsEnabled = false;
            configureCheckBox.IsEnabled = false;
            stopButton.IsEnabled = true;
        }
    }
}
