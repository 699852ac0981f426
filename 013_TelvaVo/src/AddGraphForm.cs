namespace TelvaVo
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using SLGraphClient;
    using TelvaVo.Properties;

    /// <summary>
    /// Chooses the server and the name of a new base graph. ScheduleName is the graph name: the
    /// application and base-graph prefixes followed by the name typed, which becomes the tab text.
    /// </summary>
    public class AddGraphForm : Form
    {
        private ComboBox cmbServer;
        private TextBox txtName;

        public SLGScheduler Scheduler { get; set; }

        /// <summary>
        /// When true the name can't be changed.
        /// </summary>
        public bool Editing { get; set; }

        public string Server { get; set; } = string.Empty;

        public string ScheduleName { get; set; } = string.Empty;

        private static string Prefix { get { return Resources.App_Graph_Prefix + Resources.Base_Graph_Prefix; } }

        public AddGraphForm()
        {
            Text = "Add graph";
            cmbServer = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
            txtName = new TextBox() { Width = 220 };
            DialogLayout.Build(this, new Control[] { new Label() { Text = "Server:", AutoSize = true }, cmbServer,
                new Label() { Text = "Schedule name:", AutoSize = true }, txtName }, btnOk_Click);
            Load += AddGraphForm_Load;
        }

        private void AddGraphForm_Load(object sender, EventArgs e)
        {
            if (Scheduler != null)
            {
                cmbServer.Items.AddRange(Scheduler.EnumerateServers().Select(s => (object)s.Name).ToArray());
            }
            cmbServer.SelectedItem = Server;
            if (cmbServer.SelectedIndex < 0 && cmbServer.Items.Count > 0)
                cmbServer.SelectedIndex = 0;
            txtName.Text = ScheduleName.StartsWith(Prefix) ? ScheduleName.Substring(Prefix.Length) : ScheduleName;
            txtName.ReadOnly = Editing;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            string error = check(cmbServer.SelectedItem as string, txtName.Text.Trim());
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Server = (string)cmbServer.SelectedItem;
            ScheduleName = Prefix + txtName.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// The message for a choice that can't make a base graph, or null. The name can't hold the
        /// sub-graph separator, and a new one must not name a graph the server already has.
        /// </summary>
        private string check(string server, string name)
        {
            if (String.IsNullOrEmpty(server))
                return Resources.Err_NoServer;
            if (String.IsNullOrEmpty(name))
                return Resources.Err_NoScheduleName;
            if (name.Contains(GraphOperationHelper.SpecSymbol) || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                return Resources.Err_Graph_InvalidChar;
            SLGServer slgServer;
            SLGGraph graph = null;
            if (!Editing && Scheduler != null && Scheduler.GetServer(server, out slgServer) == HR.S_OK && slgServer != null)
            {
                slgServer.UpdateGraphs();
                slgServer.GetGraphByName(Prefix + name, out graph);
            }
            return graph != null ? Resources.Err_ScheduleExist : null;
        }
    }
}
