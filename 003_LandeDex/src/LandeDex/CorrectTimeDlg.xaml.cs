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
                // The time the window shows, cut to whole seconds: in reverse mode the time left to
                // the period's end. Example: period 2 of 45 + 45 minutes, Time 3300 shows 2100 s.
                TimeSpan ts = new TimeSpan(0, 0, (int)_timeMgr.VhlInfoInternal.TimeForGUI);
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
                // In reverse mode the typed value is the time left: the clock's time is the period's
                // end (time left shown plus Time) less it, e.g. 35:00 left in period 2 gives 3300 s.
                if (_timeMgr.VhlInfoInternal.IsReverseTime)
                    ts = TimeSpan.FromSeconds(_timeMgr.VhlInfoInternal.TimeForGUI + _timeMgr.VhlInfoInternal.Time - ts.TotalSeconds);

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
                _timeMgr.VhlInfoInternal.TimeStartTime = DateTime.Now;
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
