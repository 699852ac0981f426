/*
 * Shows one DataSource in a details-mode ListView with a toolbar for adding, removing, modifying,
 * refreshing and exporting rows. Each list item keeps its row array in Tag, so selection, removal
 * and edits act on the same array instance held in DataSource.Rows. Toolbar clicks and the
 * project's keyboard actions share the same handlers, which do nothing unless this control has
 * focus, so only the focused control answers a shortcut. For timer sources, selecting a row starts
 * the named timer and leaving it stops it; directory sources are shown read-only.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using LordeVan.DataSources;
using LordeVan.Timers;

namespace LordeVan
{
	internal class DataSourceControl : UserControl
	{
		private System.ComponentModel.IContainer components;
		private ListView _dataListView;
		private ToolStrip _toolStrip;
		private ToolStripButton _addRowButton;
		private ToolStripButton _refreshButton;
		private ToolStripButton _removeButton;
		private ToolStripButton _modifyButton;
		private ToolStripButton _exportButton;
		private ToolStripSeparator _separator1;
		private int _dataListView_SelectedIndex = -1;
		private SaveFileDialog _csvSaveFileDialog;
		/// <summary>
		/// Set on Enter and cleared on Leave; every control subscribes to the same project actions,
		/// so the handlers check this to act only in the focused one.
		/// </summary>
		private bool isActive = false;
		public DataSourceControl(DataSource dataSource)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			DataSource = dataSource;
			// Timer renames are mirrored into the rows, and Add stays enabled only while the row
			// count differs from the project's timer count.
			if (dataSource is TimerDataSource)
			{
				((TimerDataSource)dataSource).Source.RenameTimer += new SLTimer.RenameTimerHandler(Source_RenameTimer);
				_addRowButton.Enabled = (DataSource.Rows.Count != MainForm.Project._Timers.Count);
				_exportButton.Visible = false;
			}
			// Directory sources keep only the refresh button.
			if (DataSource is DirectoryDataSource)
			{
				_addRowButton.Visible = false;
				_removeButton.Visible = false;
				_modifyButton.Visible = false;
				_separator1.Visible = false;
				_exportButton.Visible = false;
			}
			UpdateData();
			// Подписываемся на событие изменения проекта
			MainForm.Project.ShortcutsModified += new EventHandler(_project_ShortcutsModified);
			// Passing true subscribes the handlers to the project actions once; later shortcut
			// changes pass false, so only tooltips are refreshed and no handler is added twice.
			ShortcutsModified(true);
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Keys go to the data-source and broadcast action groups before normal processing;
			// returning true stops further handling of the key.
			if (MainForm.Project.ActionsGroups["TemplateDataSources"].PerformClick(new KeyEventArgs(keyData)))
				return true;
			if (MainForm.Project.ActionsGroups["TemplateBroadcast"].PerformClick(new KeyEventArgs(keyData)))
				return true;
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Each row's first cell holds a timer name, and the list item showing a row holds that
		/// row in its Tag, so the item is found by reference whatever the list order.
		/// </summary>
		private void Source_RenameTimer(object sender, RenameTimerArgs e)
		{
			// With no columns there is no name cell to rename; the source's Path also takes the
			// new timer name.
			if (DataSource.GetHeadersCount() < 1)
				return;
			DataSource.Path = e.NewName;
			foreach (string[] row in DataSource.Rows)
			{
				if (row[0] == e.OldName)
				{
					row[0] = e.NewName;
					foreach (ListViewItem item in _dataListView.Items)
						if (item.Tag == row)
							item.Text = e.NewName;
				}
			}
		}

		public DataSource DataSource { get; private set; }

		/// <summary>
		/// Columns are rebuilt only when their count differs from the list's current columns, since
		/// ListView.Clear removes both columns and items; otherwise only the items are cleared.
		/// </summary>
		private void UpdateData()
		{
			if (DataSource == null)
			{
				_dataListView.Clear();
				return;
			}
			int nColumns = DataSource.GetHeadersCount();
			if (nColumns < 1)
			{
				_dataListView.Clear();
				return;
			}
			if (nColumns != _dataListView.Columns.Count)
			{
				_dataListView.Clear();
				for (int i = 0; i < nColumns; i++)
				{
					ColumnDescription columnDescription = DataSource.GetColumnDescription(i);
					if (columnDescription == null)
						continue;
					if (columnDescription.Width >= 0)
						_dataListView.Columns.Add(columnDescription.Header, columnDescription.Width);
					else
						_dataListView.Columns.Add(columnDescription.Header);
				}
			}
			else
				_dataListView.Items.Clear();
			// Cell 0 becomes the item text and cells 1 to n-1 its sub-items.
			foreach (string[] row in DataSource.Rows)
			{
				ListViewItem item = new ListViewItem(DataSource.GetElementDescription(row, 0));
				for (int j = 1; j < nColumns; j++)
					item.SubItems.Add(DataSource.GetElementDescription(row, j));
				item.Tag = row;
				_dataListView.Items.Add(item);
			}
			if (DataSource is TimerDataSource)
				_addRowButton.Enabled = (_dataListView.Items.Count != MainForm.Project._Timers.Count);
			// nCol advances only for columns that were added, keeping it aligned with the list's
			// column indices. A width of -1 auto-sizes the first column to its header and the
			// others to their content; widths {-1, 120} size column 0 to its header and set column
			// 1 to 120 pixels.
			int nCol = 0;
			for (int i = 0; i < nColumns; i++)
			{
				ColumnDescription widthDescription = DataSource.GetColumnDescription(i);
				if (widthDescription == null)
					continue;
				int nWidth = widthDescription.Width;
				if (nWidth == -1)
				{
					if (nCol == 0)
						_dataListView.AutoResizeColumn(nCol, ColumnHeaderAutoResizeStyle.HeaderSize);
					else
						_dataListView.AutoResizeColumn(nCol, ColumnHeaderAutoResizeStyle.ColumnContent);
				}
				else
				{
					_dataListView.AutoResizeColumn(nCol, ColumnHeaderAutoResizeStyle.None);
					_dataListView.Columns[nCol].Width = nWidth;
				}
				nCol++;
			}
		}

		/// <summary>
		/// For timer sources the timer is looked up by the row's first cell; the old row's timer is
		/// stopped before the new selection is stored and its timer started.
		/// </summary>
		private void _dataListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_dataListView.SelectedItems.Count < 1)
			{
				if (DataSource is TimerDataSource && DataSource.SelectedRow != null)
				{
					StopTimer(MainForm.Project._Timers[DataSource.SelectedRow[0]]);
				}
				DataSource.SelectedRow = null;
				_removeButton.Enabled = false;
				_modifyButton.Enabled = false;
				_dataListView_SelectedIndex = -1;
				return;
			}

			if (DataSource is TimerDataSource && DataSource.SelectedRow != null)
			{
				StopTimer(MainForm.Project._Timers[DataSource.SelectedRow[0]]);
			}

			DataSource.SelectedRow = (string[])(_dataListView.SelectedItems[0].Tag);

			if (DataSource is TimerDataSource && DataSource.SelectedRow != null)
			{
				StartTimer(MainForm.Project._Timers[DataSource.SelectedRow[0]]);
			}

			_removeButton.Enabled = true;
			_modifyButton.Enabled = true;
			_dataListView_SelectedIndex = _dataListView.SelectedIndices[0];
		}

		private void StartTimer(SLTimer timer)
		{
			if (timer == null)
				return;
			MainForm.TimersForm.StartTimer(timer);
		}

		private void StopTimer(SLTimer timer)
		{
			if (timer == null)
				return;
			MainForm.TimersForm.StopTimer(timer);
		}

		private void _project_ShortcutsModified(object sender, EventArgs e)
		{
			ShortcutsModified(false);
		}
		/// <summary>
		/// ApplyResources reloads each button's base tooltip from LayerForm's resources before the
		/// shortcut is appended, so repeated calls do not pile up key suffixes.
		/// </summary>
		private void ShortcutsModified(bool bSetPerformed)
		{
			// Устанавливаем горячие клавиши и обработчики событий
			ActionsGroup ag = MainForm.Project.ActionsGroups["TemplateDataSources"];
			if (ag != null)
			{
				System.ComponentModel.ComponentResourceManager resources =
					new System.ComponentModel.ComponentResourceManager(typeof(LayerForm));
				Action a = (Action)ag["AddRow"];
				if (bSetPerformed)
					a.Performed += new EventHandler(_addRowButton_Click);
				resources.ApplyResources(this._addRowButton, "_addRowButton");
				if (a.Keys != Keys.None)
					this._addRowButton.ToolTipText += " (" + a.Keys.ToString() + ")";

				a = (Action)ag["RemoveRow"];
				if (bSetPerformed)
					a.Performed += new EventHandler(_removeButton_Click);
				resources.ApplyResources(this._removeButton, "_removeButton");
				if (a.Keys != Keys.None)
					this._removeButton.ToolTipText += " (" + a.Keys.ToString() + ")";

				a = (Action)ag["ModifyRow"];
				if (bSetPerformed)
					a.Performed += new EventHandler(_modifyButton_Click);
				resources.ApplyResources(this._modifyButton, "_modifyButton");
				if (a.Keys != Keys.None)
					this._modifyButton.ToolTipText += " (" + a.Keys.ToString() + ")";

				a = (Action)ag["RefreshData"];
				if (bSetPerformed)
					a.Performed += new EventHandler(_refreshButton_Click);
				resources.ApplyResources(this._refreshButton, "_refreshButton");
				if (a.Keys != Keys.None)
					this._refreshButton.ToolTipText += " (" + a.Keys.ToString() + ")";

				a = (Action)ag["ExportData"];
				if (bSetPerformed)
					a.Performed += new EventHandler(_exportButton_Click);
				resources.ApplyResources(this._exportButton, "_exportButton");
				if (a.Keys != Keys.None)
					this._exportButton.ToolTipText += " (" + a.Keys.ToString() + ")";
			}
		}
		private void DataSourceControl_Enter(object sender, EventArgs e)
		{
			isActive = true;
		}

		private void DataSourceControl_Leave(object sender, EventArgs e)
		{
			isActive = false;
		}

		/// <summary>
		/// After a confirmed dialog the new row is added to the source and shown as a new item; for
		/// timer sources the dialog receives the timer names already listed, and Add is
		/// re-evaluated against the project's timer count.
		/// </summary>
		private void _addRowButton_Click(object sender, EventArgs e)
		{
			if (!isActive)
				return;
			int nColumns = DataSource.GetHeadersCount();
			if (nColumns < 1)
				return;

			if (DataSource is TimerDataSource)
			{
				TimerDataSource tds = DataSource as TimerDataSource;
				ArrayList timers = new ArrayList();
				foreach (ListViewItem li in _dataListView.Items)
					timers.Add(li.Text);
				using (AddTimerForm addTimer = new AddTimerForm(tds, (string[])timers.ToArray(typeof(string))))
				{
					if (addTimer.ShowDialog(this.ParentForm) == System.Windows.Forms.DialogResult.OK)
					{
						DataSource.AddRow(addTimer.Row);
						ListViewItem item = new ListViewItem(DataSource.GetElementDescription(addTimer.Row, 0));
						for (int j = 1; j < nColumns; j++)
							item.SubItems.Add(DataSource.GetElementDescription(addTimer.Row, j));
						item.Tag = addTimer.Row;
						_dataListView.Items.Add(item);
						item.EnsureVisible();
					}
				}
				_addRowButton.Enabled = (_dataListView.Items.Count != MainForm.Project._Timers.Count);
				return;
			}
			using (AddRowForm addRow = new AddRowForm(DataSource))
			{
				if (addRow.ShowDialog(this.ParentForm) == System.Windows.Forms.DialogResult.OK)
				{
					DataSource.AddRow(addRow.Row);
					ListViewItem item = new ListViewItem(DataSource.GetElementDescription(addRow.Row, 0));
					for (int j = 1; j < nColumns; j++)
						item.SubItems.Add(DataSource.GetElementDescription(addRow.Row, j));
					item.Tag = addRow.Row;
					_dataListView.Items.Add(item);
					item.EnsureVisible();
				}
			}
		}

		/// <summary>
		/// Needs exactly one selected item and a Yes answer; the row is removed from the source
		/// through the item's Tag before the item leaves the list.
		/// </summary>
		private void _removeButton_Click(object sender, EventArgs e)
		{
			if (!isActive)
				return;
			if (_dataListView.SelectedItems.Count != 1)
				return;
			if (MessageBox.Show(this, Resources.Messages.RemoveSelectedRows,
				Resources.Captions.RemoveRows, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
				== DialogResult.No)
				return;
			DataSource.RemoveRow((string[])(_dataListView.SelectedItems[0].Tag));
			_dataListView.Items.Remove(_dataListView.SelectedItems[0]);
			if (DataSource is TimerDataSource)
				_addRowButton.Enabled = (_dataListView.Items.Count != MainForm.Project._Timers.Count);
		}

		/// <summary>
		/// Edits in place: the old array is removed, the dialog's values are copied into that same
		/// array, and it is added back, so the item's Tag and SelectedRow still point at it while
		/// the row moves to the end of Rows. CopyTo requires the dialog's row to be no longer than
		/// the original.
		/// </summary>
		private void _modifyButton_Click(object sender, EventArgs e)
		{
			if (!isActive)
				return;
			if (_dataListView.SelectedItems.Count != 1)
				return;
			ListViewItem selectedItem = _dataListView.SelectedItems[0];
			string[] row = (string[])(selectedItem.Tag);
			if (DataSource is TimerDataSource)
			{
				TimerDataSource tds=DataSource as TimerDataSource;
				ArrayList timers = new ArrayList();
				foreach (ListViewItem li in _dataListView.Items)
					timers.Add(li.Text);
				using (AddTimerForm addTimer = new AddTimerForm(tds, (string[])timers.ToArray(typeof(string)), row))
				{
					if (addTimer.ShowDialog(this.ParentForm) == System.Windows.Forms.DialogResult.OK)
					{
						DataSource.RemoveRow((string[])(_dataListView.SelectedItems[0].Tag));
						addTimer.Row.CopyTo(row, 0);
						DataSource.AddRow(row);
						for (int i = 0; i < row.Length; i++)
							selectedItem.SubItems[i].Text = DataSource.GetElementDescription(row, i);
					}
				}	
			}
			else
				using (AddRowForm modifyRow = new AddRowForm(DataSource, row))
				{
					if (modifyRow.ShowDialog(this.ParentForm) == System.Windows.Forms.DialogResult.OK)
					{
						DataSource.RemoveRow((string[])(_dataListView.SelectedItems[0].Tag));
						modifyRow.Row.CopyTo(row, 0);
						DataSource.AddRow(row);
						for (int i = 0; i < row.Length; i++)
							selectedItem.SubItems[i].Text = DataSource.GetElementDescription(row, i);
					}
				}
		}

		/// <summary>
		/// The source reloads its own data first, then the list is rebuilt from it.
		/// </summary>
		private void _refreshButton_Click(object sender, EventArgs e)
		{
			if (!isActive)
				return;
			if (DataSource == null)
				return;
			DataSource.UpdateData();
			UpdateData();
		}

		/// <summary>
		/// Export is hidden for timer and directory sources; any exception raised while exporting
		/// is caught and reported as an export failure.
		/// </summary>
		private void _exportButton_Click(object sender, EventArgs e)
		{
			if (!isActive)
				return;
			_csvSaveFileDialog.InitialDirectory = Path.GetDirectoryName(DataSource.Path);
			if (_csvSaveFileDialog.ShowDialog(this.ParentForm) == DialogResult.OK)
			{
				try {
					(DataSource as CSVDataSource).Export(_csvSaveFileDialog.FileName);
				}
				catch {
					MessageBox.Show(this.ParentForm, Resources.Messages.ExportCSVFailed,
					Resources.Captions.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(DataSourceControl));
			this._dataListView = new System.Windows.Forms.ListView();
			this._toolStrip = new System.Windows.Forms.ToolStrip();
			this._addRowButton = new System.Windows.Forms.ToolStripButton();
			this._removeButton = new System.Windows.Forms.ToolStripButton();
			this._modifyButton = new System.Windows.Forms.ToolStripButton();
			this._separator1 = new System.Windows.Forms.ToolStripSeparator();
			this._refreshButton = new System.Windows.Forms.ToolStripButton();
			this._exportButton = new System.Windows.Forms.ToolStripButton();
			this._csvSaveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._toolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// _dataListView
			// 
			resources.ApplyResources(this._dataListView, "_dataListView");
			this._dataListView.FullRowSelect = true;
			this._dataListView.GridLines = true;
			this._dataListView.HideSelection = false;
			this._dataListView.MultiSelect = false;
			this._dataListView.Name = "_dataListView";
			this._dataListView.UseCompatibleStateImageBehavior = false;
			this._dataListView.View = System.Windows.Forms.View.Details;
			this._dataListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._dataListView_ColumnClick);
			this._dataListView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this._dataListView_ColumnWidthChanged);
			this._dataListView.SelectedIndexChanged += new System.EventHandler(this._dataListView_SelectedIndexChanged);
			// 
			// _toolStrip
			// 
			resources.ApplyResources(this._toolStrip, "_toolStrip");
			this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addRowButton,
            this._removeButton,
            this._modifyButton,
            this._separator1,
            this._refreshButton,
            this._exportButton});
			this._toolStrip.Name = "_toolStrip";
			// 
			// _addRowButton
			// 
			this._addRowButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._addRowButton.Image = global::LordeVan.Properties.Resources.add;
			resources.ApplyResources(this._addRowButton, "_addRowButton");
			this._addRowButton.Name = "_addRowButton";
			this._addRowButton.Click += new System.EventHandler(this._addRowButton_Click);
			// 
			// _removeButton
			// 
			this._removeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._removeButton, "_removeButton");
			this._removeButton.Image = global::LordeVan.Properties.Resources.remove;
			this._removeButton.Name = "_removeButton";
			this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
			// 
			// _modifyButton
			// 
			this._modifyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this._modifyButton, "_modifyButton");
			this._modifyButton.Image = global::LordeVan.Properties.Resources.configure;
			this._modifyButton.Name = "_modifyButton";
			this._modifyButton.Click += new System.EventHandler(this._modifyButton_Click);
			// 
			// _separator1
			// 
			this._separator1.Name = "_separator1";
			resources.ApplyResources(this._separator1, "_separator1");
			// 
			// _refreshButton
			// 
			this._refreshButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._refreshButton.Image = global::LordeVan.Properties.Resources.refresh;
			resources.ApplyResources(this._refreshButton, "_refreshButton");
			this._refreshButton.Name = "_refreshButton";
			this._refreshButton.Click += new System.EventHandler(this._refreshButton_Click);
			// 
			// _exportButton
			// 
			this._exportButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._exportButton.Image = global::LordeVan.Properties.Resources.export;
			resources.ApplyResources(this._exportButton, "_exportButton");
			this._exportButton.Name = "_exportButton";
			this._exportButton.Click += new System.EventHandler(this._exportButton_Click);
			// 
			// _csvSaveFileDialog
			// 
			this._csvSaveFileDialog.DefaultExt = "csv";
			resources.ApplyResources(this._csvSaveFileDialog, "_csvSaveFileDialog");
			// 
			// DataSourceControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._dataListView);
			this.Controls.Add(this._toolStrip);
			this.Name = "DataSourceControl";
			this.Enter += new System.EventHandler(this.DataSourceControl_Enter);
			this.Leave += new System.EventHandler(this.DataSourceControl_Leave);
			this._toolStrip.ResumeLayout(false);
			this._toolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Assigning a new ListViewItemSorter makes the list re-sort at once by the clicked column.
		/// </summary>
		private void _dataListView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			_dataListView.ListViewItemSorter = new ListViewItemComparer(e.Column);
		}

		/// <summary>
		/// A user-resized width is written into the ColumnDescription, which Save later persists;
		/// only non-timer sources mark the project modified.
		/// </summary>
		private void _dataListView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			ColumnDescription cd=DataSource.GetColumnDescription(e.ColumnIndex);
			if (cd.Width != _dataListView.Columns[e.ColumnIndex].Width)
			{
				cd.Width = _dataListView.Columns[e.ColumnIndex].Width;
				// Отметить проект как изменённый
				if (!(DataSource is TimerDataSource))
					MainForm.Project.IsModified = true;
			}
		}

		/// <summary>
		/// Removes the project event subscription so the project does not keep this control
		/// reachable; a new delegate for the same method and instance matches the one added
		/// earlier.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			MainForm.Project.ShortcutsModified -= new EventHandler(_project_ShortcutsModified);
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
