/*
 * Hosts the on-air status view: the XAML binds to the given OnAirCommunicator, which is set as its
 * DataContext, and a button restarts the link.
 */
using System.Windows;
using System.Windows.Controls;

namespace LanvaRex
{
    /// <summary>
    /// OnAirCommunicatorCtrl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class OnAirCommunicatorCtrl : UserControl
    {
        private OnAirCommunicator _communicator;
        public OnAirCommunicatorCtrl(OnAirCommunicator communicator)
        {
            InitializeComponent();
            this._communicator = communicator;
            this.DataContext = communicator;
        }

        /// <summary>
        /// This only calls run on an initialized, stopped communicator. It does not rebuild the
        /// connection or queue.
        /// </summary>
        private void btnReconnect_Click(object sender, RoutedEventArgs e)
        {
            if (_communicator != null && !_communicator.RunState && _communicator.Initialized)
            {
                _communicator.run();
            }
        }
    }
}
