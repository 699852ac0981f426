/*
 * Modal dialog for the alias, host name and number of one on-air entry, held in dependency
 * properties. When it is constructed with existing settings, it keeps that object in Settings and
 * copies its values into the properties; otherwise Settings stays null. OK closes with
 * DialogResult true only when both alias and host name are non-empty, while Cancel closes without
 * setting it.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvaRex
{
    /// <summary>
    /// Interaction logic for OnAirConfigDlg.xaml
    /// </summary>
    public partial class OnAirConfigDlg : Window 
    {
        /// <summary>
        /// InitializeComponent runs before existing values are copied in, so those values replace
        /// the registered defaults.
        /// </summary>
        public OnAirConfigDlg(OnAirSettingsMgr settingsMgr, OnAirSettings settings)
        {
            _settingsMgr=settingsMgr;
            InitializeComponent(); 
            if (settings!=null) 
                UseExistingOnAirSettings(settings);
        }

        public OnAirSettings Settings
        {
            get
            {
                return _settings;
            }
        }

        public string OnAirAlias
        {
            get { return (string)GetValue(OnAirAliasProperty); }
            set { SetValue(OnAirAliasProperty, value); }
        }

        public string HostName
        {
            get { return (string)GetValue(HostNameProperty); }
            set { SetValue(HostNameProperty, value); }
        }

        public int OnAirNumber
        {
            get { return (int)GetValue(OnAirNumberProperty); }
            set { SetValue(OnAirNumberProperty, value); }
        }

        public static readonly DependencyProperty OnAirAliasProperty =
            DependencyProperty.Register("OnAirAlias", typeof(string),
            typeof(OnAirConfigDlg), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty HostNameProperty =
            DependencyProperty.Register("HostName", typeof(string),
            typeof(OnAirConfigDlg), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty OnAirNumberProperty =
            DependencyProperty.Register("OnAirNumber", typeof(int),
           typeof(OnAirConfigDlg), new PropertyMetadata((int)0));


        private OnAirSettingsMgr _settingsMgr = null;
        private OnAirSettings _settings = null;

        #region Implementation
        /// <summary>
        /// Moves focus to OK first, then opens a folder picker only when Text is non-empty,
        /// starting at that path. Any result other than Cancel, Abort or No writes the chosen
        /// folder back into Text.
        /// </summary>
        private void btnChDirectory_Click(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.ShowNewFolderButton = false;
            if (!string.IsNullOrEmpty(Text))
            {
                dlg.SelectedPath = Text;
                System.Windows.Forms.DialogResult res = dlg.ShowDialog();
                switch (res)
                {
                    case System.Windows.Forms.DialogResult.Cancel:
                    case System.Windows.Forms.DialogResult.Abort:
                    case System.Windows.Forms.DialogResult.No:
                        break;
                    default:
                        Text = dlg.SelectedPath;
                        break;
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Alias and host name are required; if either is empty, a message is shown and the dialog
        /// stays open.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(OnAirAlias) || string.IsNullOrEmpty(HostName))
            {
                MessageBox.Show(Helper.ResolveString("callaTo:Strings:Msg_AddFailure"), Title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            DialogResult = true;
            Close();                 
        }

        /// <summary>
        /// Selects the whole text on focus, so typing replaces it.
        /// </summary>
        private void txtAlias_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox box = sender as TextBox;
            if (box != null)
            {
                box.SelectAll();
            }
        }

        /// <summary>
        /// The entry's OnAirNumber is text and is parsed here: "3" gives 3, while an empty or
        /// non-numeric value gives 0.
        /// </summary>
        private void UseExistingOnAirSettings(OnAirSettings settings)
        {
            if (settings != null)
            {
                _settings = settings;
                OnAirAlias = settings.Alias;
                HostName = settings.HostName;
                OnAirNumber = int.TryParse(settings.OnAirNumber, out int number) ? number : 0;
            }
        }

        /// <summary>
        /// Gives OK the keyboard focus once it has loaded.
        /// </summary>
        private void btnOk_Loaded(object sender, RoutedEventArgs e)
        {
            btnOk.Focus();
        }
        #endregion
    }
}
