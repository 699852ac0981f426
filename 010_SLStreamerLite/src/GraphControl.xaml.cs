/*
 * A WPF tab that shows one graph: it hands the graph to the embedded graph panel, finds the
 * graph's single entry in the scheduler's schedule, and shows a header with a state icon and
 * tooltip. It also mirrors the graph's log in a text box, which the user can clear or save to a
 * file. The constructor stores the scheduler and graph before calling UpdateTasks, which reads
 * both and then refreshes the header, the log and the panel. The save handler remembers the last
 * chosen directory in the current user's registry hive.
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
using DradaTia;

namespace SLStreamerLite
{
    /// <summary>
    /// Interaction logic for GraphControl.xaml
    /// </summary>
    public partial class GraphControl : System.Windows.Controls.TabItem, IComponentConnector
    {
        /// <summary>
        /// InitializeComponent has to run first, because the named elements used below
        /// (_graphPanel, logTextBox, headerPanel) exist only after it. The fields must be set
        /// before UpdateTasks runs, since it reads them.
        /// </summary>
        public GraphControl(SLGScheduler scheduler, SLGGraph graph)
        {
            InitializeComponent();

            this.scheduler = scheduler;
            this.graph = graph;

            _graphPanel.Graph = graph;

            UpdateTasks();
        }

        public SLGGraph Graph
        {
            get { return graph; }
        }

        public GraphPanel GraphPanel
        {
            get { return _graphPanel; }
        }

        public SLGTask Task
        {
            get { return graph.Task; }
        }
        /// <summary>
        /// Holds the schedule entry matched by UpdateTasks or a value assigned here. When the graph
        /// has no task, UpdateTasks leaves it unchanged.
        /// </summary>
        public SLGScheduleTask ScheduleTask
        {
            get { return scheduleTask; }

            set
            {
                scheduleTask = value;
            }
        }

        /// <summary>
        /// Keeps a schedule entry only if it is the one entry whose Task is the same object as
        /// graph.Task. With zero matches scheduleTask ends null and with one match it holds that
        /// entry. With two matches it is set at the first and reset to null at the second, where
        /// the loop stops.
        /// </summary>
        public void UpdateTasks()
        {
            if (graph.Task != null)
            {
                scheduleTask = null;
                var stEnum = scheduler.Schedule.GetTaskEnumerator();

                // Reset places the enumerator before the first entry, so MoveNext visits every
                // scheduled task.
                stEnum.Reset();
                while (stEnum.MoveNext())
                {
                    if (stEnum.Current.Task == graph.Task)
                    {
                        // A second match makes the entry ambiguous, so none is kept.
                        if (scheduleTask != null)
                        {
                            scheduleTask = null;
                            break;
                        }
                        scheduleTask = stEnum.Current;
                    }
                }
            }
            UpdateHeader();
            UpdateLog();

            _graphPanel.UpdateGraph(true);
        }

        /// <summary>
        /// Anything other than Configuration or Running is shown as stopped. A new icon and a new
        /// tooltip are built on every call, and the tooltip carries both the graph name and the
        /// state text.
        /// </summary>
        public void UpdateHeader()
        {
            string state = "";
            switch (graph.State)
            {
                case SLGGraphState.Configuration:
                    state = StringResources.Configuring;
                    {
                        stateImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Icons/configuring.ico", UriKind.Relative));
                    }
                    break;
                case SLGGraphState.Running:
                    state = StringResources.Running;
                    {
                        stateImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Icons/running.ico", UriKind.Relative));
                    }
                    break;
                default:
                    state = StringResources.Stopped;
                    {
                        stateImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Icons/stopped.ico", UriKind.Relative));
                    }
                    break;
            }

            headerTextBlock.Text = string.Format(StringResources.GraphHeader, graph.Name);
            System.Windows.Controls.ToolTip toolTip = new System.Windows.Controls.ToolTip();
            toolTip.Content = string.Format(StringResources.GraphHeaderToolTip, graph.Name, state);
            headerPanel.ToolTip = toolTip;
        }

        /// <summary>
        /// The graph refreshes its own log first, and then the whole text box is replaced with
        /// graph.Log.
        /// </summary>
        public void UpdateLog()
		{
            graph.UpdateLog();

            // This is measured before Text is replaced, because LineCount afterwards would
            // describe the new text. The box scrolls to the end only if the user was already
            // viewing the last line.
            bool bUpdateVisibleLine = logTextBox.GetLastVisibleLineIndex() == logTextBox.LineCount - 1;

            logTextBox.Text = graph.Log;

            if (bUpdateVisibleLine)
            {
                logTextBox.ScrollToEnd();
            }
        }

        /// <summary>
        /// The graph's log is cleared too, since UpdateLog would otherwise copy the old text back
        /// into the box.
        /// </summary>
        private void onClearLog(object sender, System.Windows.RoutedEventArgs e)
        {
            graph.ClearLog();
            logTextBox.Text = "";
        }

        /// <summary>
        /// Any failure in the dialog or in writing the file shows SaveLogError. Registry failures
        /// are absorbed by their own empty catches, so they never block the save. Cancelling
        /// returns without writing anything.
        /// </summary>
        private void _saveLogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var saveAsDialog = new Microsoft.Win32.SaveFileDialog();
                saveAsDialog.AddExtension = true;
                saveAsDialog.DefaultExt = "log";
                saveAsDialog.Filter = StringResources.LogFilter;
                saveAsDialog.Title = StringResources.SelectFileCap;
                try
                {
                    // OpenSubKey returns null when the key is absent, and the resulting exception
                    // is absorbed, so the dialog opens at its default directory.
                    using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\SLStreamerLite"))
                    {
                        string directory = regKey.GetValue("LogDirectory", string.Empty) as string;
                        // A remembered directory is used only if it still exists, and otherwise
                        // the dialog uses its default.
                        saveAsDialog.InitialDirectory = System.IO.Directory.Exists(directory) ? directory : string.Empty;
                    }
                }
                catch
                {
                }

                // ShowDialog returns bool?, so both false and null count as cancelled.
                if (saveAsDialog.ShowDialog(System.Windows.Window.GetWindow(this)) != true)
                {
                    return;
                }

                try
                {
                    // CreateSubKey opens the key or creates it. The folder of the chosen file is
                    // stored as the next starting directory.
                    using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\SLStreamerLite"))
                    {
                        regKey.SetValue("LogDirectory", System.IO.Path.GetDirectoryName(saveAsDialog.FileName));
                    }
                }
                catch
                {
                }

                // StreamWriter(string) overwrites an existing file and writes UTF-8.
                using (System.IO.StreamWriter f = new System.IO.StreamWriter(saveAsDialog.FileName))
                {
                    f.Write(logTextBox.Text.Replace("\n", "\r\n")); //to prevent bad EOLs
                    f.Close();
                }
            }
            catch
            {
                MessageBox.Show(System.Windows.Window.GetWindow(this), StringResources.SaveLogError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The schedule searched by UpdateTasks comes from this scheduler.
        /// </summary>
        private SLGScheduler scheduler;
        private SLGGraph graph;
        private SLGScheduleTask scheduleTask;
    }
}
