/*
 * Runs ExtSQLDynamicInfoSource against a throwaway SQLite file opened through ODBC. xUnit builds a
 * new instance for each test, so every test gets its own database and config paths from fresh
 * GUIDs. The constructor seeds a Score table, and Dispose deletes both files. Load writes an
 * ExtSQL config that wraps the given SqlSelect elements in one Connection, calls Init4SQL on it
 * and wraps the source in a Recorder. The tests cover Table, Cell, Column and Row output names,
 * polling by period, one-shot selects, a failing query, and Init4SQL with an empty or null file
 * name.
 */
using System;
using System.Data.Odbc;
using System.IO;
using Xunit;

namespace DynamicInfoSources.Tests
{
    /// <summary>004 on an SQLite file through unixODBC and the SQLite3 ODBC driver.</summary>
    public class ExtSQLDynamicInfoSourceTests : IDisposable
    {
        private readonly string _db = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
        private readonly string _config = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        /// <summary>
        /// The same connection string is used to seed the data and is written into the config, so
        /// the source reads the same file.
        /// </summary>
        private string Odbc => "Driver=SQLite3;Database=" + _db;

        public ExtSQLDynamicInfoSourceTests()
        {
            Execute("CREATE TABLE Score (Team TEXT, Goals INTEGER)");
            // Home is inserted before Away, so queries ordered by rowid give Home as row 1.
            Execute("INSERT INTO Score VALUES ('Home', 1), ('Away', 0)");
        }

        public void Dispose()
        {
            File.Delete(_db);
            File.Delete(_config);
        }

        private void Execute(string sql)
        {
            using (var connection = new OdbcConnection(Odbc))
            {
                connection.Open();
                using (var command = new OdbcCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        private Recorder Load(string selects)
        {
            File.WriteAllText(_config, $"<ExtSQL><Connection ODBC=\"{Odbc}\">{selects}</Connection></ExtSQL>");
            var source = new ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource();
            // Init4SQL only reads the config. Loads and changes are reported later, on Start or
            // Reload, after the Recorder has attached its handlers.
            source.Init4SQL(_config);
            return new Recorder(source);
        }

        [Fact]
        public void PublishesCellsAndPollsChanges()
        {
            // Worked names: the Table pattern gives T_1_Goals = "1" for row 1, column Goals.
            // Column number 1 of the second select gives Once_1 = "1" and Once_2 = "0". Row 2 with
            // {column_number} gives R2_1 = "Away".
            Recorder recorder = Load(
                "<SqlSelect command=\"SELECT Team, Goals FROM Score ORDER BY rowid\" period=\"1\">" +
                "<Table out=\"T_{row_number}_{column_name}\"/><Cell out=\"HomeGoals\" row_number=\"1\" column_name=\"Goals\"/></SqlSelect>" +
                "<SqlSelect command=\"SELECT Goals FROM Score ORDER BY rowid\"><Column out=\"Once_{row_number}\" number=\"1\"/></SqlSelect>" +
                "<SqlSelect command=\"SELECT Team FROM Score ORDER BY rowid\" period=\"1\"><Row out=\"R2_{column_number}\" number=\"2\"/></SqlSelect>");
            var source = (ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource)recorder.Source;
            source.Start();
            try
            {
                // Start polls on its own thread, so the test waits for the first load instead of
                // reading the values at once.
                recorder.WaitFor(r => r.Loads == 1);
                var infos = recorder.Infos;
                Assert.Equal(new[] { "Home", "1", "Away", "0", "1", "1", "0", "Away" },
                    new[] { infos["T_1_Team"], infos["T_1_Goals"], infos["T_2_Team"], infos["T_2_Goals"], infos["HomeGoals"], infos["Once_1"], infos["Once_2"], infos["R2_1"] });
                // The values published by the first load are not reported as changes.
                Assert.Empty(recorder.Changes);

                // Only Home's goals change, so only names built from row 1's Goals should be
                // reported, that is T_1_Goals and HomeGoals.
                Execute("UPDATE Score SET Goals = 2 WHERE Team = 'Home'");
                recorder.WaitFor(r => r.Changes.Contains("T_1_Goals=2") && r.Changes.Contains("HomeGoals=2"));
            }
            finally
            {
                // Stop sits in finally so a failed wait does not leave the polling thread running.
                source.Stop();
            }
            // A SqlSelect without a period runs once.
            Assert.Equal("1", recorder.Infos["Once_1"]);
            // The count is exactly two. Once_1 has no period and is never polled again, and the
            // Row select reads only Team, which did not change.
            Assert.Equal(2, recorder.Changes.Count);
        }

        [Fact]
        public void FailedQueryIsCaughtAndAnEmptyNameKeepsTheFile()
        {
            // The query names a table that does not exist.
            Recorder recorder = Load("<SqlSelect command=\"SELECT Goals FROM Missing\" period=\"1\"><Table out=\"{row_number}\"/></SqlSelect>");
            var source = (ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource)recorder.Source;
            // Reload runs in the calling thread: the failed query still counts as one load and
            // publishes nothing.
            source.Reload();
            Assert.Equal(1, recorder.Loads);
            Assert.Empty(recorder.Infos);

            // New content is written to the same config path, with a Cell addressed by column
            // number instead of column name.
            File.WriteAllText(_config, $"<ExtSQL><Connection ODBC=\"{Odbc}\"><SqlSelect command=\"SELECT Team FROM Score\"><Cell out=\"First\" row_number=\"1\" column_number=\"1\"/></SqlSelect></Connection></ExtSQL>");
            // With an empty name the source keeps the file it was given before, so this reload
            // reads the new content and publishes First = "Home".
            source.Init4SQL("");
            source.Reload();
            Assert.Equal("Home", recorder.Infos["First"]);

            Execute("UPDATE Score SET Team = 'Changed'");
            source.Init4SQL(null);
            // After Init4SQL(null) there are still two loads in all and First keeps "Home" despite
            // the update, so this reload reads nothing new.
            source.Reload();
            Assert.Equal(2, recorder.Loads);
            Assert.Equal("Home", recorder.Infos["First"]);
        }
    }
}
