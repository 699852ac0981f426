using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using SLGraphClient;
using Xunit;

namespace SLGraphClient.Tests
{
    /// <summary>
    /// Starts 026's service and the SLGraphScheduler stand-in, which reaches it over net.tcp, on a
    /// loopback address of this test assembly's own: SLGraphClient always uses port 8732, so test
    /// assemblies differ by address instead.
    /// </summary>
    public class StandIn : IDisposable
    {
        public const string Address = "127.0.0.16";
        /// <summary>
        /// Field initializers run in declaration order, so the wrapper is listening before the
        /// scheduler service that points at it is created.
        /// </summary>
        public readonly ServiceHost Wrapper = StartWrapper("net.tcp://" + Address + ":8740/SLGraphWrapper");
        public readonly ServiceHost Host = SLGraphScheduler.Program.Start("http://" + Address + ":8732/SLGraphScheduler",
            new SLGraphScheduler.SchedulerService(Address, "net.tcp://" + Address + ":8740/SLGraphWrapper"));
        /// <summary>
        /// Closes the hosts in the reverse of their start order.
        /// </summary>
        public void Dispose() { Host.Close(); Wrapper.Close(); }

        /// <summary>026's GraphManager service, hosted as its start does.</summary>
        public static ServiceHost StartWrapper(string address)
        {
            // Passing an instance to ServiceHost makes that one GraphManager object serve every
            // call.
            ServiceHost host = new ServiceHost(new SLGraphWrapper.GraphManager());
            host.AddServiceEndpoint(typeof(SLGraphWrapper.ISLGraphWrapper), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }
    }

    public class SchedulerTests : IClassFixture<StandIn>
    {
        /// <summary>
        /// Runs the three connection steps, each expected to return 0. The server is requested as
        /// "localhost" and the connection goes to the fixture's address.
        /// </summary>
        static SLGScheduler Connect(out SLGServer server)
        {
            SLGScheduler s = new SLGScheduler();
            Assert.Equal(0, s.Initialize(1033));
            Assert.Equal(0, s.ConnectWithException(StandIn.Address));
            Assert.Equal(0, s.GetServer("localhost", out server));
            return s;
        }

        /// <summary>
        /// Drains the enumerator into a list without resetting it, so an enumerator that has
        /// already been advanced yields only what remains.
        /// </summary>
        static List<T> All<T>(IEnumerator<T> e) { var l = new List<T>(); while (e.MoveNext()) l.Add(e.Current); return l; }

        /// <summary>
        /// Takes the first 8 hex digits of a dash-free GUID. For example, "g" becomes "g3f2a9c1b".
        /// </summary>
        static string Unique(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        [Fact]
        public void ConnectListsServerAndDisconnects()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            Assert.True(s.IsConnected);
            Assert.Equal(StandIn.Address, server.Address);
            // The server answers to "localhost" but reports the address it was reached at. Any
            // other name returns E_FAIL.
            Assert.Equal(HR.E_FAIL, s.GetServer("elsewhere", out server));
            s.Disconnect();
            Assert.False(s.IsConnected);
        }

        [Fact]
        public void AddressWithSchemeAndPortConnects()
        {
            SLGScheduler s = new SLGScheduler();
            // An address that carries a scheme and port is used as given instead of being built
            // from the bare host.
            Assert.Equal(0, s.ConnectWithException("http://" + StandIn.Address + ":8732"));
            Assert.True(s.IsConnected);
            s.Disconnect();
        }

        [Fact]
        public void ServerThatIsNotThereFails()
        {
            SLGScheduler s = new SLGScheduler();
            // Names under ".invalid" never resolve, so the connect throws and the client stays
            // disconnected.
            Assert.ThrowsAny<Exception>(() => s.ConnectWithException("no-such-host.invalid"));
            Assert.False(s.IsConnected);
            SLGTask task;
            // Without a connection, CreateTask returns E_FAIL rather than throwing.
            Assert.Equal(HR.E_FAIL, s.CreateTask("t", out task));
        }

        [Fact]
        public void ServerListsNoFreeLicences()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            Assert.Equal(0, server.UpdateLicences());
            Assert.Empty(All(server.GetLicencesEnumerator()));
            s.Disconnect();
        }

        [Fact]
        public void GraphsCreateRenameSaveLoadConfigureAndDelete()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            string name = Unique("g"), renamed = Unique("r");
            SLGGraph graph;
            Assert.Equal(0, server.CreateGraph(name, out graph));
            // Creating a graph with an existing name fails, and the last-error info then holds
            // code 4.
            Assert.NotEqual(0, server.CreateGraph(name, out graph)); // exists: code 4
            int code; string text, details;
            server.GetLastErrorInfo(out code, out text, out details);
            Assert.Equal(4, code);
            Assert.Equal("Failed to create graph.", text);

            Assert.Equal(0, server.GetGraphByName(name, out graph));
            // SetConfiguration with a name renames the graph; the renamed name is what is deleted
            // at the end.
            Assert.Equal(0, graph.SetConfiguration(renamed));
            string file = Path.GetTempFileName();
            Assert.Equal(0, graph.Save(file));
            // Once the graph is renamed, the original name is free again. Writing it back into the
            // saved file lets LoadGraphFromFile create a second graph from it.
            File.WriteAllText(file, File.ReadAllText(file).Replace(renamed, name));
            SLGGraph loaded;
            Assert.Equal(0, server.LoadGraphFromFile(file, out loaded));

            File.WriteAllText(file, "<Graph Name=\"T\"><InputDevice DisplayName=\"in\"><Program Name=\"p\" Number=\"1\" /></InputDevice></Graph>");
            SLGGraphTemplate template = new SLGGraphTemplate();
            // The template XML carries no Id attributes, yet its Configuration is expected to
            // contain them after Load.
            Assert.Equal(0, template.Load(file));
            Assert.Contains("Id=", template.Configuration);
            SLGGraph fromTemplate;
            Assert.Equal(0, server.CreateGraph(Unique("t"), template, out fromTemplate));

            Assert.Equal(0, graph.UpdateLog());
            Assert.Equal(0, graph.BeginConfigure());
            Assert.Equal(0, server.UpdateGraphs());
            Assert.Equal(SLGGraphState.Configuration, graph.State);
            // The priority given here, 64, is read back below by UpdateCPUUsage.
            Assert.Equal(0, graph.SetCPUUsage(64, 1));
            uint priority; ulong mask, system;
            Assert.Equal(0, graph.UpdateCPUUsage(out priority, out mask, out system));
            Assert.Equal(64u, priority);
            Assert.Equal(0, graph.CheckChanges());
            Assert.Equal(0, graph.EndConfigure(true));
            Assert.Equal(0, graph.UpdateLog());
            // The log is expected to record the configuration start only after UpdateLog refreshes
            // it.
            Assert.Contains("Graph configuration was started.", graph.Log);

            Assert.Equal(0, server.DeleteGraph(renamed));
            // After deletion, looking the graph up by its new name fails. The graphs loaded from
            // the file and the template remain in the store.
            Assert.NotEqual(0, server.GetGraphByName(renamed, out graph));
            File.Delete(file);
            s.Disconnect();
        }

        [Fact]
        public void DevicesAndComponentsAddConfigureAndRemove()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            SLGGraph graph;
            Assert.Equal(0, server.CreateGraph(Unique("d"), out graph));
            Assert.Equal(0, server.UpdateInputDevices());
            Assert.Equal(0, server.UpdateOutputDevices());
            Assert.Equal(0, server.UpdateEncodersTypes());
            Assert.Equal(0, server.UpdateSplicers());
            // Takes the first input and output types, and the input type's configuration is passed
            // to both new devices.
            SLGDeviceType inType = All(server.GetInputDevicesEnumenator())[0], outType = All(server.GetOutputDevicesEnumenator())[0];
            string cfg;
            inType.GetConfiguration(out cfg);

            SLGInputDevice input; SLGOutputDevice output;
            Assert.Equal(0, graph.AddInputDevice(inType, "in", cfg, out input));
            Assert.Equal(0, graph.AddOutputDevice(outType, "out", cfg, out output));
            // Renaming the device and editing its configuration should show up in the
            // configuration read back after UpdateConfiguration.
            Assert.Equal(0, input.SetConfiguration("in2", inType, cfg.Replace("1234", "4321")));
            Assert.Equal(0, input.UpdateConfiguration());
            Assert.Equal(0, input.GetConfiguration(out cfg));
            Assert.Contains("4321", cfg);
            string stats;
            Assert.Equal(0, input.GetStatistics(out stats));

            Assert.Equal(0, graph.ParseProgram());
            SLGInputProgram program;
            // The test expects program number 9 with one PID to be refused with E_INVALIDARG.
            // Program 1 with two PIDs and two use flags, one per PID, succeeds.
            Assert.Equal(HR.E_INVALIDARG, input.AddInputProgram("p", 9, new uint[] { 256 }, new[] { true }, out program));
            Assert.Equal(0, input.AddInputProgram("p", 1, new uint[] { 256, 257 }, new[] { true, true }, out program));
            Assert.True(program.IsInitialized);

            List<SLGEncoderType> types = All(server.GetEncodersTypesEnumenator());
            // List.Find returns null when no type has that data type.
            SLGEncoderType video = types.Find(t => t.DataType == "Video"), audio = types.Find(t => t.DataType == "Audio");
            SLGEncoder encoder; SLGTitleEngine titleEngine; SLGSplicer splicer; SLGOutputProgram outProgram;
            Assert.Equal(0, program.AddEncoder(video, null, video.Configuration, audio, null, audio.Configuration, out encoder));
            Assert.Equal(0, encoder.UpdateConfiguration());
            Assert.Equal(video, encoder.VideoType);
            Assert.Equal(0, program.AddTitleEngine(SLGTitleEngineType.SD, "", out titleEngine));
            string splicerCfg;
            server.GetSplicerConfiguration(out splicerCfg);
            Assert.Equal(0, program.AddSplicer(splicerCfg, out splicer));
            Assert.Equal(0, program.AddOutputProgram(output, 1, 100, "out", "me", new uint[] { 256 }, new uint[] { 300 }, out outProgram));
            Assert.NotEqual(0, encoder.GetStatistics(out stats)); // a stopped graph's encoder is not in the engine

            // Components are removed one by one. graph.Update then refreshes the graph from the
            // server before its enumerators are read.
            Assert.Equal(0, program.RemoveOutputProgram(outProgram));
            Assert.Equal(0, program.RemoveEncoder(encoder));
            Assert.Equal(0, program.RemoveTitleEngine(titleEngine));
            Assert.Equal(0, program.RemoveSplicer(splicer));
            Assert.Equal(0, graph.Update());
            Assert.Single(All(graph.GetInputDevicesEnumerator()));
            // The nested calls drain, in turn, the device list, the first device's programs, and
            // the first program's encoders.
            Assert.Empty(All(All(All(graph.GetInputDevicesEnumerator())[0].GetInputProgramsEnumerator())[0].GetEncodersEnumerator()));
            Assert.Equal(0, graph.RemoveOutputDevice(output));
            Assert.Equal(0, graph.RemoveInputDevice(All(graph.GetInputDevicesEnumerator())[0]));
            Assert.Equal(0, graph.UpdateInputDevices());
            Assert.Empty(All(graph.GetInputDevicesEnumerator()));
            s.Disconnect();
        }

        /// <summary>
        /// A scheduled task's graphs run in 026 (engine stand-in) while the schedule covers now, and
        /// stop and leave the engine when it ends; a graph 026 refuses (no input device: code 4)
        /// puts the task's schedule entry in error.
        /// </summary>
        [Fact]
        public void TasksAndSchedulesRunGraphs()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            SLGGraph g1, g2;
            string runnable = Unique("a");
            // The out graph from LoadGraph is replaced by fetching the graph again by name.
            Assert.Equal(0, server.LoadGraph("<Graph Name=\"" + runnable + "\"><InputDevice Id=\"in\" FilterName=\"SLNetSource\" TypeDevice=\"4\" /></Graph>", out g1));
            Assert.Equal(0, server.GetGraphByName(runnable, out g1));
            Assert.Equal(0, server.CreateGraph(Unique("b"), out g2));
            string name = Unique("task");
            SLGTask task;
            Assert.Equal(0, s.CreateTask(name, out task));
            Assert.Equal(0, task.AddGraph(g1));
            Assert.Equal(0, task.AddGraph(g2));
            // g1 is made to depend on g2, so both belong to the task's run.
            Assert.Equal(0, task.SetGraphDependencies(g1, new[] { g2 }));
            Assert.Equal(0, g2.UpdateLog());

            SLGScheduleTask entry, weekly;
            DateTime now = DateTime.Now;
            // The one-off entry's window runs from an hour ago to an hour ahead, so it covers now.
            Assert.Equal(0, s.Schedule.AddTask(task, now.AddHours(-1), now.AddHours(1), false, out entry));
            // The weekly entry falls on tomorrow's weekday, so it does not cover now; it is
            // removed again below.
            Assert.Equal(0, s.Schedule.AddTask2(task, new List<DayOfWeek> { now.AddDays(1).DayOfWeek }, new List<DateTime> { now }, new List<DateTime> { now.AddHours(1) }, out weekly));
            Assert.Equal(0, server.UpdateGraphs());
            Assert.Equal(SLGGraphState.Running, g1.State);
            // A separate SLGraphMgr asks the engine directly, showing that the running graph is
            // actually loaded there.
            Assert.NotNull(new SLGraphServiceLib.SLGraphMgr().GetGraphByName(runnable));
            Assert.Equal(SLGGraphState.Stopped, g2.State);
            Assert.Equal(0, g2.UpdateLog());
            Assert.Contains("Failed to create graph.", g2.Log);
            Assert.Equal(0, s.Schedule.RemoveTask(weekly));
            Assert.Equal(0, s.Schedule.Update());
            Assert.Contains(All(s.Schedule.GetTaskEnumerator()), e => e.Id == entry.Id && e.State == SLGTaskState.Error);
            Assert.NotEqual(0, g1.BeginConfigure()); // a running graph: code 8
            int code; string text, details;
            g1.GetLastErrorInfo(out code, out text, out details);
            Assert.Equal(8, code);
            Assert.Equal("Graph is not stopped.", text);

            Assert.Equal(0, task.RemoveGraph(g2));
            Assert.Equal(0, s.UpdateTaskList());
            Assert.Equal(0, s.GetTask(name, out task));
            Assert.Single(All(task.GetGraphsEnumerator()));
            // Moving the window one to two hours ahead means it no longer covers now. The next
            // UpdateGraphs stops g1 and the engine no longer knows it.
            Assert.Equal(0, s.Schedule.ModifyTask(entry, now.AddHours(1), now.AddHours(2), true));
            Assert.Equal(0, server.UpdateGraphs());
            Assert.Equal(SLGGraphState.Stopped, g1.State);
            Assert.Null(new SLGraphServiceLib.SLGraphMgr().GetGraphByName(runnable));
            Assert.Equal(0, task.SetConfiguration(name + "x"));
            Assert.Equal(0, s.DeleteTask(name + "x"));
            // Deleting the task under its new name detaches its graphs, so g1.Task becomes null.
            Assert.Null(g1.Task);
            s.Disconnect();
        }

        /// <summary>
        /// Requests made after a task is renamed reach it under its new name.
        /// </summary>
        [Fact]
        public void RenamedTaskTakesGraphs()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            string name = Unique("task");
            SLGTask task; SLGGraph graph;
            Assert.Equal(0, s.CreateTask(name, out task));
            // The task is renamed before any graph is added. Both AddGraph and the delete succeed
            // under the new name.
            Assert.Equal(0, task.SetConfiguration(name + "x"));
            Assert.Equal(0, server.CreateGraph(Unique("g"), out graph));
            Assert.Equal(0, task.AddGraph(graph));
            Assert.Equal(0, s.DeleteTask(name + "x"));
            s.Disconnect();
        }

        /// <summary>
        /// While a graph runs in 026, its input device's statistics and its input program's streams
        /// come from 026 and the engine, not from the stand-in's store; its programs (parsed by 026
        /// from the graph as stored), devices and CPU usage are read as when it is stopped.
        /// </summary>
        [Fact]
        public void RunningGraphIsReadFromWrapper()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            string name = Unique("run"), taskName = Unique("rt");
            SLGGraph graph;
            // One output device, and one input device whose program 1 takes stream PID 256 into an
            // output program that sends it as PID 300.
            Assert.Equal(0, server.LoadGraph("<Graph Name=\"" + name + "\"><OutputDevice Id=\"out\" FilterName=\"SLNetRender\" TypeDevice=\"4\" />" +
                "<InputDevice Id=\"in\" FilterName=\"SLNetSource\" TypeDevice=\"4\"><Program Id=\"p\" Number=\"1\"><Stream PID=\"256\" Type=\"AVC Video\" Use=\"1\" />" +
                "<OutputDevice Id=\"out\" OutputProgram=\"op\" Number=\"1\" PID=\"100\" PIDPCR=\"256\"><Stream Id=\"256\" PID=\"300\" /></OutputDevice></Program></InputDevice></Graph>", out graph));
            Assert.Equal(0, server.GetGraphByName(name, out graph));
            SLGTask task; SLGScheduleTask entry;
            Assert.Equal(0, s.CreateTask(taskName, out task));
            Assert.Equal(0, task.AddGraph(graph));
            Assert.Equal(0, s.Schedule.AddTask(task, DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), false, out entry));
            Assert.Equal(0, server.UpdateGraphs());
            Assert.Equal(SLGGraphState.Running, graph.State);
            Assert.Equal(0, graph.Update());

            SLGInputDevice input = All(graph.GetInputDevicesEnumerator())[0];
            string stats;
            Assert.Equal(0, input.GetStatistics(out stats));
            // While the graph runs, the device's statistics come back in running form, reporting
            // one program.
            Assert.Contains("Component=\"InputDevice\" State=\"Running\" Programs=\"1\"", stats);
            SLGInputProgram program = All(input.GetInputProgramsEnumerator())[0];
            Assert.Equal(0, program.UpdateStreamsInfo());
            Assert.Equal("Program 1", All(program.GetStreamsEnumerator())[0].Name);

            Assert.Equal(0, graph.ParseProgram());
            // The parsed streams are expected to be 256 and 257, although the stored XML lists
            // only 256.
            Assert.Equal(new uint[] { 256, 257 }, All(All(graph.GetProgramsEnumerator())[0].GetStreamsEnumerator()).ConvertAll(x => x.PID));
            Assert.Equal(0, graph.UpdateInputDevices());
            Assert.Equal(0, graph.UpdateOutputDevices());
            SLGOutputDevice output = All(graph.GetOutputDevicesEnumerator())[0];
            Assert.Equal(0, output.GetStatistics(out stats));
            Assert.Contains("Component=\"OutputDevice\" State=\"Running\"", stats);
            uint priority; ulong mask, system;
            Assert.Equal(0, graph.UpdateCPUUsage(out priority, out mask, out system));
            // No SetCPUUsage is made in this test; the running graph is expected to report
            // priority 32.
            Assert.Equal(32u, priority);
            // Deleting the task leaves the uniquely named graph in the store.
            Assert.Equal(0, s.DeleteTask(taskName));
            s.Disconnect();
        }

        /// <summary>
        /// 010/011's component windows: an output device, title engine and splicer added while the
        /// graph is configured in 026 take their changed properties and the clocks, and keep them
        /// when the configuration is saved.
        /// </summary>
        [Fact]
        public void ComponentsAddedWhileConfiguringKeepTheirChanges()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            SLGGraph graph;
            // Uses the fixed name "c", which is deleted at the end of the test.
            Assert.Equal(0, server.LoadGraph("<Graph Name=\"c\"><InputDevice Id=\"in\" FilterName=\"SLNetSource\" TypeDevice=\"4\" /></Graph>", out graph));
            Assert.Equal(0, server.GetGraphByName("c", out graph));
            Assert.Equal(0, graph.Update());
            Assert.Equal(0, graph.BeginConfigure());
            Assert.Equal(0, server.UpdateOutputDevices());
            SLGDeviceType type = All(server.GetOutputDevicesEnumenator()).Find(d => d.FilterName == "SLNetRender");
            string cfg, splicerCfg;
            type.GetConfiguration(out cfg);
            SLGOutputDevice output;
            Assert.Equal(0, graph.AddOutputDevice(type, "out", cfg, out output));
            // Renames the device and changes "5678" to "5679" in its configuration while the graph
            // is in configuration.
            Assert.Equal(0, output.SetConfiguration("renamed", type, cfg.Replace("5678", "5679")));
            // SetClocks makes this device the graph's clock device, which is checked after the
            // configuration is saved.
            Assert.Equal(0, output.SetClocks());
            Assert.Equal(0, graph.ParseProgram());
            SLGInputProgram program;
            Assert.Equal(0, All(graph.GetInputDevicesEnumerator())[0].AddInputProgram("p", 1, new uint[] { 256 }, new[] { true }, out program));
            SLGTitleEngine titleEngine; SLGSplicer splicer;
            Assert.Equal(0, program.AddTitleEngine(SLGTitleEngineType.SD, "", out titleEngine));
            Assert.Equal(0, titleEngine.SetConfiguration(SLGTitleEngineType.HD, ""));
            Assert.Equal(0, server.UpdateSplicers());
            server.GetSplicerConfiguration(out splicerCfg);
            Assert.Equal(0, program.AddSplicer(splicerCfg, out splicer));
            // string.Replace changes every Value="0" in the splicer configuration to Value="40".
            Assert.Equal(0, splicer.SetConfiguration(splicerCfg.Replace("Value=\"0\"", "Value=\"40\"")));
            Assert.Equal(0, graph.EndConfigure(true));

            Assert.Equal(0, graph.Update());
            output = All(graph.GetOutputDevicesEnumerator())[0];
            output.GetConfiguration(out cfg);
            Assert.Equal("renamed", output.Name);
            Assert.Contains("5679", cfg);
            // The device read back after Update is expected to be the very object the graph
            // reports as its clock device.
            Assert.Same(output, graph.DeviceWithClocks);
            program = All(All(graph.GetInputDevicesEnumerator())[0].GetInputProgramsEnumerator())[0];
            Assert.Equal(SLGTitleEngineType.HD, All(program.GetTitleEnginesEnumerator())[0].TitleEngineType);
            Assert.Contains("Value=\"40\"", All(program.GetSplicersEnumerator())[0].Configuration);
            Assert.Equal(0, server.DeleteGraph("c"));
            s.Disconnect();
        }

        /// <summary>
        /// 017's jobs as its DeviceManager makes the requests: the demultiplexer (types 7/11) and
        /// multiplexer (8/13) device types are listed, the working graph is built from them with its
        /// programs sent straight through, and each processing template configures; scheduled, the
        /// working and NR graphs run, while VP's encoder and the splicer find no licence.
        /// </summary>
        [Fact]
        public void RemultiplexerGraphsAreMade()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            Assert.Equal(0, server.UpdateInputDevices());
            Assert.Equal(0, server.UpdateOutputDevices());
            // Device types are matched by type, subtype and display name. If none matches, Find
            // returns null and the following GetConfiguration throws.
            SLGDeviceType demuxType = All(server.GetInputDevicesEnumenator()).Find(d => d.DeviceType == "7" && d.DeviceSubtype == "11" && d.DisplayName == "SL UDP/RTP (MPTS to SPTS)");
            SLGDeviceType muxType = All(server.GetOutputDevicesEnumenator()).Find(d => d.DeviceType == "8" && d.DeviceSubtype == "13" && d.DisplayName == "SL RTP/UDP (SPTS to MPTS)");
            SLGGraph graph;
            SLGTask task; SLGScheduleTask entry;
            Assert.Equal(0, server.CreateGraph("SLMultiplexer1_Graph", out graph));
            Assert.Equal(0, graph.BeginConfigure());
            string cfg;
            demuxType.GetConfiguration(out cfg);
            SLGInputDevice demux; SLGOutputDevice mux;
            Assert.Equal(0, graph.AddInputDevice(demuxType, demuxType.DisplayName, cfg, out demux));
            muxType.GetConfiguration(out cfg);
            Assert.Equal(0, graph.AddOutputDevice(muxType, muxType.DisplayName, cfg, out mux));
            Assert.Equal(0, graph.ParseProgram());
            Assert.Equal(0, graph.ListProgram());
            SLGProgram parsed = All(graph.GetProgramsEnumerator())[0];
            uint[] pids = All(parsed.GetStreamsEnumerator()).ConvertAll(x => x.PID).ToArray();
            SLGInputProgram program; SLGOutputProgram outProgram;
            // Every parsed PID is used. The two use flags mean the parsed program is expected to
            // have exactly two streams.
            Assert.Equal(0, demux.AddInputProgram("Program1", parsed.Index, pids, new[] { true, true }, out program));
            Assert.Equal(0, program.AddOutputProgram(mux, parsed.Index, pids[0], "OutProgram1", "", pids, pids, out outProgram));
            Assert.Equal(0, mux.GetConfiguration(out cfg));
            // Writes the device's own configuration back to it, with null passed for the name and
            // type.
            Assert.Equal(0, mux.SetConfiguration(null, null, cfg));
            Assert.Equal(0, graph.EndConfigure(true));

            var states = new Dictionary<string, SLGTaskState>();
            // The multiplexer graph built above is used as it is. The other three are loaded from
            // the Remultiplexer templates in the test output folder and put through one empty
            // configure cycle. Each graph then goes into a task named after it.
            foreach (string name in new[] { "SLMultiplexer1_Graph", "NR", "VP", "Splicer" })
            {
                SLGGraph processing = graph;
                if (name != "SLMultiplexer1_Graph")
                {
                    Assert.Equal(0, server.LoadGraph(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Remultiplexer", name + "GraphTemplate.xml")), out processing));
                    Assert.Equal(0, server.GetGraphByName(name, out processing));
                    Assert.Equal(0, processing.BeginConfigure());
                    Assert.Equal(0, processing.EndConfigure(true));
                }
                Assert.Equal(0, s.CreateTask(name, out task));
                Assert.Equal(0, task.AddGraph(processing));
                // Start and end are both DateTime.MinValue. With this entry the working and NR
                // tasks are expected to run.
                Assert.Equal(0, s.Schedule.AddTask(task, DateTime.MinValue, DateTime.MinValue, false, out entry));
            }
            Assert.Equal(0, s.Schedule.Update());
            foreach (SLGScheduleTask e in All(s.Schedule.GetTaskEnumerator()))
                states[e.Task.Name] = e.State;
            Assert.Equal(SLGTaskState.Running, states["SLMultiplexer1_Graph"]);
            Assert.Equal(SLGTaskState.Running, states["NR"]);
            Assert.Equal(SLGTaskState.Error, states["VP"]);
            Assert.Equal(SLGTaskState.Error, states["Splicer"]);
            foreach (string name in states.Keys)
                Assert.Equal(0, s.DeleteTask(name));
            s.Disconnect();
        }

        /// <summary>
        /// The server's device types and encoder types come from 026 (engine devices, Encoders
        /// folder), with their configurations, and a preset converts encoder settings.
        /// </summary>
        [Fact]
        public void DeviceAndEncoderListsAndPresets()
        {
            SLGServer server;
            SLGScheduler s = Connect(out server);
            Assert.Equal(0, server.UpdateInputDevices());
            Assert.Equal(0, server.UpdateOutputDevices());
            SLGDeviceType input = All(server.GetInputDevicesEnumenator()).Find(d => d.FilterName == "SLNetSource");
            string cfg;
            input.GetConfiguration(out cfg);
            Assert.Contains("1234", cfg);
            // Output devices are expected to include one named "File writer".
            Assert.Contains(All(server.GetOutputDevicesEnumenator()), d => d.DisplayName == "File writer");

            Assert.Equal(0, server.UpdateEncodersTypes());
            SLGEncoderType video = All(server.GetEncodersTypesEnumenator()).Find(t => t.Id == "MPEG2");
            Assert.Equal("Video", video.DataType);
            SLGEncoderPreset preset = video.GetPresetsById("SD");
            string simple = preset.ConvertToSimple(video.Configuration);
            Assert.Contains("Value=\"4000\"", simple);
            // The SD preset turns the encoder configuration into simple form with value 4000.
            // Changing that to 3000 and converting back gives 3000000, a factor of 1000 between
            // the two forms.
            Assert.Contains("Value=\"3000000\"", preset.ConvertToAdvanced(simple.Replace("4000", "3000")));
            s.Disconnect();
        }
    }
}
