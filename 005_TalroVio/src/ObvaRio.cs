/*
 * Drives a scoreboard title overlay that renders animation frames into shared buffers and plays
 * storyboards in response to game-state changes. Storyboards run on two layers: a simple layer
 * (appearance, idle loop, disappearance) and a higher-priority layer (set point, match point,
 * timeouts, challenge system), each with its own queue and an active state in _sbStates. GUI-side
 * calls such as StartInternal, StopInternal and SetState enqueue storyboards. AnimationThread
 * dequeues them under _nextLock, advances frame counters, renders the per-thread window and hands
 * the pixel buffer to m_regionFifo with a global shot number. Data from the table manager and the
 * dynamic info sources is pushed into every title window as XAML parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows;

using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Helpers;
using TitlePluginsInterfaces.Interfaces;
using TitlePluginsInterfaces.DynamicInfoSources;

using TablesManagerNS;
using SOLVOVEXWindow;
using TalroVio.ViewModels;

namespace TalroVio
{
	[IsTitlePlugin]
	public class ObvaRio: TitlePluginBase, ICloneable, IXamlChecker, IGameStateController, ITimerUser
	{
		public static readonly int s_defaultFifoSize = 4;
		public static readonly int s_minFifoSize = 4;

		/// <summary>
		/// Number of storyboard layers; the two index constants below give the simple layer 0 and
		/// the last layer 1.
		/// </summary>
		public const int s_sbTypesCount = 2;
		// The index of array item for last by priority storyboards (e.g. set point, timeout, challenge system)
		private static readonly int s_lastSbIndex = s_sbTypesCount - 1;
		// The index of array item for simple storyboards (e.g. idle, appearance, disappearance)
		private static readonly int s_simpleSbIndex = s_sbTypesCount - 2;
		/// <summary>
		/// Text values pushed to the windows for the feeding flags: s_one marks the team that feeds
		/// and s_zero clears the marker.
		/// </summary>
		private static readonly string s_zero = "0";
		private static readonly string s_one = "1";

		private readonly ITextBlockDependencyLoader _txtBlockDepndencyLoader;
		private readonly StandartXamlParamsSource _paramsSource;

		// Lock for sync from GUI and from TitleAnimationThread
		private readonly object _nextLock = new object();

		private readonly object _slSportPlayerInfoLock = new object();

		// Framework for storyboards queue 
		private Queue<QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes>>[] _storyboardsQueues = new Queue<QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes>>[2] { new Queue<QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes>>(), new Queue<QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes>>() };
		/// <summary>
		/// Active storyboard per layer, shared by the GUI and animation threads and guarded by
		/// _nextLock; a null entry means the layer has nothing playing.
		/// </summary>
		private StoryboardState[] _sbStates = new StoryboardState[s_sbTypesCount];
		// || Framework for storyboards queue 

		// This Plugin use own TablesManagerNS.TablesManager
		private readonly TablesManager _tableManager = new TablesManager();

		// Animations will be displayed in this wnd/wnds
		private SOLVOVEXWindow.SOLVOVEXWindow[] _titleWnds = new SOLVOVEXWindow.SOLVOVEXWindow[2];

		/// <summary>
		/// One private copy of the layer states per animation thread, indexed by thread number.
		/// Each thread gets its frame values copied in under the lock, so rendering can run outside
		/// it without touching _sbStates.
		/// </summary>
		private StoryboardState[][] _sbStatesForAnimationThread;
		private bool _bStarted;

		private readonly DynamiInfoUpdater _dynInfoUpdater;
		private readonly DynamicInfoLoader _dynInfoLoader;
		private readonly object _dynInfoLock = new object();
		private DynamicInfoSourceManager _dynInfoSrcMgr;
		private SLVHLInfoDynamicInfoSource.VHLInfoDynamicInfoSource _vhlInfoSrc;
		private TableManagerDynamicInfoSource.TableManagerDynamicInfoSource _tableMgrInfoSrc;

		private PluginConfigViewModel _viewModel;
		/// <summary>
		/// Assigning through this property, not the field, also copies the XAML file and database
		/// address into the legacy fields that the window and table manager read.
		/// </summary>
		private PluginConfigViewModel ViewModel
		{
			get { return _viewModel; }
			set
			{
				_viewModel = value;
				SetLegacyParamsFromViewModel();
			}
		}

		private object _sportTime;
		/// <summary>
		/// Holds the timer object received through SetTimerObject and forwards it to the VHL info
		/// source if that source already exists; InitializeDynamicSources passes the stored value
		/// on when it creates the source later, so either order of calls works.
		/// </summary>
		private object SportTime
		{
			get { return _sportTime; }
			set
			{
				_sportTime = value;
				_vhlInfoSrc?.SetVHLInfoObject(_sportTime);
			}
		}

		private readonly object _stateLock = new object();
		private readonly GameState _gameState = new GameState(); 
		/// <summary>
		/// Gate for SetState: set true by StartDataUpdating and false by StopInternal, so
		/// game-state changes are ignored outside a data-updating session.
		/// </summary>
		private bool _bCanChangeState = false;

		public ObvaRio()
		{
			_paramsSource = new StandartXamlParamsSource(_tableManager, this);
			_viewModel = new PluginConfigViewModel(this);
			_txtBlockDepndencyLoader = new RegexDepndencyLoader();
			_dynInfoLoader = new DynamicInfoLoader();
			_dynInfoUpdater = new DynamiInfoUpdater(this);
		}

		public override string Description
		{
			get { return "This plug-in shows SOLVOVEX title"; }
		}

		public override bool FullScreenTitle
		{
			get { return false; }
		}

		public override bool SupportedMultithreading
		{
			get { return true; }
		}

		public override bool SupportedRunTimeConfig
		{
			get { return false; }
		}

		public override string Name
		{
			get { return "SOLVOVEX title plug-in"; }
		}

		protected override void AbortInternal()
		{
			_bStarted = false;
		}

		/// <summary>
		/// Creates title window titleWndNum, loads the configured XAML into it and stores its user
		/// control in m_titleWndCtrls, which AnimationThread later renders; throws if the index is
		/// outside m_titleWndsCount, no XAML file is set, or no control is produced.
		/// </summary>
		protected override void InitializeTitleWndInternal(int titleWndNum)
		{
			if (titleWndNum < 0 || titleWndNum >= m_titleWndsCount)
				throw new IndexOutOfRangeException($"ObvaRio::InitializeTitleWndInternal titleWndNum out of range ({titleWndNum})");

			_titleWnds[titleWndNum] = new SOLVOVEXWindow.SOLVOVEXWindow();
			if (_titleWnds[titleWndNum] == null)
				throw new OutOfMemoryException("ObvaRio::InitializeTitleWndInternal Unable to allocate title window");
			_titleWnds[titleWndNum].SetLogger(_logger);

			string xamlFullPath = GetFullPath(_xamlFile);
			if (String.IsNullOrEmpty(xamlFullPath))
				throw new InvalidOperationException("ObvaRio::InitializeTitleWndInternal Xaml file isn't selected");

			_titleWnds[titleWndNum].LoadXaml(xamlFullPath);
			_titleWnds[titleWndNum].GetUserControl(out m_titleWndCtrls[titleWndNum]);
			if (m_titleWndCtrls[titleWndNum] == null)
				throw new NullReferenceException("ObvaRio::InitializeTitleWndInternal Unable to initialize title window in team members info plug-in.");
			_fifoSize = ViewModel.FifoSize;
		}

		protected override void DeinitializeTitleWndInternal(int titleWndNum)
		{
			_titleWnds[titleWndNum] = null;
		}

		protected override void InitializeInternal(int processorsNum, int fifoSize)
		{
			// Arrays are sized by processorsNum, since AnimationThread indexes both the windows
			// and the per-thread state arrays by its thread number.
			_titleWnds = new SOLVOVEXWindow.SOLVOVEXWindow[processorsNum];
			_sbStatesForAnimationThread = new StoryboardState[processorsNum][];
			for (int i = 0; i < processorsNum; i++)
			{
				_sbStatesForAnimationThread[i] = new StoryboardState[s_sbTypesCount];
				for (int j = 0; j < s_sbTypesCount; j++)
					_sbStatesForAnimationThread[i][j] = new StoryboardState();
			}
		}

		protected override void DeinitializeInternal()
		{
			_titleWnds = null;
			_sbStatesForAnimationThread = null;
		}

		protected override void StartDataUpdating()
		{
			// Clears only the priority layer and its queue; the simple layer is reset later by
			// StartInternal.
			_sbStates[s_lastSbIndex] = null;
			_storyboardsQueues[s_lastSbIndex].Clear();

			// A fresh session starts from the reset game state and accepts state changes again
			// after a previous StopInternal blocked them.
			_gameState.Reset();
			_bCanChangeState = true;

			_tableManager.CreateDatabaseMgr();
			LoadDataBase();

			InitializeDynamicSources();

			// Runs last, after the database and dynamic sources are set up, and binds text-block
			// dependencies in all windows to the table manager's GameInfoDict.
			_txtBlockDepndencyLoader.LoadDependencies(_titleWnds, _tableManager.GameInfoDict);
		}

		protected override void StopDataUpdating()
		{
			// Exceptions from stopping the update and freeing the database are swallowed so that
			// the dynamic sources below are still torn down.
			try
			{
				base.StopUpdate();
				_tableManager.FreeDatabaseMgr();
			}
			catch { }

			DeinitializeDynamicSources();
		}

		protected override void LoadInternal(XmlElement pluginElement)
		{
			if (pluginElement == null)
				return;

			_viewModel.Load(pluginElement);
			SetLegacyParamsFromViewModel();
		}

		protected override void SaveInternal(XmlElement pluginElement)
		{
			if (pluginElement == null)
				return;

			_viewModel.Save(pluginElement);
		}

		protected override void ShowConfigDialogInternal(Window owner, out bool bOk)
		{
			bOk = true;
			// The dialog is not shown while the title runs; bOk stays true in that case.
			if (_bStarted)
				return;

			// The view edits a clone, so a cancelled dialog leaves the live configuration
			// untouched; on OK the edited model replaces it through the property, which also
			// refreshes the legacy fields.
			TalroVio.Views.PluginConfigView view = new TalroVio.Views.PluginConfigView(this, (PluginConfigViewModel)ViewModel.Clone());
			view.Owner = owner;
			bOk = view.ShowDialog().GetValueOrDefault();
			if (bOk)
				ViewModel = view.ViewModel;
		}

		protected override void ShowRunTimeConfigDialogInternal(Window owner, bool bOnStart, out bool bOk)
		{
			bOk = true;
		}

		protected override void StartInternal()
		{
			// Starts the simple layer over with an appearance storyboard at frame 0 and drops
			// anything queued on that layer. Its length comes from window 0: for instance with a
			// 40 ms frame duration, a 1000 ms storyboard gives 1000 / 40 = 25 frames, which
			// ProcessFirstStoryboardFrame then rounds up to 26.
			_sbStates[s_simpleSbIndex] = null;
			_storyboardsQueues[s_simpleSbIndex].Clear();

			if (_titleWnds[0] != null)
			{
				_sbStates[s_simpleSbIndex] = (_sbStates[s_simpleSbIndex]) ?? new StoryboardState();
				_sbStates[s_simpleSbIndex].SbType = TitleWindowStoryboardTypes.AppearanceSb;
				_sbStates[s_simpleSbIndex].Tag = null;
				_sbStates[s_simpleSbIndex].CurrFrame = 0;
				_sbStates[s_simpleSbIndex].DurationInFrames = (int)_titleWnds[0].GetStoryboardDuration(TitleWindowStoryboardTypes.AppearanceSb).TotalMilliseconds / Constants.s_frameDuration;
			}

			_bStarted = true;
		}

		protected override bool StopInternal()
		{
			// Returning to Normal queues the disappearance of any active priority storyboard, and
			// passing false blocks later state changes until the next StartDataUpdating.
			SetState(enumGameState.Normal, false);

			lock (_nextLock)
			{
				// The disappearance is enqueued under _nextLock because the animation thread
				// dequeues from this queue while holding the same lock.
				_storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard
					<TitleWindowStoryboardTypes>(
						TitleWindowStoryboardTypes.DisappearanceSb,
						null));
			}

			return true;
		}

		protected override void UpdateThread()
		{
		}

		/// <summary>
		/// Produces one frame per call and then schedules itself again on the current dispatcher.
		/// Frame parameters and a free buffer are obtained in a single _nextLock section, so each
		/// buffer's global shot number matches the storyboard frames rendered into it. Rendering,
		/// the pixel copy and the FIFO hand-off happen outside the lock.
		/// </summary>
		protected override void AnimationThread(int threadNum)
		{
			StoryboardState[] sbStates = _sbStatesForAnimationThread[threadNum];

			byte[] buffer;
			int globalShot;
			lock (_nextLock)
			{
				TitleWindowStoryboardTypes sbType;
				int frameNum;

				// Simple storyboards (e.g. idle, appearance, disappearance)
				NextFrameParamsSimple(out sbType, out frameNum);
				sbStates[s_simpleSbIndex].SbType = sbType;
				sbStates[s_simpleSbIndex].CurrFrame = frameNum;
				sbStates[s_simpleSbIndex].Behavior = HandoffBehavior.Compose;

				// Last storyboards (e.g. team1 set point, team1 timeout)
				object tag = null;
				// When the priority layer has nothing active, the per-thread values for that layer
				// are left as they were.
				if (NextFrameParamsLast(out sbType, out frameNum, out tag))
				{
					sbStates[s_lastSbIndex].SbType = sbType;
					sbStates[s_lastSbIndex].CurrFrame = frameNum;
					sbStates[s_lastSbIndex].Behavior = HandoffBehavior.Compose;
					sbStates[s_lastSbIndex].Tag = tag;
				}

				NextBuffer(out globalShot, out buffer);
			}

			// A null buffer means NextBuffer stopped waiting because the animation stop event
			// fired, so no frame is rendered.
			if (buffer != null)
			{
				m_renderTargerBMPs[threadNum].Clear();
				_titleWnds[threadNum].SetAnimationFrames(sbStates);
				m_titleWndCtrls[threadNum].UpdateLayout();
				m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);
				// The buffer is pinned so CopyPixels can write the rendered bitmap straight into
				// it; the stride is one row of _width pixels times _bpps bytes.
				unsafe
				{
					fixed (byte* pBuffer = buffer)
					{
						m_renderTargerBMPs[threadNum].CopyPixels(new Int32Rect(0, 0, (int)_width, (int)_height - 1),
							new IntPtr(pBuffer), (int)(_width * _height * _bpps), (int)(_width * _bpps));
					}
				}

				m_regionFifo.AddReadyBuffer(buffer, globalShot);
			}

			// The loop continues while the simple layer is not Stopped and the plug-in is running;
			// once a disappearance ends and the layer becomes Stopped, no further call is
			// scheduled.
			if (sbStates[s_simpleSbIndex].SbType != TitleWindowStoryboardTypes.Stopped && _bRunning)
				Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => AnimationThread(threadNum)));
		}

		public object Clone()
		{
			// The clone gets a copy of the view model assigned through the property, so its legacy
			// fields are set too, plus the project path; windows and runtime state are not carried
			// over.
			return new ObvaRio()
			{
				ViewModel = (PluginConfigViewModel)ViewModel.Clone(),
				m_projectPath = this.m_projectPath
			};
		}

		public void CheckXAML(List<AbsentElementDesc> elements, out PluginState state)
		{
			string fileName = GetFullPath(_xamlFile);
			CheckXAML(fileName, elements, out state);
		}

		/// <summary>
		/// Validates a XAML file by loading it into a throwaway window that fills elements with
		/// whatever it reports missing and sets state; elements must not be null.
		/// </summary>
		public void CheckXAML(string fileName, List<AbsentElementDesc> elements, out PluginState state)
		{
			state = PluginState.Ok;

			if (elements == null)
			{
				throw new ArgumentNullException();
			}

			SOLVOVEXWindow.SOLVOVEXWindow titleWnd = new SOLVOVEXWindow.SOLVOVEXWindow();
			titleWnd.CheckXaml(fileName, elements, out state);
		}

		private void LoadDataBase()
		{
			Dictionary<string, string> parsedDataBase = new Dictionary<string, string>();
			// Parameters are read with window 0 as the source and then applied to every window, so
			// all windows show the same database values.
			_paramsSource.LoadAndPrepareParams(_titleWnds[0], string.Empty, parsedDataBase);

			//set loaded params to titleWnds
			SetXamlParams(parsedDataBase);
		}

		private void SetXamlParams(Dictionary<string, string> xamlParams)
		{
			foreach (var wnd in _titleWnds)
				wnd?.SetSeveralParams(xamlParams);
		}

		private void SetLegacyParamsFromViewModel()
		{
			_xamlFile = _viewModel.XamlFile;
			_tableManager.DataBaseAddress = _viewModel.DataBaseAddr;
		}

		/// <summary>
		/// Event handlers are attached before any source is registered. The VHL source gets the
		/// current timer object, and the table-manager source reads from this plug-in's own table
		/// manager.
		/// </summary>
		private void InitializeDynamicSources()
		{
			InitializeDynamicInfoLoader();

			_dynInfoSrcMgr = new DynamicInfoSourceManager();

			_dynInfoSrcMgr.InfoLoaded += _dynInfoSrcMgr_InfoLoaded;
			_dynInfoSrcMgr.InfoChanged += _dynInfoSrcMgr_InfoChanged;

			_vhlInfoSrc = new SLVHLInfoDynamicInfoSource.VHLInfoDynamicInfoSource();
			_vhlInfoSrc.SetVHLInfoObject(SportTime);
			_dynInfoSrcMgr.RegisterSource(_vhlInfoSrc, true);

			_tableMgrInfoSrc = new TableManagerDynamicInfoSource.TableManagerDynamicInfoSource();
			_tableMgrInfoSrc.SetTableManager(_tableManager);
			_dynInfoSrcMgr.RegisterSource(_tableMgrInfoSrc, true);
		}

		private void InitializeDynamicInfoLoader()
		{
			if (_tableManager.GameInfoDict != null)
			{
				_dynInfoLoader.SetGameInfo(_tableManager.GameInfoDict);
			}


			// Period names are taken from window 0 only, and only when it exists and provides
			// them.
			if (_titleWnds?[0]?.PeriodNames != null)
			{
				_dynInfoLoader.SetPeriodsNames(_titleWnds?[0].PeriodNames);
			}
		}

		private void DeinitializeDynamicSources()
		{
			// Does nothing if the sources were never set up or were already torn down.
			if (_dynInfoSrcMgr == null)
				return;

			_dynInfoSrcMgr.UnregisterAll();
			_dynInfoSrcMgr.InfoLoaded -= _dynInfoSrcMgr_InfoLoaded;
			_dynInfoSrcMgr.InfoChanged -= _dynInfoSrcMgr_InfoChanged;

			// The loader is reset under _dynInfoLock so it cannot be cleared while an InfoLoaded
			// handler is feeding it.
			lock (_dynInfoLock)
			{
				_dynInfoLoader.Reset();
			}

			_vhlInfoSrc?.SetVHLInfoObject(null);
			_vhlInfoSrc = null;

			_tableMgrInfoSrc?.SetTableManager(null);
			_tableMgrInfoSrc = null;

			_dynInfoSrcMgr = null;
		}

		/// <summary>
		/// Each changed item is applied to the windows through the updater visitor.
		/// </summary>
		private void _dynInfoSrcMgr_InfoChanged(object sender, DynamicInfoChangedEventArgs<DynamicInfo> e)
		{
			e.Info.AcceptVisitor(_dynInfoUpdater);
		}

		/// <summary>
		/// On a full load each item is visited first by the loader, which collects XAML parameters,
		/// and then by the updater. The collected parameters are copied into a new dictionary and
		/// pushed to all windows, all under _dynInfoLock.
		/// </summary>
		private void _dynInfoSrcMgr_InfoLoaded(object sender, EventArgs e)
		{
			lock (_dynInfoLock)
			{
				IDynamicInfoSource<DynamicInfo> src = sender as IDynamicInfoSource<DynamicInfo>;
				if (src != null)
				{
					foreach (DynamicInfo info in src.Infos)
					{
						info.AcceptVisitor(_dynInfoLoader); 
						info.AcceptVisitor(_dynInfoUpdater);
					}

					SetXamlParams(_dynInfoLoader.DynInfoParams.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
				}
			}
		}
		
		/// <summary>
		/// Waits for a free FIFO buffer and assigns the next global shot number. WaitAny returns 0
		/// when HasFreeEvent fires, so the loop retries; any other index means the stop event
		/// fired, and the loop exits with a null buffer. _globalShot is incremented in both cases,
		/// so for example shots 7 and 8 are consumed even if the second call returns no buffer.
		/// </summary>
		private void NextBuffer(out int globalShot, out byte[] buffer)
		{
			lock (m_regionFifo)
			{
				buffer = null;
				do
				{
					m_regionFifo.GetFreeBuffer(out buffer);

					if ((buffer == null) && (WaitHandle.WaitAny(new WaitHandle[] { m_regionFifo.HasFreeEvent, m_animationStopEvent }) != 0))
					{
						break;
					}

				} while (buffer == null);

				_globalShot++;
				globalShot = _globalShot;
			}
		}

		/// <summary>
		/// Advances the priority layer by one frame and returns false when it has nothing to show.
		/// If idle, it takes the head of the queue at frame 0. If active and past its last frame,
		/// it either clears the layer or switches to the next queued storyboard at frame 0. While
		/// not running, the active frame is reported without advancing. Unlike the simple layer,
		/// durations here are not rounded to even.
		/// </summary>
		private bool NextFrameParamsLast(out TitleWindowStoryboardTypes sbType, out int frameNum, out object tag)
		{
			sbType = TitleWindowStoryboardTypes.Stopped;
			frameNum = 0;
			tag = null;

			// Simple storyboards prority is lower then last storyboard and will be interrupted in any state when last storyboard actived
			int sbTypeIndex = s_lastSbIndex;

			// No active storyboard, seek to queue
			if (_sbStates[sbTypeIndex] == null)
			{
				if (_storyboardsQueues[sbTypeIndex].Count > 0)
				{
					_sbStates[sbTypeIndex] = new StoryboardState();
					QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes> st = _storyboardsQueues[sbTypeIndex].Dequeue();

					_sbStates[sbTypeIndex].SbType = st.SbType;
					_sbStates[sbTypeIndex].Tag = st.Tag;
					_sbStates[sbTypeIndex].DurationInFrames = (int)_titleWnds[0].GetStoryboardDuration(_sbStates[sbTypeIndex].SbType).TotalMilliseconds / Constants.s_frameDuration;
					_sbStates[sbTypeIndex].CurrFrame = 0;

					frameNum = _sbStates[sbTypeIndex].CurrFrame;
					sbType = _sbStates[sbTypeIndex].SbType;
					tag = _sbStates[sbTypeIndex].Tag;

					return true;
				}
				else
				{
					return false;
				}
			}

			// Active storyboard exist
			if (_bRunning)
			{
				// With DurationInFrames 25, frames 0 to 25 are reported, and the switch or clear
				// happens on the call after frame 25 was shown.
				if (_sbStates[sbTypeIndex].CurrFrame >= _sbStates[sbTypeIndex].DurationInFrames)
				{
					// Storyboard is done. 
					// Active storyboard will be deleted if queue is empty
					// If queue is not empty the new storyboard will be active
					if (_storyboardsQueues[sbTypeIndex].Count == 0)
					{
						_sbStates[sbTypeIndex] = null;

						return false;
					}
					else
					{
						QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes> st = _storyboardsQueues[sbTypeIndex].Dequeue();
						_sbStates[sbTypeIndex].SbType = st.SbType;
						_sbStates[sbTypeIndex].Tag = st.Tag;

						_sbStates[sbTypeIndex].DurationInFrames = (int)_titleWnds[0].GetStoryboardDuration(_sbStates[sbTypeIndex].SbType).TotalMilliseconds / Constants.s_frameDuration;
						_sbStates[sbTypeIndex].CurrFrame = 0;
					}
				}
				else
				{
					_sbStates[sbTypeIndex].CurrFrame++;
				}
			}

			frameNum = _sbStates[sbTypeIndex].CurrFrame;
			sbType = _sbStates[sbTypeIndex].SbType;
			tag = _sbStates[sbTypeIndex].Tag;
			return true;
		}

		/// <summary>
		/// Advances the simple layer only while running; otherwise it reports the current frame
		/// unchanged. At the end of a storyboard, the appearance signals the FIFO as ready and
		/// raises the run event. With an empty queue, any storyboard except the disappearance is
		/// replaced by the idle loop. The disappearance becomes Stopped, which ends
		/// AnimationThread. Otherwise the next queued storyboard starts. Each outcome restarts at
		/// frame 0 with the duration of the new type.
		/// </summary>
		private void NextFrameParamsSimple(out TitleWindowStoryboardTypes sbType, out int frameNum)
		{
			int sbTypeIndex = s_simpleSbIndex;
			if (_bRunning)
			{
				ProcessFirstStoryboardFrame(sbTypeIndex);

				if (_sbStates[sbTypeIndex].SbType != TitleWindowStoryboardTypes.Stopped)
				{
					if (_sbStates[sbTypeIndex].CurrFrame >= _sbStates[sbTypeIndex].DurationInFrames)
					{
						// Storyboard is done. 
						// Active storyboard should be restarted if queue is empty and the storyboard type isn't appearance/disappearance storyboard
						// Otherwice SbType should be changed to TitleWindowStoryboardTypes.Stopped. Then the plug-in animation thread will be stopped.
						// If queue isn't empty the new storyboard will be active

						if (_sbStates[sbTypeIndex].SbType == TitleWindowStoryboardTypes.AppearanceSb)
						{
							// Consumers of the FIFO are released only once the appearance has
							// fully played.
							m_regionFifo.ReadyToGoEvent.Set();
							RaiseTitleAnimationRun();
						}

						// This logic for TitleWindowStoryboardTypes.IdleSb only. 
						if (_storyboardsQueues[sbTypeIndex].Count == 0 && _sbStates[sbTypeIndex].SbType != TitleWindowStoryboardTypes.DisappearanceSb)
						{
							_sbStates[sbTypeIndex].SbType = TitleWindowStoryboardTypes.IdleSb;
							_sbStates[sbTypeIndex].Tag = null;
						}
						else if (_sbStates[sbTypeIndex].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
						{
							_sbStates[sbTypeIndex].SbType = TitleWindowStoryboardTypes.Stopped;
							_sbStates[sbTypeIndex].Tag = null;
							// The stop frame is always even: shot 100 gives 98 and shot 101 gives
							// 98.
							_fifoPlayer?.StopAtFrame(_globalShot % 2 == 0 ? _globalShot - 2 : _globalShot - 3);
							_bStarted = false;
						}
						else if (_storyboardsQueues[sbTypeIndex].Count > 0)
						{
							QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes> st = _storyboardsQueues[sbTypeIndex].Dequeue();
							_sbStates[sbTypeIndex].SbType = st.SbType;
							_sbStates[sbTypeIndex].Tag = st.Tag;
						}

						// Recomputed for every outcome above, including Stopped and a restarted
						// idle, so the next cycle uses the length of the type now active.
						_sbStates[sbTypeIndex].DurationInFrames = (int)_titleWnds[0].GetStoryboardDuration(_sbStates[sbTypeIndex].SbType).TotalMilliseconds / Constants.s_frameDuration;
						_sbStates[sbTypeIndex].CurrFrame = 0;
					}
					else
					{
						_sbStates[sbTypeIndex].CurrFrame++;
					}
				}
			}

			frameNum = _sbStates[sbTypeIndex].CurrFrame;
			sbType = _sbStates[sbTypeIndex].SbType;
		}

		/// <summary>
		/// Runs on each frame-0 tick of the simple layer. It raises the duration to at least 2
		/// frames and rounds it up to an even count, for example 0 or 1 to 2 and 25 to 26, then
		/// raises the running or stopping event for an appearance or a disappearance.
		/// </summary>
		private void ProcessFirstStoryboardFrame(int index)
		{
			if (_sbStates[index] == null)
				return;

			if (_sbStates[index].CurrFrame != 0)
				return;

			if (_sbStates[index].DurationInFrames < 2)
				_sbStates[index].DurationInFrames = 2;

			int ost = _sbStates[index].DurationInFrames % 2;
			if (ost != 0)
			{
				_sbStates[index].DurationInFrames += (2 - ost);
			}

			if (_sbStates[index].SbType == TitleWindowStoryboardTypes.AppearanceSb)
			{
				RaiseTitleAnimationRunning();
			}
			else if (_sbStates[index].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
			{
				// The stopping event is raised only when window 0's idle storyboard lasts longer
				// than two frames.
				if (_titleWnds[0].GetStoryboardDuration(TitleWindowStoryboardTypes.IdleSb).TotalMilliseconds > 2 * Constants.s_frameDuration)
					RaiseTitleAnimationStopping();
			}
		}

		/// <summary>
		/// Serialized by _stateLock. A call is ignored while changes are blocked or when the state
		/// is unchanged. Otherwise pending transitions are trimmed, the old state's disappearance
		/// is queued and then the new state's appearance. bCanChangeStateAfter decides whether
		/// later calls are accepted.
		/// </summary>
		public void SetState(enumGameState state, bool bCanChangeStateAfter = true)
		{
			lock (_stateLock)
			{
				if (!_bCanChangeState)
					return;

				if (state == _gameState.State)
					return;

				ResetTransition();
				TransiteFromPrevState();
				TransitTo(state);
				_bCanChangeState = bCanChangeStateAfter;
			}
		}

		/// <summary>
		/// Keeps at most one pending storyboard: the queue head, and only if it is a disappearance.
		/// For example, moving from Team1SetPoint to Team2Timeout queues
		/// [Team1SetPointDisappearance, Team2Timeout]; a quick switch to Normal then keeps
		/// Team1SetPointDisappearance, drops Team2Timeout and adds Team2TimeoutDisappearance.
		/// </summary>
		private void ResetTransition()
		{
			// Removing the waiting end storyboard for last transition
			if (_storyboardsQueues[s_lastSbIndex].Count > 0)
			{
				lock (_nextLock)
				{
					QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes> storyboard = _storyboardsQueues[s_lastSbIndex].Dequeue();
					_storyboardsQueues[s_lastSbIndex].Clear();

					// Only a pending disappearance storyboard is kept in the queue
					if (storyboard != null)
					{
						switch (storyboard.SbType)
						{
							case TitleWindowStoryboardTypes.Team1SetPointDisappearance:
							case TitleWindowStoryboardTypes.Team2SetPointDisappearance:
							case TitleWindowStoryboardTypes.Team1MatchPointDisappearance:
							case TitleWindowStoryboardTypes.Team2MatchPointDisappearance:
							case TitleWindowStoryboardTypes.Team1TimeoutDisappearance:
							case TitleWindowStoryboardTypes.Team2TimeoutDisappearance:
							case TitleWindowStoryboardTypes.TechnicalTimeoutDisappearance:
							case TitleWindowStoryboardTypes.ChallengeSystemDisappearance:
								_storyboardsQueues[s_lastSbIndex].Enqueue(storyboard);
								break;
							default:
								// Any other head type is dropped, so the queue is left empty.
								return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Queues the storyboard for states that have one; other states, such as Normal, queue
		/// nothing but are still recorded as the current state.
		/// </summary>
		private void TransitTo(enumGameState newState)
		{
			QueuedStoryboard<TitleWindowStoryboardTypes> st = null;

			switch (newState)
			{
				case enumGameState.Team1SetPoint:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team1SetPoint,
							null);
					break;
				case enumGameState.Team2SetPoint:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team2SetPoint,
							null);
					break;
				case enumGameState.Team1MatchPoint:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team1MatchPoint,
							null);
					break;
				case enumGameState.Team2MatchPoint:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team2MatchPoint,
							null);
					break;
				case enumGameState.Team1Timeout:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team1Timeout,
							null);
					break;
				case enumGameState.Team2Timeout:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team2Timeout,
							null);
					break;
				case enumGameState.TechnicalTimeout:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.TechnicalTimeout,
							null);
					break;
				case enumGameState.ChallengeSystem:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.ChallengeSystem,
							null);
					break;
			}

			if (st != null)
			{
				lock (_nextLock)
				{
					_storyboardsQueues[s_lastSbIndex].Enqueue(st);
				}
			}

			_gameState.State = newState;
		}

		/// <summary>
		/// Queues the disappearance matching the state being left, ahead of the new state's
		/// storyboard; leaving a state without a storyboard queues nothing.
		/// </summary>
		private void TransiteFromPrevState()
		{
			QueuedStoryboard<TitleWindowStoryboardTypes> st = null;

			switch (_gameState.State)
			{
				case enumGameState.Team1SetPoint:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team1SetPointDisappearance,
							null);
					break;
				case enumGameState.Team2SetPoint:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team2SetPointDisappearance,
							null);
					break;
				case enumGameState.Team1MatchPoint:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team1MatchPointDisappearance,
							null);
					break;
				case enumGameState.Team2MatchPoint:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team2MatchPointDisappearance,
							null);
					break;
				case enumGameState.Team1Timeout:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team1TimeoutDisappearance,
							null);
					break;
				case enumGameState.Team2Timeout:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.Team2TimeoutDisappearance,
							null);
					break;
				case enumGameState.TechnicalTimeout:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.TechnicalTimeoutDisappearance,
							null);
					break;
				case enumGameState.ChallengeSystem:
					st = new QueuedStoryboard
					   <TitleWindowStoryboardTypes>(
							TitleWindowStoryboardTypes.ChallengeSystemDisappearance,
							null);
					break;
				default:
					return;
			}

			if (st != null)
			{
				lock (_nextLock)
				{
					_storyboardsQueues[s_lastSbIndex].Enqueue(st);
				}
			}
		}

		public void GetState(out enumGameState state)
		{
			state = _gameState.State;
		}

		/// <summary>
		/// Score setters store the value in the game state and push it to every existing window.
		/// </summary>
		public void SetTeam1ScoreInPeriod(string score)
		{
			_gameState.Team1Score = score;
			foreach (var wnd in _titleWnds)
				wnd?.SetTeam1ScoreInPeriod(score);
		}

		public void SetTeam2ScoreInPeriod(string score)
		{
			_gameState.Team2Score = score;
			foreach (var wnd in _titleWnds)
				wnd?.SetTeam2ScoreInPeriod(score);
		}

		public void SetTeam1ScoreInGames(string score)
		{
			_gameState.Team1ScoreInGames = score;
			foreach (var wnd in _titleWnds)
				wnd?.SetTeam1ScoreInGame(score);
		}

		public void SetTeam2ScoreInGames(string score)
		{
			_gameState.Team2ScoreInGames = score;
			foreach (var wnd in _titleWnds)
				wnd?.SetTeam2ScoreInGame(score);
		}

		/// <summary>
		/// Marks team 1 as feeding in every window and clears team 2's marker there; only
		/// IsTeam1Feeding is changed in the game state, and the windows are updated whether or not
		/// UseFeeding is on.
		/// </summary>
		public void SetTeam1Feeding()
		{
			_gameState.IsTeam1Feeding = true;

			foreach (var wnd in _titleWnds)
			{
				wnd?.SetTeam1Feeding(s_one);
				wnd?.SetTeam2Feeding(s_zero);
			}
		}

		public void SetTeam2Feeding()
		{
			_gameState.IsTeam2Feeding = true;

			foreach (var wnd in _titleWnds)
			{
				wnd?.SetTeam1Feeding(s_zero);
				wnd?.SetTeam2Feeding(s_one);
			}
		}

		/// <summary>
		/// Turning feeding off hides both markers in the windows but keeps the stored flags, so
		/// turning it back on restores the markers from IsTeam1Feeding and IsTeam2Feeding.
		/// </summary>
		public void SetUseFeeding(bool bUseFeeding)
		{
			_gameState.UseFeeding = bUseFeeding;

			if (!bUseFeeding)
			{
				foreach (var wnd in _titleWnds)
				{
					wnd?.SetTeam1Feeding(s_zero);
					wnd?.SetTeam2Feeding(s_zero);
				}
			}
			else
			{
				foreach (var wnd in _titleWnds)
				{
					wnd?.SetTeam1Feeding(_gameState.IsTeam1Feeding ? s_one : s_zero);
					wnd?.SetTeam2Feeding(_gameState.IsTeam2Feeding ? s_one : s_zero);
				}
			}
		}

		public bool IsUseFeeding()
		{
			return _gameState.UseFeeding;
		}

		/// <summary>
		/// The timer arrives as a COM IUnknown and is stored through SportTime, which forwards it
		/// to the VHL info source when that source exists.
		/// </summary>
		public void SetTimerObject([In][MarshalAs(UnmanagedType.IUnknown)] object timerObj)
		{
			SportTime = timerObj;
		}
	}
}
