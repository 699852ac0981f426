/*
 * Hosts the ad-removal service in this process on a random loopback address and drives it through
 * the program's client wrapper. The fixture opens the host and then runs the service's non-public
 * start hook by reflection. On disposal it runs the stop hook and then closes the host. The tests
 * check that the server's state, error, settings, device and signal replies parse through the
 * program's parsers. They also check that a call to an unreachable server sets the client's error
 * fields rather than throwing, and that a channel config survives the round trip through its text
 * form.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using SLAppWork;
using Xunit;
using Service = SLAdsRemoveService.SLAdsRemove;

// Mono's configuration reading (ServiceHost, ChannelFactory) is not safe across threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SLAdsRemover.Tests
{
    /// <summary>025's service started as its OnStart starts it. The console always calls port 8134 of the server
    /// it is given, so each run takes a loopback address of its own (Mono can't rebind one in TIME_WAIT).
    /// Mono looks the client endpoint's contract name up as a type in the loaded assemblies: 025 (loaded here
    /// first) answers it, before the scan reaches SLAdsRemover.exe, whose WPF types Mono can't load.</summary>
    public sealed class ServiceHost025 : IDisposable
    {
        /// <summary>
        /// Random.Next(2, 255) excludes its upper bound, so the last octet runs from 2 to 254.
        /// Being static, the value is fixed once per process and shared by the host endpoint and
        /// every client the tests create.
        /// </summary>
        public static readonly string Server = "127.0.14." + new Random().Next(2, 255);
        private readonly ServiceHost _host;

        public ServiceHost025()
        {
            _host = new ServiceHost(typeof(Service));
            // The endpoint turns security off and raises the receive limit to 16 << 20 =
            // 16,777,216 bytes. It listens on port 8134 under the /SLAdsRemove path, which is
            // where the client connects.
            _host.AddServiceEndpoint(typeof(global::SLAdsRemoveService.ISLAdsRemove),
                new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 16 << 20 }, "net.tcp://" + Server + ":8134/SLAdsRemove");
            _host.Open();
            // The host is opened before the start hook runs. A false result fails the fixture's
            // construction, and with it every test in the class.
            Assert.True(Invoke<bool>("OnServiceStart"));
        }

        private static T Invoke<T>(string name)
        {
            // Looks up a non-public instance method by name and invokes it with no arguments on a
            // newly constructed Service, then casts the result to T. If no method has that name,
            // GetMethod returns null and the call throws NullReferenceException.
            return (T)typeof(Service).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Service(), null);
        }

        public void Dispose()
        {
            // The stop hook runs while the host is still open; the host is closed last.
            Invoke<object>("OnServiceStop");
            _host.Close();
        }
    }

    public class SLAdsRemoverTests : IClassFixture<ServiceHost025>
    {
        /// <summary>The server thread's calls, through the program's endpoint, read by ServerData's parsers.</summary>
        [Fact]
        public void PollingReadsTheServersStateSettingsDevicesAndSignals()
        {
            var client = new Com_SLAdsRemoveClient(ServiceHost025.Server);
            // The GUID keeps the process id unique, so state lines left by other runs cannot match
            // the Single lookups below.
            string id = "Process-" + Guid.NewGuid();
            var config = new ProcessConfig { Name = "Channel", Device = "Board1 TitleTarget1", Task = "/tmp/task.SLBlock", Timeout = 30 };
            config.StartSignals.Add("GPI In 1");
            client.SetConfig(id, config.ConfigString);
            // ErrorText is passed as the assertion's message, so a failure shows the client's own
            // error text.
            Assert.False(client.LastError, client.ErrorText);

            // The first line of the state reply is the service's own header. Each later line
            // describes one process, found here by its id.
            string[] state = client.GetState().SplitLines();
            Assert.Equal("PlayerID=Service;State=OK", state[0]);
            var list = new ProcessStateInfoList();
            var info = new ProcessStateInfo(state.Single(l => l.Contains(id)));
            Assert.Equal(ProcessStateEnum.Error, info.State);
            // The test expects a first Update of an unseen process to report ConfigCount -1. After
            // Swap, an update with the same line carries the count that info already holds.
            Assert.Equal(-1, list.Update(info).ConfigCount);
            list.Swap();
            Assert.Equal(info.ConfigCount, list.Update(new ProcessStateInfo(state.Single(l => l.Contains(id)))).ConfigCount);
            Assert.Equal("ERROR! There is no free license", client.GetError(id));

            var settings = new ServerConfig { ConfigString = client.GetSettings() };
            // Changed is expected to be true when the settings text is first assigned and false
            // when the identical text is assigned again.
            Assert.True(settings.Changed);
            Assert.EndsWith(";*.SLBlock", settings.TaskFilters);
            Assert.Equal(0, settings.LicFree);
            settings.ConfigString = client.GetSettings();
            Assert.False(settings.Changed);

            // GetUser maps a unique device name to its user name, and GetUnique maps it back.
            var devices = new NamePairList { InfoString = client.GetDevices(0) };
            Assert.Equal("Board1 Program 2", devices.GetUser("Board1 TitleTarget2"));
            Assert.Equal("Board1 TitleTarget1", devices.GetUnique("Board1 Program 1"));
            Assert.Equal("GPI In 2", new NamePairList { InfoString = client.GetSignals(0) }.GetUser("GPI In 2"));

            int frame = 0;
            // frame is passed by reference. No preview is expected for a process that is in error.
            Assert.Null(client.GetPreview(id, (int)PreviewSourceEnum.Input, ref frame));
            client.SetState(id, SLAdsRemoveService.enumSLAdsRemoverState.Task);
            Assert.False(client.LastError);
            // A null config removes the process, so its id disappears from the state reply.
            client.SetConfig(id, null);
            Assert.DoesNotContain(id, client.GetState());
            client.Close();
        }

        [Fact]
        public void AnUnreachableServerLeavesTheCallsErrorForTheThreadToReconnect()
        {
            // Nothing is hosted on this address. Construction still yields a Valid client; the
            // failure shows up only on the first call, as a null result plus the error flag and
            // text naming the method.
            var client = new Com_SLAdsRemoveClient("127.0.0.15");
            Assert.True(client.Valid);
            Assert.Null(client.GetState());
            Assert.True(client.LastError);
            Assert.Contains("GetState", client.ErrorText);
        }

        [Fact]
        public void ChannelConfigTextKeepsEveryFieldAndSignal()
        {
            var config = new ProcessConfig { Name = "A", Logo = @"C:\logo.bmp", Device = "D", Task = "T", Timeout = 5, PreviewRate = 4 };
            config.StartSignals.Add("S1");
            config.StopSignals.Add("S2");
            var sets = new ProcessSettings { Config = new ProcessConfig { ConfigString = config.ConfigString } };
            Assert.Equal(config.ConfigString, sets.Config.ConfigString);
            // Config text without the other fields is expected to give CanApply false.
            Assert.False(new ProcessConfig { ConfigString = "Name=A\nTask=T" }.CanApply);

            // A malformed line still yields its PlayerID. The unknown state maps to None, and the
            // empty Timeout and the field without "=" leave ConfigCount at -1.
            var bad = new ProcessStateInfo("PlayerID=x;State=Bogus;Timeout=;Junk");
            Assert.Equal("x", bad.ProcessId);
            Assert.Equal(ProcessStateEnum.None, bad.State);
            Assert.Equal(-1, bad.ConfigCount);
        }
    }
}
