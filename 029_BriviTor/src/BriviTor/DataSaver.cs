/*
 * Saves the main window's geometry and settings, and each grid's columns and rows, with
 * BinaryFormatter. Each form or grid gets one file, named after it plus ".form" or ".grid". The
 * form state is a plain object array, so FormSerialize and FormDeserialize must agree on the index
 * of each value. Grids go through the private GridData class. Read turns every failure, such as a
 * missing or unreadable file, into null, and the callers treat null as nothing saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace BriviTor
{
    /// <summary>
    /// Keeps the main window's state between starts, and the grids' columns and rows while the form is
    /// rebuilt (a language change), in files under the user's local application data folder.
    /// </summary>
    public static class DataSaver
    {
        private const string GridExt = ".grid";

        private static string Folder
        {
            get
            {
                string p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BriviTor");
                // CreateDirectory does nothing if the folder exists, so each read and write can
                // count on the folder being there.
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// Each Columns entry holds six strings: name, header text, tag kind ("t" for a
        /// TypeOfColumn, "s" otherwise), tag text, assembly-qualified value type, and "1" or "0"
        /// for visibility. RowVisible runs parallel to Rows.
        /// </summary>
        [Serializable]
        private sealed class GridData
        {
            public string Tag;
            public List<string[]> Columns = new List<string[]>();
            public List<object[]> Rows = new List<object[]>();
            public List<bool> RowVisible = new List<bool>();
        }

        private static void Write(string file, object data)
        {
            // File.Create overwrites any earlier file of the same name.
            using (var s = File.Create(Path.Combine(Folder, file)))
            {
                new BinaryFormatter().Serialize(s, data);
            }
        }

        private static object Read(string file)
        {
            try
            {
                using (var s = File.OpenRead(Path.Combine(Folder, file)))
                {
                    return new BinaryFormatter().Deserialize(s);
                }
            }
            catch
            {
                return null;
            }
        }

        public static void FormSerialize(string formName, FormWindowState windowState, Point location, Size size,
            int rowHeight, int splitterDistance, string lastOpenFile, bool dataChanged)
        {
            // Index order: window state, x, y, width, height, row height, splitter distance, last
            // file (null stored as ""), changed flag.
            Write(formName + ".form", new object[] { (int)windowState, location.X, location.Y, size.Width, size.Height,
                rowHeight, splitterDistance, lastOpenFile ?? "", dataChanged });
        }

        /// <summary>
        /// With nothing saved, the open form of that name gives its current values and the splitter -1.
        /// </summary>
        public static void FormDeserialize(string formName, out FormWindowState windowState, out Point location, out Size size,
            out int rowHeight, out int splitterDistance, out string lastOpenFile, out bool dataChanged)
        {
            var v = Read(formName + ".form") as object[];
            // Null when no open form has this name, and then the location falls back to
            // Point.Empty and the size to 800 by 600.
            Form form = Application.OpenForms[formName];
            windowState = v != null ? (FormWindowState)(int)v[0] : FormWindowState.Normal;
            location = v != null ? new Point((int)v[1], (int)v[2]) : form?.Location ?? Point.Empty;
            size = v != null ? new Size((int)v[3], (int)v[4]) : form?.Size ?? new Size(800, 600);
            rowHeight = v != null ? (int)v[5] : 0;
            // -1 tells the caller that no splitter position was saved.
            splitterDistance = v != null ? (int)v[6] : -1;
            lastOpenFile = v != null ? (string)v[7] : "";
            dataChanged = v != null && (bool)v[8];
        }

        public static void DataGridViewSerialize(DataGridView dgv)
        {
            // Only a string tag is kept; a tag of any other type is saved as null.
            var data = new GridData { Tag = dgv.Tag as string };
            foreach (DataGridViewColumn c in dgv.Columns)
            {
                var toc = c.Tag as TypeOfColumn;
                data.Columns.Add(new[] { c.Name, c.HeaderText, toc != null ? "t" : "s", toc != null ? toc.TypeString : c.Tag as string,
                    c.ValueType?.AssemblyQualifiedName, c.Visible ? "1" : "0" });
            }
            foreach (DataGridViewRow r in dgv.Rows)
            {
                // The placeholder row for new entries holds no data and is not saved.
                if (r.IsNewRow) continue;
                var values = new object[dgv.ColumnCount];
                // Values are taken by column index, so each row array lines up with the order of
                // Columns.
                for (int i = 0; i < values.Length; i++) values[i] = r.Cells[i].Value;
                data.Rows.Add(values);
                data.RowVisible.Add(r.Visible);
            }
            Write(dgv.Name + GridExt, data);
        }

        public static bool CanDeserialize(string name)
        {
            // True only if the grid file exists and reads back as GridData.
            return Read(name + GridExt) is GridData;
        }

        public static void DataGridViewDeserialize(ref DataGridView dgv)
        {
            var data = Read(dgv.Name + GridExt) as GridData;
            if (data == null) return;
            // The grid's current content is dropped only after a saved file has been read, so a
            // grid with nothing saved keeps what it had.
            dgv.Rows.Clear();
            dgv.Columns.Clear();
            dgv.Tag = data.Tag;
            foreach (string[] c in data.Columns)
            {
                var col = new DataGridViewTextBoxColumn
                {
                    Name = c[0],
                    HeaderText = c[1],
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells,
                    Tag = c[2] == "t" ? new TypeOfColumn(c[3]) : (object)c[3],
                    Visible = c[5] == "1"
                };
                // Type.GetType returns null for a type name it cannot resolve, which leaves
                // ValueType unset.
                if (c[4] != null) col.ValueType = Type.GetType(c[4]);
                // Columns whose CSV type is "i" get right-aligned cells, as numbers would.
                if ((col.Tag as TypeOfColumn)?.CsvType == "i")
                    col.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgv.Columns.Add(col);
            }
            for (int i = 0; i < data.Rows.Count; i++)
            {
                // Rows.Add fills cells in column order from the saved array and returns the new
                // row's index, which is then used to restore its visibility.
                int n = dgv.Rows.Add(data.Rows[i]);
                dgv.Rows[n].Visible = data.RowVisible[i];
            }
        }

        /// <summary>
        /// Drops the saved grids (the window state stays).
        /// </summary>
        public static void Clear()
        {
            // Only the ".grid" files match, so the ".form" window state survives.
            foreach (string f in Directory.GetFiles(Folder, "*" + GridExt))
            {
                File.Delete(f);
            }
        }
    }
}
