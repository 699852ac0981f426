/*
 * Shows and edits two teams' timeout counts stored in the shared TimeMgr.VhlInfoInternal object.
 * Button clicks and up/down edits write the counts under a lock on that object. TimeDataUpdated
 * copies the counts back into the up/down controls, moving onto the UI thread first when raised
 * elsewhere. Those copies only arrive between a call to Initialize, which subscribes to
 * TimeMgr.DataUpdated, and the matching Deinitialize.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Primitives;

namespace LorriTix
{
    #region SimpleTimeoutsControl

    /// <summary>
    /// Interaction logic for SimpleTimeoutsControl.xaml
    /// </summary>
    public partial class SimpleTimeoutsControl : UserControl
    {
        TimeMgr _timeMgr;
        
        public SimpleTimeoutsControl(TimeMgr timeMgr)
        {
            InitializeComponent();
            _timeMgr = timeMgr;
            // XAML bindings in this control resolve against the same shared object that the
            // handlers below lock and modify.
            DataContext = _timeMgr.VhlInfoInternal;
        }
        /// <summary>
        /// Subscribes to data updates
        /// </summary>
        public void Initialize()
        {
            if (_timeMgr == null)
                return;
            // Calling Initialize twice adds the handler twice, so each update would then run it
            // twice until Deinitialize is called as often.
            _timeMgr.DataUpdated += new TimeMgr.DataUpdatedHandler( TimeDataUpdated );
        }
        /// <summary>
        /// Unsubscribes from data updates
        /// </summary>
        public void Deinitialize()
        {
            if (_timeMgr == null)
                return;
            // A new delegate instance still removes the earlier subscription, because delegates
            // compare equal by target and method.
            _timeMgr.DataUpdated -= new TimeMgr.DataUpdatedHandler(TimeDataUpdated);
        }
        /// <summary>
        /// Обработчик события изменения данных, полученного от клиента
        /// </summary>
        private void TimeDataUpdated()
        {
            // Поскольку мы не создавали данный элемент управления в основном потоке - код исполняется в потоке управления таймером
            // - это может привести к исключениям или неожиданному поведению элемента управления.
            // Для исключения этих ситуаций - проверим, может ли текущий поток иметь доступ к графическому интерфейсу этого элемента управления
            if (!Dispatcher.CheckAccess())
            {// Тогда осуществляем отложенный вызов этого же обработчика в потоке управления элементом
                // Queues this same handler on the control's UI thread without waiting, and the
                // return keeps the timer thread from touching the controls.
                Dispatcher.BeginInvoke(new Action(() => this.TimeDataUpdated()), null);
                return; // после - выходим из функции
            }
            // Locks the same object every writer locks, so both counts are read as a consistent
            // pair.
            lock (_timeMgr.VhlInfoInternal)
            {
                try
                {
                    // Setting Value can raise ValueChanged, whose handler takes this same lock
                    // again on the same thread; C# locks are reentrant, so this does not deadlock.
                    upDownTeam1Timeouts.Value = _timeMgr.VhlInfoInternal.Team1Timeouts;
                    upDownTeam2Timeouts.Value = _timeMgr.VhlInfoInternal.Team2Timeouts;
                }
                catch { }
            }
        }
        private void upDownTeam2Timeouts_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                // GetValueOrDefault turns a cleared field (null) into 0 before it is stored.
                _timeMgr.VhlInfoInternal.Team2Timeouts = (int)upDownTeam2Timeouts.Value.GetValueOrDefault();
            }
        }

        private void upDownTeam1Timeouts_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team1Timeouts = (int)upDownTeam1Timeouts.Value.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Reset writes 0 directly, with no range check.
        /// </summary>
        private void btnResetTeam2Timeouts_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team2Timeouts = 0;
            }
        }

        private void btnTeam2TimeoutsMinus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                // Keeps the count at 0 or above; at 0, Minus does nothing.
                if (_timeMgr.VhlInfoInternal.Team2Timeouts > 0)
                    _timeMgr.VhlInfoInternal.Team2Timeouts--;
            }
        }

        private void btnTeam2TimeoutsPlus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                // Caps the count at MaxTimeoutsCount; for example, with a maximum of 3 and a count
                // of 3, Plus is ignored.
                if (_timeMgr.VhlInfoInternal.Team2Timeouts < _timeMgr.VhlInfoInternal.MaxTimeoutsCount)
                    _timeMgr.VhlInfoInternal.Team2Timeouts++;
            }
        }

        private void btnTeam1TimeoutsMinus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                if (_timeMgr.VhlInfoInternal.Team1Timeouts > 0)
                    _timeMgr.VhlInfoInternal.Team1Timeouts--;
            }
        }

        private void btnTeam1TimeoutsPlus_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                if (_timeMgr.VhlInfoInternal.Team1Timeouts < _timeMgr.VhlInfoInternal.MaxTimeoutsCount)
                    _timeMgr.VhlInfoInternal.Team1Timeouts++;
            }
        }

        private void btnResetTeam1Timeouts_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr == null)
                return;
            lock (_timeMgr.VhlInfoInternal)
            {
                _timeMgr.VhlInfoInternal.Team1Timeouts = 0;
            }
        }
    }

    #endregion
}
