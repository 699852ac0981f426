using System.ComponentModel;
namespace LordeVan
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Windows.Forms;
    using System.Collections.Generic;

    internal class DataSourcesForm: Form
    {
        IContainer components;

        private ListView _sourcesListView;
        private ColumnHeader _pathColumnHeader;
        private ColumnHeader _typeColumnHeader;
        private TableLayoutPanel tableLayoutPanel1;
        private Button _addCSVButton;
        private Button _addDirectoryButton;
        private Button _removeButton;
        private TableLayoutPanel tableLayoutPanel3;
        private Button _okButton;
        private Button _cancelButton;
        private Button _modifyButton;
        private ColumnHeader _nameColumnHeader;
        private ContextMenuStrip _dataSourcesContextMenu;
        private ToolStripMenuItem _addCSVFileMenuItem;
        private ToolStripMenuItem _addDirectoryMenuItem;
        private ToolStripMenuItem _modifyMenuItem;
        private ToolStripMenuItem _removeMenuItem;
        private Button _addTimerButton;
        private ToolStripMenuItem addTimerToolStripMenuItem;

        // Modify writes into the project's own sources; Cancel runs these, newest first, to put
        // the old settings back.
        private List<MethodInvoker> _undoModify = new List<MethodInvoker>();

        public DataSourcesForm()
        {
            this.InitializeComponent();

            // Fill data source list with data sources
            foreach (DataSource dataSource in MainForm.Project.DataSources)
            {
                ListViewItem listViewItem = new ListViewItem(new string[] { 
                        dataSource.Name,
                        dataSource.TypeName,
                        dataSource.Path
                    })
                {
                    Tag = dataSource
                };

                _sourcesListView.Items.Add(listViewItem);
            }

            // Minimum size
            System.Drawing.Size prefSize = tableLayoutPanel1.GetPreferredSize(new System.Drawing.Size(0, 0));
            this.MinimumSize = new Size(prefSize.Width + tableLayoutPanel1.Margin.Horizontal + Padding.Horizontal,
                prefSize.Height + tableLayoutPanel1.Margin.Vertical + Padding.Vertical);
        }

        #region Helper
        void DataSourcesForm_Load(object sender, EventArgs e)
        {
            _addTimerButton.Enabled = MainForm.Project._Timers.Count != 0;
            addTimerToolStripMenuItem.Enabled = MainForm.Project._Timers.Count != 0;
            _removeButton.Enabled = _sourcesListView.SelectedItems.Count > 0;
            _removeMenuItem.Visible = _sourcesListView.SelectedItems.Count > 0;
            _modifyButton.Enabled = _sourcesListView.SelectedItems.Count == 1;
            _modifyMenuItem.Visible = _sourcesListView.SelectedItems.Count == 1;
            FormSerializer.LoadForm(Program.SLRegistryKey + @"\DataSourcesForm", this);
            FormSerializer.LoadListView(Program.SLRegistryKey + @"\DataSourcesForm\DataSourcesListView", _sourcesListView);
        }

        void DataSourcesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                foreach (MethodInvoker undo in _undoModify)
                    undo();
            FormSerializer.SaveForm(Program.SLRegistryKey + @"\DataSourcesForm", this);
            FormSerializer.SaveListView(Program.SLRegistryKey + @"\DataSourcesForm\DataSourcesListView", _sourcesListView);
        }

        void onSelectedSourceChanged(object sender, EventArgs e)
        {
            _addTimerButton.Enabled = MainForm.Project._Timers.Count != 0;
            addTimerToolStripMenuItem.Enabled = MainForm.Project._Timers.Count != 0;
            _removeButton.Enabled = _sourcesListView.SelectedItems.Count > 0;
            _removeMenuItem.Visible = _sourcesListView.SelectedItems.Count > 0;
            _modifyButton.Enabled = _sourcesListView.SelectedItems.Count == 1;
            _modifyMenuItem.Visible = _sourcesListView.SelectedItems.Count == 1;
        }
        #endregion

        #region Helper
        string[] Names
        {
            get
            {
                ArrayList names = new ArrayList();
                foreach (ListViewItem listItem in _sourcesListView.Items)
                {
                    DataSource source = listItem.Tag as DataSource;
                    names.Add(source.Name);
                }

                return (string[])names.ToArray(typeof(string));
            }
        }
        #endregion

        #region Helper

        private void _addCSVButton_Click(object sender, EventArgs e)
        {
            using (DataSources.CSVSourcePropertiesForm csvDataSourceForm = new DataSources.CSVSourcePropertiesForm())
            {
                csvDataSourceForm.ExistNames = Names;
                if (csvDataSourceForm.ShowDialog(this) == DialogResult.OK)
                {
                    CSVDataSource csvDataSource = new CSVDataSource(
                        csvDataSourceForm.DataSourceName,
                        csvDataSourceForm.Path,
                        csvDataSourceForm.CodePage,
                        csvDataSourceForm.Separator,
                        csvDataSourceForm.TextSeparator);
                    csvDataSource.UpdateData();

                    ListViewItem newListViewItem = new ListViewItem(new string[] {
                        csvDataSource.Name,
                        Resources.Strings.CSVDataSource,
                        csvDataSource.Path,
                    })
                    {
                        Tag = csvDataSource
                    };

                    _sourcesListView.Items.Add(newListViewItem);
                }
            }
        }
        private void _addDirectoryButton_Click(object sender, EventArgs e)
        {
            using (DirectorySourcePropertiesForm directoryDataSourceForm = new DirectorySourcePropertiesForm())
            {
                directoryDataSourceForm.ExistNames = Names;
                if (directoryDataSourceForm.ShowDialog(this) == DialogResult.OK)
                {
                    DirectoryDataSource directoryDataSource = new DirectoryDataSource(
                        directoryDataSourceForm.DataSourceName,
                        directoryDataSourceForm.Path,
                        directoryDataSourceForm.Filter);
                    directoryDataSource.UpdateData();

                    ListViewItem newListViewItem = new ListViewItem(new string[] {
                        directoryDataSource.Name,
                        Resources.Strings.DirectoryDataSource,
                        directoryDataSource.Path,
                    })
                    {
                        Tag = directoryDataSource
                    };

                    _sourcesListView.Items.Add(newListViewItem);
                }
            }
        }

        private void _addTimerButton_Click(object sender, EventArgs e)
        {
            using (LordeVan.DataSources.TimerSourcePropertiesForm timerDataSourceForm = new LordeVan.DataSources.TimerSourcePropertiesForm(null))
            {
                timerDataSourceForm.ExistNames = Names;
                if (timerDataSourceForm.ShowDialog(this) == DialogResult.OK)
                {
                    DataSources.TimerDataSource csvDataSource = new DataSources.TimerDataSource(
                        timerDataSourceForm.DataSourceName,
                        timerDataSourceForm.Path);
                    csvDataSource.UpdateData();

                    ListViewItem newListViewItem = new ListViewItem(new string[] {
                        csvDataSource.Name,
                        Resources.Strings.TimerDataSource,
                        csvDataSource.Path,
                    })
                    {
                        Tag = csvDataSource
                    };

                    _sourcesListView.Items.Add(newListViewItem);
                }
            }
        }

        private void _modifyButton_Click(object sender, EventArgs e)
        {
            if (_sourcesListView.FocusedItem == null)
                return;

            if (_sourcesListView.FocusedItem.Tag is DirectoryDataSource)
            {
                DirectoryDataSource directoryDataSource = _sourcesListView.FocusedItem.Tag as DirectoryDataSource;
                using (DirectorySourcePropertiesForm directoryDataSourceForm = new DirectorySourcePropertiesForm(directoryDataSource))
                {
                    directoryDataSourceForm.ExistNames = Names;
                    while (directoryDataSourceForm.ShowDialog(this) == DialogResult.OK)
                    {
                        bool alreadyExists = false;
                        foreach (ListViewItem listViewItem in _sourcesListView.Items)
                        {
                            if (listViewItem != _sourcesListView.FocusedItem)
                            {
                                DirectoryDataSource existingDataSource = listViewItem.Tag as DirectoryDataSource;
                                if (existingDataSource != null &&
                                    string.Compare(existingDataSource.Path, directoryDataSourceForm.Path, true) == 0 &&
                                    string.Compare(existingDataSource.Filter, directoryDataSourceForm.Filter, true) == 0)
                                {
                                    alreadyExists = true;
                                    directoryDataSourceForm.Error = string.Format(Resources.Messages.DataSourceExists, existingDataSource.Name);
                                    break;
                                }
                            }
                        }

                        if (!alreadyExists)
                        {
                            string name = directoryDataSource.Name, path = directoryDataSource.Path, filter = directoryDataSource.Filter;
                            _undoModify.Insert(0, delegate { directoryDataSource.Name = name; directoryDataSource.Path = path; directoryDataSource.Filter = filter; });
                            directoryDataSource.Name = directoryDataSourceForm.DataSourceName;
                            directoryDataSource.Path = directoryDataSourceForm.Path;
                            directoryDataSource.Filter = directoryDataSourceForm.Filter;

                            _sourcesListView.FocusedItem.Text = directoryDataSource.Name;
                            _sourcesListView.FocusedItem.SubItems[2].Text = directoryDataSource.Path;

                            break;
                        }
                    }
                }
            }
            else if (_sourcesListView.FocusedItem.Tag is CSVDataSource)
            {
                CSVDataSource csvDataSource = _sourcesListView.FocusedItem.Tag as CSVDataSource;
                using (DataSources.CSVSourcePropertiesForm csvDataSourceForm = new DataSources.CSVSourcePropertiesForm(csvDataSource))
                {
                    csvDataSourceForm.ExistNames = Names;
                    while (csvDataSourceForm.ShowDialog(this) == DialogResult.OK)
                    {
                        bool alreadyExists = false;
                        foreach (ListViewItem listViewItem in _sourcesListView.Items)
                        {
                            if (listViewItem != _sourcesListView.FocusedItem)
                            {
                                DataSource existingDataSource = listViewItem.Tag as DataSource;
                                if (existingDataSource != null &&
                                    string.Compare(existingDataSource.Path, csvDataSourceForm.Path, true) == 0)
                                {
                                    alreadyExists = true;
                                    csvDataSourceForm.Error = string.Format(Resources.Messages.DataSourceExists, existingDataSource.Name);
                                    break;
                                }
                            }
                        }

                        if (!alreadyExists)
                        {
                            string name = csvDataSource.Name, path = csvDataSource.Path;
                            int codePage = csvDataSource.CodePage;
                            char separator = csvDataSource.Separator, textSeparator = csvDataSource.TextSeparator;
                            _undoModify.Insert(0, delegate { csvDataSource.Name = name; csvDataSource.Path = path; csvDataSource.CodePage = codePage; csvDataSource.Separator = separator; csvDataSource.TextSeparator = textSeparator; });
                            csvDataSource.Name = csvDataSourceForm.DataSourceName;
                            csvDataSource.Path = csvDataSourceForm.Path;
                            csvDataSource.CodePage = csvDataSourceForm.CodePage;
                            csvDataSource.Separator = csvDataSourceForm.Separator;
                            csvDataSource.TextSeparator = csvDataSourceForm.TextSeparator;

                            _sourcesListView.FocusedItem.Text = csvDataSourceForm.DataSourceName;
                            _sourcesListView.FocusedItem.SubItems[2].Text = csvDataSourceForm.Path;

                            break;
                        }
                    }
                }
            }
            else if (_sourcesListView.FocusedItem.Tag is DataSources.TimerDataSource)
            {
                DataSources.TimerDataSource csvDataSource = _sourcesListView.FocusedItem.Tag as DataSources.TimerDataSource;
                using (DataSources.TimerSourcePropertiesForm csvDataSourceForm = new DataSources.TimerSourcePropertiesForm(csvDataSource))
                {
                    csvDataSourceForm.ExistNames = Names;
                    while (csvDataSourceForm.ShowDialog(this) == DialogResult.OK)
                    {
                        bool alreadyExists = false;
                        foreach (ListViewItem listViewItem in _sourcesListView.Items)
                        {
                            DataSources.TimerDataSource existingDataSource = listViewItem.Tag as DataSources.TimerDataSource;
                            if (existingDataSource != null &&
                                existingDataSource != csvDataSource &&
                                existingDataSource.Name.CompareTo(csvDataSourceForm.DataSourceName) == 0)
                            {
                                alreadyExists = true;
                                csvDataSourceForm.Error = string.Format(Resources.Messages.DataSourceExists, existingDataSource.Name);
                                break;
                            }
                        }

                        if (!alreadyExists)
                        {
                            string name = csvDataSource.Name, path = csvDataSource.Path;
                            _undoModify.Insert(0, delegate { csvDataSource.Name = name; csvDataSource.Path = path; });
                            csvDataSource.Name = csvDataSourceForm.DataSourceName;
                            csvDataSource.Path = csvDataSourceForm.Path;

                            _sourcesListView.FocusedItem.Text = csvDataSourceForm.DataSourceName;
                            _sourcesListView.FocusedItem.SubItems[2].Text = csvDataSourceForm.Path;

                            break;
                        }
                    }
                }
            }
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this,
                Resources.Messages.RemoveSources,
                Resources.Captions.RemoveSources,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            int firstSelected = _sourcesListView.SelectedItems[0].Index;
            while (_sourcesListView.SelectedItems.Count > 0)
            {
                ListViewItem item = _sourcesListView.SelectedItems[0];
                _sourcesListView.Items.Remove(item);
            }

            if (firstSelected < _sourcesListView.Items.Count)
            {
                _sourcesListView.SelectedIndices.Add(firstSelected);
            }
            else
            {
                if (firstSelected > 0)
                {
                    _sourcesListView.SelectedIndices.Add(firstSelected - 1);
                }
            }
        }
        private void _sourcesListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            _sourcesListView.ListViewItemSorter = new ListViewItemComparer(e.Column);
        }

        private void _sourcesListView_ItemActivate(object sender, EventArgs e)
        {
            _modifyButton.PerformClick();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            List<DataSource> dataSources = new List<DataSource>();
            foreach (ListViewItem item in _sourcesListView.Items)
            {
                dataSources.Add(item.Tag as DataSource);
            }
            MainForm.Project.DataSources.SetDataSources(dataSources.ToArray());
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataSourcesForm));
            _sourcesListView = new ListView();
            _nameColumnHeader = new ColumnHeader();
            _typeColumnHeader = new ColumnHeader();
            _pathColumnHeader = new ColumnHeader();
            _dataSourcesContextMenu = new ContextMenuStrip(components);
            _addCSVFileMenuItem = new ToolStripMenuItem();
            _addDirectoryMenuItem = new ToolStripMenuItem();
            addTimerToolStripMenuItem = new ToolStripMenuItem();
            _modifyMenuItem = new ToolStripMenuItem();
            _removeMenuItem = new ToolStripMenuItem();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel3 = new TableLayoutPanel();
            _okButton = new Button();
            _cancelButton = new Button();
            _addCSVButton = new Button();
            _addDirectoryButton = new Button();
            _removeButton = new Button();
            _modifyButton = new Button();
            _addTimerButton = new Button();
            _dataSourcesContextMenu.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();
            //
            // _sourcesListView
            //
            _sourcesListView.Columns.AddRange(new ColumnHeader[] {
            _nameColumnHeader,
            _typeColumnHeader,
            _pathColumnHeader});
            _sourcesListView.ContextMenuStrip = _dataSourcesContextMenu;
            resources.ApplyResources(_sourcesListView, "_sourcesListView");
            _sourcesListView.FullRowSelect = true;
            _sourcesListView.HideSelection = false;
            _sourcesListView.Name = "_sourcesListView";
            tableLayoutPanel1.SetRowSpan(_sourcesListView, 6);
            _sourcesListView.UseCompatibleStateImageBehavior = false;
            _sourcesListView.View = View.Details;
            _sourcesListView.ColumnClick += new ColumnClickEventHandler(_sourcesListView_ColumnClick);
            _sourcesListView.ItemActivate += new EventHandler(_sourcesListView_ItemActivate);
            _sourcesListView.SelectedIndexChanged += new EventHandler(onSelectedSourceChanged);
            //
            // _nameColumnHeader
            //
            resources.ApplyResources(_nameColumnHeader, "_nameColumnHeader");
            //
            // _typeColumnHeader
            //
            resources.ApplyResources(_typeColumnHeader, "_typeColumnHeader");
            //
            // _pathColumnHeader
            //
            resources.ApplyResources(_pathColumnHeader, "_pathColumnHeader");
            //
            // _dataSourcesContextMenu
            //
            _dataSourcesContextMenu.Items.AddRange(new ToolStripItem[] {
            _addCSVFileMenuItem,
            _addDirectoryMenuItem,
            addTimerToolStripMenuItem,
            _modifyMenuItem,
            _removeMenuItem});
            _dataSourcesContextMenu.Name = "_dataSourcesContextMenu";
            resources.ApplyResources(_dataSourcesContextMenu, "_dataSourcesContextMenu");
            //
            // _addCSVFileMenuItem
            //
            _addCSVFileMenuItem.Name = "_addCSVFileMenuItem";
            resources.ApplyResources(_addCSVFileMenuItem, "_addCSVFileMenuItem");
            _addCSVFileMenuItem.Click += new EventHandler(_addCSVButton_Click);
            //
            // _addDirectoryMenuItem
            //
            _addDirectoryMenuItem.Name = "_addDirectoryMenuItem";
            resources.ApplyResources(_addDirectoryMenuItem, "_addDirectoryMenuItem");
            _addDirectoryMenuItem.Click += new EventHandler(_addDirectoryButton_Click);
            //
            // addTimerToolStripMenuItem
            //
            addTimerToolStripMenuItem.Name = "addTimerToolStripMenuItem";
            resources.ApplyResources(addTimerToolStripMenuItem, "addTimerToolStripMenuItem");
            addTimerToolStripMenuItem.Click += new EventHandler(_addTimerButton_Click);
            //
            // _modifyMenuItem
            //
            _modifyMenuItem.Name = "_modifyMenuItem";
            resources.ApplyResources(_modifyMenuItem, "_modifyMenuItem");
            _modifyMenuItem.Click += new EventHandler(_modifyButton_Click);
            //
            // _removeMenuItem
            //
            _removeMenuItem.Name = "_removeMenuItem";
            resources.ApplyResources(_removeMenuItem, "_removeMenuItem");
            _removeMenuItem.Click += new EventHandler(_removeButton_Click);
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 6);
            tableLayoutPanel1.Controls.Add(_sourcesListView, 0, 0);
            tableLayoutPanel1.Controls.Add(_addCSVButton, 1, 0);
            tableLayoutPanel1.Controls.Add(_addDirectoryButton, 1, 1);
            tableLayoutPanel1.Controls.Add(_removeButton, 1, 4);
            tableLayoutPanel1.Controls.Add(_modifyButton, 1, 3);
            tableLayoutPanel1.Controls.Add(_addTimerButton, 1, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // tableLayoutPanel3
            //
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel1.SetColumnSpan(tableLayoutPanel3, 2);
            tableLayoutPanel3.Controls.Add(_okButton, 1, 0);
            tableLayoutPanel3.Controls.Add(_cancelButton, 2, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            //
            // _okButton
            //
            resources.ApplyResources(_okButton, "_okButton");
            _okButton.DialogResult = DialogResult.OK;
            _okButton.Name = "_okButton";
            _okButton.UseVisualStyleBackColor = true;
            _okButton.Click += new EventHandler(_okButton_Click);
            //
            // _cancelButton
            //
            resources.ApplyResources(_cancelButton, "_cancelButton");
            _cancelButton.DialogResult = DialogResult.Cancel;
            _cancelButton.Name = "_cancelButton";
            _cancelButton.UseVisualStyleBackColor = true;
            //
            // _addCSVButton
            //
            resources.ApplyResources(_addCSVButton, "_addCSVButton");
            _addCSVButton.Name = "_addCSVButton";
            _addCSVButton.UseVisualStyleBackColor = true;
            _addCSVButton.Click += new EventHandler(_addCSVButton_Click);
            //
            // _addDirectoryButton
            //
            resources.ApplyResources(_addDirectoryButton, "_addDirectoryButton");
            _addDirectoryButton.Name = "_addDirectoryButton";
            _addDirectoryButton.UseVisualStyleBackColor = true;
            _addDirectoryButton.Click += new EventHandler(_addDirectoryButton_Click);
            //
            // _removeButton
            //
            resources.ApplyResources(_removeButton, "_removeButton");
            _removeButton.Name = "_removeButton";
            _removeButton.UseVisualStyleBackColor = true;
            _removeButton.Click += new EventHandler(_removeButton_Click);
            //
            // _modifyButton
            //
            resources.ApplyResources(_modifyButton, "_modifyButton");
            _modifyButton.Name = "_modifyButton";
            _modifyButton.UseVisualStyleBackColor = true;
            _modifyButton.Click += new EventHandler(_modifyButton_Click);
            //
            // _addTimerButton
            //
            resources.ApplyResources(_addTimerButton, "_addTimerButton");
            _addTimerButton.Name = "_addTimerButton";
            _addTimerButton.UseVisualStyleBackColor = true;
            _addTimerButton.Click += new EventHandler(_addTimerButton_Click);
            //
            // DataSourcesForm
            //
            this.AcceptButton = _okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = _cancelButton;
            this.Controls.Add(tableLayoutPanel1);
            this.Name = "DataSourcesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataSourcesForm_FormClosing);
            this.Load += new EventHandler(this.DataSourcesForm_Load);
            _dataSourcesContextMenu.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

        }


    }
}
