/*
 * A modal dialog that collects a name, a directory and a file filter for a directory data source,
 * in add mode or modify mode depending on which constructor is used. The add constructor reads a
 * remembered start directory from the current user's registry, falling back to Program.SLDataPath,
 * while the modify constructor fills the fields and that directory from the given source. Choosing
 * a folder updates the remembered directory, and closing the form writes it back to the registry.
 * Callers set ExistNames before OK is pressed and read DataSourceName, Path and Filter once onOK
 * lets the dialog close.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;

namespace LordeVan
{
	internal class DirectorySourcePropertiesForm : Form
	{
		/// <summary>
		/// Start folder for the folder browser and the value written to the registry on close; it
		/// changes whenever a folder is chosen.
		/// </summary>
		private string _defaultPath = null;

		public DirectorySourcePropertiesForm()
		{
			InitializeComponent();
			// InitializeComponent applies error texts from the form resources, so all three fields
			// are cleared here before the dialog is shown.
			errorProvider1.SetError(_nameTextBox, "");
			errorProvider1.SetError(_directoryTextBox, "");
			errorProvider1.SetError(_filterComboBox, "");
			Text = Resources.Captions.AddDirectorySource;
			isModify = false;
			using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey + @"\DirectorySourcePropertiesForm"))
			{
				// When no value is stored, GetValue returns Program.SLDataPath; "as string" gives
				// null if the stored value is not a string.
				_defaultPath = subKey.GetValue("DefaultDirectory", Program.SLDataPath) as string;
			}
		}
		public DirectorySourcePropertiesForm(DirectoryDataSource dataSource)
		{
			InitializeComponent();
			errorProvider1.SetError(_nameTextBox, "");
			errorProvider1.SetError(_directoryTextBox, "");
			errorProvider1.SetError(_filterComboBox, "");
			Text = Resources.Captions.ModifyDirectorySource;
			isModify = true;
			_nameTextBox.Text = dataSource.Name;
			// In modify mode the browser opens at the source's own path, and closing the form
			// saves that path as the next default.
			_defaultPath = _directoryTextBox.Text = dataSource.Path;
			_filterComboBox.Text = dataSource.Filter;
		}
		/// <summary>
		/// True when editing an existing source; onOK then skips the duplicate-name check.
		/// </summary>
		private bool isModify;
		private void DirectorySourcePropertiesForm_Load(object sender, EventArgs e)
		{
			_nameTextBox.Focus();
		}

		private void DirectorySourcePropertiesForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey + @"\DirectorySourcePropertiesForm"))
			{
				subKey.SetValue("DefaultDirectory", _defaultPath);
			}
		}
		public string DataSourceName
		{
			get { return _nameTextBox.Text; }
		}
		public string Path
		{
			get { return _directoryTextBox.Text; }
		}
		public string Filter
		{
			get { return _filterComboBox.Text; }
		}
		public string[] ExistNames { get; set; }
		/// <summary>
		/// Write-only, so a caller can show a message next to the name field.
		/// </summary>
		public string Error
		{
			set { errorProvider1.SetError(_nameTextBox, value); }
		}

        /// <summary>
        /// Wired to text changes of all three fields and to the filter's selection change, so any
        /// edit removes stale error icons.
        /// </summary>
        private void _filterComboBox_ResetErrors(object sender, EventArgs e)
        {
			errorProvider1.SetError(_nameTextBox, "");
			errorProvider1.SetError(_directoryTextBox, "");
			errorProvider1.SetError(_filterComboBox, "");
        }
        private void onChooseDirectory(object sender, EventArgs e)
		{
			errorProvider1.SetError(_nameTextBox, "");
			errorProvider1.SetError(_directoryTextBox, "");
			errorProvider1.SetError(_filterComboBox, "");
			FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
			folderBrowserDialog.SelectedPath = _defaultPath;
			folderBrowserDialog.ShowNewFolderButton = false;
#pragma warning disable IDE0018 // Inline variable declaration
			DialogResult dialogResult;
#pragma warning restore IDE0018 // Inline variable declaration

			dialogResult = folderBrowserDialog.ShowDialog(this);
			// On Cancel both the text box and the remembered directory keep their old values.
			if (dialogResult == DialogResult.OK)
				_defaultPath = _directoryTextBox.Text = folderBrowserDialog.SelectedPath;
		}

		/// <summary>
		/// OK closes the dialog only when every check passes. A failed check keeps the dialog open
		/// with the failing field focused.
		/// </summary>
		private void onOK(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(_nameTextBox.Text))
			{
				_nameTextBox.Focus();
				_nameTextBox.Select(0, _nameTextBox.Text.Length);
				errorProvider1.SetError(_nameTextBox, Resources.Messages.DataSourceNameEmpty);
				DialogResult = DialogResult.None;
				return;
			}
			// ExistNames must be non-null here, since Array.Exists throws on a null array; ==
			// compares ordinally and case-sensitively, and the check is skipped in modify mode.
			if (Array.Exists(ExistNames, x => x == _nameTextBox.Text) && !isModify)
			{
				_nameTextBox.Focus();
				_nameTextBox.Select(0, _nameTextBox.Text.Length);
				errorProvider1.SetError(_nameTextBox, string.Format(Resources.Messages.DuplicateName, _nameTextBox.Text));
				DialogResult = DialogResult.None;
				return;
			}
			// The directory box is read-only, so its text comes only from the browser or the
			// modify constructor, but the folder may no longer exist.
			if (string.IsNullOrEmpty(_directoryTextBox.Text) || !Directory.Exists(_directoryTextBox.Text))
			{
				_directoryTextBox.Focus();
				_directoryTextBox.Select(0, _directoryTextBox.Text.Length);
				errorProvider1.SetError(_directoryTextBox, Resources.Messages.DirectoryInvalid);
				DialogResult = DialogResult.None;
				return;
			}
			try
			{
				// The filter is tried against the directory; if GetFiles throws, its message is
				// shown on the directory field while focus moves to the filter.
				Directory.GetFiles(_directoryTextBox.Text, _filterComboBox.Text);
			}
			catch (Exception ex)
			{
				_filterComboBox.Focus();
				_filterComboBox.Select(0, _filterComboBox.Text.Length);
				errorProvider1.SetError(_directoryTextBox, ex.Message);
				DialogResult = DialogResult.None;
				return;
			}
			// The OK button has no DialogResult of its own, so the dialog closes only once this
			// line is reached.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DirectorySourcePropertiesForm));
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._directoryButton = new System.Windows.Forms.Button();
			this._directoryLabel = new System.Windows.Forms.Label();
			this._filterLabel = new System.Windows.Forms.Label();
			this._directoryTextBox = new System.Windows.Forms.TextBox();
			this._filterComboBox = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this._nameTextBox = new System.Windows.Forms.TextBox();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 1);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._directoryButton, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this._directoryLabel, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this._filterLabel, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this._directoryTextBox, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this._filterComboBox, 1, 2);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._nameTextBox, 1, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// _directoryButton
			// 
			resources.ApplyResources(this._directoryButton, "_directoryButton");
			this._directoryButton.Name = "_directoryButton";
			this._directoryButton.UseVisualStyleBackColor = true;
			this._directoryButton.Click += new System.EventHandler(this.onChooseDirectory);
			// 
			// _directoryLabel
			// 
			resources.ApplyResources(this._directoryLabel, "_directoryLabel");
			this._directoryLabel.Name = "_directoryLabel";
			// 
			// _filterLabel
			// 
			resources.ApplyResources(this._filterLabel, "_filterLabel");
			this._filterLabel.Name = "_filterLabel";
			// 
			// _directoryTextBox
			// 
			resources.ApplyResources(this._directoryTextBox, "_directoryTextBox");
			this.errorProvider1.SetError(this._directoryTextBox, resources.GetString("_directoryTextBox.Error"));
			this.errorProvider1.SetIconPadding(this._directoryTextBox, ((int)(resources.GetObject("_directoryTextBox.IconPadding"))));
			this._directoryTextBox.Name = "_directoryTextBox";
			this._directoryTextBox.ReadOnly = true;
			this._directoryTextBox.TabStop = false;
			this._directoryTextBox.TextChanged += this._filterComboBox_ResetErrors;
			// 
			// _filterComboBox
			// 
			this.tableLayoutPanel1.SetColumnSpan(this._filterComboBox, 2);
			this.errorProvider1.SetError(this._filterComboBox, resources.GetString("_filterComboBox.Error"));
			this._filterComboBox.FormattingEnabled = true;
			this.errorProvider1.SetIconPadding(this._filterComboBox, ((int)(resources.GetObject("_filterComboBox.IconPadding"))));
			this._filterComboBox.Items.AddRange(new object[] {
            resources.GetString("_filterComboBox.Items")});
			resources.ApplyResources(this._filterComboBox, "_filterComboBox");
			this._filterComboBox.Name = "_filterComboBox";
			this._filterComboBox.SelectedIndexChanged += this._filterComboBox_ResetErrors;
			this._filterComboBox.TextChanged += this._filterComboBox_ResetErrors;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// _nameTextBox
			// 
			resources.ApplyResources(this._nameTextBox, "_nameTextBox");
			this.errorProvider1.SetError(this._nameTextBox, resources.GetString("_nameTextBox.Error"));
			this.errorProvider1.SetIconPadding(this._nameTextBox, ((int)(resources.GetObject("_nameTextBox.IconPadding"))));
			this._nameTextBox.Name = "_nameTextBox";
			this._nameTextBox.TextChanged += this._filterComboBox_ResetErrors;
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this._okButton, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this._cancelButton, 2, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this.onOK);
			// 
			// _cancelButton
			// 
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// DirectorySourcePropertiesForm
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this.tableLayoutPanel2);
			this.MaximizeBox = false;
			this.Name = "DirectorySourcePropertiesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DirectorySourcePropertiesForm_FormClosing);
			this.Load += new System.EventHandler(this.DirectorySourcePropertiesForm_Load);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Data Members
		/// <summary>
		/// Controls created by InitializeComponent; components holds errorProvider1 and is disposed
		/// in Dispose.
		/// </summary>
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel2;
		private TableLayoutPanel tableLayoutPanel1;
		private Button _directoryButton;
		private Label _directoryLabel;
		private Label _filterLabel;
		private TextBox _directoryTextBox;
		private ComboBox _filterComboBox;
		private TableLayoutPanel tableLayoutPanel3;
		private Button _okButton;
		private Button _cancelButton;
		private Label label1;
		private TextBox _nameTextBox;
		private ErrorProvider errorProvider1;
		#endregion

	}
}
