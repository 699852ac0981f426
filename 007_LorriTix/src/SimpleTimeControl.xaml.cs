/*
 * Provides the basic game clock and score controls over the time manager's shared info object.
 * Buttons, up-downs and external start/stop input all change that object under a lock on it. The
 * time manager's DataUpdated and StatusChanged events and the database manager's team-name event
 * flow back in and are marshalled to the UI thread. They then refresh the score lists, the
 * up-downs and the IsFirstPeriod, IsTimePaused and team-name properties. Initialize hooks these
 * events and registers two one-point score commands with the special-buttons processor, and
 * Deinitialize undoes both and should be paired with it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ShortCutsHelper.Implementations;
using SLBasketballFIBAReferee.Commands;
using SLBasketballFIBAReferee.Models;
using Xceed.Wpf.Toolkit;

// ReSharper disable SwitchStatementMissingSomeCases

namespace LorriTix
{
    /// <summary>
    /// Простое управление временем и счетом
    /// </summary>
    public partial class SimpleTimeControl
    {
        /// <summary>
        /// Until the first update these read as first period, paused and empty names; they are
        /// dependency properties so XAML can bind to them.
        /// </summary>
        public static readonly DependencyProperty IsFirstPeriodProperty =
            DependencyProperty.Register("IsFirstPeriod", typeof(bool), typeof(SimpleTimeControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsTimePausedProperty =
            DependencyProperty.Register("IsTimePaused", typeof(bool), typeof(SimpleTimeControl), new PropertyMetadata(true));

        public static readonly DependencyProperty Team1NameProperty =
            DependencyProperty.Register("Team1Name", typeof(string), typeof(SimpleTimeControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Team2NameProperty =
            DependencyProperty.Register("Team2Name", typeof(string), typeof(SimpleTimeControl), new PropertyMetadata(string.Empty));

        public bool IsFirstPeriod
        {
            set { SetValue(IsFirstPeriodProperty, value); }
            get { return (bool)GetValue(IsFirstPeriodProperty); }
        }

        public bool IsTimePaused
        {
            set { SetValue(IsTimePausedProperty, value); }
            get { return (bool)GetValue(IsTimePausedProperty); }
        }

        public string Team1Name
        {
            set { SetValue(Team1NameProperty, value); }
            get { return (string)GetValue(Team1NameProperty); }
        }

        public string Team2Name
        {
            set { SetValue(Team2NameProperty, value); }
            get { return (string)GetValue(Team2NameProperty); }
        }

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException before any
        /// field is set.
        /// </summary>
        public SimpleTimeControl(TimeMgr timeMgr, DatabaseMgr databaseMgr, GPIMgr gpiMgr, SpecialButtonsProcessor specBtnsProc)
        {
            if (timeMgr == null)
                throw new ArgumentNullException("timeMgr");

            if (databaseMgr == null)
                throw new ArgumentNullException("databaseMgr");

            if (gpiMgr == null)
                throw new ArgumentNullException("gpiMgr");

            if (specBtnsProc == null)
                throw new ArgumentNullException("specBtnsProc");

            _specBtnsProc = specBtnsProc;
            _timeMgr = timeMgr;
            _databaseMgr = databaseMgr;
            _gpiMgr = gpiMgr;

            // The commands are built once and kept in fields so the same instances are registered
            // and later unregistered by key.
            _addTeam1ScoreCommand = new RelayCommand(() => AddTeam1Score(1));
            _addTeam2ScoreCommand = new RelayCommand(() => AddTeam2Score(1));

            // The DataContext is set before InitializeComponent, so XAML bindings see the info
            // object from the start.
            DataContext = _timeMgr.VhlInfoInternal;

            InitializeComponent();
        }

        public void Initialize()
        {
            _timeMgr.DataUpdated += TimeDataUpdated;
            _timeMgr.StatusChanged += TimeStatusChanged;
            _databaseMgr.DataUpdated += OnTeamsNameUpdated;
            _gpiMgr.StartClicked += _gpiMgr_StartClicked;
            _gpiMgr.StopClicked += _gpiMgr_StopClicked;

            InitializeSpecialButtons();
        }

        /// <summary>
        /// Removes handlers in the reverse order of Initialize; each -= removes one subscription,
        /// so one Deinitialize balances one Initialize.
        /// </summary>
        public void Deinitialize()
        {
            _gpiMgr.StopClicked -= _gpiMgr_StopClicked;
            _gpiMgr.StartClicked -= _gpiMgr_StartClicked;
            _databaseMgr.DataUpdated -= OnTeamsNameUpdated;
            _timeMgr.StatusChanged -= TimeStatusChanged;
            _timeMgr.DataUpdated -= TimeDataUpdated;

            DeinitializeSpecialButtons();
        }

        private void InitializeSpecialButtons()
        {
            // Keys come from SpecialButtonsHelper, and each registered command adds one point for
            // its team.
            _specBtnsProc.RegisterCommand(SpecialButtonsHelper.s_addTeam1Score1, _addTeam1ScoreCommand);
            _specBtnsProc.RegisterCommand(SpecialButtonsHelper.s_addTeam2Score1, _addTeam2ScoreCommand);
        }

        private void DeinitializeSpecialButtons()
        {
            _specBtnsProc.UnregisterCommand(SpecialButtonsHelper.s_addTeam1Score1);
            _specBtnsProc.UnregisterCommand(SpecialButtonsHelper.s_addTeam2Score1);
        }

        void TimeDataUpdated()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Events can come from worker threads, so the call is re-queued on the dispatcher
                // and the original call returns at once.
                Dispatcher.BeginInvoke(new Action(() => TimeDataUpdated()));
                return;
            }

            lock (_timeMgr.VhlInfoInternal)
            {
                try
                {
                    // Both score lists, the up-downs and IsFirstPeriod are rebuilt from one locked
                    // read, so they show one snapshot; any exception drops the rest of the
                    // refresh.
                    FillScoreCmb(cmbTeam1Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team1PeriodsScore,
                        _timeMgr.VhlInfoInternal.Team1CurrPeriodScore);
                    FillScoreCmb(cmbTeam2Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team2PeriodsScore,
                        _timeMgr.VhlInfoInternal.Team2CurrPeriodScore);

                    // Setting Value may raise ValueChanged, which writes the same score back and
                    // re-enters the lock on this thread; Monitor locks are reentrant, so it does
                    // not block.
                    upDownTeam1Score.Value = _timeMgr.VhlInfoInternal.Team1CurrPeriodScore;
                    upDownTeam2Score.Value = _timeMgr.VhlInfoInternal.Team2CurrPeriodScore;

                    IsFirstPeriod = _timeMgr.VhlInfoInternal.Period == 1;
                }
                catch
                {
                    // ignored
                }
            }
        }

        private void TimeStatusChanged(bool bStarted, bool bPaused)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Both flags are passed through BeginInvoke as arguments, so the queued call sees
                // the values from when the event fired.
                Dispatcher.BeginInvoke(new Action<bool, bool>((arg1, arg2) => TimeStatusChanged(arg1, arg2)), bStarted, bPaused);
                return;
            }

            // Only the paused flag is shown; bStarted is not used here.
            IsTimePaused = bPaused;
        }

        private void OnTeamsNameUpdated(string team1Name, string team2Name)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<string, string>((arg1, arg2) => OnTeamsNameUpdated(arg1, arg2)), team1Name, team2Name);
                return;
            }

            // string.Compare treats two nulls as equal, so each property is written only when the
            // name differs.
            if (string.Compare(Team1Name, team1Name) != 0)
                Team1Name = team1Name;

            if (string.Compare(Team2Name, team2Name) != 0)
                Team2Name = team2Name;
        }

        void _gpiMgr_StopClicked()
        {
            // The GPI inputs only move the clock toward one state: a repeated Stop keeps it paused
            // rather than toggling, unlike the on-screen start/stop button.
            if (!_timeMgr.Paused)
                _timeMgr.PauseTimeUpdate();
        }

        void _gpiMgr_StartClicked()
        {
            if (_timeMgr.Paused)
                _timeMgr.UnpauseTimeUpdate();
        }

        private void FillScoreCmb(ComboBox cmb, int period, System.Collections.Generic.IReadOnlyList<int> periodsScore, int currentScore)
        {
            // Clearing the items resets the selection, so the index is saved first and restored
            // after rebuilding; -1, meaning nothing was selected, becomes 0.
            var selectedIndex = cmb.SelectedIndex;

            cmb.Items.Clear();

            // In the first period the list has one entry for period 1 with the current score.
            // Later it has a total entry plus one entry per element of periodsScore: for scores
            // 20, 18, 5 it holds the GetTotalScore total, then P1 20, P2 18 and P3 5, four items
            // in all.
            if (period == 1)
            {
                cmb.Items.Add(string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_P"), period, currentScore));
            }
            else
            {
                cmb.Items.Add(string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_Total"),
                    Helper.GetTotalScore(periodsScore)));

                // Period numbers in the list count from 1 by position in periodsScore, not from
                // the period argument.
                var prd = 1;

                foreach (var score in periodsScore)
                {
                    cmb.Items.Add(string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_P"), prd, score));
                    prd++;
                }
            }

            cmb.SelectedIndex = selectedIndex == -1 ? 0 : selectedIndex;
        }

        /// <summary>
        /// No upper bound is applied; the delta is added as given.
        /// </summary>
        private void AddTeam1Score(int delta)
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team1CurrPeriodScore += delta;
            }
        }

        private void AddTeam2Score(int delta)
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team2CurrPeriodScore += delta;
            }
        }

        private void TimePlus()
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                // While paused, Time is stepped by one, and only while it is below the period
                // duration; while running, StartTime is shifted instead, with no upper check.
                if (_timeMgr.Paused)
                {
                    if (_timeMgr.VhlInfoInternal.Time < _timeMgr.GetCurrentPeriodDuration())
                        _timeMgr.VhlInfoInternal.Time++;
                }
                else
                {
                    _timeMgr.VhlInfoInternal.StartTime++;
                }
            }
        }

        private void TimeMinus()
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                // Both branches step only when the value is above zero.
                if (_timeMgr.Paused)
                {
                    if (_timeMgr.VhlInfoInternal.Time > 0.0)
                        _timeMgr.VhlInfoInternal.Time--;
                }
                else
                {
                    if (_timeMgr.VhlInfoInternal.StartTime > 0.0)
                        _timeMgr.VhlInfoInternal.StartTime--;
                }
            }
        }

        private void btnTimeStartStop_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr.Paused)
                _timeMgr.UnpauseTimeUpdate();
            else
                _timeMgr.PauseTimeUpdate();
        }

        private void btnPeriodNext_Click(object sender, RoutedEventArgs e)
        {
            // The second argument is false here and true only in the second call of
            // btnPeriodPrev_Click.
            _timeMgr.StartNextPeriod(_timeMgr.VhlInfoInternal.Period + 1, false);
        }

        private void btnPeriodPrev_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens in period 1. Period is read again for the second call, after
            // StartNextPeriod(Period, false) has run; with Period 3 left unchanged by the first
            // call, the second call is StartNextPeriod(2, true).
            if (_timeMgr.VhlInfoInternal.Period > 1)
            {
                _timeMgr.StartNextPeriod(_timeMgr.VhlInfoInternal.Period, false);
                _timeMgr.StartNextPeriod(_timeMgr.VhlInfoInternal.Period - 1, true);
            }
        }

        private void btnTeam1AddScore_Click(object sender, RoutedEventArgs e)
        {
            AddTeam1Score(1);
        }

        private void btnTeam1Add2Score_Click(object sender, RoutedEventArgs e)
        {
            AddTeam1Score(2);
        }

        private void btnTeam1Add3Score_Click(object sender, RoutedEventArgs e)
        {
            AddTeam1Score(3);
        }

        private void btnTeam2AddScore_Click(object sender, RoutedEventArgs e)
        {
            AddTeam2Score(1);
        }

        private void btnTeam2Add2Score_Click(object sender, RoutedEventArgs e)
        {
            AddTeam2Score(2);
        }

        private void btnTeam2Add3Score_Click(object sender, RoutedEventArgs e)
        {
            AddTeam2Score(3);
        }

        private void btnCorrectScore_Click(object sender, RoutedEventArgs e)
        {
            // The dialog locks the info object only while it reads and writes the scores, so
            // other threads locking it go on while it is open.
            var dlg = new CorrectScoreDlg(_timeMgr.VhlInfoInternal, false) { Owner = Application.Current.MainWindow };
            dlg.ShowDialog();
        }

        private void upDownTeam1Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                // A cleared up-down gives null, which is stored as 0 points.
                _timeMgr.VhlInfoInternal.Team1CurrPeriodScore = upDownTeam1Score.Value ?? 0;
            }
        }

        private void upDownTeam2Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team2CurrPeriodScore = upDownTeam2Score.Value ?? 0;
            }
        }

        private void btnTimePlus_Click(object sender, RoutedEventArgs e)
        {
            // With IsReverseTime the buttons swap, so the plus button calls TimeMinus and the
            // minus button calls TimePlus.
            if (_timeMgr.VhlInfoInternal.IsReverseTime)
                TimeMinus();
            else
                TimePlus();
        }

        private void btnTimeMinus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr.VhlInfoInternal.IsReverseTime)
                TimePlus();
            else
                TimeMinus();
        }

        private void btnTimeCorrect_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the score dialog, here the lock is held for the whole modal ShowDialog.
            // Threads that lock the info object wait until the dialog closes, while code on the UI
            // thread can still re-enter the lock.
            lock (_timeMgr.VhlInfoInternal)
            {
                var dlg = new CorrectTimeDlg(_timeMgr) { Owner = Application.Current.MainWindow };
                dlg.ShowDialog();
            }
        }

        private void btnResetBackTime_Click(object sender, RoutedEventArgs e)
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.ResetBackTime();
            }
        }


        private readonly ICommand _addTeam1ScoreCommand;
        private readonly ICommand _addTeam2ScoreCommand;

        /// <summary>
        /// Set once in the constructor and never null; the handlers here do not check them.
        /// </summary>
        private readonly TimeMgr _timeMgr;
        private readonly DatabaseMgr _databaseMgr;
        private readonly GPIMgr _gpiMgr;

        private readonly SpecialButtonsProcessor _specBtnsProc;
    }
}
