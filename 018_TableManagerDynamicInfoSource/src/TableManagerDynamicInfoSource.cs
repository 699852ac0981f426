/*
 * Polls a TablesManager on a background task every 500 ms for both teams' goal strings, feeds them
 * to a GameRuntimeInfo and re-raises its per-value change events as this source's InfoChanged.
 * Start launches the loop, and Stop cancels it and waits for it to end. Reload runs one poll and
 * then raises InfoLoaded. _tableMgrLock guards swapping and reading the manager, and the
 * GameRuntimeInfo instance serves as the lock for updating it and for taking the Infos snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using TitlePluginsInterfaces.DynamicInfoSources;

using TablesManagerNS;

namespace TableManagerDynamicInfoSource
{
    public class TableManagerDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        private static readonly int s_updateTimeout = 500;

        private CancellationTokenSource _cts;
        private Task _updateTask;

        private TablesManager _tableMgr;
        private readonly object _tableMgrLock = new object();

        private readonly GameRuntimeInfo _gameRTInfo = new GameRuntimeInfo();

        public TableManagerDynamicInfoSource()
        {
            // Subscribed for the object's whole lifetime. Forwarded events carry this object as
            // sender, not the GameRuntimeInfo.
            _gameRTInfo.InfoChanged += _gameRTInfo_InfoChanged;
        }

        public void SetTableManager(TablesManager tableMgr)
        {
            lock (_tableMgrLock)
            {
                _tableMgr = tableMgr;
            }
        }

        private void _gameRTInfo_InfoChanged(object sender, DynamicInfoChangedEventArgs<DynamicInfo> e)
        {
            OnInfoChanged(e?.Info);
        }

        /// <summary>
        /// Loads once so that InfoLoaded can fire at task start, then polls until cancelled.
        /// Cancellation is checked only between polls, after the sleep.
        /// </summary>
        private void UpdateTaskMethod(CancellationToken ct)
        {
            Reload();

            while (!ct.IsCancellationRequested)
            {
                UpdateGameRuntimeInformation();

                Thread.Sleep(s_updateTimeout);
            }
        }

        /// <summary>
        /// Returns without changing anything when no manager is set, the manager is not created, or
        /// reading the goals throws. In those cases InfoLoaded is not raised either, even when
        /// bLoad is true.
        /// </summary>
        private void UpdateGameRuntimeInformation(bool bLoad = false)
        {
            string team1Score = string.Empty;
            string team2Score = string.Empty;
            lock (_tableMgrLock)
            {
                if (_tableMgr == null || !_tableMgr.Created)
                    return;

                try
                {
                    // If this throws, the poll is skipped and the shown scores are kept.
                    _tableMgr.GetTeamsGoals(out team1Score, out team2Score);
                }
                catch
                {
                    return;
                }
            }
            
            // Change events fire inside this lock, on whichever thread runs the update.
            lock(_gameRTInfo)
            {
                _gameRTInfo.SetTeam1Score(team1Score);
                _gameRTInfo.SetTeam2Score(team2Score);
            }

            if(bLoad)
            {
                OnInfoLoaded();
            }
        }

        /// <summary>
        /// Each read builds a new list under the same lock as updates, so one snapshot never mixes
        /// values from two polls.
        /// </summary>
        public IReadOnlyList<DynamicInfo> Infos
        {
            get
            {
                lock (_gameRTInfo)
                {
                    return _gameRTInfo.CreateDynamicInfo();
                }
            }
        }
        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;
        protected void OnInfoChanged(DynamicInfo info)
        {
            InfoChanged?.Invoke(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
        }

        public event EventHandler InfoLoaded;
        protected void OnInfoLoaded()
        {
            InfoLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Reload()
        {
            UpdateGameRuntimeInformation(true);
        }

        public void Start()
        {
            // Calling Start again while the task is running does nothing.
            if (_updateTask != null) return;

            _cts = new CancellationTokenSource();
            _updateTask = Task.Factory.StartNew(() => UpdateTaskMethod(_cts.Token),
                _cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public void Stop()
        {
            if (_updateTask == null) return;

            // Wait blocks until the loop notices cancellation, which can take up to one sleep
            // interval plus a poll. An AggregateException from the task is swallowed, and the
            // fields are cleared so that Start can run again.
            _cts.Cancel();
            try
            {
                _updateTask.Wait();
            }
            catch(AggregateException)
            {

            }
            finally
            {
                _cts = null;
                _updateTask = null;
            }

        }
    }
}
