/*
 * Shows and edits the two teams' scores for a game whose state lives in the shared
 * TimeMgr.VhlInfoInternal object, which also serves as the DataContext for the XAML bindings.
 * After construction, Initialize must be called to load the game description and subscribe to
 * TimeMgr and DatabaseMgr events, and Deinitialize removes those subscriptions again. Event
 * handlers can be raised off the UI thread, so each one re-posts itself to the Dispatcher before
 * touching controls. Every read or write of the game info takes a lock on that same object; the
 * score buttons and up-down boxes change only the current period's score.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LorriTix
{

    public partial class TableTimeControl : UserControl
    {
        /// <summary>
        /// Both managers are checked for null in the constructor, so the methods below use them
        /// without further checks.
        /// </summary>
        private TimeMgr _timeMgr;
        private DatabaseMgr _databaseMgr;

        /// <summary>
        /// Starts true and is recomputed from the game's Period on every time-data update.
        /// </summary>
        public static readonly DependencyProperty IsFirstPeriodProperty =
            DependencyProperty.Register("IsFirstPeriod", typeof(bool), typeof(TableTimeControl), new PropertyMetadata(true));
        /// <summary>
        /// Reports paused until the first StatusChanged event says otherwise.
        /// </summary>
        public static readonly DependencyProperty IsTimePausedProperty =
            DependencyProperty.Register("IsTimePaused", typeof(bool), typeof(TableTimeControl), new PropertyMetadata(true));

        public static readonly DependencyProperty Team1NameProperty =
            DependencyProperty.Register("Team1Name", typeof(string), typeof(TableTimeControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty Team2NameProperty =
            DependencyProperty.Register("Team2Name", typeof(string), typeof(TableTimeControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Fixed once by the constructor argument; nothing in this class changes it later.
        /// </summary>
        public static readonly DependencyProperty IsUseGoalsProperty =
            DependencyProperty.Register("IsUseGoals", typeof(bool), typeof(TableTimeControl), new PropertyMetadata(false));

        public bool IsFirstPeriod
        {
            set => this.SetValue(IsFirstPeriodProperty, value);
            get => (bool)this.GetValue(IsFirstPeriodProperty);
        }

        public bool IsTimePaused
        {
            set => this.SetValue(IsTimePausedProperty, value);
            get => (bool)this.GetValue(IsTimePausedProperty);
        }

        public string Team1Name
        {
            set => this.SetValue(Team1NameProperty, value);
            get => (string)this.GetValue(Team1NameProperty);
        }

        public string Team2Name
        {
            set => this.SetValue(Team2NameProperty, value);
            get => (string)this.GetValue(Team2NameProperty);
        }

        public bool IsUseGoals
        {
            set => this.SetValue(IsUseGoalsProperty, value);
            get => (bool)this.GetValue(IsUseGoalsProperty);
        }

        public TableTimeControl(TimeMgr timeMgr, DatabaseMgr databaseMgr, bool bUseGoals)
        {
            if (timeMgr == null) throw new ArgumentNullException(nameof(timeMgr));
            if (databaseMgr == null) throw new ArgumentNullException(nameof(databaseMgr));

            _timeMgr = timeMgr;
            _databaseMgr = databaseMgr;
            IsUseGoals = bUseGoals;
            // DataContext and IsUseGoals are assigned before InitializeComponent, so the bindings
            // it creates already see these values.
            DataContext = _timeMgr.VhlInfoInternal;
            InitializeComponent();
        }

        public void Initialize()
        {
            // The game description is loaded before the handlers are attached. A second Initialize
            // call without Deinitialize would attach each handler twice, and every event would
            // then run it twice.
            _timeMgr.LoadTableGameDesc();
            _timeMgr.DataUpdated += TimeDataUpdated;
            _timeMgr.StatusChanged += TimeStatusChanged;
            _databaseMgr.DataUpdated += OnTeamsNameUpdated;
        }

        public void Deinitialize()
        {
            _databaseMgr.DataUpdated -= OnTeamsNameUpdated;
            _timeMgr.StatusChanged -= TimeStatusChanged;
            _timeMgr.DataUpdated -= TimeDataUpdated;
        }

        private void TimeStatusChanged(bool bStarted, bool bPaused)
        {
            // BeginInvoke is asynchronous, so the raising thread returns before IsTimePaused
            // changes; the arguments are captured and replayed on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                //Not dispatcher thread - call again via dispatcher
                Dispatcher.BeginInvoke(new Action<bool, bool>((arg1, arg2) =>
                {
                    TimeStatusChanged(arg1, arg2);
                }), bStarted, bPaused);
                return;
            }

            //This is execute on UI thread only

            IsTimePaused = bPaused;
        }

        private void OnTeamsNameUpdated(string team1Name, string team2Name)
        {
            if (!Dispatcher.CheckAccess())
            {
                //Not dispatcher thread - call again via dispatcher
                Dispatcher.BeginInvoke(new Action<string, string>((arg1, arg2) =>
                {
                    OnTeamsNameUpdated(arg1, arg2);
                }), team1Name, team2Name);
                return;
            }

            //This is execute on UI thread only

            if (String.Compare(Team1Name, team1Name) != 0)
            {
                Team1Name = team1Name;
            }

            if (String.Compare(Team2Name, team2Name) != 0)
            {
                Team2Name = team2Name;
            }
        }

        private void TimeDataUpdated()
        {
            if (!Dispatcher.CheckAccess())
            {
                //Not dispatcher thread - call again via dispatcher
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TimeDataUpdated();
                }));
                return;
            }

            //This is execute on UI thread only

            lock (_timeMgr.VhlInfoInternal)
            {
                try
                {
                    FillScoreCmb(cmbTeam1Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team1PeriodsScore);
                    FillScoreCmb(cmbTeam2Score, _timeMgr.VhlInfoInternal.Period, _timeMgr.VhlInfoInternal.Team2PeriodsScore);
                    // Period is 1-based, so Period 2 reads element 1. If the index is out of
                    // range, the empty catch leaves the remaining controls as they were. If
                    // assigning Value raises ValueChanged, that handler takes this lock again on
                    // the same thread; the lock is re-entrant, so this does not deadlock, and the
                    // handler writes the value back to the current period score.
                    upDownTeam1Score.Value = _timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1];
                    upDownTeam2Score.Value = _timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1];

                    IsFirstPeriod = _timeMgr.VhlInfoInternal.Period == 1;
                }
                catch { }
            }
        }

        private void FillScoreCmb(ComboBox cmb, int period, IReadOnlyList<int> periodsScore)
        {
            // Clearing the items resets the selection, so the index is saved first and restored at
            // the end.
            int iSelectedIdx = cmb.SelectedIndex;
            cmb.Items.Clear();

            // The first period gets a single entry. Later periods get a total entry and then one
            // entry per list element, numbered from 1; scores [20, 18, 5] give Total 43, P1 20, P2
            // 18 and P3 5.
            if (period == 1)
            {
                cmb.Items.Add(string.Format(
                    Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_P"), period,
                    periodsScore[period - 1]));
            }
            else
            {
                cmb.Items.Add(string.Format(
                    Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_Total"),
                    Helper.GetTotalScore(periodsScore)));
                int iCnt = 1;
                foreach (int score in periodsScore)
                {
                    cmb.Items.Add(string.Format(
                        Helper.ResolveString("SLBasketballFIBAReferee:Strings:Cmb_Period_P"), iCnt++, score));
                }
            }

            // With no earlier selection (-1), the first entry is selected: the single period entry
            // or the total.
            cmb.SelectedIndex = iSelectedIdx == -1 ? 0 : iSelectedIdx;
        }

        private void AddTeam1Score(int delta)
        {
            // The delta is added without any bounds check; the boxes and combos show the new value
            // only after the next time-data update.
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

        /// <summary>
        /// The dialog is modal; it locks the game info only while it reads and writes the scores,
        /// so the clock thread goes on while it is open.
        /// </summary>
        private void btnCorrectScore_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new CorrectScoreDlg(_timeMgr.VhlInfoInternal, false)
            {
                Owner = Application.Current.MainWindow
            };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Clearing the box gives a null Value, which GetValueOrDefault stores as 0.
        /// </summary>
        private void upDownTeam1Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team1CurrPeriodScore = upDownTeam1Score.Value.GetValueOrDefault();
            }
        }

        private void upDownTeam2Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team2CurrPeriodScore = upDownTeam2Score.Value.GetValueOrDefault();
            }
        }
    }


}
