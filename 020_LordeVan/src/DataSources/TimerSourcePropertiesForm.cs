/*
 * Builds a small fixed dialog in code with a name box and a drop-down of every project timer's
 * full name. A data source that is given prefills both fields and makes the dialog a modify
 * dialog; null makes it an add dialog. OK checks three things in turn: the name is not blank, a
 * new source's name is not in ExistNames, and a timer is chosen. Only then does it set
 * DialogResult to OK, after which the caller reads DataSourceName and Path.
 */
using System;
using System.Windows.Forms;

using LordeVan.Timers;

namespace LordeVan.DataSources
{
    /// <summary>
    /// Name of a timer data source and the timer it follows (its Path).
    /// </summary>
    class TimerSourcePropertiesForm : Form
    {
        private readonly TextBox _nameTextBox = new TextBox { Dock = DockStyle.Fill };
        private readonly ComboBox _timerComboBox = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ErrorProvider _errorProvider = new ErrorProvider();
        private readonly bool _isModify;

        public TimerSourcePropertiesForm(TimerDataSource dataSource)
        {
            _isModify = dataSource != null;
            Text = _isModify ? Resources.Captions.ModifyTimerSource : Resources.Captions.AddTimerSource;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(360, 100);
            foreach (SLTimer timer in MainForm.Project._Timers)
                _timerComboBox.Items.Add(timer.FullName);
            if (dataSource != null)
            {
                _nameTextBox.Text = dataSource.Name;
                // A path that is no longer in the list leaves nothing selected, so the next step
                // falls back to the first timer.
                _timerComboBox.SelectedItem = dataSource.Path;
            }
            // With no timers at all the list stays empty and Path is null, which onOK refuses.
            if (_timerComboBox.SelectedIndex < 0 && _timerComboBox.Items.Count > 0)
                _timerComboBox.SelectedIndex = 0;

            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3, Padding = new Padding(6) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.Controls.Add(new Label { Text = Resources.Strings.TimerDataSource, Dock = DockStyle.Fill }, 0, 0);
            table.Controls.Add(_nameTextBox, 1, 0);
            table.Controls.Add(new Label { Text = Resources.Strings.TimerSource, Dock = DockStyle.Fill }, 0, 1);
            table.Controls.Add(_timerComboBox, 1, 1);
            // The OK button has no DialogResult of its own, so the dialog stays open until onOK
            // passes every check.
            Button ok = new Button { Text = "OK" };
            ok.Click += onOK;
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok, 0, 2);
            table.Controls.Add(cancel, 1, 2);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(table);
        }

        public string[] ExistNames { get; set; }

        public string DataSourceName
        {
            get { return _nameTextBox.Text; }
        }

        public string Path
        {
            get { return _timerComboBox.SelectedItem as string; }
        }

        public string Error
        {
            set { _errorProvider.SetError(_nameTextBox, value); }
        }

        private void onOK(object sender, EventArgs e)
        {
            if (_nameTextBox.Text.Trim().Length == 0)
            {
                Error = Resources.Messages.DataSourceNameEmpty;
                return;
            }
            // The duplicate check runs only when adding, so keeping a source's own name while
            // modifying is allowed. The match is exact and case-sensitive on the untrimmed text.
            if (!_isModify && ExistNames != null && Array.IndexOf(ExistNames, _nameTextBox.Text) >= 0)
            {
                Error = string.Format(Resources.Messages.DataSourceExists, _nameTextBox.Text);
                return;
            }
            if (Path == null)
            {
                // The Error property marks only the name box, so the timer list gets its own mark
                // here.
                _errorProvider.SetError(_timerComboBox, Resources.Strings.TimerSource);
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
