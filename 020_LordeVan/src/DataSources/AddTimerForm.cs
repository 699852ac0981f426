/*
 * Dialog that lets the user pick one project timer for a timer data source. Each constructor
 * builds a single label and dropdown row, labelled from the source's first column description and
 * filled with the project timers whose full names are not in the used list. The editing
 * constructor also keeps the current timer in the list and preselects it. Pressing OK copies the
 * dropdown text into Row. Window state is loaded and saved under one registry key path, on
 * construction and on closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LordeVan.DataSources
{
    /// <summary>
    /// Dialog do wybierania datasource dla parametru timera
    /// </summary>
    class AddTimerForm : Form
    {
        /// <summary>
        /// Source whose first column description supplies the label text of the picker row.
        /// </summary>
        private TimerDataSource _dataSource;
        private ComboBox _comboBox;
        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private Button _okButton;
        private Button _cancelButton;
        private TableLayoutPanel _valuesPanel;

        /// <summary>
        /// Full names of timers already taken; AddValueRow leaves these out of the dropdown, except
        /// the value being edited.
        /// </summary>
        private List<string> _usedTimers = new List<string>();

        /// <summary>
        /// Dialog do wybierania datasource dla parametru timera
        /// </summary>
        public AddTimerForm(TimerDataSource dataSource, string[] usedTimers)
        {
            InitializeComponent();
            _dataSource = dataSource;

            foreach (string timer in usedTimers)
                _usedTimers.Add(timer);

            int count = _dataSource.GetHeadersCount();

            if (count > 0)
            {
                _valuesPanel.RowCount = count + 1;
                AddValueRow(0, null);

                // The list is empty when every timer is already used, so nothing is selected then.
                if (_comboBox.Items.Count > 0)
                    _comboBox.SelectedIndex = 0;

                _valuesPanel.RowStyles.Add(new RowStyle(SizeType.Percent));
            }

            // The outer layout's preferred size plus its margin and the form padding becomes the
            // minimum size, so the window cannot shrink below the rows; this must run after the
            // rows are added.
            Size sizePreferred = tableLayoutPanel1.GetPreferredSize(new Size(0, 0));
            MinimumSize = new Size(sizePreferred.Width + tableLayoutPanel1.Margin.Horizontal + Padding.Horizontal,
                                   sizePreferred.Height + tableLayoutPanel1.Margin.Vertical + Padding.Vertical);

            // The key path matches the one written in AddTimerForm_FormClosing, and it is applied
            // after the minimum size is set.
            FormSerializer.LoadForm(Program.SLRegistryKey + "\\AddTimerForm", this);
        }

        /// <summary>
        /// Dialog do wybierania parametru z datasource'a
        /// </summary>
        /// <param name="dataSource">Istniejący datasource</param>
        /// <param name="usedTimers">Dotychczas używane timery</param>
        /// <param name="row">Zwarość w tablicy datasourcw</param>
        public AddTimerForm(TimerDataSource dataSource, string[] usedTimers, string[] row)
        {
            InitializeComponent();
            Text = Resources.Captions.ModifyTimerSource;
            _dataSource = dataSource;

            foreach (string timer in usedTimers)
                _usedTimers.Add(timer);

            int count = _dataSource.GetHeadersCount();

            if (count > 0)
            {
                _valuesPanel.RowCount = count + 1;
                // Passing row[0] keeps the currently assigned timer in the list even though it is
                // in usedTimers. Setting Text on a DropDownList combo selects the item with the
                // same text, or nothing if no item matches.
                AddValueRow(0, row[0]);

                _comboBox.Text = row[0];

                _valuesPanel.RowStyles.Add(new RowStyle(SizeType.Percent));
            }

            Size sizePreferred = tableLayoutPanel1.GetPreferredSize(new Size(0, 0));
            MinimumSize = new Size(sizePreferred.Width + tableLayoutPanel1.Margin.Horizontal + Padding.Horizontal,
                                   sizePreferred.Height + tableLayoutPanel1.Margin.Vertical + Padding.Vertical);

            FormSerializer.LoadForm(Program.SLRegistryKey + "\\AddTimerForm", this);
        }

        /// <summary>
        /// Null until OK is pressed; then it is a one-element array holding the chosen timer name,
        /// which is empty when nothing was selected.
        /// </summary>
        public string[] Row { get; private set; }

        private void AddTimerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            FormSerializer.SaveForm(Program.SLRegistryKey + "\\AddTimerForm", this);
        }

        /// <summary>
        /// Runs before the dialog closes through the button's DialogResult.OK, so Row is ready when
        /// ShowDialog returns OK.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            List<string> row = new List<string>();
            row.Add(_comboBox.Text);
            Row = row.ToArray();
        }

        /// <summary>
        /// Stores the new dropdown in _comboBox, replacing any earlier one. Example: with used
        /// timers A and B and value B, project timers A, B and C yield the items B and C.
        /// </summary>
        private void AddValueRow(int nRow, string value)
        {
            var label = new Label();
            _valuesPanel.Controls.Add(label, 0, nRow);
            label.Anchor = AnchorStyles.Left;
            label.AutoSize = true;
            label.Text = _dataSource.GetColumnDescription(nRow).Header;

            _comboBox = new ComboBox();
            _comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _valuesPanel.Controls.Add(_comboBox, 1, nRow);

            _comboBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            foreach (Timers.SLTimer timer in MainForm.Project._Timers)
                if (!_usedTimers.Contains(timer.FullName) || (value != null && value == timer.FullName))
                    _comboBox.Items.Add(timer.FullName);
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddTimerForm));
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this._okButton = new Button();
            this._cancelButton = new Button();
            this._valuesPanel = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._valuesPanel, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this._okButton, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._cancelButton, 2, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.DialogResult = DialogResult.OK;
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // _valuesPanel
            // 
            resources.ApplyResources(this._valuesPanel, "_valuesPanel");
            this._valuesPanel.Name = "_valuesPanel";
            // 
            // AddTimerForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "AddTimerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.AddTimerForm_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
