using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TitlePluginsInterfaces.DynamicInfoSources;
using Xunit;

// Mono's configuration reading (ServiceHost, ChannelFactory) is not safe across threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DynamicInfoSources.Tests
{
    /// <summary>What a source reports, keyed "T{team}.Name", "t{team}p{player}.Name" or "Name".</summary>
    public sealed class Recorder
    {
        public readonly IDynamicInfoSource<DynamicInfo> Source;
        public readonly List<string> Changes = new List<string>();
        public int Loads;

        public Recorder(IDynamicInfoSource<DynamicInfo> source)
        {
            Source = source;
            source.InfoLoaded += (s, e) => Interlocked.Increment(ref Loads);
            source.InfoChanged += (s, e) => { lock (Changes) Changes.Add(Key(e.Info) + "=" + e.Info.Value); };
        }

        public static string Key(DynamicInfo info) =>
            info is PlayerDynamicInfo p ? $"t{p.TeamId}p{p.PlayerId}.{p.Name}" : info is TeamDynamicInfo t ? $"T{t.TeamId}.{t.Name}" : info.Name;

        public Dictionary<string, string> Infos => Source.Infos.ToDictionary(Key, i => i.Value);

        /// <summary>Waits (polling sources report from their own thread) until the condition holds.</summary>
        public void WaitFor(Func<Recorder, bool> condition)
        {
            for (int i = 0; i < 100 && !Check(condition); i++)
                Thread.Sleep(100);
            Assert.True(Check(condition), "changes: " + string.Join(", ", Changes));
        }

        private bool Check(Func<Recorder, bool> condition) { lock (Changes) return condition(this); }

        /// <summary>A port of this run's own (Mono can't rebind one still in TIME_WAIT).</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
