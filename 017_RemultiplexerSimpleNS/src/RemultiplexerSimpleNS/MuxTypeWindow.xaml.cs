using System.Linq;
using System.Windows;

namespace RemultiplexerSimpleNS
{
    /// <summary>
    /// Chooses the demultiplexer (MPTS to SPTS) and multiplexer (SPTS to MPTS) devices of the working
    /// graph among the server's device types. A device named as the network one is NET, any other ASI.
    /// </summary>
    public partial class MuxTypeWindow : Window
    {
        public MuxTypeWindow(DeviceManager deviceMgr)
        {
            InitializeComponent();
            cbDemux.ItemsSource = deviceMgr.InputDeviceTypes.Where(t => t.DeviceType == DeviceManager._cInputDemuxDeviceType &&
                t.DeviceSubtype == DeviceManager._cInputDemuxDeviceSubtype).Select(t => t.DisplayName).ToList();
            cbMux.ItemsSource = deviceMgr.OutputDeviceTypes.Where(t => t.DeviceType == DeviceManager._cOutputMuxDeviceType &&
                t.DeviceSubtype == DeviceManager._cOutputMuxDeviceSubtype).Select(t => t.DisplayName).ToList();
            cbDemux.SelectedItem = deviceMgr.DemuxName;
            cbMux.SelectedItem = deviceMgr.MuxName;
        }

        public DeviceManager.eMuxDemuxType MuxType { get { return MuxName == DeviceManager._cOutputNETMuxDeviceName ? DeviceManager.eMuxDemuxType.NET : DeviceManager.eMuxDemuxType.ASI; } }
        public DeviceManager.eMuxDemuxType DemuxType { get { return DemuxName == DeviceManager._cInputNETDemuxDeviceName ? DeviceManager.eMuxDemuxType.NET : DeviceManager.eMuxDemuxType.ASI; } }
        public string MuxName { get { return cbMux.SelectedItem as string ?? string.Empty; } }
        public string DemuxName { get { return cbDemux.SelectedItem as string ?? string.Empty; } }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
