/*
 * Lets the user view or edit one output program's name, provider, number, PID, PCR PID and
 * per-stream PIDs. The constructor copies the program's values into the controls and fills the
 * shared ProgramStreams resource with one ProgramStream row per stream. OK checks the input, then
 * sends everything in one SetConfiguration2 call, passing the stream ids and PIDs as two parallel
 * arrays; in read-only mode OK just closes with a true result. ProgramStream writes Language and
 * IsSelected straight through to the wrapped stream, but a PID change stays in the row until OK
 * sends it. Window layout and list columns are loaded from the user's registry on open and saved
 * on closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

using SLGraphClient;

namespace DradaTia
{
    /// <summary>
    /// Логика взаимодействия для OutputProgramWindow.xaml
    /// </summary>
    public partial class OutputProgramWindow : Window
    {
        /// <summary>
        /// The program being edited; OK uses its Device to check whether the number is free and its
        /// SetConfiguration2 to apply the changes.
        /// </summary>
        private SLGOutputProgram _outputProgram;
        /// <summary>
        /// The same instance as the "_streams" resource, so rows added here appear in the list view
        /// through its binding.
        /// </summary>
        private ProgramStreams _streams;
        private bool _isReadOnly;

        public OutputProgramWindow(SLGOutputProgram outputProgram, bool isReadOnly)
        {
            InitializeComponent();

            _outputProgram = outputProgram;
            _isReadOnly = isReadOnly;

            _nameTextBox.Text = outputProgram.Name;
            _providerTextBox.Text = outputProgram.Provider;
            _numberTextBox.Text = outputProgram.Index.ToString();

            // A PID of zero is read as "not set", so each box starts checked only for a nonzero
            // value; for example PID 0 leaves the box unchecked and the text box shows "0".
            _setPIDCheckBox.IsChecked = (outputProgram.PID != 0);
            _setPIDPCRCheckBox.IsChecked = (outputProgram.PidPCR != 0);

            _pidTextBox.Text = outputProgram.PID.ToString();
            _pidPCRTextBox.Text = outputProgram.PidPCR.ToString();

            // The collection is taken from the window's resources rather than created here, so the
            // XAML bindings see the rows added below.
            _streams = (ProgramStreams)FindResource("_streams");

            bool is_pids_changed = false;
            IEnumerator<SLGStream> streamEnu = outputProgram.GetStreamEnumerator();
            streamEnu.Reset();
            while (streamEnu.MoveNext())
            {
                _streams.Add(new ProgramStream(streamEnu.Current));
                // Any stream whose PID differs from its Id counts as remapped, for example Id 256
                // with PID 512, and then the remap box starts checked.
                if (streamEnu.Current.PID != streamEnu.Current.Id)
                {
                    is_pids_changed = true;
                }
            }

            _changePIDsCheckBox.IsChecked = is_pids_changed;

            // Only the program fields are locked here; double-clicking a stream row is blocked
            // separately in its handler.
            if (_isReadOnly)
            {
                _nameTextBox.IsReadOnly = true;
                _providerTextBox.IsReadOnly = true;
                _numberTextBox.IsReadOnly = true;

                _setPIDCheckBox.IsEnabled = false;
                _setPIDPCRCheckBox.IsEnabled = false;
                _pidTextBox.IsReadOnly = true;
                _pidPCRTextBox.IsReadOnly = true;

                _changePIDsCheckBox.IsEnabled = false;
            }

            // restore settings
            try
            {
                // Any exception while loading is swallowed, so a missing or unreadable settings
                // key leaves the XAML layout in place.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\DradaTia\OutputProgramWindow"))
                {
                    ControlSerializer.LoadForm(this, key, false);
                    ControlSerializer.LoadListView(_streamsListView, key, "StreamsListView");
                }
            }
            catch
            {
            }
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            if (!this._isReadOnly)
            {
                uint index  = 0;
                uint pid    = 0;
                uint pid_pcr = 0;

                // The number must parse as an unsigned integer and be nonzero, so "0", "-1" and
                // "abc" are all rejected.
                if (UInt32.TryParse(_numberTextBox.Text, out index) == false || index == 0)
                {
                    MessageBox.Show(this, StringResources.ProgramNumberError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                    _numberTextBox.Focus();
                    return;
                }

                // The device is only asked when the number has changed, so a program keeping its
                // own number never clashes with itself; a return of 0 from the lookup means
                // another program already uses that number.
                if (index != this._outputProgram.Index)
                {
                    SLGOutputProgram op = null;

                    if (this._outputProgram.Device.GetProgamByIndex(index, out op) == 0)
                    {
                        MessageBox.Show(this, StringResources.ProgramExistError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                        _numberTextBox.Focus();
                        return;
                    }
                }


                // With the box unchecked, pid stays 0, which the constructor reads back as "not
                // set". Convert.ToUInt32 throws on text such as "-5", "x" or a value above
                // uint.MaxValue, and the catch turns that into a warning.
                if (_setPIDCheckBox.IsChecked == true)
                {
                    try
                    {
                        pid = Convert.ToUInt32(_pidTextBox.Text);
                    }
                    catch
                    {
                        MessageBox.Show(this, StringResources.ProgramIDError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                        _pidTextBox.Focus();
                        return;
                    }
                }

                if (_setPIDPCRCheckBox.IsChecked == true)
                {
                    try
                    {
                        pid_pcr = Convert.ToUInt32(_pidPCRTextBox.Text);
                    }
                    catch
                    {
                        MessageBox.Show(this, StringResources.ProgramIDError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                        _pidPCRTextBox.Focus();
                        return;
                    }
                }

                // Both lists are filled in one pass, so ids[i] and pids[i] always describe the
                // same stream.
                List<uint> ids = new List<uint>();
                List<uint> pids = new List<uint>();

                foreach (ProgramStream s in _streams)
                {
                    ids.Add(s.Id);
                    pids.Add(s.PID);
                }

                // A nonzero result means the device rejected the configuration; the error is shown
                // and the window stays open so the user can correct it.
                if (_outputProgram.SetConfiguration2(_nameTextBox.Text, _providerTextBox.Text, index, pid, pid_pcr, ids.ToArray(), pids.ToArray()) != 0)
                {
                    ErrorMessageBox.Show(this, StringResources.ApplyCfgError, _outputProgram);
                    return;
                }
            }

            // Read-only mode skips straight to here and closes with a true result without changing
            // anything.
            DialogResult = true;
            Close();
        }

        private void _changePIDsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _streamsListView.IsEnabled = true;
        }

        /// <summary>
        /// Turning remapping off sets each PID back to its Id, so the arrays sent on OK carry no
        /// remap.
        /// </summary>
        private void _changePIDsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _streamsListView.IsEnabled = false;
            foreach (ProgramStream s in _streams)
            {
                s.PID = s.Id;
            }
        }

        /// <summary>
        /// Restored settings can place the window off the left or top of the screen; for example
        /// Left = -1200 becomes 0.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Left < 0.0)
            {
                this.Left = 0.0;
            }

            if (this.Top < 0.0)
            {
                this.Top = 0.0;
            }
        }

        private void _streamsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_isReadOnly)
            {
                return;
            }

            // Walks up from the clicked element to its row, so a double-click on the header or on
            // empty space finds nothing and does nothing.
            ListViewItem lvi = ControlsUtils.FindVisualParent<ListViewItem, ListViewItem>(e.OriginalSource as DependencyObject);

            if (lvi != null)
            {
                ProgramStream ps = lvi.Content as ProgramStream;
                // The dialog starts with the row's current PID, and the row changes only on a true
                // result. Because the PID setter raises PropertyChanged, the list updates at once.
                ChangePIDWindow new_pid_window = new ChangePIDWindow(ps.PID);
                new_pid_window.Owner = this;
                if (new_pid_window.ShowDialog() == true)
                {
                    ps.PID = new_pid_window.PID;
                }
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // save settings
            try
            {
                // CreateSubKey opens the key or creates it if it is missing; any failure is
                // ignored so closing is never blocked.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\DradaTia\OutputProgramWindow"))
                {
                    ControlSerializer.SaveListView(_streamsListView, key, "StreamsListView");
                    ControlSerializer.SaveForm(this, key, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// OK is enabled only while the name is non-empty; the provider handler below also requires
        /// the provider.
        /// </summary>
        private void _nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this._okButton.IsEnabled = !String.IsNullOrEmpty(this._nameTextBox.Text);
        }

        private void _providerTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this._okButton.IsEnabled = !String.IsNullOrEmpty(this._nameTextBox.Text) && !String.IsNullOrEmpty(this._providerTextBox.Text);
        }
    }

    /// <summary>
    /// A bindable row for one stream. It raises PropertyChanged for PID, Language and IsSelected,
    /// and only those three can be changed.
    /// </summary>
    internal class ProgramStream : INotifyPropertyChanged
    {
        /// <summary>
        /// This is null when the row was built from raw values, and then the setters change only
        /// the row.
        /// </summary>
        SLGStream _stream;

        private uint _id;
        private uint _pid;
        private string _majorType;
        private string _language;
        private string _info;
        private bool _isSelected;

        public ProgramStream(uint id, uint pid, string majorType, string language, string info, bool isSelected)
        {
            _id = id;
            _pid = pid;
            _majorType = majorType;
            _language = language;
            _info = info;
            _isSelected = isSelected;
        }

        /// <summary>
        /// Copies the stream's values once; later changes made to the stream itself do not update
        /// these fields.
        /// </summary>
        public ProgramStream(SLGStream stream)
        {
            _stream = stream;
            _id = stream.Id;
            _pid = stream.PID;
            _majorType = stream.MajorType;
            _language = stream.Language;
            _info = stream.Info;
            _isSelected = stream.UsageFlag;
        }

        public uint Id { get { return _id; } }
        /// <summary>
        /// Changes only the row; the new PID reaches the device through SetConfiguration2 when OK
        /// is pressed.
        /// </summary>
        public uint PID { get { return _pid; }
           
            set 
            {
                _pid = value;
                Notify("PID");
            }
        }
        public string MajorType { get { return _majorType; } }
        public string Language 
        {
            get
            {
                return _language;
            }
              
            // Unlike PID, this writes through to the wrapped stream at once, even if the dialog is
            // later cancelled.
            set
            {
                _language = value;

                if (_stream != null)
                {
                    _stream.Language = _language;
                }

                Notify("Language");
            }
        }

        public string Info { get { return _info; } }
        public bool IsSelected 
        {
            get
            {
                return _isSelected;
            }
            // Writes through to the stream's UsageFlag at once, and a later cancel does not undo
            // it.
            set
            {
                _isSelected = value;

                if (_stream != null)
                {
                    _stream.UsageFlag = _isSelected;
                }
                
                Notify("IsSelected");

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }

    internal class ProgramStreams : ObservableCollection<ProgramStream>
    {
        /// <summary>
        /// The parameterless constructor lets XAML create the resource that the window fetches with
        /// FindResource.
        /// </summary>
        public ProgramStreams()
        {
        }
    }
}
