/*
 * Logic tests for a second scoreboard app, with no services involved. They cover score-string
 * helpers, loading the shipped game description and falling back on a bad file, and penalty
 * timing, capping and syncing with the board. Registry settings and a GPI start input that raises
 * StartClicked on rising edges are checked too.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CalroZo;
using Microsoft.Win32;
using PriroRex;
using Xunit;

// Mono's configuration reading (ServiceHost, ChannelFactory) is not safe across threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenraLio.Tests
{
    public class LogicTests
    {
        [Fact]
        public void ScoreStringsRoundTrip()
        {
            Assert.Equal("'2_0_1'", Helper.CreateScoreString(3, new List<int> { 2, 0, 1 }));
            Assert.Equal("'0'", Helper.CreateScoreString(0, new List<int> { 2 }));
            var scores = new List<int> { 9 };
            // Parsing replaces the list's earlier 9, giving exactly 2, 0, 1.
            Helper.ParseScoreString("2_0_1", scores);
            Assert.Equal(new[] { 2, 0, 1 }, scores);
            // Excluding the last period leaves 2 + 0 = 2.
            Assert.Equal(2, Helper.GetTotalScoreExcludingLastPeriod(scores));
        }

        [Fact]
        public void GameDescLoadsTheShippedDescriptionAndFallsBackOnABadFile()
        {
            var desc = new GameDesc();
            // The description is read from a file named after the assembly's path plus the
            // description extension.
            desc.Load(typeof(GameDesc).Assembly.Location + GameDesc.s_gameDescFileExt);
            Assert.True(desc.Exist);
            Assert.Equal(new[] { 20, 20, 20, 5 }, desc.PeriodsDuration);
            // An index past the four listed periods yields 5, the same as the last period's
            // length.
            Assert.Equal(5, desc.PeriodDuration(9));
            Assert.Equal("ОТ", desc.PeriodsShortNames[3]);
            Assert.Contains("Период 4: 5 мин", desc.ToString());

            string bad = Path.GetTempFileName();
            File.WriteAllText(bad, "<Other PeriodsCount=\"2\" />");
            // A file whose root element is not the expected one leaves Exist false. Durations then
            // fall back to DefaultPeriodDuration, and ToString lists no periods.
            desc.Load(bad);
            File.Delete(bad);
            Assert.False(desc.Exist);
            Assert.Equal(desc.DefaultPeriodDuration, desc.PeriodDuration(0));
            Assert.DoesNotContain("Период", desc.ToString());
        }

        [Fact]
        public void PenaltiesAreCappedCountDownAndFollowTheBoard()
        {
            // At most two penalties per team are kept, so player 9's third home penalty is
            // dropped.
            var info = new VhlInfoInternal { MaxPenaltyCount = 2 };
            info.AddPenalty(true, "Home", 7, 120, 100, false);
            info.AddPenalty(true, "Home", 8, 120, 100, false);
            info.AddPenalty(true, "Home", 9, 120, 100, false);
            info.AddPenalty(false, "Away", 5, 300, 100, false);
            Assert.Equal(new[] { 7, 8, 5 }, info.PenaltiesInternal.Select(p => p.PlayerNumber));

            info.ForwardTime = 190;
            info.ProcessPenaltiesTimes();
            // Each penalty was given at 100 s, so at 190 s a 120 s penalty has 220 − 190 = 30
            // left, and the 300 s one has 400 − 190 = 210.
            Assert.Equal(new[] { 30.0, 30, 210 }, info.Penalties.Select(p => p.Time));

            info.PenaltiesInternal[0].PlayerNumber = 11;
            // Penalties is the published copy, so the new number shows there only after
            // UpdatePenaltyNumber.
            info.UpdatePenaltyNumber();
            info.RemovePenalty(info.PenaltiesInternal[1]);
            Assert.Equal(new[] { 11, 5 }, info.Penalties.Select(p => p.PlayerNumber));

            info.ForwardTime = 221;
            info.ProcessPenaltiesTimes();
            // Player 11's penalty ended at 220 s and is gone at 221 s; player 5 still has 179 s
            // left.
            Assert.Equal(new[] { 5 }, info.Penalties.Select(p => p.PlayerNumber));

            // From the board: a known player gets the board's time, a player gone from it is dropped.
            info.AddPenalty(false, "Away", 5, 60, 0, true);
            Assert.Equal(new[] { 60.0 }, info.PenaltiesInternal.Select(p => p.CurrentPenaltyTime));
            // An empty list of the board's player numbers drops every away penalty.
            info.RemoveNonexistentPenalty(false, new List<int>());
            Assert.Empty(info.PenaltiesInternal);
            Assert.Empty(info.Penalties);
        }

        [Fact]
        public void SettingsKeepTheBoardOptions()
        {
            const string key = @"Software\PrivaDor-VALDANIX\RenraLio\Settings";
            // Records whether the key existed so the cleanup deletes only a key this test created.
            bool existed = Registry.CurrentUser.OpenSubKey(key) != null;
            try
            {
                new Settings { UseBoard = true, UseBoardsGoals = true, UseBoardPenalties = false, VhlInfoAddr = "net.tcp://127.0.0.1:1/" }.Save();
                var loaded = new Settings();
                loaded.Load();
                Assert.True(loaded.UseBoard && loaded.UseBoardsGoals && !loaded.UseBoardPenalties);
                Assert.Equal("net.tcp://127.0.0.1:1/", loaded.VhlInfoAddr);
            }
            finally
            {
                if (!existed)
                    Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void GpiStartInputRaisesStartClicked()
        {
            var settings = new Settings();
            settings.StartGPIDesc.Name = "GPI In 3";
            var gpi = new GPIMgr(settings);
            Assert.True(gpi.Initialized);
            int started = 0;
            // The handler runs on the polling thread, so the count is incremented atomically.
            gpi.StartClicked += () => Interlocked.Increment(ref started);
            gpi.Start();
            try
            {
                // The first poll reads the zero count as the baseline; each rising edge is a click.
                Thread.Sleep(700);
                // Up, down, up gives two rising edges, hence two clicks.
                foreach (bool up in new[] { true, false, true })
                {
                    SLGPIMgr.SetInput("GPI In 3", up);
                    Thread.Sleep(700);
                }
                Assert.Equal(2, started);
            }
            finally
            {
                gpi.Stop();
            }
        }
    }
}
