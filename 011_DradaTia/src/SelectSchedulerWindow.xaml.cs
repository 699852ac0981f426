/*
 * Modal dialog that asks for a server address and an auto-connect choice, pre-filling the box with
 * the given address or "localhost" when none is given. The OK handler copies the entered values
 * into the fields behind ServerAddress and AutoConnect, so the caller should read them only after
 * ShowDialog returns true; until then they keep their defaults (null and false).
 */
using System.Windows;

namespace DradaTia
{
    public partial class SelectSchedulerWindow : Window
    {
        private string _serverAddress;
        private bool _autoConnect;

        public SelectSchedulerWindow(string serverAddress, bool autoConnect)
        {
            InitializeComponent();

            if (string.IsNullOrEmpty(serverAddress))
            {
                _addressTextBox.Text = "localhost";
            }
            else
            {
                _addressTextBox.Text = serverAddress;
            }

            _autoConnectCheckBox.IsChecked = autoConnect;
        }

        public string ServerAddress => _serverAddress;
        public bool AutoConnect => _autoConnect;

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty box keeps the dialog open and returns focus to it, so a true DialogResult
            // means a non-empty address was stored.
            if (string.IsNullOrEmpty(_addressTextBox.Text))
            {
                MessageBox.Show(this, StringResources.EmptyAddressError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
                _addressTextBox.Focus();
                return;
            }

            _serverAddress = _addressTextBox.Text;
            _autoConnect = _autoConnectCheckBox.IsChecked == true;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Negative Left or Top values are clamped to zero so the window's corner is not placed
        /// left of or above the screen origin.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Left < 0.0)
            {
                Left = 0.0;
            }

            if (Top < 0.0)
            {
                Top = 0.0;
            }
        }
    }
}
