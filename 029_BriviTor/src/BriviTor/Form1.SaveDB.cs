/*
 * Saves the edited game into an SQLite file, and handles the Save, Save As and Open menu items and
 * the add and remove player buttons. SaveDB builds a complete new database in a sibling temp file,
 * path + ".$$$". It copies the GameEvent schema and rows from the file named by _olddbf and
 * creates GameInfo, Teams and Players from the grids' columns and cells. It then replaces the
 * target file with the temp file and records the path in the registry. The save handlers update
 * dbfile and Changed only when SaveDB returns true. The player grids keep an order number in
 * column 2: the add and remove handlers maintain it, and SaveDB uses it to decide the order in
 * which player rows are written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Community.CsharpSqlite.SQLiteClient;

using Newtonsoft.Json;

using BriviTor.Properties;

using SLRegServiceLib;

namespace BriviTor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns true only when the temp database was fully built, the old file at path was
        /// removed and the temp file was moved into its place. Every failure is shown in a message
        /// box and returns false, and callers rely on this result to decide whether to clear the
        /// Changed flag.
        /// </summary>
        private bool SaveDB(string path)
        {
            try
            {
                // Creates the target folder first so that both the CSV folder and the temp
                // database file below can be written there.
                if (Directory.Exists(Path.GetDirectoryName(path)) == false) Directory.CreateDirectory(Path.GetDirectoryName(path));

                // A CSV folder beside the database holds support files. It is seeded only when it
                // does not exist yet, so files already in it are never overwritten.
                var csvPath = Path.Combine(Path.GetDirectoryName(path), "CSV");
                if (Directory.Exists(csvPath) == false)
                {
                    Directory.CreateDirectory(csvPath);

                    // The source is the CSV folder beside the currently open database. With no
                    // open database cp is empty, which Directory.Exists rejects, so the
                    // executable's own folder is used instead.
                    var cp = string.IsNullOrEmpty(this.dbfile) ? "" : Path.Combine(Path.GetDirectoryName(this.dbfile), "CSV");
                    if (!Directory.Exists(cp)) cp = Path.GetDirectoryName(Application.ExecutablePath);

                    foreach (var file in Directory.GetFiles(cp, "*.csv"))
                    {
                        // File.Copy without overwrite cannot collide here because csvPath was just
                        // created and is empty.
                        File.Copy(file, Path.Combine(csvPath, Path.GetFileName(file)));
                    }
                    // The two SQL script files are copied only if they are present in the source
                    // folder; their absence is not an error.
                    if (File.Exists(Path.Combine(cp, "PlayersAppend.sql")))
                    {
                        File.Copy(Path.Combine(cp, "PlayersAppend.sql"), Path.Combine(csvPath, "PlayersAppend.sql"));
                    }
                    if (File.Exists(Path.Combine(cp, "TeamAppend.sql")))
                    {
                        File.Copy(Path.Combine(cp, "TeamAppend.sql"), Path.Combine(csvPath, "TeamAppend.sql"));
                    }
                }

                // This state carries the old GameEvent table into the new one. tableScript holds
                // its CREATE statement, dcs its rows keyed by ID, insertScript the parameter list,
                // types each column's parameter name and upper-cased declared type, count the
                // column count, and ed whether the read succeeded.
                string tableScript = "";
                var dcs = new Dictionary<int, object[]>();
                string insertScript = "";
                string[,] types = null;
                bool ed = true;
                int count = 0;

                // op and np are the old and new database folders. When no database is open, op is
                // empty and so differs from any non-empty np, and the image paths get rewritten.
                var op = string.IsNullOrEmpty(this.dbfile) ? "" : Path.GetDirectoryName(this.dbfile);
                var np = Path.GetDirectoryName(path);

                if (!op.Equals(np, StringComparison.CurrentCultureIgnoreCase))
                {
                    //ここでイメージのパスが変更になったので、イメージパスを変更する
                    this.DgvChangePath(this.dgvGameEvent, op, np);
                    this.DgvChangePath(this.dgvGameInfo, op, np);
                    this.DgvChangePath(this.dgvFTeamInfo, op, np);
                    this.DgvChangePath(this.dgvSTeamInfo, op, np);
                    this.DgvChangePath(this.dgvFTeamPlayers, op, np);
                    this.DgvChangePath(this.dgvSTeamPlayers, op, np);
                }

                // GameEvent rows are never taken from dgvGameEvent; they are copied from the
                // previous database file named by _olddbf. When that file is missing, the new
                // GameEvent table is created empty.
                if (File.Exists(this._olddbf))
                {
                    using (var oldcon = new SqliteConnection("Version=3, uri=file:" + this._olddbf))
                    {
                        oldcon.Open();

                        using (var cmd = oldcon.CreateCommand())
                        {
                            SqliteDataReader reader = null;
                            try
                            {
                                // Reads the exact CREATE TABLE statement of the old GameEvent
                                // table so that the new file gets the same columns and declared
                                // types.
                                cmd.CommandText = "SELECT sql FROM sqlite_master WHERE type=\"table\" and name=\"GameEvent\"";
                                tableScript = cmd.ExecuteScalar().ToString();

                                cmd.CommandText = "SELECT * FROM GameEvent ORDER BY ID";
                                reader = cmd.ExecuteReader();

                                // types[i,0] holds the parameter name, such as @ID, and types[i,1]
                                // the declared type in upper case; index always equals i in this
                                // loop.
                                types = new string[reader.FieldCount, 2];
                                count = reader.FieldCount;
                                for (int i = 0, index = 0; i < reader.FieldCount; i++)
                                {
                                    types[index, 0] = "@" + reader.GetName(i);
                                    types[index++, 1] = reader.GetDataTypeName(i).ToUpper(Application.CurrentCulture);

                                    insertScript += "@" + reader.GetName(i) + ", ";
                                }
                                // TrimEnd with the characters ',' and ' ' strips the trailing
                                // separator, so "@ID, @Note, " becomes "@ID, @Note".
                                insertScript = insertScript.TrimEnd(", ".ToCharArray());
                            }
                            catch
                            {
                                // Any failure while reading the schema or opening the reader
                                // leaves the GameEvent copy out entirely, because the empty
                                // insertScript later skips the insert step.
                                ed = false;
                                insertScript = string.Empty;
                            }

                            if (ed)
                            {
                                // This is a positional INSERT. The parameter order matches the old
                                // table's column order because both come from the same reader.
                                insertScript = "INSERT INTO GameEvent VALUES (" + insertScript + ")";

                                while (reader.Read())
                                {
                                    var vs = new object[reader.FieldCount];
                                    reader.GetValues(vs);
                                    // Rows are keyed by their ID value. A repeated ID makes Add
                                    // throw, which reaches the outer catch and fails the whole
                                    // save.
                                    dcs.Add((int)reader["ID"], vs);
                                }
                            }
                        }

                        oldcon.Close();
                    }

                }

                // Everything is written into path + ".$$$" first, and the real file at path is
                // touched only after every table is built. A failure before the final delete
                // therefore leaves the previous database in place.
                using (var conn = new SqliteConnection("Version=3, uri=file:" + path + ".$$$"))
                {
                    // Tries to open up to five times, pausing 233 ms between attempts. An
                    // exception from Open is not caught here and ends the save through the outer
                    // catch.
                    for (int retry = 0; retry < 5; retry++)
                    {
                        if (retry > 0) Thread.Sleep(233);
                        conn.Open();
                        if (conn.State == ConnectionState.Open) break;
                    }


                    string script = "";
                    try
                    {
                        var teamInsertScript = "INSERT INTO Teams VALUES (@id, ";
                        var playerInsertScript = "INSERT INTO Players VALUES (@id, @teamid, ";
                        using (var cmd = conn.CreateCommand())
                        {
                            // Each table is dropped before it is created, so creation works
                            // whether or not the temp file already holds that table. A drop of a
                            // missing table throws and is ignored, and the save continues.
                            cmd.CommandText = script = "DROP TABLE GameEvent";
                            try
                            {
                                cmd.ExecuteNonQuery();
                                script = "";
                            }
                            catch (Exception cmdexp)
                            {
                                script += "\r\n" + cmdexp.Message;
                            }
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            // With no schema from the old file, the CREATE statement is assembled
                            // from dgvGameEvent. Each column's HeaderText is the column name and
                            // its Tag, formatted as text, is the type, e.g. "CREATE TABLE
                            // GameEvent (ID INTEGER, Time TEXT)".
                            if (string.IsNullOrEmpty(tableScript))
                            {
                                string tableobj = "";
                                foreach (DataGridViewColumn column in this.dgvGameEvent.Columns)
                                {
                                    tableobj += string.Format("{0} {1}, ", column.HeaderText, column.Tag);
                                }
                                cmd.CommandText = "CREATE TABLE GameEvent (" + tableobj.TrimEnd(", ".ToCharArray()) + ")";
                            }
                            else
                            {
                                cmd.CommandText = tableScript;
                            }
                            // A failed CREATE is recorded in script instead of aborting the save,
                            // so the remaining tables are still written.
                            try
                            {
                                cmd.ExecuteNonQuery();
                                script = "";
                            }
                            catch (Exception cmdexp)
                            {
                                script += "\r\n" + cmdexp.Message;
                            }
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            // Copies the old GameEvent rows only when the schema read succeeded
                            // and at least one row was found.
                            if (!string.IsNullOrEmpty(insertScript) && dcs.Count > 0)
                            {
                                cmd.CommandText = script = insertScript;
                                for (int i = 0; i < count; i++)
                                {
                                    // Only columns declared exactly INTEGER bind as Int64; every
                                    // other declared type, including INT or BIGINT, binds as
                                    // String.
                                    cmd.Parameters.Add(new SqliteParameter(types[i, 0], types[i, 1] == "INTEGER" ? DbType.Int64 : DbType.String));
                                }

                                // The parameters are created once and only their values change per
                                // row. Values are assigned by column position, matching the
                                // positional INSERT.
                                foreach (int key in dcs.Keys)
                                {
                                    for (int i = 0; i < count; i++)
                                    {
                                        cmd.Parameters[types[i, 0]].Value = dcs[key][i];
                                    }

                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            // GameInfo always gets the fixed key/value schema below. Unlike the
                            // drop, a failing CREATE here is not caught locally; it aborts the
                            // save through the catch at the end, which deletes the temp file.
                            cmd.CommandText = "DROP TABLE GameInfo";
                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch
                            {

                            }
                            cmd.CommandText = "CREATE TABLE GameInfo (ID INTEGER PRIMARY KEY,Key VARCHAR(100),Value VARCHAR(100))";
                            cmd.ExecuteNonQuery();
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "DROP TABLE Teams";
                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch
                            {

                            }
                        }
                        using (var cmd = conn.CreateCommand())
                        {
                            // Teams columns come only from dgvFTeamInfo, and both teams are later
                            // inserted into this one table. Only columns whose Tag is a visible
                            // TypeOfColumn are included, typed INTEGER when CsvType is "i" and
                            // VARCHAR(100) otherwise.
                            script = "CREATE TABLE Teams (ID INTEGER PRIMARY KEY, ";
                            foreach (DataGridViewColumn column in dgvFTeamInfo.Columns)
                            {
                                if (column.Tag != null &&
                                    column.Tag.GetType().Equals(typeof(TypeOfColumn)) &&
                                    ((TypeOfColumn)column.Tag).Visible)
                                {
                                    script += ((TypeOfColumn)column.Tag).Name + " " + (((TypeOfColumn)column.Tag).CsvType == "i" ? "INTEGER" : "VARCHAR(100)");

                                    // A column whose Sourcer is !CLC! becomes a stored generated
                                    // column computed from Formula. It is left out of the INSERT
                                    // parameter list because SQLite computes that value itself.
                                    if (((TypeOfColumn)column.Tag).Sourcer.Equals("!CLC!", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // Calculate from others
                                        script += " GENERATED ALWAYS AS (" + ((TypeOfColumn)column.Tag).Formula + ") STORED";
                                    }
                                    else
                                    {
                                        teamInsertScript += "@" + ((TypeOfColumn)column.Tag).Name + ", ";
                                    }
                                    script += ", ";
                                }
                            }
                            // For example, visible columns Name (text), Wins ("i") and Pts (!CLC!)
                            // give "INSERT INTO Teams VALUES (@id, @Name, @Wins)". The trim
                            // removes the final ", " before ")" is appended.
                            teamInsertScript = teamInsertScript.TrimEnd(", ".ToCharArray()) + ")";

                            cmd.CommandText = script.TrimEnd(", ".ToCharArray()) + ")";
                            cmd.ExecuteNonQuery();
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            if (dgvFTeamInfo.Tag != null &&
                                dgvFTeamInfo.Tag.GetType().Equals(typeof(string)) &&
                                !string.IsNullOrEmpty((string)dgvFTeamInfo.Tag))
                            {
                                // A non-empty string in the grid's Tag is run as extra SQL right
                                // after the Teams table exists; any error from it is ignored.
                                cmd.CommandText = (string)dgvFTeamInfo.Tag;
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                }
                                catch
                                {

                                }
                            }
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "DROP TABLE Players";
                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch
                            {

                            }
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            // Players also takes its columns only from the first team's grid, and
                            // a player is identified by ID together with TeamID. Each column entry
                            // already ends with ", ", so the key clause can be appended directly.
                            script = "CREATE TABLE Players (ID INTEGER, TeamID INTEGER, ";
                            foreach (DataGridViewColumn column in dgvFTeamPlayers.Columns)
                            {
                                if (column.Tag != null &&
                                    column.Tag.GetType().Equals(typeof(TypeOfColumn)) &&
                                    ((TypeOfColumn)column.Tag).Visible)
                                {
                                    script += ((TypeOfColumn)column.Tag).Name + " " + (((TypeOfColumn)column.Tag).CsvType == "i" ? "INTETGER" : "VARCHAR(100)") + ", ";

                                    playerInsertScript += "@" + ((TypeOfColumn)column.Tag).Name + ", ";
                                }
                            }
                            // Removes the trailing ", ". With no visible columns the text becomes
                            // "INSERT INTO Players VALUES (@id, @teamid)".
                            playerInsertScript = playerInsertScript.Substring(0, playerInsertScript.Length - 2) + ")";

                            cmd.CommandText = script + " PRIMARY KEY (ID, TeamID))";
                            cmd.ExecuteNonQuery();
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            // Indexes TeamID so that one team's players can be looked up without
                            // scanning the whole table.
                            cmd.CommandText = "CREATE INDEX pl_team ON Players(TeamID);";
                            cmd.ExecuteNonQuery();
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            if (dgvFTeamPlayers.Tag != null &&
                                dgvFTeamPlayers.Tag.GetType().Equals(typeof(string)) &&
                                !string.IsNullOrEmpty((string)dgvFTeamPlayers.Tag))
                            {
                                cmd.CommandText = (string)dgvFTeamPlayers.Tag;
                                try
                                {
                                    cmd.ExecuteNonQuery();
                                }
                                catch
                                {

                                }
                            }
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            // Each GameInfo row is one key/value pair. The key is a column's
                            // TypeOfColumn.Name and the value is that column's cell in row 0,
                            // stored as text, with null becoming an empty string. Every column Tag
                            // in dgvGameInfo and dgvTrans must be a TypeOfColumn, or the cast
                            // throws and the save fails.
                            cmd.CommandText = "INSERT INTO GameInfo VALUES (@id, @key, @value)";
                            cmd.Parameters.Add(new SqliteParameter("@id", DbType.Int64));
                            cmd.Parameters.Add(new SqliteParameter("@key", DbType.String));
                            cmd.Parameters.Add(new SqliteParameter("@value", DbType.String));

                            // IDs continue across both grids: 3 game-info columns get IDs 0 to 2,
                            // and 2 dgvTrans columns then get 3 and 4.
                            int id = 0;
                            for (int i = 0; i < dgvGameInfo.Columns.Count; i++)
                            {
                                cmd.Parameters["@id"].Value = id++;
                                cmd.Parameters["@key"].Value = ((TypeOfColumn)dgvGameInfo.Columns[i].Tag).Name;
                                cmd.Parameters["@value"].Value = dgvGameInfo[i, 0].Value == null ? "" : dgvGameInfo[i, 0].Value.ToString();
                                cmd.ExecuteNonQuery();
                            }

                            for (int i = 0; i < dgvTrans.Columns.Count; i++)
                            {
                                cmd.Parameters["@id"].Value = id++;
                                cmd.Parameters["@key"].Value = ((TypeOfColumn)dgvTrans.Columns[i].Tag).Name;
                                cmd.Parameters["@value"].Value = dgvTrans[i, 0].Value == null ? "" : dgvTrans[i, 0].Value.ToString();
                                cmd.ExecuteNonQuery();
                            }
                        }

                        // One command inserts both teams. Parameters are created while binding the
                        // first team and only reassigned for the second, so the second grid's
                        // values are looked up by the first grid's names and need columns with the
                        // same Names.
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = teamInsertScript;
                            cmd.Parameters.Add(new SqliteParameter("@id", DbType.Int64));
                            // Column 0 of row 0 holds the team ID; GetLong turns an empty or
                            // unreadable cell into 0.
                            cmd.Parameters["@id"].Value = GetLong(dgvFTeamInfo[0, 0].Value);

                            for (int i = 1; i < dgvFTeamInfo.Columns.Count; i++)
                            {
                                cmd.Parameters.Add(new SqliteParameter("@" + ((TypeOfColumn)dgvFTeamInfo.Columns[i].Tag).Name,
                                    ((TypeOfColumn)dgvFTeamInfo.Columns[i].Tag).CsvType == "i" ? DbType.Int64 : DbType.String));
                                // A null cell becomes 0 for an "i" column and an empty string
                                // otherwise.
                                cmd.Parameters["@" + ((TypeOfColumn)dgvFTeamInfo.Columns[i].Tag).Name].Value = dgvFTeamInfo[i, 0].Value == null ? ((TypeOfColumn)dgvFTeamInfo.Columns[i].Tag).CsvType == "i" ? (object)0 : "" : dgvFTeamInfo[i, 0].Value;
                            }
                            cmd.ExecuteNonQuery();

                            cmd.Parameters["@id"].Value = GetLong(dgvSTeamInfo[0, 0].Value);

                            for (int i = 1; i < dgvSTeamInfo.Columns.Count; i++)
                            {
                                cmd.Parameters["@" + ((TypeOfColumn)dgvSTeamInfo.Columns[i].Tag).Name].Value = dgvSTeamInfo[i, 0].Value == null ? ((TypeOfColumn)dgvSTeamInfo.Columns[i].Tag).CsvType == "i" ? (object)0 : "" : dgvSTeamInfo[i, 0].Value;
                            }
                            cmd.ExecuteNonQuery();
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = playerInsertScript;
                            cmd.Parameters.Add(new SqliteParameter("@id", DbType.Int64));
                            cmd.Parameters.Add(new SqliteParameter("@teamid", DbType.Int64));

                            // All first-team players are bound to the first team's ID. @teamid is
                            // switched to the second team's ID before that team's players are
                            // written.
                            cmd.Parameters["@teamid"].Value = GetLong(dgvFTeamInfo[0, 0].Value);

                            for (int i = 2; i < this.dgvFTeamPlayers.Columns.Count; i++)
                            {
                                cmd.Parameters.Add(new SqliteParameter("@" + ((TypeOfColumn)dgvFTeamPlayers.Columns[i].Tag).Name, ((TypeOfColumn)dgvFTeamPlayers.Columns[i].Tag).CsvType == "i" ? DbType.Int64 : DbType.String));
                            }
                            // Rows are written in the order given by column 2, not by their
                            // position in the grid. For each number from 1 to RowCount, the first
                            // row carrying that number is found. With order values 2, 1, 3 the
                            // second displayed row is written first, and a row whose number is
                            // outside that range is not written.
                            for (long l = 1; l <= dgvFTeamPlayers.RowCount; l++)
                            {
                                DataGridViewRow rw = null;
                                for (int i = 0; i < this.dgvFTeamPlayers.RowCount; i++)
                                {
                                    if (GetLong(this.dgvFTeamPlayers[2, i].Value) == l)
                                    {
                                        rw = this.dgvFTeamPlayers.Rows[i];
                                        break;
                                    }
                                }
                                // Only rows visible in the first team's grid are written.
                                if (rw != null && rw.Visible)
                                {
                                    // Column 0 is the player ID, bound as stored; columns 3 onward
                                    // fill the remaining named parameters.
                                    cmd.Parameters["@id"].Value = rw.Cells[0].Value;

                                    for (int i = 3; i < this.dgvFTeamPlayers.Columns.Count; i++)
                                    {
                                        cmd.Parameters["@" + ((TypeOfColumn)dgvFTeamPlayers.Columns[i].Tag).Name].Value = rw.Cells[i].Value == null ? ((TypeOfColumn)dgvFTeamPlayers.Columns[i].Tag).CsvType == "i" ? (object)0 : "" : rw.Cells[i].Value;
                                    }

                                    cmd.ExecuteNonQuery();
                                }
                            }

                            cmd.Parameters["@teamid"].Value = GetLong(dgvSTeamInfo[0, 0].Value);

                            for (long l = 1; l <= dgvSTeamPlayers.RowCount; l++)
                            {
                                DataGridViewRow rw = null;
                                for (int i = 0; i < this.dgvSTeamPlayers.RowCount; i++)
                                {
                                    if (GetLong(this.dgvSTeamPlayers[2, i].Value) == l)
                                    {
                                        rw = this.dgvSTeamPlayers.Rows[i];
                                        break;
                                    }
                                }
                                if (rw != null)
                                {
                                    cmd.Parameters["@id"].Value = rw.Cells[0].Value;

                                    for (int i = 3; i < this.dgvSTeamPlayers.Columns.Count; i++)
                                    {
                                        // A null cell becomes a long 0 for an "i" column and an
                                        // empty string otherwise.
                                        cmd.Parameters["@" + ((TypeOfColumn)dgvSTeamPlayers.Columns[i].Tag).Name].Value = rw.Cells[i].Value == null ? ((TypeOfColumn)dgvSTeamPlayers.Columns[i].Tag).CsvType == "i" ? (object)(long)0 : "" : rw.Cells[i].Value;
                                    }

                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }

                        // The connection is closed before the swap so that no handle on the temp
                        // file stays open during the move.
                        conn.Close();

                        // Deletes the existing file with up to 11 attempts, 10 ms apart. The
                        // do-while tests icount-- > 0 after each failed try, which is true for 10,
                        // 9 … 1. Deleting a path that does not exist succeeds at once, so a first
                        // save passes straight through.
                        var bReturn = true;
                        int icount = 10;
                        do
                        {
                            bReturn = false;
                            try
                            {
                                File.Delete(path);
                            }
                            catch
                            {
                                bReturn = true;
                                Thread.Sleep(10);
                            }
                            if (bReturn == false) break;
                        } while (icount-- > 0);
                        // Throwing here lands in the catch below, which deletes the temp file and
                        // leaves the old database untouched.
                        if (bReturn) throw new IOException("Can't delete old file.");

                        File.Move(path + ".$$$", path);

                        // _olddbf takes the value of _dbf, so the next SaveDB copies GameEvent
                        // rows from the file named there.
                        this._olddbf = this._dbf;

                        // Records the saved path in the local-machine key HockeyDataBase under
                        // DataBaseFileName. It writes the path again under the name held in Key,
                        // unless that name is already DataBaseFileName in any letter case.
                        SLLocalMachineKey regKey = new SLLocalMachineKeyClass();
                        regKey.Create("HockeyDataBase");
                        regKey.SetStringValue("DataBaseFileName", path, 1u);
                        if (this.Key.ToLower() != "databasefilename")
                        {
                            regKey.SetStringValue(this.Key, path, 1u);
                        }
                        regKey.Close();
                    }
                    catch (Exception exp)
                    {
                        // Any failure after the connection opened closes the connection and
                        // removes the partial temp file before returning false.
                        MessageBox.Show(this, exp.Message, Resources.SaveTitleDatabase, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        conn.Close();
                        File.Delete(path + ".$$$");
                        return false;
                    }
                }

            }
            catch (Exception exp)
            {
                // Failures before the temp connection is in use end here. These include folder
                // creation, file copies, reading the old database and opening the connection.
                MessageBox.Show(this, exp.Message, Resources.SaveTitleDatabase, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts a cell value to long and returns 0 whenever the conversion throws;
        /// Convert.ToInt64 also gives 0 for null. For example, "12" gives 12, "abc" gives 0 and
        /// DBNull.Value gives 0.
        /// </summary>
        private long GetLong(object val)
        {
            long ret = 0;
            try
            {
                ret = Convert.ToInt64(val);
            }
            catch
            {
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// Saves to the current file when one is known and asks for a path only otherwise. On
        /// success it clears Changed and renumbers each player grid's ROrd column.
        /// </summary>
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filepath = this.dbfile;
            if (string.IsNullOrEmpty(filepath))
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Title = Resources.SaveTitleDatabase;
                    sfd.Filter = Resources.SaveFilterDB;
                    sfd.FilterIndex = 0;
                    sfd.DefaultExt = ".TitleDB";

                    var df = new SLDefaultDirectoriesClass();
                    // This branch runs only when dbfile is empty, so these conditionals always
                    // pick the default directory and a file name made from today's date in
                    // yyyyMMdd form with a .TitleDB extension.
                    sfd.InitialDirectory =
                        string.IsNullOrEmpty(this.dbfile) ? df.GetDefaultDirectory() : Path.GetDirectoryName(this.dbfile);
                    sfd.FileName =
                        string.IsNullOrEmpty(this.dbfile) ? DateTime.Now.ToString("yyyyMMdd") + ".TitleDB" : Path.GetFileName(this.dbfile);

                    if (sfd.ShowDialog(this) == DialogResult.OK)
                    {
                        filepath = sfd.FileNames[0];
                    }
                    else
                    {
                        return;
                    }
                }
            }

            // dbfile and Changed are updated only after a successful save, so a failed save keeps
            // the old target and the unsaved state.
            if (this.SaveDB(filepath))
            {
                this.dbfile = filepath;
                this.Changed = false;

                // Order values are rewritten as 1, 2, 3 … following the current row positions in
                // each player grid.
                var ordColumn = this.dgvFTeamPlayers.Name + "ROrd";
                for (int i = 0; i < this.dgvFTeamPlayers.RowCount; i++)
                {
                    this.dgvFTeamPlayers[ordColumn, i].Value = i + 1;
                }

                ordColumn = this.dgvSTeamPlayers.Name + "ROrd";
                for (int i = 0; i < this.dgvSTeamPlayers.RowCount; i++)
                {
                    this.dgvSTeamPlayers[ordColumn, i].Value = i + 1;
                }

                this.dgvFTeamPlayers.Refresh();
                this.dgvSTeamPlayers.Refresh();
            }
        }

        /// <summary>
        /// Always asks for a path, starting in the current file's folder with its file name when a
        /// file is open. Unlike Save, it does not renumber the ROrd columns.
        /// </summary>
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filepath = this.dbfile;

            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.Title = Resources.SaveTitleDatabase;
                sfd.Filter = Resources.SaveFilterDB;
                sfd.FilterIndex = 0;
                sfd.DefaultExt = ".TitleDB";

                var df = new SLDefaultDirectoriesClass();
                sfd.InitialDirectory =
                    string.IsNullOrEmpty(this.dbfile) ? df.GetDefaultDirectory() : Path.GetDirectoryName(this.dbfile);
                sfd.FileName =
                    string.IsNullOrEmpty(this.dbfile) ? DateTime.Now.ToString("yyyyMMdd") + ".TitleDB" : Path.GetFileName(this.dbfile);

                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    filepath = sfd.FileNames[0];
                }
                else
                {
                    return;
                }
            }

            if (this.SaveDB(filepath))
            {
                this.dbfile = filepath;
                this.Changed = false;
            }
        }

        /// <summary>
        /// Only a single, existing file can be chosen, and loading it is left to OpenDB.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Multiselect = false;
                ofd.Title = Resources.OpenTitleDatabase;
                ofd.Filter = Resources.SaveFilterDB;
                ofd.FilterIndex = 0;
                ofd.DefaultExt = ".TitleDB";
                ofd.CheckFileExists = true;

                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    this.OpenDB(ofd.FileNames[0]);
                }
            }
        }

        /// <summary>
        /// Shared by the add buttons of both player grids: a button whose Name ends in 4 targets
        /// the second team's grid, and any other button targets the first.
        /// </summary>
        private void addToolStripButton3_Click(object sender, EventArgs e)
        {
            DataGridView dgv = this.dgvFTeamPlayers;

            if ((sender as ToolStripButton).Name.EndsWith("4", StringComparison.CurrentCultureIgnoreCase))
            {
                dgv = this.dgvSTeamPlayers;
            }

            int index = 0;

            // With an empty grid or no selection the new row is appended; otherwise it is inserted
            // directly below the row of the first selected cell.
            if (dgv.Rows.Count == 0 || dgv.SelectedCells.Count == 0)
            {
                index = dgv.Rows.Add();
            }
            else
            {
                index = dgv.SelectedCells[0].RowIndex + 1;
                dgv.Rows.Insert(index, 1);
            }

            // Column 0 gets the next player ID from MaxNum, and the post-increment moves the
            // counter past it. Column 1 gets the owning team's ID, and column 2 the row count
            // after insertion, so a new row always takes the highest order number. With 4 rows and
            // row 1 selected, the row is inserted at index 2 with order 5.
            dgv[0, index].Value = this.MaxNum++;
            dgv[1, index].Value = dgv.Equals(this.dgvFTeamPlayers) ? GetLong(this.dgvFTeamInfo[0, 0].Value) : GetLong(this.dgvSTeamInfo[0, 0].Value);
            dgv[2, index].Value = dgv.RowCount;

            // Focuses the grid and opens column 3 of the new row for editing, the first column
            // after ID, team ID and order.
            dgv.Select();
            dgv[3, index].Selected = true;
            dgv.BeginEdit(false);

            this.Changed = true;
        }

        /// <summary>
        /// Removes the row of the first selected cell and closes the gap its order number leaves in
        /// column 2.
        /// </summary>
        private void removeToolStripButton3_Click(object sender, EventArgs e)
        {
            DataGridView dgv = this.dgvFTeamPlayers;
            if ((sender as ToolStripButton).Name.EndsWith("4"))
            {
                dgv = this.dgvSTeamPlayers;
            }

            if (dgv.SelectedCells.Count != 0)
            {
                // Normalize order column in org players datagrid.
                var onum = dgv.RowCount;
                // onum is the row count before removal, and opn is the removed row's order number,
                // or -1 when its cell is empty.
                int opn = Convert.ToInt32(dgv[2, dgv.SelectedCells[0].RowIndex].Value ?? -1);
                int idx = dgv.SelectedCells[0].RowIndex;
                int col = dgv.SelectedCells[0].ColumnIndex;
                dgv.Rows.RemoveAt(idx);

                // Lowers each order number above the removed one by one, visiting them in
                // ascending order and changing only the first row that carries each. Removing
                // order 3 from 1..5 turns 4 and 5 into 3 and 4.
                for (int i = opn+1; i <= onum; i++)
                {
                    foreach (DataGridViewRow row in dgv.Rows)
                    {
                        if (Convert.ToInt32(row.Cells[2].Value ?? -1) == i)
                        {
                            row.Cells[2].Value = Convert.ToInt32(row.Cells[2].Value) - 1;
                            break;
                        }
                    }
                }


                // Reselects the same column at the same index, or at the last row when the removed
                // row was the last. Nothing is selected once the grid is empty.
                if (dgv.Rows.Count > 0)
                {
                    dgv[col, idx < dgv.Rows.Count ? idx : dgv.Rows.Count - 1].Selected = true;
                }
            }

            // Changed is set even when no cell was selected and nothing was removed.
            this.Changed = true;
        }

    }
}
