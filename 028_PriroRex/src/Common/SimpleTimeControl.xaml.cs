/*
 * Time control used when no board is configured. It binds to TimeMgr's VhlInfo and fills
 * cbTimePeriod in Initialize. It also listens to two manager events: a database connection selects
 * the first period entry, and external input 0 turning on resets the time if TimeMgr allows it.
 * Deinitialize detaches both handlers.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex.Common
{
    /// <summary>
    /// Interaction logic for SimpleTimeControl.xaml
    /// </summary>
    public partial class SimpleTimeControl : UserControl
    {
        private TimeMgr _timeMgr;
        private DatabaseMgr _dataBaseMgr;
        private GPIMgr _gpiMgr;
        private bool _bUseShootouts;
        private VhlInfo VhlInfo { get; set; }

        public SimpleTimeControl(TimeMgr timeMgr, DatabaseMgr dataBaseMgr, GPIMgr gpiMgr, bool bUseShootouts)
		{
			InitializeComponent();
            _timeMgr = timeMgr;
            _dataBaseMgr = dataBaseMgr;
            _gpiMgr = gpiMgr;
            _bUseShootouts = bUseShootouts;

            if (_timeMgr != null)
            {
                VhlInfo = _timeMgr.VhlInfoInternal;
                DataContext = VhlInfo;
            }
            // Both handlers are attached here and detached only in Deinitialize, so a control
            // dropped without Deinitialize stays referenced by the managers.
            if (_dataBaseMgr!=null)
                _dataBaseMgr.StatusChanged +=new DatabaseMgr.StatusChangedHandler(_dataBaseMgr_StatusChanged);
            if (_gpiMgr != null)
                _gpiMgr.ExtValuesChanged += new GPIMgr.ExtValuesChangedHandler(_gpiMgr_ExtValuesChanged);
		}

        

		public void Initialize()
		{
            cbTimePeriod.Items.Clear();
            // Three placeholder entries with Tags 1 to 3. They are removed again when game data
            // exists.
            cbTimePeriod.Items.Add(new ComboBoxItem { Content = "Период", Tag = 1 });
            cbTimePeriod.Items.Add(new ComboBoxItem { Content = "Период2", Tag = 2 });
            cbTimePeriod.Items.Add(new ComboBoxItem { Content = "Период3", Tag = 3 });

            var arGameDataInfo = GameDataInfo.EnumItems(EnumFilter.All);
            if (arGameDataInfo != null)
            {
                // Example: with two preferred set entries, the list becomes the three placeholders
                // plus those two, and the three RemoveAt(0) calls below leave only the two
                // game-data entries.
                cbTimePeriod.SelectedIndex = 1;
                foreach (var v in arGameDataInfo)
                {
                    if (v.Set && v.Pref)
                        cbTimePeriod.Items.Add(new ComboBoxItem { Content = GameDataInfo.GetStrDesc(v.Type), Tag = v });
                }

                cbTimePeriod.Items.RemoveAt(0);
                cbTimePeriod.Items.RemoveAt(0);
                cbTimePeriod.Items.RemoveAt(0);
            }
            else
            {
                // Without game data the placeholders stay, followed by an extra-time entry (Tag 4)
                // when shootouts are used and a break entry (Tag 100).
                if (_bUseShootouts)
                    cbTimePeriod.Items.Add(new ComboBoxItem { Content = "Доп. время", Tag = 4 });
                cbTimePeriod.Items.Add(new ComboBoxItem { Content = "Перерыв", Tag = 100 });
            }

            cbTimePeriod.SelectedIndex = 0;
		}

		public void Deinitialize()
		{
            if (_dataBaseMgr != null)
                _dataBaseMgr.StatusChanged -= new DatabaseMgr.StatusChangedHandler(_dataBaseMgr_StatusChanged);
            if (_gpiMgr != null)
                _gpiMgr.ExtValuesChanged -= new GPIMgr.ExtValuesChangedHandler(_gpiMgr_ExtValuesChanged);
		}

        private void _dataBaseMgr_StatusChanged(bool bConnected)
        {
            if (bConnected)
                cbTimePeriod.SelectedIndex = 0;
        }

        private void _gpiMgr_ExtValuesChanged(UInt32 dwExtIndex, bool bExtValue)
        {
            // Only input index 0 turning on triggers this. CanResetTime is checked first, so Reset
            // runs only when TimeMgr allows it.
            if (dwExtIndex == 0 && bExtValue == true && _timeMgr.CanResetTime())
            {
                _timeMgr.Reset();
            }
        }
	}
}
