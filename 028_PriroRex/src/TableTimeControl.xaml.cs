/*
 * Shows and edits the clock state and per-period scores of two teams, bound to the shared info
 * object that TimeMgr exposes as VhlInfoInternal. After construction, Initialize subscribes to
 * clock data, clock status and team-name events, and Deinitialize removes those subscriptions.
 * Each handler first moves onto the UI thread, then copies data into dependency properties or
 * controls. Score buttons and up-down fields write into the current period's slot of the score
 * lists. Score reads and writes here take a lock on that shared object, the same lock
 * TimeDataUpdated holds while it refills the controls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;

namespace PriroRex
{
    public partial class TableTimeControl : UserControl
    {
        private TimeMgr _timeMgr;
        private DatabaseMgr _databaseMgr;

        #region DependensyProperties

        /// <summary>
        /// Starts true and is recomputed by each TimeDataUpdated as Period being equal to 1.
        /// </summary>
        public static readonly DependencyProperty IsFirstPeriodProperty =
            DependencyProperty.Register(nameof(IsFirstPeriod), typeof(bool), typeof(TableTimeControl),
                                       new PropertyMetadata(true));

        public bool IsFirstPeriod
        {
            get
            {
                return (bool)GetValue(IsFirstPeriodProperty);
            }
            set
            {
                SetValue(IsFirstPeriodProperty, value);
            }
        }

        /// <summary>
        /// Starts true and is replaced by the bPaused flag of every status change.
        /// </summary>
        public static readonly DependencyProperty IsTimePausedProperty =
            DependencyProperty.Register(nameof(IsTimePaused), typeof(bool), typeof(TableTimeControl),
                                       new PropertyMetadata(true));
        public bool IsTimePaused
        {
            get
            {
                return (bool)GetValue(IsTimePausedProperty);
            }
            set
            {
                SetValue(IsTimePausedProperty, value);
            }
        }

        /// <summary>
        /// Set once by the constructor, and nothing in this class changes it afterwards.
        /// </summary>
        public static readonly DependencyProperty UseShootoutsProperty =
            DependencyProperty.Register(nameof(UseShootouts), typeof(bool), typeof(TableTimeControl),
                                       new PropertyMetadata(true));

        public bool UseShootouts
        {
            get
            {
                return (bool)GetValue(UseShootoutsProperty);
            }
            set
            {
                SetValue(UseShootoutsProperty, value);
            }
        }

        public static readonly DependencyProperty Team1NameProperty =
            DependencyProperty.Register(nameof(Team1Name), typeof(string), typeof(TableTimeControl),
                                new PropertyMetadata(String.Empty));

        public string Team1Name
        {
            get
            {
                return (string)GetValue(Team1NameProperty);
            }
            set
            {
                SetValue(Team1NameProperty, value);
            }
        }

        public static readonly DependencyProperty Team2NameProperty =
            DependencyProperty.Register(nameof(Team2Name), typeof(string), typeof(TableTimeControl),
                                new PropertyMetadata(String.Empty));

        public string Team2Name
        {
            get
            {
                return (string)GetValue(Team2NameProperty);
            }
            set
            {
                SetValue(Team2NameProperty, value);
            }
        }

        /// <summary>
        /// Like UseShootouts, this is fixed by the constructor argument.
        /// </summary>
        public static readonly DependencyProperty IsUseGoalsProperty =
            DependencyProperty.Register(nameof(IsUseGoals), typeof(bool), typeof(TableTimeControl),
                                new PropertyMetadata(false));

        public bool IsUseGoals
        {
            get
            {
                return (bool)GetValue(IsUseGoalsProperty);
            }
            set
            {
                SetValue(IsUseGoalsProperty, value);
            }
        }

        #endregion DependensyProperties

        #region CTOR
        /// <summary>
        /// The two flags are assigned before InitializeComponent, so they already hold their values
        /// when the XAML content is built, and the DataContext makes VhlInfoInternal the default
        /// binding source for that content.
        /// </summary>
        public TableTimeControl(TimeMgr timeMgr, DatabaseMgr databaseMgr,
                                bool bUseGoals, bool bUseShootouts)
        {
            _timeMgr = timeMgr;
            _databaseMgr = databaseMgr;

            IsUseGoals = bUseGoals;
            UseShootouts = bUseShootouts;

            InitializeComponent();

            this.DataContext = _timeMgr.VhlInfoInternal;
        }
        #endregion CTOR

        #region InitializeDeinitialize
        /// <summary>
        /// Must be called after construction for the control to receive any updates, and it
        /// subscribes nothing when either manager is null.
        /// </summary>
        public void Initialize()
        {
            if (_databaseMgr == null || _timeMgr == null)
                return;
            _timeMgr.DataUpdated += new TimeMgr.DataUpdatedHandler(TimeDataUpdated);
            _timeMgr.StatusChanged += new TimeMgr.StatusChangedHandler(TimeStatusChanged);
            _databaseMgr.DataUpdated += new DatabaseMgr.DataUpdatedHandler(OnTeamsNameUpdated);
        }

        /// <summary>
        /// Removing a newly created delegate works because delegates compare equal when they target
        /// the same method on the same instance, and each call removes one subscription, so two
        /// Initialize calls need two Deinitialize calls.
        /// </summary>
        public void Deinitialize()
        {
            if (_databaseMgr == null)
                return;
            _databaseMgr.DataUpdated -= new DatabaseMgr.DataUpdatedHandler(OnTeamsNameUpdated);
            _timeMgr.StatusChanged -= new TimeMgr.StatusChangedHandler(TimeStatusChanged);
            _timeMgr.DataUpdated -= new TimeMgr.DataUpdatedHandler(TimeDataUpdated);
        }
        #endregion InitializeDeinitialize

        private void TimeStatusChanged(bool bStarted, bool bPaused)
        {
            // Events may arrive on another thread, so the call is queued on the dispatcher with
            // the same arguments, this method runs again on the UI thread, and this pass returns
            // at once.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<bool, bool>((arg1, arg2) =>
                {
                    TimeStatusChanged(arg1, arg2);
                }), bStarted, bPaused);
                return;
            }
            IsTimePaused = bPaused;
        }

        private void OnTeamsNameUpdated(String team1Name, String team2Name)
        {
            // Same hand-off to the UI thread as in TimeStatusChanged.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action<String, String>((arg1, arg2) =>
                {
                    OnTeamsNameUpdated(arg1, arg2);
                }), team1Name, team2Name);
                return;
            }

            // String.Compare is culture-sensitive, so each name is written only when its text
            // differs under that comparison.
            if (String.Compare(Team1Name, team1Name) != 0)
                Team1Name = team1Name;

            if (String.Compare(Team2Name, team2Name) != 0)
                Team2Name = team2Name;
        }

        private void TimeDataUpdated()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    TimeDataUpdated();
                }));

                return;
            }
            // The click and value-changed handlers take the same lock. Monitor locks are
            // re-entrant, so when setting an up-down Value below raises ValueChanged on this
            // thread, that handler's lock succeeds and writes the same value back.
            lock (_timeMgr.VhlInfoInternal)
            {
                // Any exception in here, such as Period being 0 or past the end of a list, ends
                // the update silently and skips the later steps.
                try
                {
                    FillScoreCmb(cmbTeam1Score, _timeMgr.VhlInfoInternal.Period,
                                 _timeMgr.VhlInfoInternal.Team1PeriodsScore);
                    FillScoreCmb(cmbTeam2Score, _timeMgr.VhlInfoInternal.Period,
                                 _timeMgr.VhlInfoInternal.Team2PeriodsScore);

                    // Period is 1-based, so period 2 reads index 1 of each list.
                    upDownTeam1Score.Value = _timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1];
                    upDownTeam2Score.Value = _timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1];
                
                    IsFirstPeriod = (_timeMgr.VhlInfoInternal.Period == 1);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Rebuilds the combo's items while keeping its selection index. In period 1 it holds a
        /// single line for that period. In later periods it holds a total line at index 0 followed
        /// by one line per list entry, so period 3 with scores 1, 0, 2 gives four items: the total,
        /// then period 1 with 1, period 2 with 0 and period 3 with 2.
        /// </summary>
        private void FillScoreCmb(ComboBox cmb, int period, List<int> periodsScore)
        {
            // Clearing the items resets the selection to -1, so the index is saved first.
            int nSelectedIndex = cmb.SelectedIndex;

            cmb.Items.Clear();
            if (period == 1)
            {
                cmb.Items.Add(String.Format(
                                            Helper.ResolveString($"{nameof(RenraLio)}:{nameof(Strings)}:{nameof(Strings.Cmb_Period_P)}"),
                                            period, periodsScore[period - 1]));
            }
            else
            {
                cmb.Items.Add(String.Format(Helper.ResolveString($"{nameof(RenraLio)}:{nameof(Strings)}:{nameof(Strings.Cmb_Period_Total)}"),
                                            Helper.GetTotalScore(periodsScore)));
                int i = 1;
                // A line is added for every list entry, not only for periods up to the current
                // one.
                foreach (int score in periodsScore)
                {
                    cmb.Items.Add(String.Format(
                                            Helper.ResolveString($"{nameof(RenraLio)}:{nameof(Strings)}:{nameof(Strings.Cmb_Period_P)}"),
                                            i, score));
                    ++i;
                }
            }
            // With no earlier selection, the first item is chosen.
            cmb.SelectedIndex = nSelectedIndex == -1 ? 0 : nSelectedIndex;
        }

        #region EventHandlers
        private void btnCorrectScore_Click(object sender, RoutedEventArgs e)
        {
            // The dialog locks the info only while it reads and writes the scores, so background
            // updates go on while it is open.
            var dlg = new CorrectScoreDlg(_timeMgr.VhlInfoInternal)
            {
                Owner = Application.Current.MainWindow
            };

            var res = dlg.ShowDialog();
            if (res.HasValue && res.Value)
            {
            }
        }

        private void btnShootouts_Click(object sender, RoutedEventArgs e)
        {
            // The team names are copied into the dialog as they stand when it opens.
            var shootoutsDlg = new ShootoutsDlg(_timeMgr)
            {
                Team1Name = this.Team1Name,
                Team2Name = this.Team2Name,
                Owner = Application.Current.MainWindow       
            };
            // Blocks until the dialog closes, and its result is not used.
            shootoutsDlg.ShowDialog();
        }

        private void btnTeam2AddScore_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                // The count check skips the increment when Period points past the list. The shown
                // score changes only when TimeDataUpdated next refills the controls.
                if (_timeMgr.VhlInfoInternal.Team2PeriodsScore.Count > _timeMgr.VhlInfoInternal.Period - 1)
                    ++_timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1];
            }
        }

        private void btnTeam1AddScore_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                // Same guard and increment as for team 2, applied to team 1's list.
                if (_timeMgr.VhlInfoInternal.Team1PeriodsScore.Count > _timeMgr.VhlInfoInternal.Period - 1)
                    ++_timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1];
            }
        }

        private void upDownTeam2Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                // An empty up-down field stores 0 for the current period.
                if (_timeMgr.VhlInfoInternal.Team2PeriodsScore.Count > _timeMgr.VhlInfoInternal.Period - 1)
                    _timeMgr.VhlInfoInternal.Team2PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] = upDownTeam2Score.Value.HasValue ? upDownTeam2Score.Value.Value : 0;
            }
        }

        private void upDownTeam1Score_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                // Same write as for team 2, so an empty field stores 0.
                if (_timeMgr.VhlInfoInternal.Team1PeriodsScore.Count > _timeMgr.VhlInfoInternal.Period - 1)
                    _timeMgr.VhlInfoInternal.Team1PeriodsScore[_timeMgr.VhlInfoInternal.Period - 1] = upDownTeam1Score.Value.HasValue ? upDownTeam1Score.Value.Value : 0;
            }
        }
        #endregion EventHandlers
    }
}
