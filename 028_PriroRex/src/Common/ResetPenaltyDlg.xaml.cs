/*
 * Modal dialog that lists VhlInfo's penalties. On OK, the selected row's index and team flag go to
 * TimeMgr.ResetPenalty; Cancel closes with DialogResult false.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex.Common
{
    /// <summary>
    /// Interaction logic for ResetPenaltyDlg.xaml
    /// </summary>
    public partial class ResetPenaltyDlg : Window
    {
        private TimeMgr _timeMgr;
        private VhlInfo VhlInfo { get; set; }

        public ResetPenaltyDlg(TimeMgr timeMgr )
        {
            InitializeComponent();
            _timeMgr = timeMgr;

            if (_timeMgr != null)
            {
                VhlInfo = _timeMgr.VhlInfoInternal;
                DataContext = VhlInfo;
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // Bounds check against Penalties.Count. With no row selected (-1), nothing is reset,
            // but OK still closes with DialogResult true. A nonzero bOwnTeam maps to true.
            if (lbPenalties.SelectedIndex >=0 && VhlInfo.Penalties.Count > lbPenalties.SelectedIndex)
            {
                var selPenalty = VhlInfo.Penalties.ElementAt(lbPenalties.SelectedIndex);
                _timeMgr.ResetPenalty((uint)lbPenalties.SelectedIndex, selPenalty.bOwnTeam != 0);
            }
            DialogResult = true;
            Close();
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }

}
