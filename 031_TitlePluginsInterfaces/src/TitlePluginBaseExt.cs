using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using TitlePluginsInterfaces.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using TitlePluginsInterfaces.Events;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using TitlePluginsInterfaces.Helpers;
using System.Xml;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Базовый класс для внешних плагинов титров
    /// обеспечивает базовое выполнение задач внешнего плагина: старт/стоп анимации титров
    /// и передачу буферов-картинок по фифо-буферу
    /// </summary>
    /// <typeparam name="W">наследник TitleWindowBase<> класса обработки xaml-формы</typeparam>
    /// <typeparam name="S">Перечисляемый тип для наборов запускаемых раскадровок, состояний тайтла</typeparam>
    public abstract class TitlePluginBaseExt<W, S>: ITitlePluginExt, IXamlChecker, IAnimator, ITitlePluginWithLogger, IPathManager
        where W: TitleWindowBase<S>, new()
        where S: struct 
    {
        /// <summary>
        /// This is how long each animation thread waits for Start to release the first data load
        /// before it gives up.
        /// </summary>
        static protected readonly int s_dataBaseLoadTimeout = 8000;//мс
        static protected readonly int s_fifoInitializationTimeout = 5000;//мс
        static protected readonly int s_updateThreadAbortTimeout = 5000;//мс
        static protected readonly int s_animationThreadAbortTimeout = 5000;//мс
        /// <summary>
        /// This is how long Start waits for every animation thread to build its form and register
        /// its dispatcher.
        /// </summary>
        static readonly private int s_animationThreadStartingTimeout = 3000; //мс

        private ManualResetEvent _firstTimeDataUpdated = new ManualResetEvent(false);

        //This field can be null when tested in expression blend.
        //But when plugin runs it must be not null.(Controled by User of the plugin)
        /// <summary>
        /// Класс-менеджер фифо-буфера титрового плагина, через этот объект титровый
        /// плагин управляет игрой 
        /// </summary>
        protected IFifoPlayer _fifoPlayer;
        protected CountdownEvent _threadStartedCountDownEvent;

        /// <summary>
        /// Номер обрабатываемого атомарного кадра
        /// </summary>
        protected int _globalShot = 0;
        /// <summary>
        /// Объект ведения фифо-буфера с кадрами
        /// </summary>
        protected Fifo m_regionFifo;
        /// <summary>
        /// битовые карты, куда визуализируются формы, по одной битовой карте на поток обработки
        /// </summary>
        protected RenderTargetBitmap[] m_renderTargerBMPs;
        /// <summary>
        /// стек UserControls, содержащих визуальный интерфейс формы графики,
        /// по одной форме на поток обработки
        /// в каждой форме могут быть несколько раскадровок
        /// </summary>
        protected UserControl[] m_titleWndCtrls;
        /// <summary>
        /// Окна обработки xaml-файлов форм, в которых будут выполняться раскадровки по одной на поток обработки
        /// в каждом окне могут быть несколько раскадровок
        /// </summary>
        protected W[] _titleWnds = default(W[]);
        /// <summary>
        /// потоки, в которых будут проигрываться раскадровки обработки, по одному на поток обработки титровым плагином (необходимы, если плагин поддерживает многопоточную обработку)
        /// </summary>
        private Thread[] _animationThreads = null;
        /// <summary>
        /// Диспечерры обработки раскадровок в разных потоках   
        /// </summary>
        private Dispatcher[] _animationDispatchers = null;

        /// <summary>
        /// фифо-очереди для раскадровок 
        /// </summary>
        protected Queue<QueuedStoryboard<S>>[] _storyboardsQueues;

        /// <summary>
        /// состояния раскадровок
        /// </summary>
        protected StoryboardState<S>[] _sbStates;
        /// <summary>
        /// состояния раскадровок, обрабатываемых в различных потоках визуализации (необходимо, если плагин поддерживает многопоточную обработку)
        /// 
        /// </summary>
        protected StoryboardState<S>[][] _sbStatesForAnimationThread;
        
        private uint _sbTypesCount;

        /// <summary>
        /// флаг, что титровый плагин обрабатывает графику
        /// </summary>
        protected bool _bRunning = false;
        /// <summary>
        /// сигнализирует о необходимости выдачи сообщения, что фифо буфер заполнен
        /// </summary>
        protected bool _bShowFIFOStopBalloon;
        
        /// <summary>
        /// признаки конца вывода картинки для формы по потокам
        /// </summary>
        protected bool[] _isAFT = null;

        /// <summary>
        /// устанавливает количество возможных раскадровок
        /// конструктор обязан вызвать родителя!
        /// в наследнике в рутине конструктора следует устанавливать в массивы _storyboardsQueues и _sbStates новые унаследованные структуры 
        /// и после вызова родителя начинать выполнять очередь по методу PlayNextStoryboard. 
        /// При окончании последней запланированной раскадровки следует очищать структуру состояния соответсвенно.
        /// </summary>
        /// <param name="sbTypesCount"> кол-во возможных раскадровок</param>
        public TitlePluginBaseExt(uint sbTypesCount)
        {
            // There is one storyboard queue and one state slot for each storyboard type.
            // Subclasses fill _sbStates after this constructor.
            _storyboardsQueues = new Queue<QueuedStoryboard<S>>[sbTypesCount];
            for(int i = 0; i < sbTypesCount; i++)
            {
                _storyboardsQueues[i] = new Queue<QueuedStoryboard<S>>();    
            }
            _sbStates = new StoryboardState<S>[sbTypesCount];
            _sbTypesCount = sbTypesCount;
            
        }

        /// <summary>
        /// пул фифо-буферов, из которого плагин получает фифо-буфер кадров
        /// </summary>
        protected FifoPool _fifoPool;
        /// <summary>
        /// ядра обработки визуализации раскадровок
        ///
        /// </summary>
        protected int m_titleWndsCount = 2;

        protected ManualResetEvent m_animationStopEvent = new ManualResetEvent(false);
        private readonly object _fifoLock = new object();
        /// <summary>
        /// доступ к управляющему объекту фифо-буфером для обработки раскадровки 
        /// управляющий объект получается в виде параметра инициализации плагина (IFifoPlayer)
        /// </summary>
        protected IFifoPlayer FifoPlayer
        {
            get
            {
                return _fifoPlayer;
            }
            set
            {
                // The handlers are removed from the old player before the new one is set. This
                // keeps a player from being subscribed twice and stops events from a replaced
                // player.
                if (_fifoPlayer != null)
                {
                    _fifoPlayer.Paused -= _fifoPlayer_Paused;
                    _fifoPlayer.Unpaused -= _fifoPlayer_Unpaused;
                }
                _fifoPlayer = value;
                if (_fifoPlayer != null)
                {
                    _fifoPlayer.Paused += _fifoPlayer_Paused;
                    _fifoPlayer.Unpaused += _fifoPlayer_Unpaused;
                }
            }
        }

        private void _fifoPlayer_Unpaused(object sender, EventArgs e)
        {
            OnFifoPlayerUnpaused();
         
        }

        private void _fifoPlayer_Paused(object sender, TitleAnimationPausedEventArgs e)
        {
            OnFifoPlayerPaused();

        }

        /// <summary>
        /// Ширина кадра 
        /// </summary>
        protected uint _width = 720;
        /// <summary>
        /// Высота кадра
        /// </summary>
        protected uint _height = 576;
        /// <summary>
        /// разрядность пиксела в байтах (PBGRA-32)
        /// </summary>
        protected uint _bpps = 4;
        /// <summary>
        /// задает или возвращает размер фифо-буфера
        /// </summary>
        protected int _fifoSize = 25;

        /// <summary>
        /// события, получаемые извне ядром демонстратора, управляющие работой титрового плагина
        /// </summary>
        public event EventHandler<TitleAnimationErrorEventArgs> TitleAnimationError;
        public event EventHandler TitleAnimationStopped;
        public event EventHandler TitleAnimationStopping;
        public event EventHandler TitleAnimationRunning;
        public event EventHandler TitleAnimationRun;
        public event EventHandler TitleAnimationNeedTake;
        public event EventHandler<TitleAnimationFIFOStopEventArgs> TitleAnimationFIFOStop;

        /// <summary>
        /// Возвращает состояние, указывающее, будет ли использоваться плагином функция движения титров по экрану.  
        /// Если true ядро будет предоставлять синхронизирующие сигналы плагину с помощью метода Take()
        /// </summary>
        public abstract bool FullScreenTitle { get;}
        /// <summary>
        /// получает файл с контентом титрового плагина, формат файла различный, в зависимости от реализации плагина
        /// </summary>
        private string _xamlFile = string.Empty;
        /// <summary>
        /// свойство доступа к файлу с контентом титрового плагина
        /// </summary>
        public string XamlFile
        {
            get
            {
                return _xamlFile;
            }
            set
            {
                _xamlFile = value;
            }
        }
        /// <summary>
        /// свойство доступа к задаваемому извне пути к данным плагина
        /// </summary>
        protected string m_projectPath = string.Empty;
        /// <summary>
        /// свойство доступа к задаваемому извне пути к данным плагина
        /// </summary>
        public string ProjectPath
        {
            get
            {
                return m_projectPath;
            }
            set
            {
                m_projectPath = value;
            }
        }
        /// <summary>
        /// поддерживает ли плагин многопоточную визуализацию
        /// </summary>
        public abstract bool SupportedMultithreading
        {
            get;
        }
        /// <summary>
        /// Возвращает значение, указывающее, поддерживает ли плагин настройку титрового плагина при его работе
        /// </summary>
        public abstract bool SupportedRunTimeConfig { get; }

        private readonly object _abortLock = new object();

        /// <summary>
        /// запуск обновления данных для визуализации, получаемых извне
        /// </summary>
        protected abstract void StartDataUpdating();
        /// <summary>
        /// остановка обновления данных для визуализации, получаемых извне
        /// </summary>
        protected abstract void StopDataUpdating();

        /// <summary>
        /// поток обновления данных титрового плагина
        /// возможl обращение к интерфейсу UX из этого потока ТОЛЬКО с помощью диспетчера, полученного через 
        /// Dispatcher.CurrentDispatcher
        /// </summary>
        protected abstract void UpdateThread();
        /// <summary>
        /// поток обработки анимации визуализации титрового плагина
        /// Обращение к UX из этого потока затруднительно
        /// </summary>
        protected abstract void AnimationThread(int threadNum);
        /// <summary>
        /// Вызывается ядром после запуска обновления потоков обновления и анимации и установки flag-а
        /// m_animationStopEvent в начальное (bit == 0) состояние
        /// Рутина успевает выполняться при условии непревышения 3-секундного интервала ожидания старта визуализации
        /// </summary>
        protected abstract void StartInternal();
        /// <summary>
        /// Останавливает анимацию титрового плагина
        /// Вызывается системой до сигнала остановки потоков обработки
        /// </summary>
        /// <returns> true - состояние раскадровок головной формы в состоянии покоя,
        /// false - остальные"Idle"</returns>
        protected abstract bool StopInternal();
        /// <summary>
        /// прерывает выполнение титрового плагина
        /// вызывается после StopInternal и ожидания останова потоков выполнения визуализации и обновления данных плагина
        /// Рутина успевает выполняться при условии непревышения s_animationThreadAbortTimeout 
        /// </summary>
        protected abstract void AbortInternal();

        /// <summary>
        /// событие вызывается фифо-плеером, когда игра заняла весь фифо-буфер
        /// необходимо приостановить обновление формы до события OnFifoPlayerUnpaused
        /// </summary>
        protected abstract void OnFifoPlayerPaused();

        /// <summary>
        /// событие вызывается фифо-плеером, когда игра освободила место для заполнения фифо-буфера после 
        /// заполнения протоновыми кадрами
        /// необходимо возобновить обновление формы после этого события 
        /// </summary>
        protected abstract void OnFifoPlayerUnpaused();
        /// <summary>
        /// инициализирует титловую объектную форму, вызывает ее конструктор, объект формы устанавливается в
        /// поле _titleWnds массива, размер массива указывается параметром processorsNum при вызове Initialize
        /// работа с объектной формы осуществляется через массив m_titleWndCtrls, в котором указывается UserControl
        /// с содержимым xaml-формы. Размер формы определяется шириной и высотой этого UserControl (равно как скорость 
        /// его отображения). В этом методе необходимо проверить - задано ли имя файла с формой, путь файла с формой опредлен
        /// в m_projectPath. 
        /// </summary>
        protected virtual void InitializeTitleWndInternal(int wndNum)
        {
            // wndNum must be in [0, m_titleWndsCount).
            if (wndNum < 0 || wndNum >= m_titleWndsCount)
            {
                throw new IndexOutOfRangeException($"InitializeTitleWndInternal {nameof(wndNum)} out of range ({wndNum})");
            }
            // The storyboard type count is passed on, so the window can size its own per-type
            // state to match this plugin.
            _titleWnds[wndNum] = new W();
            _titleWnds[wndNum].SetSbTypesCounts(_sbTypesCount);
            if (_titleWnds[wndNum] == null)
            {
                throw new OutOfMemoryException("InitializeTitleWndInternal Unable to allocate title window");
            }
            _titleWnds[wndNum].SetLogger(_logger);            
                
            string fullPath = GetFullPath(_xamlFile);
            if(string.IsNullOrEmpty(fullPath))
            {
                throw new InvalidOperationException("InitializeTitleWndInternal XAML file is empty");
            }
            _titleWnds[wndNum].LoadXaml(fullPath);
            _titleWnds[wndNum].GetUserControl(out m_titleWndCtrls[wndNum]);
            if(m_titleWndCtrls[wndNum] == null)
            {
                throw new NullReferenceException("InitializeTitleWndInternal Unable to initialize title window.");
            }
                
        }
        /// <summary>
        /// 
        /// вызывается при деинициализации плагина после эвакуации пула фифо-буферов-картинок
        /// </summary>
        protected virtual void DeinitializeInternal()
        {
            _titleWnds = null;
        }


        /// <summary>
        /// этот метод должен корректно работать из потока обработки анимации титров INDIVIDUALLY для каждого
        /// экземпляра раскадровки
        /// </summary>
        protected virtual void DeinitializeTitleWndInternal(int titleWndNum)
        {
            _titleWnds[titleWndNum] = default(W);
        }


        /// <summary>
        /// 
        /// выдача титрового кадра заполненного графикой на фифо-буфер проигрывателя
        /// запрашивается ядром подсистемы флэш-генерации кадров - не является методом, рекомендуемым к переопределению
        /// 
        /// !!!! SYNC FUNCTION !!!!!
        /// </summary>
        protected virtual void TakeInternal()
        {
        }

        /// <summary>
        /// инициализирует внутренние структуры плагина
        /// </summary>
        protected virtual void InitializeInternal(int processorsNum, int fifoSize)
        {
            _titleWnds = new W[processorsNum];
        }

        /// <summary>
        /// выдает панель инструментов для конфигурации плагина
        /// панель инструментов создается по значению свойства PluginConfig
        /// </summary>
        public abstract void ShowConfigDialog(Window owner, out bool bOk);

        /// <summary>
        /// выдает панель настройки титрового плагина во время его работы
        /// </summary>
        public abstract void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk);

        /// <summary>
        /// нужна для проверки на слог xaml-сорса титрового плагина
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="elements"></param>
        /// <param name="state"></param>
        public void CheckXAML(string fileName, List<AbsentElementDesc> elements, out PluginState state)
        {
            // The state starts as Error, so it still reads as Error if the check throws.
            state = PluginState.Error;

            if (elements == null)
            {
                throw new ArgumentNullException();
            }
            W wnd = new W();
            wnd.CheckXaml(fileName,  elements, out state);
        }


        private void AnimationThreadStart(int threadNum)
        {
            try
            {
                InitializeTitleWnd(threadNum);
                _animationDispatchers[threadNum] = Dispatcher.CurrentDispatcher;
                _threadStartedCountDownEvent.Signal();
                // The window is built and the thread is counted as started before this wait. That
                // lets Start go on to reset the fifo and start data updating while these threads
                // block here.
                if(!_firstTimeDataUpdated.WaitOne(s_dataBaseLoadTimeout))
                {
                    throw new TimeoutException("Unable to load data.");
                }
                // The animation body is queued before Dispatcher.Run. It then runs on this
                // thread's message loop, which goes on until Abort calls BeginInvokeShutdown.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => { AnimationThread(threadNum); }));
                Dispatcher.Run();
                // Once the dispatcher is shut down, this thread releases its own form and bitmap.
                DeinitializeTitleWnd(threadNum);
            }
            catch (Exception ex)
            {
                // Any failure in starting or running still releases this thread's window before
                // the error is reported. DeinitializeTitleWnd can run while the window is only
                // half built, because it checks for null before clearing the bitmap.
                DeinitializeTitleWnd(threadNum);
                RaiseTitleAnimationError(ex);
                _logger?.LogException(ex);
            }
        }

        private void InitializeFifo()
        {
            lock (_fifoLock)
            {
                // Only the first window to reach here takes a fifo. Every window has the size of
                // the same form, so later threads skip this step. PulseAll wakes Start, which is
                // waiting in WaitForFifoInitialization.
                if (_fifoPool != null && m_regionFifo == null)
                {
                    _fifoPool.GetFifo(_width, _height, _fifoSize, out m_regionFifo);
                    if (FifoPlayer != null)
                    {
                        FifoPlayer.SetFifo(m_regionFifo);
                    }
                    Monitor.PulseAll(_fifoLock);
                }
            }
        }

        private void DeinitializeFifo()
        {
            lock(_fifoLock)
            {
                _fifoPool?.ReleaseFifo(m_regionFifo);
                m_regionFifo = null;
                IFifoPlayer player = FifoPlayer;
                player?.SetFifo(null);
            }
        }

        private void SetFifoPool(FifoPool fifoPool)
        {
            lock(_fifoLock)
            {
                _fifoPool = fifoPool;
            }
        }
        private void ReadTitleWindowSize(int wndNum)
        {
            // The UserControl's Width and Height are cast straight to uint. A form left at auto
            // size has a NaN size, so it must give an explicit size.
            _width = (uint)m_titleWndCtrls[wndNum].Width;
            _height = (uint)m_titleWndCtrls[wndNum].Height;
        }
        private void InitializeTitleWnd(int wndNum)
        {
            // Order matters here. The form must be loaded before its size is read, and the size
            // must be known before a fifo of that size is requested and the bitmap is made.
            InitializeTitleWndInternal(wndNum);
            ReadTitleWindowSize(wndNum);
            InitializeFifo();
            m_titleWndCtrls[wndNum].Arrange(new Rect(0, 0, _width, _height));
            m_titleWndCtrls[wndNum].UpdateLayout();
            // Each thread gets its own bitmap at 96 DPI, so one pixel in the form maps to one
            // pixel in the frame. A 720×576 form, for example, gives 720×576 Pbgra32 pixels, which
            // is 720*576*4 = 1,658,880 bytes.
            m_renderTargerBMPs[wndNum] = new RenderTargetBitmap((int)_width, (int)_height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
        }

        private void DeinitializeTitleWnd(int wndNum)
        {
            m_titleWndCtrls[wndNum] = null;
            DeinitializeTitleWndInternal(wndNum);
            if (m_renderTargerBMPs[wndNum] != null)
            {
                m_renderTargerBMPs[wndNum].Clear();
                m_renderTargerBMPs[wndNum] = null;
            }
        }

        protected void StartUpdate()
        {
            // Only one update thread runs at a time; a second call has no effect.
            if (_updateThread != null)
            {
                return;
            }
            _updateThreadStopEvent.Reset();
            _updateThread = new Thread(() => { UpdateThread(); });
            _updateThread.Name = "'" + Name + "' UpdateThread";
            _updateThread.Start();
        }

        protected ManualResetEvent _updateThreadStopEvent = new ManualResetEvent(false);
        protected void StopUpdate()
        {
            if (_updateThread == null)
            {
                return;
            }
            _updateThreadStopEvent.Set();
            // If the update thread does not end within s_updateThreadAbortTimeout after the stop
            // event, it is aborted.
            if (_updateThread != null && !_updateThread.Join(s_updateThreadAbortTimeout))
            {
                _updateThread.Abort();
            }
            _updateThread = null;
        }

        public string GetFullPath(string filePath)
        {
            // If either the file name or the project path is missing, the result is an empty
            // string. Callers treat an empty result as "no file".
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(m_projectPath))
            {
                return string.Empty;
            }
            // A rooted path is returned as it stands, and ProjectPath is ignored.
            if (Path.IsPathRooted(filePath))
            {
                return filePath;
            }
            // Forward slashes are turned into the platform separator before the paths are joined.
            // For example, "forms/a.xaml" under "C:\proj" gives "C:\proj\forms\a.xaml".
            return System.IO.Path.Combine(m_projectPath, filePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar));
        }

        public string GetProjectPath()
        {
            return m_projectPath;
        }
        #region Splitting
        protected Thread _updateThread = null;

        /// <summary>
        /// получает признак, что форма закончила формирование страницы, для всех потоков визуализации ее анимации (плагин может содержать в себе 
        /// несколько потоков визуализации, у каждого свое состояние этого признака)
        /// </summary>
        /// <returns>возвращает true, когда по всем потокам визуализации форма закончила формирование страницы</returns>
        protected bool IsAnimationFinishedByAllThreads()
        {
            // This is true only when every rendering thread has finished its page. An empty array
            // also gives true.
            return !_isAFT.Contains(false);
        }   
       /// <summary>
       /// очищает признаки того, что формы закончили формирование страницы по всем потокам визуализации
       /// </summary>
        protected void ResetAFT()
        {
            for (int i = 0; i < _isAFT.Length; i++)
            {
                _isAFT[i] = false;
            }
        }

        /// <summary>
        /// формирует относительный путь между двумя полными путями
        /// </summary>
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath))
            {
                return toPath;
            }
            if (string.IsNullOrEmpty(toPath))
            {
                throw new ArgumentNullException("toPath");
            }
            // A separator is added to the end of fromPath so the Uri treats it as a folder.
            // Without it the last folder would be dropped from the relative result.
            Uri fromUri = new Uri(fromPath + Path.DirectorySeparatorChar);
            Uri toUri = new Uri(toPath);
            // Only spaces are unescaped. Other characters that were percent-encoded stay encoded.
            return fromUri.MakeRelativeUri(toUri).ToString().Replace("%20", " ");
        }

        protected void RaiseTitleAnimationError(object errObj)
        {
            TitleAnimationError?.Invoke(this, new TitleAnimationErrorEventArgs(errObj));
        }

        protected void RaiseTitleAnimationStopped()
        {
            TitleAnimationStopped?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationStopping()
        {
            TitleAnimationStopping?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationRunning()
        {
            TitleAnimationRunning?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationRun()
        {
            TitleAnimationRun?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationNeedTake()
        {
            TitleAnimationNeedTake?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseTitleAnimationFIFOStop(bool reset, int rest_frames)
        {
            TitleAnimationFIFOStop?.Invoke(this, new TitleAnimationFIFOStopEventArgs(reset, rest_frames));
        }

     

        /// <summary>
        /// получает следующий кадр из фифо-буфера
        /// выводит глобальный счет кадров и буфер
        /// Параметры:  out int globalShot - глобальный номер кадра (счетчик),out byte[] buffer - буфер
        /// </summary>
        protected void NextBuffer(out int globalShot, out byte[] buffer, int rest_frames)
        {
            // The fifo object itself is the lock, so threads that request buffers get frame
            // numbers one at a time. With two threads, for example, they get 1 and 2, never the
            // same number twice.
            lock (m_regionFifo)
            {
                buffer = null;
                do
                {
                    m_regionFifo.GetFreeBuffer(out buffer);
                    if (buffer == null)
                    {
                        // The full-queue notice is raised once per time the flag is set. Clearing
                        // it here stops repeated notices while this loop keeps waiting for a free
                        // buffer.
                        if (_bShowFIFOStopBalloon)
                        {
                            _bShowFIFOStopBalloon = false;
                            RaiseTitleAnimationFIFOStop(false, rest_frames);
                        }

                        // This blocks until a buffer is freed (index 0) or the animation is
                        // stopped (index 1). On stop the loop ends with buffer still null, yet the
                        // frame counter is still increased below.
                        if (WaitHandle.WaitAny(_waitHandles) != 0)
                        {
                            break;
                        }
                    }
                }
                while (buffer == null);
                
                _globalShot++;
                globalShot = _globalShot;
            }
        }

        #endregion

        #region ITitlePlugin Members



        public void Initialize(int processorsNum, int fifoSize, FifoPool fifoPool)
        {
            if (processorsNum <= 0)
            {
                throw new IndexOutOfRangeException("processorsNum must be above 0.");
            }
            if (fifoSize <= 0)
            {
                throw new IndexOutOfRangeException("Fifo size must be above 0.");
            }
            if (fifoPool == null)
            {
                throw new ArgumentNullException("fifoPool");
            }
            m_titleWndsCount = processorsNum;
            _fifoSize = fifoSize;
            
            // These per-thread arrays are sized by processorsNum and must exist before ResetAFT,
            // which walks _isAFT.
            InitializeFieldsForThread(processorsNum);
            
            ResetAFT();

            SetFifoPool(fifoPool);
            InitializeInternal(processorsNum, fifoSize);
            _bInitialized = true;
        }

        private void InitializeFieldsForThread(int processorsNum)
        {
            m_renderTargerBMPs = new RenderTargetBitmap[processorsNum];
            m_titleWndCtrls = new UserControl[processorsNum];
            _animationThreads = new Thread[processorsNum];
            _animationDispatchers = new Dispatcher[processorsNum];
            _isAFT = new Boolean[processorsNum];
            _sbStatesForAnimationThread = new StoryboardState<S>[processorsNum][];
            for (int i = 0; i< processorsNum; i++)
            {
                _sbStatesForAnimationThread[i] = new StoryboardState<S>[_sbTypesCount];
                for (int j = 0; j < _sbTypesCount; j++)
                {
                    _sbStatesForAnimationThread[i][j] = new StoryboardState<S>();
                }
            }

        }

        private bool _bInitialized = false;
        public void Deinitialize()
        {
            // Abort must come first: the threads are stopped before the windows and the fifo are
            // released under them.
            Abort();
            DeinitializeInternal();
            // The fifo goes back to the pool under _fifoLock. The player is also cleared, but by
            // this point Abort has already set FifoPlayer to null.
            DeinitializeFifo();
            m_regionFifo = null;
            _animationDispatchers = null;
            _animationThreads = null;
            m_titleWndCtrls = null;
            m_renderTargerBMPs = null;
            _sbStatesForAnimationThread = null;
            _bInitialized = false;
        }

        private WaitHandle[] _waitHandles;
        public void Start(IFifoPlayer fifoPlayer)
        {
            if(fifoPlayer == null)
            {
                throw new ArgumentNullException("fifoPlayer");
            }
            FifoPlayer = fifoPlayer;
            lock (_fifoLock)
            {
                if (m_regionFifo != null)
                {
                    FifoPlayer.SetFifo(m_regionFifo);
                }
            }
            try
            {
                // The countdown starts at one per rendering window, and each animation thread
                // signals it once its dispatcher is stored. It is disposed when this block ends,
                // so threads that signal after a timeout would touch a disposed event.
                using (_threadStartedCountDownEvent = new CountdownEvent(m_titleWndsCount))
                {
                    _firstTimeDataUpdated.Reset();

                    m_animationStopEvent.Reset();
                    _bRunning = true;
                    for (int i = 0; i < m_titleWndsCount; i++)
                    {
                        // A thread slot that is still set from an earlier Start is reused, not
                        // started again. Only Abort clears the slots.
                        if (_animationThreads[i] == null)
                        {
                            int threadNum = i;
                            _animationThreads[i] = new Thread(() => { AnimationThreadStart(threadNum); });
                            _animationThreads[i].Name = string.Format("'{0}' AnimationThread #{1}", Name ,i + 1);
                            // WPF UserControls and RenderTargetBitmap need an STA thread. Each
                            // thread owns the form it builds and its dispatcher.
                            _animationThreads[i].SetApartmentState(ApartmentState.STA);
                            _animationThreads[i].Start();
                        }
                    }
                    WaitForFifoInitialization();
                    WaitForAnimationThreadStarted(_threadStartedCountDownEvent);
                    _globalShot = 0;

                    
                    // Restarts the queue at frame 0 so that frame numbers from a previous run are
                    // not carried over. It runs only after the wait for the fifo has passed,
                    // because m_regionFifo is null until the first animation thread has read its
                    // form size and taken a fifo from the pool.
                    m_regionFifo.Reset(_globalShot);
                    StartDataUpdating();

                    StartInternal();
                    // These wait handles are set only here. NextBuffer relies on their order:
                    // index 0, a free buffer, retries the fetch; any other index, the stop event,
                    // leaves the loop. NextBuffer must not run before Start reaches this line.
                    _waitHandles = new WaitHandle[] { m_regionFifo.HasFreeEvent, m_animationStopEvent};
                 }
            }
            finally
            {
                // This is set in finally so animation threads never wait out the full
                // s_dataBaseLoadTimeout. Whether Start succeeds or throws, each thread waiting in
                // AnimationThreadStart is released and goes on to run its storyboards or to fail.
                _firstTimeDataUpdated.Set();
            }

        }

        private void WaitForFifoInitialization()
        {
            lock (_fifoLock)
            {
                while (m_regionFifo == null)
                {
                    // Monitor.Wait releases _fifoLock while it waits, so InitializeFifo can take
                    // the lock and pulse. The while loop checks the fifo again after each wake.
                    if (!Monitor.Wait(_fifoLock, s_fifoInitializationTimeout))
                    {
                        throw new TimeoutException("Unable to get region fifo from fifo pool");
                    }
                }
            }
        }

        private void WaitForAnimationThreadStarted(CountdownEvent cde)
        {
            if(!_threadStartedCountDownEvent.Wait(s_animationThreadStartingTimeout))
            {
                throw new TimeoutException("Unable to start animation threads");
            }
        }

        public void Take()
        {
            TakeInternal();
        }

        public bool Stop()
        {
            return StopInternal();
        }


        public void Abort()
        {
            // The lock keeps Abort calls from Deinitialize and from other threads apart. The stop
            // event is set before the dispatchers are shut down, so that any thread blocked in
            // NextBuffer wakes and leaves.
            lock (_abortLock)
            {
                StopDataUpdating();
                AbortInternal();
                _bRunning = false;
                m_animationStopEvent.Set();

                if (_animationDispatchers != null)
                {
                    for (int i = 0; i < m_titleWndsCount; i++)
                    {
                        // Shutdown is queued at Normal priority. Work already queued at higher
                        // priority still runs before the loop exits.
                        _animationDispatchers[i]?.BeginInvokeShutdown(DispatcherPriority.Normal);
                        _animationDispatchers[i] = null;
                        // Abort can be called from inside an animation thread. Joining itself
                        // would deadlock, so that thread is skipped.
                        if (Thread.CurrentThread != _animationThreads[i])
                        {
                            _animationThreads?[i]?.Join();
                        }
                        _animationThreads[i] = null;
                    }
                }
                // Setting this to null unhooks the Paused and Unpaused handlers, so a player kept
                // from this run does not call into this plugin.
                FifoPlayer = null;
            }
        }

        public void GetXamlFile(out string fileName)
        {
            fileName = GetFullPath(_xamlFile);
        }

        /// <summary>
        /// Сохраняет в XmlElement все настройки заднего фона.
        /// </summary>
        public virtual void Save(XmlElement pluginElement)
        {
        }
        
        /// <summary>
        /// Загружает из XmlElement настройки заднего фона
        /// Передаётся элемент с именем "Plugin". 
        /// Свойству Name соответствует "Name"
        /// Свойству XamlFile соответствует "XamlFile"
        /// Свойству BackFile соответствует "BackFile"
        /// </summary>
        public virtual void Load(XmlElement pluginElement)
        {
        }
        /// <summary>
        /// задает полное имя для всех путей данных плагина
        /// </summary>
        /// <param name="projPath"></param>
        public virtual void SetCurrentProjectPath(string projPath)
        {
            m_projectPath = projPath;
        }

        
        public void CheckXAML(List<AbsentElementDesc> elements, out PluginState state)
        {
            string fileName = GetFullPath(_xamlFile);
            CheckXAML(fileName, elements, out state);

        }


        public abstract string Name
        {
            get;
        }

        public abstract string Description
        {
            get;
        }
        #endregion

        protected ILogger _logger = null;

        #region ITitlePluginWithLogger Members

        //В случае если в плагине необходим лог,
        //сам плагин должен запоминать экземпляр ILogger.
        public virtual void SetLogger(ILogger logger)
        {
            _logger = logger;
        }

        #endregion
    }
}
