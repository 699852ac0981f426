/*
 * Tests for a match-clock app, checked against real services hosted in the same process. They
 * cover period arithmetic from the game description, the reverse (time-left) display and score
 * strings, then the clock feeding a scoreboard service and scores kept by a database service over
 * net.tcp. GPI edge handling, registry settings and the string-resource generator tool are covered
 * too. Networked tests host each service on a port from FreePort and poll with WaitFor, because
 * the effects arrive on background threads. Their finally blocks stop the update threads before
 * closing the hosts and deleting temporary files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Resources;
using System.ServiceModel;
using System.Threading;
using LandeDex;
using LngsGenerator;
using Microsoft.Win32;
using Xunit;

// Mono's configuration reading (ServiceHost, ChannelFactory) is not safe across threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenbeNix.Tests
{
    public class RenbeNixTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused loopback port; the listener is stopped at
        /// once so a service can open that port.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Polls up to 100 times at 100 ms, about 10 seconds in all, then asserts once more so a
        /// condition that never held fails the test. The lambdas passed in call GetPlayTime on
        /// every poll, which refreshes the captured out variables.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        [Fact]
        public void GameDescGivesPeriodsAndTimes()
        {
            var gameDesc = new GameDesc();
            Assert.Equal(120, Helper.GetPeriodMaxTime(2, gameDesc));   // no file loaded: 1-minute periods
            gameDesc.Load();                                            // RenbeNix.exe.xml
            Assert.True(gameDesc.Exist);
            Assert.Equal(new[] { 45, 45 }, gameDesc.PeriodsDuration);
            Assert.Equal("2nd half", gameDesc.PeriodsNames[1]["NameEn"]);
            // With the loaded 45 + 45 minute periods, period 2 runs from 45·60 = 2700 s to 90·60 =
            // 5400 s and lasts 2700 s.
            Assert.Equal((2700.0, 5400.0, 2700.0), (Helper.GetPeriodMinTime(2, gameDesc), Helper.GetPeriodMaxTime(2, gameDesc), Helper.GetPeriodDuration(2, gameDesc)));
            Assert.Equal("Отмена", Helper.ResolveString("RenbeNix:Strings:Btn_Cancel"));
            Assert.Equal("Всего: 3", string.Format(Helper.ResolveString("RenbeNix:Strings:Cmb_Period_Total"), 3));
            // A key missing from the resources resolves to an empty string, not an exception.
            Assert.Equal("", Helper.ResolveString("RenbeNix:Strings:NoSuchKey"));
            // Each message is formatted with 45; finding "45" in the result shows the format
            // string actually uses its {0} argument.
            foreach (string key in new[] { "Msg_Err_Init", "Msg_Err_DeInit", "Msg_Err_CorrectedTime_Small", "Msg_Err_CorrectedTime_Large" })
                Assert.Contains("45", string.Format(Helper.ResolveString("RenbeNix:Strings:" + key), 45));   // the detail the message is given
        }

        [Fact]
        public void ReverseCountShowsTheTimeLeftInThePeriod()
        {
            var gameDesc = new GameDesc();
            gameDesc.Load();
            // The clock manager is built without a scoreboard feed or database manager, so only
            // its in-memory state is exercised.
            var timeMgr = new TimeMgr(null, new Settings { ReverseTime = true }, gameDesc, null);
            timeMgr.VhlInfoInternal.Period = 2;
            timeMgr.VhlInfoInternal.Time = 3300;   // 55:00 of 45 + 45 minutes
            // Period 2 ends at 5400 s, so at 3300 s the reverse display shows 5400 − 3300 = 2100 s
            // left.
            Assert.Equal(2100, timeMgr.VhlInfoInternal.TimeForGUI);
            timeMgr.VhlInfoInternal.IsReverseTime = false;   // the settings' switch, clock stopped
            Assert.Equal(3300, timeMgr.VhlInfoInternal.TimeForGUI);
            timeMgr.VhlInfoInternal.IsReverseTime = true;
            timeMgr.StartNextPeriod(1, true);   // Restart
            // After restarting period 1 the clock is back at its start, and the whole 45-minute
            // period, 2700 s, is shown as left.
            Assert.Equal(2700, timeMgr.VhlInfoInternal.TimeForGUI);
            timeMgr.StartNextPeriod(2, true);   // Next period
            // Period 2 spans 2700..5400 s and starts at 2700, so again the full 2700 s is left.
            Assert.Equal(2700, timeMgr.VhlInfoInternal.TimeForGUI);
        }

        [Fact]
        public void ScoreboardCountsTheReverseClockDownInPeriodTwo()
        {
            string address = $"net.tcp://127.0.0.1:{FreePort()}/";
            ServiceHost host = SLSportTimeServer.Program.Open(address);
            var gameDesc = new GameDesc();
            gameDesc.Load();
            var settings = new Settings { VhlInfoAddr = address, ReverseTime = true };
            // The scoreboard feed and the database manager share one Settings, so both get the
            // test's address and ReverseTime.
            var timeMgr = new TimeMgr(new VhlInfoMgr(settings, gameDesc), settings, gameDesc, new DatabaseMgr(settings));
            var board = new DalvaVia.SLSportTime();
            // time starts at 0 because it is read after the WaitFor lambdas; the compiler cannot
            // see their out assignment.
            uint period; double time = 0; int running;
            try
            {
                timeMgr.StartTimeUpdate();
                WaitFor(() => { board.GetPlayTime(out period, out time, out running); return running == 1; });
                timeMgr.StartNextPeriod(2, true);
                // A value under 2699 proves the board received a count-down value from period 2.
                // The next line then checks it against the window's time left, within one second.
                WaitFor(() => { board.GetPlayTime(out period, out time, out running); return period == 2 && time < 2699; });
                Assert.InRange(time - timeMgr.VhlInfoInternal.TimeForGUI, -1, 1);   // the window's time left
            }
            finally
            {
                timeMgr.StopTimeUpdate();
                host.Close();
            }
        }

        [Fact]
        public void ScoreStringsPadAndParse()
        {
            var scores = new List<int> { 2 };
            Assert.Equal("'2_0_4'", Helper.CreateScoreString(3, scores, 4));
            Assert.Equal("'0'", Helper.CreateScoreString(0, scores, 4));
            Helper.ParseScoreString("2_0_4", scores);
            Assert.Equal(new[] { 2, 0, 4 }, scores);
            Assert.Equal((6, 2), (Helper.GetTotalScore(scores), Helper.GetTotalScoreExcludingLastPeriod(scores)));
        }

        [Fact]
        public void ClockRunsIntoAddedTimeAndSendsItsState()
        {
            string address = $"net.tcp://127.0.0.1:{FreePort()}/";
            ServiceHost host = SLSportTimeServer.Program.Open(address);
            var settings = new Settings { VhlInfoAddr = address };
            // An unloaded GameDesc gives one-minute periods, so period 1 ends at 60 s.
            var timeMgr = new TimeMgr(new VhlInfoMgr(settings, new GameDesc()), settings, new GameDesc(), new DatabaseMgr(settings));
            var board = new DalvaVia.SLSportTime();
            uint period; double time; int running;
            try
            {
                timeMgr.StartTimeUpdate();
                WaitFor(() => { board.GetPlayTime(out period, out time, out running); return running == 1 && period == 1; });

                // The loop is paused while Time and StartTime are set to 59.5, so counting resumes
                // from there.
                timeMgr.PauseTimeUpdate();
                Thread.Sleep(700);
                timeMgr.VhlInfoInternal.StartTime = timeMgr.VhlInfoInternal.Time = 59.5;  // as the time correction does
                timeMgr.UnpauseTimeUpdate();
                // Half a second after resuming the main clock reaches 60, the period's end, and
                // further time builds up in AddTime instead.
                WaitFor(() => timeMgr.VhlInfoInternal.AddTime > 0.5);
                Assert.Equal(60, timeMgr.VhlInfoInternal.Time);      // the main clock stops at the period's end
                // The board is then told the clock is stopped at exactly 60.
                WaitFor(() => { board.GetPlayTime(out period, out time, out running); return running == 0 && time == 60; });

                timeMgr.StartNextPeriod(2, false);
                // Period 2 begins where period 1 ended, so Time stays at 60 and the added time is
                // cleared.
                Assert.Equal((2, 60.0, 0.0), (timeMgr.VhlInfoInternal.Period, timeMgr.VhlInfoInternal.Time, timeMgr.VhlInfoInternal.AddTime));
                Assert.Equal(new[] { 0, 0 }, timeMgr.VhlInfoInternal.Team1PeriodsScore);
                WaitFor(() => { board.GetPlayTime(out period, out time, out running); return period == 2 && running == 1; });
            }
            finally
            {
                timeMgr.StopTimeUpdate();
                host.Close();
            }
        }

        [Fact]
        public void ReadsTeamsAndKeepsScoresInTheDatabase()
        {
            int port = FreePort();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
            ServiceHost host = DataBaseService.Program.Start(port, file);
            // The test uses a fresh temporary SQLite file and the service's endpoint path as it
            // stands.
            var databaseMgr = new DatabaseMgr(new Settings { DatabaseAddr = $"net.tcp://127.0.0.1:{port}/CallaLin/" });
            string names = null;
            bool connected = false;
            // Both handlers run on the database update thread; the test reads the captured values
            // through WaitFor.
            databaseMgr.DataUpdated += (team1, team2) => names = team1 + "/" + team2;
            databaseMgr.StatusChanged += c => connected = c;
            try
            {
                databaseMgr.StartDataBaseUpdateThread();
                WaitFor(() => connected && names == "Home Club/Away Club");

                var state = new VhlInfoInternal { Period = 2, CurrPeriodTeam1Score = 1, CurrPeriodTeam2Score = 0 };
                state.Team1PeriodsScore.Add(2);
                state.Team2PeriodsScore.Add(1);
                databaseMgr.CreateScores(state);
                state.CurrPeriodTeam2Score = 3;
                // Team 2's current-period score changes from 0 to 3 after the first write, so the
                // reload shows whether UpdateScores overwrote it.
                databaseMgr.UpdateScores(state);

                var loaded = new VhlInfoInternal();
                databaseMgr.LoadScores(loaded);
                Assert.Equal(2, loaded.Period);
                Assert.Equal(new[] { 2, 1 }, loaded.Team1PeriodsScore);
                // The stored per-period lists end with the current period: team 1 is finished 2
                // plus current 1, and team 2 is finished 1 plus the updated 3. The next assert
                // shows those last entries come back as the current-period scores.
                Assert.Equal(new[] { 1, 3 }, loaded.Team2PeriodsScore);
                Assert.Equal((1, 3), (loaded.CurrPeriodTeam1Score, loaded.CurrPeriodTeam2Score));
            }
            finally
            {
                databaseMgr.StopDataBaseUpdateThread();
                host.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void ReconnectsWhenTheDatabaseServiceComesBack()
        {
            int port = FreePort();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
            ServiceHost host = DataBaseService.Program.Start(port, file);
            var databaseMgr = new DatabaseMgr(new Settings { DatabaseAddr = $"net.tcp://127.0.0.1:{port}/CallaLin/" });
            var statuses = new List<bool>();
            // StatusChanged fires on the update thread, so the list is locked against the test
            // thread's reads.
            databaseMgr.StatusChanged += c => { lock (statuses) statuses.Add(c); };
            try
            {
                databaseMgr.StartDataBaseUpdateThread();
                // The exact counts expect one event per change: connected, lost when the host
                // closes, connected again when a host reopens on the same port and file.
                WaitFor(() => { lock (statuses) return statuses.Count == 1; });
                host.Close();
                WaitFor(() => { lock (statuses) return statuses.Count == 2; });
                // host is reassigned so that the finally block closes the new host.
                host = DataBaseService.Program.Start(port, file);
                WaitFor(() => { lock (statuses) return statuses.Count == 3; });
                Assert.Equal(new[] { true, false, true }, statuses);
            }
            finally
            {
                databaseMgr.StopDataBaseUpdateThread();
                host.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void GpiEdgesStartAndStopTheClock()
        {
            var settings = new Settings();
            settings.StartGPIDesc = new GPIDesc { Name = "GPI In 1", OnUp = 1 };
            // Start fires on rising edges of input 1 and Stop on falling edges of input 2.
            settings.StopGPIDesc = new GPIDesc { Name = "GPI In 2", OnUp = 0 };
            var gpiMgr = new GPIMgr(settings);
            int starts = 0, stops = 0;
            gpiMgr.StartClicked += () => starts++;
            gpiMgr.StopClicked += () => stops++;
            gpiMgr.Start();
            try
            {
                // The first poll reads the zero counts as the baseline; every edge after it fires.
                Thread.Sleep(700);
                // Both inputs go up, down, up, down: two rises give two starts and two falls give
                // two stops.
                foreach (bool up in new[] { true, false, true, false })
                {
                    CalroZo.SLGPIMgr.SetInput("GPI In 1", up);
                    CalroZo.SLGPIMgr.SetInput("GPI In 2", up);
                    // Each level is held 700 ms so the polling manager sees it before the next
                    // change.
                    Thread.Sleep(700);
                }
                Assert.Equal((2, 2), (starts, stops));
            }
            finally
            {
                gpiMgr.Stop();
            }
        }

        [Fact]
        public void SettingsKeepReverseTimeAndInputsInTheRegistry()
        {
            var settings = new Settings { DatabaseAddr = "net.tcp://127.0.0.1:1/CallaLin/", ReverseTime = true, StopTimeDuringAddTime = false };
            // The default StartGPIDesc and StopGPIDesc are not null. The loaded start OnUp of 1 is
            // never set here, so it comes from the default.
            settings.StartGPIDesc.Name = "GPI In 3";
            settings.StopGPIDesc.Name = "GPI In 4";
            settings.StopGPIDesc.OnUp = 0;
            try
            {
                settings.Save();
                var loaded = new Settings();
                loaded.Load();
                Assert.Equal((settings.DatabaseAddr, true, false), (loaded.DatabaseAddr, loaded.ReverseTime, loaded.StopTimeDuringAddTime));
                Assert.Equal(("GPI In 3", 1, "GPI In 4", 0), (loaded.StartGPIDesc.Name, loaded.StartGPIDesc.OnUp, loaded.StopGPIDesc.Name, loaded.StopGPIDesc.OnUp));
            }
            finally
            {
                // Passing false lets DeleteSubKeyTree skip keys that do not exist instead of
                // throwing.
                Registry.CurrentUser.DeleteSubKeyTree("Software\\PrivaDor-NSK\\RenbeNix", false);
                Registry.CurrentUser.DeleteSubKeyTree("Software\\BelnoTia\\RenbeNix", false);
            }
        }

        [Fact]
        public void LngsGeneratorWritesStringsPerLanguage()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string xml = Path.Combine(folder, "Localization_Lngs.xml"), cwd = Environment.CurrentDirectory;
            File.WriteAllText(xml, "<Languages><Language Number='1' Culture='ru' Name='Russian'><String Key='Btn_Ok'>Да</String></Language>" +
                                   "<Language Number='2' Culture='en' Name='English'><String Key='Btn_Ok'>Yes</String></Language></Languages>");
            try
            {
                var generator = new LanguagesAndStringsGenerator();
                // The main language's strings go to the given file, and the other language's go to
                // a culture-suffixed file beside it, Strings.en.resx.
                generator.GenerateLanguagesAndStrings(xml, 1, Path.Combine(folder, "Strings.resx"));
                Func<string, string> read = name => { using (var r = new ResXResourceReader(Path.Combine(folder, name))) return (string)r.Cast<DictionaryEntry>().Single(e => (string)e.Key == "Btn_Ok").Value; };
                Assert.Equal(("Да", "Yes"), (read("Strings.resx"), read("Strings.en.resx")));
                // Language number 3 is not in the XML, so the generator throws ArgumentException.
                Assert.Throws<ArgumentException>(() => generator.GenerateLanguagesAndStrings(xml, 3, Path.Combine(folder, "Strings.resx")));

                // "exit" at the XML or at the output prompt ends the tool; nothing more is written.
                Environment.CurrentDirectory = folder;
                // The answers feed the tool's prompts in order: XML path, language number, output
                // file.
                foreach (string answers in new[] { "exit\n1\nOut.resx\n", xml + "\n1\nexit\n" })
                {
                    Console.SetIn(new StringReader(answers));
                    // Main is called through reflection with no arguments, so the tool takes its
                    // input from the replaced console.
                    typeof(LanguagesAndStringsGenerator).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                }
                // The XML plus the two .resx files make three; no file, such as Out.resx in the
                // current folder, was added by the console runs.
                Assert.Equal(3, Directory.GetFiles(folder).Length);
            }
            finally
            {
                // The working directory is restored before the folder is deleted.
                Environment.CurrentDirectory = cwd;
                Directory.Delete(folder, true);
            }
        }
    }
}
