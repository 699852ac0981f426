/*
 * Builds device and board drop-downs in code, adding one device entry per VideoDeviceType value in
 * enum order. A device's list index therefore equals its enum value and indexes
 * MainForm.Project._devices. Changing the device runs FillBoards, which lists that device's
 * boards, selects the first, and shows a message and disables OK when there are none. Selecting
 * the first device at the end of the constructor fills the boards once, before the caller sets
 * VideoDevice or DeviceIndex.
 */
using System;
using System.Windows.Forms;

namespace LordeVan
{
    /// <summary>
    /// Chooses the video device and the board (counted among the device's valid boards) the
    /// titler plays on. The boards listed are those the device reports; a device without boards
    /// says so and can't be confirmed.
    /// </summary>
    class SelectBoardForm : Form
    {
        private readonly ComboBox _deviceComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly ComboBox _boardComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly Label _messageLabel = new Label { AutoSize = true, ForeColor = System.Drawing.Color.Red };
        private readonly Button _okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };

        public SelectBoardForm()
        {
            Text = Resources.Strings.Board;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 120);
            foreach (VideoDeviceType type in Enum.GetValues(typeof(VideoDeviceType)))
                _deviceComboBox.Items.Add(DeviceName(type));
            _deviceComboBox.SelectedIndexChanged += delegate { FillBoards(); };

            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 4, Padding = new Padding(6) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.Controls.Add(new Label { Text = "Device:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(_deviceComboBox, 1, 0);
            table.Controls.Add(new Label { Text = Resources.Strings.Board + ":", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(_boardComboBox, 1, 1);
            table.Controls.Add(_messageLabel, 0, 2);
            table.SetColumnSpan(_messageLabel, 2);
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(_okButton);
            table.Controls.Add(buttons, 0, 3);
            table.SetColumnSpan(buttons, 2);
            AcceptButton = _okButton;
            CancelButton = cancel;
            Controls.Add(table);
            // This fires SelectedIndexChanged and so needs MainForm.Project._devices to exist when
            // the form is built.
            _deviceComboBox.SelectedIndex = 0;
        }

        public VideoDeviceType VideoDevice
        {
            get { return (VideoDeviceType)_deviceComboBox.SelectedIndex; }
            set { _deviceComboBox.SelectedIndex = (int)value; }
        }

        /// <summary>
        /// The board's index among the device's valid boards; -1 when the device has none.
        /// </summary>
        public int DeviceIndex
        {
            get { return _boardComboBox.SelectedIndex; }
            // Example: with 3 boards, 5 and -1 both give 0; with no boards, any value gives -1.
            set { _boardComboBox.SelectedIndex = value >= 0 && value < _boardComboBox.Items.Count ? value : (_boardComboBox.Items.Count > 0 ? 0 : -1); }
        }

        private void FillBoards()
        {
            SLTitleDevice device = MainForm.Project._devices[_deviceComboBox.SelectedIndex];
            _boardComboBox.Items.Clear();
            // The loop stops at the first index that ValidIndex2RealIndex maps to -1, so with
            // BoardCount 2 it adds "Board 1" and "Board 2" and stops at i = 2.
            for (int i = 0; device.IsValidIndex(device.ValidIndex2RealIndex(i)); i++)
                _boardComboBox.Items.Add(Resources.Strings.Board + " " + (i + 1));
            if (_boardComboBox.Items.Count > 0)
                _boardComboBox.SelectedIndex = 0;
            // FD300 gets its own no-boards text; the other devices share the general one.
            _messageLabel.Text = device.IsPresent ? string.Empty
                : (VideoDevice == VideoDeviceType.FD300 ? Resources.Messages.NoFD300Boards : Resources.Messages.NoBoard);
            // With no boards DeviceIndex is -1, and disabling OK keeps that value from being
            // confirmed.
            _okButton.Enabled = _boardComboBox.Items.Count > 0;
        }

        private static string DeviceName(VideoDeviceType type)
        {
            switch (type)
            {
                case VideoDeviceType.FD300: return Resources.Strings.FD300;
                case VideoDeviceType.FDExt: return Resources.Strings.FDExt;
                // The default covers VideoProcessor and any other value.
                default: return Resources.Strings.VideoProcessor;
            }
        }
    }
}
