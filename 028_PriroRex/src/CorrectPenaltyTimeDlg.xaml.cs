/*
 * Dialog that corrects the time of one penalty. On load it shows the penalty's CurrentPenaltyTime
 * as mm:ss in both text boxes. On OK it parses the corrected text and accepts it only between zero
 * and the penalty's StartPenaltyTime. It then moves the penalty's StartTime back from the clock's
 * ForwardTime by the part of the penalty treated as already elapsed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex {
    /// <summary>
    /// Interaction logic for CorrectPenaltyTimeDlg.xaml
    /// </summary>
    public partial class CorrectPenaltyTimeDlg : Window {
        private TimeMgr _timeMgr;
        private PenaltyInfoInternal _penInfo;

        public CorrectPenaltyTimeDlg(TimeMgr timeMgr, PenaltyInfoInternal penInfo) {
            _timeMgr = timeMgr;
            _penInfo = penInfo;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (_penInfo != null) {
                // Fractional seconds are truncated by the int cast, and the text uses only the
                // Minutes and Seconds parts, so whole hours are not shown.
                var prevTS = new TimeSpan(0, 0, (int)_penInfo.CurrentPenaltyTime);
                txtBoxCurrentTime.Text = prevTS.Minutes.ToString("00") + ":" + prevTS.Seconds.ToString("00");
                txtBoxCorrectedTime.Text = txtBoxCurrentTime.Text;
            }        
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            if (_penInfo != null && _timeMgr != null) {
                TimeSpan newTimeSp;
                // Prefixing "00:" makes an mm:ss entry parse as hh:mm:ss, so "02:30" becomes 150
                // seconds.
                if (!TimeSpan.TryParse("00:" + txtBoxCorrectedTime.Text, out newTimeSp)) {
                    MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_Err_InvalidTimeFormat"),
                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (newTimeSp.TotalSeconds < 0) {
                    MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_Err_CorrectedTime_Small"),
                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The error text gives the upper limit in minutes by dividing the seconds by
                // Helper.SecondsInMinutes.
                if (newTimeSp.TotalSeconds > _penInfo.StartPenaltyTime) {
                    MessageBox.Show(string.Format(Helper.ResolveString("RenraLio:Strings:Msg_Err_CorrectedTime_Large"),
                        _penInfo.StartPenaltyTime / Helper.SecondsInMinutes),
                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // Example: StartPenaltyTime 120, entered 01:30 (90 s), ForwardTime 500 gives
                // StartTime 500 - (120 - 90) = 470, thirty seconds before the current forward
                // time.
                _penInfo.StartTime = _timeMgr.VhlInfoInternal.ForwardTime - (_penInfo.StartPenaltyTime - newTimeSp.TotalSeconds);
                DialogResult = true;
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            // Cancel leaves the penalty unchanged.
            DialogResult = false;
            Close();
        }
    }
}
