using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Xml.Linq;
using SLGraphClient;
using Xunit;

namespace TelvaVo.Tests
{
    /// <summary>Hosts 026's service and the scheduler stand-in once for the tests (one host at a time on port 8732).</summary>
    public sealed class SchedulerHost : IDisposable
    {
        public const string Address = "127.0.0.24";
        // No Windows Forms synchronization context on the test thread: Mono's WCF client may post a reply to it, and
        // nothing pumps it here, so the call would wait out its timeout.
        static SchedulerHost() { System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false; }
        const string WrapperAddress = "net.tcp://" + Address + ":8740/SLGraphWrapper";
        readonly ServiceHost _wrapper = StartWrapper();
        readonly ServiceHost _host = SLGraphScheduler.Program.Start("http://" + Address + ":8732/SLGraphScheduler", new SLGraphScheduler.SchedulerService(Address, WrapperAddress));
        public void Dispose() { _host.Close(); _wrapper.Close(); }

        /// <summary>026's GraphManager service, which the stand-in reaches over net.tcp, hosted as its start does.</summary>
        static ServiceHost StartWrapper()
        {
            ServiceHost host = new ServiceHost(new SLGraphWrapper.GraphManager());
            host.AddServiceEndpoint(typeof(SLGraphWrapper.ISLGraphWrapper), new NetTcpBinding(SecurityMode.None), WrapperAddress);
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// The jobs behind the licence check (which the message-queue stand-in refuses), run through
    /// MainForm, ScheduleCtrl and the helpers against the scheduler stand-in.
    /// </summary>
    public class SchedulerTests : IClassFixture<SchedulerHost>
    {
        const string BaseName = "TelvaVo.Base.news";
        const string BaseGraph =
            "<Graph Name=\"" + BaseName + "\">" +
            "<OutputDevice Id=\"out1\" FilterName=\"SLWMEWriter\" DisplayName=\"Writer\" TypeDevice=\"0\" SubtypeDevice=\"0\">" +
            "<Settings Id=\"1\" Name=\"Writer\"><Param ParamID=\"FileName\" Name=\"File name\" Value=\"base.wmv\"/>" +
            "<Param ParamID=\"Split\" Name=\"File splitting interval\" Value=\"60\"/>" +
            "<Param ParamID=\"Template\" Name=\"File name template\" Value=\"1\"><Enum Name=\"Date\" Value=\"1\"/></Param>" +
            "<Param ParamID=\"Year\" Name=\"Create year folder\" Value=\"1\"><Enum Name=\"Yes\" Value=\"1\"/></Param>" +
            "<Param ParamID=\"Month\" Name=\"Create month folder\" Value=\"0\"><Enum Name=\"No\" Value=\"0\"/></Param>" +
            "<Param ParamID=\"Day\" Name=\"Create day folder\" Value=\"0\"><Enum Name=\"No\" Value=\"0\"/></Param></Settings></OutputDevice></Graph>";

        static SLGScheduler Connect(MainForm form)
        {
            var scheduler = new SLGScheduler();
            Assert.Equal(0, scheduler.Connect(SchedulerHost.Address));
            typeof(MainForm).GetField("m_scheduler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, scheduler);
            return scheduler;
        }

        static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        /// <summary>
        /// Answers each message box the code shows meanwhile (the per-server licence warnings, the
        /// licence refusal at load) with the given button; returns the timer to dispose.
        /// </summary>
        static IDisposable Answer(System.Windows.Forms.DialogResult answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Modal && f.GetType().Name == "MessageBoxForm").ToArray())
                    box.DialogResult = answer;
            };
            timer.Start();
            return timer;
        }

        /// <summary>Puts a base graph with one scheduled recording on the stand-in, through the program's sub-graph code.</summary>
        static void AddRecordedGraph(string baseName)
        {
            using (var form = new MainForm())
            {
                SLGScheduler scheduler = Connect(form);
                SLGServer server = scheduler.EnumerateServers().Single();
                SLGGraph baseGraph, subGraph;
                SLGScheduleTask entry;
                Assert.Equal(0, server.LoadGraph(BaseGraph.Replace(BaseName, baseName), out baseGraph));
                Assert.Equal(0, form.createSubGraph(server, baseGraph, Path.Combine(Path.GetTempPath(), "night"), 0, string.Empty, out subGraph));
                Assert.Equal(0, scheduler.Schedule.AddTask(subGraph.Task, DateTime.Now.AddHours(2), DateTime.Now.AddHours(3), false, out entry));
                scheduler.Disconnect();
            }
        }

        /// <summary>
        /// Connect (as the button and auto-connect do) lists the base graph in a tab, the
        /// parameter pane sums up its writer's settings, the polling thread rewrites the state
        /// column, and disconnect stops it and keeps the tab's folder; on close the folders,
        /// window size and warning choice go to the settings file and load
        /// back at the next start (after its licence refusal, as the code runs on).
        /// </summary>
        [Fact]
        public void ConnectPollsDisconnectsAndSettingsRoundTrip()
        {
            const string baseName = "TelvaVo.Base.night";
            AddRecordedGraph(baseName);
            string settings = Path.Combine(new SLRegServiceLib.SLDefaultDirectories().GetSettingsDirectory(), "TelvaVo", typeof(MainForm).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product + ".config");
            string kept = File.Exists(settings) ? File.ReadAllText(settings) : null;
            try
            {
                using (var form = new MainForm())
                {
                    MainForm.This = form;
                    Assert.NotEqual(IntPtr.Zero, form.Handle);
                    Assert.True((bool)Call(form, "initialize"));
                    form.SchedulerAddress = SchedulerHost.Address;
                    using (Answer(System.Windows.Forms.DialogResult.OK))
                        Assert.True((bool)Call(form, "connect"));
                    var tabs = Field<System.Windows.Forms.TabControl>(form, "schedulesTabCtrl");
                    var tab = tabs.TabPages.Cast<System.Windows.Forms.TabPage>().Single(t => t.Text == "night");
                    var ctrl = (ScheduleCtrl)tab.Controls[0];
                    tabs.SelectedTab = tab;
                    Call(form, "schedulesTabCtrl_SelectedIndexChanged", null, null);
                    var pane = Field<System.Windows.Forms.ListBox>(form, "listBoxGraphParam");
                    Assert.Equal("Split interval: 60; file name template: Date; year folder: Yes; month folder: No; day folder: No", pane.Items[0]);
                    var state = ctrl.ScheduleView.Items[0].SubItems[3];
                    state.Text = "";
                    for (int i = 0; i < 50 && state.Text == ""; i++)
                    {
                        System.Windows.Forms.Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                    Assert.Equal("Stopped", state.Text);
                    Assert.False(Field<System.Windows.Forms.ToolStripButton>(form, "toolBtnConnect").Enabled);

                    ctrl.PrevFolder = "/rec/night";
                    form.Width = 777;
                    typeof(MainForm).GetField("m_bShowWrnMessage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, false);
                    Call(form, "MainForm_FormClosing", form, new System.Windows.Forms.FormClosingEventArgs(System.Windows.Forms.CloseReason.UserClosing, false));
                    Assert.Equal(0, tabs.TabPages.Count);
                    Assert.Null(Field<System.Threading.Thread>(form, "m_graphStateUpdateThread"));
                    Assert.False(Field<SLGScheduler>(form, "m_scheduler")?.IsConnected ?? false);
                }
                using (var form = new MainForm())
                {
                    using (Answer(System.Windows.Forms.DialogResult.OK))
                        Call(form, "MainForm_Load", form, EventArgs.Empty);
                    // Runs the close the refusal posts, as the program's message loop would; a
                    // message left queued would end the next modal dialog at once.
                    System.Windows.Forms.Application.DoEvents();
                    Assert.Equal(777, form.Width);
                    Assert.False(Field<bool>(form, "m_bShowWrnMessage"));
                    Assert.Equal("/rec/night", Field<Dictionary<string, ScheduleDesc>>(form, "m_schedulesDescDict")[baseName].FolderPath);
                }
            }
            finally
            {
                if (kept != null) File.WriteAllText(settings, kept);
                else File.Delete(settings);
            }
        }

        /// <summary>
        /// Remove-all (the progress dialog the confirmation opens) deletes the base graph's
        /// recordings with their tasks and keeps the base graph; remove graph (the work behind its
        /// confirmation) deletes the base graph with what is left.
        /// </summary>
        [Fact]
        public void RemoveAllRecordsThenTheBaseGraph()
        {
            const string baseName = "TelvaVo.Base.sport";
            AddRecordedGraph(baseName);
            using (var form = new MainForm())
            {
                SLGScheduler scheduler = Connect(form);
                SLGServer server = scheduler.EnumerateServers().Single();
                Func<string[]> graphs = () => { server.UpdateGraphs(); return server.EnumerateGraphs().Select(g => g.Name).Where(n => n.StartsWith(baseName)).ToArray(); };
                Assert.Equal(2, graphs().Length);
                scheduler.UpdateTaskList(); // as the tab's list and the polling thread keep it
                scheduler.Schedule.Update();
                using (var dialog = new RemoveGraphProgressForm(form, server, baseName))
                    dialog.ShowDialog(form);
                scheduler.Schedule.Update();
                Assert.DoesNotContain(scheduler.Schedule.EnumerateTasks(), t => t.Task.Name.StartsWith(baseName));
                Assert.Equal(new[] { baseName }, graphs());

                SLGGraph baseGraph, subGraph;
                server.GetGraphByName(baseName, out baseGraph);
                Assert.Equal(0, form.createSubGraph(server, baseGraph, "left", 0, string.Empty, out subGraph));
                Assert.Equal(0, (int)Call(form, "removeBaseGraph", server.Name, baseName));
                Assert.Empty(graphs());
                SLGTask task;
                scheduler.UpdateTaskList();
                Assert.NotEqual(0, scheduler.GetTask(subGraph.Name, out task));
                scheduler.Disconnect();
            }
        }

        /// <summary>
        /// Add a recording to a base graph: the sub-graph copies the base graph with the new file
        /// name, its schedule entry shows in the schedule tab, editing the base graph keeps the
        /// sub-graph's file, and the tasks file written from it reads back equal.
        /// </summary>
        [Fact]
        public void RecordingIsScheduledListedAndSaved()
        {
            using (var form = new MainForm())
            {
                SLGScheduler scheduler = Connect(form);
                SLGServer server = scheduler.EnumerateServers().Single();
                SLGGraph baseGraph, subGraph;
                Assert.Equal(0, server.LoadGraph(BaseGraph, out baseGraph));
                Assert.Equal("SLWMEWriter", GraphOperationHelper.FindOutputFilterName(baseGraph));

                string file = Path.Combine(Path.GetTempPath(), "evening");
                Assert.Equal(0, form.createSubGraph(server, baseGraph, file, 0, string.Empty, out subGraph));
                Assert.StartsWith(BaseName + "_", subGraph.Name);
                SLGScheduleTask entry;
                DateTime start = DateTime.Now.AddHours(1);
                Assert.Equal(0, scheduler.Schedule.AddTask(subGraph.Task, start, start.AddMinutes(30), true, out entry));

                var tab = new ScheduleCtrl() { Scheduler = scheduler, ServerName = server.Name, GraphName = BaseName };
                tab.ScheduleView.Columns.AddRange(Enumerable.Range(0, 5).Select(i => new System.Windows.Forms.ColumnHeader()).ToArray());
                Assert.True(tab.updateSchedule());
                var row = tab.ScheduleView.Items.Cast<System.Windows.Forms.ListViewItem>().Single();
                Assert.Equal(file + ".wmv", row.Text);
                Assert.Equal("Every day", row.SubItems[4].Text);
                Assert.Equal(entry.Id, ((ScheduleTaskInfo)row.Tag).Id);

                var gop = new GraphOperationHelper(scheduler, server, baseGraph, null);
                Assert.True(gop.beginBaseGraphConfigure2());
                Assert.True(gop.endBaseGraphConfigure2(true));
                Assert.Equal(0, gop.updateSubgraphsConfiguration());
                server.GetGraphByName(subGraph.Name, out subGraph);
                string xml;
                subGraph.GetXmlConfiguration(out xml);
                Assert.Equal(file + ".wmv", XmlGraphConfigParser.getDeviceFileName(xml, "SLWMEWriter"));

                string tasksFile = Path.GetTempFileName();
                new ScheduleTaskCollection(new ScheduleTask(entry, file + ".wmv")).Save(tasksFile);
                var loaded = ScheduleTaskCollection.FromXElement(XDocument.Load(tasksFile).Descendants("Schedule").First());
                File.Delete(tasksFile);
                Assert.True(loaded.ScheduleTasks.Single().Compare(new ScheduleTask(entry, file + ".wmv")));
                scheduler.Disconnect();
            }
        }

        /// <summary>The base-graph device dialog lists the server's raw inputs and only the file-writer output.</summary>
        [Fact]
        public void DeviceDialogListsRawInputsAndTheFileWriter()
        {
            var scheduler = new SLGScheduler();
            Assert.Equal(0, scheduler.Connect(SchedulerHost.Address));
            try
            {
                using (var dialog = new GraphConfigForm { Scheduler = scheduler, Server = scheduler.EnumerateServers().Single().Name })
                {
                    typeof(GraphConfigForm).GetMethod("GraphConfigForm_Load", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
                    Func<string, string[]> items = name => ((System.Windows.Forms.ComboBox)typeof(GraphConfigForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Items.Cast<string>().ToArray();
                    Assert.Equal(new[] { "Capture input", "SL UDP/RTP", "Videoprocessor" }, items("cmbInputDevice"));
                    Assert.Equal(new[] { "File writer" }, items("cmbOutputDevice"));
                }
            }
            finally { scheduler.Disconnect(); }
        }

        /// <summary>Weekly and daily time patterns as the task-time dialog and the list read them.</summary>
        [Fact]
        public void WeeklyPatternIsRecognised()
        {
            DateTime start = DateTime.Today.AddHours(8), stop = DateTime.Today.AddHours(12);
            var days = new List<DayOfWeek> { DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday };
            bool wd, we;
            TimeSpan wdStart, wdStop, weStart, weStop;
            Assert.True(TaskTimeHelper.IsWeekly(days, days.Select(d => start).ToList(), days.Select(d => stop).ToList(), out wd, out we, out wdStart, out wdStop, out weStart, out weStop));
            Assert.True(wd && !we);
            Assert.Equal(TimeSpan.FromHours(8), wdStart);
            var starts = days.Select(d => start).ToList();
            starts[2] = start.AddHours(1);
            Assert.False(TaskTimeHelper.IsWeekly(days, starts, days.Select(d => stop).ToList(), out wd, out we, out wdStart, out wdStop, out weStart, out weStop));
            Assert.Equal(TaskTimeType.Normal, TaskTimeType.Custom);
        }

        /// <summary>
        /// Error paths of the recording job: no file name, no scheduler; base graphs are those with
        /// the prefixes and no sub-graph number.
        /// </summary>
        [Fact]
        public void SubGraphErrorsAndBaseGraphNames()
        {
            using (var form = new MainForm())
            {
                SLGGraph graph;
                Assert.Equal(unchecked((int)0x80070057), form.createSubGraph(null, null, "", out graph));
                Assert.Equal(unchecked((int)0x80004003), form.createSubGraph(null, null, "x", out graph));
                MethodInfo isBase = typeof(MainForm).GetMethod("isBaseGraph", BindingFlags.NonPublic | BindingFlags.Instance);
                Assert.True((bool)isBase.Invoke(form, new object[] { BaseName }));
                Assert.False((bool)isBase.Invoke(form, new object[] { BaseName + "_3" }));
                Assert.False((bool)isBase.Invoke(form, new object[] { "news" }));
            }
        }
    }
}
