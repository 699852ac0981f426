/*
 * Edits the data for one game in six grids: game info, first and second team info, first and
 * second team players, and a translation table. Toolbar buttons and menu items share the open and
 * new handlers, which choose a grid from the last character of the control's name. ReadCSV
 * rebuilds a grid's columns from a CSV file. Files with a two-column Field/Type, Key/Value or
 * Term/Translate header become one column per line; any other header row defines the columns and
 * each later line becomes a data row. Player rows get IDs from MaxNum, and SetMaxNum recomputes it
 * from both player grids before a load, so IDs stay unique across teams. Paths of loaded files are
 * kept in one field per grid, and the Changed property shows unsaved state in the title bar and
 * status strip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;
using Community.CsharpSqlite.SQLiteClient;
using Newtonsoft.Json;
using BriviTor.Properties;

namespace BriviTor
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Sets the UI language before InitializeComponent, so localized designer resources and
        /// Properties.Resources strings are looked up in the chosen culture. Key defaults to
        /// "DataBaseFileName".
        /// </summary>
        public Form1(bool IsFIBA, bool deserialize)
        {
            this.IsFIBA = IsFIBA;
            Key = "DataBaseFileName";
            try
            {
                // Settings.Default.Language holds an LCID. Only 1049 (Russian) and 1033 (English)
                // are applied; any other value leaves the process culture as it is. Any exception
                // while reading the setting is swallowed, so the form still opens.
                if (Settings.Default.Language == 1049 || Settings.Default.Language== 1033)
                {
                    Application.CurrentCulture = CultureInfo.GetCultureInfo(Settings.Default.Language);
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Settings.Default.Language);
                }
            }
            catch { }

            // Must run after the culture switch, because the designer code reads its resources
            // under the current UI culture.
            InitializeComponent();

            try
            {
                // Captures the form's position and size right after the designer has set them.
                // This constructor ignores a failure here; the other constructor does not.
                BeginLocation = new Point(Location.X, Location.Y);
                BeginSize = new Size(Size.Width, Size.Height);
            }
            catch
            {
            }
            
            Deserialize = deserialize;
        }

        /// <summary>
        /// Same as the other constructor, except the caller supplies Key instead of the
        /// "DataBaseFileName" default, and Deserialize is assigned before the culture switch rather
        /// than at the end.
        /// </summary>
        public Form1(string key, bool IsFIBA, bool deserialize)
        {
            this.IsFIBA = IsFIBA;
            Deserialize = deserialize;
            Key = key;
            try
            {
                if (Settings.Default.Language == 1049 || Settings.Default.Language == 1033)
                {
                    Application.CurrentCulture = CultureInfo.GetCultureInfo(Settings.Default.Language);
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Settings.Default.Language);
                }
            }
            catch { }
            
            InitializeComponent();

            BeginLocation = new Point(Location.X, Location.Y);
            BeginSize = new Size(Size.Width, Size.Height);
        }
  
        /// <summary>
        /// Stores the splitter position as a fraction of the container width. For example, a
        /// distance of 300 on a width of 600 gives 0.5. The resize handler uses this fraction to
        /// keep the same proportion.
        /// </summary>
        private void splitContainer2_SplitterMoved(object sender, SplitterEventArgs e)
        {
            posv = splitContainer2.SplitterDistance * 1.0 / splitContainer2.Width;
        }

        private void splitContainer2_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Reapplies the stored fraction after a resize. For example, a width of 800 with
                // posv 0.5 gives a distance of 400. If the container rejects the distance, for
                // instance when the width is very small, the exception is ignored and the old
                // distance stays.
                splitContainer2.SplitterDistance = (int)Math.Round(splitContainer2.Width * posv);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Shared by the "open" toolbar buttons and the import menu items. The digit at the end of
        /// the sender's name selects the target grid and the dialog title. Senders of any other
        /// type make the handler return without doing anything.
        /// </summary>
        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            DataGridView dgv = null;

            string s = "";
            if (sender.GetType() == typeof(ToolStripButton))
            {
                // Takes the last character of the control name. For example,
                // "openToolStripButton3" or "importPlayersOfTheFirstTeamToolStripMenuItem3" both
                // give "3", the first team's players grid.
                s = ((ToolStripButton)sender).Name.Substring (((ToolStripButton)sender).Name.Length-1);
            }
            else if (sender.GetType() == typeof(ToolStripMenuItem))
            {
                s = ((ToolStripMenuItem)sender).Name.Substring(((ToolStripMenuItem)sender).Name.Length - 1);
            }
            else
                return;

            switch (s)
            {
                case "0":
                    dgv = dgvGameInfo;
                    ofd.Title = Properties.Resources.OpenGameInfo;
                    break;
                case "1":
                    dgv = dgvFTeamInfo;
                    ofd.Title = Properties.Resources.OpenFirstTeamInfo;
                    break;
                case "2":
                    dgv = dgvSTeamInfo;
                    ofd.Title = Properties.Resources.OpenSecondTeamInfo;
                    break;
                case "3":
                    dgv = dgvFTeamPlayers;
                    ofd.Title = Properties.Resources.OpenFPlayers;
                    break;
                case "4":
                    dgv = dgvSTeamPlayers;
                    ofd.Title = Properties.Resources.OpenSPlayers;
                    break;
                case "5":
                    dgv = dgvTrans;
                    ofd.Title = Properties.Resources.OpenTranslate;
                    break;
            }

            // The && short-circuits, so ReadCSV runs only after the user confirms the dialog. Only
            // the first selected file is used. The path is remembered and the data marked as
            // changed only when ReadCSV returns true, that is, when the file exists.
            if (ofd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK && ReadCSV(ofd.FileNames[0], dgv))
            {
                switch (s)
                {
                    case "0":
                        giFile = ofd.FileNames[0];
                        break;
                    case "1":
                        ftiFile = ofd.FileNames[0];
                        break;
                    case "2":
                        stiFile = ofd.FileNames[0];
                        break;
                    case "3":
                        ftpFile = ofd.FileNames[0];
                        break;
                    case "4":
                        stpFile = ofd.FileNames[0];
                        break;
                    case "5":
                        trFile = ofd.FileNames[0];
                        break;
                }
                Changed = true;
            }
        }

        /// <summary>
        /// Loads a template CSV for the selected grid rather than a user-chosen file, and clears
        /// that grid's remembered source path. Templates come from a "CSV" folder beside the
        /// current database file if that folder exists, otherwise from the executable's folder.
        /// </summary>
        private void newToolStripButton_Click(object sender, EventArgs e)
        {
            DataGridView dgv = null;
            string s = "";
            if (sender.GetType() == typeof(ToolStripButton))
            {
                s = ((ToolStripButton)sender).Name.Substring(((ToolStripButton)sender).Name.Length - 1);
            }
            else if (sender.GetType() == typeof (ToolStripMenuItem))
            {
                s = ((ToolStripMenuItem)sender).Name.Substring(((ToolStripMenuItem)sender).Name.Length - 1);
            }
            else
                return;

            string fn = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            string gn = "";
            // _dbf is read directly here. The dbfile property only adds a status-bar update when
            // the value is set.
            if (!string.IsNullOrEmpty(_dbf))
            {
                string p = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_dbf), "CSV");
                if (System.IO.Directory.Exists(p))
                {
                    fn = p;
                }
            }
            switch (s)
            {
                case "0":
                    dgv = dgvGameInfo;
                    giFile = "";
                    fn = System.IO.Path.Combine(fn, "GameInfo.csv");
                    break;
                case "1":
                    dgv = dgvFTeamInfo;
                    ftiFile = "";
                    // Team and player grids also get a companion .sql text file from the same
                    // folder, which is loaded into the grid's Tag further down.
                    gn = Path.Combine(fn, "TeamAppend.sql");
                    fn = System.IO.Path.Combine(fn, "TeamInfo.csv");
                    break;
                case "2":
                    dgv = dgvSTeamInfo;
                    stiFile = "";
                    gn = Path.Combine(fn, "TeamAppend.sql");
                    fn = System.IO.Path.Combine(fn, "TeamInfo.csv");
                    break;
                case "3":
                    dgv = dgvFTeamPlayers;
                    ftpFile = "";
                    gn = Path.Combine(fn, "PlayersAppend.sql");
                    fn = System.IO.Path.Combine(fn, "TeamPlayers.csv");
                    break;
                case "4":
                    dgv = dgvSTeamPlayers;
                    stpFile = "";
                    gn = Path.Combine(fn, "PlayersAppend.sql");
                    fn = System.IO.Path.Combine(fn, "TeamPlayers.csv");
                    break;
                case "5":
                    dgv = dgvTrans;
                    // The translation grid keeps a bare file name, chosen by the current UI
                    // culture: LCID 1049 gives "TranslateRus.csv" and anything else gives
                    // "TranslateEng.csv". The other grids get an empty path instead.
                    trFile = "Translate" +
                             (Thread.CurrentThread.CurrentUICulture.LCID == 1049 ? "Rus.csv" : "Eng.csv");
                    fn = System.IO.Path.Combine(fn, trFile);
                    break;
            }

            // A missing template leaves the grid with no rows and no columns. For the two player
            // grids, the template's rows are dropped so that only the column layout remains and
            // the team starts with no players. The other grids keep the template rows as starting
            // values.
            if (!ReadCSV(fn, dgv))
            {
                dgv.Rows.Clear();
                dgv.Columns.Clear();
            }
            else
                switch (s)
                {
                    case "0":
                        break;
                    case "1":
                        break;
                    case "2":
                        break;
                    case "3":
                        dgv.Rows.Clear();
                        break;
                    case "4":
                        dgv.Rows.Clear();
                        break;
                    case "5":
                        break;
                }

            // The whole .sql file is stored as one string in dgv.Tag, and the reader is closed
            // straight after. If the file is absent, Tag keeps whatever value it had before.
            if (!string.IsNullOrEmpty(gn) && System.IO.File.Exists(gn))
            {
                StreamReader f = System.IO.File.OpenText(gn);
                dgv.Tag = f.ReadToEnd();
                f.Close();
            }
        }
        
        /// <summary>
        /// Returns false only when the file does not exist. Otherwise it clears the grid and
        /// returns true, even for an empty file. The first record decides how the rest of the file
        /// is read: a two-field header of Field/Type, Key/Value or Term/Translate (compared
        /// case-insensitively) turns each later line into a column, and any other header is a list
        /// of column specifications.
        /// </summary>
        private bool ReadCSV(string FileName, DataGridView dgv)
        {
            if (!System.IO.File.Exists(FileName))
                return false;
            dgv.Rows.Clear();
            dgv.Columns.Clear();
            using (CsvReader reader = new CsvReader(FileName))
            {
                reader.TrimColumns = false;
                reader.ReadNextRecord();
                // Field/Type layout: each later line defines one column, and this branch adds no
                // data rows. The second field is stored raw in the column's Tag instead of as a
                // TypeOfColumn.
                if (reader.FieldCount == 2 &&
                    reader.Fields[0].Equals("Field", StringComparison.InvariantCultureIgnoreCase) &&
                    reader.Fields[1].Equals("Type", StringComparison.InvariantCultureIgnoreCase))
                {
                    string[] v = Array.Empty<string>();
                    while (reader.ReadNextRecord())
                    {
                        string c = "";
                        // The column name is the text after the first colon, so "i:Score" gives
                        // "Score". A field with no colon is used whole as the name.
                        int n = reader.Fields[0].IndexOf(':');
                        if (n == -1)
                        {
                            c = reader.Fields[0];
                        }
                        else
                        {
                            string a = reader.Fields[0].Substring(0, n);
                            c = reader.Fields[0].Substring(n + 1);
                        }

                        DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                        // Column names are prefixed with the grid name, so names stay distinct
                        // across grids. For example, dgvGameInfo plus "Score" gives
                        // "dgvGameInfoScore".
                        col.Name = dgv.Name + c;
                        col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                        col.HeaderText = c;
                        col.Tag = reader.FieldCount < 2 ? "" : reader.Fields[1];
                        dgv.Columns.Add(col);
                        Array.Resize(ref v, v.Length + 1);
                        v[v.Length - 1] = reader.FieldCount < 2 ? "" : reader.Fields[1];
                    }
                }
                else if (reader.FieldCount == 2 &&
                    reader.Fields[0].Equals("Key", StringComparison.InvariantCultureIgnoreCase) &&
                    reader.Fields[1].Equals("Value", StringComparison.InvariantCultureIgnoreCase))
                {
                    string[] v = Array.Empty<string>();
                    while (reader.ReadNextRecord())
                    {
                        TypeOfColumn toc = new TypeOfColumn(reader.Fields[0], true);
                        DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                        col.Name = dgv.Name + toc.Name;
                        col.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                        col.Tag = toc;
                        col.HeaderText = toc.Name;
                        // Columns whose CsvType is "i" are right-aligned and take their value type
                        // from TypeOfColumn.ColumnType. All other columns are typed as string.
                        if (toc.CsvType == "i")
                        {
                            // The alignment is set on the cell template, so it applies to cells
                            // created after the column is added.
                            col.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                            col.ValueType = toc.ColumnType;
                        }
                        else
                        {
                            col.ValueType = typeof(string);
                        }

                        dgv.Columns.Add(col);
                        Array.Resize(ref v, v.Length + 1);
                        v[v.Length - 1] = reader.FieldCount < 2 ? "" : reader.Fields[1];
                    }

                    dgv.Rows.Add(v);
                }
                else if (reader.FieldCount == 2 && 
                    reader.Fields[0].Equals("Term", StringComparison.InvariantCultureIgnoreCase) &&
                    reader.Fields[1].Equals("Translate", StringComparison.InvariantCultureIgnoreCase))
                {
                    string[] v = Array.Empty<string>();
                    while (reader.ReadNextRecord())
                    {
                        TypeOfColumn toc = new TypeOfColumn(reader.Fields[0], true);
                        DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn
                        {
                            Name = dgv.Name + toc.Name,
                            AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells,
                            Tag = toc,
                            HeaderText = toc.Name
                        };
                        if (toc.CsvType == "i")
                        {
                            col.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                            col.ValueType = toc.ColumnType;
                        }
                        else
                        {
                            col.ValueType = typeof(string);
                        }
                        
                        dgv.Columns.Add(col);
                        Array.Resize(ref v, v.Length + 1);
                        v[v.Length - 1] = reader.FieldCount < 2 ? "" : reader.Fields[1];
                    }
                    dgv.Rows.Add(v);
                }

                else
                {
                    
                    // Default layout: every grid first gets a hidden ID column tagged "i:ID". The
                    // header fields then add one visible column each.
                    DataGridViewTextBoxColumn cID = new DataGridViewTextBoxColumn();
                    cID.Name = dgv.Name + "ID";
                    cID.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                    cID.HeaderText = "ID";
                    cID.Visible = false;
                    cID.Tag = new TypeOfColumn("i:ID", false);
                    dgv.Columns.Add(cID);
                    // Player grids also get a hidden TeamID column and a visible "#" order column
                    // of type long. This shifts their data columns to start at index 3 instead of
                    // 1, and the row loop below relies on that same offset.
                    if (dgv.Name.EndsWith("TeamPlayers", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cID = new DataGridViewTextBoxColumn();
                        cID.Name = dgv.Name + "TeamID";
                        cID.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                        cID.HeaderText = "TeamID";
                        cID.Visible = false;
                        cID.Tag = new TypeOfColumn("i:TeamID", false);
                        dgv.Columns.Add(cID);
                        cID = new DataGridViewTextBoxColumn();
                        cID.Name = dgv.Name + "ROrd";
                        cID.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
                        cID.ValueType = typeof(long);
                        cID.HeaderText = "#";
                        cID.Visible = true;
                        cID.Tag = new TypeOfColumn("i:ROrd", false);
                        dgv.Columns.Add(cID);
                    }

                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        TypeOfColumn toc = new TypeOfColumn(reader.Fields[i], true);
                        DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn
                        {
                            Name = dgv.Name + toc.Name,
                            AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells,
                            Tag = toc,
                            HeaderText = toc.Name
                        };

                        // Records a mapping from each column's Sourcer to its column name,
                        // skipping "!CLC!". The dictionary is shared by all grids and loads and is
                        // never cleared here, so the first name recorded for a Sourcer is the one
                        // that stays.
                        if (!toc.Sourcer.Equals("!CLC!", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (!change.ContainsKey(toc.Sourcer))
                            {
                                change.Add(toc.Sourcer, toc.Name);
                            }
                        }
                        if (toc.CsvType == "i")
                        {
                            col.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                            col.ValueType = toc.ColumnType;
                        }
                        else
                        {
                            col.ValueType = typeof(string);
                        }

                        dgv.Columns.Add(col);
                    }

                    // This grid was cleared above, so only the other player grid's IDs count. For
                    // example, if the first team holds IDs 0 to 11, second-team players loaded now
                    // start at 12.
                    if (dgv.Name.EndsWith("TeamPlayers", StringComparison.CurrentCultureIgnoreCase))
                    {
                        SetMaxNum();
                    }
                    // Each data line adds one row and fills the ID columns first. The first team
                    // info row gets ID 0 and the second gets ID 1. Player rows get MaxNum as their
                    // ID, their team's ID via GetLong from cell [0,0] of the matching team info
                    // grid, and the grid's RowCount after the add as their order value.
                    while (reader.ReadNextRecord())
                    {
                        dgv.Rows.Add();
                        if (dgv.Equals(dgvFTeamInfo))
                        {
                            dgv[0, dgv.RowCount - 1].Value = 0;
                        }

                        if (dgv.Equals(dgvSTeamInfo))
                        {
                            dgv[0, dgv.RowCount - 1].Value = 1;
                        }

                        if (dgv.Equals(dgvFTeamPlayers))
                        {
                            dgv[0, dgv.RowCount - 1].Value = MaxNum;
                            dgv[1, dgv.RowCount - 1].Value = GetLong(dgvFTeamInfo[0, 0].Value);
                            dgv[2, dgv.RowCount - 1].Value = dgvFTeamPlayers.RowCount;
                        }

                        if (dgv.Equals(dgvSTeamPlayers))
                        {
                            dgv[0, dgv.RowCount - 1].Value = MaxNum;
                            dgv[1, dgv.RowCount - 1].Value = GetLong(dgvSTeamInfo[0, 0].Value);
                            dgv[2, dgv.RowCount - 1].Value = dgvSTeamPlayers.RowCount;
                        }

                        // Field i goes into column i plus the offset (3 for player grids, 1
                        // otherwise), so field 0 of a player line lands in column 3. The loop
                        // stops when either the fields or the columns run out: short lines leave
                        // trailing cells empty and extra fields are ignored.
                        for (int i = 0; i < reader.FieldCount && i + (dgv.Name.EndsWith("TeamPlayers") ? 3 : 1) < dgv.Columns.Count; i++)
                        {
                            int n = i + (dgv.Name.EndsWith("TeamPlayers") ? 3 : 1);
                            // Integer columns are parsed with Convert.ToInt64. Text that does not
                            // parse, such as "" or "12a", leaves the cell null instead of stopping
                            // the load.
                            if (dgv.Columns[n].ValueType != null &&
                                (dgv.Columns[n].ValueType.Equals(typeof (int)) ||
                                 dgv.Columns[n].ValueType.Equals(typeof (long))))
                            {
                                try
                                {
                                    dgv[n, dgv.RowCount - 1].Value = Convert.ToInt64(reader.Fields[i]);
                                }
                                catch
                                {
                                    dgv[n, dgv.RowCount - 1].Value = null;
                                }
                            }
                            else
                            {
                                try
                                {
                                    dgv[n, dgv.RowCount - 1].Value = reader.Fields[i];
                                }
                                catch
                                {
                                    dgv[n, dgv.RowCount - 1].Value = null;
                                }
                            }
                        }
                        // Advances once for every data line read in this branch, for every grid
                        // that uses it and not only the player grids.
                        MaxNum++;
                    }
                }
                
            }

            return true;
        }

        /// <summary>
        /// Form position and size as set by the designer, recorded in the constructors.
        /// </summary>
        public Point BeginLocation { get; set; }
        public Size BeginSize { get; set; }
        private string FibaLogFile = "";
        private string KHLInputPath = "";
        private string KHLInputLogin = "";
        private string KHLInputPassword = "";
        private string KHLStatFile = "";
        private string KHLStatLogin = "";
        private string KHLStatPassword = "";
        private string oldJson = "";
        bool IsFIBA;
        private DataGridView sdgv;
        private int ColumnIndex, sort;
        /// <summary>
        /// Deserialize's initializer of true is always overwritten by both constructors.
        /// </summary>
        bool Deserialize = true,
            DoCircle = true,
            Stoped = true,
            SingleCircle,
            LangCh;
        int bgvl;
        /// <summary>
        /// Starts at 0.5, so the splitter is centred until the user drags it.
        /// </summary>
        double posv = 0.5;
        /// <summary>
        /// Either "DataBaseFileName" or the key passed to the second constructor.
        /// </summary>
        string Key = "";
        /// <summary>
        /// Next ID to give a player row. SetMaxNum sets it, and ReadCSV's default branch increments
        /// it once per line read.
        /// </summary>
        internal long MaxNum;
        /// <summary>
        /// Makes MaxNum one more than the largest ID in column 0 of either player grid.
        /// </summary>
        void SetMaxNum()
        {
            // Starting from 0 means two empty player grids give MaxNum 0. Convert.ToInt32 turns a
            // null cell into 0, so any row with an empty ID pushes MaxNum to at least 1.
            MaxNum = 0;
            foreach (DataGridViewRow row in dgvFTeamPlayers.Rows)
            {
                try
                {
                    int n = Convert.ToInt32(row.Cells[0].Value);
                    if (n >= MaxNum)
                        MaxNum = n + 1;
                }
                catch (Exception ex)
                {
                    // A value that cannot be converted, such as an empty string, shows its message
                    // and the scan moves on to the next row. One message box appears for each such
                    // row.
                    MessageBox.Show(ex.Message);
                }
            }

            // Scanning both grids into the same maximum keeps IDs unique across the two teams. For
            // example, IDs 3 and 7 in the first grid and 5 in the second give MaxNum 8.
            foreach (DataGridViewRow row in dgvSTeamPlayers.Rows)
            {
                try
                {
                    int n = Convert.ToInt32(row.Cells[0].Value);
                    if (n >= MaxNum)
                        MaxNum = n + 1;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        Thread thrd;
        private string giFile = "";
        private string ftiFile = "";
        private string stiFile = "";
        private string ftpFile = "";
        private string stpFile = "";
        private string trFile = "";
        private bool _ch, ClearStat;
        DataGridView dgvGameEvent = new DataGridView();
        int[] cmdprf = new[] {1000, 2000};
        int DeletedRowIndex;
        /// <summary>
        /// Current database file path; the dbfile property wraps it.
        /// </summary>
        private string _dbf = "";
        private string _olddbf = "";

        /// <summary>
        /// Setting the path also shows it in the first status label.
        /// </summary>
        private string dbfile
        {
            get
            {

                return _dbf;
            }
            set
            {
                _dbf = value;
                toolStripStatusLabel1.Text = value;
            }
        }

        /// <summary>
        /// Unsaved-changes flag. Setting it updates the title suffix, the status marker and
        /// toolStripButton6.
        /// </summary>
        private bool Changed
        {
            get
            {
                return _ch;
            }
            set
            {
                // Stores the value in _ch and enables toolStripButton6 only while there are no
                // unsaved changes.
                toolStripButton6.Enabled = !(_ch = value);
                if (value)
                {
                    toolStripStatusLabel2.Text = "*";
                    // The check stops the suffix from being added twice when Changed is set to
                    // true repeatedly.
                    if (!this.Text.EndsWith(" [*]", StringComparison.CurrentCultureIgnoreCase))
                    {
                        this.Text += " [*]";
                    }
                    toolStripStatusLabel2.ToolTipText = Properties.Resources.DataWasBeChanged;
                }
                else
                {
                    if (this.Text.EndsWith(" [*]", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Four is the length of " [*]", so "Game [*]" becomes "Game".
                        this.Text = this.Text.Substring(0, this.Text.Length - 4);
                    }
                    toolStripStatusLabel2.Text = " ";
                    toolStripStatusLabel2.ToolTipText = "";
                }
            }
        }

        /// <summary>
        /// Maps a column's Sourcer to its column name, filled by ReadCSV's default branch.
        /// </summary>
        private Dictionary<string, string> change = new Dictionary<string, string>();

        private System.ComponentModel.IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private StatusStrip statusStrip1;
        private DataGridView dgvGameInfo;
        private ToolStrip toolStrip1;
        private Label label1;
        private SplitContainer splitContainer2;
        private ToolStrip toolStrip2;
        private Label label2;
        private ToolStrip toolStrip3;
        private Label label3;
        private DataGridView dgvFTeamPlayers;
        private ToolStrip toolStrip4;
        private Label label4;
        private DataGridView dgvFTeamInfo;
        private DataGridView dgvSTeamPlayers;
        private ToolStrip toolStrip5;
        private Label label5;
        private DataGridView dgvSTeamInfo;
        /// <summary>
        /// The shared handlers read the trailing digit of these button names: 0 is game info, 1
        /// first team info, 2 second team info, 3 first team players, 4 second team players, 5
        /// translation. Renaming a button changes which grid it targets.
        /// </summary>
        private ToolStripButton newToolStripButton0;
        private ToolStripButton openToolStripButton0;
        private ToolStripButton newToolStripButton3;
        private ToolStripButton openToolStripButton3;
        private ToolStripButton newToolStripButton1;
        private ToolStripButton openToolStripButton1;
        private ToolStripButton newToolStripButton4;
        private ToolStripButton openToolStripButton4;
        private ToolStripButton newToolStripButton2;
        private ToolStripButton openToolStripButton2;
        private OpenFileDialog ofd;
        private SaveFileDialog sfd;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripContainer toolStripContainer1;
        private ToolStrip toolStrip6;
        private ToolStripButton newToolStripButton;
        private ToolStripButton openToolStripButton;
        private ToolStripButton saveToolStripButton;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripButton addToolStripButton3;
        private ToolStripButton removeToolStripButton3;
        private ToolStripButton addToolStripButton4;
        private ToolStripButton removeToolStripButton4;
        private ToolStripSplitButton toolStripSplitButton1;
        private ToolStripMenuItem русскийToolStripMenuItem;
        private ToolStripMenuItem englishToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem clearToolStripMenuItem;
        /// <summary>
        /// Menu items follow the same digit convention, so each import item and toolbar button with
        /// the same suffix opens the same grid.
        /// </summary>
        private ToolStripMenuItem toolStripMenuItem0;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem firstTeamToolStripMenuItem1;
        private ToolStripMenuItem playersOfTheFirstTeamToolStripMenuItem3;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem secondTeamInfoToolStripMenuItem2;
        private ToolStripMenuItem playersOfTheSecondTeamToolStripMenuItem4;
        private ToolStripMenuItem importFromCsvToolStripMenuItem;
        private ToolStripMenuItem gameInfoToolStripMenuItem0;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem firstTeamInfoToolStripMenuItem1;
        private ToolStripMenuItem importPlayersOfTheFirstTeamToolStripMenuItem3;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem importSecondTeamInfoToolStripMenuItem2;
        private ToolStripMenuItem importPlayersOfTheSecondTeamToolStripMenuItem4;
        private ToolStripButton saveToolStripButton0;
        private ToolStripButton saveToolStripButton3;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton SaveToolStripButton1;
        private ToolStripButton saveToolStripButton4;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton saveToolStripButton2;
        private OpenFileDialog ofp;
        private Panel panel4;
        private Panel panel3;
        private Panel panel1;
        private ToolStrip toolStrip7;
        private ToolStripButton newToolStripButton5;
        private ToolStripButton openToolStripButton5;
        private ToolStripButton saveToolStripButton5;
        private Label label6;
        private Panel panel2;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem translationToolStripMenuItem5;
        private ToolStripMenuItem translationsToolStripMenuItem5;
        private ToolStripMenuItem toolStripMenuItem9;
        private ToolStripMenuItem exportGameInfoToolStripMenuItem0;
        private ToolStripMenuItem exportTranslationToolStripMenuItem5;
        private ToolStripSeparator toolStripMenuItem10;
        private ToolStripMenuItem exportFirstTeamInfoToolStripMenuItem1;
        private ToolStripMenuItem exportPlayersOfTheFirstTeamToolStripMenuItem3;
        private ToolStripSeparator toolStripMenuItem11;
        private ToolStripMenuItem exportSecondTeamInfoToolStripMenuItem2;
        private ToolStripMenuItem exportPlayersOfTheSecondTeamToolStripMenuItem4;
        private ToolStripMenuItem importFromWELRIRIODatabaseToolStripMenuItem;
        private ToolStripMenuItem firstTeamToolStripMenuItem;
        private ToolStripMenuItem secondTeamToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem12;
        private ToolStripSeparator toolStripMenuItem13;
        private ToolStripButton toolStripButton3;
        private ToolStripButton toolStripButton4;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripStatusLabel toolStripStatusLabel3;
        private ToolStripMenuItem resetTimeInfoToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem14;
        private ToolStripButton toolStripButton5;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripButton6;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        /// <summary>
        /// The translation grid, filled from a Term/Translate or Key/Value file by ReadCSV. It is
        /// public, unlike the other grids.
        /// </summary>
        public DataGridView dgvTrans;
        private DataGridViewTextBoxColumn Column9;
        private DataGridViewTextBoxColumn Column10;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column6;
        private DataGridViewTextBoxColumn Column11;
        private DataGridViewTextBoxColumn Column12;
        private DataGridViewTextBoxColumn Column7;
        private DataGridViewTextBoxColumn Column8;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewTextBoxColumn Column4;
    }
}
