/*
 * Provides the scheduler-address dialog and the shared layout helper that the program's small
 * dialogs build on. SchedulerForm hands DialogLayout.Build its controls and its own OK handler,
 * which checks the address before closing with OK.
 */
namespace TelvaVo
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the scheduler's address and whether to connect to it at once (and on start).
    /// </summary>
    public class SchedulerForm : Form
    {
        private TextBox txtAddress;
        private CheckBox chkAutoConnect;

        public string Address
        {
            get { return txtAddress.Text.Trim(); }
            set { txtAddress.Text = value; }
        }

        public bool AutoConnect
        {
            get { return chkAutoConnect.Checked; }
            set { chkAutoConnect.Checked = value; }
        }

        public SchedulerForm()
        {
            Text = "Select scheduler";
            // Starts as localhost; a caller that sets Address before showing the dialog replaces
            // it.
            txtAddress = new TextBox() { Text = "localhost", Width = 220 };
            chkAutoConnect = new CheckBox() { Text = "Connect automatically", AutoSize = true };
            DialogLayout.Build(this, new Control[] { new Label() { Text = "Scheduler address:", AutoSize = true }, txtAddress, chkAutoConnect }, btnOk_Click);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Address is trimmed, so blank or whitespace-only input is refused and the dialog
            // stays open.
            if (String.IsNullOrEmpty(Address))
            {
                MessageBox.Show(this, Properties.Resources.Err_NoServer, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    /// <summary>
    /// Lays the small dialogs out: their controls one under another, then OK and Cancel.
    /// </summary>
    internal static class DialogLayout
    {
        public static void Build(Form form, Control[] controls, EventHandler okClick)
        {
            // Top-down flow stacks the controls in array order; the buttons row is added last so
            // it sits at the bottom.
            var panel = new FlowLayoutPanel() { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Dock = DockStyle.Fill, Padding = new Padding(8) };
            panel.Controls.AddRange(controls);
            var buttons = new FlowLayoutPanel() { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            var btnOk = new Button() { Text = "Ok" };
            // Only Cancel carries a DialogResult, so it closes a modal dialog by itself. OK runs
            // okClick instead, which must set DialogResult and close the form, letting it validate
            // first.
            var btnCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOk.Click += okClick;
            buttons.Controls.AddRange(new Control[] { btnOk, btnCancel });
            panel.Controls.Add(buttons);
            form.Controls.Add(panel);
            // Enter clicks OK (running its checks) and Esc clicks Cancel.
            form.AcceptButton = btnOk;
            form.CancelButton = btnCancel;
            // The form grows and shrinks to fit the panel, so the dialogs need no fixed size.
            form.AutoSize = true;
            form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = form.MinimizeBox = form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
