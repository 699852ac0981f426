/*
 * Shows, in a five-column list view, the schedule entries of graphs derived from one base graph on
 * one server, and keeps that list in step with the scheduler. Scheduler, ServerName and GraphName
 * must be set before the refresh methods can do anything. updateSchedule rebuilds every row from
 * the server's graphs through addGraphIntoSchedule. updateGraphState rewrites only the state
 * column of rows already shown, and updateLog copies the selected row's graph log into that row's
 * ScheduleTaskInfo. Rows are tied to schedule entries by the Id stored in each row's Tag, and list
 * access from other threads is marshalled onto the UI thread with Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using SLGraphClient;
using SLRegServiceLib;

namespace TelvaVo
{
    public class ScheduleCtrl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView scheduleView;

        public MainForm MainForm { get; set; }

        public SLGScheduler Scheduler { get; set; }
        /// <summary>
        /// Empty until set. It is joined with GraphOperationHelper.SpecSymbol to recognise graphs
        /// derived from the base graph.
        /// </summary>
        public string GraphName { get; set; } = "";
        public string ServerName { get; set; } = "";

        public ListView ScheduleView { get { return scheduleView; } }

        /// <summary>
        /// With a row selected, returns that row's own log list, so each entry keeps a separate
        /// log. With no selection, returns m_logLst, the control's fallback list.
        /// </summary>
        public List<string> LogLst {
            get
            {
                if (scheduleView.SelectedItems.Count == 0) return m_logLst;
                return (scheduleView.SelectedItems[0].Tag as ScheduleTaskInfo).LogLst;
            }
        }
        private List<string> m_logLst = new List<string>();

        public bool Selected { get; set; }

        /// <summary>
        /// Set to true by updateSchedule; nothing in this control sets it to false.
        /// </summary>
        public bool Editable { get; private set; } = true;

        public string PrevFolder { get; set; }

        /// <summary>
        /// PrevFolder starts at the registered default directory and falls back to the user's
        /// Personal (Documents) folder when that is null or empty.
        /// </summary>
        public ScheduleCtrl()
        {
            InitializeComponent();
            ISLDefaultDirectories defDirectories = new SLDefaultDirectories();
            PrevFolder = defDirectories.GetDefaultDirectory();
            if (String.IsNullOrEmpty(PrevFolder))
            {
                PrevFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
        }

        /// <summary>
        /// Handlers are wired to the static MainForm.This instance, not the MainForm property, so
        /// the main form must exist before this control loads. Columns are added in the order the
        /// rows fill them: name, start, stop, state, description.
        /// </summary>
        private void GraphTabPage_Load(object sender, EventArgs e)
        {
            scheduleView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(MainForm.This.scheduleView_ItemSelectionChanged);
            scheduleView.MouseDoubleClick += new MouseEventHandler(MainForm.This.scheduleView_MouseButtonEventHandler);
            scheduleView.KeyDown += new KeyEventHandler(MainForm.This.scheduleView_KeyDown);

            scheduleView.Columns.Add(TelvaVo.Properties.Resources.ScheduleNameColumn);
            scheduleView.Columns.Add(TelvaVo.Properties.Resources.ScheduleStartColumn);
            scheduleView.Columns.Add(TelvaVo.Properties.Resources.ScheduleStopColumn);
            scheduleView.Columns.Add(TelvaVo.Properties.Resources.ScheduleStateColumn);
            scheduleView.Columns.Add(TelvaVo.Properties.Resources.ScheduleDescColumn);

            updateColumnSize();
        }

        public bool updateFileNameTemplate()
        {
            return true;
        }

        /// <summary>
        /// Adds one row per schedule entry of the graph's task. It returns false without adding
        /// anything when the graph has no task, a name different from its task's name, no XML
        /// configuration, no output filter or no device file name. The row text is the device file
        /// name read from the XML for the output filter, not the graph name. It returns true even
        /// when no entry matched, and it refreshes the scheduler itself each time it is called.
        /// </summary>
        public bool addGraphIntoSchedule(SLGGraph graph, string baseGraphName)
        {
            if (graph.Task == null || graph.Name != graph.Task.Name)
                return false; // We shouldn't be scheduling graph directly

            graph.Update();

            string graphXmlConfig;
            graph.GetXmlConfiguration(out graphXmlConfig);
            if (String.IsNullOrEmpty(graphXmlConfig))
                return false;

            string outFilterName = GraphOperationHelper.FindOutputFilterName(graph);
            if (outFilterName == null)
                return false;

            string friendlyName = XmlGraphConfigParser.getDeviceFileName(graphXmlConfig, outFilterName);
            if (friendlyName == null)
                return false;

            this.Scheduler.UpdateTaskList();
            this.Scheduler.Schedule.Update();

            foreach (SLGScheduleTask task in this.Scheduler.Schedule.EnumerateTasks().Where(task => task.Task == graph.Task))
            {
                string startTimestr;
                string stopTimestr;
                string graphDescription;
                TaskTimeHelper.GetStartStopTimeString(task, out startTimestr, out stopTimestr, out graphDescription);

                var row = new ListViewItem(friendlyName, this.ScheduleView.Items.Count);
                row.SubItems.Add(startTimestr);
                row.SubItems.Add(stopTimestr);
                // SubItems follow the column order, so SubItems[3] is the state column that
                // updateGraphState later rewrites.
                row.SubItems.Add(task.State.ToString());
                row.SubItems.Add(graphDescription);

                // getListViewItemFromTask, updateLog and updateGraphState use this Id to find the
                // entry again.
                row.Tag = new ScheduleTaskInfo(task.Id, task.Task.Name);
                // Only a row added to an empty list is selected here; updateSchedule moves the
                // selection afterwards.
                if (this.ScheduleView.Items.Count == 0)
                    row.Selected = true;


                this.ScheduleView.Items.Add(row);
            }

            return true;
        }

        private void updateColumnSize()
        {
            // auto resize columns
            if (ScheduleView.Columns.Count > 0)
            {
                // Columns fit their content when there are rows and their header text otherwise,
                // so an empty list still shows readable headers.
                ColumnHeaderAutoResizeStyle headerAutoResize = ScheduleView.Items.Count > 0 ? ColumnHeaderAutoResizeStyle.ColumnContent : ColumnHeaderAutoResizeStyle.HeaderSize;
                for (int i = 0; i < ScheduleView.Columns.Count; ++i)
                {
                    ScheduleView.Columns[i].AutoResize(headerAutoResize);
                }
            }
        }

        /// <summary>
        /// On the UI thread, reads the first selected row's Tag. From another thread, it calls
        /// itself through Invoke. It returns null before the handle exists, when nothing is
        /// selected, or when the Tag is not a ScheduleTaskInfo.
        /// </summary>
        public ScheduleTaskInfo getSelectedListViewItemTag()
        {
            ScheduleTaskInfo selectedTaskInfo = null;
            if (!InvokeRequired)
            {
                if (scheduleView.SelectedItems.Count > 0)
                    selectedTaskInfo = scheduleView.SelectedItems[0].Tag as ScheduleTaskInfo;
            }
            else if (IsHandleCreated)
            {
                return Invoke(new getSelectedListViewItemTagDelegate(getSelectedListViewItemTag)) as ScheduleTaskInfo;
            }
            return selectedTaskInfo;
        }

        private delegate ScheduleTaskInfo getSelectedListViewItemTagDelegate();

        /// <summary>
        /// Fills the selected entry's LogLst from the log of the server graph whose name equals the
        /// entry's task name, ignoring case. Returns true only when a non-empty log was copied.
        /// Every failed lookup and every exception gives false and leaves the list as it was.
        /// </summary>
        public bool updateLog()
        {
            ScheduleTaskInfo taskInfo;

            if (Scheduler == null)
                return false;
            try
            {
                taskInfo = getSelectedListViewItemTag();
                if (taskInfo != null)
                {
                    SLGServer server;
                    if (Scheduler.GetServer(ServerName, out server) != 0)
                        return false;

                    bool retOk = false;
                    // Same lock object as in updateSchedule, so a log read and a list rebuild on
                    // different threads do not run at the same time.
                    lock (this.Scheduler)
                    {
                        SLGGraph baseGraph;

                        if (server.GetGraphByName(GraphName, out baseGraph) != 0)
                            return false;

                        // The row holds only the Id, so the current task name is looked up in the
                        // schedule; an Id no longer there gives null and a false result.
                        var selectedTaskName = this.Scheduler.Schedule.EnumerateTasks()
                            .Where(task => task.Id == taskInfo.Id)
                            .Select(task => task.Task.Name).FirstOrDefault();

                        if(String.IsNullOrWhiteSpace(selectedTaskName))
                            return false;
                        
                        // The graph must also carry the base name plus separator and must not be
                        // the base graph itself.
                        var selectedGraph = server.EnumerateGraphs().Where(gr => gr != null && gr != baseGraph &&
                                                        gr.Name.Contains(GraphName + GraphOperationHelper.SpecSymbol) &&
                                                        String.Compare(gr.Name, selectedTaskName, ignoreCase: true) == 0)
                            .FirstOrDefault();

                        if (selectedGraph != null)
                        {
                            selectedGraph.UpdateLog();
                            if (!String.IsNullOrEmpty(selectedGraph.Log))
                            {
                                taskInfo.LogLst.Clear();
                                // The text is split on '\n' only, so with CRLF line endings each
                                // line keeps a trailing '\r'.
                                taskInfo.LogLst.AddRange(selectedGraph.Log.Split('\n'));
                                retOk = true;
                            }
                        }
                    }
                    return retOk;
                }
            }
            catch (InvalidOperationException)
            {
                // if configuration changed while enumerating - exit
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Rewrites the state column of rows whose entry is still in the schedule; rows whose entry
        /// is gone stay unchanged and no rows are added. Errors are shown in a message box and give
        /// false.
        /// </summary>
        public bool updateGraphState()
        {
            Func<bool> doUpdateGraphState = () => 
            {
                if (Scheduler == null)
                    return false;

                ScheduleView.SuspendLayout();
                ScheduleView.BeginUpdate();
                try
                {
                    Scheduler.UpdateTaskList();
                    Scheduler.Schedule.Update();

                    // this loop updates task state only for tasks shown in the list
                    foreach (var scheduleView in this.Scheduler.Schedule.EnumerateTasks()
                      .Select(task => new { task = task, item = getListViewItemFromTask(task) })
                      .Where(e => e.item != null)
                      .Select(e =>Tuple.Create(e.item, e.task)))
                    {
                        // The loop variable is a (row, entry) pair and hides the scheduleView
                        // field inside the loop.
                        var item = scheduleView.Item1;
                        var task = scheduleView.Item2;
                        // Each row is found by a linear search in getListViewItemFromTask, so one
                        // pass costs entries times rows comparisons.
                        item.SubItems[3].Text = task.Task.State.ToString();
                    }
                    return true;
                }
                catch (InvalidOperationException)
                {
                    // if configuration changed while enumerating - show error and exit
                    MessageBox.Show(TelvaVo.Properties.Resources.Err_Exception_GraphState_Update_Enumerator, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                catch (Exception ex)
                {
                    // show error and exit
                    MessageBox.Show(String.Format(TelvaVo.Properties.Resources.Err_Exception_GraphState_Update_Unknown, ex.Message), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                finally
                {
                    // In finally, so the list repaints even after an error.
                    ScheduleView.EndUpdate();
                    ScheduleView.ResumeLayout();
                }
            };

            if (!InvokeRequired)
            {
                return doUpdateGraphState();
            }
            else
            {
                // From another thread the lambda runs on the UI thread through Invoke; before the
                // handle exists the method returns false without running it.
                return IsHandleCreated && (bool)Invoke(doUpdateGraphState);
            }
        }

        /// <summary>
        /// Compares the entry's Id with the Id in each row's Tag and returns the first match, or
        /// null for a null entry or no match.
        /// </summary>
        private ListViewItem getListViewItemFromTask(SLGScheduleTask task)
        {
            if (task == null)
                return null;

            foreach (ListViewItem item in ScheduleView.Items)
            {
                var taskInfo = item.Tag as ScheduleTaskInfo;
                if (taskInfo != null && taskInfo.Id == task.Id )
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds every row: finds the server and base graph, clears the list, adds rows for each
        /// derived graph that writes to the same output device as the base graph, then reselects
        /// the previously selected position. A missing server or base graph shows a message and
        /// leaves the current rows as they are. A failed output-device lookup comes after the
        /// clear, so it returns false with an empty list.
        /// </summary>
        public bool updateSchedule()
        {
            Func<bool> doUpdateSchedule = () =>
             {
                 if (this.Scheduler == null)
                     return false;

                 // save last selected item index
                 int lastSelectedItemIndex = 0;
                 // Only the index is kept, so after the rebuild the selection follows position,
                 // not the entry.
                 if (scheduleView.SelectedItems.Count > 0)
                 {
                     lastSelectedItemIndex = scheduleView.SelectedItems[0].Index;
                 }

                 // get owning server
                 SLGServer server;
                 if ((Scheduler.GetServer(ServerName, out server) != 0) || (server == null))
                 {
                     System.Windows.Forms.MessageBox.Show(String.Format(TelvaVo.Properties.Resources.Err_Server_Get, ServerName), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                     return false; // cant continue - no server!
                 }

                 // get base graph
                 SLGGraph baseGraph;
                 if (server.GetGraphByName(GraphName, out baseGraph) != 0 || baseGraph == null)
                 {
                     System.Windows.Forms.MessageBox.Show(String.Format(TelvaVo.Properties.Resources.Err_Graph_Get, GraphName), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                     return false; // cant continue - no base graph!
                 }

                 ScheduleView.SuspendLayout();
                 ScheduleView.BeginUpdate();
                 try
                 {
                     ScheduleView.Items.Clear();
                     this.Scheduler.UpdateTaskList();
                     this.Scheduler.Schedule.Update();

                     // apply filter for enumerating graphs that belong to this base graph
                     // and share its output device

                     lock (this.Scheduler)
                     {
                         // Graphs are compared with this ID so that only those sharing the base
                         // graph's output device are listed.
                         var baseOutId = GraphOperationHelper.GetOutputDeviceId(baseGraph);
                         if (baseOutId == null)
                             return false; // cant continue - cant get output device ID for base graph!

                         Editable = true;

                         foreach (SLGGraph graph in server.EnumerateGraphs().Where(graph => graph != null && graph != baseGraph &&
                                                                                   graph.Name.Contains(GraphName + GraphOperationHelper.SpecSymbol) &&
                                                                                   baseOutId == GraphOperationHelper.GetOutputDeviceId(graph)))
                         {
                             addGraphIntoSchedule(graph, GraphName);
                         }

                         // Clamps to the last row: a saved index of 4 with 3 rows becomes 2. With
                         // no rows it becomes -1, and the next check skips selecting.
                         if (ScheduleView.Items.Count <= lastSelectedItemIndex)
                         {
                             lastSelectedItemIndex = ScheduleView.Items.Count - 1;
                         }
                         if (ScheduleView.Items.Count > 0)
                         {
                             ScheduleView.Items[lastSelectedItemIndex].Selected = true;
                         }
                     }
                     return true;
                 }
                 finally
                 {
                     // Column sizes are recomputed here even when the rebuild returns early.
                     updateColumnSize();
                     ScheduleView.EndUpdate();
                     ScheduleView.ResumeLayout();
                 }
             };

            if (!InvokeRequired)
            {
                return doUpdateSchedule();
            }
            else
            {
                return IsHandleCreated && (bool)Invoke(doUpdateSchedule);
            }
        }

        private void scheduleView_MouseClick(object sender, MouseEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: one detail-view list filling the control, with single, full-row
        /// selection that stays visible when focus leaves.
        /// </summary>
        private void InitializeComponent()
        {
            this.scheduleView = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // scheduleView
            // 
            this.scheduleView.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.scheduleView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scheduleView.FullRowSelect = true;
            this.scheduleView.GridLines = true;
            this.scheduleView.HideSelection = false;
            this.scheduleView.Location = new System.Drawing.Point(0, 0);
            this.scheduleView.MultiSelect = false;
            this.scheduleView.Name = "scheduleView";
            this.scheduleView.Size = new System.Drawing.Size(150, 150);
            this.scheduleView.TabIndex = 0;
            this.scheduleView.UseCompatibleStateImageBehavior = false;
            this.scheduleView.View = System.Windows.Forms.View.Details;
            this.scheduleView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.scheduleView_MouseClick);
            // 
            // ScheduleCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.scheduleView);
            this.Name = "ScheduleCtrl";
            this.Load += new System.EventHandler(this.GraphTabPage_Load);
            this.ResumeLayout(false);
        }
    }


}
