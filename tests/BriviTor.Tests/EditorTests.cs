/*
 * Drives the editor form through reflection: each test builds a Form1, calls its non-public
 * methods by name and reads its grids from fields. The tests cover a CSV round trip, saving and
 * reopening a title database, a grid kept in DataSaver and read back, and CSV files with an odd
 * header or row. Templates are the *.csv files in the test output folder, and each test writes its
 * own files into a fresh temp folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using BriviTor;
using Xunit;

public class EditorTests : Watched
{
    static readonly string Templates = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// CreateControl runs first so the form is created before the private method is invoked. A
    /// method name that matches nothing makes GetMethod return null, so Invoke fails with a
    /// NullReferenceException. An exception thrown inside the method arrives wrapped in
    /// TargetInvocationException.
    /// </summary>
    static object Call(Form1 f, string method, params object[] args)
    {
        f.CreateControl();
        return typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, args);
    }

    /// <summary>
    /// Grids are found as instance fields named like the designer names, public or not; the cast
    /// fails if the field is not a DataGridView.
    /// </summary>
    static DataGridView Grid(Form1 f, string name) =>
        (DataGridView)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(f);

    static string TempDir()
    {
        // The "N" format gives 32 hex digits with no dashes, so every call gets a new, empty
        // folder.
        string d = Path.Combine(Path.GetTempPath(), "brivitor-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    [Fact]
    public void CsvExportReadsBack()
    {
        string file = Path.Combine(TempDir(), "t.csv");
        var csv = new CsvFile();
        var rec = new CsvRecord();
        // The three fields hold a separator, embedded quotes and an empty value; the asserts check
        // that each one reads back unchanged and that the file holds exactly one record.
        rec.Fields.AddRange(new[] { "a,b", "say \"hi\"", "" });
        csv.Records.Add(rec);
        using (var w = new CsvWriter()) w.WriteCsv(csv, file);
        using (var r = new CsvReader(file))
        {
            Assert.True(r.ReadNextRecord());
            Assert.Equal(new[] { "a,b", "say \"hi\"", "" }, r.Fields);
            Assert.False(r.ReadNextRecord());
        }
    }

    [Fact]
    public void SaveAndOpenTitleDbWithFormulaColumn()
    {
        string dir = TempDir();
        string db = Path.Combine(dir, "game.TitleDB");
        Directory.CreateDirectory(Path.Combine(dir, "CSV"));
        // The templates are copied into a CSV folder beside the database file before it is saved.
        foreach (string t in Directory.GetFiles(Templates, "*.csv"))
            File.Copy(t, Path.Combine(dir, "CSV", Path.GetFileName(t)));
        using (var f = new Form1("DataBaseFileName", false, false))
        {
            // Each entry is "grid field:template name", split on ':'; both team info grids and
            // both player grids load the same template.
            foreach (var g in new[] { "dgvGameInfo:GameInfo", "dgvTrans:TranslateEng", "dgvFTeamInfo:TeamInfo", "dgvSTeamInfo:TeamInfo", "dgvFTeamPlayers:TeamPlayers", "dgvSTeamPlayers:TeamPlayers" })
            {
                var p = g.Split(':');
                Assert.True((bool)Call(f, "ReadCSV", Path.Combine(Templates, p[1] + ".csv"), Grid(f, p[0])));
            }
            var team = Grid(f, "dgvFTeamInfo");
            team["dgvFTeamInfoName", 0].Value = "Lions";
            team["dgvFTeamInfoCity", 0].Value = "Riga";
            var players = Grid(f, "dgvFTeamPlayers");
            players.Rows.Clear();
            // The three calls after the save reopen the file in a new form, which loads only the
            // game info and translation templates; the team grids there can hold only what OpenDB
            // reads from the database.
            players.Rows.Add(5L, 0L, 1L, 7L, "Ivan");
            Assert.True((bool)Call(f, "SaveDB", db));
        }
        using (var f = new Form1("DataBaseFileName", false, false))
        {
            foreach (var g in new[] { "dgvGameInfo:GameInfo", "dgvTrans:TranslateEng" })
            {
                var p = g.Split(':');
                Call(f, "ReadCSV", Path.Combine(Templates, p[1] + ".csv"), Grid(f, p[0]));
            }
            Call(f, "OpenDB", db);
            // The title cell is never set, so "Lions Riga" must come from the name and city joined
            // by a space.
            Assert.Equal("Lions Riga", Grid(f, "dgvFTeamInfo")["dgvFTeamInfoTitle", 0].Value);
            Assert.Equal("Ivan", Grid(f, "dgvFTeamPlayers")["dgvFTeamPlayersFirstName", 0].Value);
        }
    }

    [Fact]
    public void GridSurvivesLanguageRestart()
    {
        using (var f = new Form1("DataBaseFileName", false, false))
        {
            var gi = Grid(f, "dgvGameInfo");
            Call(f, "ReadCSV", Path.Combine(Templates, "GameInfo.csv"), gi);
            gi["dgvGameInfoPlace", 0].Value = "Arena";
            DataSaver.DataGridViewSerialize(gi);
            Assert.True(DataSaver.CanDeserialize(gi.Name));
            // The copy has only the name of the original, so columns, values and column tags all
            // come from DataSaver; after Clear that name can no longer be deserialized.
            var copy = new DataGridView { Name = gi.Name, AllowUserToAddRows = false };
            DataSaver.DataGridViewDeserialize(ref copy);
            DataSaver.Clear();
            Assert.Equal("Arena", copy["dgvGameInfoPlace", 0].Value);
            Assert.Equal("i", ((TypeOfColumn)copy.Columns["dgvGameInfo_ScoreA"].Tag).CsvType);
            Assert.False(DataSaver.CanDeserialize(gi.Name));
        }
    }

    [Fact]
    public void CsvHeaderWithBlankNameOpens()
    {
        string file = Path.Combine(TempDir(), "GameInfo.csv");
        // The key " <PTS" becomes a column named from the grid name plus the blank, and its source
        // is the text after '<'.
        File.WriteAllText(file, "Key,Value\r\n <PTS,12\r\n");   // a blank name before the source loads as it is
        using (var f = new Form1("DataBaseFileName", false, false))
        {
            var gi = Grid(f, "dgvGameInfo");
            Assert.True((bool)Call(f, "ReadCSV", file, gi));
            Assert.Equal("PTS", ((TypeOfColumn)gi.Columns["dgvGameInfo "].Tag).Sourcer);
        }
    }

    [Fact]
    public void CsvRowWithMoreFieldsThanHeaderOpens()
    {
        string file = Path.Combine(TempDir(), "TeamInfo.csv");
        // The row has three fields against a two-column header; the extra one must not stop the
        // load or shift City.
        File.WriteAllText(file, "s:Name,s:City\r\nLions,Riga,\r\n");   // a trailing comma gives the row a third field
        using (var f = new Form1("DataBaseFileName", false, false))
        {
            var ti = Grid(f, "dgvFTeamInfo");
            Assert.True((bool)Call(f, "ReadCSV", file, ti));
            Assert.Equal("Riga", ti["dgvFTeamInfoCity", 0].Value);
        }
    }
}
