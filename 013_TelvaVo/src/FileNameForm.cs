namespace TelvaVo
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using SLMessageQueue2Lib;
    using TelvaVo.Properties;

    /// <summary>
    /// Asks for the output file of a recording: its folder on the recording host and its name.
    /// FileName is read back as the full path (folder and name) and set as the name alone.
    /// </summary>
    public class FileNameForm : Form
    {
        private readonly ISLMSConnection m_connection;
        private readonly string m_host;
        private TextBox txtFolder;
        private TextBox txtFileName;

        public FileNameForm(ISLMSConnection connection, string host)
        {
            m_connection = connection;
            m_host = host;
            Text = "Output file";
            txtFolder = new TextBox() { Width = 300 };
            txtFileName = new TextBox() { Width = 300 };
            var btnBrowse = new Button() { Text = "Browse...", AutoSize = true };
            btnBrowse.Click += btnBrowse_Click;
            DialogLayout.Build(this, new Control[] { new Label() { Text = "Folder on " + host + ":", AutoSize = true }, txtFolder, btnBrowse,
                new Label() { Text = "File name:", AutoSize = true }, txtFileName }, btnOk_Click);
        }

        public string Folder
        {
            get { return txtFolder.Text.Trim(); }
            set { txtFolder.Text = value; }
        }

        public string FileName
        {
            get { return Path.Combine(Folder, txtFileName.Text.Trim()); }
            set { txtFileName.Text = value; }
        }

        /// <summary>
        /// The folders shown are this machine's, the host the scheduler stand-in records on.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog() { SelectedPath = Folder })
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    Folder = dlg.SelectedPath;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string name = txtFileName.Text.Trim();
            string error = String.IsNullOrEmpty(Folder) ? Resources.Err_NoFolder
                : String.IsNullOrEmpty(name) ? Resources.Err_NoFileName
                : name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains("\\") || Folder.IndexOfAny(Path.GetInvalidPathChars()) >= 0 ? Resources.Err_InvalidChar
                : null;
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
