/*
 * Dialog for creating or editing a CSV data source: its name, file path, encoding, field separator
 * and text qualifier. A private preview data source mirrors each choice, and every change to the
 * file, encoding or separators reloads a preview of a few rows into the list view. OK checks that
 * the name is filled in, that it is unique when adding, and that the file exists, and keeps the
 * dialog open otherwise. The caller then reads the chosen values through the public properties.
 * The folder of the last chosen file is kept in the current user's registry between uses.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Win32;

namespace LordeVan.DataSources
{
    /// <summary>
    /// Okno nowego / istniejącego csv (nazwa, ścieżka)
    /// </summary>
    class CSVSourcePropertiesForm : Form
    {
        /// <summary>
        /// Upper bound on the rows the preview asks UpdateData to load.
        /// </summary>
        private const int _cMaxRows = 3;
        /// <summary>
        /// Separator and TextSeparator map the selected combo index straight into these arrays, so
        /// their order must follow the combo items; a stored character not found here falls back to
        /// index 0.
        /// </summary>
        private char[] _separators = new char[] { ',', ';', ' ', '\t' };
        private char[] _textSeparators = new char[] { '\"', '\'' };

        /// <summary>
        /// Working copy that follows every choice made in the dialog; the preview reads it, while
        /// the caller reads the controls through the properties.
        /// </summary>
        private CSVDataSource _previewDataSource;

        /// <summary>
        /// True only in the edit constructor; it turns off the duplicate-name check so an edited
        /// source may keep its own name.
        /// </summary>
        private bool isModify;

        private IContainer components = null;
        private Label _directoryLabel;
        private Button _okButton;
        private Button _fileButton;
        private TableLayoutPanel tableLayoutPanel3;
        private Button _cancelButton;
        private TableLayoutPanel tableLayoutPanel1;
        private TextBox _fileTextBox;
        private Label label1;
        private TextBox _nameTextBox;
        private TableLayoutPanel tableLayoutPanel2;
        private OpenFileDialog _csvOpenFileDialog;
        private Label label2;
        private ComboBox _encodingComboBox;
        private Label label3;
        private Label label4;
        private ComboBox _separatorComboBox;
        private ComboBox _textSeparatorComboBox;
        private ListView _previewListView;
        private ErrorProvider errorProvider1;

        /// <summary>
        /// Nowy csv
        /// </summary>
        public CSVSourcePropertiesForm()
        {
            InitializeComponent();
            errorProvider1.SetError(_nameTextBox, "");
            errorProvider1.SetError(_fileTextBox, "");

            Text = Resources.Captions.AddCSVSource;
            isModify = false;

            // The preview starts with no path and with the first separator and qualifier, matching
            // the index 0 separator selections below, so those selections find no difference and
            // do not refresh the preview by themselves.
            _previewDataSource = new CSVDataSource("", "", Encoding.Default.CodePage, _separators[0], _textSeparators[0]);

            EncodingInfo[] encodings = Encoding.GetEncodings();
            // Sorting by display name makes the list alphabetical; SelectedValue then finds the
            // item by code page through ValueMember.
            Array.Sort<EncodingInfo>(encodings, (x, y) =>
                {
                    return String.Compare(x.DisplayName, y.DisplayName);
                }
            );
            _encodingComboBox.DataSource = encodings;
            _encodingComboBox.DisplayMember = "DisplayName";
            _encodingComboBox.ValueMember = "CodePage";
            _encodingComboBox.SelectedValue = Encoding.Default.CodePage;

            _separatorComboBox.SelectedIndex = 0;
            _textSeparatorComboBox.SelectedIndex = 0;

            UpdatePreview();
        }

        /// <summary>
        /// Edycja csv
        /// </summary>
        public CSVSourcePropertiesForm(CSVDataSource dataSource)
        {
            InitializeComponent();
            errorProvider1.SetError(_nameTextBox, "");
            errorProvider1.SetError(_fileTextBox, "");
            Text = Resources.Captions.ModifyCSVSource;
            isModify = true;

            _previewDataSource = new CSVDataSource(dataSource.Name,
                                    dataSource.Path,
                                    dataSource.CodePage,
                                    dataSource.Separator,
                                    dataSource.TextSeparator);
            _nameTextBox.Text = dataSource.Name;

            _fileTextBox.Text = dataSource.Path;
            try
            {
                // GetDirectoryName throws on an invalid path; the error is only traced and the
                // form still opens. The Load handler runs later and replaces this directory with
                // the stored one.
                _csvOpenFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(dataSource.Path);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CSVSourcePropertiesForm.CSVSourcePropertiesForm: " + ex.Message);
            }

            EncodingInfo[] encodings = Encoding.GetEncodings();
            Array.Sort<EncodingInfo>(encodings, (x, y) =>
                {
                    return String.Compare(x.DisplayName, y.DisplayName);
                }
            );
            _encodingComboBox.DataSource = encodings;
            _encodingComboBox.DisplayMember = "DisplayName";
            _encodingComboBox.ValueMember = "CodePage";
            _encodingComboBox.SelectedValue = dataSource.CodePage;

            // Picks the index whose character equals the stored one; if none matches, the index
            // stays -1 and the checks below select 0. Example: a stored '|' separator ends up as
            // ',', and the change handler copies ',' into the preview and refreshes it.
            for (int i = 0; i < _separators.Length; i++)
            {
                if (_separators[i] == dataSource.Separator)
                    _separatorComboBox.SelectedIndex = i;
            }
            for (int i = 0; i < _textSeparators.Length; i++)
            {
                if (_textSeparators[i] == dataSource.TextSeparator)
                    _textSeparatorComboBox.SelectedIndex = i;
            }

            if (_textSeparatorComboBox.SelectedIndex < 0)
                _textSeparatorComboBox.SelectedIndex = 0;

            if (_separatorComboBox.SelectedIndex < 0)
                _separatorComboBox.SelectedIndex = 0;

            UpdatePreview();
        }

        private void CSVSourcePropertiesForm_Load(object sender, EventArgs e)
        {
            // CreateSubKey opens or creates the key under HKEY_CURRENT_USER; when no directory is
            // stored yet, SLDataPath is used.
            using (RegistryKey root = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey + "\\CSVSourcePropertiesForm"))
            {
                _csvOpenFileDialog.InitialDirectory = root.GetValue("DefaultDirectory", Program.SLDataPath) as string;
            }
        }

        private void CSVSourcePropertiesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stores the folder of the last chosen file for the next time this dialog opens.
            using (RegistryKey root = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey + "\\CSVSourcePropertiesForm"))
            {
                root.SetValue("DefaultDirectory", _csvOpenFileDialog.InitialDirectory);
            }
        }

        public string DataSourceName
        {
            get { return _nameTextBox.Text; }
        }
        public string Path
        {
            get { return _fileTextBox.Text; }
        }
        public int CodePage
        {
            get { return (int)_encodingComboBox.SelectedValue; }
        }
        public char Separator
        {
            get { return _separators[_separatorComboBox.SelectedIndex]; }
        }
        public char TextSeparator
        {
            get { return _textSeparators[_textSeparatorComboBox.SelectedIndex]; }
        }

        /// <summary>
        /// Names already taken. It must be set before OK is pressed, because Array.Exists throws
        /// ArgumentNullException on a null array.
        /// </summary>
        public string[] ExistNames { get; set; }

        public string Error
        {
            set
            {
                errorProvider1.SetError(_nameTextBox, value);
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // OK closes the dialog only when every check passes.
            if (String.IsNullOrEmpty(_nameTextBox.Text))
            {
                _nameTextBox.Focus();
                _nameTextBox.Select(0, _nameTextBox.Text.Length);
                errorProvider1.SetError(_nameTextBox, Resources.Messages.DataSourceNameEmpty);
                DialogResult = DialogResult.None;
                return;
            }

            // The comparison is exact and case-sensitive, and it applies only when adding a new
            // source.
            if (Array.Exists(ExistNames, x => x == _nameTextBox.Text) == true && isModify == false)
            {
                _nameTextBox.Focus();
                _nameTextBox.Select(0, _nameTextBox.Text.Length);
                errorProvider1.SetError(_nameTextBox, String.Format(Resources.Messages.DuplicateName, _nameTextBox.Text));
                DialogResult = DialogResult.None;
                return;
            }

            // File.Exists also returns false for paths that cannot be checked, so those show the
            // same message as a missing file.
            if (String.IsNullOrEmpty(_fileTextBox.Text) || File.Exists(_fileTextBox.Text) == false)
            {
                _fileTextBox.Focus();
                _fileTextBox.Select(0, _fileTextBox.Text.Length);
                errorProvider1.SetError(_fileTextBox, Resources.Messages.CSVFileInvalid);
                DialogResult = DialogResult.None;
                return;
            }
            // The OK button has no DialogResult of its own, so this assignment is what closes the
            // dialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Any edit clears both error icons, so the message from the last OK press disappears as
        /// soon as the user reacts.
        /// </summary>
        private void _nameTextBox_TextChanged(object sender, EventArgs e)
        {
            errorProvider1.SetError(_nameTextBox, String.Empty);
            errorProvider1.SetError(_fileTextBox, String.Empty);
        }

        /// <summary>
        /// _fileTextBox is read-only, so this fires only when the file button or the edit
        /// constructor sets the path.
        /// </summary>
        private void _fileTextBox_TextChanged(object sender, EventArgs e)
        {
            errorProvider1.SetError(_nameTextBox, String.Empty);
            errorProvider1.SetError(_fileTextBox, String.Empty);
        }

        private void _fileButton_Click(object sender, EventArgs e)
        {
            // FileName is cleared so the dialog does not preselect the previous file; the chosen
            // folder becomes InitialDirectory, which FormClosing stores.
            _csvOpenFileDialog.FileName = "";
            if (_csvOpenFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                _csvOpenFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(_csvOpenFileDialog.FileName);
                _fileTextBox.Text = _csvOpenFileDialog.FileName;
                // The preview path must be set before autoDetectEncoding, because detection opens
                // _previewDataSource.Path.
                _previewDataSource.Path = _csvOpenFileDialog.FileName;

                autoDetectEncoding();
                UpdatePreview();
            }
        }

        private void _encodingComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void _encodingComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            ComboBox senderBox = (ComboBox)sender;

            // Comparing first skips a reload when the selection already matches the preview, for
            // example when the edit constructor selects the source's own code page.
            if (_previewDataSource.CodePage != ((EncodingInfo)senderBox.SelectedItem).CodePage)
            {
                _previewDataSource.CodePage = ((EncodingInfo)senderBox.SelectedItem).CodePage;
                UpdatePreview();
            }
        }

        private void _separatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_previewDataSource.Separator != _separators[_separatorComboBox.SelectedIndex])
            {
                _previewDataSource.Separator = _separators[_separatorComboBox.SelectedIndex];
                UpdatePreview();
            }
        }

        private void _textSeparatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_previewDataSource.TextSeparator != _textSeparators[_textSeparatorComboBox.SelectedIndex])
            {
                _previewDataSource.TextSeparator = _textSeparators[_textSeparatorComboBox.SelectedIndex];
                UpdatePreview();
            }
        }

        /// <summary>
        /// Compares the file's first bytes with the byte-order marks of UTF-16 big endian, UTF-16
        /// little endian and UTF-8, in that order, and the first full match sets the code page.
        /// Example: a file starting with EF BB BF fails the first two checks and matches UTF-8.
        /// With no match, or if the file cannot be opened, Encoding.Default is chosen.
        /// </summary>
        private void autoDetectEncoding()
        {
            Encoding encoding = null;

            try
            {
                FileInfo file = new FileInfo(_previewDataSource.Path);
                using (FileStream stream = file.OpenRead())
                {
                    Encoding[] encodings = { 
                    Encoding.BigEndianUnicode, Encoding.Unicode, Encoding.UTF8
                };

                    for (int i = 0; encoding == null && i < encodings.Length; i++)
                    {
                        // Each candidate is compared from the start of the file; ReadByte returns
                        // -1 past the end, so a file shorter than the mark does not match.
                        stream.Position = 0;

                        byte[] preamble = encodings[i].GetPreamble();

                        bool check = true;

                        for (int j = 0; check && j < preamble.Length; j++)
                        {
                            check = (preamble[j] == stream.ReadByte());
                        }

                        if (check == true)
                        {
                            // Setting SelectedValue raises SelectedValueChanged, which copies the
                            // code page to the preview and refreshes it when the two differ.
                            _encodingComboBox.SelectedValue = encodings[i].CodePage;
                            _previewDataSource.CodePage = encodings[i].CodePage;
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine("CSVSourcePropertiesForm.autoDetectEncoding: " + e.Message);
            }

            _encodingComboBox.SelectedValue = Encoding.Default.CodePage;
            _previewDataSource.CodePage = Encoding.Default.CodePage;

            return;
        }

        private void UpdatePreview()
        {
            // Loads at most _cMaxRows rows using the preview's current path, encoding and
            // separators; this call sits outside the try block.
            _previewDataSource.UpdateData(_cMaxRows);

            try
            {
                // Columns are rebuilt from scratch because a new file or separator can change
                // their number; with no headers the list stays empty.
                _previewListView.Items.Clear();
                _previewListView.Columns.Clear();

                int columnCount = _previewDataSource.GetHeadersCount();
                if (columnCount < 1)
                    return;

                for (int i = 0; i < columnCount; i++)
                {
                    _previewListView.Columns.Add(_previewDataSource.GetColumnDescription(i).Header);
                }

                foreach (string[] row in _previewDataSource.Rows)
                {
                    // The first field becomes the item text and the rest become subitems; an
                    // exception here, such as from a row with no fields, stops the fill and keeps
                    // the rows added so far.
                    ListViewItem item = new ListViewItem(row[0]);
                    for (int j = 1; j < row.Length; j++)
                    {
                        item.SubItems.Add(row[j]);
                    }
                    _previewListView.Items.Add(item);
                }
            }
            catch (Exception)
            {
            }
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
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CSVSourcePropertiesForm));
            this._directoryLabel = new Label();
            this._okButton = new Button();
            this._fileButton = new Button();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this._cancelButton = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this._fileTextBox = new TextBox();
            this.label1 = new Label();
            this._nameTextBox = new TextBox();
            this.label2 = new Label();
            this._encodingComboBox = new ComboBox();
            this.label3 = new Label();
            this.label4 = new Label();
            this._separatorComboBox = new ComboBox();
            this._textSeparatorComboBox = new ComboBox();
            this._previewListView = new ListView();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this._csvOpenFileDialog = new OpenFileDialog();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // _directoryLabel
            // 
            resources.ApplyResources(this._directoryLabel, "_directoryLabel");
            this._directoryLabel.Name = "_directoryLabel";
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new EventHandler(this._okButton_Click);
            // 
            // _fileButton
            // 
            resources.ApplyResources(this._fileButton, "_fileButton");
            this._fileButton.Name = "_fileButton";
            this._fileButton.UseVisualStyleBackColor = true;
            this._fileButton.Click += new EventHandler(this._fileButton_Click);
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._okButton, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this._cancelButton, 2, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._fileButton, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this._directoryLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._fileTextBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this._nameTextBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._encodingComboBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this._separatorComboBox, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this._textSeparatorComboBox, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this._previewListView, 0, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _fileTextBox
            // 
            resources.ApplyResources(this._fileTextBox, "_fileTextBox");
            this.errorProvider1.SetError(this._fileTextBox, resources.GetString("_fileTextBox.Error"));
            this.errorProvider1.SetIconPadding(this._fileTextBox, ((int)(resources.GetObject("_fileTextBox.IconPadding"))));
            this._fileTextBox.Name = "_fileTextBox";
            this._fileTextBox.ReadOnly = true;
            this._fileTextBox.TabStop = false;
            this._fileTextBox.TextChanged += new EventHandler(this._fileTextBox_TextChanged);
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
            this._nameTextBox.TextChanged += new EventHandler(this._nameTextBox_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _encodingComboBox
            // 
            resources.ApplyResources(this._encodingComboBox, "_encodingComboBox");
            this._encodingComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._encodingComboBox.FormattingEnabled = true;
            this._encodingComboBox.Name = "_encodingComboBox";
            this._encodingComboBox.SelectedIndexChanged += new EventHandler(this._encodingComboBox_SelectedIndexChanged);
            this._encodingComboBox.SelectedValueChanged += new EventHandler(this._encodingComboBox_SelectedValueChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _separatorComboBox
            // 
            resources.ApplyResources(this._separatorComboBox, "_separatorComboBox");
            this._separatorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._separatorComboBox.FormattingEnabled = true;
            this._separatorComboBox.Items.AddRange(new object[] {
                resources.GetString("_separatorComboBox.Items"),
                resources.GetString("_separatorComboBox.Items1"),
                resources.GetString("_separatorComboBox.Items2"),
                resources.GetString("_separatorComboBox.Items3")});
            this._separatorComboBox.Name = "_separatorComboBox";
            this._separatorComboBox.SelectedIndexChanged += new EventHandler(this._separatorComboBox_SelectedIndexChanged);
            // 
            // _textSeparatorComboBox
            // 
            resources.ApplyResources(this._textSeparatorComboBox, "_textSeparatorComboBox");
            this._textSeparatorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this._textSeparatorComboBox.FormattingEnabled = true;
            this._textSeparatorComboBox.Items.AddRange(new object[] {
                resources.GetString("_textSeparatorComboBox.Items"),
                resources.GetString("_textSeparatorComboBox.Items1")});
            this._textSeparatorComboBox.Name = "_textSeparatorComboBox";
            this._textSeparatorComboBox.SelectedIndexChanged += new EventHandler(this._textSeparatorComboBox_SelectedIndexChanged);
            // 
            // _previewListView
            // 
            this.tableLayoutPanel1.SetColumnSpan(this._previewListView, 3);
            resources.ApplyResources(this._previewListView, "_previewListView");
            this._previewListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this._previewListView.Name = "_previewListView";
            this._previewListView.TabStop = false;
            this._previewListView.UseCompatibleStateImageBehavior = false;
            this._previewListView.View = View.Details;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _csvOpenFileDialog
            // 
            this._csvOpenFileDialog.DefaultExt = "csv";
            resources.ApplyResources(this._csvOpenFileDialog, "_csvOpenFileDialog");
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // CSVSourcePropertiesForm
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this.tableLayoutPanel2);
            this.MaximizeBox = false;
            this.Name = "CSVSourcePropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.CSVSourcePropertiesForm_FormClosing);
            this.Load += new EventHandler(this.CSVSourcePropertiesForm_Load);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
