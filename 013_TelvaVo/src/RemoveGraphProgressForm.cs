/*
 * Deletes, one per timer tick, every schedule entry whose task name contains the base graph name
 * followed by GraphOperationHelper.SpecSymbol, along with the matching scheduler task and server
 * graph, while a progress bar tracks how far it has got. Load collects the entries into
 * scheduleTasksToDelete and starts m_timer. onTimer consumes them through m_progressIndex and
 * closes the dialog once the index passes the end. The Cancel button and FormClosed both stop the
 * timer, so no further entries are processed after either.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Security.Authentication;
using System.Threading;
using System.Windows.Forms;
using SLGraphClient;

namespace TelvaVo
{
    public class RemoveGraphProgressForm : Form
    {
        /// <summary>
        /// Filled once in Load; onTimer walks it by m_progressIndex and never removes anything from
        /// it.
        /// </summary>
        private List<SLGScheduleTask> scheduleTasksToDelete = new List<SLGScheduleTask>();
        private int m_progressIndex = 0;
        private System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
        private string m_baseGraphName = null;
        private MainForm m_mainForm = null;
        private SLGraphClient.SLGServer m_server = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar progressBar;

        public RemoveGraphProgressForm(MainForm mainForm, SLGServer server, string baseGraphName)
        {
            InitializeComponent();

            m_mainForm = mainForm;
            m_server = server;
            m_baseGraphName = baseGraphName;
        }

        /// <summary>
        /// Handles one entry per tick. A failing call is only traced and the tick goes on to its
        /// next step, so one failed removal never stops the batch. Finishing reports
        /// DialogResult.Cancel, the same result as pressing Cancel.
        /// </summary>
        private void onTimer(Object myObject, EventArgs myEventArgs)
        {
            if(m_progressIndex >= scheduleTasksToDelete.Count)
            {
                m_timer.Stop();
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            SLGScheduleTask scheduleTaskForDeleting = scheduleTasksToDelete[m_progressIndex];
            // The task is read before the schedule entry is removed because its name is still used
            // afterwards to find and delete the graph.
            SLGTask task = scheduleTaskForDeleting.Task;
            if (m_mainForm.Scheduler.Schedule.RemoveTask(scheduleTaskForDeleting) != 0)
            {
                int errorCode;
                string errorDescr;
                string clientErrDescr;
                m_mainForm.Scheduler.Schedule.GetLastErrorInfo(out errorCode, out errorDescr, out clientErrDescr);
                Trace.WriteLine("Schedule.RemoveTask error: task:" + scheduleTaskForDeleting.Task?.Name + " " + errorDescr + " " + clientErrDescr);
            }

            SLGGraph graph;
            if (m_server.GetGraphByName(task.Name, out graph) != 0)
            {
                int errorCode;
                string errorDescr;
                string clientErrDescr;
                m_server.GetLastErrorInfo(out errorCode, out errorDescr, out clientErrDescr);

                Trace.WriteLine("server.GetGraphByName error: task:" + scheduleTaskForDeleting.Task?.Name + " " + errorDescr + " " + clientErrDescr);
            }

            // With a null graph only the schedule entry is removed for this task; the scheduler
            // task and graph deletions are skipped.
            if (graph != null)
            {
                m_server.UpdateGraphs();
                int count = 0;
                // Waits for the graph to report Stopped, refreshing server state every 500 ms. The
                // pre-increment allows at most 19 sleeps (count 1 to 19 pass, 20 ends the loop),
                // about 9.5 s. After that the deletion goes ahead whatever the state. The wait
                // runs on the UI thread that raised the Tick.
                while (graph != null && graph.State != SLGGraphState.Stopped && ++count < 20)
                {
                    Thread.Sleep(500);
                    m_server.UpdateGraphs();
                }

                if (m_mainForm.Scheduler.DeleteTask(task.Name) != 0)
                {
                    int errorCode;
                    string errorDescr;
                    string clientErrDescr;
                    m_mainForm.Scheduler.GetLastErrorInfo(out errorCode, out errorDescr, out clientErrDescr);
                    Trace.WriteLine("m_scheduler.DeleteTask error: task:" + task?.Name + " " + errorDescr + " " + clientErrDescr);
                }

                if (m_server.DeleteGraph(task.Name) != 0)
                {
                    int errorCode;
                    string errorDescr;
                    string clientErrDescr;
                    m_server.GetLastErrorInfo(out errorCode, out errorDescr, out clientErrDescr);
                    Trace.WriteLine("server.DeleteGraph error: task:" + task?.Name + " " + errorDescr + " " + clientErrDescr);
                }
            }
            // Value is set before the increment. With 3 entries Maximum is 2 and the ticks show 0,
            // 1, 2, so the bar reaches its end on the last deletion.
            progressBar.Value = m_progressIndex;
            ++m_progressIndex;
        }

        private void RemoveGraphProgressForm_Load(object sender, EventArgs e)
        {
            // All three come from the constructor; a missing one ends Load with an exception
            // before the timer starts.
            if(m_mainForm == null || string.IsNullOrEmpty(m_baseGraphName) || m_server == null)
                throw new NullReferenceException();

            string baseGraphToCompare = m_baseGraphName + GraphOperationHelper.SpecSymbol;
            // Contains matches the name plus separator anywhere in the task name, not only as a
            // prefix.
            var tasksToDelete = m_mainForm.Scheduler.Schedule.EnumerateTasks()
                .Where(task => task.Task.Name.Contains(baseGraphToCompare));
            this.scheduleTasksToDelete.AddRange(tasksToDelete);

            progressBar.Minimum = 0;
            // Maximum is count minus one, clamped to 0 when nothing matched; in that case the
            // first tick finds the list exhausted and closes the dialog.
            progressBar.Maximum = scheduleTasksToDelete.Count - 1 < 0 ? 0 : scheduleTasksToDelete.Count - 1;

            m_timer.Tick += new EventHandler(onTimer);
            m_timer.Interval = 1500;
            // Stopping the timer on FormClosed ends further ticks, whichever way the dialog was
            // closed.
            this.FormClosed += (s, args) => m_timer.Stop();
            m_timer.Start();   
        }

        private void btnCancel_Click_1(object sender, EventArgs e)
        {
            m_timer.Stop();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// m_timer is not held in components, so it is disposed here explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timer.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a full-width progress bar above a Cancel button, in a fixed dialog with
        /// no icon, centred on its parent and kept out of the taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(106, 28);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click_1);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(1, 1);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(282, 23);
            this.progressBar.TabIndex = 2;
            // 
            // RemoveGraphProgressForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 53);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RemoveGraphProgressForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Removing graphs...";
            this.Load += new System.EventHandler(this.RemoveGraphProgressForm_Load);
            this.ResumeLayout(false);
        }
    }
}
