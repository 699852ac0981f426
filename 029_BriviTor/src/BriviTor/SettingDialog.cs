/*
 * Builds a fixed-border, auto-sizing dialog whose subclasses call Add in their constructors, each
 * call appending one label and control row to a two-column table above an OK and Cancel bar.
 */
using System.Windows.Forms;

namespace BriviTor
{
    /// <summary>
    /// Layout shared by the settings dialogs: a column of labelled fields above OK and Cancel.
    /// </summary>
    public class SettingDialog : Form
    {
        /// <summary>
        /// With two columns the table wraps after every label and control pair, so each Add call
        /// fills exactly one row.
        /// </summary>
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };

        public SettingDialog(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // The label column sizes to the widest label, while the field column stays 360 pixels
            // wide.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 360));
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            // Right-to-left flow puts the first control, Cancel, at the far right, with OK to its
            // left.
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            AcceptButton = ok;
            CancelButton = cancel;
            // The Fill table is added first, so it is docked last and takes the space the bottom
            // button bar leaves.
            Controls.Add(table);
            Controls.Add(buttons);
        }

        protected T Add<T>(string label, T control) where T : Control
        {
            control.Dock = DockStyle.Fill;
            // An empty label still takes the first cell, so the control stays in the second
            // column.
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
            return control;
        }
    }
}
