/*
 * Drives the editor's Form1 from xUnit tests through reflection. Opened builds each form over a
 * new temp folder and database, and the tests then call its private handlers and fields by name
 * through Call, Get and Set. Answering hands each modal dialog that a handler opens to a callback
 * on the UI thread. Watched's thread-pool timer closes any modal form left open more than 10 s,
 * and Dispose then fails the test with that form's text. Live-feed and archive tests read pages
 * from a loopback HttpListener and wait with Pump for the form's worker thread to stop, and the
 * settings they change are put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BriviTor;
using Microsoft.Win32;
using Xunit;

// Windows Forms under Mono is not safe on two UI threads at once: the test classes run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test of the editor: a dialog left open 10 s (one a broken job shows, or one whose answer never comes) is
/// closed and fails the test with what it said, so the run can't hang; the database path the machine had stored
/// before the test is put back after it.
/// </summary>
public abstract class Watched : IDisposable
{
    /// <summary>
    /// Maps each visible modal form to the time it was first seen. The map is rebuilt on every
    /// tick, so closed forms drop out and forms still open keep their first time: a form first seen
    /// at 0 s is still open at the 11 s tick, 11 s is more than 10 s, and it is closed.
    /// </summary>
    static Dictionary<Form, DateTime> open = new Dictionary<Form, DateTime>();
    /// <summary>
    /// Texts of the forms the watchdog closed. It is locked because the timer callback runs on a
    /// pool thread while Dispose reads it on the test thread.
    /// </summary>
    static readonly List<string> left = new List<string>();
    /// <summary>
    /// A threading timer, not a Forms timer: it ticks every 1000 ms after a 1000 ms delay on a pool
    /// thread, so it keeps running while the UI thread is blocked in a dialog's modal loop. It is
    /// static, so it runs from the type's first use to the end of the process.
    /// </summary>
    static readonly System.Threading.Timer watch = new System.Threading.Timer(_ =>
    {
        try
        {
            DateTime now = DateTime.Now;
            open = Application.OpenForms.Cast<Form>().Where(d => d.Modal && d.Visible).ToDictionary(d => d, d => open.TryGetValue(d, out DateTime t) ? t : now);
            foreach (Form d in open.Keys.Where(d => now - open[d] > TimeSpan.FromSeconds(10)))
            {
                lock (left) left.Add(Said(d));
                // Close is posted to the form's own thread with BeginInvoke, because the tick runs
                // on a pool thread that does not own the form.
                d.BeginInvoke(new Action(d.Close));
            }
        }
        catch { }   // the forms changed while they were read, or one went: the next tick sees them again
    }, null, 1000, 1000);

    /// <summary>
    /// Gives the dialog's title and, when its type has a non-public instance field msgbox_text
    /// holding a string, ": " followed by that text. Both the watchdog and Answering use it to
    /// record what a dialog showed.
    /// </summary>
    internal static string Said(Form d) => d.Text + (d.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(d) is string m ? ": " + m : "");

    /// <summary>
    /// CreateSubKey opens the key, or creates it when it is absent, so reading the value works on a
    /// machine that never ran the program.
    /// </summary>
    static RegistryKey Stored() => Registry.LocalMachine.CreateSubKey(@"Software\PrivaDor-NSK\HockeyDataBase");
    /// <summary>
    /// xUnit makes a new instance for each test, so this value is read before every test body; it
    /// is null when the value did not exist.
    /// </summary>
    readonly object storedDb = Stored().GetValue("DataBaseFileName");

    public void Dispose()
    {
        // A null snapshot means there was no value before the test, so the value is deleted
        // (false: no error if it is missing) rather than written back.
        using (var k = Stored())
            if (storedDb == null) k.DeleteValue("DataBaseFileName", false); else k.SetValue("DataBaseFileName", storedDb);
        string[] l;
        // The list is copied and cleared under the lock, so the next test starts empty even when
        // this assert fails.
        lock (left) { l = left.ToArray(); left.Clear(); }
        // The assert runs after the test body, so a dialog closed by the watchdog fails the test
        // that left it open, with its texts joined by " | ".
        Assert.True(l.Length == 0, "Left open: " + string.Join(" | ", l));
    }
}

// The jobs behind the editor's buttons, run through Form1's handlers; the dialogs they open (settings, import,
// message boxes) are answered by a timer on the UI thread, as a user would answer them.
public class JobTests : Watched
{
    /// <summary>
    /// The *.csv templates are read from the test's own base directory.
    /// </summary>
    static readonly string Templates = AppDomain.CurrentDomain.BaseDirectory;
    const BindingFlags All = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

    /// <summary>
    /// A method that throws inside Invoke surfaces as TargetInvocationException, and an unknown
    /// name gives a null method and a NullReferenceException.
    /// </summary>
    static object Call(object o, string method, params object[] args) => o.GetType().GetMethod(method, All).Invoke(o, args);
    static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, All).GetValue(o);
    static void Set(object o, string field, object v) => o.GetType().GetField(field, All).SetValue(o, v);
    /// <summary>
    /// The settings class is looked up by name in the program's assembly, and its Default instance
    /// is the one the form reads and writes.
    /// </summary>
    static System.Configuration.ApplicationSettingsBase Settings =>
        (System.Configuration.ApplicationSettingsBase)typeof(Form1).Assembly.GetType("BriviTor.Properties.Settings").GetProperty("Default").GetValue(null);
    static DataGridView Grid(Form1 f, string name) => Get<DataGridView>(f, name);

    /// <summary>Runs act while each modal dialog it opens is handed to answer (until it is gone); returns their titles.</summary>
    static List<string> Answering(Action act, Func<Form, bool> answer)
    {
        // seen holds each answered dialog's text in order; before excludes forms already open;
        // answered counts a dialog once however often it is answered; busy marks dialogs whose
        // answer is queued but has not run yet.
        var seen = new List<string>();
        var before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        var answered = new HashSet<Form>();
        var busy = new HashSet<Form>();
        // A Forms timer ticks from the UI thread's message loop, including a modal dialog's nested
        // loop, so it keeps firing while act is blocked in ShowDialog. Leaving the using block
        // disposes it, which stops the ticks.
        using (var t = new System.Windows.Forms.Timer { Interval = 150 })
        {
            // Each answer runs from the message queue, not inside the tick, so a dialog it opens in turn is answered too.
            // A dialog still open at a later tick is answered again: a Close that lands before its modal loop starts is lost.
            t.Tick += (s, e) =>
            {
                // busy.Add both filters and marks, so one tick never queues a second answer for a
                // dialog still waiting. ToList takes a snapshot before any answer can change
                // OpenForms.
                foreach (Form d in Application.OpenForms.Cast<Form>().Where(d => d.Modal && d.Visible && !before.Contains(d) && busy.Add(d)).ToList())
                {
                    string text = Said(d);
                    // An answer that returns false, as when its dialog is not ready yet, records
                    // nothing, and busy is cleared so a later tick tries again. The finally block
                    // clears busy even when the answer throws.
                    d.BeginInvoke(new Action(() => { try { if (answer(d) && answered.Add(d)) seen.Add(text); } finally { busy.Remove(d); } }));
                }
            };
            t.Start();
            act();
        }
        return seen;
    }

    static void Pump(Func<bool> until)
    {
        // The loop runs at most 400 rounds of 25 ms sleep, about 10 s. DoEvents lets the work that
        // other threads posted to the form run in the meantime.
        for (int i = 0; i < 400 && !until(); i++) { Application.DoEvents(); Thread.Sleep(25); }
        // The condition is checked again, so a timeout fails here rather than at a later, less
        // clear assert.
        Assert.True(until());
    }

    /// <summary>A form with the templates' grids, a team and two players, saved to and opened from a new title DB.</summary>
    static Form1 Opened(out string db)
    {
        // Every call gets its own folder, named with a new GUID, so tests never share a database
        // or CSV files.
        string dir = Path.Combine(Path.GetTempPath(), "brivitor-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "CSV"));
        foreach (string t in Directory.GetFiles(Templates, "*.csv"))
            File.Copy(t, Path.Combine(dir, "CSV", Path.GetFileName(t)));
        db = Path.Combine(dir, "game.TitleDB");
        // A stored database path, as after the first start: with none, loading the form asks for one in a file dialog.
        var key = new SLRegServiceLib.SLLocalMachineKeyClass();
        key.Create("HockeyDataBase");
        key.SetStringValue("DataBaseFileName", db, 1);
        key.Close();
        var f = new Form1("DataBaseFileName", false, false);
        f.Show();
        // Each entry is "grid field:template name": [0] is the grid and [1] the CSV file. Both
        // team-info grids read TeamInfo.csv and both roster grids read TeamPlayers.csv.
        foreach (var g in new[] { "dgvGameInfo:GameInfo", "dgvTrans:TranslateEng", "dgvFTeamInfo:TeamInfo", "dgvSTeamInfo:TeamInfo", "dgvFTeamPlayers:TeamPlayers", "dgvSTeamPlayers:TeamPlayers" })
            Call(f, "ReadCSV", Path.Combine(Templates, g.Split(':')[1] + ".csv"), Grid(f, g.Split(':')[0]));
        Grid(f, "dgvFTeamInfo")["dgvFTeamInfoName", 0].Value = "Lions";
        // The first value of each row is the player ID (5 and 6), which is why the tests expect 7
        // as the next free ID. The fourth is the number the roster test compares with (7 and 9).
        Grid(f, "dgvFTeamPlayers").Rows.Add(5L, 0L, 1L, 7L, "Ivan");
        Grid(f, "dgvSTeamPlayers").Rows.Add(6L, 1L, 1L, 9L, "Petr");
        // The test saves and then reopens, so every test starts from what the database holds
        // rather than from what was typed into the grids.
        Assert.True((bool)Call(f, "SaveDB", db));
        Call(f, "OpenDB", db);
        return f;
    }

    /// <summary>Serves path -> body on a loopback port of its own.</summary>
    static HttpListener Serve(out string root, Dictionary<string, string> pages)
    {
        // Binding port 0 lets the system pick a free loopback port; the probe is stopped so
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        root = "http://127.0.0.1:" + port + "/";
        var http = new HttpListener();
        http.Prefixes.Add(root);
        http.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    // GetContext blocks until a request arrives. When the listener is disposed it
                    // throws, and the empty catch ends the thread.
                    var c = http.GetContext();
                    // Paths match exactly, trailing slash included; an unknown path gets an empty
                    // body with status 404.
                    byte[] body = Encoding.UTF8.GetBytes(pages.TryGetValue(c.Request.Url.AbsolutePath, out string s) ? s : "");
                    c.Response.StatusCode = pages.ContainsKey(c.Request.Url.AbsolutePath) ? 200 : 404;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            }
            catch { }
        }) { IsBackground = true }.Start();
        return http;
    }

    [Fact]
    public void DamagedDatabaseIsReportedAndNotTaken()
    {
        using (var f = Opened(out string db))
        {
            string bad = Path.Combine(Path.GetDirectoryName(db), "bad.TitleDB");
            // The file is plain text rather than an SQLite file, so OpenDB has to reject it.
            File.WriteAllText(bad, "this is not a database, just text that is long enough to be read as a header....");
            var boxes = Answering(() => Call(f, "OpenDB", bad), d => { d.Close(); return true; });
            // Exactly one dialog, the error box, is shown and closed by the answer.
            Assert.Single(boxes);
            // _dbf still names the good database, so the damaged file was not taken as the current
            // one.
            Assert.Equal(db, Get<string>(f, "_dbf"));
        }
    }

    [Fact]
    public void GameEventsLoadByColumnName()
    {
        using (var f = Opened(out string db))
        {
            // A GameEvent table kept from an older layout: the same columns as GameEvent.csv, in another order.
            using (var c = new Community.CsharpSqlite.SQLiteClient.SqliteConnection("Version=3, uri=file:" + db))
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    // Event, Period and Time sit in positions 2, 3 and 4 here; the asserts only
                    // pass if OpenDB maps them by column name ('Goal', 2, '12:34').
                    cmd.CommandText = "DROP TABLE IF EXISTS GameEvent; CREATE TABLE GameEvent (ID INTEGER PRIMARY KEY, Event VARCHAR(100), Period INTEGER, Time VARCHAR(10), TeamID INTEGER, PlayerID INTEGER);" +
                        "INSERT INTO GameEvent VALUES (1, 'Goal', 2, '12:34', 0, 5)";
                    cmd.ExecuteNonQuery();
                }
            }
            Call(f, "OpenDB", db);
            var ev = Grid(f, "dgvGameEvent");
            Assert.Equal("Goal", Convert.ToString(ev["Event", 0].Value));
            Assert.Equal("12:34", Convert.ToString(ev["Time", 0].Value));
            Assert.Equal("2", Convert.ToString(ev["Period", 0].Value));
        }
    }

    [Fact]
    public void RosterInsertAndDeleteKeepOrder()
    {
        using (var f = Opened(out string db))
        {
            var pl = Grid(f, "dgvFTeamPlayers");
            var add = Get<ToolStripButton>(f, "addToolStripButton3");
            // With no row selected, the new row is added after the existing one, at index 1, as
            // the RowCount assert shows.
            pl.ClearSelection();
            Call(f, "addToolStripButton3_Click", add, EventArgs.Empty);
            // EndEdit commits the new row's pending edit before RowCount and the cells are read.
            pl.EndEdit();
            Assert.Equal(2, pl.RowCount);
            Assert.Equal(7L, Convert.ToInt64(pl[0, 1].Value));   // next free ID after both rosters (5, 6)
            pl["dgvFTeamPlayersNumber", 1].Value = 3L;   // below Ivan's 7: the roster keeps its own order over save and reopen
            pl["dgvFTeamPlayersFirstName", 1].Value = "Anna";
            Assert.True((bool)Call(f, "SaveDB", db));
            Call(f, "OpenDB", db);
            // After save and reopen, the added player is still at index 1, despite its lower
            // number.
            Assert.Equal("Anna", pl["dgvFTeamPlayersFirstName", 1].Value);
            pl.ClearSelection();
            // Selecting a cell of row 0 makes the first player the row that the remove handler
            // deletes.
            pl[3, 0].Selected = true;
            Call(f, "removeToolStripButton3_Click", Get<ToolStripButton>(f, "removeToolStripButton3"), EventArgs.Empty);
            Assert.Equal(1, pl.RowCount);
            // The remaining row ends up with ROrd 1.
            Assert.Equal(1L, Convert.ToInt64(pl["dgvFTeamPlayersROrd", 0].Value));
        }
    }

    [Fact]
    public void SaveAfterLanguageSwitch()
    {
        // The current language is kept so that the finally block can restore it.
        int lang = (int)Settings["Language"];
        string db;
        try
        {
            using (var f = Opened(out db))   // the grids are kept and the form closes, for the program to start it again
                Call(f, "englishToolStripMenuItem_Click", Get<ToolStripMenuItem>(f, lang == 1033 ? "русскийToolStripMenuItem" : "englishToolStripMenuItem"), EventArgs.Empty);
            // Unlike Opened, this form is made with true as its last argument, and it comes up
            // with the kept grids, the first player included.
            using (var f = new Form1("DataBaseFileName", false, true))
            {
                f.Show();
                Assert.Equal("Ivan", Grid(f, "dgvFTeamPlayers")["dgvFTeamPlayersFirstName", 0].Value);
                Call(f, "addToolStripButton3_Click", Get<ToolStripButton>(f, "addToolStripButton3"), EventArgs.Empty);
                Assert.Equal(7L, Convert.ToInt64(Grid(f, "dgvFTeamPlayers")[0, 1].Value));   // the next free ID after both rosters
                Assert.True((bool)Call(f, "SaveDB", db));   // the players' columns with a source (_Points<PTS) read back
            }
        }
        finally
        {
            // The language is saved back, so later runs start with the machine's own language.
            Settings["Language"] = lang;
            Settings.Save();
        }
    }

    [Fact]
    public void ColumnChooserHidesUncheckedColumn()
    {
        using (var f = Opened(out _))
        {
            var ti = Grid(f, "dgvFTeamInfo");
            int city = ti.Columns["dgvFTeamInfoCity"].Index;
            // Row index -1 with the right button stands for a right-click on the City column
            // header; this handler puts a CustomCheckedListBox of the columns on the form.
            Call(f, "dgvFTeamInfo_ColumnHeaderMouseClick", ti, new DataGridViewCellMouseEventArgs(city, -1, 0, 0, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0)));
            var chooser = f.Controls.OfType<CustomCheckedListBox>().Single();
            // The "City" item is found by its text.
            int item = Enumerable.Range(0, chooser.Items.Count).First(i => chooser.Items[i].ToString() == "City");
            chooser.SetItemChecked(item, false);
            // The Leave handler applies the unchecked item and removes the list, as the last three
            // asserts check.
            Call(f, "columnSel_Leave", chooser, EventArgs.Empty);
            Assert.False(ti.Columns[city].Visible);
            Assert.True(ti.Columns["dgvFTeamInfoName"].Visible);
            Assert.Empty(f.Controls.OfType<CustomCheckedListBox>());
        }
    }

    [Fact]
    public void LiveFibaStatsFromBoxScore()
    {
        using (var f = Opened(out string db))
        {
            // IsFIBA is set before the click, so the live button goes through the log-file
            // settings dialog (SettingFIBA).
            Set(f, "IsFIBA", true);
            var button = Get<ToolStripButton>(f, "toolStripButton3");
            string log = Path.Combine(Path.GetDirectoryName(db), "boxscore.xml");
            // No log file yet: the settings dialog is cancelled and the live button stays off.
            Answering(() => Call(f, "toolStripButton3_Click", button, EventArgs.Empty), d => { d.Close(); return true; });
            Assert.False(button.Checked);
            // The log has MATCHINFO with two teams and their players, and BOXSCORE with PTS and
            // FOULS keyed by player ID and number.
            File.WriteAllText(log, "<GAME><MATCHINFO><TEAM Name='Lions' Shortname='LIO' Coach='Berzins'><PLAYER ID='1' Number='7' Name='Ivan' Surname='Ozols'/></TEAM>" +
                "<TEAM Name='Bears' Shortname='BEA' Coach='Kalns'><PLAYER ID='2' Number='9' Name='Petr' Surname='Liepa'/></TEAM></MATCHINFO>" +
                "<BOXSCORE><TEAM><PLAYER ID='1' Number='7' PTS='12' FOULS='2'/></TEAM><TEAM><PLAYER ID='2' Number='9' PTS='8' FOULS='4'/></TEAM></BOXSCORE></GAME>");
            // Statistics settings: the file, single pass; the teams and rosters are then loaded from its MATCHINFO.
            Answering(() => Call(f, "toolStripButton4_Click", button, EventArgs.Empty), d =>
            {
                var s = (SettingFIBA)d;
                s.FileName = log;
                s.Single = true;
                s.DialogResult = DialogResult.OK;
                return true;
            });
            Assert.Equal("Bears", Grid(f, "dgvSTeamInfo")["dgvSTeamInfoName", 0].Value);
            // A second click on the live button starts one reading pass over the log.
            Call(f, "toolStripButton3_Click", button, EventArgs.Empty);
            // The condition only holds once thrd exists and has ended: while it is null, ?.IsAlive
            // gives null, which is not false.
            Pump(() => Get<bool>(f, "Stoped") && !button.Checked && Get<Thread>(f, "thrd")?.IsAlive == false);
            // PTS='12' of player ID 1, number 7, lands in the first roster; FOULS='4' of the
            // second team's player lands in the second.
            Assert.Equal("12", Convert.ToString(Grid(f, "dgvFTeamPlayers")["dgvFTeamPlayers_Points", 0].Value));
            Assert.Equal("4", Convert.ToString(Grid(f, "dgvSTeamPlayers")["dgvSTeamPlayers_Fouls", 0].Value));
        }
    }

    [Fact]
    public void LiveJsonStatsFillGridsAndSave()
    {
        var pages = new Dictionary<string, string> {
            ["/stat.json"] = "{\"game\":{\"ScoreA\":3,\"ScoreB\":1},\"teams\":{\"A\":{\"Score\":3},\"B\":{\"Score\":1}}," +
                "\"players\":{\"A\":{\"7\":{\"Points\":21}},\"B\":{\"9\":{\"Fouls\":5}}}}" };
        using (var http = Serve(out string root, pages))
        using (var f = Opened(out string db))
        {
            var button = Get<ToolStripButton>(f, "toolStripButton3");
            // The answer points the live-stats settings dialog at the served page and asks for one
            // pass; the click then starts the worker.
            Answering(() => Call(f, "toolStripButton3_Click", button, EventArgs.Empty), d =>
            {
                var s = (SettingKHLStat)d;
                s.URI = root + "stat.json";
                s.Single = true;
                s.DialogResult = DialogResult.OK;
                return true;
            });
            Pump(() => Get<bool>(f, "Stoped") && !button.Checked && Get<Thread>(f, "thrd")?.IsAlive == false);
            Assert.Equal("21", Grid(f, "dgvFTeamPlayers")["dgvFTeamPlayers_Points", 0].Value);
            Assert.Equal("1", Grid(f, "dgvFTeamPlayers")["dgvFTeamPlayers_json", 0].Value);
            // Reopening the file and finding score 3 and 5 fouls shows that the live pass wrote
            // the database.
            Call(f, "OpenDB", db);   // the feed was saved
            Assert.Equal("3", Convert.ToString(Grid(f, "dgvGameInfo")["dgvGameInfo_ScoreA", 0].Value));
            Assert.Equal("5", Convert.ToString(Grid(f, "dgvSTeamPlayers")["dgvSTeamPlayers_Fouls", 0].Value));
        }
    }

    [Fact]
    public void ImportJsonFromArchiveAndBadJson()
    {
        var pages = new Dictionary<string, string> {
            ["/arch/"] = "<a href=\"../\">..</a> <a href=\"12/\">12/</a>",
            ["/arch/12/json_en/"] = "<a href=\"g1.json\">g1</a> <a href=\"bad.json\">bad</a>",
            ["/arch/12/json_en/g1.json"] = "{\"game\":{\"Period\":2},\"teams\":{\"A\":{\"Score\":70}},\"players\":{\"A\":{\"7\":{\"Points\":30}},\"B\":{\"23\":{\"Fouls\":1}}}}",
            ["/arch/12/json_en/bad.json"] = "{\"game\": [" };
        string saved = (string)Settings["PathToLog"];
        using (var http = Serve(out string root, pages))
        using (var f = Opened(out string db))
        {
            try
            {
                // The archive root given here is the served /arch/ page, with empty login and
                // password.
                LoadFile.Encode(root + "arch/", "", "", "players");
                // bad runs first, so the failed import is checked while _ch is still false; g1
                // then sets it.
                foreach (string game in new[] { "bad", "g1" })
                {
                    var seen = Answering(() => Call(f, "toolStripButton5_Click", null, EventArgs.Empty), d =>
                    {
                        // Any dialog other than the import dialog, such as the error box, is
                        // simply closed.
                        if (!(d is ImportJson)) { d.Close(); return true; }
                        var combos = d.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<ComboBox>().ToList();
                        combos[0].SelectedIndex = 1;   // English
                        combos[1].SelectedItem = "12";
                        combos[2].SelectedItem = game;
                        d.DialogResult = DialogResult.OK;
                        return true;
                    });
                    // The import dialog always counts; bad JSON adds an error box, for 2.
                    Assert.Equal(game == "bad" ? 2 : 1, seen.Count);   // bad JSON: an error box, nothing taken
                    Assert.Equal(game != "bad", Get<bool>(f, "_ch"));
                }
                Assert.Equal("2", Grid(f, "dgvGameInfo")["dgvGameInfo_Period", 0].Value);
                Assert.Equal("30", Grid(f, "dgvFTeamPlayers")["dgvFTeamPlayers_Points", 0].Value);
                var st = Grid(f, "dgvSTeamPlayers");
                // Number 23 of team B was not on the roster, so it is appended as the last row.
                Assert.Equal("23", Convert.ToString(st["dgvSTeamPlayersNumber", st.RowCount - 1].Value));   // a new player joins the roster
                // The first roster's add handler gets the second roster's button as sender and
                // adds a player to the second team.
                Call(f, "addToolStripButton3_Click", Get<ToolStripButton>(f, "addToolStripButton4"), EventArgs.Empty);
                Assert.True((bool)Call(f, "SaveDB", db));   // Add player took a free ID
            }
            finally
            {
                Settings["PathToLog"] = saved;
                Settings.Save();
            }
        }
    }

    [Fact]
    public void ImportTeamFromArchiveDump()
    {
        string arch = Path.Combine(Path.GetTempPath(), "brivitor-arch-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(arch);
        // The dump holds one team, id 7, with short name 'Lauvas', and two players with team_id 7.
        File.WriteAllText(Path.Combine(arch, "orad.sql"), string.Join("\n",
            "-- Host: localhost    Database: orad",
            "CREATE TABLE `teams` (", "  `id` int(11) NOT NULL,", "  `name` varchar(50),", "  `short_name` varchar(20),", "  `short_name_en` varchar(20),",
            "  `city` varchar(20),", "  `city_en` varchar(20),", "  `prefix` varchar(5)", ") ENGINE=InnoDB;",
            "INSERT INTO `teams` VALUES (7,'Lions','Lauvas','Lions','Rīga','Riga','HC');",
            "CREATE TABLE `players` (", "  `id` int(11),", "  `team_id` int(11),", "  `jn` int(11),", "  `name` varchar(50),", "  `name_en` varchar(50),",
            "  `height` int(11),", "  `weight` int(11),", "  `stick` varchar(1),", "  `birthdate` varchar(10),", "  `pos` varchar(2),", "  `country_id` int(11),",
            "  `gp` int(11),", "  `g` int(11),", "  `a` int(11),", "  `pts` int(11),", "  `pm` int(11),", "  `sv_pct` int(11),", "  `gaa` int(11),", "  `so` int(11)", ") ENGINE=InnoDB;",
            "INSERT INTO `players` VALUES (501,7,17,'Ozols Ivans','Ozols Ivan',185,90,'L','1995-03-01','н',3,40,10,12,22,5,0,0,0),(502,7,30,'Liepa Janis','Liepa Janis',190,88,'R','1999-07-09','в',3,20,0,0,0,0,91,2,1);"));
        string saved = (string)Settings["PathToLog"];
        using (var f = Opened(out string db))
        {
            try
            {
                // The archive folder is given as a file URI ending in a slash.
                LoadFile.Encode(new Uri(arch + "/").AbsoluteUri, "", "", "players");
                // Other dialogs are printed and closed. ImportOrad returns false until its team
                // grid has rows, so Answering retries it, then selects the first team and clicks
                // button1; if the click set no DialogResult, the dialog is closed anyway.
                Func<Form, bool> importFirstListedTeam = d =>
                {
                    if (!(d is ImportOrad)) { Console.WriteLine(d.Text + (d.GetType().GetField("msgbox_text", All)?.GetValue(d))); d.Close(); return true; }
                    var teams = Get<DataGridView>(d, "dgvTeams");
                    if (teams.RowCount == 0) return false;
                    teams.CurrentCell = teams[0, 0];
                    teams.Rows[0].Selected = true;
                    try { Get<Button>(d, "button1").PerformClick(); } finally { if (d.DialogResult == DialogResult.None) d.Close(); }
                    return true;
                };
                Answering(() => Call(f, "toolStripButton1_Click", null, EventArgs.Empty), importFirstListedTeam);
                var ti = Grid(f, "dgvFTeamInfo");
                // The imported values come in upper case: 'Lions' becomes "LIONS" and the English
                // city becomes "RIGA".
                Assert.Equal("LIONS", ti["dgvFTeamInfoName", 0].Value);
                Assert.Equal("RIGA", ti["dgvFTeamInfoCity", 0].Value);
                var pl = Grid(f, "dgvFTeamPlayers");
                Assert.Equal(2, pl.RowCount);
                // The name field 'Liepa Janis' is split at the space into surname and first name.
                Assert.Equal("LIEPA", pl["dgvFTeamPlayersSurname", 0].Value);   // players come by name
                Assert.Equal("JANIS", pl["dgvFTeamPlayersFirstName", 0].Value);
                Call(f, "addToolStripButton3_Click", Get<ToolStripButton>(f, "addToolStripButton3"), EventArgs.Empty);   // the imported team's id is an int
                Assert.Equal(3, pl.RowCount);
                Assert.True(Get<bool>(f, "_ch"));
                // A CSV named after the team's short name ('Lauvas') is written next to the
                // database.
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(db), "Lauvas.csv")));

                // The second team's files go to its own folder under BASE, as the first team's do.
                string team = Path.Combine(Path.GetDirectoryName(db), "BASE", "Lauvas");
                // The folder left by the first import is deleted, so the asserts below only pass
                // if the second import writes it again.
                Directory.Delete(team, true);
                Answering(() => Call(f, "toolStripButton2_Click", null, EventArgs.Empty), importFirstListedTeam);
                Assert.Equal("LIONS", Grid(f, "dgvSTeamInfo")["dgvSTeamInfoName", 0].Value);
                Assert.True(File.Exists(Path.Combine(team, "TeamInfo.csv")));
                Assert.True(File.Exists(Path.Combine(team, "TeamPlayers.csv")));
            }
            finally
            {
                Settings["PathToLog"] = saved;
                Settings.Save();
            }
        }
    }

    [Fact]
    public void ArchiveSettingsKeepLoginAndPassword()
    {
        // Both settings that the archive dialog may change are kept for the finally block.
        string saved = (string)Settings["PathToLog"], photo = (string)Settings["PhotoFolder"];
        using (var f = Opened(out _))
        {
            try
            {
                Answering(() => Call(f, "settingsToolStripMenuItem_Click", null, EventArgs.Empty), d =>
                {
                    Get<TextBox>(d, "path").Text = "http://127.0.0.1/arch/";
                    Get<TextBox>(d, "login").Text = "user";
                    Get<TextBox>(d, "password").Text = "secret";
                    d.DialogResult = DialogResult.OK;
                    return true;
                });
                // The form's fields take the dialog's values once OK is given.
                Assert.Equal("http://127.0.0.1/arch/", Get<string>(f, "KHLInputPath"));
                Assert.Equal("user", Get<string>(f, "KHLInputLogin"));
                Assert.Equal("secret", Get<string>(f, "KHLInputPassword"));
            }
            finally
            {
                Settings["PathToLog"] = saved;
                Settings["PhotoFolder"] = photo;
                Settings.Save();
            }
        }
    }
}
