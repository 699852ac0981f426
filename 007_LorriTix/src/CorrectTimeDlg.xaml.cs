/*
 * Shows the current game clock and shot clock, then validates the entered values before writing
 * them into VhlInfoInternal. Only a clock whose entry changed is written, and its start values are
 * reset to now so it keeps running from the corrected value. Any failed check shows a message and
 * leaves the dialog open.
 */
using System;
using System.Windows;

namespace LorriTix
{
    /// <summary>
    /// Corrects the game clock (as shown, mm:ss) and the shot clock (seconds); the running clocks go on
    /// from the corrected values.
    /// </summary>
    public partial class CorrectTimeDlg : Window
    {
        private readonly TimeMgr _timeMgr;
        private TimeSpan _startTime;
        private int _startBackTime;

        public CorrectTimeDlg(TimeMgr timeMgr)
        {
            _timeMgr = timeMgr;
            InitializeComponent();
        }

        private VhlInfoInternal Info => _timeMgr.VhlInfoInternal;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With reverse time, Info.Time is subtracted from the period duration to get the shown
            // value. Example: duration 600 and Time 125.7 give (int)474.3 = 474 seconds, shown as
            // "07:54". TotalMinutes is used so a period of an hour or more still shows its full
            // minutes.
            _startTime = TimeSpan.FromSeconds((int)(Info.IsReverseTime ? _timeMgr.GetCurrentPeriodDuration() - Info.Time : Info.Time));
            txtBoxCurrentTime.Text = txtBoxCorrectedTime.Text = ((int)_startTime.TotalMinutes).ToString("00") + ":" + _startTime.Seconds.ToString("00");
            _startBackTime = (int)Info.BackTime;
            txtBoxCurrentBackTime.Text = txtBoxCorrectedBackTime.Text = _startBackTime.ToString();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            string[] parts = txtBoxCorrectedTime.Text.Split(':');
            int minutes = 0, seconds = 0, backTime;
            // Minutes have no upper bound here; the period-duration check below limits them.
            if (parts.Length != 2 || !int.TryParse(parts[0], out minutes) || !int.TryParse(parts[1], out seconds)
                || minutes < 0 || seconds < 0 || seconds > 59 || !int.TryParse(txtBoxCorrectedBackTime.Text, out backTime))
            {
                Error(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_InvalidTimeFormat"));
                return;
            }
            // "07:54" parses to 7 × 60 + 54 = 474 seconds, assuming SecondsInMinutes is 60, and is
            // compared against the period duration.
            double shown = minutes * Helper.SecondsInMinutes + seconds;
            if (shown > _timeMgr.GetCurrentPeriodDuration())
            {
                Error(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_CorrectedTime_Large"));
                return;
            }
            // MaxBackTime itself is accepted.
            if (backTime < 0 || backTime > Info.MaxBackTime)
            {
                Error(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_CorrectedBackTime_Large"));
                return;
            }
            // Unchanged entries keep the fractions the boxes don't show.
            if (shown != _startTime.TotalSeconds)
            {
                // The shown value is converted back to the stored direction: 474 in a 600-second
                // reverse period stores 126.
                double time = Info.IsReverseTime ? _timeMgr.GetCurrentPeriodDuration() - shown : shown;
                Info.Time = time;
                // StartTime and TimeStartTime are set together, since the running clock is
                // measured from this pair.
                Info.StartTime = time;
                Info.TimeStartTime = DateTime.Now;
            }
            if (backTime != _startBackTime)
            {
                // The shot clock is reset as a pair the same way: its value, its start value and
                // its start moment.
                Info.BackTime = backTime;
                Info.StartBackTime = backTime;
                Info.BackTimeStartTime = DateTime.Now;
            }
            DialogResult = true;
        }

        private void Error(string message)
        {
            MessageBox.Show(message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
