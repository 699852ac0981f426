using System;
using System.Windows;

namespace LandeDex
{
    /// <summary>
    /// Interaction logic for CorrectTimeDlg.xaml
    /// </summary>
    public partial class CorrectTimeDlg : Window
    {
        private TimeMgr _timeMgr;

        public CorrectTimeDlg(TimeMgr timeMgr)
        {
            _timeMgr = timeMgr;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                // In reverse mode the shown value is period duration minus Time, cut to whole
                // seconds. Example: duration 2700, Time 600 shows 2100 s.
                TimeSpan ts = new TimeSpan(0, 0, (int)(_timeMgr.VhlInfoInternal.IsReverseTime ?
                    (_timeMgr.GetCurrentPeriodDuration() - _timeMgr.VhlInfoInternal.Time) :
                    _timeMgr.VhlInfoInternal.Time));
                // Hours are folded into minutes so long times do not wrap. Example: 1 h 35 m 30 s
                // shows "95:30".
                int minutes = ts.Minutes + 60 * ts.Hours;
                txtBoxCurrentTime.Text = minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
                txtBoxCorrectedTime.Text = txtBoxCurrentTime.Text;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                TimeSpan ts;

                // try to parse the input string: minutes (any number of them) and seconds
                string[] parts = txtBoxCorrectedTime.Text.Split(':');
                int minutes = 0, seconds = 0;
                if (parts.Length != 2 || !int.TryParse(parts[0], out minutes) || !int.TryParse(parts[1], out seconds)
                    || minutes < 0 || seconds < 0 || seconds > 59)
                {
                    MessageBox.Show(Helper.ResolveString("RenbeNix:Strings:Msg_Err_InvalidTimeFormat"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                ts = new TimeSpan(0, minutes, seconds);

                // check the time is not too small for the current period
                if (ts.TotalSeconds < Helper.GetPeriodMinTime(_timeMgr.VhlInfoInternal.Period, _timeMgr.LocalGameDesc))
                {
                    MessageBox.Show(string.Format(Helper.ResolveString("RenbeNix:Strings:Msg_Err_CorrectedTime_Small"), Helper.GetPeriodMinTime(_timeMgr.VhlInfoInternal.Period, _timeMgr.LocalGameDesc) / Helper.SecondsInMinutes),
                        Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // check the time is not too large for the current period
                if (ts.TotalSeconds > Helper.GetPeriodMaxTime(_timeMgr.VhlInfoInternal.Period, _timeMgr.LocalGameDesc))
                {
                    MessageBox.Show(string.Format(Helper.ResolveString("RenbeNix:Strings:Msg_Err_CorrectedTime_Large"), Helper.GetPeriodMaxTime(_timeMgr.VhlInfoInternal.Period, _timeMgr.LocalGameDesc) / Helper.SecondsInMinutes),
                        Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // Nothing is written until every check passes, so a rejected value leaves the
                // match time unchanged.
                _timeMgr.VhlInfoInternal.StartTime = ts.TotalSeconds;
                _timeMgr.VhlInfoInternal.Time = ts.TotalSeconds;
                _timeMgr.VhlInfoInternal.ResetAddTime();
                DialogResult = true;
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
