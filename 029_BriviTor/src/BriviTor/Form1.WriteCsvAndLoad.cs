/*
 * Exports grids to CSV, restores the main form at startup and starts a new database file. WriteCSV
 * turns a grid into CsvRecord rows, taking each visible column's header name from its TypeOfColumn
 * tag; the two single-row grids are written transposed as name/value pairs. Form1_Load applies the
 * saved window layout and takes the database path from the HockeyDataBase key. It then restores or
 * resets the six grids, and when none was restored it opens that database or asks where to create
 * one. The new-database handler offers to save pending changes, then creates the file with a CSV
 * template folder and empty grids.
 */
using Community.CsharpSqlite.SQLiteClient;
using Newtonsoft.Json;
using SLRegServiceLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace BriviTor
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Builds the whole CsvFile in memory and writes it in one call. A column counts only when
        /// its Tag is a TypeOfColumn whose Visible is true, and its CsvName gives the header text.
        /// Returns true whenever writing does not throw; exceptions from the writer reach the
        /// caller.
        /// </summary>
        private bool WriteCSV(string FileName, DataGridView dgv)
        {
            CsvFile sf = new CsvFile();

            // Game info and translations are written transposed, and their grid must have a row 0.
            // A fixed two-field header comes first, then one line per visible column holding its
            // CsvName and the cell in row 0. A column named Name holding Home becomes the line
            // Name,Home.
            if (dgv.Equals(dgvGameInfo) || dgv.Equals(dgvTrans))
            {
                CsvRecord rec = new CsvRecord();
                if (dgv.Equals(dgvGameInfo))
                    rec.Fields.AddRange(new string[] { "Key", "Value" });
                else
                    rec.Fields.AddRange(new string[] { "Term", "Translate" });
                sf.Records.Add(rec);
                for (int i = 0; i < dgv.ColumnCount; i++)
                {
                    if (dgv.Columns[i] != null && dgv.Columns[i].Tag.GetType().Equals(typeof(TypeOfColumn)) && ((TypeOfColumn)dgv.Columns[i].Tag).Visible)
                    {
                        rec = new CsvRecord();
                        rec.Fields.AddRange(new string[] { ((TypeOfColumn)dgv.Columns[i].Tag).CsvName, dgv[i, 0].Value == null ? "" : dgv[i, 0].Value.ToString() });
                        sf.Records.Add(rec);
                    }
                }
            }
            else
            {
                // Other grids keep their shape. The first record lists the CsvNames of the visible
                // columns, and each grid row follows with its cells in the same column order.
                CsvRecord rec = new CsvRecord();
                for (int i = 0; i < dgv.ColumnCount; i++)
                {
                    if (dgv.Columns[i].Tag != null && dgv.Columns[i].Tag.GetType().Equals(typeof(TypeOfColumn)) && ((TypeOfColumn)dgv.Columns[i].Tag).Visible)
                    {
                        rec.Fields.Add(((TypeOfColumn)dgv.Columns[i].Tag).CsvName);
                    }
                }
                // With no visible tagged column no record is added, and the empty sf is still
                // passed to the writer.
                if (rec.Fields.Count > 0)
                {
                    sf.Records.Add(rec);
                    // Example: columns Name (visible), Id (hidden) and No (visible) over two rows
                    // give three records, the header Name,No and then one pair of values per row.
                    for (int i = 0; i < dgv.RowCount; i++)
                    {
                        rec = new CsvRecord();
                        for (int j = 0; j < dgv.ColumnCount; j++)
                        {
                            if (dgv.Columns[j].Tag != null && dgv.Columns[j].Tag.GetType().Equals(typeof(TypeOfColumn)) && ((TypeOfColumn)dgv.Columns[j].Tag).Visible)
                            {
                                // Null and DBNull cells both become empty strings, so each row
                                // keeps exactly one field per header column.
                                rec.Fields.Add(dgv[j, i].Value == null || dgv[j, i].Value == DBNull.Value ? "" : dgv[j, i].Value.ToString());
                            }
                        }
                        sf.Records.Add(rec);
                    }
                }
            }
            // The using block disposes the writer as soon as WriteCsv returns.
            using (CsvWriter cw = new CsvWriter()) cw.WriteCsv(sf, FileName);
            return true;
        }
        /// <summary>
        /// Any finished cell edit sets Changed, which makes the new-database handler ask whether to
        /// save first.
        /// </summary>
        private void dgv_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            bgvl = 0;
            Changed = true;
        }
        private void Form1_Load(object sender, EventArgs e)
        {
            FormWindowState WindowState;
            Point Location;
            Size Size;
            int SplitterDistance;
            int DataGridViewRowHeightValue;
            string LastOpenFile;
            bool DataChanged;
            // Reads the window placement, splitter position, last open file and unsaved flag
            // stored under the form's name.
            DataSaver.FormDeserialize(this.Name, out WindowState, out Location, out Size, out SplitterDistance, out DataGridViewRowHeightValue, out LastOpenFile, out DataChanged);
            // Placement is applied only when Deserialize is set; the file name and changed flag
            // below are taken either way.
            if (Deserialize)
            {
                this.Size = Size;
                this.Location = Location;
                this.WindowState = WindowState;
            }
            dbfile = LastOpenFile;
            Changed = DataChanged;
            toolStripButton5.Visible = !IsFIBA;            

            // A stored splitter distance outside the container's current range throws; the
            // exception is swallowed and the current value stays.
            try
            {
                splitContainer2.SplitterDistance = DataGridViewRowHeightValue;
            }
            catch { }
            try
            {
                // A path stored under HockeyDataBase overrides the last file from the saved state.
                // The value is named by Key, or by DataBaseFileName when Key is empty. If the
                // query throws, dbfile keeps LastOpenFile.
                ISLRegKey key = new SLLocalMachineKeyClass();
                string s = "";
                key.Create("HockeyDataBase");
                key.QueryStringValue(string.IsNullOrEmpty(Key) ? "DataBaseFileName" : Key, out s);
                key.Close();
                dbfile = s;
            }
            catch { }

            // Filled records whether any grid came back from saved state. Each grid is either
            // restored or reset through newToolStripButton_Click, with the toolbar button that
            // identifies it passed as sender.
            bool Filled = false;
            if (Deserialize && DataSaver.CanDeserialize(dgvGameInfo.Name))
            {
                Filled = true;
                DataSaver.DataGridViewDeserialize(ref dgvGameInfo);
            }
            else
                newToolStripButton_Click(newToolStripButton0, new EventArgs());
            if (Deserialize && DataSaver.CanDeserialize(dgvTrans.Name))
            {
                Filled = true;
                DataSaver.DataGridViewDeserialize(ref dgvTrans);
            }
            else
                newToolStripButton_Click(openToolStripButton5, new EventArgs());
            if (Deserialize && DataSaver.CanDeserialize(dgvFTeamInfo.Name))
            {
                Filled = true;
                DataSaver.DataGridViewDeserialize(ref dgvFTeamInfo);
            }
            else
                newToolStripButton_Click(newToolStripButton1, new EventArgs());
            if (Deserialize && DataSaver.CanDeserialize(dgvSTeamInfo.Name))
            {
                Filled = true;
                DataSaver.DataGridViewDeserialize(ref dgvSTeamInfo);
            }
            else
                newToolStripButton_Click(newToolStripButton2, new EventArgs());
            if (Deserialize && DataSaver.CanDeserialize(dgvFTeamPlayers.Name))
            {
                Filled = true;
                DataSaver.DataGridViewDeserialize(ref dgvFTeamPlayers);
            }
            else
                newToolStripButton_Click(newToolStripButton3, new EventArgs());
            if (Deserialize && DataSaver.CanDeserialize(dgvSTeamPlayers.Name))
            {
                Filled = true;
                DataSaver.DataGridViewDeserialize(ref dgvSTeamPlayers);
            }
            else
                newToolStripButton_Click(newToolStripButton4, new EventArgs());

            DataSaver.Clear();
            // Restored rosters keep their IDs, so new players take the next free one.
            SetMaxNum();
            // LCID 1049 is the Russian culture; any other culture shows EN.
            toolStripSplitButton1.Text = Application.CurrentCulture.LCID == 1049 ? "RU" : "EN";
            if (!string.IsNullOrEmpty(Key))
            {
                // Key appears in the title because it also selects which value under
                // HockeyDataBase holds the database path.
                Text += " -- " + Key;
            }

            // A database file is opened here only when no grid was restored.
            if (!Filled)
            {
                try
                {
                    SLLocalMachineKey key = new SLLocalMachineKeyClass();
                    string s = "";
                    key.Create("HockeyDataBase");
                    try
                    {
                        // A throw from the query is treated as no path being stored yet, which
                        // starts the first-run setup in the catch block.
                        key.QueryStringValue(string.IsNullOrEmpty(Key) ? "DataBaseFileName" : Key, out s);
                    }
                    catch
                    {
                        string DirName;
                        // Loops until the user picks a file whose folder exists or can be created.
                        // A failed CreateDirectory falls through and shows the dialog again.
                        while (true)
                        {
                            // Cancelling the file dialog shows a warning. OK reopens the dialog,
                            // while Cancel closes the form and returns, so nothing else in Load
                            // runs.
                            if (sfd.ShowDialog(this) != DialogResult.OK)
                            {
                                if (MessageBox.Show(this, Properties.Resources.MastDBPath, Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                                {
                                    key.Close();
                                    this.LangCh = false;
                                    Changed = false;
                                    Close();
                                    return;
                                }
                            }
                            else
                            {
                                s = sfd.FileName;
                                DirName = Path.GetDirectoryName(s);
                                if (Directory.Exists(DirName)) break;
                                try
                                {
                                    Directory.CreateDirectory(DirName);
                                    break;
                                }
                                catch { }
                            }
                        }
                        //CSV
                        DirName = Path.Combine(DirName, "CSV");
                        // The CSV folder beside the chosen file is seeded with every .csv found
                        // next to the executable. This happens only when the folder does not exist
                        // yet, so an existing folder is left untouched.
                        if (!Directory.Exists(DirName))
                        {
                            Directory.CreateDirectory(DirName);
                            string[] AvlblF = Directory.GetFiles(Path.GetDirectoryName(Application.ExecutablePath), "*.csv");
                            foreach (string v in AvlblF)
                            {
                                File.Copy(v, Path.Combine(DirName, Path.GetFileName(v)));
                            }
                        }

                        // The chosen path is stored under the same value name, so the next start
                        // finds it and skips this setup.
                        key.SetStringValue(string.IsNullOrEmpty(Key) ? "DataBaseFileName" : Key, s, 1);
                    }

                    key.Close();
                    dbfile = s;
                    // The path may name a file that does not exist yet. OpenDB runs only when it
                    // exists, while dbfile keeps the path either way.
                    if (File.Exists(s))
                    {
                        this.OpenDB(s);
                    }

                    // Changed is cleared after opening. Any exception in this block is swallowed,
                    // leaving the form open in whatever state it reached.
                    Changed = false;
                }
                catch { }
            }
        }
        /// <summary>
        /// Starts a new database. Pending changes are saved or discarded first, then the user picks
        /// the new file.
        /// </summary>
        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Changed)
            {
                // Yes saves, No discards, and Cancel leaves everything as it is.
                DialogResult dr = MessageBox.Show(this, Properties.Resources.DataNotSaved, Properties.Resources.CreateNew, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
                if (dr == DialogResult.Cancel)
                {
                    return;
                }
                if (dr == DialogResult.Yes)
                {
                    string s = dbfile;
                    // With no current file the save path must be asked for. Because dbfile is
                    // empty here, the dialog always starts in the default directory with a name
                    // built from today's date in yyyyMMdd form.
                    if (string.IsNullOrEmpty(s))
                    {
                        using (SaveFileDialog op = new SaveFileDialog())
                        {
                            op.Title = Properties.Resources.SaveTitleDatabase;
                            op.Filter = Properties.Resources.SaveFilterDB;
                            op.FilterIndex = 0;
                            op.DefaultExt = ".TitleDB";
                            SLDefaultDirectories ldd = new SLDefaultDirectoriesClass();
                            op.InitialDirectory = string.IsNullOrEmpty(dbfile) ? ldd.GetDefaultDirectory() : Path.GetDirectoryName(dbfile);
                            op.FileName = string.IsNullOrEmpty(dbfile) ? DateTime.Now.ToString("yyyyMMdd") + ".TitleDB" : Path.GetFileName(dbfile);
                            if (op.ShowDialog(this) == DialogResult.OK)
                            {
                                s = op.FileNames[0];
                            }
                            else return;
                        }
                    }

                    // A failed save ends the command, so the current data stays loaded.
                    if (!SaveDB(s)) return;
                }
            }
            // Cancelling this second dialog changes nothing, even after a Yes answer has already
            // saved the old data.
            using (SaveFileDialog op = new SaveFileDialog())
            {
                op.Title = Properties.Resources.SaveTitleDatabase;
                op.Filter = Properties.Resources.SaveFilterDB;
                op.FilterIndex = 0;
                op.DefaultExt = ".TitleDB";
                SLDefaultDirectories ldd = new SLDefaultDirectoriesClass();
                op.InitialDirectory = string.IsNullOrEmpty(dbfile) ? ldd.GetDefaultDirectory() : Path.GetDirectoryName(dbfile);
                op.FileName = string.IsNullOrEmpty(dbfile) ? DateTime.Now.ToString("yyyyMMdd") + ".TitleDB" : Path.GetFileName(dbfile);
                if (op.ShowDialog(this) == DialogResult.OK)
                {
                    this.dbfile = op.FileNames[0];
                    string DirName = Path.Combine(Path.GetDirectoryName(dbfile), "CSV");
                    // Template CSVs are copied only when the CSV folder is created, as in the
                    // first-run setup.
                    if (!Directory.Exists(DirName))
                    {
                        Directory.CreateDirectory(DirName);
                        string[] AvlblF = Directory.GetFiles(Path.GetDirectoryName(Application.ExecutablePath), "*.csv");
                        foreach (string v in AvlblF)
                        {
                            File.Copy(v, Path.Combine(DirName, Path.GetFileName(v)));
                        }
                    }

                    this.Changed = false;
                    // GameEvent.csv is read from the new CSV folder into dgvGameEvent before the
                    // grids are reset through newToolStripButton_Click with buttons 0 to 5.
                    this.ReadCSV(Path.Combine(Path.GetDirectoryName(this.dbfile), "CSV\\GameEvent.csv"), this.dgvGameEvent);
                    this.newToolStripButton_Click(this.newToolStripButton0, new EventArgs());
                    this.newToolStripButton_Click(this.newToolStripButton1, new EventArgs());
                    this.newToolStripButton_Click(this.newToolStripButton2, new EventArgs());
                    this.newToolStripButton_Click(this.newToolStripButton3, new EventArgs());
                    this.newToolStripButton_Click(this.newToolStripButton4, new EventArgs());
                    this.newToolStripButton_Click(this.newToolStripButton5, new EventArgs());
                    this._olddbf = "";
                    // SaveDB writes the empty grids to the new path at once, so the file exists on
                    // disk, and a BASE folder is then created beside it.
                    SaveDB(this.dbfile);
                    string FDirName = Path.Combine(Path.GetDirectoryName(this.dbfile), "BASE");
                    if (!Directory.Exists(FDirName))
                    {
                        Directory.CreateDirectory(FDirName);
                    }
                }
            }
        }
    }
}
