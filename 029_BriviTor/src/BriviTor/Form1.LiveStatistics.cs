/*
 * Runs a live-statistics feed into the form on a background thread, from one of two sources. For a
 * FIBA XML log it updates the Players table in the SQLite database and reloads the grids; for a
 * KHL JSON source, fetched as a URL or file, it copies values straight into the game, team and
 * player grids and then saves. toolStripButton3 starts and stops the feed. It asks for settings
 * when the source is not an existing file, starts FIBAScope or GetKHLStat on `thrd`, and aborts
 * that thread on the next click. The workers share DoCircle as their keep-running flag and Stoped
 * to report that they have ended, and SetLed shows their state. Every UI change is marshalled
 * through Invoke. When SingleCircle is set, a worker toggles the button off itself after one pass.
 */
using Community.CsharpSqlite.SQLiteClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace BriviTor {
    public partial class Form1 : Form {

        /// <summary>
        /// Worker loop for the FIBA log. It waits for the file to change, parses it as XML, and
        /// writes each player's mapped attributes into Players. Stoped is false while it runs and
        /// true once the finally block has executed. The LED is green while waiting, red while
        /// processing and off on exit.
        /// </summary>
        private void FIBAScope() {
            Stoped = false;
            FileInfo Log;
            // dt and FSize hold the write time and length of the last processed log. With MinValue
            // and 0 the wait condition is false at once, so the first pass processes the file
            // immediately.
            DateTime dt = DateTime.MinValue;
            long FSize = 0;
            try {
                while (DoCircle) {
                    SetLed(1);
                    Log = new FileInfo(FibaLogFile);
                    int Step4 = 0;
                    // Either a new write time or a new length ends the wait. Refresh is needed
                    // because FileInfo caches these values from when it was created.
                    while (Log.LastWriteTime.Equals(dt) && Log.Length.Equals(FSize)) {
                        Step4++;
                        Step4 %= 4;
                        Thread.Sleep(500);
                        Log.Refresh();
                        // DoCircle is checked inside the wait so that clearing it ends the loop
                        // within about 500 ms, even if the file never changes.
                        if (!DoCircle) {
                            break;
                        }
                    }
                    if (!DoCircle) {
                        return;
                    }
                    // Remembering what was just read means the same file content is not processed
                    // twice.
                    dt = Log.LastWriteTime;
                    FSize = Log.Length;
                    SetLed(2);
                    // load XML
                    FileStream f = new FileStream(FibaLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    XmlDocument doc = new XmlDocument();
                    try {
                        doc.Load(f);
                    } catch (XmlException) {
                        // The log is still being written; it is read again on the next pass.
                        dt = DateTime.MinValue;
                        Thread.Sleep(500);
                        continue;
                    } finally {
                        f.Close();
                    }

                    // A new connection to _dbf is opened on each pass and closed at its end.
                    using (SqliteConnection SQLConnection = new SqliteConnection(string.Format("Version=3, uri=file:{0}", _dbf))) {
                        // Open is repeated until the connection reports the Open state.
                        do {
                            SQLConnection.Open();
                        } while (SQLConnection.State != ConnectionState.Open);


                        // get teamID
                        int[] TeamID = { 0, 0 };
                        using (SqliteCommand cmd = new SqliteCommand("SELECT [ID] FROM Teams", SQLConnection)) {
                            SqliteDataReader rs = cmd.ExecuteReader();
                            int itm = 0;
                            while (rs.Read()) {
                                if (!rs[0].Equals(DBNull.Value)) {
                                    TeamID[itm++] = (int)rs[0];
                                }
                            }
                        }

                        // Only the first BOXSCORE element is used. Without one, nothing is
                        // updated, but SetCell still reloads the grids.
                        XmlNodeList root = doc.GetElementsByTagName("BOXSCORE");
                        if (root.Count > 0) {
                            XmlNodeList team = root[0].SelectNodes("TEAM");
                            // Player
                            for (int i = 0; i <= 1; i++) {
                                foreach (XmlNode player in team[i].SelectNodes("PLAYER")) {
                                    string upd = "UPDATE Players SET ";
                                    List<string> values = new List<string>();
                                    // Player elements with an empty ID attribute are skipped. The
                                    // attribute itself must be present.
                                    if (!string.IsNullOrEmpty(player.Attributes["ID"].Value)) {
                                        foreach (XmlAttribute atr in player.Attributes) {
                                            // change maps an XML attribute name to a column name.
                                            // Only mapped attributes enter the SET list, numbered
                                            // in the order found, for example "SET colA=@p0,
                                            // colB=@p1, ". Each value is bound as a parameter.
                                            if (change.ContainsKey(atr.Name)) {
                                                upd += string.Format("{0}=@p{1}, ", change[atr.Name], values.Count);
                                                values.Add(atr.Value);
                                            }
                                        }
                                        // TrimEnd strips the trailing comma and space, so "SET
                                        // colA=@p0, " becomes "SET colA=@p0" before the WHERE
                                        // clause is appended.
                                        upd = upd.TrimEnd(" ,".ToCharArray()) + " WHERE TeamID=@team and Number=@number";
                                        using (SqliteCommand cmd = new SqliteCommand(upd, SQLConnection)) {
                                            for (int p = 0; p < values.Count; p++) {
                                                AddParameter(cmd, "@p" + p, values[p]);
                                            }
                                            // Rows are matched on team ID and shirt number, not on
                                            // the player ID from the XML.
                                            AddParameter(cmd, "@team", TeamID[i].ToString());
                                            AddParameter(cmd, "@number", player.Attributes["Number"].Value);
                                            cmd.ExecuteNonQuery();
                                        }
                                    }
                                }
                            }
                        }
                        SQLConnection.Close();
                    }
                    // SetCell reloads the database into the grids on the UI thread after each
                    // processed pass.
                    SetCell();
                    // In single-pass mode the start/stop handler is run on the UI thread. It
                    // unchecks the button and clears DoCircle, so the loop does not run again.
                    if (SingleCircle) {
                        if (InvokeRequired) {
                            Invoke(new Action(() => {
                                toolStripButton3_Click(toolStripButton3, new EventArgs());
                            }));
                        } else {
                            toolStripButton3_Click(toolStripButton3, new EventArgs());
                        }
                    }
                }
            } finally {
                SetLed(0);
                Stoped = true;
            }

        }

        /// <summary>
        /// Creates a parameter from the command and binds the value to the given name. The callers
        /// rely on this to pass values separately from the SQL text.
        /// </summary>
        private static void AddParameter(SqliteCommand cmd, string name, object value) {
            DbParameter prm = cmd.CreateParameter();
            prm.ParameterName = name;
            prm.Value = value;
            cmd.Parameters.Add(prm);
        }

        /// <summary>
        /// Worker loop for the KHL source. About once a minute it fetches the JSON with GetKHLFile.
        /// When the text is non-empty and differs from oldJson, it copies the values into the five
        /// grids and triggers a save.
        /// </summary>
        private void GetKHLStat() {
            Stoped = false;
            try {
                SetLed(1);
                while (DoCircle) {
                    SetLed(2);
                    String ss = GetKHLFile();
                    // An empty result covers both a failed download and an empty source. That
                    // case, and unchanged text, skip the update entirely.
                    if (!string.IsNullOrEmpty(ss) && !ss.Equals(oldJson, StringComparison.CurrentCulture)) {
                        oldJson = ss;
                        var root = Newtonsoft.Json.Linq.JToken.Parse(ss);
                        // The grids are filled on the UI thread.
                        Invoke(new Action(() => {

                        //GameInfo	
                        var game = root["game"];
                        // Columns follow the naming rule "dgvGameInfo_" plus a JSON field name,
                        // and the 12-character prefix is cut off. For example, column
                        // dgvGameInfo_name receives game["name"]. Only row 0 is written, and
                        // fields absent from the JSON leave their cell unchanged.
                        foreach (DataGridViewColumn clm in dgvGameInfo.Columns) {
                            if (clm.Name.StartsWith("dgvGameInfo_", StringComparison.CurrentCulture)) {
                                string field = clm.Name.Substring(12);
                                if (!(game[field] is null)) {
                                    dgvGameInfo[clm.Name, 0].Value = ((Newtonsoft.Json.Linq.JValue)game[field]).Value<string>();
                                }
                            }
                        }

                        //dgvFTeamInfo
                        var team = root["teams"]["A"];
                        foreach (DataGridViewColumn clm in dgvFTeamInfo.Columns) {
                            if (clm.Name.StartsWith("dgvFTeamInfo_", StringComparison.CurrentCulture)) {
                                string field = clm.Name.Substring(13);
                                if (!(team[field] is null)) {
                                    dgvFTeamInfo[clm.Name, 0].Value = ((Newtonsoft.Json.Linq.JValue)team[field]).Value<string>();
                                }
                            }
                        }

                        //dgvSTeamInfo
                        team = root["teams"]["B"];
                        foreach (DataGridViewColumn clm in dgvSTeamInfo.Columns) {
                            if (clm.Name.StartsWith("dgvSTeamInfo_", StringComparison.CurrentCulture)) {
                                string field = clm.Name.Substring(13);
                                if (!(team[field] is null)) {
                                    dgvSTeamInfo[clm.Name, 0].Value = ((Newtonsoft.Json.Linq.JValue)team[field]).Value<string>();
                                }
                            }
                        }

                        //dgvFTeamPlayers
                        var player = root["players"]["A"];
                        foreach (DataGridViewRow rw in dgvFTeamPlayers.Rows) {
                            string number = rw.Cells["dgvFTeamPlayersNumber"].Value.ToString();
                            Newtonsoft.Json.Linq.JToken jT = player[rw.Cells["dgvFTeamPlayersNumber"].Value.ToString()];
                            if (!(jT is null)) {
                                rw.Cells["dgvFTeamPlayers_json"].Value = "1";
                                foreach (DataGridViewColumn clm in dgvFTeamPlayers.Columns) {
                                    if (clm.Name.StartsWith("dgvFTeamPlayers_", StringComparison.CurrentCulture)) {
                                        string field = clm.Name.Substring(16);
                                        if (!(jT[field] is null)) {
                                            rw.Cells[clm.Name].Value = ((Newtonsoft.Json.Linq.JValue)jT[field]).Value<string>();
                                        }
                                    }
                                }
                            }
                        }

                        //dgvSTeamPlayers
                        player = root["players"]["B"];
                        foreach (DataGridViewRow rw in dgvSTeamPlayers.Rows) {
                            string number = rw.Cells["dgvSTeamPlayersNumber"].Value.ToString();
                            Newtonsoft.Json.Linq.JToken jT = player[rw.Cells["dgvSTeamPlayersNumber"].Value.ToString()];
                            if (!(jT is null)) {
                                rw.Cells["dgvSTeamPlayers_json"].Value = "1";
                                foreach (DataGridViewColumn clm in dgvSTeamPlayers.Columns) {
                                    if (clm.Name.StartsWith("dgvSTeamPlayers_", StringComparison.CurrentCulture)) {
                                        string field = clm.Name.Substring(16);
                                        if (!(jT[field] is null)) {
                                            rw.Cells[clm.Name].Value = ((Newtonsoft.Json.Linq.JValue)jT[field]).Value<string>();
                                        }
                                    }
                                }
                            }
                        }
                        }));
                        // The save handler runs on the UI thread after the grids are filled, and
                        // only when new JSON arrived.
                        if (InvokeRequired) {
                            Invoke(new Action(() => {
                                saveToolStripMenuItem_Click(saveToolStripButton, new EventArgs());
                            }));
                        } else {
                            saveToolStripMenuItem_Click(saveToolStripButton, new EventArgs());
                        }
                    }
                    // Green marks the idle wait between fetches.
                    SetLed(1);
                    if (SingleCircle) {
                        if (InvokeRequired) {
                            Invoke(new Action(() => {
                                toolStripButton3_Click(toolStripButton3, new EventArgs());
                            }));
                        } else {
                            toolStripButton3_Click(toolStripButton3, new EventArgs());
                        }
                    } else {
                        // DoCircle is not checked during this one-minute sleep. Stopping within
                        // that time relies on the click handler aborting the thread.
                        Thread.Sleep(60000);
                    }
                }
            } finally {
                SetLed(0);
                Stoped = true;
            }

        }

        /// <summary>
        /// Flips DoCircle and the button's checked state together. For FIBA, a missing log file
        /// opens SettingFIBA, which may also trigger LoadInfoFromLog. If the file still does not
        /// exist, both flags are flipped back and no thread starts. For KHL, File.Exists is false
        /// for an http address, so the settings dialog appears on every start in that case.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e) {
            DoCircle = toolStripButton3.Checked = !toolStripButton3.Checked;
            if (DoCircle) {
                if (IsFIBA) {
                    if (!File.Exists(FibaLogFile)) {
                        using (SettingFIBA frm = new SettingFIBA()) {
                            frm.FileName = FibaLogFile;
                            frm.Single = SingleCircle;
                            frm.LoadFromFile = false;
                            if (frm.ShowDialog(this) == DialogResult.OK) {
                                FibaLogFile = frm.FileName;
                                SingleCircle = frm.Single;
                                if (frm.LoadFromFile) {
                                    LoadInfoFromLog();
                                }
                            }
                        }
                    }
                    if (File.Exists(FibaLogFile)) {
                        thrd = new Thread(FIBAScope);
                        thrd.Start();
                    } else {
                        // The second flip restores the unchecked state that was set at the top of
                        // the handler.
                        DoCircle = toolStripButton3.Checked = !toolStripButton3.Checked;
                    }
                } else {// KHLStatlog
                    if (!File.Exists(KHLStatFile)) {
                        using (SettingKHLStat frm = new SettingKHLStat()) {
                            frm.URI = KHLStatFile;
                            frm.Login = KHLStatLogin;
                            frm.Password = KHLStatPassword;
                            frm.Single = SingleCircle;
                            frm.ClearStat = ClearStat;
                            if (frm.ShowDialog(this) == DialogResult.OK) {
                                KHLStatFile = frm.URI;
                                KHLStatLogin = frm.Login;
                                KHLStatPassword = frm.Password;
                                SingleCircle = frm.Single;
                                ClearStat = frm.ClearStat;
                            }
                        }
                    }
                    if (KHLStatFile.StartsWith("file:///", StringComparison.CurrentCultureIgnoreCase)) {
                        string FileName = KHLStatFile.Substring(8);
                    }
                    // Clears every cell whose column name starts with the grid name plus "_" in
                    // both player grids and in row 0 of both team grids; dgvGameInfo is not
                    // cleared. Each player row's _json cell is set to "0", so rows missing from
                    // the next JSON stay marked "0".
                    if (ClearStat) {
                        foreach (DataGridViewRow rw in dgvFTeamPlayers.Rows) {
                            foreach (DataGridViewColumn clm in rw.DataGridView.Columns) {
                                if (clm.Name.StartsWith(clm.DataGridView.Name + "_", StringComparison.CurrentCulture)) {
                                    rw.Cells[clm.Name].Value = null;
                                }
                            }
                            rw.Cells[rw.DataGridView.Name + "_json"].Value = "0";
                        }
                        foreach (DataGridViewRow rw in dgvSTeamPlayers.Rows) {
                            foreach (DataGridViewColumn clm in rw.DataGridView.Columns) {
                                if (clm.Name.StartsWith(clm.DataGridView.Name + "_", StringComparison.CurrentCulture)) {
                                    rw.Cells[clm.Name].Value = null;
                                }
                            }
                            rw.Cells[rw.DataGridView.Name + "_json"].Value = "0";
                        }
                        foreach (DataGridViewColumn clm in dgvFTeamInfo.Columns) {
                            if (clm.Name.StartsWith(clm.DataGridView.Name + "_", StringComparison.CurrentCulture)) {
                                clm.DataGridView[clm.Name, 0].Value = null;
                            }
                        }
                        foreach (DataGridViewColumn clm in dgvSTeamInfo.Columns) {
                            if (clm.Name.StartsWith(clm.DataGridView.Name + "_", StringComparison.CurrentCulture)) {
                                clm.DataGridView[clm.Name, 0].Value = null;
                            }
                        }
                    }
                    // The KHL worker starts without checking the source. A failed fetch only
                    // yields empty text, which the worker skips.
                    thrd = new Thread(GetKHLStat);
                    thrd.Start();
                }
            } else {
                // Stopping aborts the worker. Its finally block still turns the LED off and sets
                // Stoped.
                if (thrd != null) {
                    thrd.Abort();
                }
            }
        }

        /// <summary>
        /// Opens the JSON import dialog on the current database, the configured log and photo
        /// paths, and the five grids. Changed is set to whether the dialog returned OK, so a cancel
        /// sets it to false.
        /// </summary>
        private void toolStripButton5_Click(object sender, EventArgs e) {
            using (ImportJson frm = new ImportJson("", _dbf, Properties.Settings.Default.PathToLog, Properties.Settings.Default.PhotoFolder,
                "", "",
                dgvGameInfo, dgvFTeamInfo, dgvSTeamInfo, dgvFTeamPlayers, dgvSTeamPlayers)) {
                Changed = frm.ShowDialog(this) == DialogResult.OK;
            }
        }

        private string GetKHLFile() {
            string statlog = string.Empty;
            using (WebClient wClient = new WebClient()) {
                if (KHLStatFile.StartsWith("file:///", StringComparison.CurrentCultureIgnoreCase)) {
                    wClient.Credentials = CredentialCache.DefaultCredentials;
                } else {
                    wClient.Credentials = new NetworkCredential(KHLStatLogin, KHLStatPassword);
                }
                try {
                    statlog = wClient.DownloadString(KHLStatFile);
                } catch {
                    statlog = string.Empty;
                }
            }
            return statlog;
        }

        /// <summary>
        /// Reloads the database at dbfile into the form.
        /// </summary>
        private void toolStripButton6_Click(object sender, EventArgs e) {
            OpenDB(dbfile);
        }

        private void Form1_DpiChanged(object sender, DpiChangedEventArgs e) {
        }

        private void ResizeDG() {
        }

        private void dgvGameInfo_DpiChangedAfterParent(object sender, EventArgs e) {
            ResizeDG();
        }

        /// <summary>
        /// Edits the source settings without starting the feed. In the FIBA branch, LoadInfoFromLog
        /// runs after the dialog whether it was confirmed or cancelled, and regardless of
        /// LoadFromFile.
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e) {
            if (IsFIBA) {
                using (SettingFIBA frm = new SettingFIBA()) {
                    frm.FileName = FibaLogFile;
                    frm.Single = SingleCircle;
                    frm.LoadFromFile = false;
                    if (frm.ShowDialog(this) == DialogResult.OK) {
                        FibaLogFile = frm.FileName;
                        SingleCircle = frm.Single;
                    }
                }
                LoadInfoFromLog();
            } else {// KHLStatlog
                using (SettingKHLStat frm = new SettingKHLStat()) {
                    frm.URI = KHLStatFile;
                    frm.Login = KHLStatLogin;
                    frm.Password = KHLStatPassword;
                    frm.Single = SingleCircle;
                    frm.ClearStat = ClearStat;
                    if (frm.ShowDialog(this) == DialogResult.OK) {
                        KHLStatFile = frm.URI;
                        KHLStatLogin = frm.Login;
                        KHLStatPassword = frm.Password;
                        SingleCircle = frm.Single;
                        ClearStat = frm.ClearStat;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads dgvGameEvent from CSV\GameEvent.csv next to dbfile, then drops and recreates the
        /// GameEvent table, leaving it empty. If the CSV read failed, the table's existing CREATE
        /// statement is reused. Otherwise the statement is built from the grid columns, with
        /// HeaderText as the column name and Tag as its type. All errors are swallowed.
        /// </summary>
        private void resetTimeInfoToolStripMenuItem_Click(object sender, EventArgs e) {
            try {
                bool res = ReadCSV(Path.Combine(Path.GetDirectoryName(dbfile), "CSV\\GameEvent.csv"), dgvGameEvent);
                if (File.Exists(dbfile)) {
                    string tbl = "";
                    using (SqliteConnection SQLConnection = new SqliteConnection(string.Format("Version=3, uri=file:{0}", dbfile))) {
                        // Up to five open attempts are made, 233 ms apart, stopping at the first
                        // one that reports Open.
                        for (int i = 0; i < 5; i++) {
                            if (i > 0) {
                                Thread.Sleep(233);
                            }
                            SQLConnection.Open();
                            if (SQLConnection.State == ConnectionState.Open) {
                                break;
                            }
                        }
                        // The existing definition is read from sqlite_master before the DROP,
                        // which would otherwise remove it.
                        if (!res) {
                            using (SqliteCommand cmd = SQLConnection.CreateCommand()) {
                                try {
                                    cmd.CommandText = "SELECT sql FROM sqlite_master WHERE type=\"table\" and name=\"GameEvent\"";
                                    tbl = cmd.ExecuteScalar().ToString();
                                } catch {
                                    tbl = "";
                                }
                            }
                        }
                        using (SqliteCommand cmd = SQLConnection.CreateCommand()) {
                            cmd.CommandText = "DROP TABLE GameEvent";
                            // A failing DROP, for example when the table does not exist yet, is
                            // ignored so that the CREATE still runs.
                            try { cmd.ExecuteNonQuery(); } catch { };
                            if (string.IsNullOrEmpty(tbl)) {
                                string s = "CREATE TABLE GameEvent (";
                                foreach (DataGridViewColumn clm in dgvGameEvent.Columns) {
                                    // For example, headers Time and Team with tags TEXT and
                                    // INTEGER give "CREATE TABLE GameEvent (Time TEXT, Team
                                    // INTEGER)" once the trailing ", " is trimmed.
                                    s += clm.HeaderText + " " + clm.Tag.ToString() + ", ";
                                }
                                cmd.CommandText = s.TrimEnd(", ".ToCharArray()) + ")";
                            } else {
                                cmd.CommandText = tbl;
                            }
                            cmd.ExecuteNonQuery();
                        }
                        SQLConnection.Close();
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// Rebuilds Teams and Players from the first MATCHINFO element of the FIBA log, deleting
        /// all existing rows first, then reloads the grids. Nothing happens if the log file does
        /// not exist.
        /// </summary>
        private void LoadInfoFromLog() {

            // load XML
            XmlDocument doc = new XmlDocument();
            if (File.Exists(FibaLogFile)) {
                FileStream f = new FileStream(FibaLogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                doc.Load(f);
                f.Close();

                using (SqliteConnection SQLConnection = new SqliteConnection(string.Format("Version=3, uri=file:{0}", _dbf))) {
                    do {
                        SQLConnection.Open();
                    } while (SQLConnection.State != ConnectionState.Open);

                    using (SqliteCommand cmd = new SqliteCommand("DELETE FROM Players", SQLConnection)) {
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "DELETE FROM Teams";
                        cmd.ExecuteNonQuery();
                        XmlNodeList matchInfo = doc.GetElementsByTagName("MATCHINFO");
                        if (matchInfo.Count > 0) {
                            XmlNodeList team = matchInfo[0].SelectNodes("TEAM");
                            // Teams get IDs 0 and 1 in the order of their TEAM elements. A failed
                            // insert shows the error and the SQL text, and the loop continues.
                            for (int i = 0; i <= 1; i++) {
                                try {
                                    cmd.Parameters.Clear();
                                    cmd.CommandText = "INSERT INTO Teams ([ID], Name, ShortName, CoachName) VALUES (@id, @name, @shortName, @coach)";
                                    AddParameter(cmd, "@id", i);
                                    AddParameter(cmd, "@name", team[i].Attributes["Name"].Value);
                                    AddParameter(cmd, "@shortName", team[i].Attributes["Shortname"].Value);
                                    AddParameter(cmd, "@coach", team[i].Attributes["Coach"].Value);
                                    cmd.ExecuteNonQuery();
                                } catch (Exception ex) {
                                    MessageBox.Show(ex.Message + "\r\n" + cmd.CommandText);
                                }
                                int TeamID = i;
                                foreach (XmlNode player in team[i].SelectNodes("PLAYER")) {
                                    if (!string.IsNullOrEmpty(player.Attributes["ID"].Value)) {
                                        try {
                                            cmd.Parameters.Clear();
                                            cmd.CommandText = "INSERT INTO Players ([ID], TeamID, Number, FirstName, ShortName) VALUES(@id, @teamId, @number, @firstName, @shortName)";
                                            // The player ID combines team and shirt number: team 1
                                            // with number 7 gives (1+1)*10000+7 = 20007. A
                                            // non-numeric Number throws inside the try block and
                                            // is reported by the message box.
                                            AddParameter(cmd, "@id", (TeamID + 1) * 10000 + Convert.ToInt32(player.Attributes["Number"].Value));
                                            AddParameter(cmd, "@teamId", TeamID);
                                            AddParameter(cmd, "@number", player.Attributes["Number"].Value);
                                            AddParameter(cmd, "@firstName", player.Attributes["Name"].Value);
                                            AddParameter(cmd, "@shortName", player.Attributes["Surname"].Value);
                                            cmd.ExecuteNonQuery();
                                        } catch (Exception ex) {
                                            MessageBox.Show(ex.Message + "\r\n" + cmd.CommandText);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    SQLConnection.Close();
                    OpenDB(_dbf);
                }
            }
        }

        /// <summary>
        /// Marshals itself onto the UI thread, then reloads _dbf into the grids.
        /// </summary>
        private void SetCell() {
            if (InvokeRequired) {
                Invoke(new Action(SetCell));
                return;
            }
            OpenDB(_dbf);
        }

        /// <summary>
        /// Marshals to the UI thread and sets the status LED: 0 is off, 1 is green, and any other
        /// value is red. Refresh repaints at once, because the caller may block straight
        /// afterwards.
        /// </summary>
        private void SetLed(int led) {
            if (InvokeRequired) {
                Invoke(new Action<int>(SetLed), led);
                return;
            }
            Image img;
            switch (led) {
                case 1:
                    img = Properties.Resources.ledgreen;
                    break;
                case 0:
                    img = Properties.Resources.ledoff;
                    break;
                default:
                    img = Properties.Resources.ledred;
                    break;
            }
            toolStripStatusLabel3.Image = img;
            Refresh();
        }

        /// <summary>
        /// Disposes the designer's component container when called with disposing true, then lets
        /// the base form dispose itself.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
