/*
 * A WPF control that lets an operator run a game clock, a back timer and per-period scores that
 * live in the time manager's shared game data. The constructor binds the control to that data.
 * Initialize and Deinitialize attach and detach handlers on the time, database and GPI managers.
 * Those handlers may arrive on other threads, so each one re-posts itself to the UI dispatcher
 * before it touches controls or dependency properties. Button and up-down handlers change the
 * shared game data directly, most of them inside a lock on that data object.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace PriroRex
{
    /// <summary>
    /// Interaction logic for SimpleTimeControl.xaml
    /// </summary>
    public partial class SimpleTimeControl : UserControl
    {
        #region Data
        /// <summary>
        /// Defaults to true; TimeDataUpdated sets it to whether the current period number is 1.
        /// </summary>
        public static readonly DependencyProperty IsFirstPeriodProperty = DependencyProperty.Register("IsFirstPeriod", typeof(bool), typeof(SimpleTimeControl), new PropertyMetadata(true));
        public bool IsFirstPeriod
        {
            get { return (bool)GetValue(IsFirstPeriodProperty); }
            set { SetValue(IsFirstPeriodProperty, value); }
        }

        /// <summary>
        /// Defaults to true until the first StatusChanged event; only the paused flag of that event
        /// is stored here.
        /// </summary>
        public static readonly DependencyProperty IsTimePausedProperty = DependencyProperty.Register("IsTimePaused", typeof(bool), typeof(SimpleTimeControl), new PropertyMetadata(true));
        public bool IsTimePaused
        {
            get { return (bool)GetValue(IsTimePausedProperty); }
            set { SetValue(IsTimePausedProperty, value); }
        }

        /// <summary>
        /// Given by the constructor; the control itself never changes it later.
        /// </summary>
        public static readonly DependencyProperty UseShootoutsProperty = DependencyProperty.Register("UseShootouts", typeof(bool), typeof(SimpleTimeControl), new PropertyMetadata(true));
        public bool UseShootouts
        {
            get { return (bool)GetValue(UseShootoutsProperty); }
            set { SetValue(UseShootoutsProperty, value); }
        }

        /// <summary>
        /// Starts as an empty string and is replaced when the database manager reports different
        /// team names; btnShootouts_Click hands both names to the shootouts dialog.
        /// </summary>
        public static readonly DependencyProperty Team1NameProperty = DependencyProperty.Register("Team1Name", typeof(String), typeof(SimpleTimeControl), new PropertyMetadata(String.Empty));
        public String Team1Name
        {
            get { return (String)GetValue(Team1NameProperty); }
            set { SetValue(Team1NameProperty, value); }
        }

        public static readonly DependencyProperty Team2NameProperty = DependencyProperty.Register("Team2Name", typeof(String), typeof(SimpleTimeControl), new PropertyMetadata(String.Empty));
        public String Team2Name
        {
            get { return (String)GetValue(Team2NameProperty); }
            set { SetValue(Team2NameProperty, value); }
        }      

        /// <summary>
        /// The three managers are assigned once in the constructor. Every event subscription and
        /// every edit to the game data goes through them.
        /// </summary>
        private TimeMgr _timeMgr = null;
        private DatabaseMgr _databaseMgr = null;
        private GPIMgr _gpiMgr = null;
        #endregion

        /// <summary>
        /// timeMgr is dereferenced here to set the DataContext, so a null one throws at
        /// construction. DataContext and UseShootouts are assigned before InitializeComponent, so
        /// they are already in place when the XAML content is built.
        /// </summary>
        public SimpleTimeControl(TimeMgr timeMgr, DatabaseMgr databaseMgr, GPIMgr gpiMgr, bool bUseShootouts)
        {
            _timeMgr = timeMgr;
            _databaseMgr = databaseMgr;
            _gpiMgr = gpiMgr;
            DataContext = _timeMgr.VhlInfoInternal;
            UseShootouts = bUseShootouts;

            InitializeComponent();
        }

        #region Public
        /// <summary>
        /// Subscribes only when all three managers are present. Each call adds the handlers again,
        /// so Initialize must be paired with exactly one Deinitialize; a second Initialize would
        /// make every event run its handler twice.
        /// </summary>
        public void Initialize()
        {
            if (_databaseMgr != null && _timeMgr != null && _gpiMgr != null)
            {
                _timeMgr.DataUpdated += TimeDataUpdated;
                _timeMgr.StatusChanged += TimeStatusChanged;
                _databaseMgr.DataUpdated += OnTeamsNameUpdated;
                _gpiMgr.StartClicked += _gpiMgr_StartClicked;
                _gpiMgr.StopClicked += _gpiMgr_StopClicked;
            }
        }

        /// <summary>
        /// Detaches the same five handlers in reverse order of Initialize, under the same
        /// all-non-null condition.
        /// </summary>
        public void Deinitialize()
        {
            if (_databaseMgr != null && _timeMgr != null && _gpiMgr != null)
            {
                _gpiMgr.StopClicked -= _gpiMgr_StopClicked;
                _gpiMgr.StartClicked -= _gpiMgr_StartClicked;
                _databaseMgr.DataUpdated -= OnTeamsNameUpdated;
                _timeMgr.StatusChanged -= TimeStatusChanged;
                _timeMgr.DataUpdated -= TimeDataUpdated;
            }
        }
        #endregion

        #region EventHandlers
        private void TimeDataUpdated()
        {
            // BeginInvoke queues this same method on the UI thread and returns at once, so the
            // call from the manager's thread does not wait for the refresh.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => TimeDataUpdated()));
            }
            else
            {
                // Period is 1-based, so index Period - 1 selects the current period's score. An
                // exception here, for example when Period is 0 or past the end of a score list, is
                // caught and ignored. The refresh then stops at that step, and the lock is
                // released as the block exits.
                lock (_timeMgr.VhlInfoInternal)
                {
                    try
                    {
                        FillScoreCmb(cmbTeam1Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team1PeriodsScore);
                        FillScoreCmb(cmbTeam2Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team2PeriodsScore);

                        // If setting Value raises upDownTeam1Score_ValueChanged on this thread,
                        // that handler takes the same lock again. Monitor allows this because the
                        // thread already owns the lock, and the handler writes back the same
                        // value.
                        upDownTeam1Score.Value = _timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1];
                        upDownTeam2Score.Value = _timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1];

                        IsFirstPeriod = (_timeMgr.VhlInfoInternal.Period == 1);
                    }
                    catch 
                    { 
                    }
                }
            }
        }

        private void TimeStatusChanged(bool bStarted, bool bPaused)
        {
            if (!Dispatcher.CheckAccess())
            {
                // The arguments are packed into an object array so the queued delegate receives
                // the same two flags on the UI thread.
                Dispatcher.BeginInvoke(new Action<bool, bool>((arg1, arg2) => TimeStatusChanged(arg1, arg2)), new object[] { bStarted, bPaused });
            }
            else
            {
                IsTimePaused = bPaused;
            }
        }

        void OnTeamsNameUpdated(String team1Name, String team2Name)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<String, String>((arg1, arg2) => OnTeamsNameUpdated(arg1, arg2)), new object[] { team1Name, team2Name });
            }
            else
            {
                // Each name is written only when it differs. String.Compare treats two nulls as
                // equal and a null as different from any string.
                if (String.Compare(Team1Name, team1Name) != 0)
                {
                    Team1Name = team1Name;
                }
                if (String.Compare(Team2Name, team2Name) != 0)
                {
                    Team2Name = team2Name;
                }
            }
        }

        /// <summary>
        /// Pauses only when the clock is running, so repeated stop signals do nothing, unlike the
        /// start/stop button, which toggles.
        /// </summary>
        private void _gpiMgr_StopClicked()
        {
            if (_timeMgr != null)
            {
                if (!_timeMgr.Paused)
                {
                    _timeMgr.PauseTimeUpdate();
                }
            }
        }

        /// <summary>
        /// Resumes only when the clock is paused, so repeated start signals do nothing.
        /// </summary>
        private void _gpiMgr_StartClicked()
        {
            if (_timeMgr != null)
            {
                if (_timeMgr.Paused)
                {
                    _timeMgr.UnpauseTimeUpdate();
                }
            }
        }

        private void FillScoreCmb(ComboBox cmb, int period, System.Collections.Generic.List<int> periodsScore)
        {
            // Clearing the items resets the selection, so the old index is read first and restored
            // at the end, with 0 used when nothing was selected.
            int selectedItemIndex = cmb.SelectedIndex;
            cmb.Items.Clear();
            // In the first period the list holds one entry for period 1. Later it holds a total
            // entry followed by one entry for every period in the list. For example, scores
            // [2,1,0] give the total from Helper.GetTotalScore, then entries for periods 1, 2 and
            // 3 with 2, 1 and 0.
            if (period == 1)
            {
                cmb.Items.Add(String.Format((String)Helper.ResolveString("RenraLio:Strings:Cmb_Period_P"), period, periodsScore[period - 1]));
            }
            else
            {
                cmb.Items.Add(String.Format((String)Helper.ResolveString("RenraLio:Strings:Cmb_Period_Total"), Helper.GetTotalScore(periodsScore)));
                int index = 1;
                foreach (int score in periodsScore)
                {
                    cmb.Items.Add(String.Format((String)Helper.ResolveString("RenraLio:Strings:Cmb_Period_P"), index, score));
                    ++index;
                }
            }
            cmb.SelectedIndex = (selectedItemIndex == -1) ? 0 : selectedItemIndex;
        }

        /// <summary>
        /// Toggles according to the current Paused state. StatusChanged later updates IsTimePaused
        /// through TimeStatusChanged.
        /// </summary>
        private void btnTimeStartStop_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                if (_timeMgr.Paused)
                {
                    _timeMgr.UnpauseTimeUpdate();
                }
                else
                {
                    _timeMgr.PauseTimeUpdate();
                }
            }
        }

        private void btnPeriodNext_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                _timeMgr.NextPeriod();
            }
        }

        private void btnPeriodPrev_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                _timeMgr.PrevPeriod();
            }
        }

        /// <summary>
        /// Adds one goal to the current period's entry while holding the game-data lock. The
        /// up-down and combo boxes are refreshed only when the time manager next raises
        /// DataUpdated.
        /// </summary>
        private void btnTeam1AddScore_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    _timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] += 1;
                }
            }
        }

        private void btnTeam2AddScore_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    _timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] += 1;
                }
            }
        }

        /// <summary>
        /// The dialog locks the game data only while it reads and writes the scores, so other
        /// threads that lock it go on while it is open. Unlike the other handlers, _timeMgr is not
        /// checked for null.
        /// </summary>
        private void btnCorrectScore_Click(object sender, RoutedEventArgs e)
        {
            CorrectScoreDlg dlg = new CorrectScoreDlg(_timeMgr.VhlInfoInternal);
            dlg.Owner = System.Windows.Application.Current.MainWindow;
            dlg.ShowDialog();
        }

        /// <summary>
        /// Copies the up-down value into the current period's entry, writing 0 when the control
        /// holds no value. The Count check skips the write when the list has no entry for the
        /// current period.
        /// </summary>
        private void upDownTeam1Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    if (_timeMgr.VhlInfoInternal.Team1PeriodsScore.Count > (_timeMgr.VhlInfoInternal.Period - 1))
                    {
                        _timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] = (upDownTeam1Score.Value.HasValue) ? upDownTeam1Score.Value.Value : 0;
                    }
                }
            }
        }

        private void upDownTeam2Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    if (_timeMgr.VhlInfoInternal.Team2PeriodsScore.Count > (_timeMgr.VhlInfoInternal.Period - 1))
                    {
                        _timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] = (upDownTeam2Score.Value.HasValue) ? upDownTeam2Score.Value.Value : 0;
                    }
                }
            }
        }

        /// <summary>
        /// While paused, the clock value Time itself is raised by one, but never above the current
        /// period's duration. For example, with a duration of 60, Time 59 becomes 60 and Time 60
        /// stays at 60. While running, StartVhlTime is raised instead.
        /// </summary>
        private void TimePlus()
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    if (_timeMgr.Paused)
                    {
                        if (_timeMgr.VhlInfoInternal.Time < _timeMgr.GetCurrentPeriodDuration())
                            _timeMgr.VhlInfoInternal.Time += 1;
                    }
                    else
                    {
                        _timeMgr.VhlInfoInternal.StartVhlTime += 1;
                    }

                    // Every penalty's StartTime moves by one in both branches, including when Time
                    // was already at the cap and did not change.
                    foreach (var penalty in _timeMgr.VhlInfoInternal.PenaltiesInternal)
                    {
                        penalty.StartTime += 1;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors TimePlus. While paused, Time is lowered but not below 0. While running,
        /// StartVhlTime is lowered only while it is above 0. Penalty start times are lowered by one
        /// in every case.
        /// </summary>
        private void TimeMinus()
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    if (_timeMgr.Paused)
                    {
                        if (_timeMgr.VhlInfoInternal.Time > 0)
                            _timeMgr.VhlInfoInternal.Time -= 1;
                    }
                    else
                    {
                        if (_timeMgr.VhlInfoInternal.StartVhlTime > 0)
                            _timeMgr.VhlInfoInternal.StartVhlTime -= 1;
                    }

                    foreach (var penalty in _timeMgr.VhlInfoInternal.PenaltiesInternal)
                    {
                        penalty.StartTime -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// When IsReverseTime is set, the plus button calls TimeMinus and the minus button calls
        /// TimePlus; otherwise each calls its namesake.
        /// </summary>
        private void btnTimePlus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                if (_timeMgr.VhlInfoInternal.IsReverseTime)
                {
                    TimeMinus();
                }
                else
                { 
                    TimePlus(); 
                }
            }
        }

        private void btnTimeMinus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                if (_timeMgr.VhlInfoInternal.IsReverseTime)
                {
                    TimePlus();
                }
                else
                {
                    TimeMinus();
                }
            }
        }

        /// <summary>
        /// The dialog receives the whole time manager. The game-data lock is taken before the
        /// dialog opens and released only after ShowDialog returns.
        /// </summary>
        private void btnTimeCorrect_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    CorrectTimeDlg dlg = new CorrectTimeDlg(_timeMgr);
                    dlg.Owner = System.Windows.Application.Current.MainWindow;
                    dlg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Adds one to BackTimerTime when paused, or to StartBackTimerTime when running, and clamps
        /// the result to BackTimerDuration. For example, with a duration of 30 and a value of 30,
        /// the step gives 31, which is set back to 30.
        /// </summary>
        private void btnBackPlus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    if (_timeMgr.Paused)
                    {
                        _timeMgr.VhlInfoInternal.BackTimerTime += 1;
                        if (_timeMgr.VhlInfoInternal.BackTimerTime > _timeMgr.LocalGameDesc.BackTimerDuration)
                        {
                            _timeMgr.VhlInfoInternal.BackTimerTime = _timeMgr.LocalGameDesc.BackTimerDuration;
                        }
                    }
                    else
                    {
                        _timeMgr.VhlInfoInternal.StartBackTimerTime += 1;
                        if (_timeMgr.VhlInfoInternal.StartBackTimerTime > _timeMgr.LocalGameDesc.BackTimerDuration)
                        {
                            _timeMgr.VhlInfoInternal.StartBackTimerTime = _timeMgr.LocalGameDesc.BackTimerDuration;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Subtracts one from the same field chosen by Paused and clamps it at 0, so a value of 0
        /// stays 0.
        /// </summary>
        private void btnBackMinus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                lock (_timeMgr.VhlInfoInternal)
                {
                    if (_timeMgr.Paused)
                    {
                        _timeMgr.VhlInfoInternal.BackTimerTime -= 1;
                        if (_timeMgr.VhlInfoInternal.BackTimerTime < 0)
                        {
                            _timeMgr.VhlInfoInternal.BackTimerTime = 0;
                        }
                    }
                    else
                    {
                        _timeMgr.VhlInfoInternal.StartBackTimerTime -= 1;
                        if (_timeMgr.VhlInfoInternal.StartBackTimerTime < 0)
                        {
                            _timeMgr.VhlInfoInternal.StartBackTimerTime = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delegates the reset entirely to the time manager, without taking the game-data lock
        /// here.
        /// </summary>
        private void btnBackReset_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null)
            {
                _timeMgr.ResetBacktimer();
            }
        }

        /// <summary>
        /// Gives the dialog the time manager and the team names as they are when the button is
        /// pressed; names that change while the dialog is open are not passed on to it.
        /// </summary>
        private void btnShootouts_Click(object sender, RoutedEventArgs e)
        {
            ShootoutsDlg dlg = new ShootoutsDlg(_timeMgr);
            dlg.Team1Name = Team1Name;
            dlg.Team2Name = Team2Name;
            dlg.Owner = System.Windows.Application.Current.MainWindow;
            dlg.ShowDialog();
        }
        #endregion
    }
}
