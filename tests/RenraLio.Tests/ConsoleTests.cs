/*
 * Integration tests for the scoreboard console: a shared fixture hosts the database service on a
 * fresh SQLite file and the sport-time service, and each test wires DatabaseMgr, VhlInfoMgr and
 * TimeMgr together, then reads the results back from the board and from SQL queries. The clock
 * only starts after the database reports a connection, so every test waits for that first. Tests
 * that start the managers stop the clock and then the database thread in a finally block, so no
 * background thread outlives the test.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using DalvaVia;
using FensaZo;
using PriroRex;
using SLGetVHLInfoNS;
using Xunit;

namespace RenraLio.Tests
{
    /// <summary>The database stand-in on 127.0.0.1:24765 (a fresh SQLite file) and the sport-time service on 127.0.0.1:24041.</summary>
    public sealed class Servers : IDisposable
    {
        public const string DatabaseAddr = "net.tcp://127.0.0.1:24765/CallaLin/";
        public const string VhlInfoAddr = "net.tcp://127.0.0.1:24041/";
        /// <summary>
        /// A new GUID-named file per fixture, so each run starts from an empty database and Dispose
        /// can delete it.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        private readonly ServiceHost _database, _sportTime;
        public static IDataBaseManager Database;

        public Servers()
        {
            _database = DataBaseService.Program.Start(24765, _file);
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

    /// <summary>
    /// xUnit creates one Servers for all tests in this class and disposes it after the last one.
    /// </summary>
    public class ConsoleTests : IClassFixture<Servers>
    {
        /// <summary>
        /// The tests read what the service was sent through this board object and, in board mode,
        /// seed the service's state with it.
        /// </summary>
        private readonly SLSportTime _board = new SLSportTime();

        private static void WaitFor(Func<bool> condition)
        {
            // Polls for up to 60 seconds (600 × 100 ms), then asserts once more, so a timeout
            // fails the test instead of hanging it.
            for (int i = 0; i < 600 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        /// <summary>Joins the managers as MainWindow does: the clock starts (paused without a board) once the database answers.</summary>
        private static TimeMgr Start(Settings settings, out DatabaseMgr databaseMgr)
        {
            var desc = new GameDesc();
            // The game description file sits next to the GameDesc assembly, named by its path plus
            // the fixed extension.
            desc.Load(typeof(GameDesc).Assembly.Location + GameDesc.s_gameDescFileExt);
            var db = databaseMgr = new DatabaseMgr(settings);
            var timeMgr = new TimeMgr(new VhlInfoMgr(settings, desc), settings, desc, db);
            db.StatusChanged += connected =>
            {
                // Started once: a reconnect would leave a second clock thread running after Stop.
                if (!connected || timeMgr.Started) return;
                timeMgr.StartTimeUpdate();
                if (!settings.UseBoard) timeMgr.PauseTimeUpdate();
            };
            // The clock only starts from the StatusChanged handler, so this call is what
            // eventually makes Started true.
            db.StartDataBaseUpdateThread();
            WaitFor(() => timeMgr.Started);
            return timeMgr;
        }

        private static string Select(string sql)
        {
            return Servers.Database.executeSelectCommand(sql);
        }

        private double BoardTime(out bool running)
        {
            // The period is not needed here.
            _board.GetPlayTime(out uint period, out double time, out int isRunning);
            running = isRunning != 0;
            return time;
        }

        [Fact]
        public void LocalClockSendsTheGameAndStoresScores()
        {
            // Clears the board state that an earlier test may have set.
            _board.Reset(0);
            TimeMgr timeMgr = Start(new Settings { DatabaseAddr = Servers.DatabaseAddr, VhlInfoAddr = Servers.VhlInfoAddr }, out DatabaseMgr db);
            VhlInfoInternal info = timeMgr.VhlInfoInternal;
            try
            {
                timeMgr.UnpauseTimeUpdate();
                // 20-minute periods counting down: the service gets the time left.
                WaitFor(() => BoardTime(out bool running) < 1200 && running && info.Time > 0);

                // Holding the lock keeps all these changes together for the update thread, so one
                // send carries every value.
                lock (info)
                {
                    info.Team1PeriodsScore[0] = 3;
                    info.Team2Fouls = 2;
                    info.GoalkeeperUsage = enumGoalkeeperUsage.DelayedPenaltyTeam2;
                    info.Team1ShootoutsState[0] = ShootoutState.Hit;
                    // The penalty is for player 17, lasts 120 seconds and starts at the current
                    // forward time, rounded.
                    info.AddPenalty(true, db.Team1TableRowDesc.Name, 17, 120, Math.Round(info.ForwardTime), false);
                }
                // The select returns XML text, so the check matches the element as a substring.
                WaitFor(() => Select("SELECT Player2 FROM GameEvent WHERE Player1 = 0").Contains("<Player2>3</Player2>"));
                int player = 0;
                double penaltyTime = 0;
                WaitFor(() => { _board.GetPenaltyTimeInfo(0, 1, out player, out penaltyTime); return player == 17; });
                // The penalty counts down while the test waits, so its time can be anywhere from
                // 120 down to 100.
                Assert.InRange(penaltyTime, 100, 120);
                _board.GetTeamFouls(out int fouls1, out int fouls2);
                Assert.Equal(2, fouls2);
                _board.GetGoalkeeperUsage(out enumGoalkeeperUsage usage);
                Assert.Equal(enumGoalkeeperUsage.DelayedPenaltyTeam2, usage);
                var shot = ShootoutState.NONE_ACTIVE_STATE;
                _board.GetShootoutState(0, 0, ref shot);
                Assert.Equal(ShootoutState.Hit, shot);

                timeMgr.NextPeriod();
                WaitFor(() => Select("SELECT Period FROM GameEvent WHERE Player1 = 0").Contains("<Period>2</Period>"));
                // The new period's score starts at 0, and the first period keeps its 3.
                Assert.Equal(new[] { 3, 0 }, info.Team1PeriodsScore);

                timeMgr.GameFinish();
                // A finished game shows period 4 with the clock stopped.
                WaitFor(() => { _board.GetPlayTime(out uint period, out double t, out int r); return period == 4 && r == 0; });

                // Restarting a finished game runs the clock again.
                timeMgr.Reset();
                timeMgr.UnpauseTimeUpdate();
                WaitFor(() => info.Time > 0);
            }
            finally
            {
                timeMgr.StopTimeUpdate();
                db.StopDataBaseUpdateThread();
            }
        }

        [Fact]
        public void BoardModeTakesPeriodTimePenaltiesGoalsAndFoulsFromTheBoard()
        {
            _board.Reset(0);
            _board.SetVHLParams(new VhlInfo
            {
                Period = 2,
                Times = new[] { new TimeInfo { IsRunning = true, IsReverse = true, Time = 900, LastUpdateTime = DateTime.Now } },
                Penalties = new[] { new PenaltyInfo { IsOwn = true, PlayerNumber = 17, Time = 90 } },
                Team1FoulsCount = 3
            });
            // With UseBoardsGoals set, this seeds the board so that team 1's score totals 2.
            SLSportTime.SetPlayerScore(0, 4, 2);
            var settings = new Settings
            {
                DatabaseAddr = Servers.DatabaseAddr, VhlInfoAddr = Servers.VhlInfoAddr,
                UseBoard = true, UseBoardsGoals = true, UseBoardsFouls = true, UseBoardPenalties = true
            };
            TimeMgr timeMgr = Start(settings, out DatabaseMgr db);
            VhlInfoInternal info = timeMgr.VhlInfoInternal;
            try
            {
                WaitFor(() => info.Period == 2 && info.IsRunning && info.Team1Fouls == 3 &&
                              Helper.GetTotalScore(info.Team1PeriodsScore) == 2 &&
                              info.PenaltiesInternal.Any(p => p.IsOwn && p.PlayerNumber == 17));
                // 900 seconds left of a 20-minute period is 300 seconds played forward; the extra
                // 20 allows for the board clock running while the test waits.
                Assert.InRange(info.ForwardTime, 300, 320);
                Assert.True(timeMgr.CanResetPenalty());

                timeMgr.Reset();
                WaitFor(() => info.Period == 1 && info.PenaltiesInternal.Count == 0);
                // The reset board ('X') on a countdown clock shows all 20 minutes of period 1 left.
                WaitFor(() => info.Time == 1200 && info.ForwardTime == 0);
            }
            finally
            {
                timeMgr.StopTimeUpdate();
                db.StopDataBaseUpdateThread();
            }
        }

        [Fact]
        public void WithoutServersTheClockWaitsAndSendingDropsTheChannel()
        {
            // Nothing listens on these ports, so every connection attempt fails.
            var settings = new Settings { DatabaseAddr = "net.tcp://127.0.0.1:24766/CallaLin/", VhlInfoAddr = "net.tcp://127.0.0.1:24042/" };
            var db = new DatabaseMgr(settings);
            bool connected = false;
            // The OR keeps a single true report, even if a later report is false.
            db.StatusChanged += c => connected |= c;
            // Mono's net.tcp channel connects when it is created, so the start may throw; MainWindow then shows the error.
            Record.Exception(() => db.StartDataBaseUpdateThread());
            // Gives the update thread time to try connecting before the test stops it.
            Thread.Sleep(1500);
            db.StopDataBaseUpdateThread();
            Assert.False(connected);

            var vhlInfoMgr = new VhlInfoMgr(settings, new GameDesc());
            vhlInfoMgr.InitChannelFactory();
            // Sending with no service listening should leave the manager reporting that it is not
            // connected.
            vhlInfoMgr.SendVHLInfo();
            Assert.False(vhlInfoMgr.Connected);
            vhlInfoMgr.DeinitChannelFactory();
        }
    }
}
