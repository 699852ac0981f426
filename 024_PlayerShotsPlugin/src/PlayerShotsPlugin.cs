/*
 * Renders a shot chart for one selected player or team into the title windows and an optional
 * preview window. StartDataUpdating loads the database, game info, the selected player's fields,
 * the standard parameters, the clock and the statistics file, then creates the dynamic info
 * sources. Each source's InfoLoaded event runs the Visit overloads, which fill _dynInfoParams, and
 * the result is pushed to every window. Animation threads take _nextLock, advance the single
 * storyboard state with NextFrameParams and fetch a buffer, then render and copy pixels into the
 * FIFO. Assigning a different ConfigModel applies its XAML path and database address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using PlayerShotsPlugin.ViewModels;
using PlayerShotsPlugin.Views;
using SLGetVHLInfoNS;
using WelvoMex;
using SLVHLInfoDynamicInfoSource;
using TableManagerDynamicInfoSource;
using TablesManagerNS;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;
using TitlePluginsInterfaces.Helpers;
using TitlePluginsInterfaces.Interfaces;

namespace PlayerShotsPlugin
{
	[IsTitlePlugin]
	public class PlayerShotsPlugin :
		TitlePluginBaseExt<PlayerShotsWindow, TitleWindowStoryboardTypes>,
		ITitlePluginWithPreview,
		ITimerUser,
		ICloneable,
		ITitleDataObjectUser,
		IDynamicInfoVisitor
	{
		/// <summary>
		/// _tableManager is a field initializer, so it is already set when _standartParamsSource is
		/// built here; the base receives the storyboard count of 1.
		/// </summary>
		public PlayerShotsPlugin() : base(s_sbTypesCount)
		{
			_configModel = new PluginConfigViewModel(this);
			_standartParamsSource = new StandartXamlParamsSource(_tableManager, this);
		}

		public const int s_sbTypesCount = 1;
		/// <summary>
		/// Game info key built from period and suffix: period "2" with suffix "Name" gives
		/// "Period_2_Name", and its text is sent to the XAML parameter "Period_Name" from the
		/// template below.
		/// </summary>
		private static readonly string s_basePeriodTemplate = @"Period_{0}_{1}";
		private static readonly string s_xamlPeriodTemplate = @"Period_{0}";
		private static readonly string s_periodNum = @"PeriodNum";
		private static readonly string s_period = @"Period";
		private static readonly string s_time = @"Time";
		private static readonly string s_timer1 = @"TimerBlock";
		private static readonly string s_timer2 = @"Timer";
		/// <summary>
		/// Prefix for every field of the selected player, so a database key K becomes the XAML
		/// parameter "Player_K".
		/// </summary>
		private static readonly string s_selectedPlayerParamTemplate = @"Player_{0}";
		private static readonly string s_playerButtonIdParamName = @"ButtonId";
		private static readonly string s_made = @"MadeNumber";
		private static readonly string s_miss = @"MissNumber";

		/// <summary>
		/// Index of the only storyboard state and queue used, matching s_sbTypesCount.
		/// </summary>
		private static readonly int s_simpleSbIndex = 0;

		private PlayerShotsWindow _previewWnd;

		private UserControl _previewParentWnd;

		private bool _bStarted = false;

		/// <summary>
		/// Makes NextFrameParams and NextBuffer one step across animation threads, so two threads
		/// never advance the same frame or take buffers out of order.
		/// </summary>
		readonly object _nextLock = new object();

		private PluginConfigViewModel _configModel;
		/// <summary>
		/// The setter runs only for a new reference. Load changes the existing model in place, so
		/// it must call SetLegacyParamsFromModel itself.
		/// </summary>
		private PluginConfigViewModel ConfigModel
		{
			get { return _configModel; }
			set
			{
				if (_configModel != value)
				{
					_configModel = value;
					SetLegacyParamsFromModel();
				}
			}
		}

		private readonly TablesManager _tableManager = new TablesManager();
		private readonly StandartXamlParamsSource _standartParamsSource;
		private ITitleDataObject _titleDataObject;
		private string _selectedTeamBaseId = Constants.s_team1BaseId;
		private string _selectedTeamStatId = Constants.s_team1XamlId;
		private TablesManager.PlayerDesc _selectedPlayerFromBase;
		private PlayerDesc _selectedPlayer = null;

		private DynamicInfoSourceManager _dynInfoSrcMgr;
		private readonly Dictionary<string, string> _dynInfoParams = new Dictionary<string, string>();
		private VHLInfoDynamicInfoSource _vhlInfoSrc;
		private TableManagerDynamicInfoSource.TableManagerDynamicInfoSource _tableMgrInfoSrc;

		private ISLVHLSportTime _sportTime;
		/// <summary>
		/// Also sends the timer to the VHL source if it exists. InitializeDynamicSources passes the
		/// current value too, so SetTimerObject may come before or after start.
		/// </summary>
		private ISLVHLSportTime SportTime
		{
			get { return _sportTime; }
			set
			{
				_sportTime = value;
				_vhlInfoSrc?.SetVHLInfoObject(_sportTime);
			}
		}


		void SetLegacyParamsFromModel()
		{
			XamlFile = ConfigModel.XamlFile;
			_tableManager.DataBaseAddress = ConfigModel.DatabaseAddr;

		}

		/// <summary>
		/// Records the period number, then copies display names for each period suffix of the
		/// preview window, or of the first title window when there is no preview. Returns early
		/// when the window has no suffixes. A key missing from GameInfoDict leaves that parameter
		/// unchanged.
		/// </summary>
		void ProcessPeriod(string period, Dictionary<string, string> dynInfoParams)
		{
			dynInfoParams[s_periodNum] = period;

			var wnd = (_previewWnd == null) ? _titleWnds?[0] : _previewWnd;
			if (wnd?.PeriodNames == null)
				return;

			foreach (var sfx in wnd.PeriodNames)
			{
				var key = string.Format(s_basePeriodTemplate, period, sfx);
				var dispNameParam = string.Format(s_xamlPeriodTemplate, sfx);

				if (_tableManager.GameInfoDict.TryGetValue(key, out var dispName))
					dynInfoParams[dispNameParam] = dispName;
			}
		}

		private void LoadTimeParams(Dictionary<string, string> xamlParams)
		{
			// now we pass real time to xaml.
			// xaml file example:
			// <TextBlock Name="Time" Text="10:00" Style="{StaticResource RegularAgencyFettText}" Margin="20,5"/>
			if (!xamlParams.ContainsKey(s_time))
			{
				xamlParams.Add(s_time, DateTime.Now.ToString("HH:mm"));
			}
			else
			{
				xamlParams[s_time] = DateTime.Now.ToString("HH:mm");
			}

			// pass precise time from sport time object to xaml file 
			// for time-coded scoreboarding
			// xaml file example:
			// <TextBlock Name="Timer" Text="10:00" Style="{StaticResource Agency24Bold}">
			// <TextBlock Name="TimerBlock" Text="10:00" Style="{StaticResource Agency24Bold}">
			SportTime.GetPlayTime(out _, out var seconds, out _);

			// Whole hours are folded into minutes and sub-second parts are dropped: 3725 seconds
			// gives 1h 2m 5s, so minutes is 62 and the text is "62:05".
			var time = TimeSpan.FromMilliseconds(seconds * 1000);
			var minutes = time.Minutes + 60 * time.Hours;
			var strSeconds = minutes.ToString("00") + ":" + time.Seconds.ToString("00");
			if (!xamlParams.ContainsKey(s_timer1))
			{
				xamlParams.Add(s_timer1, strSeconds);
			}
			else
			{
				xamlParams[s_timer1] = strSeconds;
			}

			if (!xamlParams.ContainsKey(s_timer2))
			{
				xamlParams.Add(s_timer2, strSeconds);
			}
			else
			{
				xamlParams[s_timer2] = strSeconds;
			}
		}

		/// <summary>
		/// Players come first because they set _selectedTeamBaseId, which PrepareStandartParams
		/// reads. Time is added last, and one SetXamlParams call then pushes the combined set.
		/// </summary>
		private void LoadDataBase()
		{
			var xamlParams = new Dictionary<string, string>();

			LoadAndPreparePlayersParams(xamlParams);

			// 2. Standart params (<GameName>, <Arena>, <GameID>)
			PrepareStandartParams(xamlParams);

			LoadTimeParams(xamlParams);

			SetXamlParams(xamlParams);
		}

		/// <summary>
		/// Maps shot coordinates from the statistics file onto the on-screen court through the four
		/// configured corners and ball offsets. It then builds one ball per shot with the made or
		/// missed template and counts each kind. It needs _selectedTeamStatId and _selectedPlayer
		/// from LoadDataBase, so it must run after it.
		/// </summary>
		private void LoadStatistic()
		{
			var translator = new CoordinatesTranslator();
			translator.Initialize(
				ConfigModel.CourtWidth,
				ConfigModel.CourtHeight,
				new Vector(ConfigModel.ULX, ConfigModel.ULY),
				new Vector(ConfigModel.URX, ConfigModel.URY),
				new Vector(ConfigModel.DLX, ConfigModel.DLY),
				new Vector(ConfigModel.DRX, ConfigModel.DRY),
				ConfigModel.BallDx,
				ConfigModel.BallDy
			);


			var balls = new List<BallDesc>();
			var statLoader = new StatsSuitLoader();
			statLoader.LoadStatistic(GetFullPath(ConfigModel.StatFile));

			List<ShotDesc> shotsArray;
			// A non-zero index selects team shots. Zero selects the shots of the selected player,
			// and a null number is passed if no player is selected.
			if (ConfigModel.PlayerOrTeamIndex != 0)
			{
				shotsArray = statLoader.GetTeamShots(_selectedTeamStatId);
			}
			else
			{
				shotsArray = statLoader.GetPlayerShots(_selectedTeamStatId, _selectedPlayer?.PlayerNumber.ToString());
			}

			var madeBallTemplate = GetFullPath(ConfigModel.MadeFile);
			var missBallTemplate = GetFullPath(ConfigModel.MissFile);

			var made = 0;
			var miss = 0;
			foreach (var shot in shotsArray)
			{
				translator.TranslateCoordinates(shot.X, shot.Y, out var x, out var y);
				var newBall = new BallDesc(shot.IsMade ? madeBallTemplate : missBallTemplate, x, y);
				balls.Add(newBall);

				if (shot.IsMade)
					++made;
				else
					++miss;
			}

			// sort balls by Top
			balls = balls.OrderBy(b => b.Top).ToList();

			// The same sorted list, ordered by Top, goes to every title window and to the preview.
			foreach (var wnd in _titleWnds)
				wnd?.SetBalls(balls);

			_previewWnd?.SetBalls(balls);
			var xamlParams = new Dictionary<string, string>();
			xamlParams.Add(s_made, made.ToString());
			xamlParams.Add(s_miss, miss.ToString());
			SetXamlParams(xamlParams);
		}

		/// <summary>
		/// With no data object or no selection the list stays empty and team 1 is used. Any team id
		/// other than the team 1 base id maps to team 2's statistics id.
		/// </summary>
		private void LoadAndPreparePlayersParams(Dictionary<string, string> xamlParams)
		{
			List<PlayerDesc> selectedPlayersCommon = new List<PlayerDesc>();
			_titleDataObject?.GetSelectedPlayers(selectedPlayersCommon);

			_selectedTeamBaseId = GetSelectedTeamBaseId(selectedPlayersCommon);
			_selectedTeamStatId =
				(_selectedTeamBaseId == Constants.s_team1BaseId) ? Constants.s_team1XamlId : Constants.s_team2XamlId;


			Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers = new Dictionary<string, List<TablesManager.PlayerDesc>>();
			_tableManager.LoadPlayersInfo();
			_tableManager.GetPlayersWithTeamIds(allPlayers);

			// далее идет подготовка дополнительных параметров для хмл (они будут перезаписаны динамической информацией)
			PreparePlayersParams4Xaml(allPlayers, xamlParams, selectedPlayersCommon);
		}

		/// <summary>
		/// Returns team 1 for a null or empty list, otherwise the first selected player's TeamId as
		/// a string.
		/// </summary>
		private string GetSelectedTeamBaseId(List<PlayerDesc> selectedPlayers)
		{
			// если список selectedPlayersCommon пуст, то вернуть первую команду
			if (!(selectedPlayers?.Count > 0))
				return Constants.s_team1BaseId;

			// вернуть в строковом виде id команды первого игрока
			return selectedPlayers[0].TeamId.ToString();
		}

		private void PreparePlayersParams4Xaml(
			Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers,
			Dictionary<string, string> xamlPlayersParams,
			List<PlayerDesc> selectedPlayersCommon)
		{
			_selectedPlayer = GetFirstSelectedPlayer(selectedPlayersCommon);
			_selectedPlayerFromBase = GetPlayerFromBaseByLocalOne(allPlayers, _selectedPlayer);

			AddFirstSelectedPlayerParams4Xaml(_selectedPlayerFromBase, xamlPlayersParams);
		}

		private PlayerDesc GetFirstSelectedPlayer(List<PlayerDesc> selectedPlayersCommon)
		{
			return selectedPlayersCommon?.Count > 0 ? selectedPlayersCommon[0] : null;
		}

		/// <summary>
		/// Finds the team list by its string id, then the player whose stored Number matches the
		/// local number as a string. Returns null if the player, the team or the number is missing.
		/// </summary>
		private TablesManager.PlayerDesc GetPlayerFromBaseByLocalOne(
			Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers,
			PlayerDesc playerDesc)
		{
			if (playerDesc == null)
				return null;

			// получение всех игроков из команды
			if (!allPlayers.TryGetValue(playerDesc.TeamId.ToString(), out var players))
				return null;

			// найти в списке нужного игрока
			return players.Find(tp => tp.Number == playerDesc.PlayerNumber.ToString());
		}


		/// <summary>
		/// Adds each database field of the player as "Player_&lt;key&gt;". It only adds keys not
		/// already in the dictionary, so values set earlier stay as they are.
		/// </summary>
		private void AddFirstSelectedPlayerParams4Xaml(
			TablesManager.PlayerDesc selectedPlayer,
			Dictionary<string, string> xamlPlayersParams)
		{
			if (selectedPlayer == null)
				return;

			// обновление пэраметров в хмл
			foreach (var playerParam in selectedPlayer.KeyValueDict)
			{
				var xamlParam = string.Format(s_selectedPlayerParamTemplate, playerParam.Key);
				if (!xamlPlayersParams.ContainsKey(xamlParam))
				{
					TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0],
						xamlPlayersParams, xamlParam, playerParam.Value);
				}
			}
		}

		private void PrepareStandartParams(Dictionary<string, string> xamlParams)
		{
			_standartParamsSource.LoadAndPrepareParams(_previewWnd ?? _titleWnds?[0], _selectedTeamBaseId, xamlParams);
		}

		/// <summary>
		/// Null window slots are skipped. The same dictionary object goes to every window and to
		/// the preview.
		/// </summary>
		private void SetXamlParams(Dictionary<string, string> xamlParams)
		{
			foreach (var wnd in _titleWnds)
				wnd?.SetSeveralParams(xamlParams);

			_previewWnd?.SetSeveralParams(xamlParams);
		}

		/// <summary>
		/// The handler is attached before any source is registered, so an event raised during
		/// registration is not missed. The table source shares this plug-in's _tableManager.
		/// </summary>
		private void InitializeDynamicSources()
		{
			_dynInfoSrcMgr = new DynamicInfoSourceManager();
			_dynInfoSrcMgr.InfoLoaded += _dynInfoSrcMgr_InfoLoaded;
			_dynInfoSrcMgr.RegisterSource(new SLSportTimeDynamicInfoSource(), false);

			_vhlInfoSrc = new VHLInfoDynamicInfoSource();
			_vhlInfoSrc.SetVHLInfoObject(SportTime);
			_dynInfoSrcMgr.RegisterSource(_vhlInfoSrc, false);

			_tableMgrInfoSrc = new TableManagerDynamicInfoSource.TableManagerDynamicInfoSource();
			_tableMgrInfoSrc.SetTableManager(_tableManager);
			_dynInfoSrcMgr.RegisterSource(_tableMgrInfoSrc, false);
		}

		/// <summary>
		/// Returns at once if the sources were never created. _dynInfoParams is cleared under the
		/// same lock the event handler uses, so no values are carried into the next start.
		/// </summary>
		private void DeinitializeDynamicSources()
		{
			if (_dynInfoSrcMgr == null)
				return;
			_dynInfoSrcMgr.UnregisterAll();
			_dynInfoSrcMgr.InfoLoaded -= _dynInfoSrcMgr_InfoLoaded;

			lock (_dynInfoParams)
			{
				_dynInfoParams.Clear();
			}

			_vhlInfoSrc?.SetVHLInfoObject(null);
			_vhlInfoSrc = null;
			_tableMgrInfoSrc?.SetTableManager(null);
			_tableMgrInfoSrc = null;
			_dynInfoSrcMgr = null;
		}

		/// <summary>
		/// The lock stops two sources from writing the shared dictionary at once. The dictionary
		/// keeps values from earlier events, so each push also sends them again with the new ones.
		/// </summary>
		private void _dynInfoSrcMgr_InfoLoaded(object sender, EventArgs e)
		{
			lock (_dynInfoParams)
			{
				if (sender is IDynamicInfoSource<DynamicInfo> src)
				{
					foreach (var info in src.Infos)
						info.AcceptVisitor(this);

					// set xaml params
					SetXamlParams(_dynInfoParams);
				}
			}
		}

		/// <summary>
		/// Advances the single storyboard when running, and otherwise returns its current state
		/// unchanged. With an empty queue, Appearance becomes Idle when it ends. Idle's first frame
		/// queues Disappearance, so Idle is followed by Disappearance, which becomes Stopped.
		/// </summary>
		private void NextFrameParams(out TitleWindowStoryboardTypes sbType, out int frameNum, out int frameMax)
		{

			var sb_i = s_simpleSbIndex;

			if (_bRunning)
			{
				ProcessFirstStoryboardFrame(sb_i);

				// Skip NONE Storyboard
				if (_sbStates[sb_i].SbType != TitleWindowStoryboardTypes.Stopped)
				{
					if (_sbStates[sb_i].CurrFrame >= _sbStates[sb_i].DurationInFrames)
					{
						// Setting ready event for FiFO sequence playback
						if (_sbStates[sb_i].SbType == TitleWindowStoryboardTypes.AppearanceSb)
						{
							m_regionFifo.ReadyToGoEvent.Set();
							RaiseTitleAnimationRun();
						}

						if (_storyboardsQueues[sb_i].Count == 0 && _sbStates[sb_i].SbType != TitleWindowStoryboardTypes.DisappearanceSb)
						{
							_sbStates[sb_i].SbType = TitleWindowStoryboardTypes.IdleSb;
							_sbStates[sb_i].Tag = null;
						}
						else if (_sbStates[sb_i].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
						{
							_sbStates[sb_i].SbType = TitleWindowStoryboardTypes.Stopped;
							_sbStates[sb_i].Tag = null;
							// Stops the FIFO on an even frame two or three before the current
							// shot: 10 gives 8 and 11 gives 8.
							_fifoPlayer.StopAtFrame((_globalShot % 2 == 0) ? (_globalShot - 2) : (_globalShot - 3));
							_bStarted = false;
						}
						else if (_storyboardsQueues[sb_i].Count > 0)
						{
							var queuedSb = _storyboardsQueues[sb_i].Dequeue();
							_sbStates[sb_i].SbType = queuedSb.SbType;
							_sbStates[sb_i].Tag = queuedSb.Tag;
						}

						// After any change of state the duration is computed again from the first
						// window's storyboard, truncated to whole frames, and counting starts
						// over.
						_sbStates[sb_i].DurationInFrames =
							(int)(_titleWnds[0].GetStoryboardDuration(_sbStates[sb_i].SbType).TotalMilliseconds /
								  Constants.s_frameDuration);
						_sbStates[sb_i].CurrFrame = 0;
					}
					else
					{
						_sbStates[sb_i].CurrFrame++;
					}
				}
			}

			frameMax = _sbStates[sb_i].DurationInFrames;
			frameNum = _sbStates[sb_i].CurrFrame;
			sbType = _sbStates[sb_i].SbType;
		}

		/// <summary>
		/// Acts only on frame 0 of a state. The duration is raised to at least 2 and rounded up to
		/// even: 0 or 1 becomes 2, 5 becomes 6. Idle raises the run event, pauses the FIFO at the
		/// current shot and queues Disappearance so the title leaves after one idle pass.
		/// </summary>
		private void ProcessFirstStoryboardFrame(int index)
		{
			if (_sbStates[index] == null)
				return;

			if (_sbStates[index].CurrFrame == 0)
			{
				// Frames count must be greater or equal two and even number
				if (_sbStates[index].DurationInFrames < 2)
					_sbStates[index].DurationInFrames = 2;

				int mod = (int)_sbStates[index].DurationInFrames % 2;

				if (mod != 0)
					_sbStates[index].DurationInFrames += (2 - mod);

				if (_sbStates[index].SbType == TitleWindowStoryboardTypes.AppearanceSb)
				{
					RaiseTitleAnimationRunning();
				}
				else if (_sbStates[index].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
				{
					// Stopping is reported only if the idle storyboard lasts more than two frames.
					if (_titleWnds[0].GetStoryboardDuration(TitleWindowStoryboardTypes.IdleSb).TotalMilliseconds > (2 * Constants.s_frameDuration))
						RaiseTitleAnimationStopping();
				}
				else if (_sbStates[index].SbType == TitleWindowStoryboardTypes.IdleSb)
				{
					RaiseTitleAnimationRun();
					_fifoPlayer.PauseAtFrame(_globalShot);
					_storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.DisappearanceSb, null));
				}
			}
		}

		public void ShowPreview(UserControl parent)
		{
			_previewWnd = new PlayerShotsWindow();
			if (_previewWnd == null)
				throw new OutOfMemoryException("Unable to allocate preview window.");

			var file = GetFullPath(XamlFile);
			if (string.IsNullOrEmpty(file))
				throw new TitlePluginException("Preview XAML file isn't selected");
			_previewWnd.LoadXaml(file);
			_previewWnd.GetUserControl(out var userControl);
			if (userControl == null)
				throw new TitlePluginException("Unable to initialize preview title window in five info plug-in.");

			// The data is pushed once into the just-loaded preview, then the database manager and
			// dynamic sources are released again.
			StartDataUpdating();
			StopDataUpdating();


			// The preview control goes into the first Viewbox inside the parent's Canvas. Without
			// such a Viewbox, _previewParentWnd stays unset and no preview animation starts.
			if (parent.Content is Canvas canvas)
			{
				foreach (var o in canvas.Children)
				{
					if (o is Viewbox viewbox)
					{
						_previewParentWnd = parent;
						viewbox.Child = userControl;
						_previewWnd.StartPreviewAnimation();

						return;
					}
				}
			}
		}

		/// <summary>
		/// Data updating and animation stop on the calling thread. Detaching the control is sent to
		/// the parent's dispatcher when called from another thread.
		/// </summary>
		public void HidePreview()
		{
			if (_previewWnd == null)
				return;

			StopDataUpdating();
			_previewWnd.StopPreviewAnimation();
			if (_previewParentWnd == null)
				return;

			// Only main thread can manipulate UI
			if (!_previewParentWnd.Dispatcher.CheckAccess())
			{
				_previewParentWnd.Dispatcher.BeginInvoke(new Action(() => HidePreviewInternal()));
			}
			else
			{
				HidePreviewInternal();
			}
		}

		private void HidePreviewInternal()
		{
			_previewWnd.GetUserControl(out var userControl);
			if (_previewParentWnd == null)
				return;

			// Clears every Viewbox child in the Canvas, then also removes the control from the
			// Canvas children.
			if (_previewParentWnd.Content is Canvas canvas)
			{
				foreach (var o in canvas.Children)
				{
					if (o is Viewbox viewbox)
					{
						viewbox.Child = null;
					}
				}

				canvas.Children.Remove(userControl);
			}
		}

		public bool IsShowPreview()
		{
			return ConfigModel.ShowPreview;
		}

		public void SetDataObject(ITitleDataObject obj)
		{
			_titleDataObject = obj;
		}

		/// <summary>
		/// The cloned config goes through the ConfigModel setter, so the copy's XAML path and
		/// database address are applied. Selection, windows and runtime state are not copied.
		/// </summary>
		public object Clone()
		{
			var newPlugin = new PlayerShotsPlugin()
			{
				ConfigModel = (PluginConfigViewModel)ConfigModel.Clone(),
				m_projectPath = m_projectPath
			};

			return newPlugin;
		}

		public override string Description => "This plug-in shows player's shots chart";
		public override bool FullScreenTitle => false;

		public override bool SupportedMultithreading => true;

		public override bool SupportedRunTimeConfig => false;

		public override string Name => "PlayerShots title plug-in";


		/// <summary>
		/// Edits a clone and replaces the model only on OK. While started, no dialog is shown and
		/// bOk is still true.
		/// </summary>
		public override void ShowConfigDialog(Window owner, out bool bOk)
		{
			bOk = true;
			if (!_bStarted)
			{
				var frm = new PluginConfigView(this, (PluginConfigViewModel)ConfigModel.Clone());
				frm.Owner = owner;
				bOk = frm.ShowDialog() == true;
				if (bOk)
				{
					ConfigModel = frm.ViewModel;
				}
			}
		}

		public override void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk)
		{
			bOk = true;
		}

		/// <summary>
		/// Model values are applied before base.Load, so the base sees the XamlFile taken from the
		/// model.
		/// </summary>
		public override void Load(XmlElement pluginElement)
		{
			ConfigModel.Load(pluginElement);
			SetLegacyParamsFromModel();
			base.Load(pluginElement);
		}

		public override void Save(XmlElement pluginElement)
		{
			ConfigModel.Save(pluginElement);
			base.Save(pluginElement);
		}

		/// <summary>
		/// The database manager and game info must exist before LoadDataBase, because players, the
		/// standard parameters and periods read them. Reload comes last, so dynamic values are
		/// pushed after the static ones.
		/// </summary>
		protected override void StartDataUpdating()
		{
			InitializeDynamicSources();
			_tableManager.CreateDatabaseMgr();
			_tableManager.LoadGameInfo(false);

			LoadDataBase();
			LoadStatistic();

			_dynInfoSrcMgr.Reload();
		}

		/// <summary>
		/// A failure when freeing the database is logged, not thrown, so the dynamic sources are
		/// still torn down. Clearing the selection makes Visit ignore player info until the next
		/// load.
		/// </summary>
		protected override void StopDataUpdating()
		{
			try
			{
				_tableManager.FreeDatabaseMgr();
			}
			catch (Exception ex)
			{
				_logger?.LogText($@"Exception during stop data updating. {ex}");
			}

			DeinitializeDynamicSources();

			_selectedPlayer = null;
			_selectedPlayerFromBase = null;
		}

		/// <summary>
		/// No periodic work is done here; updates arrive through the dynamic source events.
		/// </summary>
		protected override void UpdateThread()
		{
		}

		/// <summary>
		/// Only frame stepping and buffer fetching happen under the lock. Rendering and pixel
		/// copying run afterwards, on this thread's window and bitmap.
		/// </summary>
		protected override void AnimationThread(int threadNum)
		{
			var buffer = default(byte[]);
			TitleWindowStoryboardTypes sbType;
			int durationInFrames, frameNum, globalShot = 0;

			lock (_nextLock)
			{
				NextFrameParams(out sbType, out frameNum, out durationInFrames);

				// store state for animation controls 
				_sbStatesForAnimationThread[threadNum][s_simpleSbIndex].SbType = sbType;
				_sbStatesForAnimationThread[threadNum][s_simpleSbIndex].CurrFrame = frameNum;
				_sbStatesForAnimationThread[threadNum][s_simpleSbIndex].Behavior = HandoffBehavior.Compose;

				// Only during appearance is the remaining frame count requested: 24 frames at
				// frame 10 gives 14. Every other state passes 0.
				int count = (TitleWindowStoryboardTypes.AppearanceSb == sbType && frameNum < durationInFrames) ? (durationInFrames - frameNum) : 0;
				NextBuffer(out globalShot, out buffer, count);
			}

			if (buffer != null)
			{
				// Clear render target before next frame
				m_renderTargerBMPs[threadNum].Clear();

				// The window is posed at the computed frame, laid out and rendered. Its pixels are
				// then copied into the pinned buffer with a row stride of width times bytes per
				// pixel.
				_titleWnds[threadNum].SetAnimationFrames(_sbStatesForAnimationThread[threadNum]);

				m_titleWndCtrls[threadNum].UpdateLayout();
				m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);

				unsafe
				{
					fixed (byte* pb = buffer)
					{
						m_renderTargerBMPs[threadNum].CopyPixels(new Int32Rect(0, 0, (int)_width, (int)_height - 1), new IntPtr(pb), (int)(_width * _height * _bpps), (int)(_width * _bpps));
					}
				}

				// Buffer is ready to write
				m_regionFifo.AddReadyBuffer(buffer, globalShot);
			}

			// Animation is continuing
			if (_sbStatesForAnimationThread[threadNum][s_simpleSbIndex].SbType != TitleWindowStoryboardTypes.Stopped && _bRunning)
			{
				// The thread reschedules itself on its own dispatcher until the storyboard stops
				// or running ends. The FIFO stop balloon is then raised once, because the flag is
				// reset here.
				Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => AnimationThread(threadNum)));
			}
			else if (_bShowFIFOStopBalloon)
			{
				_bShowFIFOStopBalloon = false;
				RaiseTitleAnimationFIFOStop(false, 0);
			}
		}

		/// <summary>
		/// Resets the storyboard to the start of appearance, with its duration truncated to whole
		/// frames. If the first title window is missing, the state stays null.
		/// </summary>
		protected override void StartInternal()
		{
			// Setting Storyboard params for first single Storyboard
			_sbStates[s_simpleSbIndex] = null;
			_storyboardsQueues[s_simpleSbIndex].Clear();

			if (_titleWnds[0] != null)
			{
				_sbStates[s_simpleSbIndex] = _sbStates[s_simpleSbIndex] ?? new StoryboardState<TitleWindowStoryboardTypes>();
				_sbStates[s_simpleSbIndex].SbType = TitleWindowStoryboardTypes.AppearanceSb;
				_sbStates[s_simpleSbIndex].Tag = null;
				_sbStates[s_simpleSbIndex].CurrFrame = 0;
				_sbStates[s_simpleSbIndex].DurationInFrames =
					(int)(_titleWnds[0].GetStoryboardDuration(TitleWindowStoryboardTypes.AppearanceSb).TotalMilliseconds / Constants.s_frameDuration);
			}

			_bShowFIFOStopBalloon = true;
			_bStarted = true;
		}

		protected override void TakeInternal()
		{
			RaiseTitleAnimationFIFOStop(true, 0);
		}

		/// <summary>
		/// Releases the FIFO from frame 0 and reports stopping. It always reports success.
		/// </summary>
		protected override bool StopInternal()
		{
			_fifoPlayer.UnpausedAtFrame(0);
			RaiseTitleAnimationStopping();

			return true;
		}

		/// <summary>
		/// Only the started flag is cleared, which makes the config dialog available again.
		/// </summary>
		protected override void AbortInternal()
		{
			_bStarted = false;
		}

		protected override void OnFifoPlayerPaused()
		{
		}

		protected override void OnFifoPlayerUnpaused()
		{
		}

		/// <summary>
		/// Period info goes through ProcessPeriod, because it also switches period display names.
		/// Any other game value is stored under the standard game parameter template.
		/// </summary>
		public void Visit(DynamicInfo info)
		{
			if (info.Name == s_period)
			{
				// Period number must be processed separately as
				// we should select titles to animate separately.
				ProcessPeriod(info.Value, _dynInfoParams);
			}
			else
			{
				var newParam = string.Format(StandartXamlParamsSource.s_gameParamTemplate, info.Name);
				_dynInfoParams[newParam] = info.Value;
			}
		}

		/// <summary>
		/// A value for the selected team is also stored under the generic team id, so the XAML can
		/// bind to it without knowing which team is selected.
		/// </summary>
		public void Visit(TeamDynamicInfo info)
		{
			var teamParamName = string.Format(StandartXamlParamsSource.s_teamParamTemplate, info.TeamId, info.Name);
			_dynInfoParams[teamParamName] = info.Value;

			// check for selected team
			if (info.TeamId == _selectedTeamBaseId)
			{
				teamParamName = string.Format(StandartXamlParamsSource.s_teamParamTemplate, Constants.s_teamNXamlId, info.Name);
				_dynInfoParams[teamParamName] = info.Value;
			}
		}

		/// <summary>
		/// Drops info when no player is selected or when it comes from a team other than the
		/// selected player's.
		/// </summary>
		public void Visit(PlayerDynamicInfo info)
		{
			// if no selected player - return
			if (_selectedPlayer == null)
				return;

			// check if player from correct team
			if (info.TeamId != _selectedPlayer.TeamId.ToString())
				return;

			AddDynInfoParam4SelectedPlayer(info);
		}

		/// <summary>
		/// The database record's ButtonId must equal the info's PlayerId. A matching value is
		/// stored as "Player_&lt;name&gt;" and replaces any earlier one.
		/// </summary>
		private void AddDynInfoParam4SelectedPlayer(PlayerDynamicInfo info)
		{
			// check if player is a selected one
			if (_selectedPlayerFromBase == null)
				return;

			if (_selectedPlayerFromBase.KeyValueDict.TryGetValue(s_playerButtonIdParamName,
					out var playerBtnId) && playerBtnId == info.PlayerId)
			{
				var xamlParam = string.Format(s_selectedPlayerParamTemplate, info.Name);
				if (!_dynInfoParams.ContainsKey(xamlParam))
				{
					_dynInfoParams.Add(xamlParam, info.Value);
				}
				else
				{
					_dynInfoParams[xamlParam] = info.Value;
				}
			}
		}

		/// <summary>
		/// An object that is not an ISLVHLSportTime sets SportTime to null.
		/// </summary>
		public void SetTimerObject([In, MarshalAs(UnmanagedType.IUnknown)] object timerObj)
		{
			SportTime = timerObj as ISLVHLSportTime;
		}
	}
}
