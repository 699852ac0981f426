/*
 * A modal dialog for picking one input device and one output device of a server and editing each
 * device's configuration string. Before showing it, the caller sets Scheduler, Server, the saved
 * device names and configs, and InRunMode. On Load the two fill methods ask the scheduler for the
 * server and list the matching devices. For each device they record the reported config as its
 * default, and the saved or reported config as its current one. The Properties buttons edit only
 * these in-memory current configs. Only the OK handler copies the chosen names and configs back to
 * the public properties, which the caller reads after DialogResult.OK.
 */
namespace TelvaVo
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using SLGraphClient;
    using TelvaVo.Properties;

    public class GraphConfigForm : Form
    {
        /// <summary>
        /// Backing field of InRunMode. Its value is passed to each property dialog as ReadOnly.
        /// </summary>
        private bool m_bInRunMode;

        private System.ComponentModel.IContainer components;

        private TableLayoutPanel tableLayoutPanel1;

        private Label label1;

        private Label label2;

        private ComboBox cmbInputDevice;

        private ComboBox cmbOutputDevice;

        private Button btnInputProp;

        private Button btnOutputProp;

        private TableLayoutPanel tableLayoutPanel2;

        private Button btnOk;

        private Button btnCancel;

        /// <summary>
        /// Maps a display name to its current config, which may have been edited in this dialog.
        /// Only devices that reported a non-empty config get an entry, and that entry is what
        /// enables their Properties button.
        /// </summary>
        private Dictionary<string, string> m_inputDevicesDict = new Dictionary<string, string>();

        private Dictionary<string, string> m_outputDevicesDict = new Dictionary<string, string>();

        /// <summary>
        /// Maps a display name to the config the device reported. It stays unchanged and is passed
        /// to the property dialog alongside the current config.
        /// </summary>
        private Dictionary<string, string> m_inputDevicesDefaultDict = new Dictionary<string, string>();

        private Dictionary<string, string> m_outputDevicesDefaultDict = new Dictionary<string, string>();

        /// <summary>
        /// Server name that both fill methods look up through Scheduler.GetServer.
        /// </summary>
        public string Server { get; set; } = string.Empty;

        public string InputDeviceName { get; set; } = string.Empty;

        public string InputDeviceConfig { get; set; } = string.Empty;

        public string OutputDeviceName { get; set; } = string.Empty;

        public string OutputDeviceConfig { get; set; } = string.Empty;

        public bool InRunMode
        {
            get { return m_bInRunMode; }
            set { m_bInRunMode = value; }
        }

        public SLGScheduler Scheduler { get; set; }

        public GraphConfigForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Case-insensitive membership test of an output device's filter name against
        /// GraphOperationHelper.ValidOutputFilters.
        /// </summary>
        private bool IsValidFilter(string filterName)
        {
            foreach (var filter in GraphOperationHelper.ValidOutputFilters)
            {
                if (string.Compare(filterName, filter, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an HR. The lists are cleared first so that a refill does not hit
        /// Dictionary.Add on an existing key. Two listed devices with the same display name would
        /// still make Add throw.
        /// </summary>
        private int fillInputDeviceCmb()
        {
            if (Scheduler == null)
                return HR.E_FAIL;

            cmbInputDevice.Items.Clear();
            m_inputDevicesDict.Clear();
            m_inputDevicesDefaultDict.Clear();

            int hr = HR.S_OK;

            SLGServer server;
            // A failed lookup that still returned a server passes on its HR. A null server
            // always gives E_FAIL, even when GetServer returned S_OK.
            if ((hr = Scheduler.GetServer(Server, out server)) != HR.S_OK || server == null)
            {
                if (server != null)
                    return hr;
                else
                    return HR.E_FAIL;
            }

            server.UpdateInputDevices();

            var inputDevices = server.EnumerateInputDevices();

            //find out desired data type (connection point pin)
            foreach (var deviceType in inputDevices)
            {
                eDataType type;
                if (deviceType.GetDataType(deviceType.DeviceType, out type) == HR.S_OK)
                {
                    // Input devices are accepted when the Raw flag is set among other flags.
                    // Output devices, further down, must be exactly Raw.
                    if ((type & eDataType.Raw) == eDataType.Raw)
                    {
                        cmbInputDevice.Items.Add(deviceType.DisplayName);

                        string curConfig;
                        // A device whose config comes back null or empty stays in the list but
                        // gets no dictionary entry, so its Properties button stays disabled.
                        deviceType.GetConfiguration(out curConfig);
                        if (!string.IsNullOrEmpty(curConfig))
                        {
                            m_inputDevicesDefaultDict.Add(deviceType.DisplayName, curConfig);
                            // The saved config replaces the reported one only for the device named
                            // by InputDeviceName, matched ignoring case, and only when a saved
                            // config exists.
                            if (string.Compare(deviceType.DisplayName, InputDeviceName, true) == 0 && !string.IsNullOrEmpty(InputDeviceConfig))
                                curConfig = InputDeviceConfig;
                            m_inputDevicesDict.Add(deviceType.DisplayName, curConfig);
                        }
                    }
                }
            }

            // Selection goes through the item's Equals, an exact string match, unlike the
            // case-insensitive match above. A change of selection raises SelectedValueChanged,
            // which updates the Properties button.
            cmbInputDevice.SelectedItem = InputDeviceName;

            return HR.S_OK;
        }

        private int fillOutputDeviceCmb()
        {
            if (Scheduler == null)
                return HR.E_FAIL;

            cmbOutputDevice.Items.Clear();
            m_outputDevicesDict.Clear();
            m_outputDevicesDefaultDict.Clear();

            SLGServer server;

            int hr = HR.S_OK;

            if ((hr = Scheduler.GetServer(Server, out server)) != HR.S_OK || server == null)
            {
                if (server != null)
                    return hr;
                else
                    return HR.E_FAIL;
            }

            server.UpdateOutputDevices();

            var outputDevices = server.EnumerateOutputDevices();

            foreach (var deviceType in outputDevices)
            {
                eDataType type;
                if (deviceType.GetDataType(deviceType.DeviceType, out type) == HR.S_OK)
                {
                    // Unlike an input device, an output device must report exactly Raw and use a
                    // filter from the valid list.
                    if (type == eDataType.Raw && IsValidFilter(deviceType.FilterName))
                    {
                        cmbOutputDevice.Items.Add(deviceType.DisplayName);

                        string currConfig;
                        deviceType.GetConfiguration(out currConfig);
                        if (!string.IsNullOrEmpty(currConfig))
                        {
                            m_outputDevicesDefaultDict.Add(deviceType.DisplayName, currConfig);
                            // Same override rule as for input devices, using OutputDeviceName and
                            // OutputDeviceConfig.
                            if (string.Compare(deviceType.DisplayName, OutputDeviceName, true) == 0 && !string.IsNullOrEmpty(OutputDeviceConfig))
                                currConfig = OutputDeviceConfig;
                            m_outputDevicesDict.Add(deviceType.DisplayName, currConfig);
                        }
                    }
                }
            }
            cmbOutputDevice.SelectedItem = OutputDeviceName;
            return HR.S_OK;
        }

        private void btnInputProp_Click(object sender, EventArgs e)
        {
            if (Scheduler == null || cmbInputDevice.SelectedItem == null)
                return;
            if (!m_inputDevicesDict.ContainsKey(cmbInputDevice.SelectedItem.ToString()))
                return;

            // The default-config lookup cannot miss once the current entry exists, because both
            // dictionaries get a device's entry in the same step.
            using (var propertyForm =
                new WMEWriterPropertyForm(m_inputDevicesDict[cmbInputDevice.SelectedItem.ToString()],
                    m_inputDevicesDefaultDict[cmbInputDevice.SelectedItem.ToString()],
                    Resources.Title_InputDevice))
            {
                propertyForm.ReadOnly = InRunMode;
                if (propertyForm.ShowDialog() == DialogResult.OK)
                {
                    // Only the in-memory current config is replaced. The public InputDeviceConfig
                    // changes only when OK is pressed.
                    m_inputDevicesDict[cmbInputDevice.SelectedItem.ToString()] = propertyForm.Configuration;
                }
            }
        }

        private void btnOutputProp_Click(object sender, EventArgs e)
        {
            if (Scheduler == null || cmbOutputDevice.SelectedItem == null)
                return;
            if (!m_outputDevicesDict.ContainsKey(cmbOutputDevice.SelectedItem.ToString()))
                return;
            var propertyForm =
                new WMEWriterPropertyForm(m_outputDevicesDict[cmbOutputDevice.SelectedItem.ToString()],
                    m_outputDevicesDefaultDict[cmbOutputDevice.SelectedItem.ToString()],
                    Resources.Title_OutputDevice);
            propertyForm.ReadOnly = InRunMode;
            if (propertyForm.ShowDialog() == DialogResult.OK)
            {
                // As for input, the edit stays in the dictionary until OK copies it out.
                m_outputDevicesDict[cmbOutputDevice.SelectedItem.ToString()] = propertyForm.Configuration;
            }
        }

        private void cmbInputDevice_SelectedValueChanged(object sender, EventArgs e)
        {
            // Properties is enabled only for a device that has a config entry.
            if (cmbInputDevice.SelectedItem == null)
            {
                btnInputProp.Enabled = false;
            }
            else
            {
                btnInputProp.Enabled = m_inputDevicesDict.ContainsKey(cmbInputDevice.SelectedItem.ToString());
            }
        }

        private void cmbOutputDevice_SelectedValueChanged(object sender, EventArgs e)
        {
            if (cmbOutputDevice.SelectedItem == null)
            {
                btnOutputProp.Enabled = false;
            }
            else
            {
                btnOutputProp.Enabled = m_outputDevicesDict.ContainsKey(cmbOutputDevice.SelectedItem.ToString());
            }
        }

        private void GraphConfigForm_Load(object sender, EventArgs e)
        {
            // The HRs of both fill calls are ignored, so a missing Scheduler or server just leaves
            // the lists empty.
            fillInputDeviceCmb();
            fillOutputDeviceCmb();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (cmbInputDevice.SelectedItem == null)
            {
                MessageBox.Show(Resources.ResourceManager.GetString("Err_NoInputDevice"),
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The input name and config are assigned before the output check. If the dialog then
            // stays open because no output device is selected, they are already updated.
            InputDeviceName = cmbInputDevice.SelectedItem.ToString();
            if (!m_inputDevicesDict.ContainsKey(InputDeviceName))
                InputDeviceConfig = string.Empty;
            else
                InputDeviceConfig = m_inputDevicesDict[InputDeviceName];

            if (cmbOutputDevice.SelectedItem == null)
            {
                MessageBox.Show(Resources.ResourceManager.GetString("Err_NoOutputDevice"),
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            OutputDeviceName = cmbOutputDevice.SelectedItem.ToString();
            if (!m_outputDevicesDict.ContainsKey(OutputDeviceName))
                OutputDeviceConfig = string.Empty;
            else
                OutputDeviceConfig = m_outputDevicesDict[OutputDeviceName];

            // Setting DialogResult to OK is what tells the caller to read the chosen names and
            // configs.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The Cancel button also carries DialogResult.Cancel and is the form's CancelButton,
            // so Escape ends here too and the public properties stay unchanged.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btnProgramProp_Click(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a three-row table of labels, device combo boxes and Properties buttons, plus a
        /// nested table holding OK and Cancel. Both Properties buttons start disabled until a
        /// selection enables them.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.cmbInputDevice = new ComboBox();
            this.cmbOutputDevice = new ComboBox();
            this.btnInputProp = new Button();
            this.btnOutputProp = new Button();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();

            // tableLayoutPanel1
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmbInputDevice, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.cmbOutputDevice, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnInputProp, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnOutputProp, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(406, 95);
            this.tableLayoutPanel1.TabIndex = 0;

            // label1
            this.label1.Anchor = AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(11, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(69, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Input device:";

            // label2
            this.label2.Anchor = AnchorStyles.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(3, 37);
            this.label2.Name = "label2";
            this.label2.Size = new Size(77, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Output device:";

            // cmbInputDevice
            this.cmbInputDevice.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.cmbInputDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbInputDevice.FormattingEnabled = true;
            this.cmbInputDevice.Location = new Point(86, 4);
            this.cmbInputDevice.MinimumSize = new Size(150, 0);
            this.cmbInputDevice.Name = "cmbInputDevice";
            this.cmbInputDevice.Size = new Size(236, 21);
            this.cmbInputDevice.TabIndex = 2;
            this.cmbInputDevice.SelectedValueChanged += new EventHandler(this.cmbInputDevice_SelectedValueChanged);

            // cmbOutputDevice
            this.cmbOutputDevice.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.cmbOutputDevice.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbOutputDevice.FormattingEnabled = true;
            this.cmbOutputDevice.Location = new Point(86, 33);
            this.cmbOutputDevice.MinimumSize = new Size(150, 0);
            this.cmbOutputDevice.Name = "cmbOutputDevice";
            this.cmbOutputDevice.Size = new Size(236, 21);
            this.cmbOutputDevice.TabIndex = 3;
            this.cmbOutputDevice.SelectedValueChanged += new EventHandler(this.cmbOutputDevice_SelectedValueChanged);

            // btnInputProp
            this.btnInputProp.AutoSize = true;
            this.btnInputProp.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnInputProp.Enabled = false;
            this.btnInputProp.Location = new Point(328, 3);
            this.btnInputProp.MinimumSize = new Size(75, 0);
            this.btnInputProp.Name = "btnInputProp";
            this.btnInputProp.Size = new Size(75, 23);
            this.btnInputProp.TabIndex = 4;
            this.btnInputProp.Text = "Properties...";
            this.btnInputProp.UseVisualStyleBackColor = true;
            this.btnInputProp.Click += new EventHandler(this.btnInputProp_Click);

            // btnOutputProp
            this.btnOutputProp.AutoSize = true;
            this.btnOutputProp.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnOutputProp.Enabled = false;
            this.btnOutputProp.Location = new Point(328, 32);
            this.btnOutputProp.MinimumSize = new Size(75, 0);
            this.btnOutputProp.Name = "btnOutputProp";
            this.btnOutputProp.Size = new Size(75, 23);
            this.btnOutputProp.TabIndex = 6;
            this.btnOutputProp.Text = "Properties...";
            this.btnOutputProp.UseVisualStyleBackColor = true;
            this.btnOutputProp.Click += new EventHandler(this.btnOutputProp_Click);

            // tableLayoutPanel2
            this.tableLayoutPanel2.Anchor = AnchorStyles.Right;
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 2);
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.btnOk, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnCancel, 1, 0);
            this.tableLayoutPanel2.Location = new Point(241, 61);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 31F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 31F));
            this.tableLayoutPanel2.Size = new Size(162, 31);
            this.tableLayoutPanel2.TabIndex = 7;

            // btnOk
            this.btnOk.Anchor = AnchorStyles.Right;
            this.btnOk.AutoSize = true;
            this.btnOk.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnOk.Location = new Point(3, 4);
            this.btnOk.MinimumSize = new Size(75, 0);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);

            // btnCancel
            this.btnCancel.Anchor = AnchorStyles.Right;
            this.btnCancel.AutoSize = true;
            this.btnCancel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(84, 4);
            this.btnCancel.MinimumSize = new Size(75, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            // GraphConfigForm
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(406, 95);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(412, 127);
            this.Name = "GraphConfigForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Devices configuration";
            this.Load += new EventHandler(this.GraphConfigForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
