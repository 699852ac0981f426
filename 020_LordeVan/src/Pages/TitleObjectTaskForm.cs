/*
 * Shows the task setup of the object selected in the parent PagePropertiesForm. A complex-task
 * object shows a single task string. Otherwise a list shows each title element with its own task.
 * The constructor fills the view and subscribes to SelectedObjectChanged so it refreshes on every
 * new selection. The list's column layout is loaded from the registry, and SaveLayout writes it
 * back to the same key.
 */
using System;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using System.Drawing;
using LordeVan.Resources;

namespace LordeVan.Pages
{
    class TitleObjectTaskForm : DockContent
    {
        #region Private Fields

        PagePropertiesForm _parentForm;
        PageTitleObject _titleObject;
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel _tableLayoutPanel;
        private GroupBox _elementGroupBox;
        private RadioButton _simpleTaskRadioButton;
        private ListView _elementsListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private GroupBox _dataSourceGroupBox;
        private RadioButton _complexTaskRadioButton;
        private TableLayoutPanel _dataSourceTableLayoutPanel;
        private Label _dataSourceLabel;
        private TextBox _taskTextBox;

        #endregion Private Fields

        #region constr
        /// <summary>
        /// Constructor.
        /// This form shows the task of the selected object,
        /// or the tasks of its elements.
        /// </summary>
        /// <param name="parentForm">The PagePropertiesForm this class belongs to.</param>
        public TitleObjectTaskForm(PagePropertiesForm parentForm)
        {
            InitializeComponent();

            this.CloseButton = false;
            this.DockAreas = DockAreas.DockBottom | DockAreas.DockTop | DockAreas.DockLeft | DockAreas.DockRight;
            // Measured after InitializeComponent, so the outer panel scrolls when the pane is
            // smaller than its content.
            _tableLayoutPanel.AutoScrollMinSize = _tableLayoutPanel.GetPreferredSize(new Size(0, 0));
            _parentForm = parentForm;

            this.UpdateObjectInfo();
            _parentForm.SelectedObjectChanged += _SelectedObjectChanged;

            // The registry path must match the one in SaveLayout exactly, or saved column layouts
            // are never read back.
            FormSerializer.LoadListView(Program.SLRegistryKey + "\\PagePropertiesForm\\TitleObjectTaskForm\\TitleElementsListView", _elementsListView);
        }

        public void SaveLayout()
        {
            FormSerializer.SaveListView(Program.SLRegistryKey + "\\PagePropertiesForm\\TitleObjectTaskForm\\TitleElementsListView", _elementsListView);
        }
        #endregion constr
        #region Private functions
        private void _SelectedObjectChanged(object sender, EventArgs e)
        {
            this.UpdateObjectInfo();
        }

        private void UpdateObjectInfo()
        {
            _titleObject = _parentForm.SelectedObject;
            // Cleared before branching, so the list is empty in both the null case and the
            // complex-task case.
            _elementsListView.Items.Clear();
            if (_titleObject == null)
            {
                // With no selection, both groups are disabled and both radio buttons are
                // unchecked.
                _dataSourceGroupBox.Enabled = false;
                _elementGroupBox.Enabled = false;
                _complexTaskRadioButton.Checked = false;
                _taskTextBox.Text = "";
                _simpleTaskRadioButton.Checked = false;
                return;
            }

            // A complex task disables the element list and shows the task text. The two radio
            // buttons sit in different group boxes, so WinForms does not uncheck one when the
            // other is checked; each is set explicitly.
            if (_titleObject.HasComplexTask)
            {
                _dataSourceGroupBox.Enabled = true;
                _elementGroupBox.Enabled = false;
                _complexTaskRadioButton.Checked = true;
                _taskTextBox.Text = _titleObject.Task;
                _simpleTaskRadioButton.Checked = false;
                return;
            }
            _dataSourceGroupBox.Enabled = false;
            _elementGroupBox.Enabled = true;
            _complexTaskRadioButton.Checked = false;
            _taskTextBox.Text = "";
            _simpleTaskRadioButton.Checked = true;

            // Simple mode: one row per element. Tag keeps the element for later lookup, and the
            // second column shows its task.
            foreach (PageTitleElement e in _titleObject.TitleElements)
            {
                ListViewItem lvi = new ListViewItem(e.Name);
                lvi.Tag = e;
                // Adds the empty subitem first so that index 1 exists before its text is assigned.
                lvi.SubItems.Add("");

                lvi.SubItems[1].Text = e.Task;

                _elementsListView.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stacks the data-source group above the element group. The element list is a
        /// single-select, full-row details view with two columns.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleObjectTaskForm));
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._dataSourceGroupBox = new System.Windows.Forms.GroupBox();
            this._complexTaskRadioButton = new System.Windows.Forms.RadioButton();
            this._dataSourceTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._dataSourceLabel = new System.Windows.Forms.Label();
            this._taskTextBox = new System.Windows.Forms.TextBox();
            this._elementGroupBox = new System.Windows.Forms.GroupBox();
            this._simpleTaskRadioButton = new System.Windows.Forms.RadioButton();
            this._elementsListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this._tableLayoutPanel.SuspendLayout();
            this._dataSourceGroupBox.SuspendLayout();
            this._dataSourceTableLayoutPanel.SuspendLayout();
            this._elementGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            resources.ApplyResources(this._tableLayoutPanel, "_tableLayoutPanel");
            this._tableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
            this._tableLayoutPanel.Controls.Add(this._elementGroupBox, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._dataSourceGroupBox, 0, 0);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            // 
            // _dataSourceGroupBox
            // 
            resources.ApplyResources(this._dataSourceGroupBox, "_dataSourceGroupBox");
            this._dataSourceGroupBox.Controls.Add(this._complexTaskRadioButton);
            this._dataSourceGroupBox.Controls.Add(this._dataSourceTableLayoutPanel);
            this._dataSourceGroupBox.Name = "_dataSourceGroupBox";
            this._dataSourceGroupBox.TabStop = false;
            // 
            // _complexTaskRadioButton
            // 
            resources.ApplyResources(this._complexTaskRadioButton, "_complexTaskRadioButton");
            this._complexTaskRadioButton.Name = "_complexTaskRadioButton";
            this._complexTaskRadioButton.UseVisualStyleBackColor = true;
            // 
            // _dataSourceTableLayoutPanel
            // 
            resources.ApplyResources(this._dataSourceTableLayoutPanel, "_dataSourceTableLayoutPanel");
            this._dataSourceTableLayoutPanel.Controls.Add(this._dataSourceLabel, 0, 0);
            this._dataSourceTableLayoutPanel.Controls.Add(this._taskTextBox, 1, 0);
            this._dataSourceTableLayoutPanel.Name = "_dataSourceTableLayoutPanel";
            // 
            // _dataSourceLabel
            // 
            resources.ApplyResources(this._dataSourceLabel, "_dataSourceLabel");
            this._dataSourceLabel.Name = "_dataSourceLabel";
            // 
            // _taskTextBox
            // 
            resources.ApplyResources(this._taskTextBox, "_taskTextBox");
            this._taskTextBox.Name = "_taskTextBox";
            this._taskTextBox.ReadOnly = true;
            // 
            // _elementGroupBox
            // 
            resources.ApplyResources(this._elementGroupBox, "_elementGroupBox");
            this._elementGroupBox.Controls.Add(this._simpleTaskRadioButton);
            this._elementGroupBox.Controls.Add(this._elementsListView);
            this._elementGroupBox.Name = "_elementGroupBox";
            this._elementGroupBox.TabStop = false;
            // 
            // _simpleTaskRadioButton
            // 
            resources.ApplyResources(this._simpleTaskRadioButton, "_simpleTaskRadioButton");
            this._simpleTaskRadioButton.Name = "_simpleTaskRadioButton";
            this._simpleTaskRadioButton.TabStop = true;
            this._simpleTaskRadioButton.UseVisualStyleBackColor = true;
            // 
            // _elementsListView
            // 
            resources.ApplyResources(this._elementsListView, "_elementsListView");
            this._elementsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this._elementsListView.FullRowSelect = true;
            this._elementsListView.GridLines = true;
            this._elementsListView.HideSelection = false;
            this._elementsListView.MultiSelect = false;
            this._elementsListView.Name = "_elementsListView";
            this._elementsListView.UseCompatibleStateImageBehavior = false;
            this._elementsListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // TitleObjectTaskForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel);
            this.Name = "TitleObjectTaskForm";
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            this._dataSourceGroupBox.ResumeLayout(false);
            this._dataSourceGroupBox.PerformLayout();
            this._dataSourceTableLayoutPanel.ResumeLayout(false);
            this._dataSourceTableLayoutPanel.PerformLayout();
            this._elementGroupBox.ResumeLayout(false);
            this._elementGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion Private functions
    }
}
