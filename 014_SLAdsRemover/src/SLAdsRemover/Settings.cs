/*
 * Defines the saved settings tree: the module root holds general view options and a list of
 * servers, each with its own list of processes. ProcessSettings also converts between its stored
 * items and a ProcessConfig object through its Config property.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SLAppWork;

namespace SLAdsRemover
{
    // module configuration
    public class Settings : AppModule
    {
        [AutoInit]
        public GeneralSettings General;
        [AutoInit]
        public ItemList<ServerSettings> Servers;

        /// <summary>
        /// Single shared instance; ServersManager reads and edits its Servers list.
        /// </summary>
        public static Settings Instance = new Settings();
    }

    public class GeneralSettings : Item
    {
        [AutoInit]
        public ItemRange<int> Columns;
        [AutoInit]
        public Item<bool> CompactView;

        public GeneralSettings()
        {
            Columns.SetRange(3, 1, 6);
        }
    }

    public class ServerSettings : Item
    {
        [AutoInit]
        public ItemList<ProcessSettings> Processes;
    }

    public class ProcessSettings : Item
    {
        public ProcessSettings()
        {
            // The default order 1000 places a new process after those renumbered 0, 1, 2 and so on
            // by SortProcesses.
            ViewOrder.Val = 1000;
            // Assigning a fresh ProcessConfig sets every field to that object's values and empties
            // both signal lists.
            Config = new ProcessConfig();
        }

        [AutoInit]
        public Item Name;
        [AutoInit]
        public Item Logo;
        [AutoInit]
        public Item Device;
        [AutoInit]
        public Item Task;
        [AutoInit]
        public Item<int> TimeoutSec;
        [AutoInit]
        public Item<int> PreviewRate;
        [AutoInit]
        public Item<int> ViewOrder;
        [AutoInit]
        public ItemList<Item> StartSignals;
        [AutoInit]
        public ItemList<Item> StopSignals;

        /// <summary>
        /// The getter builds a new object on each call, so edits to the returned config are not
        /// stored; assign the whole config back through the setter.
        /// </summary>
        public ProcessConfig Config
        {
            get
            {
                ProcessConfig config = new ProcessConfig()
                {
                    Name = Name.Str,
                    Logo = Logo.Str,
                    Device = Device.Str,
                    Task = Task.Str,
                    Timeout = TimeoutSec.Val,
                    PreviewRate = PreviewRate.Val,
                };
                config.StartSignals = new List<string>();
                foreach (var s in StartSignals)
                    config.StartSignals.Add(s.Str);
                config.StopSignals = new List<string>();
                foreach (var s in StopSignals)
                    config.StopSignals.Add(s.Str);
                return config;
            }
            set
            {
                Name.Str = value.Name;
                Logo.Str = value.Logo;
                Device.Str = value.Device;
                Task.Str = value.Task;
                TimeoutSec.Val = value.Timeout;
                PreviewRate.Val = value.PreviewRate;
                StartSignals.Clear();
                // A null signal list leaves the stored list empty.
                if (value.StartSignals != null)
                    foreach (var s in value.StartSignals)
                        StartSignals.Add(new Item() { Str = s });
                StopSignals.Clear();
                if (value.StopSignals != null)
                    foreach (var s in value.StopSignals)
                        StopSignals.Add(new Item() { Str = s });
            }
        }
    }
}
