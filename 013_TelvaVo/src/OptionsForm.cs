namespace TelvaVo
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Program options: whether to warn before closing or disconnecting while tasks are listed.
    /// </summary>
    public class OptionsForm : Form
    {
        private CheckBox chkShowWrnMessage;

        public bool ShowWrnMessage
        {
            get { return chkShowWrnMessage.Checked; }
            set { chkShowWrnMessage.Checked = value; }
        }

        public OptionsForm()
        {
            Text = "Options";
            chkShowWrnMessage = new CheckBox() { Text = "Warn when closing with scheduled tasks", AutoSize = true };
            DialogLayout.Build(this, new Control[] { chkShowWrnMessage }, (s, e) => { DialogResult = DialogResult.OK; Close(); });
        }
    }

    /// <summary>
    /// Asked before closing or disconnecting while tasks are listed: the tasks stay scheduled on
    /// the server. Cancel keeps the program connected.
    /// </summary>
    public class WarningForm : Form
    {
        private CheckBox chkDontShow;

        public bool DontShowMsg
        {
            get { return chkDontShow.Checked; }
        }

        public WarningForm()
        {
            Text = "TelvaVo";
            chkDontShow = new CheckBox() { Text = "Don't show this message again", AutoSize = true };
            DialogLayout.Build(this, new Control[] {
                new Label() { Text = "Scheduled tasks stay on the scheduler and will be recorded\nwhile this program is closed. Continue?", AutoSize = true },
                chkDontShow }, (s, e) => { DialogResult = DialogResult.OK; Close(); });
        }
    }

    /// <summary>
    /// About box shown when the about-box server can't be used.
    /// </summary>
    public class AboutFrom : Form
    {
        public AboutFrom()
        {
            Text = Properties.Resources.Cap_About;
            DialogLayout.Build(this, new Control[] {
                new Label() { Text = Properties.Resources.ProgramDescription, AutoSize = true },
                new Label() { Text = String.Format(Properties.Resources.Txt_About_Version, Application.ProductVersion), AutoSize = true } },
                (s, e) => { DialogResult = DialogResult.OK; Close(); });
        }
    }
}
