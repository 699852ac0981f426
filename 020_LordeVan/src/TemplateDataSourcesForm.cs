using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using LordeVan.DataSources;
using System.Collections.Generic;

namespace LordeVan
{
    /// <summary>
    /// Title Template Data Sources form.
    /// </summary>
    internal class TemplateDataSourcesForm : DockContent
    {
        private System.ComponentModel.IContainer components;
        private TabControl _sourcesTabControl;
        /// <summary>
        /// Maps each project data source to its control. Controls are kept across rebuilds, so a
        /// source that stays in the project keeps the same control and whatever state it holds.
        /// </summary>
        private Dictionary<DataSource, DataSourceControl> _dataSources = new Dictionary<DataSource, DataSourceControl>();

        /// <summary>
        /// Creates a new template data sources form.
        /// </summary>
        public TemplateDataSourcesForm()
        {
            InitializeComponent();
            DockHandler.TabText = Resources.Captions.TemplateDataSources;
        }

        /// <summary>
        /// Executes when the template data sources form is loaded.
        /// </summary>
        private void TemplateDataSourcesForm_Load(object sender, EventArgs e)
        {
            DockHandler.TabText = Resources.Captions.TemplateDataSources;
            // Every handler below rebuilds only while the panel is shown. A hidden panel catches
            // up through onDockStateChanged when it is shown again.
            DockStateChanged += new EventHandler(onDockStateChanged);
            MainForm.Project.SelectedTemplateDataSourcesChanged += new EventHandler(onSelectedTemplateChanged);
            MainForm.Project.DataSources.DataSourcesChanged += new EventHandler(onDataSourcesChanged);
            MainForm.Project.SelectedTemplateChanged += new EventHandler(onSelectedTemplateChanged);
        }

        /// <summary>
        /// Executes when the template data source form is closing.
        /// </summary>
        private void TemplateDataSourcesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Removing with a new delegate works because delegates compare equal by target and
            // method.
            DockStateChanged -= new EventHandler(onDockStateChanged);
            MainForm.Project.SelectedTemplateDataSourcesChanged -= new EventHandler(onSelectedTemplateChanged);
            MainForm.Project.DataSources.DataSourcesChanged -= new EventHandler(onDataSourcesChanged);
            MainForm.Project.SelectedTemplateChanged -= new EventHandler(onSelectedTemplateChanged);
        }

        /// <summary>
        /// Stops at the first data source whose SaveData fails, so the rest are not saved. Returns
        /// true when there are no sources.
        /// </summary>
        public bool Save()
        {
            foreach (DataSource dataSource in _dataSources.Keys)
            {
                if (!dataSource.SaveData())
                    return false;
            }

            return true;
        }

#region "Update Functions"

        /// <summary>
        /// Executes when the selected template changed.
        /// </summary>
        private void onSelectedTemplateChanged(object sender, EventArgs e)
        {
            if (DockState != DockState.Unknown &&
                DockState != DockState.Hidden)
                UpdateDataSources();
        }

        /// <summary>
        /// Executes when the project data sources changed.
        /// </summary>
        private void onDataSourcesChanged(object sender, EventArgs e)
        {
            if (DockState != DockState.Unknown &&
                DockState != DockState.Hidden)
                UpdateDataSources();
        }

        /// <summary>
        /// Executes when the template data source form state changed.
        /// </summary>
        private void onDockStateChanged(object sender, EventArgs e)
        {
            if (DockState != DockState.Unknown &&
                DockState != DockState.Hidden)
                UpdateDataSources();
        }

        /// <summary>
        /// Updates the information of the data sources.
        /// </summary>
        public void UpdateDataSources()
        {
            if (MainForm.Project.DataSources.Count == 0)
            {
                _dataSources.Clear();
                UpdateVisibleDataSources();
                return;
            }

            // A copy of the old map, so controls can be reused by key. Sources no longer in the
            // project are not carried over.
            Dictionary<DataSource, DataSourceControl> oldDataSources = new Dictionary<DataSource, DataSourceControl>();
            foreach (KeyValuePair<DataSource, DataSourceControl> data in _dataSources)
                oldDataSources.Add(data.Key, data.Value);
            _dataSources.Clear();

            foreach (DataSource dataSource in MainForm.Project.DataSources)
            {
                if (dataSource is TimerDataSource)
                    ((TimerDataSource)dataSource).Source = MainForm.Project._Timers[dataSource.Path];

                if (oldDataSources.ContainsKey(dataSource))
                    _dataSources.Add(dataSource, oldDataSources[dataSource]);
                else
                    _dataSources.Add(dataSource, new DataSourceControl(dataSource));
            }

            UpdateVisibleDataSources();
        }

        /// <summary>
        /// Updates the visible data sources.
        /// </summary>
        private void UpdateVisibleDataSources()
        {
            // Tabs are rebuilt on every update. Only sources that the selected template uses and
            // that are in the map get a tab, in the template's order. No tab is selected while
            // they are removed: the focus may be on one of them.
            _sourcesTabControl.SelectedIndex = -1;
            _sourcesTabControl.TabPages.Clear();
            if (MainForm.Project.SelectedTemplate == null)
                return;

            for (int index = 0; index < MainForm.Project.SelectedTemplate.DataSourcesCount; index++)
            {
                DataSource dataSource = MainForm.Project.SelectedTemplate.GetDataSource(index);
                if (_dataSources.ContainsKey(dataSource))
                {
                    TabPage tabPage = new TabPage(dataSource.Name);
                    // Adding the control to the new page takes it off the page it was on before.
                    tabPage.Controls.Add(_dataSources[dataSource]);
                    _dataSources[dataSource].Dock = DockStyle.Fill;
                    _sourcesTabControl.TabPages.Add(tabPage);
                }
            }
        }
#endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateDataSourcesForm));
            _sourcesTabControl = new TabControl();
            SuspendLayout();
            // 
            // _sourcesTabControl
            // 
            resources.ApplyResources(_sourcesTabControl, "_sourcesTabControl");
            _sourcesTabControl.Multiline = true;
            _sourcesTabControl.Name = "_sourcesTabControl";
            _sourcesTabControl.SelectedIndex = 0;
            // 
            // TemplateDataSourcesForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_sourcesTabControl);
            HideOnClose = true;
            KeyPreview = true;
            Name = "TemplateDataSourcesForm";
            FormClosing += new FormClosingEventHandler(TemplateDataSourcesForm_FormClosing);
            Load += new EventHandler(TemplateDataSourcesForm_Load);
            ResumeLayout(false);
        }
    }
}
