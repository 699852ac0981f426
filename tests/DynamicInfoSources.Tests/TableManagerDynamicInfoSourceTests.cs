/*
 * Runs TableManagerDynamicInfoSource over a TablesManager that reaches a DataBaseService hosted
 * in-process on a fresh SQLite file. The first test publishes team and game scores, changes one
 * event row, and checks exactly what the next reload reports. The second shows that without a
 * connected manager a reload produces no load.
 */
using System;
using System.IO;
using System.ServiceModel;
using TablesManagerNS;
using Xunit;

namespace DynamicInfoSources.Tests
{
    /// <summary>018 through 022's TablesManager on the database stand-in.</summary>
    public class TableManagerDynamicInfoSourceTests
    {
        [Fact]
        public void PublishesScoresPeriodsAndLeaders()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
            var database = new DataBaseService.DataBaseManager(file);
            // GameEvent rows are changed before the service starts, keyed by their Player1 value.
            database.executeInsertCommand("UPDATE GameEvent SET Player2 = '3_5_2' WHERE Player1 = 0; UPDATE GameEvent SET Player2 = '1_6_2' WHERE Player1 = 1");
            // A free port keeps runs from colliding on a fixed port.
            int port = Recorder.FreePort();
            ServiceHost host = DataBaseService.Program.Start(port, file);
            try
            {
                var manager = new TablesManager { DataBaseAddress = $"net.tcp://127.0.0.1:{port}/CallaLin/" };
                // CreateDatabaseMgr connects before the manager reaches the source;
                // FreeDatabaseMgr releases it at the end.
                manager.CreateDatabaseMgr();
                var source = new TableManagerDynamicInfoSource.TableManagerDynamicInfoSource();
                source.SetTableManager(manager);
                var recorder = new Recorder(source);
                // Reload runs in the calling thread, so exactly one load is counted right after
                // it.
                source.Reload();

                Assert.Equal(1, recorder.Loads);
                var infos = recorder.Infos;
                Assert.Equal(new[] { "10", "9", "2", "2", "1", "1", "3", "1", "1", "0", "0", "1", "2", "0" },
                    new[] { infos["T1.Score"], infos["T2.Score"], infos["T1.ScoreInPeriod"], infos["T2.ScoreInPeriod"], infos["T1.ScoreInGame"], infos["T2.ScoreInGame"],
                        infos["T1.Period_1_Score"], infos["T2.Period_1_Score"], infos["Score"], infos["ScoreInPeriod"], infos["ScoreInGame"],
                        infos["Period_1_Score"], infos["Period_2_Score"], infos["Period_3_Score"] });

                // Only the row with Player1 = 1 is changed, and Changes is cleared so just this
                // reload's reports remain.
                database.executeInsertCommand("UPDATE GameEvent SET Player2 = '1_6_3' WHERE Player1 = 1");
                recorder.Changes.Clear();
                source.Reload();
                // The reload reports three T2 values, while the untagged ScoreInPeriod stays "2".
                Assert.Equal(new[] { "T2.Score=10", "T2.ScoreInPeriod=3", "T2.Period_3_Score=3" }, recorder.Changes);
                Assert.Equal("2", recorder.Infos["ScoreInPeriod"]);
                manager.FreeDatabaseMgr();
            }
            finally
            {
                // The host is closed and the file deleted even when an assertion fails.
                host.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void NoDatabaseConnectionMeansNoLoad()
        {
            var source = new TableManagerDynamicInfoSource.TableManagerDynamicInfoSource();
            var recorder = new Recorder(source);
            // Neither a missing manager nor one never connected with CreateDatabaseMgr gives a
            // load, yet Infos already hold T1.Score = "0".
            source.Reload();
            source.SetTableManager(new TablesManager());
            source.Reload();
            Assert.Equal(0, recorder.Loads);
            Assert.Equal("0", recorder.Infos["T1.Score"]);
        }
    }
}
