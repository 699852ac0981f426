/*
 * Runs VHLInfoDynamicInfoSource against an SLSportTime object while SLSportTimeServer is hosted on
 * a free port. A channel on ISLGetVHLInfoService sends VhlInfo values the way a console would.
 * After each send a reload is checked, first the full set of values and then only the changes.
 * Finally the object is detached and one more reload is checked.
 */
using System.ServiceModel;
using DalvaVia;
using SLGetVHLInfoNS;
using SLVHLInfoDynamicInfoSource;
using Xunit;

namespace DynamicInfoSources.Tests
{
    /// <summary>009 reading the timer object of the sport-time stand-in, fed as a referee console feeds it.</summary>
    public class VHLInfoDynamicInfoSourceTests
    {
        [Fact]
        public void PublishesWhatTheRefereeConsoleSent()
        {
            string address = $"net.tcp://127.0.0.1:{Recorder.FreePort()}/";
            ServiceHost host = SLSportTimeServer.Program.Open(address);
            var factory = new ChannelFactory<ISLGetVHLInfoService>(new NetTcpBinding(SecurityMode.None), address);
            try
            {
                ISLGetVHLInfoService console = factory.CreateChannel();
                var info = new VhlInfo
                {
                    Period = 2, Team1FoulsCount = 3, Team2FoulsCount = 1, Team1TimeoutsCount = 1, TeamTimoutsCountMax = 2,
                    UseFeeding = true, FeedingTeam = 2, VolleyballGameState = enumVolleyballGameState.TimeForGame,
                    GoalkeeperUsage = enumGoalkeeperUsage.WithoutGoalkeeperTeam1,
                };
                // The values are sent before the source exists; a new SLSportTime instance still
                // reads what the server received.
                console.SetVHLParams(info);
                var source = new VHLInfoDynamicInfoSource();
                source.SetVHLInfoObject(new SLSportTime());
                var recorder = new Recorder(source);
                source.Reload();

                Assert.Equal(1, recorder.Loads);
                var infos = recorder.Infos;
                // Worked values: with TeamTimoutsCountMax 2, team 1 has used 1 timeout and has 1
                // left, and team 2 has used 0 and has 2 left. FeedingTeam 2 gives T1.Feeding False
                // and T2.Feeding True.
                Assert.Equal(new[] { "3", "1", "1", "0", "1", "2", "True", "False", "True", "2", "TimeForGame", "WithoutGoalkeeperTeam1" },
                    new[] { infos["T1.Fouls"], infos["T2.Fouls"], infos["T1.Timeouts"], infos["T2.Timeouts"], infos["T1.TimeoutsRest"], infos["T2.TimeoutsRest"],
                        infos["Feeding"], infos["T1.Feeding"], infos["T2.Feeding"], infos["Period"], infos["VolleyballGameState"], infos["GoalkeeperUsage"] });

                info.Period = 3;
                info.UseFeeding = false;
                info.GoalkeeperUsage = enumGoalkeeperUsage.Regular;
                console.SetVHLParams(info);
                recorder.Changes.Clear();
                source.Reload();
                // T1.Feeding was already False and is not reported. The order is the source's own,
                // not the order in which the fields were set.
                Assert.Equal(new[] { "Feeding=False", "T2.Feeding=False", "GoalkeeperUsage=Regular", "Period=3" }, recorder.Changes);

                // Detached (as the plugins do on stop), a reload keeps the last values and still reports.
                source.SetVHLInfoObject(null);
                source.Reload();
                // This makes three loads, from the reloads after the first send, after the second
                // send and after detaching.
                Assert.Equal(3, recorder.Loads);
                Assert.Equal("3", recorder.Infos["Period"]);
            }
            finally
            {
                // The client factory is closed before the host it talks to.
                factory.Close();
                host.Close();
            }
        }
    }
}
