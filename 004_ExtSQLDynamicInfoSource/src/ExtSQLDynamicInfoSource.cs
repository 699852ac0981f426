using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using TitlePluginsInterfaces.DynamicInfoSources;

namespace ExtSQLDynamicInfoSource
{
/// <summary>
/// Плагин игровой информации из базы данных
/// Хранит игровую информацию
/// Хранит набор коннекторов к базе данных
/// </summary>
    public class ExtSQLDynamicInfoSource : IDynamicInfoSource<DynamicInfo>
    {
        /// <summary>
        /// The polling interval in milliseconds. Per-query periods are in seconds, so they are
        /// checked at this granularity.
        /// </summary>
        static private readonly int s_updateTimeout = 500;
        private string _fileName;
        private List<DataConnection> _sqlData;
        private readonly object _sqlLock = new object();
        private readonly GameRuntimeInfo _gameRTInfo = new GameRuntimeInfo();
        private CancellationTokenSource _cts;
        private Task _updateTask;

        public ExtSQLDynamicInfoSource()
        {
            _gameRTInfo.InfoChanged += _gameRTInfo_InfoChanged;
        }

/// <summary>
/// Сбрасывает текущие настройки запросов и задает файл настроек
/// </summary>
        public void Init4SQL(string fileName)
        {
            Trace.WriteLine("ExtSQL::Init4SQL(" + fileName + ")");
            // Existing connections are closed before switching. An empty name keeps the previous
            // file, so the next Reload loads that file again.
            DeinitSQL();
            if ( fileName != "" )
                _fileName = fileName;
        }

        private void _gameRTInfo_InfoChanged(object sender, DynamicInfoChangedEventArgs<DynamicInfo> e)
        {
            OnInfoChanged(e?.Info);
        }

        /// <summary>
        /// Загружает настройки запросов для БД
        /// </summary>
        private void InitSQL()
        {
            if ( _fileName == null || _fileName == "" )
                return;
            // The file is read outside the lock so that a slow load or a message box does not
            // block the update loop.
            var new_data = DataConnection.LoadConfig(_fileName);
            lock ( _sqlLock )
            {
                _sqlData = new_data;
            }
        }

        /// <summary>
        /// Удаляет настройки запросов для БД
        /// </summary>
        private void DeinitSQL()
        {
            lock ( _sqlLock )
            {
                if ( _sqlData != null )
                {
                    foreach ( var data in _sqlData )
                        data.Close();
                    _sqlData.Clear();
                    _sqlData = null;
                }
            }
        }

/// <summary>
/// Перечитывает информацию от БД
/// </summary>
        private void UpdateGameRuntimeInformation(bool bLoad = false)
        {
            // The whole pass runs under the lock so that DeinitSQL cannot close connections while
            // they are being queried.
            lock ( _sqlLock )
            {
                if ( _sqlData == null )
                    return;
                try
                {
                    // A copy is iterated because connections that finish or fail are removed from
                    // the list during the pass.
                    foreach ( var data in _sqlData.ToArray() )
                    {
                        if ( !data.Update(_gameRTInfo, !bLoad) )
                        {
                            data.Close();
                            _sqlData.Remove(data);
                        }
                    }
                }
                catch ( Exception ex )
                {
                    // One exception ends the pass for all remaining connections in this cycle. The
                    // loop keeps running and tries again after the timeout.
                    Trace.WriteLine("ExtSQL::UpdateGameRuntimeInformation Exception : " + ex.ToString());
                }
                // InfoLoaded fires even if an exception was thrown, so listeners are then expected
                // to read Infos.
                if ( bLoad )
                    OnInfoLoaded();
            }
        }

        private void UpdateTaskMethod(CancellationToken ct)
        {
            // The first pass is a load: changes are stored without per-value events, then one
            // InfoLoaded event is raised.
            Reload();
            while ( !ct.IsCancellationRequested )
            {
                UpdateGameRuntimeInformation();
                Thread.Sleep(s_updateTimeout);
            }
        }

        protected void OnInfoChanged(DynamicInfo info)
        {
            var handler = InfoChanged;
            if ( handler != null )
            {
                handler(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
            }
        }

        protected void OnInfoLoaded()
        {
            var handler = InfoLoaded;
            if ( handler != null )
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Текущий набор данных для выходного интерфейса
        /// </summary>
        public IReadOnlyList<DynamicInfo> Infos
        {
            get
            {
                // Updates hold _sqlLock too, so this read never overlaps a value write.
                lock ( _sqlLock )
                {
                    return _gameRTInfo.CreateDynamicInfo();
                }
            }
        }

        /// <summary>
        /// Событие выходного интерфейса - обновилась информация об игре
        /// </summary>
        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;

        /// <summary>
        /// Событие выходного интерфейса - загружена информация об игре
        /// </summary>
        public event EventHandler InfoLoaded;

        /// <summary>
        /// Загрузка настроек (если нужно) и чтение данных для запросов БД
        /// </summary>
        public void Reload()
        {
            // Settings are loaded only when none are present; after Init4SQL or after all
            // connections were dropped, the file is read again.
            if ( _sqlData == null )
                InitSQL();
            UpdateGameRuntimeInformation(bLoad: true);
        }

        /// <summary>
        /// Запуск фоновой задачи для перезагрузки данных об игре и сообщение об этом событием
        /// Задача вызывает Reload() перед циклом, после чего циклически вызывается UpdateGameRuntimeInformation(false)
        /// </summary>
        public void Start()
        {
            // Start is a no-op while a task exists, so Stop must be called before the loop can be
            // started again.
            if ( _updateTask != null )
                return;

            _cts = new CancellationTokenSource();
            _updateTask = Task.Factory.StartNew(() => UpdateTaskMethod(_cts.Token),
                                               _cts.Token,
                                               TaskCreationOptions.LongRunning,
                                               TaskScheduler.Default);
        }

        /// <summary>
        /// Остановка фоновой задачи для перезагрузки данных об игре
        /// </summary>
        public void Stop()
        {
            if ( _updateTask == null )
                return;

            _cts.Cancel();
            try
            {
                // Waits for the loop to see the cancellation, which can take up to one sleep
                // interval plus a full update pass.
                _updateTask.Wait();
            }
            catch ( AggregateException )
            {
            }
            finally
            {
                _cts = null;
                _updateTask = null;
            }
        }
    };
}
