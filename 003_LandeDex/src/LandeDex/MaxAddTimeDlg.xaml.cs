/*
 * Edits the maximum additional time. It shows the stored seconds as minutes and parses the entered
 * minutes as a double. Text that does not parse, or is negative, is rejected with a message.
 * Otherwise the value is stored converted back to seconds and the dialog closes with a true
 * result.
 */
using System;
using System.Windows;

namespace LandeDex
{
    /// <summary>
    /// Interaction logic for MaxAddTimeDlg.xaml
    /// </summary>
    public partial class MaxAddTimeDlg : Window
    {
        private TimeMgr _timeMgr;

        public MaxAddTimeDlg(TimeMgr timeMgr)
        {
            _timeMgr = timeMgr;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                // The division is in floating point, so a stored time that is not a whole number
                // of minutes shows as fractional minutes.
                txtBoxMaxAddTime.Text = (_timeMgr.VhlInfoInternal.MaxAddTime / Helper.SecondsInMinutes).ToString();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                double time;

                // Double.TryParse uses the current culture, so the decimal separator follows the
                // user's locale and fractional minutes are accepted.
                if (!Double.TryParse(txtBoxMaxAddTime.Text, out time))
                {
                    MessageBox.Show(Helper.ResolveString("RenbeNix:Strings:Msg_Err_InvalidTimeFormat"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // check the time is not negative
                if (time < 0)
                {
                    MessageBox.Show(Helper.ResolveString("RenbeNix:Strings:Msg_Err_MaxAddTimeZero"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // Zero passes the check and is stored as is.
                _timeMgr.VhlInfoInternal.MaxAddTime = time * Helper.SecondsInMinutes;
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
