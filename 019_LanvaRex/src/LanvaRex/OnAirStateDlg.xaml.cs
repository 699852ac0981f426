using System.Collections.Generic;
using System.Windows;

namespace LanvaRex
{
    /// <summary>
    /// Shows the state of each OnAir a button drives, one OnAirCommunicatorCtrl each.
    /// </summary>
    public partial class OnAirStateDlg : Window
    {
        public OnAirStateDlg(List<OnAirCommunicator> communicators)
        {
            InitializeComponent();
            foreach (OnAirCommunicator communicator in communicators)
                pnlCommunicators.Children.Add(new OnAirCommunicatorCtrl(communicator));
        }
    }
}
