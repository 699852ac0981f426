/*
 * Shows servers as a flat list, each followed by indented rows for its channels, and fills a
 * property panel for the selected row. CanInput blocks the list's SelectionChanged handler while
 * code edits the list. Each add or remove helper clears it, and SetSelected or ShowServers turns
 * it back on. Button handlers change ServersManager first, then the list, then call AppWork.Save.
 * Server updates come in through static ServerChanged, which reaches the open window through
 * Info.Instance. While a channel's settings have unsaved edits, ShowButtons(true) locks the list,
 * the add and remove buttons, and closing until Save, Apply, Start or Cancel.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SLAppWork;
using SLCommonWork;
using System.Collections.Generic;

namespace SLAdsRemover
{
    public partial class SettingsWindow
    {
        public static TransString TypeTitle = "#Settings";
        /// <summary>
        /// Static ServerChanged reaches the open window through Info.Instance; when it is null,
        /// server updates are ignored.
        /// </summary>
        public static WindowSaveInfo<SettingsWindow> Info = new WindowSaveInfo<SettingsWindow>(null);

        public SettingsWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            // -1 means no row is remembered, so RestoreSelected will clear the selection.
            SelectedIndex = -1;
            // Any edit in the channel panel calls ShowButtons(true), which locks navigation until
            // the edit is saved, applied, started or cancelled.
            propChannel.Change = propChannel_Change;

            ShowServers();
        }

        /// <summary>
        /// While false, listChannels_SelectionChanged ignores events, so code that edits Items or
        /// sets SelectedItem does not call SetSelected again.
        /// </summary>
        private bool CanInput;
        private ChannelItem Selected;
        /// <summary>
        /// Remembered list position of the selection, used by RestoreSelected to pick a
        /// neighbouring row after removals.
        /// </summary>
        private int SelectedIndex;

        private IEnumerable<ChannelItem> Items => listChannels.Items.Cast<ChannelItem>();
        private ChannelItem ItemAt(int i) => (ChannelItem)listChannels.Items[i];
        private int ItemsCount => listChannels.Items.Count;

        private void ShowServers()
        {
            CanInput = false;
            listChannels.Items.Clear();
            foreach (ServerConnection server in ServersManager.Instance.Servers)
                AddServer(server);
            CanInput = true;
            // Items were just cleared, so selecting index 0 is a real change and the
            // SelectionChanged handler calls SetSelected now that CanInput is true.
            if (ItemsCount > 0)
                listChannels.SelectedIndex = 0;
            else
                SetSelected(null);
        }

        /// <summary>
        /// Appends a server header row (Process null) followed by one indented row per process, and
        /// returns the header. It leaves CanInput false, so the caller must end with SetSelected.
        /// </summary>
        private ChannelItem AddServer(ServerConnection server)
        {
            CanInput = false;
            ChannelItem serverItem = new ChannelItem {
                Server = server
            };
            serverItem.Title.Content = ((HashString)server.Sets).Str;
            listChannels.Items.Add(serverItem);

            foreach (Process process in server.Processes.Values)
            {
                var item = new ChannelItem {
                    Server = server,
                    Process = process,
                    Margin = new System.Windows.Thickness(20, 0, 0, 0)
                };
                item.Tick();
                listChannels.Items.Add(item);
            }
            return serverItem;
        }

        private ChannelItem AddChannel(Process process)
        {
            CanInput = false;
            int index = 0;
            bool inServer = false;
            // Finds the end of the process's server group: inServer is set at that server's
            // header, and the loop stops at the next header. For rows [S1, c, S2, c, c, S3],
            // adding to S2 stops at S3 with index 5 and inserts before it. If no later header
            // exists, index equals the count and the row is appended.
            foreach (ChannelItem item in Items)
            {
                if (item.Process == null)
                {
                    if (item.Server == process.Server)
                        inServer = true;
                    else if (inServer)
                        break;
                }
                index++;
            }
            var channelItem = new ChannelItem {
                Server = (ServerConnection)process.Server,
                Process = process,
                Margin = new System.Windows.Thickness(20, 0, 0, 0)
            };
            channelItem.Tick();
            listChannels.Items.Insert(index, channelItem);
            return channelItem;
        }

        /// <summary>
        /// Removes the header and every channel row of the server, and clears Selected if it
        /// belonged to that server so it does not point at a removed row.
        /// </summary>
        private void RemoveServer(ServerConnection server)
        {
            CanInput = false;
            if (Selected != null && Selected.Server == server)
                Selected = null;
            // Iterates backwards so that RemoveAt does not shift rows that have not been visited
            // yet.
            for (int i = ItemsCount - 1; i >= 0; i--)
            {
                if (ItemAt(i).Server == server)
                    listChannels.Items.RemoveAt(i);
            }
        }

        /// <summary>
        /// Removes only the last row matching the process; the break assumes one row per process.
        /// </summary>
        private void RemoveChannel(Process process)
        {
            CanInput = false;
            if (Selected != null && Selected.Process == process)
                Selected = null;
            for (int i = ItemsCount - 1; i >= 0; i--)
            {
                if (ItemAt(i).Process == process)
                {
                    listChannels.Items.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// null hides both remove buttons, false shows server removal, and true shows channel
        /// removal.
        /// </summary>
        private void SetRemove(bool? channel)
        {
            buttonRemoveServer.Visibility = channel == false ? Visibility.Visible : Visibility.Collapsed;
            buttonRemoveChannel.Visibility = channel == true ? Visibility.Visible : Visibility.Collapsed;
        }

        private static TransString
            mExist = "#Server {0} already exists",
            mRemoveServer = "#Are you sure you want to remove server {0}?",
            mRemoveChannel = "#Are you sure you want to remove channel {0}?";

        /// <summary>
        /// Syncs Selected, the list selection and the property panel. A server row shows propServer
        /// and a channel row shows propChannel. CanInput is off while SelectedItem is set, so the
        /// handler does not re-enter. It ends with ShowButtons(false), which treats the panel as
        /// unedited.
        /// </summary>
        private void SetSelected(ChannelItem item)
        {
            CanInput = false;
            Selected = item;
            listChannels.SelectedItem = item;
            if (item == null)
            {
                SelectedIndex = -1;
                selectorProp.SelectedItem = null;
                buttonAddChannel.IsEnabled = false;
                SetRemove(null);
            }
            else
            {
                // Read after SelectedItem was set, so it is the new row's position.
                SelectedIndex = listChannels.SelectedIndex;
                buttonAddChannel.IsEnabled = item.Server.Connected;
                if (item.Process == null)
                {
                    SetRemove(false);
                    selectorProp.SelectedItem = propServer;
                    propServer.Server = item.Server;
                    propServer.ShowInfo();
                }
                else
                {
                    SetRemove(true);
                    buttonRemoveChannel.IsEnabled = item.Process.CanRemove;
                    selectorProp.SelectedItem = propChannel;
                    propChannel.Server = item.Server;
                    propChannel.Process = item.Process;
                    propChannel.ShowInfo();
                }
            }
            CanInput = true;
            ShowButtons(false);
        }

        private void RestoreSelected()
        {
            // When the list is empty, ItemsCount - 1 is -1. A negative result clears the selection
            // instead of indexing.
            int i = SelectedIndex.Minv(ItemsCount - 1);
            SetSelected(i < 0 ? null : ItemAt(i));
        }

        /// <summary>
        /// changed = true means the panel has unsaved edits. Then the list, Close (and so window
        /// closing), and the add and remove buttons are disabled, and only Cancel is enabled.
        /// Channels whose process CanStart get Start and Save; all other rows get Apply.
        /// </summary>
        private void ShowButtons(bool changed)
        {
            if (Selected != null && Selected.Process != null && Selected.Process.CanStart)
            {
                buttonStart.Visibility = Visibility.Visible;
                buttonStart.IsEnabled = propChannel.Config.CanApply;
                buttonSave.Visibility = Visibility.Visible;
                // Save needs both an edit and a config with a non-empty name.
                buttonSave.IsEnabled = changed && propChannel.Config != null
                    && !propChannel.Config.Name.IsEmpty();
                buttonApply.Visibility = Visibility.Collapsed;
            }
            else
            {
                buttonStart.Visibility = Visibility.Collapsed;
                buttonSave.Visibility = Visibility.Collapsed;
                buttonApply.Visibility = Visibility.Visible;
                buttonApply.IsEnabled = propChannel.Config != null 
                    && propChannel.Config.CanApply && changed;
            }
            listChannels.IsEnabled = !changed;
            buttonClose.IsEnabled = !changed;
            buttonAddServer.IsEnabled = !changed;
            buttonAddChannel.IsEnabled = !changed && Selected != null && Selected.Server.Connected;
            buttonRemoveServer.IsEnabled = !changed && Selected != null && Selected.Process == null;
            buttonRemoveChannel.IsEnabled = !changed && Selected != null
                && Selected.Process != null && Selected.Process.CanRemove;
            buttonCancel.IsEnabled = changed;
        }

        /// <summary>
        /// Refreshes every row of the process. If the panel shows that process, it reloads the
        /// panel, discarding edits, and resets the buttons.
        /// </summary>
        private void ShowProcess(Process process)
        {
            foreach (ChannelItem item in Items)
            {
                if (item.Process == process)
                    item.Tick();
            }
            if (propChannel.Process == process)
            {
                propChannel.ShowInfo();
                ShowButtons(false);
            }
        }

        private void propChannel_Change()
        {
            ShowButtons(true);
        }

        public static void ServerChanged(ServerConnection server)
        {
            if (Info.Instance != null)
                Info.Instance._ServerChanged(server);
        }

        /// <summary>
        /// Applies one server's update in order: remove deleted channels, insert new ones, refresh
        /// that server's rows, then refresh the selection.
        /// </summary>
        private void _ServerChanged(ServerConnection server)
        {
            // The helpers below change CanInput, so the caller's value is saved here and restored
            // at the end.
            bool isInput = CanInput;

            // Remove deleted
            if (server.Deleted.Count > 0)
            {
                foreach (Process p in server.Deleted)
                {
                    RemoveChannel(p);
                }
                // The selected row may have been removed, so a row at the remembered position is
                // selected instead.
                RestoreSelected();
            }
            // Add new
            foreach (Process p in server.New)
            {
                // AddChannel inserts each new process at the end of its server's group.
                AddChannel(p);
            }

            // Update visible items
            foreach (ChannelItem item in Items)
            {
                if (item.Server == server)
                    item.Tick();
            }

            // Update selected
            if (Selected != null && Selected.Server == server)
            {
                if (Selected.Process == null)
                    propServer.Tick();
                else
                {
                    // A changed config reloads the panel through ShowProcess, which drops any
                    // unsaved edits; otherwise only the state is refreshed.
                    if (Selected.Process.Info.ConfigChanged)
                    {
                        ShowProcess(Selected.Process);
                    }
                    else propChannel.Tick();

                    // When the process has become startable but Start is hidden, the buttons are
                    // rebuilt. This also resets the edited state.
                    if (Selected.Process.CanStart && buttonStart.Visibility != Visibility.Visible)
                    {
                        ShowButtons(false);
                    }
                }
                // buttonAddServer is disabled while edits are pending, so this keeps Add channel
                // disabled then too.
                buttonAddChannel.IsEnabled = buttonAddServer.IsEnabled && Selected.Server.Connected;
            }
            CanInput = isInput;
        }

        private void buttonClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        private void buttonAddServer_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The machine name is offered as a default only when no server already uses it.
            string name = ServersManager.Instance.IsNameExist(AppInfo.MachineName) ? null : AppInfo.MachineName;
            string computer = SelectComputerDialog.Select(buttonAddServer, name);
            if (computer.IsEmpty())
                return;
            if (ServersManager.Instance.IsNameExist(computer))
            {
                MyBox.Show(mExist.Format(computer), null, System.Windows.MessageBoxButton.OK);
                return;
            }
            // SetSelected also restores CanInput, which AddServer left false.
            SetSelected(AddServer(ServersManager.Instance.AddServer(computer)));
            Log.Mess(Selected.Server, "Add server");
            AppWork.Save();
        }

        private void buttonAddChannel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Selected == null)
                return;
            SetSelected(AddChannel(ServersManager.Instance.AddProcess(Selected.Server)));
            Log.Mess(Selected.Server, "Add channel");
            ServersManager.Instance.OnProcessesChanged();
            AppWork.Save();
        }

        private void listChannels_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!CanInput) return;
            SetSelected(listChannels.SelectedItem as ChannelItem);
        }

        /// <summary>
        /// Works only on server header rows; channel rows return early.
        /// </summary>
        private void buttonRemoveServer_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Selected == null)
                return;
            if (Selected.Process != null)
                return;
            ServerConnection server = Selected.Server;
            if (!MyBox.Confirm(mRemoveServer.Format(((HashString)server.Sets).Str)))
                return;
            Log.Mess(server, "Remove server");
            ServersManager.Instance.RemoveServer(server);
            RemoveServer(server);
            RestoreSelected();
            ServersManager.Instance.OnProcessesChanged();
            AppWork.Save();
        }

        private void buttonRemoveChannel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Selected == null)
                return;
            if (Selected.Process == null)
                return;
            ServerConnection server = Selected.Server;
            Process process = Selected.Process;
            if (!process.CanRemove) return;
            if (!MyBox.Confirm(mRemoveChannel.Format(((HashString)process.Sets.Name).Str)))
                return;
            Log.Mess(process, "Remove channel");
            // For a process in the server, removal is only requested and the row stays, refreshed
            // by Tick. It is removed later when the server lists it in Deleted and _ServerChanged
            // runs. Otherwise the row is removed at once.
            if (process.InServer)
            {
                server.QueryRemoveProcess(process);
                Selected.Tick();
            }
            else
            {
                ServersManager.Instance.RemoveProcess(process);
                RemoveChannel(process);
                RestoreSelected();
                ServersManager.Instance.OnProcessesChanged();
            }
            AppWork.Save();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Close is disabled while edits are pending, so the window cannot be closed then.
            e.Cancel = !buttonClose.IsEnabled; 
        }

        private void buttonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reloads the panel from the process, discarding the edits.
            ShowProcess(propChannel.Process);
        }

        private void buttonSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stores the edited config on the process, logs it, refreshes the row and panel, and
            // notifies the manager.
            string conf = propChannel.Config.ConfigString;
            propChannel.Process.SetConfig(conf);
            Log.Mess(propChannel.Process, (string)(SM.New + "Save config: \n" + conf));
            ShowProcess(propChannel.Process);
            ServersManager.Instance.OnProcessChanged(propChannel.Process);
            AppWork.Save();
        }

        private void buttonApply_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stores the config on the process and then sends it to the server.
            propChannel.Process.SetConfig(propChannel.Config.ConfigString);
            propChannel.Server.SetConfigToServer(propChannel.Process);
            ShowProcess(propChannel.Process);
            AppWork.Save();
        }

        private void buttonStart_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Stores the config first so that the start request uses the edited settings.
            propChannel.Process.SetConfig(propChannel.Config.ConfigString);
            propChannel.Server.QueryStartProcess(propChannel.Process);
            ShowProcess(propChannel.Process);
            AppWork.Save();
        }
    }

    /// <summary>
    /// One list row. A null Process marks a server header row; otherwise the row is a channel of
    /// Server.
    /// </summary>
    public class ChannelItem : ComplexListItem
    {
        public ChannelItem()
        {
            Title = new System.Windows.Controls.Label();
            // Title goes before any existing Panel content, and State after it.
            Panel.Insert(0, Title);
            State = new System.Windows.Controls.Label();
            Panel.Add(State);
        }

        public System.Windows.Controls.Label Title, State;

        public ServerConnection Server;
        public Process Process;

        /// <summary>
        /// Refreshes the state label from the server or process. Channel rows also take their title
        /// from the config name, while server titles are set only once, in AddServer.
        /// </summary>
        public void Tick()
        {
            if (Process == null)
            {
                State.Content = Server.StateText;
                State.ToolTip = Server.StateError;
                State.Background = Server.StateBrush;
            }
            else
            {
                Title.Content = Process.Config.Name;
                State.Content = Process.StateText;
                State.ToolTip = Process.StateError;
                State.Background = Process.StateBrush;
            }
        }
    }
}
