/*
 * Dialog that corrects the game clock and, when the game uses one, the back timer. On load it
 * records the clock as displayed (counted down from the period duration when IsReverseTime is set)
 * and the back timer's seconds. On OK it validates the back timer first and writes it if it
 * changed. It then validates the clock and, if it changed, converts the entry back to elapsed
 * seconds for the start, forward and current time. Finally each penalty is re-anchored to the new
 * ForwardTime.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex {
    /// <summary>
    /// Interaction logic for CorrectTimeDlg.xaml
    /// </summary>
    public partial class CorrectTimeDlg : Window {

        private TimeMgr _timeMgr;
        private TimeSpan _startTime;
        private int _startBackTime;
        /// <summary>
        /// Read once in the constructor, so a later change to the info's flag does not affect an
        /// open dialog.
        /// </summary>
        private bool _useBackTimer;
        public bool UseBackTimer => _useBackTimer;

        public CorrectTimeDlg(TimeMgr timeMgr) {
            _timeMgr = timeMgr;
            _useBackTimer = _timeMgr.VhlInfoInternal.UseBackTimer;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (_timeMgr != null) {
                // Example with reverse time: a period duration of 1200 and Time 450 display 750 s,
                // shown as 12:30.
                _startTime = new TimeSpan(0, 0, _timeMgr.VhlInfoInternal.IsReverseTime ?
                    (int)(_timeMgr.GetCurrentPeriodDuration() - _timeMgr.VhlInfoInternal.Time) : (int)_timeMgr.VhlInfoInternal.Time);
                txtBoxCurrentTime.Text = _startTime.Minutes.ToString("00") + ":" + _startTime.Seconds.ToString("00");
                txtBoxCorrectedTime.Text = txtBoxCurrentTime.Text;

                if (UseBackTimer) {
                    _startBackTime = (int)_timeMgr.VhlInfoInternal.BackTimerTime;
                    txtBoxCurrentBack.Text = _startBackTime.ToString();
                    txtBoxCorrectedBack.Text = txtBoxCurrentBack.Text;
                } else {
                    // With the back timer hidden, OK also skips its validation and leaves
                    // BackTimerTime alone.
                    backTimerGrid.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            if (_timeMgr != null) {
                if (UseBackTimer) {
                    if (!int.TryParse(txtBoxCorrectedBack.Text, out var intBackTime)) {
                        MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_Err_InvalidBackTimeFormat"),
                            Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (intBackTime < 0) {
                        MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_Err_CorrectedBackTime_Small"),
                            Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (intBackTime > _timeMgr.LocalGameDesc.BackTimerDuration) {
                        MessageBox.Show(string.Format(Helper.ResolveString("RenraLio:Strings:Msg_Err_CorrectedBackTime_Large"),
                            _timeMgr.LocalGameDesc.BackTimerDuration),
                            Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (_startBackTime != intBackTime) {
                        // This is written before the clock text is checked, so a rejected clock
                        // entry still leaves the new back timer value in place.
                        _timeMgr.VhlInfoInternal.BackTimerTime = intBackTime;
                    }
                }
                // The "00:" prefix makes mm:ss parse as minutes and seconds, so "05:00" becomes
                // 300 seconds.
                if (TimeSpan.TryParse("00:" + txtBoxCorrectedTime.Text, out var newTS)) {
                    if (newTS.TotalSeconds < 0) {
                        MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_Err_CorrectedTime_Small"),
                            Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    if (newTS.TotalSeconds > _timeMgr.GetCurrentPeriodDuration()) {
                        MessageBox.Show(string.Format(Helper.ResolveString("RenraLio:Strings:Msg_Err_CorrectedTime_Large"),
                            _timeMgr.GetCurrentPeriodDuration() / Helper.SecondsInMinutes),
                            Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // Compared with the value captured on load; if it is unchanged, the clock and
                    // penalties are untouched but the dialog still closes with true.
                    if (newTS != _startTime) {
                        // With reverse time the displayed value is converted back to elapsed time:
                        // a duration of 1200 and an entry of 05:00 (300 s) give 900.
                        var seconds = _timeMgr.VhlInfoInternal.IsReverseTime ? _timeMgr.GetCurrentPeriodDuration() - newTS.TotalSeconds : newTS.TotalSeconds;
                        _timeMgr.VhlInfoInternal.StartVhlTime = seconds;
                        _timeMgr.VhlInfoInternal.ForwardTime = seconds;
                        _timeMgr.VhlInfoInternal.Time = seconds;
                        // A penalty whose CurrentPenaltyTime is 87.4 restarts as an 87-second
                        // penalty starting at the rounded new ForwardTime.
                        foreach (var penInfo in _timeMgr.VhlInfoInternal.PenaltiesInternal) {
                            // For more accurate correction of time after make correction
                            penInfo.StartPenaltyTime = Math.Round(penInfo.CurrentPenaltyTime);
                            penInfo.StartTime = Math.Round(_timeMgr.VhlInfoInternal.ForwardTime);
                        }
                    }

                    DialogResult = true;
                    Close();
                } else {
                    // The dialog stays open so the entry can be corrected.
                    MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_Err_InvalidTimeFormat"),
                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }
    }
}
