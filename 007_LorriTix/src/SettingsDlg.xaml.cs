/*
 * Settings dialog code-behind that exposes the editable settings as bindable dependency
 * properties. It keeps the start and stop GPI descriptors, which can be edited in a nested GPI
 * dialog. The caller fills the properties before showing the dialog and reads them back after it
 * returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorriTix
{
    /// <summary>
    /// Interaction logic for SettingsDlg.xaml
    /// </summary>
    public partial class SettingsDlg : Window
    {
        /// <summary>
        /// These registrations back the bindable properties below. Their defaults are an empty
        /// string or false until the caller assigns values.
        /// </summary>
        public static readonly DependencyProperty DatabaseAddrProperty = DependencyProperty.Register("DatabaseAddr", typeof(string), typeof(SettingsDlg), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty VhlInfoAddrProperty = DependencyProperty.Register("VhlInfoAddr", typeof(string), typeof(SettingsDlg), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty UseBoardProperty = DependencyProperty.Register("UseBoard", typeof(bool), typeof(SettingsDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty UseBoardsFoulsProperty = DependencyProperty.Register("UseBoardsFouls", typeof(bool), typeof(SettingsDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty UseBoardsGoalsProperty = DependencyProperty.Register("UseBoardsGoals", typeof(bool), typeof(SettingsDlg), new PropertyMetadata(false));
        public static readonly DependencyProperty StopTimeDuringAddTimeProperty = DependencyProperty.Register("StopTimeDuringAddTime", typeof(bool), typeof(SettingsDlg), new PropertyMetadata(false));

        /// <summary>
        /// This manager is kept only so its library object can be passed to the GPI configuration
        /// dialog.
        /// </summary>
        private GPIMgr _gpiMgr;
        private GPIDesc _startGPIDesc;
        private GPIDesc _stopGPIDesc;

        public string DatabaseAddr
        {
            get { return (string) GetValue(DatabaseAddrProperty); }
            set { SetValue(DatabaseAddrProperty, value); }
        }

        public string VhlInfoAddr
        {
            get { return (string) GetValue(VhlInfoAddrProperty); }
            set { SetValue(VhlInfoAddrProperty, value); }
        }

        public bool UseBoard
        {
            get { return (bool) GetValue(UseBoardProperty); }
            set { SetValue(UseBoardProperty, value); }
        }

        public bool UseBoardsFouls
        {
            get { return (bool)GetValue(UseBoardsFoulsProperty); }
            set { SetValue(UseBoardsFoulsProperty, value);}
        }
        
        public bool UseBoardsGoals
        {
            get { return (bool)GetValue(UseBoardsGoalsProperty); }
            set { SetValue(UseBoardsGoalsProperty, value); }
        }
        
        public bool StopTimeDuringAddTime
        {
            get { return (bool)GetValue(StopTimeDuringAddTimeProperty); }
            set { SetValue(StopTimeDuringAddTimeProperty, value); }
        }

        /// <summary>
        /// Unlike the dependency properties, the two descriptors are plain fields and raise no
        /// change notification to bindings.
        /// </summary>
        public GPIDesc StartGPIDesc 
        {
            get
            {
                return _startGPIDesc;
            }
            set
            {
                _startGPIDesc = value;
            }
        }

        public GPIDesc StopGPIDesc
        {
            get
            {
                return _stopGPIDesc;
            }
            set
            {
                _stopGPIDesc = value;
            }
        }

        /// <summary>
        /// The manager is stored before InitializeComponent, so it is already set when any handler
        /// runs.
        /// </summary>
        public SettingsDlg(GPIMgr gpiMgr)
        {
            _gpiMgr = gpiMgr;

            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true makes the caller's ShowDialog return true, which
            // signals that the edited values should be applied.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false lets the caller tell a cancel apart from OK and
            // discard the edits.
            DialogResult = false;
            Close();
        }

        private void btnConfigGPI_Click(object sender, RoutedEventArgs e)
        {
            // Get GPI settings
            GPIDlg gpiSettingsDlg = new GPIDlg(_gpiMgr.GpiMgr, _startGPIDesc, _stopGPIDesc);
            // Making the main window the owner keeps the nested dialog in front of the
            // application.
            gpiSettingsDlg.Owner = Application.Current.MainWindow;
            // The descriptors are replaced only when the GPI dialog is confirmed. A cancel or a
            // null result keeps the previous values.
            if (true == gpiSettingsDlg.ShowDialog())
            {
                _startGPIDesc = gpiSettingsDlg.StartGPIDesc;
                _stopGPIDesc = gpiSettingsDlg.StopGPIDesc;
            }
        }
    }
}
