/*
 * Holds a table of string-array rows with per-column width descriptions, plus a selected row that
 * raises an event when it changes. A source is created from a name and path, copied from another
 * source, or read from an XML element whose Column children carry only widths. Save writes that
 * same shape back, with the path stored relative to a base directory. Subclasses supply the type
 * name and the loading and saving of rows, while the base gives bounds-checked access to columns,
 * rows and cells and marks itself modified when rows are added or removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace LordeVan
{
	/// <summary>
	/// Header is fixed at construction but Width stays settable, because the list view writes a
	/// user-resized width back into it; a width of -1 means no stored width and the control
	/// auto-sizes that column.
	/// </summary>
	class ColumnDescription
	{
		internal ColumnDescription(string header, int width)
		{
			Header = header;
			Width = width;
		}

		internal string Header { get; private set; }
		internal int Width { get; set; }
	}

	abstract class DataSource
	{
		public abstract string TypeName { get; }

		protected string _Path;
		private string[] _selectedRow;

		internal DataSource(string name, string path)
		{
			Id = Guid.NewGuid();
			Name = name;
			_Path = path;
			_selectedRow = null;
			Columns = null;
			Rows = new List<string[]>();
		}

		/// <summary>
		/// The column array clone is shallow, so both sources share the same ColumnDescription
		/// objects; the row list is new but holds the same row arrays, and Rows stays null if the
		/// source's Rows is null.
		/// </summary>
		internal DataSource(DataSource dataSource)
		{
			Id = dataSource.Id;
			Name = dataSource.Name;
			_Path = dataSource.Path;
			if (dataSource.SelectedRow != null)
				_selectedRow = (string[])dataSource.SelectedRow.Clone();
			else
				_selectedRow = null;
			if (dataSource.Columns != null)
				Columns = (ColumnDescription[])dataSource.Columns.Clone();
			else
				Columns = null;
			if (dataSource.Rows != null)
				Rows = new List<string[]>(dataSource.Rows);
		}

		/// <summary>
		/// Headers come back empty because only widths are stored, and a Column element without a
		/// readable integer Width gets -1; the stored relative path is joined to baseDirectory,
		/// mirroring Save.
		/// </summary>
		internal DataSource(XmlNode xmlDataSource, string baseDirectory)
		{
			Id = new Guid(XmlHelper.GetAttributeByName(xmlDataSource, "Id").Value);
			XmlAttribute att = XmlHelper.GetAttributeByName(xmlDataSource, "Name");
			if (att != null)
				Name = att.Value;
			else
				Name = "Unknown";
			_Path = System.IO.Path.Combine(baseDirectory, XmlHelper.GetAttributeByName(xmlDataSource, "Path").Value);
			_selectedRow = null;
			List<ColumnDescription> columnDecriptions = new List<ColumnDescription>();
			foreach (XmlNode xmlColumn in xmlDataSource.ChildNodes)
				if (xmlColumn.NodeType == XmlNodeType.Element && string.Compare(xmlColumn.Name, "Column", true) == 0)
				{
					int nWidth = 0;
					if (XmlHelper.GetIntAttribute(xmlColumn,"Width",out nWidth))
						columnDecriptions.Add(new ColumnDescription("", nWidth));
					else
						columnDecriptions.Add(new ColumnDescription("", -1));
				}
			Columns = columnDecriptions.ToArray();
			Rows = new List<string[]>();
		}
		internal Guid Id { get; private set; }
		internal string Name { get; set; }
		public virtual string Path
		{
			get
			{
				return _Path;
			}
			set
			{
				_Path = value;
			}
		}
		internal bool IsModified { get; set; }

		public abstract void UpdateData();

		public virtual string[] SelectedRow
		{
			get
			{
				return _selectedRow;
			}
			set
			{
				// Reference comparison: assigning the array already held does nothing, so the
				// event fires only when a different array or null is set.
				if (_selectedRow != value)
				{
					_selectedRow = value;
					if (SelectedRowChanged != null)
						SelectedRowChanged(this, EventArgs.Empty);
				}
			}
		}
		internal ColumnDescription[] Columns { get; set; }
		internal List<string[]> Rows { get; set; }
		internal event EventHandler SelectedRowChanged;

		public abstract bool SaveData();

		/// <summary>
		/// The path is written relative to baseDirectory so the XML constructor can rebuild it, and
		/// widths use the invariant culture so reading them back does not depend on locale; headers
		/// and rows are not written here.
		/// </summary>
		public virtual XmlNode Save(XmlNode xmlParent, string baseDirectory)
		{
			XmlNode xmlDataSource = xmlParent.AppendChild(xmlParent.OwnerDocument.CreateElement("DataSource"));
			XmlHelper.AppendAttribute(xmlDataSource, "Id", Id.ToString());
			XmlHelper.AppendAttribute(xmlDataSource, "Path", Utils.GetRelativePath(Path, baseDirectory));
			if (!string.IsNullOrEmpty(Name))
				XmlHelper.AppendAttribute(xmlDataSource, "Name", Name);
			if (Columns != null)
				for (int i = 0; i < Columns.Length; i++)
				{
					XmlNode xmlColumn = xmlDataSource.AppendChild(xmlParent.OwnerDocument.CreateElement("Column"));
					XmlHelper.AppendAttribute(xmlColumn, "Width", 
						Columns[i].Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
				}
			return xmlDataSource;
		}

		internal int GetHeadersCount() { if (Columns == null) return 0; return Columns.Length; }
		internal virtual ColumnDescription GetColumnDescription(int column) {
			if (Columns == null || column < 0 || column >= Columns.Length)
				return null;
			return Columns[column];
		}
		internal virtual string[] this[int nRow] {
			get
			{
				if (0 <= nRow && nRow < Rows.Count)
					return Rows[nRow];
				return null;
			}
		}
		/// <summary>
		/// Takes column first, then row, and returns null for any out-of-range index, including a
		/// column past the end of a short row.
		/// </summary>
		internal virtual string this[int column, int row] {
			get
			{
				if (row < 0 || row >= Rows.Count || column < 0 || column >= Rows[row].Length)
					return null;
				return Rows[row][column];
			}
		}
		/// <summary>
		/// Silently ignores a row whose length differs from the column count, for example a 2-cell
		/// row when 3 columns exist, and any row while Columns is null; IsModified is set only when
		/// the row is added.
		/// </summary>
		internal void AddRow(string[] row)
		{
			if (row == null || Columns == null || row.Length != Columns.Length)
				return;
			Rows.Add(row);
			IsModified = true;
		}
		/// <summary>
		/// Out-of-range column gives null; otherwise the raw cell text is returned.
		/// </summary>
		public virtual string GetElementDescription(string[] row, int column) {
			if (column < 0 || column >= row.Length)
				return null;
			return row[column];
		}
		/// <summary>
		/// List.Remove compares arrays by reference, so only that exact array instance is removed;
		/// IsModified is set even when nothing matched.
		/// </summary>
		internal void RemoveRow(string[] row) {
			Rows.Remove(row);
			IsModified = true;
		}
	}
}
