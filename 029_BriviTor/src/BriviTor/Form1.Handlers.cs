/*
 * Event handlers of the main form: menu commands, closing with an unsaved-data prompt and saved
 * window layout, grid column tools, CSV export, file-path cells, opening a game database, team
 * imports, settings dialogs and player-order editing. Several fields link the handlers: LangCh
 * tells Form1_FormClosing that a language switch closed the form, sdgv and ColumnIndex carry the
 * clicked grid from the header click to columnSel_Leave, and DeletedRowIndex links the Delete and
 * Ctrl+Z keys. Changed marks unsaved edits; OpenDB clears it and edits, imports and path changes
 * set it. OpenDB fills every grid first from the CSV defaults and then from the SQLite file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BriviTor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Close raises FormClosing, so exiting from the menu also goes through the unsaved-data
        /// prompt in Form1_FormClosing.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (BeltaDex.Dialog dialog = new BeltaDex.Dialog())
            {
                // The product name comes from the assembly's AssemblyProductAttribute; if the
                // assembly has none, ProgramName is left unset.
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly()
                    .GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
                if (attributes.Length > 0)
                {
                    dialog.ProgramName = ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
                }
                dialog.ProgramDescr = BriviTor.Properties.Resources.AppDescription;
                dialog.Show(this.FindForm().Handle, false);
            }
        }

        private void englishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each language item's Tag holds a culture name; LangCh becomes true only when that
            // culture's LCID differs from the stored Language setting, so picking the current
            // language does nothing.
            LangCh = !(BriviTor.Properties.Settings.Default.Language ==
                System.Globalization.CultureInfo.GetCultureInfo((sender as ToolStripMenuItem).Tag.ToString()).LCID);
            if (LangCh)
            {
                BriviTor.Properties.Settings.Default.Language = 
                    System.Globalization.CultureInfo.GetCultureInfo((sender as ToolStripMenuItem).Tag.ToString()).LCID;
                // The setting is saved and all six grids are serialized before Close, so nothing
                // is lost. With LangCh set, Form1_FormClosing skips the unsaved-data prompt.
                BriviTor.Properties.Settings.Default.Save();
                DataSaver.DataGridViewSerialize(dgvGameInfo);
                DataSaver.DataGridViewSerialize(dgvTrans);
                DataSaver.DataGridViewSerialize(dgvFTeamInfo);
                DataSaver.DataGridViewSerialize(dgvSTeamInfo);
                DataSaver.DataGridViewSerialize(dgvFTeamPlayers);
                DataSaver.DataGridViewSerialize(dgvSTeamPlayers);
                Close();
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Clearing DoCircle asks the background loop to stop. The wait polls Stoped every 10
            // ms, at most 500 times, so closing waits about five seconds at most before going on.
            this.DoCircle = false;
            int i = 500;
            while (!this.Stoped && (i-- > 0))
            {
                System.Threading.Thread.Sleep(10);
            }
            e.Cancel = false;
            // The save prompt runs only for a normal close; a close caused by a language switch
            // skips it.
            if (!LangCh)
            {
                if (this.WindowState == FormWindowState.Minimized) this.WindowState = FormWindowState.Normal;
                if (this.Changed)
                {
                    // Yes saves through the Save menu handler and closes, No closes without
                    // saving, and Cancel (or any other result) sets e.Cancel and keeps the form
                    // open.
                    DialogResult res = MessageBox.Show(this, 
                        BriviTor.Properties.Resources.DataNotSaved, 
                        BriviTor.Properties.Resources.Exit, 
                        MessageBoxButtons.YesNoCancel, 
                        MessageBoxIcon.Exclamation, 
                        MessageBoxDefaultButton.Button1);
                    if (res == DialogResult.Yes)
                    {
                        this.saveToolStripMenuItem_Click(this.saveToolStripMenuItem, new EventArgs());
                    }
                    else if (res == DialogResult.No) { }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            // BeginLocation and BeginSize hold the last bounds seen in the Normal state, so a form
            // closed while maximized or minimized is stored with its normal size and position.
            DataSaver.FormSerialize(this.Name, this.WindowState, this.BeginLocation, this.BeginSize,
                0, this.splitContainer2.SplitterDistance, dbfile, Changed);
        }

        private void Form1_LocationChanged(object sender, EventArgs e)
        {
            // Moves are recorded only in the Normal state, so the minimized or maximized position
            // never overwrites the stored restore position.
            if (this.WindowState == FormWindowState.Normal)
                BeginLocation = new System.Drawing.Point(this.Location.X, this.Location.Y);
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            // As with the location, only normal-state sizes are kept, so maximizing does not
            // replace the size saved at close.
            if (this.WindowState == FormWindowState.Normal)
                BeginSize = new System.Drawing.Size((sender as Form).Size.Width, (sender as Form).Size.Height);
        }

        private void dgvFTeamInfo_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The clicked grid and column are kept in fields so columnSel_Leave can apply the
            // chooser's result to the same grid later.
            sdgv = (sender as DataGridView);
            ColumnIndex = e.ColumnIndex;
            if (e.Button == MouseButtons.Middle)
            {
                // A middle click on a column whose TypeOfColumn has CsvType "s" changes the case
                // of every non-empty cell in that column. The form-wide sort counter picks the
                // mode: 0 upper case, 1 lower case, 2 first letter upper and the rest lower.
                if (sdgv.Columns[ColumnIndex].Tag != null &&
                    ((TypeOfColumn)sdgv.Columns[ColumnIndex].Tag).CsvType == "s")
                {
                    for (int i = 0; i < sdgv.RowCount; ++i)
                    {
                        if (!string.IsNullOrEmpty(sdgv[ColumnIndex, i].Value as string))
                            sdgv[ColumnIndex, i].Value = sort == 0 ? (sdgv[ColumnIndex, i].Value as string).ToUpper() :
                                (sort == 1 ? (sdgv[ColumnIndex, i].Value as string).ToLower() :
                                (sdgv[ColumnIndex, i].Value as string).Substring(0, 1).ToUpper() +
                                (sdgv[ColumnIndex, i].Value as string).Substring(1).ToLower());
                    }
                    // The counter moves on after each pass. For example, "new york" becomes "NEW
                    // YORK", then "new york", then "New york", and then the cycle starts again.
                    this.sort = (this.sort + 1) % 3;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // A right click opens a column chooser. It is a checked list built here and shown
                // at the cursor; it applies its result and removes itself when it loses focus.
                sdgv.ContextMenuStrip = null;
                CustomCheckedListBox _columnSel = new CustomCheckedListBox();
                _columnSel.Visible = false;
                _columnSel.Leave += new EventHandler(columnSel_Leave);
                _columnSel.CheckOnClick = true;
                // The point is in screen coordinates: 2 px right of the cursor, or moved to the
                // left of the cursor when the list's current width would reach past the form's
                // width. It is converted to client coordinates once the list is a child of the
                // form.
                Point point = new Point(Cursor.Position.X + ((Cursor.Position.X + 2 + _columnSel.Width < this.Width) ? 2 : -2 - _columnSel.Width), Cursor.Position.Y + 2);
                this.Controls.Add(_columnSel);
                _columnSel.Parent = this;
                point = this.PointToClient(point);
                _columnSel.BringToFront();
                _columnSel.Items.Clear();
                foreach (DataGridViewColumn column in sdgv.Columns)
                {
                    // Only columns whose TypeOfColumn marks them Visible are offered. Each item
                    // stores the column index and header text, and starts checked when the column
                    // is shown now.
                    if (column.Tag != null && ((TypeOfColumn)column.Tag).Visible)
                    {
                        _columnSel.Items.Add(new ComItem(column.Index, column.HeaderText),
                            column.Visible);
                    }
                }
                _columnSel.Sorted = false;
                // Stretch sizes the list to its widest item and item count. It must run after the
                // items are added.
                _columnSel.Stretch();
                _columnSel.Location = point;
                _columnSel.IntegralHeight = true;
                _columnSel.Enabled = _columnSel.Visible = true;
                _columnSel.Focus();
            }
        }

        private void columnSel_Leave(object Sender, EventArgs e)
        {
            CustomCheckedListBox sender = (CustomCheckedListBox)Sender;
            // If the user unchecked everything, the first item is checked again so the grid always
            // keeps at least one visible column.
            if ((sender.Items.Count > 0) && (sender.CheckedItems.Count == 0))
            {
                sender.SetItemChecked(0, true);
            }
            foreach (ComItem item in sender.Items)
            {
                // Each ComItem's Ord is the index of a column in sdgv, so the column's visibility
                // is set to whether its item is checked.
                this.sdgv.Columns[item.Ord].Visible = sender.CheckedItems.Contains(item);
            }
            // The chooser is built anew on each right click. Here its handler is detached and it
            // is removed from the form and disposed.
            sender.Leave -= new EventHandler(this.columnSel_Leave);
            sender.Visible = false;
            this.Controls.Remove(sender);
            sender.Dispose();
            System.GC.Collect();
        }

        private void dgvGameInfo_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
        }

        void saveToolStripButtonGame_Click(object sender, EventArgs e)
        {
            string index = "";
            // The last character of the sender's name picks the grid to export, so the toolbar
            // buttons and menu items must end in the digits 0 to 5 below. A sender that is neither
            // a ToolStripButton nor a ToolStripMenuItem does nothing.
            if (sender.GetType() == typeof(ToolStripButton))
                index = ((ToolStripButton)sender).Name.Substring(((ToolStripButton)sender).Name.Length - 1);
            else if (sender.GetType() == typeof(ToolStripMenuItem))
                index = ((ToolStripMenuItem)sender).Name.Substring(((ToolStripMenuItem)sender).Name.Length - 1);
            else return;
            SaveFileDialog filedlg = new SaveFileDialog();
            DataGridView dgv = null;
            switch (index)
            {
                case "0":
                    dgv = dgvGameInfo;
                    filedlg.Title = BriviTor.Properties.Resources.ExportGameInfo;
                    break;
                case "1":
                    dgv = dgvFTeamInfo;
                    filedlg.Title = BriviTor.Properties.Resources.ExportFirstTeamInfo;
                    break;
                case "2":
                    dgv = dgvSTeamInfo;
                    filedlg.Title = BriviTor.Properties.Resources.ExportSecondTeamInfo;
                    break;
                case "3":
                    dgv = dgvFTeamPlayers;
                    filedlg.Title = BriviTor.Properties.Resources.ExportFPlayers;
                    break;
                case "4":
                    dgv = dgvSTeamPlayers;
                    filedlg.Title = BriviTor.Properties.Resources.ExportSPlayers;
                    break;
                case "5":
                    dgv = dgvTrans;
                    filedlg.Title = BriviTor.Properties.Resources.ExportTranslate;
                    break;
                default: break;
            }
            // Only the first chosen file name is used. WriteCSV writes the selected grid to it.
            filedlg.Filter = "File CSV (*.csv)|*.csv||";
            filedlg.CheckPathExists = true;
            if (filedlg.ShowDialog(this) == DialogResult.OK)
            {
                WriteCSV(filedlg.FileNames[0], dgv);
            }
        }

        private void dgvGameInfo_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dgv = (sender as DataGridView);
            // The checks run in order and stop at the first failure. Only a cell in a path column
            // (CsvType "p") on a real row reaches the ofp file dialog, so clicks elsewhere never
            // open it.
            if (e.ColumnIndex >= 0 &&
                dgv.Columns[e.ColumnIndex].Tag != null &&
                dgv.Columns[e.ColumnIndex].Tag.GetType().Equals(typeof(TypeOfColumn)) &&
                ((TypeOfColumn)dgv.Columns[e.ColumnIndex].Tag).CsvType == "p" &&
                e.RowIndex >= 0 && e.RowIndex < dgv.RowCount &&
                ofp.ShowDialog(this) == DialogResult.OK)
            {
                // The chosen file is stored relative to the database folder, so the data stays
                // valid if that folder moves as a whole.
                dgv[e.ColumnIndex, e.RowIndex].Value = LoadFile.RelativePath(
                    System.IO.Path.GetDirectoryName(dbfile), ofp.FileNames[0]);
                // If the cell is being edited, ending and restarting the edit makes the editing
                // control show the new path instead of the text typed before.
                if (dgv[e.ColumnIndex, e.RowIndex].IsInEditMode)
                {
                    dgv.EndEdit();
                    dgv.BeginEdit(false);
                }
                Changed = true;
            }
        }

        private void dgvGameInfo_KeyUp(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Rewrites every path cell (CsvType "p") when the database folder changes: a stored
        /// relative value is joined to oldpath and then made relative to newpath. When oldpath is
        /// empty, the stored value is used as it stands.
        /// </summary>
        private void DgvChangePath(DataGridView dgv, string oldpath, string newpath)
        {
            // Folders that differ only in case count as the same, so nothing is rewritten.
            if (oldpath.Equals(newpath, StringComparison.CurrentCultureIgnoreCase))
                return;
            for (int i = 0; i < dgv.ColumnCount; ++i)
            {
                if (dgv.Columns[i].Tag != null &&
                    dgv.Columns[i].Tag.GetType().Equals(typeof(TypeOfColumn)) &&
                    ((TypeOfColumn)dgv.Columns[i].Tag).CsvType == "p")
                {
                    for (int j = 0; j < dgv.RowCount; ++j)
                    {
                        // Null, DBNull and empty cells are left alone, so blank paths stay blank.
                        if (dgv[i, j].Value != null && dgv[i, j].Value != DBNull.Value &&
                            !string.IsNullOrEmpty(dgv[i, j].Value.ToString()))
                        {
                            dgv[i, j].Value = LoadFile.RelativePath(newpath, string.IsNullOrEmpty(oldpath) ?
                                dgv[i, j].Value.ToString() : System.IO.Path.Combine(oldpath, dgv[i, j].Value.ToString()));
                        }
                    }
                }
            }
        }

        void OpenDB(string fileDB)
        {
            string path = System.IO.Path.GetDirectoryName(fileDB);
            // A failure to create the database folder is only reported; the code then goes on with
            // the CSV steps.
            if (!System.IO.Directory.Exists(path))
            {
                try
                {
                    System.IO.Directory.CreateDirectory(path);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(this, exc.Message, this.Text);
                }
            }
            // The CSV folder is seeded only when it is first created, by copying every *.csv
            // beside the executable. Files already there are never overwritten.
            path = System.IO.Path.Combine(path, "CSV");
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
                foreach (string f in System.IO.Directory.GetFiles(
                    System.IO.Path.GetDirectoryName(Application.ExecutablePath), "*.csv"))
                {
                    System.IO.File.Copy(f, System.IO.Path.Combine(path,
                        System.IO.Path.GetFileName(f)));
                }
            }
            // The team and player grids' Tags hold the SQL text of TeamAppend.sql and
            // PlayersAppend.sql, shared by both teams. They are reset to null first, so a database
            // without these files leaves no text from an earlier one.
            dgvFTeamInfo.Tag = null;
            dgvSTeamInfo.Tag = null;
            dgvFTeamPlayers.Tag = null;
            dgvSTeamPlayers.Tag = null;
            path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDB), @"CSV\PlayersAppend.sql");
            if (System.IO.File.Exists(path))
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(path);
                dgvFTeamPlayers.Tag = sr.ReadToEnd();
                dgvSTeamPlayers.Tag = (string)dgvFTeamPlayers.Tag;
                sr.Close();
            }
            path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDB), @"CSV\TeamAppend.sql");
            if (System.IO.File.Exists(path))
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(path);
                dgvFTeamInfo.Tag = sr.ReadToEnd();
                dgvSTeamInfo.Tag = (string)dgvFTeamInfo.Tag;
                sr.Close();
            }
            // The grids are filled from the CSV files before the database is read. TeamInfo.csv
            // and TeamPlayers.csv each fill both the first-team and the second-team grid.
            ReadCSV(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDB), @"CSV\GameEvent.csv"), 
                dgvGameEvent);
            ReadCSV(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDB), @"CSV\TeamInfo.csv"), 
                dgvFTeamInfo);
            ReadCSV(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDB), @"CSV\TeamInfo.csv"), 
                dgvSTeamInfo);
            ReadCSV(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDB), @"CSV\TeamPlayers.csv"), 
                dgvFTeamPlayers);
            ReadCSV(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDB), @"CSV\TeamPlayers.csv"), 
                dgvSTeamPlayers);
            try
            {
                using (Community.CsharpSqlite.SQLiteClient.SqliteConnection sqlc = 
                    new Community.CsharpSqlite.SQLiteClient.SqliteConnection(string.Format(
                    "Version=3, uri=file:{0}", fileDB)))
                {
                    sqlc.Open();
                    using (Community.CsharpSqlite.SQLiteClient.SqliteCommand cmd = sqlc.CreateCommand())
                    {
                        // GameEvent values are fetched by each grid column's header text, so the
                        // column headers must match the table's column names. Any error here falls
                        // back to the CSV contents.
                        cmd.CommandText = "SELECT * FROM GameEvent ORDER BY id";
                        dgvGameEvent.Rows.Clear();
                        Community.CsharpSqlite.SQLiteClient.SqliteDataReader dr = null;
                        try
                        {
                            dr = cmd.ExecuteReader();
                            while (dr.Read())
                            {
                                object[] values = new object[dgvGameEvent.ColumnCount];
                                dr.GetValues(values);
                                for (int i = 0; i < values.Length; ++i)
                                {
                                    values[i] = dr[dgvGameEvent.Columns[i].HeaderText];
                                }
                                dgvGameEvent.Rows.Add(values);
                            }
                        }
                        catch
                        {
                            ReadCSV(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(fileDB), @"CSV\GameEvent.csv"), 
                                dgvGameEvent);
                        }
                        // GameInfo is a key/value table. Each key plus the grid name as a prefix
                        // gives a column name, looked up first in dgvGameInfo and then in
                        // dgvTrans, and the value goes into row 0. Unknown keys and values that
                        // fail to set are skipped.
                        cmd.CommandText = "SELECT Key, Value FROM GameInfo ORDER BY id";
                        dgvGameInfo.Rows.Clear();
                        dgvGameInfo.Rows.Add();
                        dr = cmd.ExecuteReader();
                        while (dr.Read())
                        {
                            if (dr["key"] != DBNull.Value)
                            {
                                string column = dgvGameInfo.Name + dr["Key"].ToString();
                                if (dgvGameInfo.Columns.Contains(column))
                                    try
                                    {
                                        dgvGameInfo[column, 0].Value = dr["Value"];
                                    }
                                    catch { }
                                else
                                {
                                    column = dgvTrans.Name + dr["Key"].ToString();
                                    if (dgvTrans.Columns.Contains(column))
                                        try
                                        {
                                            dgvTrans[column, 0].Value = dr["Value"];
                                        }
                                        catch { }
                                }
                            }
                        }
                        long[] TeamID = new long[2];
                        // Only the first two teams, in id order, are used. The first fills
                        // dgvFTeamInfo and the second fills dgvSTeamInfo; each other column is
                        // read by its TypeOfColumn.Name, and missing fields are left empty.
                        cmd.CommandText = "SELECT * FROM Teams WHERE id IS NOT NULL ORDER BY id";
                        dgvFTeamInfo.Rows.Clear();
                        dgvSTeamInfo.Rows.Clear();
                        dr = cmd.ExecuteReader();
                        MaxNum = 0;
                        if (dr.Read() && dr["id"] != DBNull.Value)
                        {
                            TeamID[0] = GetLong(dr["id"]);
                            object[] values = new object[dgvFTeamInfo.ColumnCount];
                            values[0] = TeamID[0];
                            for (int i = 1; i < values.Length; ++i)
                            {
                                TypeOfColumn tc = (TypeOfColumn)dgvFTeamInfo.Columns[i].Tag;
                                try
                                {
                                    values[i] = dr[tc.Name];
                                }
                                catch { }
                            }
                            dgvFTeamInfo.Rows.Add(values);
                        }
                        else
                        {
                            // With no first team, its id defaults to 0.
                            TeamID[0] = 0;
                            dgvFTeamInfo.Rows.Add();
                            dgvFTeamInfo[0, 0].Value = TeamID[0];
                        }
                        if (dr.Read() && dr["id"] != DBNull.Value)
                        {
                            TeamID[1] = GetLong(dr["id"]);
                            object[] values = new object[dgvSTeamInfo.ColumnCount];
                            values[0] = TeamID[1];
                            for (int i = 1; i < values.Length; ++i)
                            {
                                TypeOfColumn tc = (TypeOfColumn)dgvSTeamInfo.Columns[i].Tag;
                                try
                                {
                                    values[i] = dr[tc.Name];
                                }
                                catch { }
                            }
                            dgvSTeamInfo.Rows.Add(values);
                        }
                        else
                        {
                            // A missing second team takes the first team's id plus one. For
                            // example, a single team with id 7 gives the second team id 8.
                            TeamID[1] = TeamID[0] + 1;
                            dgvSTeamInfo.Rows.Add();
                            dgvSTeamInfo[0, 0].Value = TeamID[1];
                        }
                        // Players of both teams are read in one query. Column 0 holds the player
                        // id, column 1 the team id, and column 2 a running order kept separately
                        // for each team. Fi counts the first team and Fo the second, both starting
                        // at 1.
                        cmd.CommandText = string.Format("SELECT * FROM Players WHERE id IS NOT NULL AND (teamid={0} OR teamid={1})",
                            TeamID[0], TeamID[1]);
                        dgvFTeamPlayers.Rows.Clear();
                        dgvSTeamPlayers.Rows.Clear();
                        dr = cmd.ExecuteReader();
                        MaxNum = 0;
                        long Fi = 1, Fo = 1;
                        while (dr.Read())
                        {
                            object[] values = new object[dgvFTeamPlayers.ColumnCount];
                            values[0] = GetLong(dr["id"]);
                            values[1] = GetLong(dr["teamid"]) == TeamID[0] ? TeamID[0] : TeamID[1];
                            values[2] = GetLong(dr["teamid"]) != TeamID[0] ? Fo++ : Fi++;
                            for (int i = 3; i < dgvFTeamPlayers.ColumnCount; ++i)
                            {
                                TypeOfColumn tc = (TypeOfColumn)dgvFTeamPlayers.Columns[i].Tag;
                                try
                                {
                                    values[i] = dr[tc.Name];
                                }
                                catch { }
                            }
                            // MaxNum ends one above the largest player id read. For example, ids 3
                            // and 9 leave MaxNum at 10, or at 0 when there are no players.
                            if (GetLong(values[0]) >= MaxNum)
                                MaxNum = GetLong(values[0]) + 1;
                            if (GetLong(dr["TeamID"]) == TeamID[0])
                                dgvFTeamPlayers.Rows.Add(values);
                            else if (GetLong(dr["TeamID"]) == TeamID[1])
                                dgvSTeamPlayers.Rows.Add(values);
                        }
                    }
                    sqlc.Close();
                }
                // These steps run only after every read has succeeded, so a failed open leaves
                // dbfile and _olddbf as they were and keeps Changed.
                dbfile = fileDB;
                _olddbf = _dbf;
                Changed = false;
                // The opened path is written to the HockeyDataBase registry key under
                // DataBaseFileName. It is also written under the name in Key, unless Key is that
                // same name in any letter case.
                SLRegServiceLib.SLLocalMachineKey lmk = new SLRegServiceLib.SLLocalMachineKeyClass();
                lmk.Create("HockeyDataBase");
                lmk.SetStringValue("DataBaseFileName", dbfile, 1u);
                if (Key.ToLower() != "databasefilename") lmk.SetStringValue(Key, dbfile, 1u);
                lmk.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, BriviTor.Properties.Resources.OpenTitleDatabase,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void importFromOradToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Imports into the first team's grids. On OK, the folder is created if needed and both
            // grids are written there as TeamInfo.csv and TeamPlayers.csv, which OpenDB reads
            // back.
            ImportOrad impOrd = new ImportOrad("", _dbf, Properties.Settings.Default.PathToLog, dgvFTeamInfo, dgvFTeamPlayers);
            if (impOrd.ShowDialog(this) == DialogResult.OK)
            {
                string path = impOrd.PathToTeamFolder;
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
                WriteCSV(System.IO.Path.Combine(path, @"TeamInfo.csv"), dgvFTeamInfo);
                WriteCSV(System.IO.Path.Combine(path, @"TeamPlayers.csv"), dgvFTeamPlayers);
                Changed = true;
            }
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // Same as the first-team import, but for the second team's grids.
            ImportOrad impOrd = new ImportOrad("", _dbf, Properties.Settings.Default.PathToLog, dgvSTeamInfo, dgvSTeamPlayers);
            if (impOrd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                string path = impOrd.PathToTeamFolder;
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
                WriteCSV(System.IO.Path.Combine(path, @"TeamInfo.csv"), dgvSTeamInfo);
                WriteCSV(System.IO.Path.Combine(path, @"TeamPlayers.csv"), dgvSTeamPlayers);
                Changed = true;
            }
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // IsFIBA decides which settings dialog opens: the FIBA dialog edits the log file and
            // the single-circle option, the other edits the input source, login and password.
            if (IsFIBA)
            {
                using (SettingFIBA dlg = new SettingFIBA())
                {
                    dlg.FileName = FibaLogFile;
                    dlg.Single = SingleCircle;
                    dlg.LoadFromFile = false;
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        FibaLogFile = dlg.FileName;
                        SingleCircle = dlg.Single;
                        // LoadInfoFromLog runs only when the user asks to load from the file,
                        // after the new file name is stored.
                        if (dlg.LoadFromFile)
                        {
                            LoadInfoFromLog();
                        }
                    }
                }
            }
            else
            {
                using (SettingForm dlg = new SettingForm())
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        KHLInputPath = dlg.Sourcer;
                        KHLInputLogin = dlg.Login;
                        KHLInputPassword = dlg.Password;
                    }
                }
            }
        }

        /// <summary>
        /// Validates the player-order (ROrd) cell and renumbers the rest of the team so the orders
        /// stay a 1..RowCount sequence with each number used once. Other columns, and cells not in
        /// edit mode, always pass.
        /// </summary>
        private void dgvFTeamPlayers_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            e.Cancel = false;
            if (!(sender as DataGridView).IsCurrentCellInEditMode)
            {
                return;
            }
            DataGridView dgv = (sender as DataGridView);
            if ((sender as DataGridView).Columns[e.ColumnIndex].Equals(
                dgvFTeamPlayers.Equals(sender) ?
                dgvFTeamPlayers.Columns[dgvFTeamPlayers.Name + "ROrd"] :
                dgvSTeamPlayers.Columns[dgvSTeamPlayers.Name + "ROrd"]))
            {
                long oldVal, newVal;
                // Blank, non-numeric or out-of-range values (below 1 or above RowCount) are
                // rejected, and the cell stays in edit mode.
                if (e.FormattedValue == null || string.IsNullOrEmpty(e.FormattedValue.ToString().Trim()))
                {
                    e.Cancel = true;
                    return;
                }
                try
                {
                    newVal = Convert.ToInt64(e.FormattedValue.ToString().Trim());
                    if ((newVal < 1) || (newVal > dgv.RowCount))
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                catch
                {
                    e.Cancel = true;
                    return;
                }
                oldVal = GetLong(dgv[e.ColumnIndex, e.RowIndex].Value);
                if (oldVal == newVal) return;
                // The defaults cover moving a player up (new < old): rows numbered old-1 down to
                // new each get one added. Moving down (old < new) sets a step of +1, so rows
                // numbered old+1 up to new each lose one.
                long start = -1, end = oldVal - 1, finsh = newVal, add = 1;
                if (oldVal < newVal)
                {
                    start = 1;
                    end = oldVal + 1;
                    finsh = newVal;
                    add = -1;
                }
                // The handler is detached while other rows are renumbered so those writes do not
                // start validation again; it is attached again at the end.
                dgv.CellValidating -= new DataGridViewCellValidatingEventHandler(this.dgvFTeamPlayers_CellValidating);
                // The loop goes from the end next to old toward new, so a row just renumbered
                // never matches a later search. For example, old 5 and new 2 turns rows 4, 3 and 2
                // into 5, 4 and 3, and the edited cell then takes 2.
                for (long i = end; start > 0 ? i <= finsh : i >= finsh; i += start)
                {
                    foreach (DataGridViewRow r in dgv.Rows)
                    {
                        if (GetLong(r.Cells[dgv.Name + "ROrd"].Value) == i)
                        {
                            r.Cells[dgv.Name + "ROrd"].Value = i + add;
                            break;
                        }
                    }
                }
                // If the grid is sorted by ROrd, it is sorted again in the same direction and the
                // first row whose order equals the new number is selected.
                if (dgv.SortedColumn != null &&
                    dgv.SortedColumn.Equals(dgv.Columns[dgv.Name + "ROrd"]))
                {
                    dgv.Sort(dgv.Columns[dgv.Name + "ROrd"], 
                        dgv.SortOrder == SortOrder.Ascending ?
                        System.ComponentModel.ListSortDirection.Ascending :
                        System.ComponentModel.ListSortDirection.Descending);
                    foreach (DataGridViewRow r in dgv.Rows)
                    {
                        if (GetLong(r.Cells[e.ColumnIndex].Value) == newVal)
                        {
                            r.Cells[e.ColumnIndex].Selected = true;
                            break;
                        }
                    }
                }
                dgv.CellValidating += new DataGridViewCellValidatingEventHandler(dgvFTeamPlayers_CellValidating);
            }
        }

        private void dgvFTeamPlayers_KeyUp(object sender, KeyEventArgs e)
        {
            // Key presses are suppressed by default. Nothing happens while a cell is in edit mode,
            // so Insert, Delete and Ctrl+Z keep their normal meaning inside the editor.
            e.SuppressKeyPress = true;
            if ((sender as DataGridView).IsCurrentCellInEditMode) return;
            if (sender.Equals(dgvFTeamPlayers))
            {
                if (e.KeyCode == Keys.Insert)
                {
                    // Insert adds a player through the add handler, with the grid's own toolbar
                    // button as sender. It also clears DeletedRowIndex, so Ctrl+Z can no longer
                    // bring back an earlier row.
                    addToolStripButton3_Click(addToolStripButton3, new EventArgs());
                    e.SuppressKeyPress = false;
                    DeletedRowIndex = -1;
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    // Delete goes through the remove handler. Ctrl+Z (with no Shift or Alt) then
                    // shows the row at DeletedRowIndex again and clears it, so only one removal
                    // can be undone.
                    removeToolStripButton3_Click(removeToolStripButton3, new EventArgs());
                    e.SuppressKeyPress = false;
                }
                else if (e.KeyCode == Keys.Z && e.Control && !e.Shift && !e.Alt && DeletedRowIndex > -1)
                {
                    (sender as DataGridView).Rows[DeletedRowIndex].Visible = true;
                    DeletedRowIndex = -1;
                }
            }
            // The second-team grid uses the same handlers as the first, with its own buttons as
            // senders.
            if (sender.Equals(dgvSTeamPlayers))
            {
                if (e.KeyCode == Keys.Insert)
                {
                    addToolStripButton3_Click(addToolStripButton4, new EventArgs());
                    e.SuppressKeyPress = false;
                    DeletedRowIndex = -1;
                }
                else if (e.KeyCode == Keys.Delete)
                {
                    removeToolStripButton3_Click(removeToolStripButton4, new EventArgs());
                    e.SuppressKeyPress = false;
                }
                else if (e.KeyCode == Keys.Z && e.Control && !e.Shift && !e.Alt && DeletedRowIndex > -1)
                {
                    (sender as DataGridView).Rows[DeletedRowIndex].Visible = true;
                    DeletedRowIndex = -1;
                }
            }
        }
    }
}
