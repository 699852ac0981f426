/*
 * Dialog that asks for one value per data-source column and returns them as a string array in
 * column order. It builds a label and text box row for each header at construction. One
 * constructor starts with blank fields and the other pre-fills an existing row and uses the Modify
 * caption. Its size is restored and saved through FormSerializer under a registry key shared by
 * both modes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LordeVan
{
    internal partial class AddRowForm : Form
    {
        private DataSource _dataSource = null;
        /// <summary>
        /// One text box per header, in column order; _okButton_Click reads the result from this
        /// list.
        /// </summary>
        List<TextBox> _textBoxes = new List<TextBox>();
        string[] _row = null;

        public AddRowForm(DataSource dataSource)
        {
            InitializeComponent();
            _dataSource = dataSource;
            int headers = _dataSource.GetHeadersCount();
            if (headers > 0)
            {
                // One grid row per header plus one extra row. The extra row gets a Percent style
                // so it takes up leftover height and keeps the value rows packed at the top.
                _valuesPanel.RowCount = headers + 1;
                AddValueRow(0, null);
                // Puts focus in the first field when the dialog opens.
                _textBoxes[0].Select();
                for (int i = 1; i < headers; i++)
                {
                    // Styles are added only for rows 1 onward, so row 0 uses the style the panel
                    // already has.
                    _valuesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
                    AddValueRow(i, null);
                }
                _valuesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent));
            }
            // MinimumSize is the layout's preferred size plus margins and padding. For example,
            // preferred 300x200 with a 6-pixel horizontal margin and no padding gives a width of
            // 306, so the form cannot shrink below its fields.
            System.Drawing.Size preferredSize = tableLayoutPanel1.GetPreferredSize(new System.Drawing.Size(0, 0));
            MinimumSize = new System.Drawing.Size(preferredSize.Width + tableLayoutPanel1.Margin.Horizontal + this.Padding.Horizontal,
                preferredSize.Height + tableLayoutPanel1.Margin.Vertical + this.Padding.Vertical);
        }

        /// <summary>
        /// row must contain at least as many elements as the source has headers, because row[i] is
        /// read for each of them.
        /// </summary>
        public AddRowForm(DataSource dataSource, string[] row)
        {
            InitializeComponent();
            Text = Resources.Captions.ModifyRow;
            _dataSource = dataSource;
            int headers = _dataSource.GetHeadersCount();
            if (headers > 0)
            {
                _valuesPanel.RowCount = headers + 1;
                AddValueRow(0, row[0]);
                _textBoxes[0].Select();
                for (int i = 1; i < headers; i++)
                {
                    _valuesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
                    AddValueRow(i, row[i]);
                }
                _valuesPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent));
            }
            System.Drawing.Size preferredSize = tableLayoutPanel1.GetPreferredSize(new System.Drawing.Size(0,0));
            MinimumSize = new System.Drawing.Size(preferredSize.Width + tableLayoutPanel1.Margin.Horizontal + this.Padding.Horizontal,
                preferredSize.Height + tableLayoutPanel1.Margin.Vertical + this.Padding.Vertical);
        }
 
        public string[] Row
        {
            get { return _row; }
        }

        private void AddRowForm_Load(object sender, EventArgs e)
        {
            // Restores the saved window size; the Add and Modify modes share the same AddRowForm
            // key.
            FormSerializer.LoadForm(LordeVan.Program.SLRegistryKey + "\\AddRowForm", this);
        }

        private void AddRowForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            FormSerializer.SaveForm(LordeVan.Program.SLRegistryKey + "\\AddRowForm", this);
        }

        private void AddValueRow(int nRow, string value)
        {
            Label label = new Label();
            _valuesPanel.Controls.Add(label, 0, nRow);
            label.Anchor = AnchorStyles.Left;
            label.AutoSize = true;
            label.Text = _dataSource.GetColumnDescription(nRow).Header;

            TextBox txtbox = new TextBox();
            _valuesPanel.Controls.Add(txtbox, 1, nRow);
            txtbox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtbox.Text = value;
            txtbox.TextChanged += new EventHandler(textBox_TextChanged);
            // A negative padding draws the error icon 40 pixels back over the text box instead of
            // past its right edge.
            errorProvider1.SetIconPadding(txtbox, -40);
            _textBoxes.Add(txtbox);
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Clears the error only on the box being edited. The all-empty error is set on the
            // first box, so it stays until that box changes or OK is pressed again.
            if (_textBoxes.Count > 0) errorProvider1.SetError(tb, string.Empty);
        }

        /// <summary>
        /// OK closes the dialog unless every field is empty; then it stays open. Row stays null
        /// unless OK succeeds, and values keep header order, including empty strings.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            // With no headers, the empty check is skipped and OK returns an empty Row.
            if (_dataSource.GetHeadersCount() > 0)
            {
                bool isEmpty = true;
                foreach (TextBox tb in _textBoxes)
                    if (!string.IsNullOrEmpty(tb.Text))
                        isEmpty = false;
                if (isEmpty)
                {
                    errorProvider1.SetError(_textBoxes[0], Resources.Messages.AllElementsEmpty);
                    // Setting None stops the close that the OK press would otherwise cause.
                    DialogResult = DialogResult.None;
                    return;
                }
            }
            List<string> res = new List<string>();
            foreach (TextBox tb in _textBoxes)
                res.Add(tb.Text);
            _row = res.ToArray();
            DialogResult = DialogResult.OK;
       }
    }
}
