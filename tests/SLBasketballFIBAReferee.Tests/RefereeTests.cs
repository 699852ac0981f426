/*
 * Tests the basketball referee's managers against two real services started by a class fixture:
 * the database service on a fresh temporary SQLite file and the sport-time service, both on fixed
 * loopback ports. Start joins DatabaseMgr, VhlInfoMgr and TimeMgr, and the clock thread starts
 * only after the database reports a connection. The tests then poll the background threads with
 * WaitFor and Read. Stop shuts the threads down in a set order. Other tests check game description
 * loading, volleyball scoring and serve rules, and special-button commands with their shortcut
 * editing and persistence.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Windows.Input;
using DalvaVia;
using FensaZo;
using LorriTix;
using ShortCutsHelper.Implementations;
using SLBasketballFIBAReferee.Commands;
using SLBasketballFIBAReferee.Models;
using SLGetVHLInfoNS;
using TitlePluginsInterfaces;
using Xunit;

namespace SLBasketballFIBAReferee.Tests
{
    /// <summary>The database stand-in on 127.0.0.1:34765 (a fresh SQLite file) and the sport-time service on 127.0.0.1:34041.</summary>
    public sealed class Servers : IDisposable
    {
        public const string DatabaseAddr = "net.tcp://127.0.0.1:34765/CallaLin/";
        public const string VhlInfoAddr = "net.tcp://127.0.0.1:34041/";
        /// <summary>
        /// A GUID-named file gives each fixture an empty database of its own; Dispose deletes it
        /// after closing both hosts.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        private readonly ServiceHost _database, _sportTime;
        /// <summary>
        /// Static so the static helpers such as Select can reach it. It is set in the constructor
        /// and is usable only while the fixture's hosts are open.
        /// </summary>
        public static IDataBaseManager Database;

        public Servers()
        {
            _database = DataBaseService.Program.Start(34765, _file);
            // The test's own queries go to the service object itself: under Mono a net.tcp connect made
            // just after another session closed now and then goes unanswered.
            Database = (IDataBaseManager)_database.SingletonInstance;
            _sportTime = SLSportTimeServer.Program.Open(VhlInfoAddr);
        }

        public void Dispose()
        {
            _database.Close();
            _sportTime.Close();
            File.Delete(_file);
        }
    }

    public class RefereeTests : IClassFixture<Servers>
    {
        private static readonly string s_dir = Path.GetDirectoryName(typeof(GameDesc).Assembly.Location);

        private static GameDesc Desc(string file)
        {
            var desc = new GameDesc();
            desc.Load(Path.Combine(s_dir, file));
            return desc;
        }

        /// <summary>
        /// Takes the same lock the test uses when it writes scores, so the condition sees a
        /// consistent snapshot. An out-of-range index counts as "not yet", and the poll goes on.
        /// </summary>
        private static bool Read(TimeMgr timeMgr, Func<VhlInfoInternal, bool> condition)
        {
            // Until the clock thread has set the period up, its per-period score lists are still empty.
            lock (timeMgr.VhlInfoInternal)
                try { return condition(timeMgr.VhlInfoInternal); }
                catch (ArgumentOutOfRangeException) { return false; }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls up to 600 times with 100 ms pauses, about 60 seconds. The final assertion
            // evaluates the condition once more, so a timeout fails the test instead of returning
            // quietly.
            for (int i = 0; i < 600 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        private static string Select(string sql, bool insert = false)
        {
            // With insert set, the command goes through executeInsertCommand and its result is
            // turned into a string. Otherwise the select's reply text is returned for the caller
            // to search.
            return insert ? Servers.Database.executeInsertCommand(sql).ToString() : Servers.Database.executeSelectCommand(sql);
        }

        /// <summary>Joins the managers as MainWindow does: the clock starts (paused without a board) once the database answers.</summary>
        private static TimeMgr Start(Settings settings, GameDesc desc, out DatabaseMgr db)
        {
            settings.DatabaseAddr = Servers.DatabaseAddr;
            settings.VhlInfoAddr = Servers.VhlInfoAddr;
            // The out parameter is copied into a local because C# does not allow a lambda to
            // capture an out parameter.
            var databaseMgr = db = new DatabaseMgr(settings);
            var timeMgr = new TimeMgr(new VhlInfoMgr(settings, desc), settings, desc, databaseMgr);
            // The handler is attached before the update thread starts, so the first connection
            // cannot be missed.
            databaseMgr.StatusChanged += connected =>
            {
                // Started once: a reconnect would leave a second clock thread running after Stop.
                if (!connected || timeMgr.Started) return;
                timeMgr.StartTimeUpdate();
                // Without a required board the clock is paused straight away; tests resume it with
                // UnpauseTimeUpdate.
                if (!settings.IsBoardRequired()) timeMgr.PauseTimeUpdate();
            };
            databaseMgr.StartDataBaseUpdateThread();
            WaitFor(() => timeMgr.Started);
            return timeMgr;
        }

        private static void Stop(TimeMgr timeMgr, DatabaseMgr db)
        {
            // The database thread first: while it runs, a reconnect would start the clock thread again.
            db.StopDataBaseUpdateThread();
            // The clock thread is stopped only after the database thread.
            timeMgr.StopTimeUpdate();
        }

        [Fact]
        public void GameDescLoadsTheShippedFileAndRefusesAMissingOne()
        {
            // The game description is read from the XML shipped beside the application's assembly.
            GameDesc desc = Desc("SLBasketballFIBAReferee.exe.xml");
            Assert.True(desc.IsReverseTime);
            // Durations are in seconds: 600 is ten minutes and 300 is five.
            Assert.Equal(600, desc.GetPeriodDuration(0));
            Assert.Equal(300, desc.GetPeriodDuration(9));
            Assert.Contains("Описание игры. Отсчёт времени: По убыванию; тайм-аутов: 5; фолов: 5", desc.ToString());
            Assert.Contains("период 5: 5 мин.; очков для победы: 25", desc.ToString());
            Assert.Contains("Basketball.xml", string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Info_GameDesc_Loaded"), "Basketball.xml", desc));
            Assert.ThrowsAny<Exception>(() => desc.Load(Path.Combine(s_dir, "missing.xml")));
            // A failed load leaves the description marked as not existing.
            Assert.False(desc.Exist);
            string other = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(other, "<Game/>");
            // A bare Game element lacks the expected child. Load rejects it with
            // NotSupportedException, whose message the loading box formats.
            string error = Assert.Throws<NotSupportedException>(() => desc.Load(other)).Message;
            Assert.StartsWith("GameDesc ", error);   // names the element it lacks, and the loading box shows it
            Assert.Contains(error, string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_LocalGameDesc_Loading"), error));
        }

        [Fact]
        public void LocalClockResumesDatabaseScoresSendsTheGameAndStoresScores()
        {
            var board = new SLSportTime();
            var settings = new Settings { BasketballGame = true };
            // Seeds GameEvent so the clock resumes in period 2. The suffix after the underscore is
            // read as the current period score: 2 for the row with Player1 = 0 and 1 for the row
            // with Player1 = 1.
            Select("UPDATE GameEvent SET Player2 = '20_2', Period = 2 WHERE Player1 = 0", true);
            Select("UPDATE GameEvent SET Player2 = '18_1', Period = 2 WHERE Player1 = 1", true);
            TimeMgr timeMgr = Start(settings, Desc("SLBasketballFIBAReferee.exe.xml"), out DatabaseMgr db);
            try
            {
                // The game goes on from what GameEvent holds: 2:1 in period 2.
                WaitFor(() => Read(timeMgr, i => i.Period == 2 && i.Team1CurrPeriodScore == 2 && i.Team2CurrPeriodScore == 1));
                timeMgr.UnpauseTimeUpdate();
                // The clock counts down, so a running board with time below 600 seconds shows the
                // game has started.
                WaitFor(() => { board.GetPlayTime(out uint p, out double t, out int run); return run != 0 && t < 600; });
                lock (timeMgr.VhlInfoInternal)
                    timeMgr.VhlInfoInternal.Team1CurrPeriodScore += 3;
                WaitFor(() => Select("SELECT Player2 FROM GameEvent WHERE Player1 = 0").Contains(">20_5<"));
                timeMgr.PauseTimeUpdate();
                WaitFor(() => { board.GetPlayTime(out uint p, out double t, out int run); return run == 0; });
                // The board's info at index 9 is expected to read "0".
                board.GetInfo(9, out string fouls);
                Assert.Equal("0", fouls);
            }
            finally { Stop(timeMgr, db); }
        }

        [Fact]
        public void BoardModeTakesScoresAndPeriodFromTheBoard()
        {
            var board = new SLSportTime();
            // Clears the board before scores are set, so the period and scores come only from the
            // calls below.
            board.Reset(0);
            var settings = new Settings { BasketballGame = true, UseBoard = true, UseBoardsGoals = true };
            TimeMgr timeMgr = Start(settings, Desc("SLBasketballFIBAReferee.exe.xml"), out DatabaseMgr db);
            try
            {
                SLSportTime.SetPlayerScore(0, 4, 7);
                SLSportTime.SetPlayerScore(1, 5, 9);
                // The last argument of each SetPlayerScore call shows up as that team's
                // current-period score: 7 and 9.
                WaitFor(() => Read(timeMgr, i => i.Period == 1 && i.Team1CurrPeriodScore == 7 && i.Team2CurrPeriodScore == 9));
            }
            finally { Stop(timeMgr, db); }
        }

        [Fact]
        public void VolleyballSetsServeAndGameState()
        {
            // Built on its own with no threads or services, so every setter below takes effect at
            // once.
            var info = new VhlInfoInternal();
            info.FromGameDesc(Desc("Volleyball.xml"));
            info.FromSettings(new Settings { UseAutoFeeding = true });
            info.Period = 1;
            info.Team1Feeding = false;
            info.VolleyballGameState = enumVolleyballGameState.TimeForGame;
            info.Team1CurrPeriodScore = 24;
            info.Team2CurrPeriodScore = 22;
            // Team 2's score was set last, so team 2 is expected to serve even though team 1
            // served before.
            Assert.Equal((false, true), (info.Team1Feeding, info.Team2Feeding));   // the last point scorer serves
            Assert.Equal(enumVolleyballGameState.PeriodFinishedTeam1, info.VolleyballGameState);
            info.Team1CurrPeriodScore = 25;
            // Reaching 25 counts one set for team 1.
            Assert.Equal(1, info.Team1ScoreByPeriod);
            // Two sets won: one point from the third set the game ends.
            info.SetTeamsPeriodsScores(3, new System.Collections.Generic.List<int> { 25, 25, 24 }, new System.Collections.Generic.List<int> { 20, 20, 10 });
            info.Team2CurrPeriodScore = 11;
            Assert.Equal(enumVolleyballGameState.GameFinishedTeam1, info.VolleyballGameState);
            info.Team1Fouls = 9;
            // Fouls above the maximum are expected to be clamped to MaxFoulsCount.
            Assert.Equal(info.MaxFoulsCount, info.Team1Fouls);
        }

        [Fact]
        public void SpecialButtonsRunTheirCommandAndKeepTheirShortCuts()
        {
            var repo = new SpecialButtonsRepository();
            var processor = new SpecialButtonsProcessor();
            SpecialButtonsHelper.FillSpecBtnsRepository(repo);
            SpecialButtonModel team1 = null, team2 = null;
            foreach (SpecialButtonModel model in repo.SpecialButtons)
            {
                model.SetSpecialButtonProcessor(processor);
                // Every button other than the team-1 add-score button is assigned to team2, so the
                // last such button in the repository wins.
                if (model.Name == SpecialButtonsHelper.s_addTeam1Score1) team1 = model; else team2 = model;
            }
            int added = 0;
            processor.RegisterCommand(SpecialButtonsHelper.s_addTeam1Score1, new RelayCommand(() => added++));
            // Execute reports whether a command ran. Only the team-1 button has a registered
            // command, and after it is unregistered nothing runs, so the counter ends at 1.
            Assert.True(team1.Execute());
            Assert.False(team2.Execute());
            processor.UnregisterCommand(SpecialButtonsHelper.s_addTeam1Score1);
            Assert.False(team1.Execute());
            Assert.Equal(1, added);

            team1.SetShortCut(new ShortCutKey(Key.F5, ModifierKeys.Control));
            var combiner = new ShortCutsCombiner(repo);
            Assert.Equal(team1.Name, combiner.GetExistingSource(new ShortCutKey(Key.F5, ModifierKeys.Control)));
            // An empty key matches no button and yields string.Empty.
            Assert.Equal(string.Empty, combiner.GetExistingSource(new ShortCutKey()));

            repo.BeginEdit();
            team2.SetShortCut(new ShortCutKey(Key.F6, ModifierKeys.None));
            // CancelEdit rolls back the F6 shortcut set after BeginEdit, leaving the key at None.
            repo.CancelEdit();
            Assert.Equal(Key.None, team2.ShortCut.Key);

            // The file sits in a directory that does not exist yet. The test expects Save to
            // create it, and deletes the whole directory after loading.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "Configuration.xml");
            repo.Save(file);
            var loaded = new SpecialButtonsRepository();
            SpecialButtonsHelper.FillSpecBtnsRepository(loaded);
            loaded.Load(file);
            Directory.Delete(Path.GetDirectoryName(file), true);
            // The test expects the first button in repository order to be the one given Ctrl+F5.
            Assert.Equal(new ShortCutKey(Key.F5, ModifierKeys.Control), new System.Collections.Generic.List<SpecialButtonModel>(loaded.SpecialButtons)[0].ShortCut);
        }
    }
}
