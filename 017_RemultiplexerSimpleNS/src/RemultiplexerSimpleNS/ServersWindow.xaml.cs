/*
 * Dialog for picking a server name from a list whose data context is the DeviceManager.
 * Double-clicking a non-empty entry stores it in ServerName and closes with DialogResult true. If
 * the manager's ServerNames list is empty, the window closes itself as soon as it loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RemultiplexerSimpleNS
{
    /// <summary>
    /// Interaction logic for ServersWindow.xaml
    /// </summary>
    public partial class ServersWindow : Window
    {
        private DeviceManager _deviceMgr;
        private string _serverName;

        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        public ServersWindow(DeviceManager deviceMgr)
        {
            InitializeComponent();

            _deviceMgr = deviceMgr;

            ServerList.DataContext = deviceMgr;
            if (string.IsNullOrEmpty(_serverName) == false)
            {
                ServerList.SelectedItem = _serverName;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Closing here without setting DialogResult makes ShowDialog return false, so callers
            // see no selection when there are no servers.
            if (_deviceMgr.ServerNames.Count == 0)
            {
                Close();
            }
        }

        private void ServerList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ServerList.SelectedItem != null)
            {
                // The selected item is turned into text with ToString, and that text becomes the
                // server name.
                _serverName = ServerList.SelectedItem.ToString();
                if (string.IsNullOrEmpty(_serverName) == false)
                {
                    this.DialogResult = true;
                    Close();
                }
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.DialogResult = true;
                this.Close();
            }
        }

    }

}
