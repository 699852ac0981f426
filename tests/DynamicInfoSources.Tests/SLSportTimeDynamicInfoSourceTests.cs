/*
 * Runs SLSportTimeDynamicInfoSource over the static scoreboard held by SLSportTime. A player score
 * is set before Start, the test waits for the first polled load, then it changes one player's
 * fouls and waits for exactly the two changes that follow.
 */
using DalvaVia;
using WelvoMex;
using Xunit;

namespace DynamicInfoSources.Tests
{
    /// <summary>021 reading per-player scores and fouls from the scoreboard (sport-time stand-in).</summary>
    public class SLSportTimeDynamicInfoSourceTests
    {
        [Fact]
        public void PublishesPlayerScoresAndPollsFouls()
        {
            // Reset(0) clears the shared static scoreboard before this test writes to it.
            new SLSportTime().Reset(0);
            SLSportTime.SetPlayerScore(1, 3, 4);
            var source = new SLSportTimeDynamicInfoSource();
            var recorder = new Recorder(source);
            source.Start();
            try
            {
                recorder.WaitFor(r => r.Loads == 1);
                var infos = recorder.Infos;
                Assert.Equal(6 * SLSportTime.MaxPlayers, infos.Count);
                // SetPlayerScore(1, 3, 4) gives team 1, player 3 a score of 4, while the same
                // player number on team 0 stays "0".
                Assert.Equal(("4", "0"), (infos["t1p3.Score"], infos["t0p3.Score"]));

                SLSportTime.SetPlayerFouls(0, 2, 1, 3);
                recorder.WaitFor(r => r.Changes.Count == 2);
                // SetPlayerFouls(0, 2, 1, 3) is reported as Fouls = 1 and FoulsTotal = 3 for team
                // 0, player 2, in that order.
                Assert.Equal(new[] { "t0p2.Fouls=1", "t0p2.FoulsTotal=3" }, recorder.Changes);
            }
            finally
            {
                source.Stop();
            }
            Assert.Equal("3", recorder.Infos["t0p2.FoulsTotal"]);
        }
    }
}
