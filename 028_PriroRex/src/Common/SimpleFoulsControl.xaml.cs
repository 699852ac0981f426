/*
 * Four fouls inputs, each paired with a button that trims its text box and hands the string to the
 * matching TimeMgr setter (SetFouls_DH, SetFouls_AG, SetFoulsAll_DH, SetFoulsAll_AG). Nothing is
 * sent when TimeMgr is null or the trimmed text is empty. Displayed values come from the VhlInfo
 * set as DataContext. Initialize and Deinitialize do nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex.Common
{
    /// <summary>
    /// Interaction logic for SimpleFoulsControl.xaml
    /// </summary>
    public partial class SimpleFoulsControl : UserControl
    {
        private TimeMgr _timeMgr;
        private VhlInfo VhlInfo { get; set; }

        /// <summary>
        /// DataContext stays unset when timeMgr is null, and every button handler then returns
        /// early.
        /// </summary>
        public SimpleFoulsControl(TimeMgr timeMgr)
		{
			InitializeComponent();
            _timeMgr = timeMgr;

            if (_timeMgr != null)
            {
                VhlInfo = _timeMgr.VhlInfoInternal;
                DataContext = VhlInfo;
            }
		}

		public void Initialize()
		{
		}

		public void Deinitialize()
		{
		}				

        private void bSetFouls_DH_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            string strVal = tbFouls_DH_Input.Text.Trim();
            // The setter's boolean result is not acted on, and the input box keeps its text
            // whether the call succeeds or not.
            if (strVal.Length == 0 || !_timeMgr.SetFouls_DH(strVal))
                return;
        }

        private void bSetFouls_AG_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            string strVal = tbFouls_AG_Input.Text.Trim();
            if (strVal.Length == 0 || !_timeMgr.SetFouls_AG(strVal))
                return;
        }

        private void bSetFoulsAll_DH_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            string strVal = tbFoulsAll_DH_Input.Text.Trim();
            if (strVal.Length == 0 || !_timeMgr.SetFoulsAll_DH(strVal))
                return;
        }

        private void bSetFoulsAll_AG_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            string strVal = tbFoulsAll_AG_Input.Text.Trim();
            if (strVal.Length == 0 || !_timeMgr.SetFoulsAll_AG(strVal))
                return;
        }
    }
}
