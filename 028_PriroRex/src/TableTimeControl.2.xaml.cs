/*
 * Time control used with a board. It binds to TimeMgr's VhlInfo and sends minutes and seconds for
 * game and attack time from text boxes to TimeMgr. It also builds cbMinInputSign, whose selection
 * can move VhlInfo's current section. Initialize starts time updates in a paused state and builds
 * the list. Each database connection rebuilds the list, and Deinitialize pauses time and detaches
 * that handler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PriroRex.Common;

namespace PriroRex
{
    /// <summary>
    /// Interaction logic for TableTimeControl.xaml
    /// </summary>
    public partial class TableTimeControl : UserControl
    {
        private TimeMgr _timeMgr;
        private DatabaseMgr _dataBaseMgr;
        private bool _bUseShootouts;
        /// <summary>
        /// ResolvePeriodSignsProperties appends to both sign strings and never resets them, so
        /// every call extends them.
        /// </summary>
        String _strPeriodSignPrefix = "";
        String _strPeriodSignSuffix = "";

        /// <summary>
        /// Set again by MainWindow when the board-goal setting changes.
        /// </summary>
        public bool IsUseGoals { get; set; }
        private VhlInfo VhlInfo { get; set; }

        public TableTimeControl(TimeMgr timeMgr, DatabaseMgr dataBaseMgr, bool bGoalsUsage, bool bUseShootouts)
		{
			InitializeComponent();
            _timeMgr = timeMgr;
            _dataBaseMgr = dataBaseMgr;
            IsUseGoals = bGoalsUsage;
            _bUseShootouts = bUseShootouts;

            if (_timeMgr != null)
            {
                VhlInfo = _timeMgr.VhlInfoInternal;
                DataContext = VhlInfo;
            }
            if (_dataBaseMgr != null)
                _dataBaseMgr.StatusChanged += new DatabaseMgr.StatusChangedHandler(_dataBaseMgr_StatusChanged);
		}

		public void Initialize()
		{
            if (_timeMgr != null)
            {
                // Start followed by pause leaves the update paused. In board mode, MainWindow's
                // connection handler calls StartTimeUpdate without pausing it.
                _timeMgr.StartTimeUpdate();
                _timeMgr.PauseTimeUpdate();
            }

            ResolvePeriodSignsProperties();
		}

		public void Deinitialize()
		{
            // Time is paused and the handler detached only when a database manager exists.
            if (_dataBaseMgr != null)
            {
                if (_timeMgr != null)
                    _timeMgr.PauseTimeUpdate();
                _dataBaseMgr.StatusChanged -= new DatabaseMgr.StatusChangedHandler(_dataBaseMgr_StatusChanged);
            }
        }

        private void ResolvePeriodSignsProperties()
        {
            cbMinInputSign.Items.Clear();
            // The blank first entry has no Tag, so selecting it changes nothing.
            cbMinInputSign.Items.Add(new ComboBoxItem { Content = "" });

            var bGameDataLoaded = false;
            var arGameDataInfo = GameDataInfo.EnumItems(EnumFilter.All);
            if (arGameDataInfo != null)
            {
                bGameDataLoaded = true;

                var bInterval = false;
                foreach (var v in arGameDataInfo)
                {
                    string content = GameDataInfo.GetStrDesc(v.Type);
                    // Items before the first Interval go to the suffix, and that Interval plus
                    // everything after it go to the prefix, but only while the section is known.
                    // Example: 1, 2, Interval, OT with a known section gives a suffix of "1, 2"
                    // and a prefix of "Interval, OT", written as their descriptions.
                    if (bInterval || ( v.Type == EnumGameDataType.Interval && _timeMgr != null && _timeMgr.VhlInfoInternal.GameCurSection != EnumGameDataSection.Unknown))
                    {
                        _strPeriodSignPrefix += (_strPeriodSignPrefix.Length > 0 ? ", " : "") + content;
                        bInterval = true;
                    }
                    else
                        _strPeriodSignSuffix += (_strPeriodSignSuffix.Length > 0 ? ", " : "") + content;
                    if (v.Set && v.Pref)
                        cbMinInputSign.Items.Add(new ComboBoxItem { Content = content, Tag = v });
                }
                // With no TimeMgr or an Unknown section, the list is emptied, blank entry
                // included.
                if (_timeMgr == null || _timeMgr.VhlInfoInternal.GameCurSection == EnumGameDataSection.Unknown)
                    cbMinInputSign.Items.Clear();
            }

            if (!bGameDataLoaded)
            {
                // Fallback for when no game data exists: fixed period names and descriptions.
                var arName = new string[] { "1ST", "2ND", "3RD", "OT" };
                var arContent = new string[] { "Первый период", "Второй период", "Третий период", "Дополнительное время" };

                _strPeriodSignSuffix += arContent[0] + ", " + arContent[1] + ", " +arContent[2];
                // Overtime and shootout entries appear only when shootouts are enabled. Break,
                // interval and finish entries are always added.
                if (_bUseShootouts)
                {
                    _strPeriodSignSuffix += ", " + arContent[3];
                    cbMinInputSign.Items.Add(new ComboBoxItem { Content = arContent[3], Tag = new GameDataInfo(EnumGameDataType.Overtime, arName[3])});
                    cbMinInputSign.Items.Add(new ComboBoxItem { Content = "Серия буллитов", Tag = new GameDataInfo(EnumGameDataType.Shootout, "SHOOTOUT")});
                }

                cbMinInputSign.Items.Add(new ComboBoxItem { Content = "Перерыв", Tag = new GameDataInfo(EnumGameDataType.Intermission, "BREAK")});
                cbMinInputSign.Items.Add(new ComboBoxItem { Content = "Перерыв между пер.", Tag = new GameDataInfo(EnumGameDataType.Interval, "INTERMISION")});
                cbMinInputSign.Items.Add(new ComboBoxItem { Content = "Матч завершён", Tag = new GameDataInfo(EnumGameDataType.GameFinish, "FINAL")});

                if (arGameDataInfo == null)
                {
                    // Registers four defaults through InitEnum: three Regulation entries and one
                    // Overtime entry, all Set and Pref, sorted 0 to 3, with empty Next and Count.
                    arGameDataInfo = new GameDataInfo[arName.Length];
                    for (int i = 0; i < arName.Length; i++)
                    {
                        arGameDataInfo[i] = new GameDataInfo();
                        arGameDataInfo[i].Type = i == 3 ? EnumGameDataType.Overtime : EnumGameDataType.Regulation;
                        arGameDataInfo[i].Name = arName[i];
                        arGameDataInfo[i].Next = "";
                        arGameDataInfo[i].Set = true;
                        arGameDataInfo[i].Pref = true;
                        arGameDataInfo[i].Count = "";
                        arGameDataInfo[i].Sort = (Byte)i;
                    }

                    GameDataInfo.InitEnum(arGameDataInfo);
                }
            }
        }

        private void _dataBaseMgr_StatusChanged(bool bConnected)
        {
            // Rebuilds the list on each connection, because the prefix, suffix and emptying rules
            // read the current section.
            if (bConnected)
                ResolvePeriodSignsProperties();
        }

        private void bSetMinutes_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            string strVal = tbMinInput.Text.Trim();
            // Empty input is not sent. The setter's result is not acted on, and the text box keeps
            // its value.
            if (strVal.Length == 0 || !_timeMgr.SetMinutes(strVal))
                return;
        }

        private void bSetSeconds_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            string strVal = tbSecInput.Text.Trim();
            if (strVal.Length == 0 || !_timeMgr.SetSeconds(strVal))
                return;
        }

        private void bSetAttackMinutes_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            string strVal = tbAttackMinInput.Text.Trim();
            if (strVal.Length == 0 || !_timeMgr.SetAttackMinutes(strVal))
                return;
        }

        private void bSetAttackSeconds_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            string strVal = tbAttackSecInput.Text.Trim();
            if (strVal.Length == 0 || !_timeMgr.SetAttackSeconds(strVal))
                return;
        }

        private void cbMinInputSign_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = cbMinInputSign.SelectedItem as ComboBoxItem;
            var info = item != null ? item.Tag as GameDataInfo : null;

            if (info != null && VhlInfo != null)
            {
                var cur = VhlInfo.GameCurSection;
                // The selected section is applied in three cases. Overtime or Shootout is applied
                // when the current section is before Overtime. A Regulation entry is applied while
                // the current section is still before the section following it. Any other type is
                // applied when its name differs from the current section string.
                if ( ((info.Type == EnumGameDataType.Overtime || info.Type == EnumGameDataType.Shootout) && cur < EnumGameDataSection.Overtime)
                    || (info.Type == EnumGameDataType.Regulation && cur < Helper.NameToSect(info.Name).Next())
                    || (info.Type != EnumGameDataType.Overtime && info.Type != EnumGameDataType.Shootout && info.Type != EnumGameDataType.Regulation && info.Name != VhlInfo.GameCurSectionStr))
                    VhlInfo.GameCurSectionStr = info.Name;
            }
        }
	}
}
