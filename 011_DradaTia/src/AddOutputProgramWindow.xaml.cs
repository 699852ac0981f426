/*
 * Builds a dialog that collects the settings for a new output program: the output device, the
 * name, the provider, the program number, an optional program PID and PCR PID, and an
 * input-to-output PID mapping for the used streams of an input program. The constructor fills the
 * device list with devices whose data type shares a flag with the requested type and that no
 * program in the supplied output-program enumerator already uses. It then loads the flagged
 * streams into the shared stream collection and restores the saved layout from the registry. The
 * OK handler checks the fields, rejects a program number the device already has, and copies the
 * values into fields that the read-only properties expose. Closing the window saves the layout
 * back to the same registry key.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Input;

namespace DradaTia
{
    /// <summary>
    /// Логика взаимодействия для AddOutputProgramWindow.xaml
    /// </summary>
    public partial class AddOutputProgramWindow : Window
    {
        /// <summary>
        /// This is the ProgramStreams resource declared in XAML, so items added to it are what the
        /// list view shows. Each ProgramStream's Id holds the input PID and its PID holds the
        /// output PID.
        /// </summary>
        private ProgramStreams _streams;
        private GraphPanel _graphPanel = null;
        private SLGraphClient.eDataType _dataType;
        private SLGraphClient.SLGOutputDevice _outputDevice = null;
        private string _programName;
        private string _programProvider;
        /// <summary>
        /// Program number; the OK handler rejects 0 and any text that does not parse.
        /// </summary>
        private UInt32 _index;
        /// <summary>
        /// Stays 0 when its checkbox is unchecked, and so does _pid for its own checkbox.
        /// </summary>
        private UInt32 _pidPCR;       
        private UInt32 _pid;
        /// <summary>
        /// _inputPIDs and _outputPIDs are parallel arrays: the same index describes the same
        /// stream. They are filled only in _okButton_Click and stay null until then.
        /// </summary>
        private UInt32[] _inputPIDs;
        private UInt32[] _outputPIDs;

        //Constructor
        public AddOutputProgramWindow(GraphPanel graphPanel, SLGraphClient.eDataType type, SLGraphClient.SLGInputProgram inputProgram, IEnumerator<SLGraphClient.SLGOutputProgram> outputProgramEnum)
        {
            InitializeComponent();

            _graphPanel = graphPanel;
            _dataType = type;

            // This runs after InitializeComponent so that the XAML resources exist when it is
            // looked up.
            _streams = (ProgramStreams)FindResource("_streams");

            //Загружаем и фильтруем устройства
            IEnumerator<SLGraphClient.SLGOutputDevice> deviceEnum = _graphPanel.Graph.GetOutputDevicesEnumerator();
            deviceEnum.Reset();
            while (deviceEnum.MoveNext())
            {
                if (deviceEnum.Current.DeviceType != null)
                {
                    SLGraphClient.eDataType curType;
                    deviceEnum.Current.DeviceType.GetDataType(deviceEnum.Current.DeviceType.DeviceType, out curType);
                    // eDataType is tested as a bit set, so a device is kept if any one of its type
                    // bits matches a requested bit.
                    if ((type & curType) != 0)
                    {
                        bool hasProgram = false;
                        // The shared program enumerator is reset for every device; without the
                        // reset, the inner scan would start where the last one stopped and miss
                        // programs.
                        outputProgramEnum.Reset();
                        while (outputProgramEnum.MoveNext())
                        {
                            if (outputProgramEnum.Current.Device == deviceEnum.Current)
                            {
                                hasProgram = true;
                                break;
                            }
                        }
                        // A device is skipped if any supplied output program's Device compares
                        // equal to it with ==.
                        if (!hasProgram)
                            _deviceComboBox.Items.Add(deviceEnum.Current);
                    }
                }

            }
            // If no device qualifies, the combo box stays empty and OK stays disabled until a
            // device is added.
            if (_deviceComboBox.Items.Count > 0)
            {
                _deviceComboBox.SelectedIndex = 0;
            }

            //Загружаем потоки
            IEnumerator<SLGraphClient.SLGStream> streamEnum = inputProgram.GetStreamsEnumerator();
            streamEnum.Reset();

            while (streamEnum.MoveNext())
            {
                // Only streams with UsageFlag set are offered. Id and PID both start at the input
                // PID, so the mapping begins as the identity.
                if (streamEnum.Current.UsageFlag)
                {
                    _streams.Add(new ProgramStream(streamEnum.Current.PID, streamEnum.Current.PID, streamEnum.Current.MajorType, streamEnum.Current.Language, streamEnum.Current.Info, false));
                }
            }

            // Any exception while restoring the layout is ignored, so the dialog still opens
            // without saved settings.
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\DradaTia\AddOutputProgramWindow"))
                {
                    ControlSerializer.LoadForm(this, key, false);
                    ControlSerializer.LoadListView(_streamsListView, key, "StreamsListView");
                }
            }
            catch { }
        }

        public SLGraphClient.SLGOutputDevice OutputDevice
        {
            get { return _outputDevice; }
        }

        public string ProgramName
        {
            get { return _programName; }
        }

        public string ProgramProvider
        {
            get { return _programProvider; }
        }

        public UInt32 Index
        {
            get { return _index; }
        }

        public UInt32 PidPCR
        {
            get { return _pidPCR; }
        }
    
        public UInt32 PID
        {
            get { return _pid; }
        }

        public UInt32[] InputPIDs
        {
            get { return _inputPIDs; }
        }

        public UInt32[] OutputPIDs
        {
            get { return _outputPIDs; }
        }
           
        //=====================================================================================
        private void _changePIDsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _streamsListView.IsEnabled = true;
        }

        //=====================================================================================
        private void _changePIDsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _streamsListView.IsEnabled = false;
            // Unchecking resets every output PID to its input PID, which discards the edits made
            // by double-clicking.
            foreach (ProgramStream Stream in _streams)
            {
                Stream.PID = Stream.Id;
            }
        }

        //Нажата клавиша OK
        //=====================================================================================
        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            _outputDevice = _deviceComboBox.SelectedItem as SLGraphClient.SLGOutputDevice;
            _programName = _nameTextBox.Text;
            _programProvider = _providerTextBox.Text;
            // For example, "0" parses but is rejected, and "abc" or "-5" fail TryParse; either way
            // focus returns to the number box.
            if (!UInt32.TryParse(_numberTextBox.Text, out _index) || _index==0)
            {
                MessageBox.Show(this, StringResources.ProgramNumberError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                _numberTextBox.Focus();
                return;
            }
            if (_setPIDCheckBox.IsChecked == true)
            {
                // Convert.ToUInt32 throws on empty, non-numeric, negative or too-large text; the
                // catch turns each of these into the same warning.
                try { _pid = Convert.ToUInt32(_pidTextBox.Text); }
                catch
                {
                    MessageBox.Show(this, StringResources.ProgramIDError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                    _pidTextBox.Focus();
                    return;
                }
            }
            else
                _pid = 0;

            if (_setPIDPCRCheckBox.IsChecked == true)
            {
                try { _pidPCR = Convert.ToUInt32(_pidPCRTextBox.Text); }
                catch
                {
                    MessageBox.Show(this, StringResources.ProgramIDError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                    _pidPCRTextBox.Focus();
                    return;
                }
            }
            else
                _pidPCR = 0;

            SLGraphClient.SLGOutputProgram prog = null;
            // A return of 0 means the device already has a program with this number, so the number
            // is refused.
            if (_outputDevice.GetProgamByIndex(_index, out prog) == 0)
            {
                MessageBox.Show(this, StringResources.ProgramExistError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                _numberTextBox.Focus();
                return;
            }
            
            // The PIDs are collected in collection order whether or not PID editing is enabled;
            // with it disabled, both arrays hold the same values.
            List<UInt32> input = new List<UInt32>();
            List<UInt32> output = new List<UInt32>();
            foreach (ProgramStream stream in _streams)
            {
                input.Add(stream.Id);
                output.Add(stream.PID);
            }
            _inputPIDs = input.ToArray();
            _outputPIDs = output.ToArray();

            // This is reached only after every check passes, so a true result means the properties
            // hold checked values.
            DialogResult = true;
            Close();
        }

        //=====================================================================================
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // This clamps a restored position that lies off the top or left edge back onto the
            // screen.
            if (Left < 0) Left = 0;
            if (Top < 0) Top = 0;
        }
                   
        //=====================================================================================
        private void _streamsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The double-click may land on an inner element, so the code walks up the visual tree
            // to the row. Clicks outside any row give null and are ignored.
            ListViewItem item = ControlsUtils.FindVisualParent<ListViewItem, ListViewItem>(e.OriginalSource as DependencyObject);

            if (item != null)
            {
                ProgramStream stream = item.Content as ProgramStream;
                ChangePIDWindow dlg = new ChangePIDWindow(stream.PID);
                dlg.Owner = this;                
                // The stream's PID changes only when the PID dialog is accepted.
                if (dlg.ShowDialog() == true)
                {                    
                    stream.PID = dlg.PID;                    
                }
            }
        }

        //=====================================================================================
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // CreateSubKey opens the key or creates it, so the layout is saved even on first
                // use. Errors are swallowed so that closing is never blocked.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\DradaTia\AddOutputProgramWindow"))
                {
                    ControlSerializer.SaveListView(_streamsListView, key, "StreamsListView");
                    ControlSerializer.SaveForm(this, key, false);
                }
            }
            catch { }
        }

        //=====================================================================================
        private void _addDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            // A null result leaves the device list unchanged.
            SLGraphClient.SLGOutputDevice outDev = _graphPanel.AddOutputDevice(_dataType);
            if (outDev == null)
                return;

            _deviceComboBox.Items.Add(outDev);
            _deviceComboBox.SelectedItem = outDev;

            // This applies the same enabling rule as _nameTextBox_TextChanged, because adding a
            // device can satisfy the device-count condition.
            _okButton.IsEnabled = _deviceComboBox.Items.Count > 0 && !String.IsNullOrEmpty(_nameTextBox.Text);
        }

        //=====================================================================================
        private void _nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // OK is enabled only when at least one device is listed and the name is not empty.
            _okButton.IsEnabled = _deviceComboBox.Items.Count > 0 && !String.IsNullOrEmpty(_nameTextBox.Text);
        }

        //=====================================================================================
        private void _providerTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

    }
}
