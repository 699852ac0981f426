/*
 * Shows one of two usage objects from the shared VhlInfo: GoalkeeperUsageAG when IsGoalkeeper_AG
 * is set, otherwise LineUsageAG. The two radio-button handlers flip that flag on TimeMgr's
 * VhlInfoInternal and then call UpdateDataContext, so the bound view follows the choice.
 */
using System.Windows;
using System.Windows.Controls;

namespace PriroRex.Common
{
    /// <summary>
    /// Interaction logic for GoalkeeperUsageControl.xaml
    /// </summary>
    public partial class GoalkeeperUsageControl : UserControl
    {
        private TimeMgr _timeMgr;
        private VhlInfo VhlInfo { get; set; }

        public GoalkeeperUsageControl(TimeMgr timeMgr)
		{
			InitializeComponent();
            _timeMgr = timeMgr;

            if (_timeMgr != null)
            {
                VhlInfo = _timeMgr.VhlInfoInternal;
            }
            UpdateDataContext();
		}

        private void UpdateDataContext()
        {
            // DataContext is the chosen usage object itself, not VhlInfo, so the XAML bindings
            // resolve against that object's members.
            DataContext = VhlInfo.IsGoalkeeper_AG ? VhlInfo.GoalkeeperUsageAG : VhlInfo.LineUsageAG;
        }

		public void Initialize()
		{
		}

		public void Deinitialize()
		{
		}				

        private void rdButton_Cntr_AG_Checked(object sender, RoutedEventArgs e)
        {
            _timeMgr.VhlInfoInternal.IsGoalkeeper_AG = false;
            UpdateDataContext();
        }

        private void rdButton_GK_AG_Checked(object sender, RoutedEventArgs e)
        {
            _timeMgr.VhlInfoInternal.IsGoalkeeper_AG = true;
            UpdateDataContext();
        }
    }
}
