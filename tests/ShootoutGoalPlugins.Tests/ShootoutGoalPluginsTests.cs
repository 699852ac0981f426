/*
 * Checks GoalTitleTimerReader against an SLSportTime timer. SendGameState pushes a game state
 * through a second SLSportTime instance, and the reader sees it, so the tests rely on that state
 * being shared. The reader reports storyboard changes only when the state differs from what it
 * last read. The timer is reset before and after use so state does not carry over.
 */
using System;
using System.Collections.Generic;
using DalvaVia;
using GoalTitlePluginNS;
using SLGetVHLInfoNS;
using Xunit;

namespace ShootoutGoalPlugins.Tests
{
    public class ShootoutGoalPluginsTests
    {
        /// <summary>
        /// A positive ownPenaltySeconds adds one own penalty for player 17. Time 754 shows as 12:34
        /// (12 * 60 + 34).
        /// </summary>
        static void SendGameState(int ownPenaltySeconds, enumGoalkeeperUsage usage)
        {
            var penalties = new List<PenaltyInfo>();
            if (ownPenaltySeconds > 0)
                penalties.Add(new PenaltyInfo { IsOwn = true, PlayerNumber = 17, Time = ownPenaltySeconds });
            new SLSportTime().SetVHLParams(new VhlInfo
            {
                Period = 2,
                Times = new[] { new TimeInfo { Time = 754, LastUpdateTime = DateTime.Now } },
                Penalties = penalties.ToArray(),
                GoalkeeperUsage = usage
            });
        }

        /// <summary>
        /// The goal title's timer job: clock and period, penalties that start and end, the
        /// empty-net notice, and the last scorer, as read from the timer object.
        /// </summary>
        [Fact]
        public void GoalTitleReadsClockPenaltiesAndLastScorerFromTimer()
        {
            SLSportTime timer = new SLSportTime();
            timer.Reset(0);
            SendGameState(120, enumGoalkeeperUsage.WithoutGoalkeeperTeam2);
            GoalTitleTimerReader reader = new GoalTitleTimerReader(timer);

            Assert.True(reader.ReadClock(0, false, out uint period, out string clock, out _, out _, out double nonStop));
            Assert.Equal(2u, period);
            Assert.Equal("12:34", clock);
            Assert.Equal(0, nonStop);

            // The first read shows the penalty and the team 2 empty-net notice; reading again with
            // the state unchanged yields nothing.
            Assert.Equal(new[] { TitleWindowStoryboardTypes.Delete1Team1, TitleWindowStoryboardTypes.Team2EmptyNetAppearance },
                reader.ReadPenalties(false, 0, 3).ToArray());
            Assert.Equal(17, reader.Penalties.OwnTeamNumber[0]);
            Assert.Equal(ShowPenaltyType.OnePenalty_4Own, reader.Penalties.ShowType);
            Assert.Empty(reader.ReadPenalties(false, 0, 3).ToArray());

            // Clearing the penalty and restoring the goalkeeper gives the matching disappearance
            // and full-strength storyboards.
            SendGameState(0, enumGoalkeeperUsage.Regular);
            Assert.Equal(new[] { TitleWindowStoryboardTypes.DisappearanceDelete1Team1, TitleWindowStoryboardTypes.FullStrengthTeam1,
                TitleWindowStoryboardTypes.Team2EmptyNetDisappearance }, reader.ReadPenalties(false, 0, 3).ToArray());
            // Past the non-stop limit the non-stop notice shows.
            Assert.Equal(new[] { TitleWindowStoryboardTypes.NonStopPlayAppearance }, reader.ReadPenalties(true, 181, 3).ToArray());

            // One score for team 1, player 3 queues a single LastPlayerScore, and a second read
            // finds nothing new.
            SLSportTime.SetPlayerScore(1, 3, 2);
            List<QueuedStoryboard4LP> queued = reader.ReadPlayers();
            Assert.Single(queued);
            Assert.Equal(TitleWindowStoryboardTypes4LP.LastPlayerScore, queued[0].SbType);
            Assert.Equal(1, queued[0].TeamId);
            Assert.Equal(3, queued[0].PlayerId);
            Assert.Empty(reader.ReadPlayers());
            timer.Reset(0);
        }

        [Fact]
        public void TimerObjectWithoutInterfacesGivesNothing()
        {
            // A timer object without the expected interfaces gives false and empty results instead
            // of throwing.
            GoalTitleTimerReader reader = new GoalTitleTimerReader(new object());
            Assert.False(reader.ReadClock(0, false, out _, out _, out _, out _, out _));
            Assert.Empty(reader.ReadPenalties(true, 0, 3).ToArray());
            Assert.Empty(reader.ReadPlayers());
        }

        [Fact]
        public void GoalsPerPeriodAddUp()
        {
            // The "_"-separated per-period goals 2 and 1 add up to 3, and the non-numeric part is
            // skipped; null gives "0".
            Assert.Equal("3", GoalTitleTimerReader.GetTotalScore("2_1_x"));
            Assert.Equal("0", GoalTitleTimerReader.GetTotalScore(null));
        }
    }
}
