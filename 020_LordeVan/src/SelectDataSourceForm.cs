/*
 * Lets the user pick which project data source, and which of its columns, a title element reads
 * from. The constructor fills the source list with a "<None>" entry followed by every project data
 * source and preselects the element's current one. Each change of source refills the column list
 * from that source's headers. On OK the choice is written back through SetTask only when it
 * differs from what the element already holds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LordeVan
{
	internal class SelectDataSourceForm : Form
	{
		private TemplateTitleElement _titleElement;

		private IContainer components = null;

		private TableLayoutPanel _tableLayoutPanel1;

		private TableLayoutPanel _tableLayoutPanel2;

		private Button _okButton;

		private Button _cancelButton;

		private Label _dataSourceLabel;

		private Label _columnLabel;

		private ComboBox _sourceComboBox;

		private ComboBox _columnComboBox;

		private TableLayoutPanel _dataSourceTableLayoutPanel;

		public SelectDataSourceForm(TemplateTitleElement titleElement)
		{
			this.InitializeComponent();
			this._titleElement = titleElement;
			ArrayList sourceItems = new ArrayList();
			// The null entry comes first, so index 0 always means no data source; its Name shows
			// as "<None>".
			sourceItems.Add(new SelectDataSourceForm.LocalData(null));
			DataSource currentSource = null;
			foreach (DataSource source in MainForm.Project.DataSources)
			{
				sourceItems.Add(new SelectDataSourceForm.LocalData(source));
				// Matched by reference; if the element's source is not among the project's
				// sources, currentSource stays null and index 0 is selected.
				if (source == this._titleElement.DataSource)
					currentSource = source;
			}
			this._sourceComboBox.DataSource = sourceItems;
			this._sourceComboBox.DisplayMember = "Name";
			this._sourceComboBox.ValueMember = "Value";
			if (sourceItems.Count != 0 && currentSource != null)
				this._sourceComboBox.SelectedValue = currentSource;
			else
				this._sourceComboBox.SelectedIndex = 0;
		}

		private void onOK(object sender, EventArgs e)
		{
			DataSource selectedValue = this._sourceComboBox.SelectedValue as DataSource;
			// Nothing is written when the source is unchanged and it is either none or has the
			// same column index; choosing no source passes null with column index -1 to SetTask.
			if (selectedValue == this._titleElement.DataSource && (selectedValue == null || this._columnComboBox.SelectedIndex == this._titleElement.SourceColumn))
				return;
			this._titleElement.SetTask(selectedValue, this._columnComboBox.SelectedIndex);
		}

		private void _sourceComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			this._columnComboBox.Items.Clear();
			DataSource selectedValue = this._sourceComboBox.SelectedValue as DataSource;
			if (selectedValue != null)
			{
				int headersCount = selectedValue.GetHeadersCount();
				for (int index = 0; index < headersCount; ++index)
					this._columnComboBox.Items.Add(selectedValue.GetColumnDescription(index).Header);
				if (this._titleElement.DataSource == selectedValue)
				{
					// The stored column is kept only when it is a valid index: for example
					// SourceColumn 4 against a source with 3 headers falls back to column 0, and a
					// source with no headers leaves no selection (-1).
					if (0 <= this._titleElement.SourceColumn && this._titleElement.SourceColumn < this._columnComboBox.Items.Count)
						this._columnComboBox.SelectedIndex = this._titleElement.SourceColumn;
					else
						this._columnComboBox.SelectedIndex = this._columnComboBox.Items.Count > 0 ? 0 : -1;
				}
				else
					this._columnComboBox.SelectedIndex = this._columnComboBox.Items.Count > 0 ? 0 : -1;
			}
			else
			{
				this._columnComboBox.Items.Clear();
				this._columnComboBox.SelectedIndex = -1;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectDataSourceForm));
			this._tableLayoutPanel1 = new TableLayoutPanel();
			this._tableLayoutPanel2 = new TableLayoutPanel();
			this._okButton = new Button();
			this._cancelButton = new Button();
			this._dataSourceTableLayoutPanel = new TableLayoutPanel();
			this._dataSourceLabel = new Label();
			this._columnComboBox = new ComboBox();
			this._columnLabel = new Label();
			this._sourceComboBox = new ComboBox();
			this._tableLayoutPanel1.SuspendLayout();
			this._tableLayoutPanel2.SuspendLayout();
			this._dataSourceTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this._tableLayoutPanel1, "_tableLayoutPanel1");
			this._tableLayoutPanel1.Controls.Add(this._tableLayoutPanel2, 0, 1);
			this._tableLayoutPanel1.Controls.Add(this._dataSourceTableLayoutPanel, 0, 0);
			this._tableLayoutPanel1.Name = "_tableLayoutPanel1";
			resources.ApplyResources(this._tableLayoutPanel2, "_tableLayoutPanel2");
			this._tableLayoutPanel2.Controls.Add(this._okButton, 1, 0);
			this._tableLayoutPanel2.Controls.Add(this._cancelButton, 2, 0);
			this._tableLayoutPanel2.Name = "_tableLayoutPanel2";
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.DialogResult = DialogResult.OK;
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new EventHandler(this.onOK);
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this._dataSourceTableLayoutPanel, "_dataSourceTableLayoutPanel");
			this._dataSourceTableLayoutPanel.Controls.Add(this._dataSourceLabel, 0, 0);
			this._dataSourceTableLayoutPanel.Controls.Add(this._columnComboBox, 1, 1);
			this._dataSourceTableLayoutPanel.Controls.Add(this._columnLabel, 0, 1);
			this._dataSourceTableLayoutPanel.Controls.Add(this._sourceComboBox, 1, 0);
			this._dataSourceTableLayoutPanel.Name = "_dataSourceTableLayoutPanel";
			resources.ApplyResources(this._dataSourceLabel, "_dataSourceLabel");
			this._dataSourceLabel.Name = "_dataSourceLabel";
			resources.ApplyResources(this._columnComboBox, "_columnComboBox");
			this._columnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this._columnComboBox.FormattingEnabled = true;
			this._columnComboBox.Name = "_columnComboBox";
			resources.ApplyResources(this._columnLabel, "_columnLabel");
			this._columnLabel.Name = "_columnLabel";
			resources.ApplyResources(this._sourceComboBox, "_sourceComboBox");
			this._sourceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this._sourceComboBox.FormattingEnabled = true;
			this._sourceComboBox.Name = "_sourceComboBox";
			this._sourceComboBox.SelectedValueChanged += new EventHandler(this._sourceComboBox_SelectedValueChanged);
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._tableLayoutPanel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = nameof(SelectDataSourceForm);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this._tableLayoutPanel1.ResumeLayout(false);
			this._tableLayoutPanel1.PerformLayout();
			this._tableLayoutPanel2.ResumeLayout(false);
			this._tableLayoutPanel2.PerformLayout();
			this._dataSourceTableLayoutPanel.ResumeLayout(false);
			this._dataSourceTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Wraps one source for the combo box binding: Name is the shown text and Value is the
		/// bound DataSource, null for the "&lt;None&gt;" entry.
		/// </summary>
		private class LocalData
		{
			private DataSource _source;

			public LocalData(DataSource source)
			{
				this._source = source;
			}

			public string Name
			{
				get
				{
					if (this._source != null)
						return this._source.Name;
					return "<None>";
				}
			}

			public DataSource Value
			{
				get
				{
					return this._source;
				}
			}
		}
	}
}
