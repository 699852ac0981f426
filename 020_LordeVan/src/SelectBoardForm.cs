using System;
using System.Windows.Forms;

namespace LordeVan
{
	/// <summary>
	/// Chooses the video device and the board (counted among the device's valid boards) the
	/// titler plays on.
	/// </summary>
	class SelectBoardForm : Form
	{
		private readonly ComboBox _deviceComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
		private readonly NumericUpDown _indexUpDown = new NumericUpDown { Minimum = 0, Maximum = 15, Dock = DockStyle.Fill };

		public SelectBoardForm()
		{
			Text = Resources.Strings.Board;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(320, 100);
			foreach (VideoDeviceType type in Enum.GetValues(typeof(VideoDeviceType)))
				_deviceComboBox.Items.Add(DeviceName(type));
			_deviceComboBox.SelectedIndex = 0;

			TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 3, Padding = new Padding(6) };
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			table.Controls.Add(_deviceComboBox, 0, 0);
			table.SetColumnSpan(_deviceComboBox, 2);
			table.Controls.Add(new Label { Text = Resources.Strings.Board, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleLeft }, 0, 1);
			table.Controls.Add(_indexUpDown, 1, 1);
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Left };
			table.Controls.Add(ok, 0, 2);
			table.Controls.Add(cancel, 1, 2);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(table);
		}

		public VideoDeviceType VideoDevice
		{
			get { return (VideoDeviceType)_deviceComboBox.SelectedIndex; }
			set { _deviceComboBox.SelectedIndex = (int)value; }
		}

		public int DeviceIndex
		{
			get { return (int)_indexUpDown.Value; }
			set { _indexUpDown.Value = Math.Max(0, Math.Min(value, (int)_indexUpDown.Maximum)); }
		}

		private static string DeviceName(VideoDeviceType type)
		{
			switch (type)
			{
				case VideoDeviceType.FD300: return Resources.Strings.FD300;
				case VideoDeviceType.FDExt: return Resources.Strings.FDExt;
				default: return Resources.Strings.VideoProcessor;
			}
		}
	}
}
