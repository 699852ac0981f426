using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SLGetVHLInfoNS;
using WelvoMex;
using TableManagerDynamicInfoSource;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;
using TitlePluginsInterfaces.Helpers;
using TitlePluginsInterfaces.Interfaces;
using TablesManagerNS;
using ExtSQLDynamicInfoSource;
using SLVHLInfoDynamicInfoSource;
using System.Text.RegularExpressions;

namespace StaticInfoPlugin
{
    [IsTitlePlugin]
    public class StaticInfoPlugin : TitlePluginBaseExt<StaticInfoWindow, TitleWindowStoryboardTypes>, ITitlePluginWithPreview, ITimerUser, ICloneable, ITitleDataObjectUser, IDynamicInfoVisitor
    {
        /// <summary>
        /// Number of storyboard tracks passed to the base class: track 0 is the main sequence,
        /// track 1 the add track.
        /// </summary>
        public const int s_sbTypesCount = 2;
        /// <summary>
        /// Filled with the period value and a period name to look up the table game info, e.g.
        /// period "2" and name "Score" give "Period_2_Score", whose value is written to the XAML
        /// parameter "Period_Score".
        /// </summary>
        private static readonly string s_basePeriodTemplate = "Period_{0}_{1}";
        private static readonly string s_xamlPeriodTemplate = "Period_{0}";
        /// <summary>
        /// Filled with a team XAML id, a group slot key and a player field, e.g.
        /// "Team_N_Player_3_Surname".
        /// </summary>
        private static readonly string s_playerParamTemplate = "Team_{0}_Player_{1}_{2}";
        private static readonly string s_selectedPlayerParamTemplate = "Player_{0}";
        /// <summary>
        /// Key in a player's table fields whose value is compared with PlayerDynamicInfo.PlayerId
        /// to route live player data to a projected slot or to the selected player.
        /// </summary>
        private static readonly string s_playerButtonIdParamName = "ButtonId";
        private static readonly string s_periodNum = "PeriodNum";
        private static readonly string s_period = "Period";
        /// <summary>
        /// Team XAML id that mirrors whichever team is selected; the players and team infos of that
        /// team are written a second time under this id.
        /// </summary>
        public static readonly string s_teamNXamlId = "N";
        private static readonly string s_time = "Time";
        private static readonly string s_timer1 = "TimerBlock";
        private static readonly string s_timer2 = "Timer";
        private static readonly string s_groupsRoot = "PlayerGroups";
        private static readonly string s_group = "Group";
        private static readonly string s_replace = "Replace";
        private static readonly int s_simpleSbIndex = 0;
        private static readonly int s_addSbIndex = 1;
        /// <summary>
        /// Set and cleared by the FIFO pause and unpause callbacks; CanDoNext only allows a step
        /// while the player is paused on an idle frame.
        /// </summary>
        private bool _bPaused;
        private StaticInfoWindow _previewWnd;
        private UserControl _previewParentWnd;

        /// <summary>
        /// How many next steps have been queued on the main track so far; each idle frame queues
        /// the step with this index and then increments it.
        /// </summary>
        private int _nextSbPrerenderdIndex;
        /// <summary>
        /// _nextSbIndex counts steps the operator has triggered through StopInternal and
        /// _nextSbCount is the window's total; StartInternal resets both.
        /// </summary>
        private int _nextSbIndex, _nextSbCount;
        /// <summary>
        /// Serializes the frame-parameter computation of all animation threads, because the track
        /// states and queues are shared between them.
        /// </summary>
        private readonly object _nextLock = new object();

        /// <summary>
        /// Makes the preview start its second-page animation only at the first idle frame after
        /// each start.
        /// </summary>
        private bool _bSecondPagePreviewShowed;

        private PluginConfigModel _configModel=new PluginConfigModel();
        /// <summary>
        /// The setter reapplies the XAML file and database address only when a different model
        /// instance is assigned; code that changes the model in place must call
        /// SetLegacyParamsFromModel itself.
        /// </summary>
        private PluginConfigModel ConfigModel 
        {
            get
            {
                return _configModel;
            }
            set
            {
                if (_configModel != value)
                {
                    _configModel = value;
                    SetLegacyParamsFromModel();
                }
            }
        }

        private ISLVHLSportTime _sportTime;
        /// <summary>
        /// The setter forwards the timer to the info source when that source already exists;
        /// InitializeDynamicSources hands over the current value, so the timer may arrive before or
        /// after the sources are built.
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
        private readonly TablesManager _tableManager = new TablesManager();
        private readonly ITextBlockDependencyLoader _txtBlockDepndencyLoader;

        /// <summary>
        /// Base id of the team whose data is mirrored under the "N" XAML id; taken from the first
        /// commonly selected player, otherwise team 1.
        /// </summary>
        private string _selectedTeamId = Constants.s_team1BaseId;

        private readonly StandartXamlParamsSource _standartParamsSource;
        private readonly CSVXamlParamsSource _csvParamsSource;
        /// <summary>
        /// All players read from the table manager, keyed by team id string.
        /// </summary>
        private readonly Dictionary<string, List<TablesManager.PlayerDesc>> _allPlayers = new Dictionary<string, List<TablesManager.PlayerDesc>>();
        private readonly List<GroupDesc> _groups = new List<GroupDesc>();
        /// <summary>
        /// Parameters collected from dynamic sources; it persists across InfoLoaded events, so each
        /// push holds every value received so far, and it is locked because events and
        /// deinitialization may come from other threads.
        /// </summary>
        private readonly Dictionary<string, string> _dynInfoParams = new Dictionary<string, string>();

        private ITitleDataObject _titleDataObject;

        /// <summary>
        /// The selected player as found in the database, whose table fields feed the "Player_"
        /// parameters and the appearance-type selection.
        /// </summary>
        TablesManager.PlayerDesc _selectedPlayerFromBase;
        PlayerDesc _selectedPlayer;
        /// <summary>
        /// Player chosen for each group slot of team 1, keyed by slot number; rebuilt in
        /// CreatePlayersProjection and read by the dynamic player visitor.
        /// </summary>
        private readonly Dictionary<int, TablesManager.PlayerDesc> _team1ProjectedPlayer = new Dictionary<int, TablesManager.PlayerDesc>();
        private readonly Dictionary<int, TablesManager.PlayerDesc> _team2ProjectedPlayer = new Dictionary<int, TablesManager.PlayerDesc>();

        /// <summary>
        /// Every storyboard type and tag pair whose first frame has been processed; CanDoNext uses
        /// it to know that the next step has been reached before allowing it.
        /// </summary>
        private readonly List<QueuedStoryboard<TitleWindowStoryboardTypes>> _renderedStoryboards = new List<QueuedStoryboard<TitleWindowStoryboardTypes>>();

        private DynamicInfoSourceManager _dynInfoSrcMgr;
        private VHLInfoDynamicInfoSource _vhlInfoSrc;
        private TableManagerDynamicInfoSource.TableManagerDynamicInfoSource _tableMgrInfoSrc;
        private ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource _sqlInfoSrc;

        public StaticInfoPlugin():base(s_sbTypesCount)
        {
            _txtBlockDepndencyLoader = new RegexDepndencyLoader();
            _standartParamsSource = new StandartXamlParamsSource(_tableManager, this);
            _csvParamsSource = new CSVXamlParamsSource(this);
        }

        /// <summary>
        /// Clears the list before loading, so a file that fails partway leaves only the groups read
        /// before the failure. The root element must be "PlayerGroups", otherwise a
        /// ConfigFormatException is thrown; each "Group" child becomes one GroupDesc in document
        /// order.
        /// </summary>
        private void LoadGroups(string fileName, List<GroupDesc> groups)
        {
            groups.Clear();

            XDocument doc = XDocument.Load(fileName);

            if (string.Compare(doc.Root.Name.ToString(), s_groupsRoot) != 0)
            {
                throw new ConfigFormatException("There is no root element '<{0}>'", s_groupsRoot);
            }

            foreach (var node in doc.Root.Elements(s_group))
            {
                var groupDesc = new GroupDesc();
                groupDesc.Load(node);

                groups.Add(groupDesc);
            }
        }

        /// <summary>
        /// Copies the model's XAML file into the base class and the database address into the table
        /// manager, which read these rather than the model.
        /// </summary>
        private void SetLegacyParamsFromModel()
        {
            base.XamlFile = _configModel.XamlFile;
            _tableManager.DataBaseAddress = _configModel.DatabaseAddr;
        }

        /// <summary>
        /// Steps the main track by one frame and returns the state to render; while not running the
        /// state is returned unchanged.
        /// </summary>
        private void NextFrameParamsSimple(out TitleWindowStoryboardTypes sbType, out object tag, out int frameNum, out int frameMax)
        {
            int index = s_simpleSbIndex;

            if (_bRunning)
            {
                // On a track's first frame this evens its length and, for idle states, jumps
                // straight to the end so the transition below happens in this same call.
                ProcessFirstStoryboardFrame(index);
                if(_sbStates[index].SbType != TitleWindowStoryboardTypes.Stopped)
                { 
                    // At the end of a storyboard the next state is chosen: nothing queued after a
                    // non-disappearance gives idle, an ended disappearance stops the track,
                    // otherwise the queue is dequeued.
                    if (_sbStates[index].CurrFrame >= _sbStates[index].DurationInFrames)
                    {
                        if (_sbStates[index].SbType == TitleWindowStoryboardTypes.AppearanceSb)
                        {
                            // An ended appearance tells the region FIFO that output can go on air.
                            m_regionFifo.ReadyToGoEvent.Set();
                            RaiseTitleAnimationRun();
                        }

                        if (_storyboardsQueues[index].Count == 0 && _sbStates[index].SbType != TitleWindowStoryboardTypes.DisappearanceSb)
                        {
                            _sbStates[index].SbType = TitleWindowStoryboardTypes.IdleSb;
                            _sbStates[index].Tag = null;
                        }
                        else if (_sbStates[index].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
                        {
                            _sbStates[index].SbType = TitleWindowStoryboardTypes.Stopped;
                            _sbStates[index].Tag = null;

                            // Stops the player on an even frame at least two back from the current
                            // global shot: 10 gives 8 and 11 gives 8.
                            _fifoPlayer?.StopAtFrame(_globalShot % 2 == 0 ? _globalShot - 2 : _globalShot - 3);
                        }
                        else if(_storyboardsQueues[index].Count > 0)
                        {
                            var state = _storyboardsQueues[index].Dequeue();
                            _sbStates[index].SbType = state.SbType;
                            _sbStates[index].Tag = state.Tag;
                        }
                        // Each new state gets its length from the first window's storyboard
                        // duration divided by the frame duration, and starts again at frame 0.
                        _sbStates[index].DurationInFrames = (int)(_titleWnds[0].GetStoryboardDuration(_sbStates[index].SbType, _sbStates[index].Tag).TotalMilliseconds / Constants.s_frameDuration);
                        _sbStates[index].CurrFrame = 0;
                    }
                    else
                    {
                        _sbStates[index].CurrFrame++;
                    }
                }
            }

            frameMax = _sbStates[index].DurationInFrames;
            frameNum = _sbStates[index].CurrFrame;
            tag = _sbStates[index].Tag;
            sbType = _sbStates[index].SbType;
        }

        /// <summary>
        /// Steps the add track and returns false when it has nothing to play. A new state is
        /// created lazily from the queue and its frame 0 is returned at once, even when not
        /// running; when the last queued storyboard ends, the state is dropped and false is
        /// returned. This track bypasses ProcessFirstStoryboardFrame, so its lengths are not evened
        /// and it is not recorded as rendered.
        /// </summary>
        private bool NextFrameParamsAdd(out TitleWindowStoryboardTypes sbType, out object tag, out int frameNum)
        {
            sbType = TitleWindowStoryboardTypes.Stopped;
            frameNum = 0;
            tag = null;

            int index = s_addSbIndex;

            if (_sbStates[index] == null)
            {
                if (_storyboardsQueues[index].Count > 0)
                {
                    _sbStates[index] = new StoryboardState<TitleWindowStoryboardTypes>();
                    var state = _storyboardsQueues[index].Dequeue();
                    _sbStates[index].SbType = state.SbType;
                    _sbStates[index].Tag = state.Tag;
                    _sbStates[index].DurationInFrames = (int)_titleWnds[0].GetStoryboardDuration(_sbStates[index].SbType, _sbStates[index].Tag).TotalMilliseconds / Constants.s_frameDuration;
                    _sbStates[index].CurrFrame = 0;

                    frameNum = _sbStates[index].CurrFrame;
                    sbType = _sbStates[index].SbType;
                    tag = _sbStates[index].Tag;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (_bRunning)
            {
                if (_sbStates[index].CurrFrame >= _sbStates[index].DurationInFrames)
                {
                    if (_storyboardsQueues[index].Count == 0)
                    {
                        _sbStates[index] = null;
                        return false;
                    }
                    else
                    {
                        var state = _storyboardsQueues[index].Dequeue();
                        _sbStates[index].SbType = state.SbType;
                        _sbStates[index].Tag = state.Tag;

                        _sbStates[index].DurationInFrames = (int)(_titleWnds[0].GetStoryboardDuration(_sbStates[index].SbType, _sbStates[index].Tag).TotalMilliseconds / Constants.s_frameDuration);
                        _sbStates[index].CurrFrame = 0;
                    }
                }
                else
                {
                    _sbStates[index].CurrFrame++;
                }
            }

            frameNum = _sbStates[index].CurrFrame;
            sbType = _sbStates[index].SbType;
            tag = _sbStates[index].Tag;
            return true;
        }

        /// <summary>
        /// Advances the operator step count, mirrors the step in the preview, and unpauses the FIFO
        /// player so the already computed next-step frames go out.
        /// </summary>
        private void DoNext()
        {
            ++_nextSbIndex;

            _previewWnd?.StartPreviewNextStepAnimation(_nextSbIndex);

            _fifoPlayer?.UnpausedAtFrame(0);
        }

        /// <summary>
        /// A step is allowed only when the window has next storyboards, steps remain, the next
        /// storyboard for the current index has reached its first frame, and the player is paused.
        /// The type test comes before the int cast, so only next-storyboard tags, which are always
        /// ints, are unboxed.
        /// </summary>
        private bool CanDoNext()
        {
            if (_titleWnds?[0]?.HasNextSb == true && 
                _nextSbIndex < _nextSbCount &&
                _renderedStoryboards.Find(sb => { return sb.SbType == TitleWindowStoryboardTypes.NextSb && (int)sb.Tag == _nextSbIndex; } ) != null && 
                _bPaused)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs once per storyboard, at its frame 0, and is the place where the main track raises
        /// the running, stopping and run events.
        /// </summary>
        private void ProcessFirstStoryboardFrame(int index)
        {
            if (_sbStates[index] != null)
            { 
                if (_sbStates[index].CurrFrame == 0)
                {
                    // Lengths are raised to at least 2 and rounded up to an even count, e.g. 0 or
                    // 1 becomes 2 and 5 becomes 6.
                    if(_sbStates[index].DurationInFrames < 2)
                    {
                        _sbStates[index].DurationInFrames = 2;
                    }

                    int remainder = (_sbStates[index].DurationInFrames % 2);

                    if (remainder != 0)
                    {
                        _sbStates[index].DurationInFrames = _sbStates[index].DurationInFrames + (2 - remainder);
                    }

                    if(_renderedStoryboards.Find(s => { return s.Tag == _sbStates[index].Tag && s.SbType == _sbStates[index].SbType; }) == null)
                    {
                        _renderedStoryboards.Add(new QueuedStoryboard<TitleWindowStoryboardTypes>(_sbStates[index].SbType, _sbStates[index].Tag));
                    }

                    if (_sbStates[index].SbType == TitleWindowStoryboardTypes.AppearanceSb)
                    {
                        RaiseTitleAnimationRunning();
                    }
                    else if (_sbStates[index].SbType == TitleWindowStoryboardTypes.DisappearanceSb)
                    {
                        RaiseTitleAnimationStopping();
                    }
                    else if(_sbStates[index].SbType == TitleWindowStoryboardTypes.IdleSb || 
                             _sbStates[index].SbType == TitleWindowStoryboardTypes.NextIdleSb)
                    {
                        RaiseTitleAnimationRun();
                        if (_bSecondPagePreviewShowed == false)
                        {
                            if (_titleWnds?[0]?.HasNextSb == true)
                            {
                                _previewWnd?.StartPreviewNextStepAnimation(0);
                                _bSecondPagePreviewShowed = true;
                            }
                        }

                        _sbStates[index].CurrFrame = _sbStates[index].DurationInFrames;

                        EnqueueNextStoryboardOnIdle();

                        _fifoPlayer?.PauseAtFrame(_globalShot);
                    }
                }
            }
        }

        /// <summary>
        /// With three next steps, the first three idle frames queue the next and next-idle pair for
        /// steps 0, 1 and 2, and the fourth queues the disappearance.
        /// </summary>
        private void EnqueueNextStoryboardOnIdle()
        {
            if (_nextSbPrerenderdIndex < _nextSbCount)
            {
                _storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.NextSb, _nextSbPrerenderdIndex));
                _storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.NextIdleSb, _nextSbPrerenderdIndex));
                ++_nextSbPrerenderdIndex;
            }
            else
            {
                _storyboardsQueues[s_simpleSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.DisappearanceSb, null));
            }
        }

        /// <summary>
        /// Writes the period number, then copies each period name's value for that period from the
        /// game info; the preview window's period names are preferred, and names missing from the
        /// table keep their old value.
        /// </summary>
        private void ProcessPeriod(string period, Dictionary<string, string> dynInfoParams)
        {
            dynInfoParams[s_periodNum] = period;

            var window = _previewWnd == null ? _titleWnds?[0] : _previewWnd;

            if (window?.PeriodNames == null)
            {
                return;
            }

            foreach (var periodName in window.PeriodNames)
            {
                var tableInfoParamName = string.Format(s_basePeriodTemplate, period, periodName);
                var xamlParamName = string.Format(s_xamlPeriodTemplate, periodName);

                if (_tableManager.GameInfoDict.TryGetValue(tableInfoParamName, out string tableInfoValue))
                {
                    dynInfoParams[xamlParamName] = tableInfoValue;
                }
            }
        }

        /// <summary>
        /// Sets "Time" to the local clock as hours and minutes, then sets both timer parameters to
        /// the game clock, whose value is in seconds.
        /// </summary>
        private void LoadTimeParams(Dictionary<string, string> xamlParams)
        {
            if (xamlParams.ContainsKey(s_time) == false)
            {
                xamlParams.Add(s_time, DateTime.Now.ToString("HH:mm"));
            }
            else
            {
                xamlParams[s_time] = DateTime.Now.ToString("HH:mm");
            }

            uint period;
            double timerValue;
            int status;

            _sportTime.GetPlayTime(out period, out timerValue, out status);

            TimeSpan timeSpan = TimeSpan.FromMilliseconds(timerValue * 1000);

            // Hours are folded into the minutes and days are dropped: 3725.4 seconds gives 1 h 2
            // min 5 s, shown as "62:05".
            int totalMinutes = timeSpan.Minutes + 60 * timeSpan.Hours;
            string time = totalMinutes.ToString("00") + ":" + timeSpan.Seconds.ToString("00");

            if (xamlParams.ContainsKey(s_timer1) == false)
            {
                xamlParams.Add(s_timer1, time);
            }
            else
            {
                xamlParams[s_timer1] = time;
            }

            if (xamlParams.ContainsKey(s_timer2) == false)
            {
                xamlParams.Add(s_timer2, time);
            }
            else
            {
                xamlParams[s_timer2] = time;
            }
        }

        /// <summary>
        /// The order matters: players come first because they set _selectedTeamId for the standard
        /// parameters, and the players, selected-player and replace steps only add keys not already
        /// present, so earlier sources win; the time values go in last and overwrite.
        /// </summary>
        private void LoadDataBase()
        {
            Dictionary<string, string> xamlParams = new Dictionary<string, string>();

            LoadAndPreparePlayersParams(xamlParams);
            PrepareStandartParams(xamlParams);
            PrepareCSV(xamlParams);
            PrepareReplaces(xamlParams);

            LoadTimeParams(xamlParams);

            SetXamlParams(xamlParams);
        }

        /// <summary>
        /// The per-plugin selection is only fetched when groups and player selection are both
        /// enabled; the common selection is fetched whenever a data object is set, and both lists
        /// stay empty without one.
        /// </summary>
        private void LoadAndPreparePlayersParams(Dictionary<string, string> xamlParams)
        {
            var selectedPlayers4CurrentPlugin = new List<PlayerDesc>();
            var selectedPlayersCommon = new List<PlayerDesc>();

            if (_titleDataObject != null)
            {
                if (_configModel.UseGroups && _configModel.UsePlayerSelection)
                {
                    _titleDataObject.GetSelectedPlayers(selectedPlayers4CurrentPlugin, typeof(StaticInfoPlugin), _configModel.Id);
                }

                _titleDataObject.GetSelectedPlayers(selectedPlayersCommon);
            }

            _selectedTeamId = GetSelectedTeamId(selectedPlayersCommon);

            _allPlayers.Clear();
            _tableManager.LoadPlayersInfo();
            _tableManager.GetPlayersWithTeamIds(_allPlayers);

            PreparePlayersParams4Xaml(_allPlayers, xamlParams, selectedPlayers4CurrentPlugin, selectedPlayersCommon);
        }

        private string GetSelectedTeamId(List<PlayerDesc> selectedPlayers)
        {
            if (selectedPlayers != null && selectedPlayers.Count > 0)
            {
                return selectedPlayers[0].TeamId.ToString();
            }

            return Constants.s_team1BaseId;
        }

        private void PreparePlayersParams4Xaml(Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers, 
            Dictionary<string, string> xamlPlayersParams,
            List<PlayerDesc> selectedPlayers4CurrentPlugin,
            List<PlayerDesc> selectedPlayersCommon)
        {
            CreatePlayersProjection(allPlayers, selectedPlayers4CurrentPlugin);

            AddPlayersParams4Xaml(xamlPlayersParams);

            _selectedPlayer = GetFirstSelectedPlayer(selectedPlayersCommon);

            _selectedPlayerFromBase = GetPlayerFromBaseByLocalOne(allPlayers, _selectedPlayer);

            AddFirstSelectedPlayerParams4Xaml(_selectedPlayerFromBase, xamlPlayersParams);
        }

        /// <summary>
        /// Team 1 and team 2 slots are written under their own XAML ids and again under "N", which
        /// takes team 1 when the selected team is team 1's base id and team 2 otherwise.
        /// </summary>
        private void AddPlayersParams4Xaml(Dictionary<string, string> xamlPlayersParams)
        {
            AddPlayerParams4XamlByTeam(Constants.s_team1XamlId, _team1ProjectedPlayer, xamlPlayersParams);
            AddPlayerParams4XamlByTeam(Constants.s_team2XamlId, _team2ProjectedPlayer, xamlPlayersParams);
            AddPlayerParams4XamlByTeam(Constants.s_teamNXamlId, 
                (_selectedTeamId == Constants.s_team1BaseId) ? _team1ProjectedPlayer : _team2ProjectedPlayer, 
                xamlPlayersParams);
        }

        /// <summary>
        /// Writes every field of every projected slot, skipping names already in the dictionary, so
        /// a value set earlier wins.
        /// </summary>
        private void AddPlayerParams4XamlByTeam(string teamXamlId, 
            Dictionary<int, TablesManager.PlayerDesc> projectedPlayers,
            Dictionary<string, string> xamlPlayersParams)
        {
            foreach (var group in projectedPlayers)
            {
                foreach (var param in group.Value.KeyValueDict)
                {
                    var xamlParamName = string.Format(s_playerParamTemplate, teamXamlId, group.Key, param.Key);
                    if (xamlPlayersParams.ContainsKey(xamlParamName) == false)
                    {
                        TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], 
                            xamlPlayersParams, xamlParamName, param.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The projections are only rebuilt when groups are in use; otherwise they keep their
        /// contents until StopDataUpdating empties them. Each group adds its slots for both teams
        /// in group order, and without player selection no selection list is passed.
        /// </summary>
        private void CreatePlayersProjection(Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers, List<PlayerDesc> selectedPlayers4CurrentPlugin)
        {
            if (_configModel.UseGroups)
            {
                _team1ProjectedPlayer.Clear();
                _team2ProjectedPlayer.Clear();
                List<PlayerDesc> selectedPlayers = _configModel.UsePlayerSelection ? selectedPlayers4CurrentPlugin : null;

                foreach (var group in _groups)
                {
                    StandartXamlParamsSource.CreateTeamPlayersProjection4Group(Constants.s_team1BaseId, group, allPlayers, selectedPlayers, _team1ProjectedPlayer);
                    StandartXamlParamsSource.CreateTeamPlayersProjection4Group(Constants.s_team2BaseId, group, allPlayers, selectedPlayers, _team2ProjectedPlayer);
                }
            }
        }

        private PlayerDesc GetFirstSelectedPlayer(List<PlayerDesc> selectedPlayersCommon)
        {
            if (selectedPlayersCommon != null && selectedPlayersCommon.Count > 0)
            {
                return selectedPlayersCommon[0];
            }

            return null;
        }

        /// <summary>
        /// Matches on the team id string and on the table number as a string, so player number 7
        /// matches "7" but not "07"; null is returned when either lookup fails.
        /// </summary>
        private TablesManager.PlayerDesc GetPlayerFromBaseByLocalOne(Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers, PlayerDesc playerDesc)
        {
            if (playerDesc == null)
            {
                return null;
            }
            if (allPlayers.TryGetValue(playerDesc.TeamId.ToString(), out List<TablesManager.PlayerDesc> teamPlayers))
            {
                return teamPlayers.Find(tp => tp.Number == playerDesc.PlayerNumber.ToString());
            }

            return null;
        }

        /// <summary>
        /// Writes each table field of the selected player as "Player_&lt;field&gt;", skipping names
        /// already set.
        /// </summary>
        private void AddFirstSelectedPlayerParams4Xaml(TablesManager.PlayerDesc selectedPlayer, Dictionary<string, string> xamlPlayersParams)
        {
            if (selectedPlayer == null)
            {
                return;
            }

            foreach (var param in selectedPlayer.KeyValueDict)
            {
                var xamlParamName = string.Format(s_selectedPlayerParamTemplate, param.Key);
                if (xamlPlayersParams.ContainsKey(xamlParamName) == false)
                {
                    TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], xamlPlayersParams, xamlParamName, param.Value);
                }
            }
        }

        private void PrepareStandartParams(Dictionary<string, string> xamlParams)
        {
            _standartParamsSource.LoadAndPrepareParams(_previewWnd ?? _titleWnds?[0], _selectedTeamId, xamlParams);
        }

        /// <summary>
        /// Only the first character of the quote setting is used as the CSV quote character.
        /// </summary>
        private void PrepareCSV(Dictionary<string, string> xamlParams)
        {
            if (_configModel.UseCSV)
            {
                _csvParamsSource.LoadAndPrepareParams(GetFullPath(_configModel.CSVFile), _configModel.Delimiter, 
                    _configModel.Quote[0], _previewWnd ?? _titleWnds?[0], xamlParams);
            }
        }
        
        /// <summary>
        /// Replace values only fill keys the earlier steps did not set.
        /// </summary>
        private void PrepareReplaces(Dictionary<string, string> xamlReplaces)
        {
            foreach (var replace in _configModel.Replaces)
            {
                if (xamlReplaces.ContainsKey(replace.Key) == false)
                {
                    TitleWindowHelper.AddXamlParam(this, _previewWnd ?? _titleWnds?[0], xamlReplaces, replace.Key, replace.Value);
                }
            }
        }

        /// <summary>
        /// The same dictionary is pushed to every title window and to the preview.
        /// </summary>
        private void SetXamlParams(Dictionary<string, string> xamlParams)
        {
            foreach (var window in _titleWnds)
            {
                window?.SetSeveralParams(xamlParams);
            }

            _previewWnd?.SetSeveralParams(xamlParams);
        }
        
        /// <summary>
        /// An empty file name returns before anything is cleared. Only "Replace" children of the
        /// root are read; entries with no design name, or a name already seen, are skipped, so the
        /// first wins. The model then drops replaces absent from the file and its selected values
        /// are copied into the view models.
        /// </summary>
        private void LoadReplaceFile(string fileName, Dictionary<string, ReplaceViewModel> replacesViewModels, Dictionary<string, string> translations)
        {
            if (String.IsNullOrEmpty(fileName))
                return;

            replacesViewModels.Clear();

            XDocument doc = XDocument.Load(fileName);

            foreach (var node in doc.Root.Elements(s_replace))
            {
                var replaceViewModel = new ReplaceViewModel();
                replaceViewModel.Load(node, translations);

                if (!String.IsNullOrEmpty(replaceViewModel.DesignName) &&
                    !replacesViewModels.ContainsKey(replaceViewModel.DesignName))
                    replacesViewModels.Add(replaceViewModel.DesignName, replaceViewModel);
            }

            _configModel.RemoveReplaceIfNotExistIn(replacesViewModels);
            _configModel.SetupSelectedDesignValuesInViewModels(replacesViewModels);
        }

        #region TitlePluginBase overrides

        public override string Name { get { return "Static info title plug-in"; } }
        public override string Description { get { return "This plug-in shows static information"; } }
        public override bool FullScreenTitle { get { return true; } }
        public override bool SupportedMultithreading { get { return true; } }
        /// <summary>
        /// Runtime configuration is only offered when replaces are enabled, matching the early
        /// return in ShowRunTimeConfigDialog.
        /// </summary>
        public override bool SupportedRunTimeConfig { get { return _configModel.UseReplaces; } }

        /// <summary>
        /// Data is loaded once per start (StartDataUpdating); there is no update thread.
        /// </summary>
        protected override void UpdateThread()
        {
        }

        protected override void OnFifoPlayerPaused()
        {
            _bPaused = true;

            RaiseTitleAnimationStopping();
        }

        protected override void OnFifoPlayerUnpaused()
        {
            _bPaused = false;
            RaiseTitleAnimationRun();
        }

        /// <summary>
        /// One frame for one render thread: the frame parameters are worked out under the lock and
        /// the rendering happens outside it, using this thread's own copy of the track states.
        /// </summary>
        protected override unsafe void AnimationThread(int threadNum)
        {
            byte[] buffer = null;
            TitleWindowStoryboardTypes sbType;
            int frameNum, frameMax;
            int globalShotNum = 0;
            object tag;

            lock (_nextLock)
            {
                bool tmp = false;

                if (NextFrameParamsAdd(out sbType, out tag, out frameNum))
                {
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].SbType = sbType;
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].CurrFrame = frameNum;
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].Tag = tag;
                    // While the add track plays, both tracks compose so the add storyboard layers
                    // over the main one; otherwise the main storyboard replaces what was running.
                    _sbStatesForAnimationThread[threadNum][s_addSbIndex].Behavior = HandoffBehavior.Compose;
                    tmp = true;
                }

                NextFrameParamsSimple(out sbType, out tag, out frameNum, out frameMax);

                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].SbType = sbType;
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].CurrFrame = frameNum;
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].Tag = tag;
                _sbStatesForAnimationThread[threadNum][s_simpleSbIndex].Behavior = tmp ? HandoffBehavior.Compose : HandoffBehavior.SnapshotAndReplace;
                
                // During the appearance the buffer request carries the frames still left, e.g.
                // length 20 at frame 5 gives 15; otherwise 0.
                NextBuffer(out globalShotNum, out buffer, ((TitleWindowStoryboardTypes.AppearanceSb == sbType) && (frameNum < frameMax)) ? (frameMax - frameNum) : 0);
            }
            if (buffer != null)
            {
                m_renderTargerBMPs[threadNum].Clear();
                _titleWnds[threadNum].SetAnimationFrames(_sbStatesForAnimationThread[threadNum]);
                m_titleWndCtrls[threadNum].UpdateLayout();
                m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);
                fixed (Byte* fixed_buffer = buffer)
                {
                    m_renderTargerBMPs[threadNum].CopyPixels
                    (
                        sourceRect: new Int32Rect(0, 0, (int)_width, (int)_height - 1),
                        buffer: (IntPtr)fixed_buffer,
                        bufferSize: (int)(_width * _height * _bpps),
                        stride: (int)(_width * _bpps)
                    );
                }
                m_regionFifo.AddReadyBuffer(buffer, globalShotNum);
            }

            // The call queues itself again on the current thread's dispatcher until the main track
            // is stopped or running ends; then the FIFO-stop notice is raised once, since the flag
            // is cleared here and only set again by StartInternal.
            if (_sbStates[s_simpleSbIndex].SbType != TitleWindowStoryboardTypes.Stopped && _bRunning)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() => { AnimationThread(threadNum); }));
            }
            else if (_bShowFIFOStopBalloon)
            {
                _bShowFIFOStopBalloon = false;

                RaiseTitleAnimationFIFOStop(false, 0);
            }
        }

        #endregion TitlePluginBase overrides

        /// <summary>
        /// All four sources report through InfoLoaded; the table source shares this plugin's table
        /// manager and the SQL source reads its config from the path set in the model.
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

            _sqlInfoSrc = new ExtSQLDynamicInfoSource.ExtSQLDynamicInfoSource();
            _sqlInfoSrc.Init4SQL(GetFullPath(ConfigModel.SQLConfigFile));
            _dynInfoSrcMgr.RegisterSource(_sqlInfoSrc, false);
        }

        /// <summary>
        /// Returns early when nothing was initialized, and sets the manager to null at the end, so
        /// repeated calls are harmless.
        /// </summary>
        private void DeinitializeDynamicSources()
        {
            if (_dynInfoSrcMgr == null)
            {
                return;
            }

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
            _sqlInfoSrc?.Init4SQL(null);
            _dynInfoSrcMgr = null;
        }

        /// <summary>
        /// Senders that are not DynamicInfo sources are ignored. After visiting the sender's infos,
        /// the whole accumulated dictionary is pushed to the windows, not only this sender's
        /// values.
        /// </summary>
        private void _dynInfoSrcMgr_InfoLoaded(object sender, EventArgs e)
        {
            lock (_dynInfoParams)
            {
                if (sender is IDynamicInfoSource<DynamicInfo> dynInfoSrc)
                {
                    foreach (var info in dynInfoSrc.Infos)
                    {
                        info.AcceptVisitor(this);
                    }

                    SetXamlParams(_dynInfoParams);
                }
            }
        }

        /// <summary>
        /// Runs only when enabled and the selected player was found in the database. The selector
        /// file is loaded and a null message counts as success; the chosen type is set on every
        /// window and the preview and, when non-empty, queued as an add storyboard tagged with that
        /// type. Any exception from the selector is swallowed, so windows updated before it keep
        /// the new type.
        /// </summary>
        private void SelectAppearanceType()
        {
            if (ConfigModel.UseAppearanceTypeSelection && _selectedPlayerFromBase != null)
            {
                using (var roslyn = new RoslynHelper())
                {
                    var message = roslyn.LoadFile(GetFullPath(ConfigModel.AppearanceTypeSelectionFile));
                    if (message == null &&
                        roslyn.AppearanceTypeSelector != null)
                    {
                        try
                        {
                            var appearanceType = roslyn.AppearanceTypeSelector.GetAppearanceType(new GameModel(_selectedPlayerFromBase.KeyValueDict, null, null, null));
                            foreach (var titleWnd in _titleWnds)
                            {
                                titleWnd?.SetAppearanceSbType(appearanceType);
                            }
                            _previewWnd?.SetAppearanceSbType(appearanceType);

                            if (!String.IsNullOrEmpty(appearanceType))
                                _storyboardsQueues[s_addSbIndex].Enqueue(new QueuedStoryboard<TitleWindowStoryboardTypes>(TitleWindowStoryboardTypes.Add, appearanceType));
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }

        #region ITitleConfigurable Members

        /// <summary>
        /// Loads straight into the field, so the setter's side effect does not run and the legacy
        /// values are applied here.
        /// </summary>
        public override void Load(XmlElement objElement)
        {
            _configModel.Load(objElement);
            SetLegacyParamsFromModel();
        }

        public override void Save(XmlElement objElement)
        {
            _configModel.Save(objElement);
        }

        /// <summary>
        /// No dialog is shown while running and bOk stays true; changes reach the model only when
        /// the dialog returns true.
        /// </summary>
        public override void ShowConfigDialog(Window owner, out bool bOk)
        {
            bOk = true;

            if (_bRunning == false)
            {
                var viewModel = new PluginConfigViewModel(this);
                viewModel.SetFromModel(ConfigModel);

                var view = new PluginConfigView(viewModel)
                {
                    Owner = owner
                };

                bOk = view.ShowDialog() == true;

                if (bOk == true)
                {
                    viewModel.SetToModel(ConfigModel);

                    SetLegacyParamsFromModel();
                }
            }
        }

        /// <summary>
        /// bOk is true when the dialog is skipped. Game info is loaded before the replace file
        /// because it serves as the translation table while reading it.
        /// </summary>
        public override void ShowRunTimeConfigDialog(Window owner, bool bOnStart, out bool bOk)
        {
            bOk = true;

            if (!_configModel.UseReplaces)
                return;

            if (bOnStart && !_configModel.ShowRuntimeConfigurationOnStart)
                return;

            if (!_tableManager.Created)
                _tableManager.CreateDatabaseMgr();

            _tableManager.LoadGameInfo(false);

            var replacesViewModels = new Dictionary<string, ReplaceViewModel>();

            try
            {
                LoadReplaceFile(GetFullPath(_configModel.ReplacesFile), replacesViewModels, _tableManager.GameInfoDict);
            }
            catch (ConfigFormatException e)
            {
                // At start the user can choose to continue without replaces (bOk follows the
                // answer); otherwise only an error is shown and bOk stays true.
                if (bOnStart)
                    bOk = MessageBox.Show(string.Format("Error while loading replace configuration file. {0}. Replace will not be applied. Do you want to continue?", e.Message), owner.Title,
                            MessageBoxButton.YesNo, MessageBoxImage.Error) == MessageBoxResult.Yes;
                else
                    MessageBox.Show(string.Format("Error while loading replace configuration file. {0}.", e.Message), owner.Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            var viewModel = new PluginRuntimeConfigViewModel();
            viewModel.FromReplacesViewModels(replacesViewModels);
            viewModel.FromPluginConfigModel(_configModel);

            var view = new PluginRuntimeConfigView(viewModel)
            {
                Owner = owner
            };

            bOk = view.ShowDialog() == true;

            if (bOk)
            {
                viewModel.AppendToReplaces(_configModel.Replaces);
                viewModel.ToPluginConfigModel(_configModel);
            }
        }

        #endregion

        #region ControlWindowPluginBase overrides

        /// <summary>
        /// Steps run in a set order: groups before the projections, sources before LoadDataBase,
        /// and Reload after it so the visitor already has the selected player and projections. The
        /// add track is reset before SelectAppearanceType, which needs the selected player found by
        /// LoadDataBase. The preview window is added to the dependency list even when it is null.
        /// </summary>
        protected override void StartDataUpdating()
        {
            if (String.IsNullOrEmpty(_configModel.GroupsFile) == false)
            {
                try
                {
                    LoadGroups(GetFullPath(_configModel.GroupsFile), _groups);
                }
                catch (TitlePluginException exception)
                {
                    _logger?.LogText(string.Concat("Unable to load group file. File name: ", _configModel.GroupsFile, ".\n Exception: ", exception.ToString()));
                }
            }

            InitializeDynamicSources();
            _tableManager.CreateDatabaseMgr();
            _tableManager.LoadGameInfo(false);

            var windowsWithReplaceTextBlocksWriteLocal = new List<StaticInfoWindow> (_titleWnds);
            windowsWithReplaceTextBlocksWriteLocal.Add(_previewWnd);
            _txtBlockDepndencyLoader.LoadDependencies(windowsWithReplaceTextBlocksWriteLocal.ToArray(), _tableManager.GameInfoDict);

            LoadDataBase();
            _dynInfoSrcMgr.Reload();

            _sbStates[s_addSbIndex] = null;
            _storyboardsQueues[s_addSbIndex].Clear();

            SelectAppearanceType();
        }

        /// <summary>
        /// A database release failure is logged and teardown goes on, so the sources and player
        /// state are still cleared.
        /// </summary>
        protected override void StopDataUpdating()
        {
            try
            {
                _tableManager.FreeDatabaseMgr();
            }
            catch(Exception e)
            {
                _logger?.LogText($"Exception during stop data updating. {e}");
            }

            DeinitializeDynamicSources();

            _team1ProjectedPlayer.Clear();
            _team2ProjectedPlayer.Clear();
            _allPlayers.Clear();
            _selectedPlayer = null;
            _selectedPlayerFromBase = null;
        }

        /// <summary>
        /// The main track is reset; with a first window it restarts at the appearance with fresh
        /// next-step counters, and without one it stays null.
        /// </summary>
        protected override void StartInternal()
        {
            _sbStates[s_simpleSbIndex] = null;
            _storyboardsQueues[s_simpleSbIndex].Clear();

            if (_titleWnds[0] != null)
            {
                _bSecondPagePreviewShowed = false;
                _sbStates[s_simpleSbIndex] = _sbStates[s_simpleSbIndex] ?? new StoryboardState<TitleWindowStoryboardTypes>();
                _sbStates[s_simpleSbIndex].SbType = TitleWindowStoryboardTypes.AppearanceSb;
                _sbStates[s_simpleSbIndex].Tag = null;
                _sbStates[s_simpleSbIndex].CurrFrame = 0;
                _sbStates[s_simpleSbIndex].DurationInFrames = (int)(_titleWnds[0].GetStoryboardDuration(TitleWindowStoryboardTypes.AppearanceSb).TotalMilliseconds / Constants.s_frameDuration);

                _nextSbIndex = 0;
                _nextSbPrerenderdIndex = 0;
                _renderedStoryboards.Clear();
                this._nextSbCount = _titleWnds?[0]?.NextSbCount ?? 0;
            }

            _bShowFIFOStopBalloon = true;
        }

        protected override void TakeInternal()
        {
            RaiseTitleAnimationFIFOStop(true, 0);
        }

        /// <summary>
        /// Each stop request plays one next step while steps remain and returns false; once every
        /// step has been triggered it unpauses the player so the queued disappearance plays, and
        /// returns true. With two steps, the first two requests advance and the third stops; with
        /// none, the first request stops. It also returns false while the next step is not yet
        /// ready or the player is not paused.
        /// </summary>
        protected override bool StopInternal()
        {
            if (CanDoNext())
            {
                DoNext();
                return false;
            }
            else if (_nextSbIndex == _nextSbCount)
            {
                _fifoPlayer?.UnpausedAtFrame(0);
                RaiseTitleAnimationStopping();
                return true;
            }

            return false;
        }

        protected override void AbortInternal()
        {

        }

        public override void SetLogger(ILogger logger)
        {
            _csvParamsSource.SetLogger(logger);
            base.SetLogger(logger);
        }

        #endregion

        #region ITitlePluginWithPreview interface

        /// <summary>
        /// The preview control is placed in the first Viewbox found among the children of the
        /// parent's Canvas content, and the parent is remembered only when such a Viewbox exists.
        /// </summary>
        public void ShowPreview(UserControl parent)
        {
            _previewWnd = new StaticInfoWindow();

            if(_previewWnd == null)
            {
                throw new OutOfMemoryException("Unable to allocate preview window.");
            }

            string filename = GetFullPath(XamlFile);
            if (String.IsNullOrEmpty(filename))
                throw new TitlePluginException("Preview Xaml file isn't selected");

            _previewWnd.LoadXaml(filename);
            _previewWnd.GetUserControl(out UserControl userCtrl);

            if (userCtrl == null)
                throw new TitlePluginException("Unable to initialize preview title window in five info plug-in.");

            Canvas canvasCtrl = parent.Content as Canvas;
            if (canvasCtrl != null)
            { 
                foreach (var child in canvasCtrl.Children)
                {
                    Viewbox viewboxCtrl = child as Viewbox;
                    if (viewboxCtrl != null)
                    {
                        _previewParentWnd = parent;
                        viewboxCtrl.Child = userCtrl;
                        _previewWnd.StartPreviewAnimation();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Also ends data updating, then detaches the preview control on the parent's dispatcher
        /// thread, queued when called from another thread.
        /// </summary>
        public void HidePreview()
        {
            if (_previewWnd == null)
            {
                return;
            }

            StopDataUpdating();

            _previewWnd.StopPreviewAnimation();

            if (_previewParentWnd == null)
            {
                return;
            }

            if (!_previewParentWnd.Dispatcher.CheckAccess())
            {
                _previewParentWnd.Dispatcher.BeginInvoke((Action)(() =>
                {
                    HidePreviewInternal();
                }));
            }
            else
            {
                HidePreviewInternal();
            }
        }

        /// <summary>
        /// Empties every Viewbox in the canvas, then removes the control in case it is a direct
        /// child.
        /// </summary>
        private void HidePreviewInternal()
        {
            _previewWnd.GetUserControl(out UserControl userCtrl);

            if (_previewParentWnd == null)
            {
                return;
            }

            Canvas canvasCtrl = _previewParentWnd.Content as Canvas;
            if (canvasCtrl != null)
            {
                foreach (var child in canvasCtrl.Children)
                {
                    Viewbox viewboxCtrl = child as Viewbox;
                    if (viewboxCtrl != null)
                    {
                        viewboxCtrl.Child = null;
                    }
                }

                canvasCtrl.Children.Remove(userCtrl);
            }
        }

        public bool IsShowPreview()
        {
            return _configModel.ShowPreview;
        }

        #endregion

        #region ICloneable interface

        /// <summary>
        /// Only the configuration and project path are copied; assigning through the property
        /// applies the XAML file and database address to the clone.
        /// </summary>
        public object Clone()
        {
            var cloned = new StaticInfoPlugin();

            cloned.ConfigModel = (PluginConfigModel)(_configModel.Clone());

            cloned.m_projectPath = this.m_projectPath;

            return cloned;
        }

        #endregion

        #region ITitleDataObjectUser interface

        /// <summary>
        /// The plugin type is registered only when groups and player selection are both on, with
        /// the same type and Id that LoadAndPreparePlayersParams later uses to fetch this plugin's
        /// own selection.
        /// </summary>
        public void SetDataObject(ITitleDataObject obj)
        {
            _titleDataObject = obj;

            if (_configModel.UseGroups && _configModel.UsePlayerSelection)
            {
                if (_titleDataObject != null)
                {
                    _titleDataObject.RegisterType(new TypeDesc()
                    {
                        FriendlyName = _configModel.Title,
                        Type = typeof(StaticInfoPlugin),
                        MaxSelectedPlayers = (int)_configModel.MaxPlayersCount,
                        TypeId = _configModel.Id
                    });
                }
            }
        }
        #endregion

        #region IDynamicInfoVisitor interface

        /// <summary>
        /// The "Period" info is expanded into the period parameters; any other info becomes a game
        /// parameter named by its Name.
        /// </summary>
        public void Visit(DynamicInfo info)
        {
            if (info.Name == s_period)
            {
                ProcessPeriod(info.Value, _dynInfoParams);
            }
            else
            {
                var xamlParamName = string.Format(StandartXamlParamsSource.s_gameParamTemplate, info.Name);
                _dynInfoParams[xamlParamName] = info.Value;
            }
        }

        /// <summary>
        /// Every team info is stored under its own team and, for the selected team, again under
        /// "N".
        /// </summary>
        public void Visit(TeamDynamicInfo info)
        {
            var xamlParamName = string.Format(StandartXamlParamsSource.s_teamParamTemplate, info.TeamId, info.Name);
            _dynInfoParams[xamlParamName] = info.Value;

            // Team infos carry the XAML ids ("1", "2"); _selectedTeamId is a base id ("0", "1").
            if (info.TeamId == (_selectedTeamId == Constants.s_team1BaseId ? Constants.s_team1XamlId : Constants.s_team2XamlId))
            {
                xamlParamName = string.Format(StandartXamlParamsSource.s_teamParamTemplate, Constants.s_teamNXamlId, info.Name);
                _dynInfoParams[xamlParamName] = info.Value;
            }
        }

        /// <summary>
        /// Player infos carry base team ids. Each goes to the selected player when the team matches
        /// (the ButtonId check is inside), to its own team's slots, and also to the "N" slots when
        /// that team is the selected one.
        /// </summary>
        public void Visit(PlayerDynamicInfo info)
        {
            if (_selectedPlayer != null)
            { 
                if (info.TeamId == _selectedPlayer.TeamId.ToString())
                {
                    AddDynInfoParam4SelectedPlayer(info);
                }
            }

            if (info.TeamId == Constants.s_team1BaseId)
            {
                AddDynInfoParam4Team(info, Constants.s_team1XamlId, _team1ProjectedPlayer);
                if (_selectedTeamId == Constants.s_team1BaseId)
                {
                    AddDynInfoParam4Team(info, Constants.s_teamNXamlId, _team1ProjectedPlayer);
                }
            }

            if (info.TeamId == Constants.s_team2BaseId)
            {
                AddDynInfoParam4Team(info, Constants.s_team2XamlId, _team2ProjectedPlayer);
                if (_selectedTeamId != Constants.s_team1BaseId)
                {
                    AddDynInfoParam4Team(info, Constants.s_teamNXamlId, _team2ProjectedPlayer);
                }
            }
        }

        /// <summary>
        /// Only the first projected slot whose ButtonId equals the player id is filled. An existing
        /// value is overwritten here, as is the selected-player param.
        /// </summary>
        private void AddDynInfoParam4Team(PlayerDynamicInfo info, string teamXamlId, Dictionary<int, TablesManager.PlayerDesc> teamProjectedPlayers)
        {
            foreach (var proj in teamProjectedPlayers)
            {
                // E.g. slot 3 whose ButtonId equals the info's player id, with info name "Goals"
                // for the mirrored team, fills "Team_N_Player_3_Goals".
                if (proj.Value.KeyValueDict.TryGetValue(s_playerButtonIdParamName, out var buttonId) && buttonId == info.PlayerId)
                {
                    var xamlParamName = string.Format(s_playerParamTemplate, teamXamlId, proj.Key, info.Name);
                    if (_dynInfoParams.ContainsKey(xamlParamName) == false)
                    {
                        _dynInfoParams.Add(xamlParamName, info.Value);
                    }
                    else
                    {
                        _dynInfoParams[xamlParamName] = info.Value;
                    }
                        
                    break;
                }
            }
        }

        private void AddDynInfoParam4SelectedPlayer(PlayerDynamicInfo info)
        {
            if (_selectedPlayerFromBase == null)
            {
                return;
            }

            // The database player's ButtonId must equal the info's player id; the value is written
            // as "Player_<name>".
            if (_selectedPlayerFromBase.KeyValueDict.TryGetValue(s_playerButtonIdParamName, out var buttonId) && buttonId == info.PlayerId)
            {
                var xamlParamName = string.Format(s_selectedPlayerParamTemplate, info.Name);
                if (_dynInfoParams.ContainsKey(xamlParamName) == false)
                {
                    _dynInfoParams.Add(xamlParamName, info.Value);
                }
                else
                {
                    _dynInfoParams[xamlParamName] = info.Value;
                }
            }
        }

        #endregion

        #region ITimerUser interface

        public void SetTimerObject([MarshalAs(UnmanagedType.IUnknown), In]object timerObj)
        {
            // A timer object that does not implement the expected interface becomes null, which
            // also clears the timer held by the info source.
            SportTime = timerObj as ISLVHLSportTime;
        }

        #endregion
    }
}
