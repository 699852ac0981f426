/*
 * Keeps two team foul counts in a shared info object and two up-down editors in step. The up-downs
 * and the plus, minus and reset buttons write the count straight into the info object under a lock
 * on that object. The time manager's DataUpdated event copies the counts back into the up-downs on
 * the UI thread. Initialize starts receiving those updates and Deinitialize stops them. Each call
 * adds or removes one handler, so two Initialize calls would run the refresh twice per event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;

// ReSharper disable SwitchStatementMissingSomeCases

namespace LorriTix
{
    /// <summary>
    /// Логика взаимодействия для SimpleFoulsControl.xaml
    /// </summary>
    public partial class SimpleFoulsControl
    {
        public SimpleFoulsControl(TimeMgr timeMgr)
        {
            InitializeComponent();

            _timeMgr = timeMgr;

            // XAML bindings resolve against the info object, the same one the handlers lock.
            DataContext = _timeMgr.VhlInfoInternal;
        }

        public void Initialize()
        {
            if (_timeMgr == null)
                return;

            _timeMgr.DataUpdated += TimeDataUpdated;
        }

        public void Deinitialize()
        {
            if (_timeMgr == null)
                return;

            _timeMgr.DataUpdated -= TimeDataUpdated;
        }
        
        void TimeDataUpdated()
        {
            if (!Dispatcher.CheckAccess())
            {
                // DataUpdated may be raised off the UI thread, so the method queues itself onto
                // the dispatcher and returns; the controls are only touched on the UI thread.
                Dispatcher.BeginInvoke(new Action(() => TimeDataUpdated()));
                return;
            }

            lock (_timeMgr.VhlInfoInternal)
            {
                try
                {
                    // Setting Value can raise ValueChanged on this thread, and that handler takes
                    // the same lock again; Monitor locks are reentrant for the owning thread, so
                    // this does not block.
                    upDownTeam1Fouls.Value = _timeMgr.VhlInfoInternal.Team1Fouls;
                    upDownTeam2Fouls.Value = _timeMgr.VhlInfoInternal.Team2Fouls;
                }
                catch
                {
                    // ignored
                }
            }
        }

        void upDownTeam1Fouls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_timeMgr == null)
                return;

            lock (_timeMgr.VhlInfoInternal)
            {
                // A cleared up-down gives a null Value, which is stored as 0 fouls.
                _timeMgr.VhlInfoInternal.Team1Fouls = upDownTeam1Fouls.Value ?? 0;
            }
        }

        void upDownTeam2Fouls_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_timeMgr == null)
                return;

            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team2Fouls = upDownTeam2Fouls.Value ?? 0;
            }
        }
        
        void btnResetTeam1Fouls_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team1Fouls = 0;
            }
        }

        void btnTeam1FoulsMinus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            lock (_timeMgr.VhlInfoInternal)
            {
                // Stops at zero: with 0 fouls the click does nothing.
                if (_timeMgr.VhlInfoInternal.Team1Fouls > 0)
                {
                    _timeMgr.VhlInfoInternal.Team1Fouls--;
                }
            }
        }

        void btnTeam1FoulsPlus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            lock (_timeMgr.VhlInfoInternal)
            {
                // Capped at MaxFoulsCount: with a limit of 5 and 5 fouls the click is ignored.
                if (_timeMgr.VhlInfoInternal.Team1Fouls < _timeMgr.VhlInfoInternal.MaxFoulsCount)
                {
                    _timeMgr.VhlInfoInternal.Team1Fouls++;
                }
            }
        }

        void btnTeam2FoulsPlus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            lock (_timeMgr.VhlInfoInternal)
            {
                if (_timeMgr.VhlInfoInternal.Team2Fouls < _timeMgr.VhlInfoInternal.MaxFoulsCount)
                {
                    _timeMgr.VhlInfoInternal.Team2Fouls++;
                }
            }
        }

        void btnTeam2FoulsMinus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            lock (_timeMgr.VhlInfoInternal)
            {
                if (_timeMgr.VhlInfoInternal.Team2Fouls > 0)
                {
                    _timeMgr.VhlInfoInternal.Team2Fouls--;
                }
            }
        }

        void btnResetTeam2Fouls_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;

            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team2Fouls = 0;
            }
        }



        /// <summary>
        /// Set once in the constructor; every handler reads and locks its VhlInfoInternal.
        /// </summary>
        private TimeMgr _timeMgr;
    }
}
