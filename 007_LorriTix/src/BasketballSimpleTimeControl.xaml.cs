/*
 * A WPF user control shows and edits two teams' scores, which live in the time manager's shared
 * info object, along with a per-period breakdown in two combo boxes. The constructor only wires
 * fields and the data context. Initialize subscribes to time-manager and database events and
 * registers the score commands, and Deinitialize undoes both. Each event handler re-posts itself
 * to the UI thread before touching controls. Every read or write of scores locks the shared info
 * object, so scoring from this control, from registered special buttons and from the dialog goes
 * through one monitor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using SLBasketballFIBAReferee.Models;
using SLBasketballFIBAReferee.Commands;
using ShortCutsHelper.Implementations;

namespace LorriTix
{
    public partial class VolleyballSimpleTimeControl : UserControl
    {
        /// <summary>
        /// Supplies the info object that serves as both the data context and the lock target, and
        /// it drives period changes.
        /// </summary>
        private readonly TimeMgr _timeMgr;
        private readonly DatabaseMgr _databaseMgr;
        /// <summary>
        /// Created once in the constructor, so the same instances are registered in Initialize and
        /// unregistered by key in Deinitialize.
        /// </summary>
        private readonly RelayCommand _addTeam1ScoreCommand;
        private readonly RelayCommand _addTeam2ScoreCommand;
        private readonly SpecialButtonsProcessor _specBtnsProc;

        // IsFirstPeriod (DependencyProperty)
        public static readonly DependencyProperty IsFirstPeriodProperty = DependencyProperty.Register(nameof(IsFirstPeriod),
                                                                                                      typeof(bool),
                                                                                                      typeof(VolleyballSimpleTimeControl),
                                                                                                      new PropertyMetadata(true));
        /// <summary>
        /// True only while the info object's Period equals 1; TimeDataUpdated refreshes it, and it
        /// defaults to true before the first update.
        /// </summary>
        public bool IsFirstPeriod
        {
            get { return (bool)GetValue(IsFirstPeriodProperty); }
            set { SetValue(IsFirstPeriodProperty, value); }
        }

        // IsTimePaused (DependencyProperty)
        public static readonly DependencyProperty IsTimePausedProperty = DependencyProperty.Register(nameof(IsTimePaused),
                                                                                                     typeof(bool),
                                                                                                     typeof(VolleyballSimpleTimeControl),
                                                                                                     new PropertyMetadata(true));
        /// <summary>
        /// Mirrors the paused flag from the last StatusChanged event and reads true until one
        /// arrives.
        /// </summary>
        public bool IsTimePaused
        {
            get { return (bool)GetValue(IsTimePausedProperty); }
            set { SetValue(IsTimePausedProperty, value); }
        }

        // Team1Name (DependencyProperty)
        public static readonly DependencyProperty Team1NameProperty = DependencyProperty.Register(nameof(Team1Name),
                                                                                                  typeof(string),
                                                                                                  typeof(VolleyballSimpleTimeControl),
                                                                                                  new PropertyMetadata(string.Empty));
        public string Team1Name
        {
            get { return (string)GetValue(Team1NameProperty); }
            set { SetValue(Team1NameProperty, value); }
        }

        // Team2Name (DependencyProperty)
        public static readonly DependencyProperty Team2NameProperty = DependencyProperty.Register(nameof(Team2Name),
                                                                                                  typeof(string),
                                                                                                  typeof(VolleyballSimpleTimeControl),
                                                                                                  new PropertyMetadata(string.Empty));
        public string Team2Name
        {
            get { return (string)GetValue(Team2NameProperty); }
            set { SetValue(Team2NameProperty, value); }
        }

        // IsUseGoals (DependencyProperty)
        public static readonly DependencyProperty IsUseGoalsProperty = DependencyProperty.Register(nameof(IsUseGoals),
                                                                                                   typeof(bool),
                                                                                                   typeof(VolleyballSimpleTimeControl),
                                                                                                   new PropertyMetadata(false));
        /// <summary>
        /// Written only once, from the constructor argument.
        /// </summary>
        public bool IsUseGoals
        {
            get { return (bool)GetValue(IsUseGoalsProperty); }
            set { SetValue(IsUseGoalsProperty, value); }
        }

        /// <summary>
        /// All three services are required and rejected when null. The data context is assigned
        /// before InitializeComponent so markup bindings resolve against the info object from the
        /// start. No events are subscribed here, so the control stays passive until Initialize
        /// runs.
        /// </summary>
        public VolleyballSimpleTimeControl(TimeMgr timeMgr, DatabaseMgr databaseMgr, SpecialButtonsProcessor specBtnsProc, bool bUseBoardsGoals)
        {
            if (timeMgr == null)
            {
                throw new ArgumentNullException(nameof(timeMgr));
            }

            if (databaseMgr == null)
            {
                throw new ArgumentNullException(nameof(databaseMgr));
            }

            if (specBtnsProc == null)
            {
                throw new ArgumentNullException(nameof(specBtnsProc));
            }

            _addTeam1ScoreCommand = new RelayCommand(() => AddTeam1Score(1));
            _addTeam2ScoreCommand = new RelayCommand(() => AddTeam2Score(1));

            _specBtnsProc = specBtnsProc;
            _timeMgr = timeMgr;
            _databaseMgr = databaseMgr;

            IsUseGoals = bUseBoardsGoals;

            DataContext = _timeMgr.VhlInfoInternal;
            InitializeComponent();
        }

        /// <summary>
        /// Each call adds another set of handlers and registrations, so calls must pair one-to-one
        /// with Deinitialize.
        /// </summary>
        public void Initialize()
        {
            _timeMgr.DataUpdated += TimeDataUpdated;
            _timeMgr.StatusChanged += TimeStatusChanged;
            _databaseMgr.DataUpdated += OnTeamsNameUpdated;

            InitializeSpecialButtons();
        }

        /// <summary>
        /// Detaches in reverse order of Initialize and frees the special-button keys so another
        /// control can register them.
        /// </summary>
        public void Deinitialize()
        {
            _databaseMgr.DataUpdated -= OnTeamsNameUpdated;
            _timeMgr.StatusChanged -= TimeStatusChanged;
            _timeMgr.DataUpdated -= TimeDataUpdated;

            DeinitializeSpecialButtons();
        }

        private void InitializeSpecialButtons()
        {
            _specBtnsProc.RegisterCommand(SpecialButtonsHelper.s_addTeam1Score1, _addTeam1ScoreCommand);
            _specBtnsProc.RegisterCommand(SpecialButtonsHelper.s_addTeam2Score1, _addTeam2ScoreCommand);
        }

        private void DeinitializeSpecialButtons()
        {
            _specBtnsProc.UnregisterCommand(SpecialButtonsHelper.s_addTeam1Score1);
            _specBtnsProc.UnregisterCommand(SpecialButtonsHelper.s_addTeam2Score1);
        }

        /// <summary>
        /// When raised off the UI thread, the method queues a copy of itself on the dispatcher and
        /// returns, and that second call does the work. Holding the lock keeps both teams' period
        /// lists and current scores consistent while the controls are refilled. Any exception is
        /// swallowed, so a failed refresh leaves the controls partly updated.
        /// </summary>
        private void TimeDataUpdated()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => TimeDataUpdated()), new object[0]);
                return;
            }

            lock (_timeMgr.VhlInfoInternal)
            {
                try
                {
                    FillScoreCmb(cmbTeam1Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team1PeriodsScore, _timeMgr.VhlInfoInternal.Team1CurrPeriodScore);
                    FillScoreCmb(cmbTeam2Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team2PeriodsScore, _timeMgr.VhlInfoInternal.Team2CurrPeriodScore);

                    // If the value differs, the up-down raises ValueChanged on this thread, and
                    // its handler locks the same object again. Monitor allows that for the owning
                    // thread, and it writes back the same score.
                    upDownTeam1Score.Value = _timeMgr.VhlInfoInternal.Team1CurrPeriodScore;
                    upDownTeam2Score.Value = _timeMgr.VhlInfoInternal.Team2CurrPeriodScore;

                    IsFirstPeriod = _timeMgr.VhlInfoInternal.Period == 1;
                }
                catch
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Only the paused flag is used; the started flag is ignored.
        /// </summary>
        private void TimeStatusChanged(bool bStarted, bool bPaused)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<bool, bool>((arg1, arg2) => TimeStatusChanged(arg1, arg2)), new object[] { bStarted, bPaused });
                return;
            }

            IsTimePaused = bPaused;
        }

        /// <summary>
        /// Assigns only when the culture-aware comparison finds a difference, which avoids needless
        /// property-change notifications; null names are accepted by string.Compare.
        /// </summary>
        private void OnTeamsNameUpdated(string team1Name, string team2Name)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<string, string>((arg1, arg2) => OnTeamsNameUpdated(arg1, arg2)), new object[] { team1Name, team2Name });
                return;
            }

            if (string.Compare(Team1Name, team1Name) != 0)
            {
                Team1Name = team1Name;
            }

            if (string.Compare(Team2Name, team2Name) != 0)
            {
                Team2Name = team2Name;
            }
        }

        /// <summary>
        /// Rebuilds the items on every update. In period 1, a single entry shows the current score.
        /// In later periods, a total line comes first, followed by one line per entry in
        /// periodsScore; for example, Period 3 with periodsScore {20, 18} gives a total line, "1:
        /// 20" and "2: 18", and currentScore is not used.
        /// </summary>
        private void FillScoreCmb(ComboBox cmb, int period, IReadOnlyList<int> periodsScore, int currentScore)
        {
            // Read before Clear, because clearing the items resets the selection to -1.
            var selIdx = cmb.SelectedIndex;

            cmb.Items.Clear();

            if (period == 1)
            {
                cmb.Items.Add(string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_P"), period, currentScore));
            }
            else
            {
                cmb.Items.Add(string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_Total"), Helper.GetTotalScore(periodsScore)));

                int p = 1;
                foreach (var val in periodsScore)
                {
                    cmb.Items.Add(string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_P"), p, val));
                    ++p;
                }
            }

            // Restores the operator's previous choice, and falls back to the first entry when
            // there was none.
            cmb.SelectedIndex = selIdx == -1 ? 0 : selIdx;
        }

        /// <summary>
        /// Called with delta 1 from both the button and the special-button command; the lock
        /// serialises it with the timer thread's reads.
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

        private void btnCorrectScore_Click(object sender, RoutedEventArgs e)
        {
            // The modal dialog locks the info object only while it reads and writes the scores,
            // so other threads locking it go on while the operator edits.
            var dlg = new CorrectScoreDlg(_timeMgr.VhlInfoInternal, _timeMgr.SomeIntelectWasUsed4Score);
            // With the main window as owner, the modal dialog stays above it and blocks input to
            // it until closed.
            dlg.Owner = Application.Current.MainWindow;
            dlg.ShowDialog();
        }

        private void btnTeam2AddScore_Click(object sender, RoutedEventArgs e)
        {
            AddTeam2Score(1);
        }

        private void btnTeam1AddScore_Click(object sender, RoutedEventArgs e)
        {
            AddTeam1Score(1);
        }

        /// <summary>
        /// An empty up-down (null value) stores 0 as the current score.
        /// </summary>
        private void upDownTeam1Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            lock (_timeMgr.VhlInfoInternal)
            {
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

        /// <summary>
        /// No upper bound is checked here; any limit on periods is left to StartNextPeriod.
        /// </summary>
        private void btnPeriodNext_Click(object sender, RoutedEventArgs e)
        {
            _timeMgr.StartNextPeriod(_timeMgr.VhlInfoInternal.Period + 1, false);
        }

        /// <summary>
        /// Does nothing in period 1, so Period never drops below 1 from this button.
        /// </summary>
        private void btnPeriodPrev_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr.VhlInfoInternal.Period > 1)
            {
                // Called first with the current period and false, then again with true for the
                // previous period. The second call reads Period afresh, so its target depends on
                // what the first call left there.
                _timeMgr.StartNextPeriod(_timeMgr.VhlInfoInternal.Period, false);
                _timeMgr.StartNextPeriod(_timeMgr.VhlInfoInternal.Period - 1, true);
            }
        }
    }
}
