/*
 * Shows one server's name, connection state, error text and license counts, plus its device and
 * signal lists, in a user control. ShowInfo fills everything once. Tick refreshes the state on
 * every call but rebuilds a list only when that list's Changed flag is set. Server must be
 * assigned before either method is called, because every display method reads it without a null
 * check.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SLAppWork;
using SLCommonWork;

namespace SLAdsRemover
{
    // PropServer.xaml

    public partial class PropServer : UserControl
    {
        public ServerConnection Server = null;

        public PropServer()
        {
            InitializeComponent();
        }

        public void ShowInfo()
        {
            ShowState();
            ShowDevices();
            ShowSignals();
        }

        public void Tick()
        {
            ShowState();
            // Rebuilding only on Changed keeps the list selection and scroll position across ticks
            // whose device or signal text did not change.
            if (Server.Devices.Changed)
                ShowDevices();
            if (Server.Signals.Changed)
                ShowSignals();
        }

        void ShowState()
        {
            labelName.Content = Server.Sets.Str;
            labelState.Content = Server.StateText;
            labelState.Background = Server.StateBrush;
            string err = Server.StateError;
            textError.Text = err;
            // The error box takes no layout space when there is no error text, so the panel does
            // not keep an empty gap.
            textError.Visibility = err.IsEmpty() ? Visibility.Collapsed : Visibility.Visible;
            labelLic.Content = mLicensies.Format(Server.Config.LicTotal, Server.Config.LicFree, Server.Config.LicUsed);
        }

        /// <summary>
        /// The three placeholders are filled in the order total, free, used, matching the argument
        /// order in ShowState.
        /// </summary>
        static TransString mLicensies = "#LicFormat#{0} total, {1} free, {2} used";

        void ShowDevices()
        {
            listDevices.Items.Clear();
            foreach (NamePair p in Server.Devices)
            {
                // Passing null as the process to omit counts every process that uses the device,
                // and the result becomes the item's tooltip. A non-empty result also tints the
                // item with UsedBrush.
                string used = Server.DeviceUsed(p.Unique, null).NullEmpty();
                listDevices.Items.Add(new ListBoxItem { Content = p.User, ToolTip = used, Background = used.IsEmpty() ? null : UsedBrush });
            }
        }

        void ShowSignals()
        {
            listSignals.Items.Clear();
            foreach (NamePair p in Server.Signals)
            {
                // This works the same way as the device list; a signal counts as used if any
                // process lists it as either a start or a stop signal.
                string used = Server.SignalUsed(p.Unique, null).NullEmpty();
                listSignals.Items.Add(new ListBoxItem { Content = p.User, ToolTip = used, Background = used.IsEmpty() ? null : UsedBrush });
            }
        }

        /// <summary>
        /// This is a semi-transparent yellow (alpha 100 of 255), shared by both lists to mark items
        /// that some process already uses.
        /// </summary>
        static Brush UsedBrush = new System.Windows.Media.SolidColorBrush(Color.FromArgb(100, 255, 255, 0)).Freezed();
    }
}
