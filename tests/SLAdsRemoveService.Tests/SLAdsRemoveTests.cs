/*
 * Tests SLAdsRemove hosted in this process over net.tcp, through one fixture shared by the test
 * class. The fixture seeds the registry with a saved Live player, then runs the service's start
 * twice, first with FDExtMgr.Present false and then true. It captures the first run's result,
 * state and error before the second run replaces them. Tests then query the service through the
 * fixture's client channel. No licence is free here, so every player ends in Error. Dispose
 * removes the seeded player, runs the service's stop and closes the host.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using FDExtSrvdLib;
using SLAdsRemoveService;
using SLRegServiceLib;
using Xunit;

// Mono's configuration reading (ServiceHost, ChannelFactory) is not safe across threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SLAdsRemoveService.Tests
{
    /// <summary>The real SLAdsRemove hosted on 127.0.0.1 (a port of this run's own), started as OnStart starts it.</summary>
    public sealed class Service : IDisposable
    {
        /// <summary>
        /// A fresh id per run keeps state strings and registry lookups from matching players left
        /// by other runs.
        /// </summary>
        public readonly string RestoredId = "restored-" + Guid.NewGuid();
        public readonly bool StartedWithoutBoards, Started;
        public readonly string StateWithoutBoards, ErrorWithoutBoards;
        public readonly ISLAdsRemove Client;
        private readonly ServiceHost _host;

        public Service()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string address = "net.tcp://127.0.0.1:" + port + "/SLAdsRemove";
            // Messages up to 16 << 20 = 16,777,216 bytes are accepted.
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 16 << 20 };
            _host = new ServiceHost(typeof(SLAdsRemove));
            _host.AddServiceEndpoint(typeof(ISLAdsRemove), binding, address);
            _host.Open();
            Client = new ChannelFactory<ISLAdsRemove>(binding, address).CreateChannel();

            // a player saved by an earlier run, in Live
            var key = new SLLocalMachineKey();
            key.Create("SLAdsRemoveService");
            key.SetDWORDValue("PlayerCnt", 1);
            key.SetStringValue("Player1_ID", RestoredId, 1);
            // The saved config names an existing title target, so restoring it fails on the
            // licence, not the device.
            key.SetStringValue("Player1_Config", Config("Board1 TitleTarget2"), 1);
            key.SetDWORDValue("Player1_State", (uint)enumSLAdsRemoverState.Live);
            key.Close();

            // Start runs on a different SLAdsRemove instance from those the host serves, yet the
            // client sees its results. The tests rely on the service keeping that state shared
            // across instances.
            FDExtMgr.Present = false;
            StartedWithoutBoards = Start();
            StateWithoutBoards = Client.GetState();
            ErrorWithoutBoards = Client.GetError("");
            FDExtMgr.Present = true;
            Started = Start();
        }

        /// <summary>What the service's OnStart does before it opens its host (internal to the service).</summary>
        private static bool Start()
        {
            return (bool)typeof(SLAdsRemove).GetMethod("OnServiceStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new SLAdsRemove(), null);
        }

        public static string Config(string device)
        {
            // The config is newline-separated key=value lines, with only the device varying
            // between tests.
            return "Name=Channel\nLogo=\nDevice=" + device + "\nTask=/tmp/task.SLBlock\nStart=GPI In 1\nStop=GPI In 2\nTimeout=30\nPreviewRate=2\n";
        }

        public void Dispose()
        {
            // A null config removes the restored player, as
            // SetConfigCreatesAPlayerThatTheLicenceStopsAndRemovesIt shows.
            Client.SetConfig(RestoredId, null);
            typeof(SLAdsRemove).GetMethod("OnServiceStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new SLAdsRemove(), null);
            _host.Close();
        }
    }

    public class SLAdsRemoveTests : IClassFixture<Service>
    {
        private readonly Service _service;
        private readonly ISLAdsRemove _client;
        /// <summary>
        /// xUnit builds one Service for the whole class and passes it to each test instance.
        /// </summary>
        public SLAdsRemoveTests(Service service) { _service = service; _client = service.Client; }

        [Fact]
        public void ServiceStartChecksTheServersAndRestoresPlayersBehindTheLicence()
        {
            Assert.False(_service.StartedWithoutBoards);
            Assert.Equal("PlayerID=Service;State=Error\n", _service.StateWithoutBoards);
            Assert.Equal("No FDExtMgr", _service.ErrorWithoutBoards);
            Assert.True(_service.Started);
            Assert.StartsWith("PlayerID=Service;State=OK\n", _client.GetState());
            Assert.Contains("PlayerID=" + _service.RestoredId + ";State=Error;", _client.GetState());
            // The restored player was brought back but could not run without a free licence.
            Assert.Equal("ERROR! There is no free license", _client.GetError(_service.RestoredId));
        }

        [Fact]
        public void GetDevicesListsTheTitleTargets()
        {
            // Each line is a device id and a display name separated by a tab.
            Assert.Equal("Board1 TitleTarget1\tBoard1 Program 1\nBoard1 TitleTarget2\tBoard1 Program 2\n", _client.GetDevices(0));
        }

        [Fact]
        public void GetSignalsListsTheGPIs()
        {
            Assert.StartsWith("GPI In 1\tGPI In 1\nGPI In 2\tGPI In 2\n", _client.GetSignals(0));
            // The list holds six signals in all, the first two being the inputs the configs use.
            Assert.Equal(6, _client.GetSignals(0).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void GetSettingsGivesFiltersAndNoFreeLicence()
        {
            string settings = _client.GetSettings();
            Assert.Contains("LogoFilters=*.bmp;", settings);
            Assert.Contains("TaskFilters=*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff;*.avi;", settings);
            Assert.Contains(";*.SLBlock\n", settings);
            // All licence counts are zero, which is why every player fails.
            Assert.EndsWith("LicTotal=0\nLicFree=0\nLicUsed=0\n", settings);
        }

        [Fact]
        public void BrowseListsFoldersAndFilesByFilter()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Directory.CreateDirectory(Path.Combine(dir, "Logos"));
            File.WriteAllText(Path.Combine(dir, "logo.PNG"), "");
            File.WriteAllText(Path.Combine(dir, "task.txt"), "");
            // With a null filter only folders are listed. With a filter, files match regardless of
            // extension case, and task.txt matches neither pattern.
            Assert.Equal("Logos\n", _client.Browse(dir, null));
            Assert.Equal("logo.PNG\n", _client.Browse(dir, "*.bmp;*.png"));
            Assert.NotEqual("", _client.Browse("", null));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SetConfigCreatesAPlayerThatTheLicenceStopsAndRemovesIt()
        {
            string id = Guid.NewGuid().ToString();
            // SetConfig returns false because no licence is free, yet the player is still created
            // and saved. GetConfig nevertheless returns empty.
            Assert.False(_client.SetConfig(id, Service.Config("Board1 TitleTarget1")));
            Assert.Contains("PlayerID=" + id + ";State=Error;", _client.GetState());
            Assert.Equal("ERROR! There is no free license", _client.GetError(id));
            Assert.Equal("", _client.GetConfig(id));
            Assert.False(_client.SetState(id, enumSLAdsRemoverState.Task));
            uint frame = 0;
            Assert.Null(_client.GetPreview(id, 2, ref frame));
            Assert.True(Saved(id));

            Assert.False(_client.SetConfig(id, "Name=Channel\nTask=x\n"));
            Assert.Equal("ERROR! Device was not specified!", _client.GetError(id));
            // A config without Device, then one naming an unknown target, each set its own error
            // on the same player.
            Assert.False(_client.SetConfig(id, Service.Config("Board1 NoSuchTarget")));
            Assert.Equal("ERROR! Can't find title engine for device 'Board1 NoSuchTarget'", _client.GetError(id));

            // A null config deletes the player both from the running service and from the
            // registry.
            Assert.True(_client.SetConfig(id, null));
            Assert.DoesNotContain(id, _client.GetState());
            Assert.False(Saved(id));
        }

        [Fact]
        public void UnknownPlayerIdIsRefused()
        {
            uint frame = 0;
            Assert.Equal("Wrang player ID", _client.GetError("nobody"));
            Assert.Equal("", _client.GetConfig("nobody"));
            Assert.False(_client.SetState("nobody", enumSLAdsRemoverState.Live));
            Assert.Null(_client.GetPreview("nobody", 0, ref frame));
            // An unknown id and an empty id are both refused.
            Assert.False(_client.SetConfig("nobody", ""));
            Assert.False(_client.SetConfig("", "Name=x"));
        }

        private static bool Saved(string id)
        {
            var key = new SLLocalMachineKey();
            key.Open("SLAdsRemoveService", 0x20019u);
            uint count;
            // Reads PlayerCnt, then checks Player1_ID through PlayerN_ID. A count of 0 skips the
            // loop and reports not found.
            key.QueryDWORDValue("PlayerCnt", out count);
            bool found = false;
            for (uint i = 1; i <= count; i++)
            {
                string saved;
                key.QueryStringValue("Player" + i + "_ID", out saved);
                found |= saved == id;
            }
            key.Close();
            return found;
        }
    }
}
