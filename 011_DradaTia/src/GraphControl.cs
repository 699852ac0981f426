/*
 * A user control for one graph: a panel that draws the graph, plus a log text box. UpdateTasks
 * finds the schedule entry for the graph's task, then refreshes the log and the panel. UpdateLog
 * pulls fresh log text from the graph into the text box. The two log buttons clear the log or save
 * it to a file, and the save folder is remembered in the current user's registry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using SLGraphClient;
using Microsoft.Win32;

namespace DradaTia
{
    /// <summary>
    /// Логика взаимодействия для GraphControl.xaml
    /// </summary>
    public partial class GraphControl : UserControl
    {
		/// <summary>
		/// The scheduler is used to look up schedule entries. scheduleTask holds the entry matched
		/// to graph.Task, or null.
		/// </summary>
		private SLGScheduler scheduler;
        private SLGGraph graph;
        private SLGScheduleTask scheduleTask;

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

        public SLGScheduleTask ScheduleTask
        {
            get { return scheduleTask; }
            set { scheduleTask = value; }
        }

		public GraphControl(SLGScheduler scheduler, SLGGraph graph)
		{
			InitializeComponent();
            this.scheduler = scheduler;
			this.graph = graph;

			_graphPanel.Graph = graph;

            UpdateTasks();
		}

        /// <summary>
        /// scheduleTask is set only when exactly one schedule entry refers to graph.Task; with
        /// none, or with two or more, it ends up null. When graph.Task is null, the existing value
        /// is kept.
        /// </summary>
        public void UpdateTasks()
        {
            if (graph.Task != null)
            {
		        scheduleTask = null;
		        IEnumerator<SLGScheduleTask> scheduleTasksEnumenator = scheduler.Schedule.GetTaskEnumerator();
		        scheduleTasksEnumenator.Reset();
		        while (scheduleTasksEnumenator.MoveNext())
		        {
			        if (scheduleTasksEnumenator.Current.Task == graph.Task)
			        {
				        // A second match clears the field and stops the search. For example, two
				        // entries for the same task give null, not the first one found.
				        if (scheduleTask != null)
				        {
					        scheduleTask = null;
					        break;
				        }
				        else
				        {
					        scheduleTask = scheduleTasksEnumenator.Current;
				        }
			        }
		        }
            }

            UpdateLog();

			_graphPanel.UpdateGraph(true);
        }

        public void UpdateLog()
        {
            int oldLength = graph.Log.Length;
			graph.UpdateLog();
            // The scroll check runs before the text is replaced. If the last line was visible, the
            // box follows the new end; if the user had scrolled up, the position is kept.
            bool scroll = _logTextBox.GetLastVisibleLineIndex() == _logTextBox.LineCount - 1;
            // The text box is rewritten only when the log length changes, so a refresh with no new
            // output leaves it untouched.
            if (oldLength != graph.Log.Length)
            {
			    _logTextBox.Text = graph.Log;
            }
            if (scroll)
            {
                _logTextBox.ScrollToEnd();
            }
        }
        
        private void _clearLogButton_Click(object sender, RoutedEventArgs e)
        {
            graph.ClearLog();
            _logTextBox.Text = "";
        }

        private void _saveLogButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.AddExtension = true;
                dlg.DefaultExt = "log";
                dlg.Filter = StringResources.LogFilter;
                dlg.Title = StringResources.SelectFileCap;
                try
                {
                    // The saved folder is read inside its own try. If the key is absent,
                    // OpenSubKey returns null, GetValue throws, and the dialog keeps its default
                    // folder.
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\PrivaDor-NSK\DradaTia"))
                    {
                        string directory = key.GetValue("LogDirectory", string.Empty) as string;
                        if (System.IO.Directory.Exists(directory))
                        {
                            dlg.InitialDirectory = directory;
                        }
                        else
                        {
                            dlg.InitialDirectory = string.Empty;
                        }
                    }
                }
                catch
                {
                }
                if (dlg.ShowDialog(Window.GetWindow(this)) == true)
                {
                    try
                    {
                        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\PrivaDor-NSK\DradaTia"))
                        {
                            // The chosen folder is stored for the next save. A registry failure is
                            // ignored so the file is still written.
                            key.SetValue("LogDirectory", Path.GetDirectoryName(dlg.FileName));
                        }
                    }
                    catch
                    {
                    }

                    using (StreamWriter writer = new StreamWriter(dlg.FileName))
                    {
                        // Line feeds are written as CR LF pairs.
                        writer.Write(_logTextBox.Text.Replace("\n", "\r\n"));
                        writer.Close();
                    }
                }
            }
            catch
            {
                // Any failure in showing the dialog or writing the file ends here with a single
                // SaveLogError message.
                MessageBox.Show(Window.GetWindow(this), StringResources.SaveLogError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
