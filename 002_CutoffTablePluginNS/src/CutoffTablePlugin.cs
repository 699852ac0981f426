/*
 * Builds a paged table of race participants and renders it as a title overlay. StartDataUpdating
 * fills _rankingParticipants from one of four sources: the SK tables, a CSV file, the patrol teams
 * table, or a race client that reports back through SkiClient_ScheduleInitialized. Main-window
 * text comes from race and ranking parameters. AnimationThread runs per thread number on its own
 * window: under _nextLock it takes the next storyboard and frame from NextFrameParams and a free
 * buffer from NextBuffer, renders the window into that buffer and queues itself again on the
 * dispatcher. The storyboard state moves from appearance to idle, then through any queued step or
 * disappearance storyboards, and ends stopped; NextStep queues steps and moves the page index, and
 * the IStoryboardChangingCallback methods fill the cells for the new page. A preview window shows
 * the same rows with its own page index, and StartInternal must run before animation so the wait
 * handles and storyboard state exist.
 */
using System;

using System.Xml;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;

using Ski123Client;

using TitlePluginsInterfaces;

using TablesManagerNS;

using System.IO;

using System.Threading;

using System.ComponentModel;
using CsvHelper;
using CsvHelper.Configuration;

namespace CutoffTablePluginNS
{
    /// <summary>
    /// Holds all configuration, loaded rows and animation state of one title; Clone copies only the
    /// configuration, so a clone starts with no windows, rows, client or data objects.
    /// </summary>
    [IsTitlePluginAttribute]
    internal class CutoffTablePlugin : TitlePluginBase,
                                     ICloneable,
                                     IXamlChecker,
                                     ITitlePluginWithGUI,
                                     IGeneralDataObjectUser,
                                     ITitleDataObjectUser,
                                     ITitlePluginWithPreview,
                                     IStoryboardChangingCallback
    {
        #region static fields
        
        /// <summary>
        /// Attribute names for LoadInternal and SaveInternal; RaceId, RankId, SkiAddress, SKRaceId,
        /// RankLap and PartBib are also the keys read from data objects in dataObj_onDataChanged.
        /// </summary>
        private static string s_xmlFieldShow = "ShowOnStart";
        private static string s_xmlFieldRaceId = "RaceId";
        private static string s_xmlFieldRankId = "RankId";
        private static string s_xmlFieldSkiAddress = "SkiAddress";
        private static string s_xmlFieldCellXaml = "CellXaml";
        private static string s_xmlFieldUseAbsoluteTime = "AbsoluteTime";
        private static string s_xmlFieldShowPreview = "ShowPreview";
        private static string s_xmlFieldUseSK = "UseSK";
        private static string s_xmlFieldUseCSV = "UseCSV";
        private static string s_xmlFieldCSVFile = "CSVFile";
        private static string s_xmlFieldDelimiter = "Delimiter";
        private static string s_xmlFieldQuote = "Quote";
        private static string s_xmlFieldShowTeamParticipants = "ShowTeamParticipants";
        private static string s_xmlFieldShowTeamOnStart = "ShowTeamOnStart";
        private static string s_xmlFieldUsePatrolTable = "UsePatrolTable";
        private static string s_xmlFieldPartBib = "PartBib";
        private static string s_xmlFieldSKRankLap = "RankLap";
        private static string s_xmlFieldSKRaceId = "SKRaceId";
        private static string s_xmlFieldSKRankId = "SKRankId";

        /// <summary>
        /// Keys put into each participant's PartPorperties dictionary by the loaders; most loaders
        /// add Bib first, so a later field with the same name is skipped by their ContainsKey
        /// checks.
        /// </summary>
        private static string s_xamlParamTime = "Time";
        private static string s_xamlParamRank = "Rank";
        private static string s_xamlParamOrder = "Order";
        private static string s_xamlParamBib = "Bib";
        private static string s_xamlParamStartDate = "StartDate";

        /// <summary>
        /// Custom DateTime formats: for 1 h 5 min 3.4 s, H:mm:ss.f gives 1:05:03.4, m:ss.f gives
        /// 5:03.4 and s.f gives 3.4; the start format drops the tenths.
        /// </summary>
        private static string s_timeHourFormat = "H:mm:ss.f";
        private static string s_timeHourFormat4Start = "H:mm:ss";
        private static string s_timeMinFormat = "m:ss.f";
        private static string s_timeSecFormat = "s.f";

        /// <summary>
        /// Shared descriptors for the fixed storyboards; NextFrameParams and
        /// ProcessFirstStoryboardFrame compare _currSb against them to choose transitions, while
        /// each step storyboard is a new descriptor carrying its own step number.
        /// </summary>
        private static readonly StepStoryboardDesc s_appearanceSb = new StepStoryboardDesc(0, CutoffTableWindow.TitleWindowStoryboardTypes.AppearanceSb);
        private static readonly StepStoryboardDesc s_disappearanceSb = new StepStoryboardDesc(0, CutoffTableWindow.TitleWindowStoryboardTypes.DisappearanceSb);
        private static readonly StepStoryboardDesc s_idleSb = new StepStoryboardDesc(0, CutoffTableWindow.TitleWindowStoryboardTypes.IdleSb);
        public static readonly StepStoryboardDesc s_stoppedSb = new StepStoryboardDesc(0, CutoffTableWindow.TitleWindowStoryboardTypes.Stopped);

        #endregion

		#region private fields

        /// <summary>
        /// _stepNumber numbers queued step storyboards from 0 after each start; _currSbFrame is the
        /// frame inside the current storyboard and _currSbDuration is its length in milliseconds.
        /// </summary>
        private int _stepNumber;
		private int _currSbFrame = 0;
        private double _currSbDuration = 0;
        /// <summary>
        /// True from StartInternal until the stopped state is reached or AbortInternal runs;
        /// AnimationThread stops rescheduling once it is false, and the config dialogs open only
        /// while it is false.
        /// </summary>
        private bool _bStarted;
        private bool _bShowOnStart;
        /// <summary>
        /// Storyboards waiting to follow the current one; NextStep and StopInternal fill the queue
        /// and NextFrameParams drains it, all under _nextLock.
        /// </summary>
        private Queue<StepStoryboardDesc> _storyboardQueue = new Queue<StepStoryboardDesc>();
        private StepStoryboardDesc _currSb = s_appearanceSb;
        
        /// <summary>
        /// Milliseconds per rendered frame: a storyboard ends once _currSbFrame * 20 reaches its
        /// duration, so a 1000 ms storyboard yields frames 0 to 50.
        /// </summary>
        private double _frameDuration = 20;
		
		/// <summary>
		/// One window per animation thread, indexed by threadNum; InitializeInternal replaces this
		/// array with one sized to the processor count, and window 0 supplies the cell counts,
		/// storyboard durations and element names used for all.
		/// </summary>
		private CutoffTableWindow[] _titleWnds = new CutoffTableWindow[2];
        private string _skiAddress = "203.0.113.10";
        private string _raceId = string.Empty;
        /// <summary>
        /// Ranking number used with _raceId by the race client and the table manager; LoadInternal
        /// resets it to 0 when the attribute is not an integer.
        /// </summary>
        private int _rankNumber = 12;
        private clsSKI123Client _raceClient;
        /// <summary>
        /// Element names found in the loaded XAML: text blocks and images of a table cell, and text
        /// blocks of the main window. The loaders fetch only parameters with these names.
        /// </summary>
        private readonly List<string> _cellTitleWindowTextBlocksNames = new List<string>();
        private readonly List<string> _cellTitleWindowImagesNames = new List<string>();
        private readonly List<string> _mainTitleWindowTextBlocksNames = new List<string>();
        /// <summary>
        /// Rows of the table in display order; each page is a slice of CellsCount rows starting at
        /// _startPartIndex or _startPartIndexPreview.
        /// </summary>
        private readonly List<RankingParticipantDesc> _rankingParticipants = new List<RankingParticipantDesc>();
        /// <summary>
        /// Set in the client callback and read by StartDataUpdating and NextStep; volatile so those
        /// reads see the callback's write. DeinitSkiClient clears it.
        /// </summary>
        private volatile bool _bSkiInitialized;
        /// <summary>
        /// Signalled when the client callback finishes, with or without an error; StartDataUpdating
        /// resets it before connecting and then waits on it.
        /// </summary>
        private readonly ManualResetEvent _skiConnectedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Milliseconds: the first wait for the callback, then a longer wait used only once the
        /// callback has begun.
        /// </summary>
        private const int _skiWaitConnectInterval = 1000;
        private const int _skiWaitLoadInterval = 5000;
        private string _cellXamlFile = string.Empty;
        private readonly GUIWindow _guiWnd;
        /// <summary>
        /// Table manager for the patrol-table and race-client modes; _skTableManager serves the SK
        /// mode and _BDTableManager the standard parameters of the CSV mode.
        /// </summary>
        private readonly BiathlonTableManager _tableManager = new BiathlonTableManager();
        /// <summary>
        /// First row shown on the output windows and on the preview. The SK, CSV and patrol loads
        /// and the client callback reset both to 0, and each step moves them by one page.
        /// </summary>
        private int _startPartIndex;
        private int _startPartIndexPreview;
        /// <summary>
        /// Direction of the pending step, true for forward; NextStep sets it before the index
        /// moves.
        /// </summary>
        private bool _bStepForward = true;
        private bool _bStepForwardPreview = true;
        /// <summary>
        /// Data objects subscribed to onDataChanged, guarded by a lock on the list itself.
        /// </summary>
        private readonly List<IGeneralDataObject> _dataObjects = new List<IGeneralDataObject>();
        private bool _bUseAbsoluteTime;
        private CutoffTableWindow _previewWnd;
        private bool _bShowPreview = true;
        private UserControl _previewParentWnd;
        /// <summary>
        /// Guards _storyboardQueue, the page move in NextStep and the frame and buffer choice in
        /// AnimationThread, so each storyboard frame is paired with exactly one global shot number.
        /// </summary>
        private readonly object _nextLock = new object();
        /// <summary>
        /// Source switches: SaveInternal keeps at most one of _bUseSK, _bUseCSV and
        /// _bUsePatrolTeamsTable true, in that order of priority, and StartDataUpdating tests them
        /// in the same order.
        /// </summary>
        private bool _bUseSK = true;
        /// <summary>
        /// In SK mode ShowTeamOnStart takes priority over ShowTeamParticipants; with both false,
        /// the ranking results are loaded.
        /// </summary>
        private bool _bShowTeamParticipants = true;
        private bool _bShowTeamOnStart = true;
        private BiathlonSKTableManager _skTableManager = new BiathlonSKTableManager();
        private string _skRankLap = string.Empty;
        private string _skRankId = string.Empty;
        private string _skRaceId = string.Empty;
        /// <summary>
        /// Team bib used by the team and patrol loaders; the member rows are bibs 10*bib+1 to
        /// 10*bib+5, so bib 3 gives 31 to 35.
        /// </summary>
        private int _participantBib = 1;
        /// <summary>
        /// Set in StartInternal to the free-buffer event followed by the animation stop event;
        /// NextBuffer relies on that order.
        /// </summary>
        private System.Threading.WaitHandle[] _waitHandles;
        private bool _bUseCSV = false;
        private string _CSVFile = String.Empty;
        /// <summary>
        /// CSV delimiter and quote; only the first character of _quote is passed to the parser.
        /// </summary>
        private string _delimiter = ",";
        private string _quote = "\"";
        private bool _bUsePatrolTeamsTable = false;
        private ITitleDataObject _titleDataObject;
        private readonly StandartXamlParamsSource _standartParamsSource;
        /// <summary>
        /// Main-window values for CSV mode. The standard parameters, data-object values and the
        /// first CSV row under CSV_1_ names are merged here by key.
        /// </summary>
        private Dictionary<string, string> _csvMainParams = new Dictionary<string, string>();
	    private readonly TablesManagerNS.TablesManager _BDTableManager = new TablesManagerNS.TablesManager();
		#endregion

		#region ctor

		public CutoffTablePlugin()
        {
            // Both the GUI window and the standard parameter source receive this instance;
            // _BDTableManager is already set here because field initializers run before the
            // constructor body.
            _guiWnd = new GUIWindow(this);
		    _standartParamsSource = new StandartXamlParamsSource(_BDTableManager, this);
        }
		#endregion

        #region interfaces implementation

        /// <summary>
        /// Checks a given XAML file by loading it into a throwaway window 0. A null list throws
        /// before any loading, and state is set to Ok first and then overwritten by the window's
        /// check.
        /// </summary>
        public void CheckXAML(string fileName, List<AbsentElementDesc> elements, out PluginState state)
        {
            state = PluginState.Ok;
            if (elements == null)
            {
                throw new ArgumentNullException("elements");
            }
            new CutoffTableWindow(0, this).CheckXaml(fileName, elements, out state);
        }

        /// <summary>
        /// Patrol mode. Each main text block takes the participant value for _participantBib if
        /// there is one, else the race value, else the ranking value; rename lookups apply to the
        /// race and ranking values only. Five member rows are then built. Any exception ends the
        /// load quietly and keeps the rows built so far.
        /// </summary>
        private void LoadPatrolTeamsDataBase()
        {
            try
            {
                foreach (var name in _mainTitleWindowTextBlocksNames)
                {
                    string raceVal;
                    _tableManager.GetRaceParam(_raceId, name, out raceVal);

                    string category;
                    _tableManager.GetRankingParam(_raceId, _rankNumber, name, out category);

                    string participantVal;
                    _tableManager.GetPatrolParticipantParam(_raceId, _participantBib.ToString(), name, out participantVal);

                    if (_tableManager != null && _tableManager.RenameDict != null && _tableManager.RenameDict.ContainsKey(raceVal))
                        raceVal = _tableManager.RenameDict[raceVal];
                    if (_tableManager != null && _tableManager.RenameDict != null && _tableManager.RenameDict.ContainsKey(category))
                        category = _tableManager.RenameDict[category];

                    for (int wndIndex = 0; wndIndex < _titleWnds.Length; wndIndex++)
                    {
                        if (_titleWnds[wndIndex] != null)
                        {
                            if (!String.IsNullOrEmpty(participantVal)) _titleWnds[wndIndex].SetTextBlockText(name, participantVal);
                            else if (!String.IsNullOrEmpty(raceVal)) _titleWnds[wndIndex].SetTextBlockText(name, raceVal);
                            else _titleWnds[wndIndex].SetTextBlockText(name, category);
                        }
                    }
                    if (_previewWnd != null)
                    {
                        if (!String.IsNullOrEmpty(participantVal)) _previewWnd.SetTextBlockText(name, participantVal);
                        else if (!String.IsNullOrEmpty(raceVal)) _previewWnd.SetTextBlockText(name, raceVal);
                        else _previewWnd.SetTextBlockText(name, category);
                    }
                }

                _rankingParticipants.Clear();
                // For bib 2 this runs from 21 to 25. Each row starts with its Bib and gets one
                // value for every cell text block and image name that the table has a value for.
                for (int listindex = _participantBib * 10 + 1; listindex <= _participantBib * 10 + 5; listindex++)
                {
                    var newParticipant = new RankingParticipantDesc();
                    newParticipant.PartPorperties.Add(s_xamlParamBib, listindex.ToString());
                    foreach (var name in _cellTitleWindowTextBlocksNames)
                    {
                        LoadPatrolParticipantParamFromTableManager(name, newParticipant, listindex);
                    }
                    foreach (var name in _cellTitleWindowImagesNames)
                    {
                        LoadPatrolParticipantParamFromTableManager(name, newParticipant, listindex);
                    }
                    _rankingParticipants.Add(newParticipant);

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds one member value after the rename lookup and trimming; empty values are skipped,
        /// and a name already present keeps its first value.
        /// </summary>
        private void LoadPatrolParticipantParamFromTableManager(string partParamName, RankingParticipantDesc participant, int nBip)
        {
            string partVal;
            _tableManager.GetPatrolParticipantParam(_raceId, nBip.ToString(), partParamName, out partVal);

            if (!String.IsNullOrEmpty(partVal))
            {
                if (_tableManager.RenameDict != null && _tableManager.RenameDict.ContainsKey(partVal))
                {
                    partVal = _tableManager.RenameDict[partVal];
                }

                if (!participant.PartPorperties.ContainsKey(partParamName))
                {
                    participant.PartPorperties.Add(partParamName, partVal.Trim());
                }
            }

        }
        /// <summary>
        /// SK start list. Main text blocks take the static race value, else the ranking value, and
        /// keep their old text when both are empty. Each competitor gets one row with Bib,
        /// StartDate as H:mm:ss when present, and every SKGetCompetitor_Result property whose name
        /// matches a cell text block.
        /// </summary>
        private void LoadSKTeamOnStart()
        {
            try
            {
                // Loads the tables for _skRaceId first; the lookups below read what this load
                // filled.
                _skTableManager.LoadDataBase(_skRaceId);
                

                foreach (var name in _mainTitleWindowTextBlocksNames)
                {
                    string raceVal;
                    _skTableManager.GetRaceParamStatic(_skRaceId, name, out raceVal);

                    string categoryVal;
                    _skTableManager.GetRankingParamStatic(_skRaceId, _skRankId, _skRankLap, name, out categoryVal);

                    for (int wndIndex = 0; wndIndex < _titleWnds.Length; wndIndex++)
                    {
                        if (_titleWnds[wndIndex] != null)
                        {
                            if (!String.IsNullOrEmpty(raceVal)) _titleWnds[wndIndex].SetTextBlockText(name, raceVal);
                            else if (!String.IsNullOrEmpty(categoryVal)) _titleWnds[wndIndex].SetTextBlockText(name, categoryVal);
                        }
                    }
                    if (_previewWnd != null)
                    {
                        if (!String.IsNullOrEmpty(raceVal)) _previewWnd.SetTextBlockText(name, raceVal);
                        else if (!String.IsNullOrEmpty(categoryVal)) _previewWnd.SetTextBlockText(name, categoryVal);
                    }
                }

                _rankingParticipants.Clear();
                        // Property metadata is looked up by name for each cell text block; a name
                        // with no matching property is skipped.
                        var props = typeof(SKGetCompetitor_Result);

			
                        foreach (var compItem in _skTableManager.Competitors)
                        {

                            var newParticipant = new RankingParticipantDesc();
                            newParticipant.PartPorperties.Add(s_xamlParamBib, compItem.Bib.ToString());

                            if (compItem.StartDate.HasValue) newParticipant.PartPorperties.Add(s_xamlParamStartDate, compItem.StartDate.Value.ToString(s_timeHourFormat4Start));

                    foreach (var name in _cellTitleWindowTextBlocksNames)
                    {
                        var property = props.GetProperty(name);
                        if (property != null)
                        {
                            // A property that is null gives an empty string and is skipped.
                            string paramValue =  Convert.ToString(property.GetValue(compItem, null));
                            if (!String.IsNullOrEmpty(paramValue) && !newParticipant.PartPorperties.ContainsKey(name))
                                newParticipant.PartPorperties.Add(name, paramValue);

                        }
                    }

                            _rankingParticipants.Add(newParticipant);

                    
                }


            }
            catch (Exception ex)
            {
                // Any failure ends the load; rows already added stay in the list.
                string s = ex.Message;
                
            }
        }


        /// <summary>
        /// SK team members. Main text blocks take the race value, else the ranking value, else the
        /// team value for _participantBib. Five member rows follow, each filled from the
        /// team-member lookup keyed by team bib and member bib.
        /// </summary>
        private void LoadSKTeamParticipants()
        {
            try
            {
                _skTableManager.LoadDataBase(_skRaceId);

                foreach (var name in _mainTitleWindowTextBlocksNames)
                {
                    string raceVal;
                    _skTableManager.GetRaceParamStatic(_skRaceId, name, out raceVal);

                    string category;
                    _skTableManager.GetRankingParamStatic(_skRaceId, _skRankId , _skRankLap, name, out category);

                    string participantVal;
                    _skTableManager.GetTeamParam(_skRaceId, _participantBib.ToString(), name, out participantVal);

                    for (int wndIndex = 0; wndIndex < _titleWnds.Length; wndIndex++)
                    {
                        if (_titleWnds[wndIndex] != null)
                        {
                            if (!String.IsNullOrEmpty(raceVal)) _titleWnds[wndIndex].SetTextBlockText(name, raceVal);
                            else if (!String.IsNullOrEmpty(category)) _titleWnds[wndIndex].SetTextBlockText(name, category);
                            else _titleWnds[wndIndex].SetTextBlockText(name, participantVal);
                        }
                    }
                    if (_previewWnd != null)
                    {
                        if (!String.IsNullOrEmpty(raceVal)) _previewWnd.SetTextBlockText(name, raceVal);
                        else if (!String.IsNullOrEmpty(category)) _previewWnd.SetTextBlockText(name, category);
                        else _previewWnd.SetTextBlockText(name, participantVal);
                    }
                }

                _rankingParticipants.Clear();

                // Member bibs 10*bib+1 to 10*bib+5 are passed as strings together with the team
                // bib.
                for (int competitorIndex = _participantBib * 10 + 1; competitorIndex <= _participantBib * 10 +5; competitorIndex++)
                {
                    var newParticipant = new RankingParticipantDesc();
                    newParticipant.PartPorperties.Add(s_xamlParamBib, competitorIndex.ToString());
                    foreach (var name in _cellTitleWindowTextBlocksNames)
                    {
                        string paramValue;

                        _skTableManager.GetTeamParticipanParam(_skRaceId, _participantBib.ToString(), competitorIndex.ToString(), name, out paramValue);

                            if (
                                !String.IsNullOrEmpty(paramValue) &&
                                !newParticipant.PartPorperties.ContainsKey(name))
                                newParticipant.PartPorperties.Add(name, paramValue);
                    }
                    _rankingParticipants.Add(newParticipant);

                }


            }
            catch (Exception ex)
            {
                string s = ex.Message;

            }
        }

        /// <summary>
        /// Formats a time difference with a leading plus and drops zero hours and minutes. A parsed
        /// value of 1 min 5.3 s gives +1:05.3, 7.4 s gives +7.4, and 1 h 2 min 3.4 s gives
        /// +1:02:03.4. Text that DateTime.TryParse rejects gives an empty string.
        /// </summary>
        private string GetDiffTimerString(string diffTimer)
        {
            DateTime d = DateTime.MinValue;
            if (!DateTime.TryParse(diffTimer, out d)) return string.Empty;

            if (d.Hour == 0)
            {
                if (d.Minute == 0)
                    return d.ToString(string.Format("+{0}", s_timeSecFormat));

                return d.ToString(string.Format("+{0}", s_timeMinFormat));
            }
            return d.ToString(string.Format("+{0}", s_timeHourFormat));
        }

        /// <summary>
        /// SK ranking. Main text blocks take the race value, else the ranking value. Rows come from
        /// GetRankingResults in the order returned; each gets Bib, Rank and a Time, then
        /// participant values and matching result properties for the cell text blocks.
        /// </summary>
        private void LoadSKDataBase()
        {
            try
            {
                _skTableManager.LoadDataBase(_skRaceId);
                

                foreach (var name in _mainTitleWindowTextBlocksNames)
                {
                    string raceVal;
                    _skTableManager.GetRaceParamStatic(_skRaceId, name, out raceVal);

                    string categoryVal;
                    _skTableManager.GetRankingParamStatic(_skRaceId, _skRankId, _skRankLap, name, out categoryVal);

                    for (int wndIndex = 0; wndIndex < _titleWnds.Length; wndIndex++)
                    {
                        if (_titleWnds[wndIndex] != null)
                        {
                            if (!String.IsNullOrEmpty(raceVal)) _titleWnds[wndIndex].SetTextBlockText(name, raceVal);
                            else _titleWnds[wndIndex].SetTextBlockText(name, categoryVal);
                        }
                    }
                    if (_previewWnd != null)
                    {
                        if (!String.IsNullOrEmpty(raceVal)) _previewWnd.SetTextBlockText(name, raceVal);
                        else _previewWnd.SetTextBlockText(name, categoryVal);
                    }
                }

                _rankingParticipants.Clear();
				

                var rankingResults = _skTableManager.GetRankingResults(_skRaceId, _skRankId, _skRankLap);

                foreach (var compItem in rankingResults)
                {

                    var newParticipant = new RankingParticipantDesc();
                    string value = String.Empty;
                    _skTableManager.GetParticipantParamStatic(_skRaceId, compItem.ID.ToString(), s_xamlParamBib, out value);
                    newParticipant.PartPorperties.Add(s_xamlParamBib, value);
                    newParticipant.PartPorperties.Add(s_xamlParamRank, compItem.Place.ToString());
                    // The leader's row, and every row in absolute mode, shows the check time; the
                    // others show the difference. A missing CheckDate becomes DateTime.MinValue,
                    // which prints as 0:00.0.
                    if (_bUseAbsoluteTime || compItem.Place == 1)
                    {
                        DateTime checkTime = compItem.CheckDate.HasValue ? compItem.CheckDate.Value : DateTime.MinValue;
                        // Times under one hour use m:ss.f, so 0:12:34.5 prints as 12:34.5; longer
                        // times keep the hour.
                        if (checkTime.Hour == 0)
                        {
                            newParticipant.PartPorperties.Add(s_xamlParamTime, checkTime.ToString(string.Format("{0}", s_timeMinFormat)));
                        }
                        else
                        {
                            newParticipant.PartPorperties.Add(s_xamlParamTime, checkTime.ToString(string.Format("{0}", s_timeHourFormat)));
                        }
                    }
                    else
                    {
                        newParticipant.PartPorperties.Add(s_xamlParamTime, GetDiffTimerString(compItem.DiffTimer));
                    }



                    // Participant values are added before result properties, so on a name clash
                    // the participant lookup wins.
                    foreach (var name in _cellTitleWindowTextBlocksNames)
                    {
                        string paramValue;

                        _skTableManager.GetParticipantParamStatic(_skRaceId, compItem.ID.ToString(), name, out paramValue);
                        

                            if (
                                !String.IsNullOrEmpty(paramValue) &&
                                !newParticipant.PartPorperties.ContainsKey(name))
                                newParticipant.PartPorperties.Add(name, paramValue);

                    }
                
                    {

                        // Each SKGetCheckPlace2_Result property named like a cell text block is
                        // added. A property whose read or ToString throws, such as a null value,
                        // is skipped by the empty catch.
                        var props = typeof(SKGetCheckPlace2_Result).GetProperties();

                        for (int i = 0; i < props.Length; i++)
                        {
                            try
                            {
                                string ss = props[i].Name;
                                if (_cellTitleWindowTextBlocksNames.Contains(props[i].Name))
                                {
                                    string sval = props[i].GetValue(compItem, null).ToString();

                                    if (!newParticipant.PartPorperties.ContainsKey(ss))
                                        newParticipant.PartPorperties.Add(ss, sval);
                                }
                            }
                            catch
                            {
                            }
                        }

                        _rankingParticipants.Add(newParticipant);
                    }
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }
        }
        #region CSV parsing

        /// <summary>
        /// Reads a CSV file into the rows. The first record is the header, with any i: or s: prefix
        /// removed, and each later record becomes one row keyed by header. The row list is cleared
        /// first, so a failing file leaves it empty or holding only the rows read before the
        /// failure; errors are only logged.
        /// </summary>
        void LoadCSVBase(string csvFileName, string delimiter, char quote)
        {
            _rankingParticipants.Clear();

            Configuration config = new Configuration();

            config.Delimiter = delimiter;
            config.Quote = quote;

            try
            {
                string[] headers = null;

                using(StreamReader reader = System.IO.File.OpenText(csvFileName))
                {
                    using(CsvReader csvFile = new CsvReader(reader,config))
                    {
                        int counter = 0;

                        while (true)
                        {
                            // Parser.Read returns null at the end of the input, which ends the
                            // loop.
                            String[] line = csvFile.Parser.Read();

                            if(line == null)
                                break;

                            if (counter == 0)
                            {
                                headers = line;

                                // For example, i:Bib becomes Bib and s:Name becomes Name; other
                                // headers stay as they are.
                                for(int i=0;i<headers.Length;i++)
                                {
                                    if(headers[i].StartsWith("i:") || headers[i].StartsWith("s:"))
                                    {
                                        headers[i] = headers[i].Substring(2);
                                    }
                                }

                                ++counter;
                                continue;
                            }

                            RankingParticipantDesc rankingParticipant = new RankingParticipantDesc();
                            // Columns beyond the shorter of header and record are dropped, so a
                            // short record simply lacks the trailing keys. A repeated header makes
                            // Add throw, which ends the read through the general catch.
                            for (int i = 0; i < headers.Length && i < line.Length; i++)
                            {
                                // A value starting with a backslash or slash is treated as a path
                                // and resolved with GetFullPath; an empty cell is stored as it is.
                                char currSymb = line[i].Length > 0 ? line[i][0] : '\0';

                                if (currSymb == '\\' || currSymb == '/')
                                {
                                    rankingParticipant.PartPorperties.Add(headers[i], GetFullPath(line[i]));
                                }
                                else
                                {
                                    rankingParticipant.PartPorperties.Add(headers[i], line[i]);
                                }
                            }
                            _rankingParticipants.Add(rankingParticipant);

                            ++counter;
                        }
                    }
                }
            }
            catch(ParserException e)
            {
                if (_logger != null)
                    _logger.LogText("Error during csv parsing. " + e.Message + ".");
            }
            catch (ReaderException e)
            {
                if (_logger != null)
                    _logger.LogText("Error during csv reading. " + e.Message + ".");
            }
            catch (Exception e)
            {
                if (_logger != null)
                    _logger.LogText("Error during csv preparation. " + e.Message + ".");              
            }
        }

        #endregion
        /// <summary>
        /// Passes xamlParams to _standartParamsSource with the preview window when it exists, or
        /// else window 0. The team prefix is the first selected player's team id, or
        /// Constants.s_team1BaseId when no player is selected.
        /// </summary>
        private void PrepareStandartParams(Dictionary<string, string> xamlParams)
        {
            List<PlayerDesc> players = new List<PlayerDesc>();
            if (_titleDataObject != null)
                _titleDataObject.GetSelectedPlayers(players);

            string sTeamParamPrefix = players.Count > 0 ? players[0].TeamId.ToString() : Constants.s_team1BaseId;
            
            string sTeamPlayer = String.Empty;

            if (players.Count > 0)
                sTeamPlayer = players[0].PlayerNumber.ToString();

            _standartParamsSource.LoadAndPrepareParams(_previewWnd ?? _titleWnds[0], sTeamParamPrefix, xamlParams);
        }

        /// <summary>
        /// Copies every pair under the prefixed name and overwrites existing keys; with prefix
        /// CSV_1_, the key Name becomes CSV_1_Name.
        /// </summary>
        private void CopyWithPrefix(Dictionary<string, string> fromParams, Dictionary<string, string> toParams, string szPrefix)
        {
            foreach (var pair in fromParams)
            {
                string destParamName = szPrefix + pair.Key;
                toParams[destParamName] = pair.Value;
            }
        }


        /// <summary>
        /// Sets each main text block whose name is a key of xamlParams on every output window and
        /// the preview; blocks with no key keep their text.
        /// </summary>
        private void LoadCSVMainParams(Dictionary<string,string> xamlParams)
        {
            foreach (var name in _mainTitleWindowTextBlocksNames)
            {
                if (xamlParams.ContainsKey(name))
                {
                    string val = xamlParams[name];

                    for (int wndIndex = 0; wndIndex < _titleWnds.Length; wndIndex++)
                    {
                        if (_titleWnds[wndIndex] != null)
                        {
                            _titleWnds[wndIndex].SetTextBlockText(name, val);
                        }
                    }
                    if (_previewWnd != null)
                    {
                        _previewWnd.SetTextBlockText(name, val);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any existing client, so there is at most one client and one subscription. With
        /// an empty address no client is created, and the connection wait in StartDataUpdating runs
        /// out.
        /// </summary>
        private void InitSkiClient()
        {
            DeinitSkiClient();
            if (!String.IsNullOrEmpty(_skiAddress))
            {
                _raceClient = new clsSKI123Client(_skiAddress);
                _raceClient.ScheduleInitialized += SkiClient_ScheduleInitialized;
            }
        }

        /// <summary>
        /// Unsubscribes before shutting the client down, so no later schedule callback reaches this
        /// instance. It also clears _bSkiInitialized so the next start connects again.
        /// </summary>
        private void DeinitSkiClient()
        {
            if (_raceClient != null)
            {
                _raceClient.ScheduleInitialized -= SkiClient_ScheduleInitialized;
                _raceClient.Showdown();
                _raceClient = null;
                _bSkiInitialized = false;
            }
        }

        private void SetRaceId()
        {
            var general = _raceClient.GeneralData();

            var rt = general.Races;

            _raceId = rt.Rows[0].ItemArray[rt.RaceIdColumn.Ordinal].ToString();
        }
		/// <summary>
		/// Runs when the client reports its schedule ready. It loads the tables, builds the rows,
		/// resets both pages to the start going forward, fills the windows and signals
		/// _skiConnectedEvent. The event is also set after an error, so StartDataUpdating is not
		/// kept waiting on a failed load.
		/// </summary>
		private void SkiClient_ScheduleInitialized()
		{
			try
			{
				// Set before the slow load, so StartDataUpdating, seeing it after its first wait,
				// waits the longer interval instead of going on.
				_bSkiInitialized = true;
				_tableManager.LoadDataBase(true, true, true, true, false);
				LoadSkiDataBase();
        _startPartIndex = 0;
        _startPartIndexPreview = 0;
        _bStepForward = true;
        _bStepForwardPreview = true;
        FillTitleWindows();
				_skiConnectedEvent.Set();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Cutoff table plug-in", MessageBoxButton.OK, MessageBoxImage.Error);
				_skiConnectedEvent.Set();
			}
		}

        /// <summary>
        /// Pushes the same parameter set to every existing output window and to the preview.
        /// </summary>
        private void SetXamlParams(Dictionary<string, string> xamlParams)
        {
            foreach (var wnd in _titleWnds)
            {
                if (wnd != null)
                    wnd.SetSeveralParams(xamlParams);
            }

            if (_previewWnd != null)
                _previewWnd.SetSeveralParams(xamlParams);
        }

        /// <summary>
        /// Each main text block takes the race value, else the ranking value for _rankNumber,
        /// renamed when RenameDict maps it; names with neither value are left out of xamlParams.
        /// </summary>
        private void PrepareSkiXamlParams(Dictionary<string, string> xamlParams)
        {
            foreach (var name in _mainTitleWindowTextBlocksNames)
            {
                string val;

                _tableManager.GetRaceParam(_raceId, name, out val);

                if (val == string.Empty)
                {
                    _tableManager.GetRankingParam(_raceId, _rankNumber, name, out val);
                }

                if (val != string.Empty)
                {
                    string newVal = string.Empty;
                    if (_tableManager.RenameDict != null && _tableManager.RenameDict.TryGetValue(val, out newVal))
                        val = newVal;

                    xamlParams.Add(name, val);
                }
            }
        }

        /// <summary>
        /// Builds rows from the race client's ranking _rankNumber. When the race data cannot be
        /// fetched or the ranking is absent, the method returns before clearing, so the previous
        /// rows stay.
        /// </summary>
        private void FillRankingParticipants()
        {
            dsClientRace raceData = null;  
            try
            {
                raceData = _raceClient.RaceData(_raceId);
            }
            catch  
            {

            }

            if (raceData == null)
            {
                return;
            }

            dsClientRace.RankingsRow rankings = raceData.Rankings.FindByRankingNr(_rankNumber);

            if (rankings == null)
            {
                return;
            }

            int resultCount = rankings.ResultTable.Rows.Count;

            var props = typeof(dsClientRace.ResultListRow).GetProperties();

            _rankingParticipants.Clear();
            
            for (int i = 0; i < resultCount; i++)
            {
                var result = rankings.get_Result(i);

                var participant = result.Participant;

                var newParticipant = new RankingParticipantDesc();

                if (participant != null)
                {
                    newParticipant.PartPorperties.Add(s_xamlParamBib, participant.Bib.ToString());
                }
                // Absolute mode shows the score for everyone. Otherwise rank 1 shows its score and
                // the others show their difference, with an empty difference shown as +0.0.
                if (_bUseAbsoluteTime)
                {
                    newParticipant.PartPorperties.Add(s_xamlParamTime, result.Score);
                }
                else
                {
                    if (result.Rank == "1")
                    {
                        newParticipant.PartPorperties.Add(s_xamlParamTime, result.Score);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(result.Diff))
                            newParticipant.PartPorperties.Add(s_xamlParamTime, "+0.0");
                        else
                            newParticipant.PartPorperties.Add(s_xamlParamTime, result.Diff);
                    }
                }
                newParticipant.PartPorperties.Add(s_xamlParamOrder, result.Order.ToString());
                newParticipant.PartPorperties.Add(s_xamlParamRank, result.Rank);

                // Participant parameters are loaded only when the result has a participant.
                if (participant != null)
                {
                    foreach (var name in _cellTitleWindowTextBlocksNames)
                    {
                        LoadParticipantParamFromTableManager(name, newParticipant,participant.Id);
                    }
                    foreach (var name in _cellTitleWindowImagesNames)
                    {
                        LoadParticipantParamFromTableManager(name, newParticipant, participant.Id);
                    }
                }


                // Adds result-row properties of string or int type that are named like any cell or
                // main element, renamed and trimmed, unless the name is already filled; a property
                // that throws on reading is skipped.
                for (int j = 0; j < props.Length; j++)
                {
                    try
                    {
                        string paramName = props[j].Name;
                        if (string.Compare(props[j].PropertyType.Name, typeof(string).Name, true) == 0 ||
                            string.Compare(props[j].PropertyType.Name, typeof(int).Name, true) == 0)
                        {
                            if (_cellTitleWindowTextBlocksNames.Contains(paramName) ||
                                _cellTitleWindowImagesNames.Contains(paramName) ||
                                _mainTitleWindowTextBlocksNames.Contains(paramName))
                            {
                                string val = props[j].GetValue(result, null).ToString();

                                if (_tableManager != null && _tableManager.RenameDict != null && _tableManager.RenameDict.ContainsKey(val))
                                    val = _tableManager.RenameDict[val];

                                if (!newParticipant.PartPorperties.ContainsKey(paramName))
                                    newParticipant.PartPorperties.Add(paramName, val.Trim());
                            }
                        }
                    }
                    catch 
                    {
                    }
                }
                  
                _rankingParticipants.Add(newParticipant);
            }
        }

        /// <summary>
        /// Fetches one participant value by row id. Empty values are skipped; others are renamed
        /// when mapped, trimmed and added unless the name is already present.
        /// </summary>
        private void LoadParticipantParamFromTableManager(string paramName, RankingParticipantDesc participant, string rowId)
        {
            string val;
            _tableManager.GetParticipantParam(rowId, paramName, out val);

            if (!String.IsNullOrEmpty(val))
            {
                if (_tableManager.RenameDict != null && _tableManager.RenameDict.ContainsKey(val))
                    val = _tableManager.RenameDict[val];

                if (!participant.PartPorperties.ContainsKey(paramName))
                    participant.PartPorperties.Add(paramName, val.Trim());
            }


        }

        /// <summary>
        /// An exception while building the main parameters skips FillRankingParticipants and leaves
        /// the rows as they were; all exceptions are swallowed.
        /// </summary>
        private void PrepareSkiParams(Dictionary<string, string> xamlParams)
        {
            try
            {
                PrepareSkiXamlParams(xamlParams);

                FillRankingParticipants();
            }
            catch 
            {
            }

        }


        /// <summary>
        /// Rebuilds the main parameters and rows from the race client, then pushes the parameters
        /// to the windows; the cells are filled separately by FillTitleWindows or the step
        /// callbacks.
        /// </summary>
        private void LoadSkiDataBase()
        {
            Dictionary<string, string> xamlParams = new Dictionary<string, string>();
            PrepareSkiParams(xamlParams);
            SetXamlParams(xamlParams);
        }


        /// <summary>
        /// Redraws every output window at _startPartIndex and the preview at
        /// _startPartIndexPreview; FillTitleWindow skips null windows.
        /// </summary>
        private void FillTitleWindows()
        {
            try
            {
                var participantsNum = _rankingParticipants.Count;

                for (int wndIndex = 0; wndIndex < _titleWnds.Length; wndIndex++)
                {
                    FillTitleWindow(_titleWnds[wndIndex], _startPartIndex);
                }
                FillTitleWindow(_previewWnd, _startPartIndexPreview);
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Hides all cells, then shows both cell sets of each slot with the row at startPartIndex
        /// plus the slot number. With 10 cells, 23 rows and start 20, slots 0 to 2 show rows 20 to
        /// 22 and slots 3 to 9 stay hidden.
        /// </summary>
        private void FillTitleWindow(CutoffTableWindow wnd, int startPartIndex)
        {
            if (wnd != null)
            {
                for (int count = 0; count < wnd.CellsCount; count++)
                {
                    wnd.SetVisibilityCellA(count, Visibility.Hidden);
                    wnd.SetVisibilityCellB(count, Visibility.Hidden);
                }
                for (int count = 0; count < wnd.CellsCount &&
                    count + startPartIndex < _rankingParticipants.Count; count++)
                {
                    wnd.SetCellAParams(count, _rankingParticipants[count + startPartIndex].PartPorperties);
                    wnd.SetCellBParams(count, _rankingParticipants[count + startPartIndex].PartPorperties);
                    wnd.SetVisibilityCellA(count, Visibility.Visible);
                    wnd.SetVisibilityCellB(count, Visibility.Visible);
                }
            }
        }

        /// <summary>
        /// Moves the preview page one step in the chosen direction, clamped to 0 and the row count.
        /// It loads the new page into the B cells and hides both cells of the slots past the last
        /// row; exceptions are swallowed.
        /// </summary>
        private void BeginStepPreview()
        {
            try
            {
                if (_previewWnd != null)
                {
                    var participantsNum = _rankingParticipants.Count;

                    if (_bStepForwardPreview)
                    {
                        _startPartIndexPreview += _previewWnd.CellsCount;
                        _startPartIndexPreview = _startPartIndexPreview >= participantsNum ? participantsNum : _startPartIndexPreview;
                    }
                    else
                    {
                        _startPartIndexPreview -= _previewWnd.CellsCount;
                        _startPartIndexPreview = _startPartIndexPreview < 0 ? 0 : _startPartIndexPreview;
                    }

                    int count = 0;
                    for (;
                         (count < _previewWnd.CellsCount) &&
                         (count + _startPartIndexPreview < participantsNum);
                         count++)
                    {
                        _previewWnd.SetCellBParams(count, _rankingParticipants[count + _startPartIndexPreview].PartPorperties);
                    }

                    // count is never negative after the fill loop, so the empty slots are hidden
                    // even when no row falls on this page.
                    for (; (count >= 0) && (count < _previewWnd.CellsCount); count++)
                    {
                        _previewWnd.SetVisibilityCellB(count, Visibility.Hidden);
                        _previewWnd.SetVisibilityCellA(count, Visibility.Hidden);
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        private void EndStepPreview()
        {
            try
            {

                if (_previewWnd != null)
                {
                    var participantsNum = _rankingParticipants.Count;

                    int count = 0;
                    for (;
                         (count < _previewWnd.CellsCount) &&
                         (count + _startPartIndexPreview < participantsNum);
                         count++)
                    {
                        _previewWnd.SetCellAParams(count, _rankingParticipants[count + _startPartIndexPreview].PartPorperties);
                    }

                    for (; (count > 0) && (count < _previewWnd.CellsCount); count++)
                    {
                        _previewWnd.SetVisibilityCellA(count, Visibility.Hidden);
                        _previewWnd.SetVisibilityCellB(count, Visibility.Hidden);
                    }

                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Moves the output page by window 0's cell count in the current direction and clamps it to
        /// 0 and the row count; with 10 cells and 23 rows, 10 goes to 20 forward and to 0 backward.
        /// NextStep calls this as soon as the step is queued, so the step callbacks later read the
        /// moved index.
        /// </summary>
        private void MakeStep()
        {
            var participantsNum = _rankingParticipants.Count;

            if (_bStepForward)
            {
                _startPartIndex += _titleWnds[0].CellsCount;
                _startPartIndex = _startPartIndex >= participantsNum ? participantsNum : _startPartIndex;
            }
            else
            {
                _startPartIndex -= _titleWnds[0].CellsCount;
                _startPartIndex = _startPartIndex < 0 ? 0 : _startPartIndex;
            }
        }

        /// <summary>
        /// Runs when a step storyboard becomes current on window threadNum. It loads the page at
        /// _startPartIndex into the B cells and hides both cells of the slots past the last row;
        /// failures are logged.
        /// </summary>
        private void BeginStep(int threadNum)
        {
            try
            {
                var participantsNum = _rankingParticipants.Count;
                var currWnd = _titleWnds[threadNum];

                int count = 0;
                for (;
                     (count < currWnd.CellsCount) &&
                     (count + _startPartIndex < participantsNum);
                     count++)
                {
                    currWnd.SetCellBParams(count, _rankingParticipants[count + _startPartIndex].PartPorperties);
                }

                for (; (count >= 0) && (count < currWnd.CellsCount); count++)
                {
                    currWnd.SetVisibilityCellB(count, Visibility.Hidden);
                    currWnd.SetVisibilityCellA(count, Visibility.Hidden);
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                    _logger.LogText(string.Format("CutoffTablePlugin: Exception in BeginStep. {0}", ex));
            }
        }

        /// <summary>
        /// Runs on a step storyboard's last frame and loads the same page into the A cells. Empty
        /// slots are hidden only when at least one row was loaded, since the second loop needs
        /// count above 0.
        /// </summary>
        private void EndStep(int threadNum)
        {
            try
            {
                var participantsNum = _rankingParticipants.Count;
                var currWnd = _titleWnds[threadNum];
                int count = 0;
                for (;
                     (count < currWnd.CellsCount) &&
                     (count + _startPartIndex < participantsNum);
                     count++)
                {
                    currWnd.SetCellAParams(count, _rankingParticipants[count + _startPartIndex].PartPorperties);
                }

                for (; (count > 0) && (count < currWnd.CellsCount); count++)
                {
                    currWnd.SetVisibilityCellA(count, Visibility.Hidden);
                    currWnd.SetVisibilityCellB(count, Visibility.Hidden);
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                    _logger.LogText(string.Format("CutoffTablePlugin: Exception in EndStep. {0}", ex));
            }
        }

        /// <summary>
        /// Starts the disappearance on window threadNum by hiding the B cell of each slot that has
        /// a row. When at least one slot has a row, both cells of the remaining slots are hidden
        /// too.
        /// </summary>
        private void BeginDisappearance(int threadNum)
        {
            try
            {
                var participantsNum = _rankingParticipants.Count;
                var currWnd = _titleWnds[threadNum];
                int count = 0;
                for (;
                     (count < currWnd.CellsCount) &&
                     (count + _startPartIndex < participantsNum);
                     count++)
                {
                    currWnd.SetVisibilityCellB(count, Visibility.Hidden);
                }

                for (; (count > 0) && (count < currWnd.CellsCount); count++)
                {
                    currWnd.SetVisibilityCellA(count, Visibility.Hidden);
                    currWnd.SetVisibilityCellB(count, Visibility.Hidden);
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                    _logger.LogText(string.Format("CutoffTablePlugin: Exception in BeginDisappearance. {0}", ex));
            }

        }

        /// <summary>
        /// Reloads race-client data when connected, unpauses the player, then steps the preview and
        /// queues a step storyboard for the output. Each step happens only when rows remain past
        /// the next page in the forward sense, whatever the direction: with 23 rows and 10 cells, a
        /// page at 10 can step and a page at 20 cannot.
        /// </summary>
        public void NextStep(bool bStepForward)
        {
            if (_bSkiInitialized)
            {
                LoadSkiDataBase();
            }
            if (_fifoPlayer != null)
                _fifoPlayer.UnpausedAtFrame(0);
            if (_previewWnd != null)
            {
                int nextPreviewStartIndex = _startPartIndexPreview;

                nextPreviewStartIndex += _previewWnd.CellsCount;
                nextPreviewStartIndex = nextPreviewStartIndex >= _rankingParticipants.Count
                    ? _rankingParticipants.Count
                    : nextPreviewStartIndex;

                if (_rankingParticipants.Count > nextPreviewStartIndex)
                {
                    _bStepForwardPreview = bStepForward;
                    BeginStepPreview();
                    _previewWnd.StartNextStepAnimation();
                }
            }
            if (_bStarted)
            {
                int nextStartIndex = _startPartIndex;

                nextStartIndex += _titleWnds[0].CellsCount;
                nextStartIndex = nextStartIndex >= _rankingParticipants.Count
                    ? _rankingParticipants.Count
                    : nextStartIndex;

                if (_rankingParticipants.Count > nextStartIndex)
                {
                    // Queuing the storyboard and moving the index under _nextLock ensures
                    // AnimationThread cannot take the step before the index has moved.
                    lock (_nextLock)
                    {
                        _bStepForward = bStepForward;
                        // Each step gets the next number, so successive step storyboards are
                        // distinct descriptors.
                        _storyboardQueue.Enqueue(new StepStoryboardDesc(_stepNumber++, CutoffTableWindow.TitleWindowStoryboardTypes.StepSb));
                        MakeStep();
                    }
                }
            }
        }

        /// <summary>
        /// On frame 0 of the current storyboard, raises the matching event: running for appearance,
        /// stopping for disappearance, and run for idle after pausing the player at the current
        /// shot. For the stopped state it clears _bStarted. It runs before the frame advances, on
        /// the first call that finds frame 0.
        /// </summary>
        private void ProcessFirstStoryboardFrame()
        {
            if (_currSbFrame == 0)
            {
                if (_currSb == s_appearanceSb)
                {
                    RaiseTitleAnimationRunning();
                }
                else if (_currSb == s_disappearanceSb)
                {
                    RaiseTitleAnimationStopping();
                }
                else if (_currSb == s_idleSb)
                {
                    if (_fifoPlayer != null)
                        _fifoPlayer.PauseAtFrame(_globalShot);
                    RaiseTitleAnimationRun();
                }
                else if (_currSb == s_stoppedSb)
                {
                    _bStarted = false;
                }
            }
        }

        /// <summary>
        /// Advances the shared storyboard state by one frame and reports the storyboard and frame
        /// to draw; when not started, or stopped, it returns the current values unchanged. A
        /// finished idle storyboard with nothing queued holds its last frame. A finished
        /// storyboard, or idle with work queued, switches to idle when nothing is queued, to
        /// stopped after disappearance, and otherwise to the next queued storyboard. A switch takes
        /// the new duration from window 0 and restarts at frame 0.
        /// </summary>
        private void NextFrameParams(int threadNum, out StepStoryboardDesc sbType, out int frameNum)
        {
            if (_bStarted)
            {
                ProcessFirstStoryboardFrame();
				
				if (_currSb != s_stoppedSb)
                {
                    // With 20 ms frames and a 3000 ms idle storyboard, frame 150 reaches the
                    // duration and is held until NextStep or StopInternal queues something.
                    if (!(_currSbFrame * _frameDuration >= _currSbDuration && _currSb == s_idleSb && _storyboardQueue.Count == 0))
                    {
                        // Queued work interrupts idle at once, without waiting for idle to end.
                        if (_currSbFrame * _frameDuration >= _currSbDuration || (_currSb == s_idleSb && _storyboardQueue.Count > 0))
                        {
                            // A finished disappearance leads to stopped even when steps are still
                            // queued, because that branch is tested before dequeuing.
                            if(_storyboardQueue.Count == 0 && _currSb != s_disappearanceSb)
                            {
                                _currSb = s_idleSb;
                            }
                            else if(_currSb == s_disappearanceSb)
                            {
								_currSb = s_stoppedSb;
								if (_fifoPlayer != null) 
									_fifoPlayer.StopAtFrame(_globalShot % 2 == 0 ? _globalShot - 2 : _globalShot - 3);
								_bStarted = false;
                            }
                            else if (_storyboardQueue.Count > 0)
                            {
                                _currSb = _storyboardQueue.Dequeue();
                            }
                            switch (_currSb.SbType)
                            {
                                case CutoffTableWindow.TitleWindowStoryboardTypes.AppearanceSb:
                                    _currSbDuration = _titleWnds[0].AppearanceSbDuration.TotalMilliseconds;
                                    break;
                                case CutoffTableWindow.TitleWindowStoryboardTypes.DisappearanceSb:
                                    _currSbDuration = _titleWnds[0].DisappearanceSbDuration.TotalMilliseconds;
                                    break;
                                case CutoffTableWindow.TitleWindowStoryboardTypes.IdleSb:
                                    _currSbDuration = _titleWnds[0].IdleSbDuration.TotalMilliseconds;
                                    break;
                                case CutoffTableWindow.TitleWindowStoryboardTypes.StepSb:
                                    _currSbDuration = _titleWnds[0].StepSbDuration.TotalMilliseconds;
                                    break;
                                case CutoffTableWindow.TitleWindowStoryboardTypes.Stopped:
                                    // The stopped state takes the appearance duration;
                                    // NextFrameParams does not advance it afterwards.
                                    _currSbDuration = _titleWnds[0].AppearanceSbDuration.TotalMilliseconds;
                                    break;
                            }
                            _currSbFrame = 0;
                        }
                        else if (_currSbFrame * _frameDuration < _currSbDuration)
                        {
                            ++_currSbFrame;
                        }
                    }
                }
            }
            // Outputs the current state, so a caller during the stopped state keeps getting the
            // stopped descriptor, which ends AnimationThread's rescheduling.
            frameNum = _currSbFrame;
            sbType = _currSb;
        }

        /// <summary>
        /// Takes a free buffer from the region FIFO and waits on _waitHandles while none is free;
        /// when the stop event wakes the wait, it leaves with a null buffer. The global shot
        /// counter rises on each call, even without a buffer, and its new value is returned.
        /// </summary>
        private void NextBuffer(out int globalShot, out byte[] buffer)
        {
            lock (m_regionFifo)
            {
                buffer = null;
                do
                {
                    m_regionFifo.GetFreeBuffer(out buffer);
                    int res;
                    // WaitAny gives the index of the signalled handle: index 0, the free-buffer
                    // event, retries, and any other index breaks out.
                    if ((buffer == null) && ((res = WaitHandle.WaitAny(_waitHandles)) != 0))
                    {
                        break;
                    }
                } while (buffer == null);
                ++_globalShot;
                globalShot = _globalShot;
            }
        }

        #endregion

        #region abstract members realization

        protected override void DeinitializeInternal()
		{
			// Drops all windows; DeinitializeTitleWndInternal and the animation code need
			// InitializeInternal to create the array again before use.
			_titleWnds = null;
		}

		protected override void DeinitializeTitleWndInternal(int titleWndNum)
		{
			_titleWnds[titleWndNum] = null;
		}

		/// <summary>
		/// Sizes the window array to one window per processor, replacing the two-slot default;
		/// InitializeTitleWndInternal then fills it by index.
		/// </summary>
		protected override void InitializeInternal(int processorsNum, int fifoSize)
		{
			_titleWnds = new CutoffTableWindow[processorsNum];
		}

		/// <summary>
		/// Reads settings from the plugin element. A missing attribute reads as an empty string, so
		/// booleans and numbers fall back to their defaults: ShowOnStart and ShowPreview true, the
		/// other flags false, RankId 0 and PartBib 0. Missing strings overwrite fields with empty
		/// values, while an empty delimiter or quote keeps the current one. An exception ends the
		/// read with the fields set so far.
		/// </summary>
		protected override void LoadInternal(XmlElement pluginElement)
		{
			if (pluginElement == null)
			{
				throw new ArgumentNullException("pluginElement");
			}
            try
            {
                if (!bool.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldShow).ToString(), out _bShowOnStart))
                {
                    _bShowOnStart = true;
                }
                _raceId = pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldRaceId).ToString();
                _skRaceId = pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldSKRaceId).ToString();
                _skRankId = pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldSKRankId).ToString();
                _skRankLap = pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldSKRankLap).ToString();
                if (!int.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldRankId).ToString(), out _rankNumber))
                {
                    _rankNumber = 0;
                }
                _skiAddress = pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldSkiAddress).ToString();
                _cellXamlFile = pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldCellXaml).ToString();
                if (!bool.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldUseAbsoluteTime).ToString(), out _bUseAbsoluteTime))
                {
                    _bUseAbsoluteTime = false;
                }
                if (!bool.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldShowPreview).ToString(), out _bShowPreview))
                {
                    _bShowPreview = true;
                }
                if (!bool.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldUseSK).ToString(), out _bUseSK))
                {
                    _bUseSK = false;
                }
                if (!bool.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldShowTeamParticipants).ToString(), out _bShowTeamParticipants))
                {
                    _bShowTeamParticipants = false;
                }
                if (!bool.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldShowTeamOnStart).ToString(), out _bShowTeamOnStart))
                {
                    _bShowTeamOnStart = false;
                }

                _CSVFile = pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldCSVFile).ToString();
                
                string sTmpDelim  = pluginElement.GetAttribute(s_xmlFieldDelimiter).ToString();
                if (sTmpDelim.Length > 0)
                    _delimiter = sTmpDelim;

                sTmpDelim = pluginElement.GetAttribute(s_xmlFieldQuote).ToString();
                if (sTmpDelim.Length > 0)
                    _quote = sTmpDelim;

                if (!bool.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldUseCSV).ToString(), out _bUseCSV))
                    _bUseCSV = false;


                if (!bool.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldUsePatrolTable).ToString(), out _bUsePatrolTeamsTable))
                    _bUsePatrolTeamsTable = false;

                // On a non-integer value int.TryParse stores 0 in _participantBib, unlike
                // dataObj_onDataChanged, which falls back to 1.
                int.TryParse(pluginElement.GetAttribute(CutoffTablePlugin.s_xmlFieldPartBib).ToString(), out _participantBib);
                    
            }
            catch
            {
            }

		}

		/// <summary>
		/// Writes all settings back. Before writing, it makes the source flags exclusive in the
		/// order SK, CSV, patrol table and stores the result in the fields too. For example, UseSK
		/// true with UseCSV true saves UseCSV as false, and either of them true saves
		/// UsePatrolTable as false.
		/// </summary>
		protected override void SaveInternal(XmlElement pluginElement)
		{
			if (pluginElement == null)
			{
				throw new ArgumentNullException("pluginElement");
			}

			pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldShow, _bShowOnStart.ToString());
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldRaceId, _raceId);
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldSKRaceId, _skRaceId);
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldSKRankId, _skRankId);
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldSKRankLap, _skRankLap);
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldRankId, _rankNumber.ToString());
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldSkiAddress, _skiAddress);
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldCellXaml, _cellXamlFile);
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldUseAbsoluteTime, _bUseAbsoluteTime.ToString());
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldShowPreview, _bShowPreview.ToString());
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldUseSK, _bUseSK.ToString());

            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldShowTeamParticipants, _bShowTeamParticipants.ToString());
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldShowTeamOnStart, _bShowTeamOnStart.ToString());

            _bUseCSV = _bUseSK ? false : _bUseCSV;
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldUseCSV, _bUseCSV.ToString());
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldCSVFile, _CSVFile);
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldDelimiter, _delimiter);
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldQuote, _quote);

            _bUsePatrolTeamsTable = _bUseSK || _bUseCSV ? false : _bUsePatrolTeamsTable;
            pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldUsePatrolTable, _bUsePatrolTeamsTable.ToString());
		    pluginElement.SetAttribute(CutoffTablePlugin.s_xmlFieldPartBib, _participantBib.ToString());
		}

        /// <summary>
        /// Opens the design-time dialog only when not started; otherwise it returns with bOk true.
        /// Paths are shown in full and stored relative to m_projectPath, and a closed or cancelled
        /// dialog leaves every field as it was.
        /// </summary>
        protected override void ShowConfigDialogInternal(Window owner, out bool bOk)
        {
            bOk = true;
            if (!_bStarted)
            {
                var dlg = new PluginConfigDialog();
                dlg.XamlFile = GetFullPath(_xamlFile);
                dlg.CellXamlFile = GetFullPath(_cellXamlFile);
                dlg.UseDefaultXaml = m_bUseDefaultFile;
                dlg.UseAbsoluteTime = _bUseAbsoluteTime;
                dlg.DatabaseAddr = _skiAddress;
                dlg.ShowPreview = _bShowPreview;
                dlg.Plugin = this;
                dlg.Owner = owner;
                dlg.UseSK = _bUseSK;
                dlg.ShowTeamParticipants = _bShowTeamParticipants;
                dlg.ShowTeamOnStart = _bShowTeamOnStart;
                dlg.UseCSV = _bUseCSV;
                dlg.CSVFile = GetFullPath(_CSVFile);
                dlg.Delimiter = _delimiter;
                dlg.Quote = _quote;
                dlg.UsePatrolTable = _bUsePatrolTeamsTable;
                if ((bOk = dlg.ShowDialog() ?? false) == true)
                {
                    _xamlFile = MakeRelativePath(m_projectPath, dlg.XamlFile);
                    _cellXamlFile = MakeRelativePath(m_projectPath, dlg.CellXamlFile);
                    m_bUseDefaultFile = dlg.UseDefaultXaml;
                    _skiAddress = dlg.DatabaseAddr;
                    _bUseAbsoluteTime = dlg.UseAbsoluteTime;
                    _bShowPreview = dlg.ShowPreview;
                    _bUseSK = dlg.UseSK;
                    _bShowTeamParticipants = dlg.ShowTeamParticipants;
                    _bShowTeamOnStart = dlg.ShowTeamOnStart;
                    _bUseCSV = dlg.UseCSV;
                    _CSVFile = MakeRelativePath(m_projectPath, dlg.CSVFile);
                    _delimiter = dlg.Delimiter;
                    _quote = dlg.Quote;
                    _bUsePatrolTeamsTable = dlg.UsePatrolTable;
                }
            }
        }

        /// <summary>
        /// Opens the race selection dialog when not started, and at start only if ShowOnStart is
        /// set; on OK it takes the new show flag, race id and rank number. bOk stays true when no
        /// dialog opens.
        /// </summary>
        protected override void ShowRunTimeConfigDialogInternal(Window owner, bool bOnStart, out bool bOk)
        {
            bOk = true;
            if (!_bStarted)
            {
                if ((bOnStart && _bShowOnStart) || !bOnStart)
                {
                    var dlg = new RunTimeConfigDialog(_skiAddress, _raceId, _rankNumber);
                    dlg.ShowOnStart = _bShowOnStart;
                    dlg.Owner = owner;
                    if ((bOk = dlg.ShowDialog() ?? false) == true)
                    {
                        _bShowOnStart = dlg.ShowOnStart;
                        _raceId = dlg.RaceId;
                        _rankNumber = dlg.RankdId;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares a run. It sets the wait handles NextBuffer needs, restarts step numbering and
        /// puts the state at frame 0 of appearance, using window 0's appearance duration or 0
        /// without a window. It then empties the queue and marks the run started.
        /// </summary>
        protected override void StartInternal()
        {
            _waitHandles = new WaitHandle[] { m_regionFifo.HasFreeEvent, m_animationStopEvent };
            _stepNumber = 0;
            _currSb = s_appearanceSb;
            _currSbDuration = _titleWnds[0] == null ? 0 : _titleWnds[0].AppearanceSbDuration.TotalMilliseconds;
            _currSbFrame = 0;
            _storyboardQueue.Clear();
            _bStarted = true;
        }

        /// <summary>
        /// Unpauses the player and queues disappearance; NextFrameParams plays it after the current
        /// storyboard, or at once from idle, and then stops. Returns true without waiting for any
        /// of that.
        /// </summary>
        protected override bool StopInternal()
        {
            if (_fifoPlayer != null)
                _fifoPlayer.UnpausedAtFrame(0);
            lock (_nextLock)
            {
                _storyboardQueue.Enqueue(s_disappearanceSb);
            }
            return true;
        }

        protected override void AbortInternal()
        {
            // Clears _bStarted at once, so NextFrameParams freezes the state and AnimationThread
            // stops rescheduling after its current frame.
            _bStarted = false;
        }

        protected override void UpdateThread()
        {
        }

        /// <summary>
        /// Loads rows from the chosen source, testing SK, CSV, patrol table and race client in that
        /// order. The first three load at once and redraw from page 0. The race-client mode
        /// connects when not yet connected, and otherwise reloads and redraws at the current pages.
        /// </summary>
        protected override void StartDataUpdating()
        {
            if (_bUseSK)
            {
                if (_bShowTeamOnStart)
                {
                    LoadSKTeamOnStart();

                }
                else if (_bShowTeamParticipants)
                {
                    LoadSKTeamParticipants();
                }
                else
                {
                    LoadSKDataBase();
                }
                _startPartIndex = 0;
                _startPartIndexPreview = 0;
                _bStepForward = true;
                _bStepForwardPreview = true;
                FillTitleWindows();
            }
            else if (_bUseCSV)
            {
                string fullCSVName = GetFullPath(_CSVFile);
                // An empty CSV path throws before any table manager is created.
                if (String.IsNullOrEmpty(fullCSVName))
                    throw new ArgumentException("CSV file isn't selected");


                _BDTableManager.CreateDatabaseMgr();

                PrepareStandartParams(_csvMainParams);

                // Only the first character of _quote is passed as the quote character.
                LoadCSVBase(fullCSVName, _delimiter, _quote[0]);

                
                // The first CSV row is also exposed to the main window under CSV_1_ names. It is
                // merged after the standard parameters, so it overwrites any standard value with
                // the same prefixed name.
                if (_rankingParticipants.Count > 0)
                {
                    CopyWithPrefix(_rankingParticipants[0].PartPorperties, _csvMainParams, "CSV_1_");
                }

                LoadCSVMainParams(_csvMainParams);

                _startPartIndex = 0;
                _startPartIndexPreview = 0;
                _bStepForward = true;
                _bStepForwardPreview = true;
                FillTitleWindows();
            }
            else if (_bUsePatrolTeamsTable)
            {
                _tableManager.CreateDatabaseMgr();

                _tableManager.LoadDataBase();
                LoadPatrolTeamsDataBase();

                _startPartIndex = 0;
                _startPartIndexPreview = 0;
                _bStepForward = true;
                _bStepForwardPreview = true;
                FillTitleWindows();
            }
            else if (!_bSkiInitialized)
            {
                // Race-client mode: resets the event, starts the client and waits 1000 ms for its
                // callback. If that wait runs out after the callback has begun, it waits up to
                // 5000 ms more; on failure it disconnects, frees the tables and throws. If the
                // callback has not begun by then, the method goes on without an error.
                _tableManager.CreateDatabaseMgr();
                _skiConnectedEvent.Reset();
                _rankingParticipants.Clear();
                InitSkiClient();
                if (!_skiConnectedEvent.WaitOne(_skiWaitConnectInterval) && _bSkiInitialized)
                {
                    if (!_skiConnectedEvent.WaitOne(_skiWaitLoadInterval))
                    {
                        DeinitSkiClient();
                        _tableManager.FreeDatabaseMgr();
                        throw new System.InvalidOperationException("Unable to connect to ski database");
                    }
                }
                try
                {
                    // Rename data is optional; a failure here is ignored.
                    _tableManager.LoadRenameInfo();
                }
                catch
                {
                }
            }
            else
            {
                // Already connected: rebuilds rows and parameters from the client and redraws at
                // the current page indexes.
                LoadSkiDataBase();
                FillTitleWindows();
            }

        }

        /// <summary>
        /// Frees the resources of the active source in the same order of priority. SK and CSV free
        /// _BDTableManager and log failures, patrol mode frees _tableManager, and a connected race
        /// client is disconnected before its tables are freed.
        /// </summary>
        protected override void StopDataUpdating()
        {
            if (_bUseSK || _bUseCSV)
            {
                try
                {
					_BDTableManager.FreeDatabaseMgr();
                }
                catch (Exception ex)
                {
                    if (_logger != null)
                        _logger.LogText(string.Format("Exception during stop data updating. {0}", ex));
                }
            }
            else if (_bUsePatrolTeamsTable)
            {
                _tableManager.FreeDatabaseMgr();
            }
            else if (_bSkiInitialized)
            {
                DeinitSkiClient();
                _tableManager.FreeDatabaseMgr();
            }

        }

        /// <summary>
        /// Creates window titleWndNum, loads the main and cell XAML and publishes its user control
        /// into m_titleWndCtrls for rendering; for window 0 it also reads the element names. Both
        /// XAML paths must be set, or it throws before loading.
        /// </summary>
        protected override void InitializeTitleWndInternal(int titleWndNum)
        {
            if (titleWndNum < 0 || titleWndNum >= m_titleWndsCount)
            {
                throw new IndexOutOfRangeException();
            }
            
            _titleWnds[titleWndNum] = new CutoffTableWindow(titleWndNum, this);
            if(_titleWnds[titleWndNum] == null)
            {
                throw new OutOfMemoryException();
            }
            string xamlFile = GetFullPath(_xamlFile);
            string cellXamlFile = GetFullPath(_cellXamlFile);
            if (string.IsNullOrEmpty(xamlFile))
            {
				throw new ArgumentException("Xaml file isn't selected");
			}
			if (string.IsNullOrEmpty(cellXamlFile))
            {
                throw new ArgumentException("Cell Xaml file isn't selected");
            }
            _titleWnds[titleWndNum].LoadXaml(xamlFile);
            _titleWnds[titleWndNum].LoadCellXaml(cellXamlFile);
            _titleWnds[titleWndNum].GetUserControl(out m_titleWndCtrls[titleWndNum]);
            if (m_titleWndCtrls[titleWndNum] == null)
            {
                throw new System.InvalidOperationException("Unable to initialize title window in team info plug-in.");
            }
            LoadTitleWndNames(titleWndNum);
        }

        /// <summary>
        /// Only window 0 fills the name lists, and only lists that are still empty, so later
        /// windows and repeated initialization add no duplicates.
        /// </summary>
        private void LoadTitleWndNames(int titleWndNum)
        {
            if (titleWndNum == 0)
            {
                if (_cellTitleWindowTextBlocksNames.Count == 0)
                {
                    _titleWnds[titleWndNum].GetCellTextBlocksNames(_cellTitleWindowTextBlocksNames);
                }
                if (_cellTitleWindowImagesNames.Count == 0)
                {
                    _titleWnds[titleWndNum].GetCellImagesNames(_cellTitleWindowImagesNames);
                }
                if (_mainTitleWindowTextBlocksNames.Count == 0)
                {
                    _titleWnds[titleWndNum].GetWindowTextBlocksNames(_mainTitleWindowTextBlocksNames);
                }
            }
        }

        /// <summary>
        /// Renders one frame on window threadNum. Under _nextLock it takes the frame and a buffer,
        /// then draws the window into the render target and copies the pixels into the buffer with
        /// a stride of width times bytes per pixel. The buffer goes to the FIFO with its shot
        /// number, and the method queues itself again on the current dispatcher until the stopped
        /// state is reached or the run ends.
        /// </summary>
        protected override void AnimationThread(int threadNum)
        {
            Int32Rect rect = new Int32Rect(0, 0, (int)_width, (int)_height - 1);
            UInt32 nBufLen = _width * _height * _bpps;
            byte[] buffer;
            int globalShot;
            int frameNum;
            StepStoryboardDesc sbType;
            lock (_nextLock)
            {
                NextFrameParams(threadNum, out sbType, out frameNum);
                NextBuffer(out globalShot, out buffer);
            }
            // A null buffer, caused by the stop event, means nothing is drawn, but rescheduling
            // still follows the state.
            if (buffer != null)
            {
                m_renderTargerBMPs[threadNum].Clear();
                _titleWnds[threadNum].SetAnimationFrame(sbType, frameNum);
                m_titleWndCtrls[threadNum].UpdateLayout();
                m_renderTargerBMPs[threadNum].Render(m_titleWndCtrls[threadNum]);
                unsafe
                {
                    fixed (byte* pBuffer = buffer)
                    {
                        m_renderTargerBMPs[threadNum].CopyPixels(rect, new IntPtr(pBuffer), (int)nBufLen, (int)(_width * _bpps));
                    }
                }
                m_regionFifo.AddReadyBuffer(buffer, globalShot);
            }
            if (sbType != s_stoppedSb && _bStarted)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => AnimationThread(threadNum)));
            }
        }

        #endregion

        #region IXamlChecker implementation

        /// <summary>
        /// Checks the configured main XAML, resolved to a full path, through the other overload.
        /// </summary>
        public void CheckXAML(List<AbsentElementDesc> elements, out PluginState state)
        {
            string xamlFile = GetFullPath(_xamlFile);
            CheckXAML(xamlFile, elements, out state);
        }

        #endregion IXamlChecker implementation

        #region ITitlePluginWithGUI implementation

        public void GetGUIControl(out UserControl guiWnd)
        {
            guiWnd = _guiWnd;
        }

        #endregion ITitlePluginWithGUI implementation

        #region IGeneralDataObjectUser implementation

        /// <summary>
        /// Subscribes each distinct non-null data object once, under a lock on the list; null is
        /// ignored.
        /// </summary>
        public void AddDataObject(IGeneralDataObject dataObj)
        {
            if (dataObj != null)
            {
                lock (_dataObjects)
                {
                    if (!_dataObjects.Contains(dataObj))
                    {
                        _dataObjects.Add(dataObj);
                        dataObj.onDataChanged += dataObj_onDataChanged;
                    }
                }
            }
        }

		
        /// <summary>
        /// Applies values from a changed data object. Known keys update the address, race ids, team
        /// bib, rank lap and rank, and every pair is also merged into _csvMainParams. A PartBib
        /// that is not an integer becomes 1, and a RankId sets both the SK rank id text and
        /// _rankNumber, which becomes 0 when not an integer. Nothing is reloaded here; the values
        /// are used at the next load.
        /// </summary>
        private void dataObj_onDataChanged(object dataObj)
        {
            if (dataObj != null)
            {
                var generalDataObject = dataObj as IGeneralDataObject;
                if (generalDataObject != null)
                {
                    var newXamlParams = new Dictionary<string, string>();
                    generalDataObject.GetData(newXamlParams);
                    if (newXamlParams.ContainsKey(CutoffTablePlugin.s_xmlFieldSkiAddress))
                    {
                        _skiAddress = newXamlParams[CutoffTablePlugin.s_xmlFieldSkiAddress];
                    }
                    if (newXamlParams.ContainsKey(CutoffTablePlugin.s_xmlFieldRaceId))
                    {
                        _raceId = newXamlParams[CutoffTablePlugin.s_xmlFieldRaceId];
                    }
                    if (newXamlParams.ContainsKey(CutoffTablePlugin.s_xmlFieldSKRaceId))
                    {
                        _skRaceId = newXamlParams[CutoffTablePlugin.s_xmlFieldSKRaceId];
                    }
                    if (
                        newXamlParams.ContainsKey(CutoffTablePlugin.s_xmlFieldPartBib) &&
                        !int.TryParse(newXamlParams[CutoffTablePlugin.s_xmlFieldPartBib].ToString(), out _participantBib)
                        )
                    {
                        _participantBib = 1;
                    }
                    if (newXamlParams.ContainsKey(CutoffTablePlugin.s_xmlFieldSKRankLap))
                    {
                        _skRankLap = newXamlParams[CutoffTablePlugin.s_xmlFieldSKRankLap];
                    }

                    if (newXamlParams.ContainsKey(CutoffTablePlugin.s_xmlFieldRankId))
                    {
                        _skRankId = newXamlParams[CutoffTablePlugin.s_xmlFieldRankId];

                        try
                        {
                            if (!int.TryParse(newXamlParams[CutoffTablePlugin.s_xmlFieldRankId].ToString(), out _rankNumber))
                            {
                                _rankNumber = 0;
                            }
                        }
                        catch
                        {
                            
                        }
                    }
                    foreach (var item in newXamlParams)
                    {
                        _csvMainParams[item.Key] = item.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes every data object and empties the list, under the same lock as
        /// AddDataObject.
        /// </summary>
        public void RemoveAllDataObjects()
        {
            lock (_dataObjects)
            {
                foreach (var dataObj in _dataObjects)
                {
                    dataObj.onDataChanged -= dataObj_onDataChanged;
                }
                _dataObjects.Clear();
            }
        }

        /// <summary>
        /// Unsubscribes only objects that were added; other objects and null are ignored.
        /// </summary>
        public void RemoveDataObject(IGeneralDataObject dataObj)
        {
            if (dataObj != null)
            {
                lock (_dataObjects)
                {
                    if (_dataObjects.Contains(dataObj))
                    {
                        dataObj.onDataChanged -= dataObj_onDataChanged;
                        _dataObjects.Remove(dataObj);
                    }
                }
            }
        }

        #endregion IGeneralDataObjectUser implementation

        #region ITitleDataObjectUser implementation

        public void SetDataObject(ITitleDataObject obj)
        {
            _titleDataObject = obj;
        }

        #endregion ITitleDataObjectUser implementation

        #region ITitlePluginWithPreview implementation

        /// <summary>
        /// Stops data updating for the active source and stops the preview animation. It then
        /// detaches the preview control on the parent's dispatcher thread, invoking asynchronously
        /// when called from another thread. _previewWnd stays set, so later reloads still write to
        /// it.
        /// </summary>
        public void HidePreview()
        {
            if (_previewWnd != null)
            {
                StopDataUpdating();
                _previewWnd.StopPreviewAnimation();
                if (_previewParentWnd != null)
                {
                    if (!_previewParentWnd.Dispatcher.CheckAccess())
                        _previewParentWnd.Dispatcher.BeginInvoke(new Action(() => HidePreviewInternal()));
                    else
                        HidePreviewInternal();
                }
            }
        }

        /// <summary>
        /// Empties every Viewbox on the parent canvas and removes the preview control from the
        /// canvas children.
        /// </summary>
        private void HidePreviewInternal()
        {
            UserControl usCtrl;
            _previewWnd.GetUserControl(out usCtrl);
            if (_previewParentWnd != null)
            {
                Canvas canvas = _previewParentWnd.Content as Canvas;
                if (canvas != null)
                {
                    foreach (var child in canvas.Children)
                    {
                        Viewbox view = child as Viewbox;
                        if (view != null)
                        {
                            view.Child = null;
                        }
                    }
                    canvas.Children.Remove(usCtrl);
                }
            }
        }

        /// <summary>
        /// When previews are on, builds a preview window from the configured XAML files, reads its
        /// element names, loads data through StartDataUpdating, places it in the first Viewbox on
        /// the parent canvas and starts its animation. Without a Viewbox the data is still loaded
        /// but nothing is attached, and _previewParentWnd is not updated.
        /// </summary>
        public void ShowPreview(UserControl parent)
        {
            if (_bShowPreview)
            {
                _previewWnd = new CutoffTableWindow(0, this);
                if (_previewWnd == null)
                {
                    throw new OutOfMemoryException();
                }
                string xamlFile = GetFullPath(_xamlFile);
                string cellXamlFile = GetFullPath(_cellXamlFile);
                if (string.IsNullOrEmpty(xamlFile))
                {
                    throw new NullReferenceException("Preview Xaml file isn't selected");
                }
                _previewWnd.LoadXaml(xamlFile);
                if (string.IsNullOrEmpty(cellXamlFile))
                {
                    throw new NullReferenceException("Preview Cell Xaml file isn't selected");
                }
                _previewWnd.LoadCellXaml(cellXamlFile);
                UserControl userCtrl;
                _previewWnd.GetUserControl(out userCtrl);
                if (userCtrl == null)
                {
                    throw new NullReferenceException("Unable to initialize preview title window in cutoff table plug-in.");
                }
                _previewWnd.GetCellTextBlocksNames(_cellTitleWindowTextBlocksNames);
                _previewWnd.GetCellImagesNames(_cellTitleWindowImagesNames);
                _previewWnd.GetWindowTextBlocksNames(_mainTitleWindowTextBlocksNames);

                StartDataUpdating();

                Canvas canvas = parent.Content as Canvas;
                if (canvas != null)
                {
                    foreach (var child in canvas.Children)
                    {
                        Viewbox view = child as Viewbox;
                        if (view != null)
                        {
                            _previewParentWnd = parent;
                            view.Child = userCtrl;
                            _previewWnd.StartPreviewAnimation();
                            return;
                        }
                    }
                }
            }
        }

        public bool IsShowPreview()
        {
            return _bShowPreview;
        }

        #endregion

        #region ICloneable implementation

        /// <summary>
        /// Copies the configuration, including the project path and XAML choice, into a new
        /// instance; windows, rows, clients, data objects and run state are not copied.
        /// </summary>
        public object Clone()
        {
            var plugin = new CutoffTablePlugin();
            plugin.XamlFile = XamlFile;
            plugin.m_bUseDefaultFile = m_bUseDefaultFile;
            plugin._bShowOnStart = _bShowOnStart;
            plugin.m_projectPath = m_projectPath;
            plugin._rankNumber = _rankNumber;
            plugin._raceId = _raceId;
            plugin._skiAddress = _skiAddress;
            plugin._cellXamlFile = _cellXamlFile;
            plugin._bUseAbsoluteTime = _bUseAbsoluteTime;
            plugin._bShowPreview = _bShowPreview;
            plugin._bUseSK = _bUseSK;
            plugin._bShowTeamParticipants = _bShowTeamParticipants;
            plugin._bShowTeamOnStart = _bShowTeamOnStart;
            plugin._bUseCSV = _bUseCSV;
            plugin._CSVFile = _CSVFile;
            plugin._delimiter = _delimiter;
            plugin._quote = _quote;
            plugin._bUsePatrolTeamsTable = _bUsePatrolTeamsTable;
            plugin._participantBib = _participantBib;
            plugin._skRaceId = _skRaceId;
            plugin._skRankId = _skRankId;
            plugin._skRankLap = _skRankLap;
            return plugin;
        }

        #endregion

        public override string Description
        {
            get { return "This plug-in shows biathlon mass start information"; }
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
            get { return true; }
        }

        public override string Name
        {
            get { return "Biathlon cutoff table plug-in"; }
        }


        /// <summary>
        /// Storyboard callback: at the start of a disappearance or a step it prepares the cells
        /// through BeginDisappearance or BeginStep; other storyboard types do nothing.
        /// </summary>
        public void OnStoryboardTypeChanging(int threadNum, StepStoryboardDesc storyboard)
        {
            if (storyboard.SbType == CutoffTableWindow.TitleWindowStoryboardTypes.DisappearanceSb)
            {
                BeginDisappearance(threadNum);
            }
            else if (storyboard.SbType == CutoffTableWindow.TitleWindowStoryboardTypes.StepSb)
            {
                BeginStep(threadNum);
            }
        }

        /// <summary>
        /// At a step's last frame, loads the new page into the A cells through EndStep; other
        /// storyboard types do nothing.
        /// </summary>
        public void OnStoryboardLastFrame(int threadNum, StepStoryboardDesc storyboard)
        {
            if (storyboard.SbType == CutoffTableWindow.TitleWindowStoryboardTypes.StepSb)
            {
                EndStep(threadNum);
            }
        }
    }
}
