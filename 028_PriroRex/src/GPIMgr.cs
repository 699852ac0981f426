using System;
using System.Threading;
using CalroZo;

namespace PriroRex
{
	/// <summary>
	/// Класс для работы с SLPGIMgr СОМ объектом
	/// </summary>
	public class GPIMgr
	{
		public delegate void StartClickedHandler();
		public delegate void StopClickedHandler();

		public event StartClickedHandler StartClicked;
		private void OnStartClicked()
		{
			if(StartClicked != null)
				StartClicked();
		}
		public event StopClickedHandler StopClicked;
		private void OnStopClicked()
		{
			if(StopClicked != null)
				StopClicked();
		}

		/// <summary>
		/// Основной объект для взаимодействия с gpi
		/// </summary>
		private SLGPIMgr _gpiMgr = null;
		public SLGPIMgr GpiMgr
		{
			get { return _gpiMgr; }
		}
		
		/// <summary>
		/// Хранилище настроек приложения
		/// </summary>
		private Settings _settings = null;

		/// <summary>
		/// Выполнение действий с gpi-входами
		/// </summary>
		private Thread _gpiThread = null;
		/// <summary>
		/// Признак необходимости аварийного завершения _gpiThread
		/// </summary>
		private ManualResetEvent _timeUpdateThreadStopEvent = new ManualResetEvent(false);

		private bool _bInitialized = false;
		public bool Initialized
		{
			get { return _bInitialized; }
		}

		/// <summary>
		/// Tries to create the COM object. If that fails, Initialized stays false and Start does
		/// nothing.
		/// </summary>
		public GPIMgr(Settings settings)
		{
			_settings = settings;
			InitGPI();
		}

		public void Start()
		{
			if(!_bInitialized)
				return;
			if(_gpiThread != null)
				return;
			// Resets the stop event so that a previous Stop does not end the new thread at once.
			_timeUpdateThreadStopEvent.Reset();
			_gpiThread = new Thread(GPIThreadStart);
			_gpiThread.Start(this);
		}
		
		/// <summary>
		/// Остановка потока по установке события _timeUpdateThreadStopEvent
		/// </summary>
		public void Stop()
		{
			// Waits up to Helper.AbortThreadTimeout for the loop to exit, then aborts the thread.
			_timeUpdateThreadStopEvent.Set();
			if(_gpiThread != null && !_gpiThread.Join(Helper.AbortThreadTimeout))
				_gpiThread.Abort();
			_gpiThread = null;
		}
		
		/// <summary>
		/// Внутренняя остановка потока - вызывается из потока
		/// </summary>
		private void InternalStop()
		{
			_timeUpdateThreadStopEvent.Set();
			_gpiThread = null;
		}
		
		private void InitGPI()
		{
			if(_gpiMgr == null)
			{
				try
				{
					// Получение Com-объекта
					_gpiMgr = new SLGPIMgr();	// CLSID 01C24032-4ABD-4750-9507-C248814E6759
					_bInitialized = true;	// если дошли до сюда - не произошло никаких исключений
				}
				catch (Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Создание gpi-заготовки для событий Старт/Стоп
		/// </summary>
		private void InitGPIEvents(out ISLInputGPI startGPI, out ISLInputGPI stopGPI)
		{
			startGPI = null;
			stopGPI = null;
			if(_gpiMgr != null)
			{
				if(!string.IsNullOrEmpty(_settings.StartGPIDesc.Name))
				{
					try
					{
						object gpi;
						_gpiMgr.CreateGPIByName(_settings.StartGPIDesc.Name, out gpi);
						startGPI = gpi as ISLInputGPI;
					}
					catch{}
				}
				if(!string.IsNullOrEmpty(_settings.StopGPIDesc.Name))
				{
					try
					{
						object gpi;
						_gpiMgr.CreateGPIByName(_settings.StopGPIDesc.Name, out gpi);
						stopGPI = gpi as ISLInputGPI;
					}
					catch{}
				}
			}
		}
		
		private void GPIThread()
		{
			ISLInputGPI startGPI = null;
			ISLInputGPI stopGPI = null;
			int nStartUp = -1, nStopUp = -1;
			// Runs on the polling thread. An input that has no name or fails to be created stays
			// null and is skipped.
			InitGPIEvents(out startGPI, out stopGPI);

			// Polls every 500 ms. OnUp 1 watches the up counter; any other value watches the down
			// counter. The first reading becomes the baseline. Each change then raises one
			// event, however far the count moved: baseline 4 and a reading of 6 raise one
			// StartClicked, and the baseline becomes 6. Events fire on this thread, not the UI
			// thread.
			do
			{			
				int nCounters;
				if(startGPI != null)
				{
					int up, down;
					startGPI.GetStats(out up, out down, out nCounters);
					if(_settings.StartGPIDesc.OnUp == 1)
					{
						if(nStartUp == -1)
							nStartUp = up;
						if(up != nStartUp)
						{
							OnStartClicked();
							nStartUp = up;
						}
					}
					else
					{
						if(nStartUp == -1)
							nStartUp = down;
						if(down != nStartUp)
						{
							OnStartClicked();
							nStartUp = down;
						}
					}
				}
				if(stopGPI != null)
				{
					int up, down;
					stopGPI.GetStats(out up, out down, out nCounters);
					if(_settings.StopGPIDesc.OnUp == 1)
					{
						if(nStopUp == -1)
							nStopUp = up;
						if(up != nStopUp)
						{
							OnStopClicked();
							nStopUp = up;
						}
					}
					else
					{
						if(nStopUp == -1)
							nStopUp = down;
						if(down != nStopUp)
						{
							OnStopClicked();
							nStopUp = down;
						}
					}
				}
			}
			while(!_timeUpdateThreadStopEvent.WaitOne(500));
		}
		
		/// <summary>
		/// The ThreadAbortException caused by Stop is swallowed. Any other failure clears
		/// _gpiThread, so Start can create a new thread.
		/// </summary>
		private static void GPIThreadStart(object obj)
		{
			GPIMgr gpiMgr = obj as GPIMgr;
			try
			{
				if(gpiMgr != null)
					gpiMgr.GPIThread();
			}
			catch(ThreadAbortException)
			{
			}
			catch
			{
				gpiMgr.InternalStop();
			}
		}
		
	}
}
