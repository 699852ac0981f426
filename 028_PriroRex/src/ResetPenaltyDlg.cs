/*
 * Dialog that lists the current penalties and lets the user remove the selected one through
 * TimeMgr.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ServiceModel;
using System.Windows.Threading;

namespace PriroRex
{
    /// <summary>
    /// Interaction logic for ResetPenaltyDlg.xaml
    /// </summary>
    public partial class ResetPenaltyDlg : Window
    {
        private TimeMgr _timeMgr;
        private List<PeriodScoreControl> _periodScoreCtrls = new List<PeriodScoreControl>();

        public ResetPenaltyDlg(TimeMgr timeMgr)
        {
            _timeMgr = timeMgr;
            InitializeComponent();
            // Binds straight to the penalty collection held by TimeMgr, so changes made to that
            // collection show up in the list.
            this.listViewPen.ItemsSource = _timeMgr.VhlInfoInternal.PenaltiesInternal;
        }

        /// <summary>
        /// Does nothing when no PenaltyInfoInternal is selected. The owning window and its title go
        /// to ResetPenalty along with the penalty's key fields. Any exception is swallowed, so a
        /// failed removal leaves the dialog open with no message.
        /// </summary>
        private void btnRemovePen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (listViewPen.SelectedItem is PenaltyInfoInternal)
                {
                    PenaltyInfoInternal pen = listViewPen.SelectedItem as PenaltyInfoInternal;
                    _timeMgr.ResetPenalty(pen.IsOwn, pen.PlayerNumber, this, this.Title);
                }
            }
            catch
            {
                //do nothing
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
