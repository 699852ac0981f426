/*
 * Keeps the live state of a volleyball match and raises PropertyChanged on each change so that
 * bound views refresh. Points go into per-period score lists indexed by Period - 1. The Period
 * setter resizes those lists, and the per-team period-win getters both count won periods and add
 * or drop the slot after the current one. Every score or period change runs SetAutoState, which
 * compares the current score with ScoresToWin and ScoreDeltaToWin to move VolleyballGameState
 * between play, period finished and game finished. Both lists start empty, so FromGameDesc must
 * supply the rules and Period must be assigned before any score is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SLGetVHLInfoNS;

namespace LorriTix
{
  // Вспомогательный класс по работе с данными.
  // Его нужно менять в управляющем окне, но не менять в информационных окнах.
  public class VhlInfoInternal : System.ComponentModel.INotifyPropertyChanged
  {
    /// <summary>
    /// Start value and timestamps of the main timer, set from outside; VhlInfoMgr forwards
    /// TimeLastUpdateTime as the main timer's last update time.
    /// </summary>
    public DateTime TimeStartTime;
    public double StartTime;
    public DateTime TimeLastUpdateTime;

    /// <summary>
    /// VhlInfoMgr sends LastStartTime as the non-stop play start, but only while the main timer
    /// runs; the BackTime fields mirror the main timer fields for the back timer, and ResetBackTime
    /// stamps them.
    /// </summary>
    public DateTime LastStartTime;
    public DateTime BackTimeStartTime;
    public double StartBackTime;
    public DateTime BackTimeLastUpdateTime;

    /// <summary>
    /// Default limits: the Max* properties start at these values and the timeout and foul setters
    /// clamp to them, while the back timer starts at 25.
    /// </summary>
    public static readonly int s_maxTimeoutsCount = 5;
    public static readonly int s_maxFoulsCount = 5;
    public static readonly double s_backTimeMax = 25;
    public static uint s_maxPenaltyCount = 2;

    /// <summary>
    /// Returned by GetFeedingTeamId and sent as the serving team.
    /// </summary>
    public static readonly int s_team1Id = 1;
    public static readonly int s_team2Id = 2;

    public TimeMgr TimeMgr { get; set; }

    public SLGetVHLInfoNS.ShootoutState[] Team1ShootoutsState { get { return _team1ShootoutsState; } }
    public SLGetVHLInfoNS.ShootoutState[] Team2ShootoutsState { get { return _team2ShootoutsState; } }
    /// <summary>
    /// Five shootout slots per team, all starting inactive; the properties above return these same
    /// arrays, so writes through either are what VhlInfoMgr copies.
    /// </summary>
    public SLGetVHLInfoNS.ShootoutState[] _team1ShootoutsState = new SLGetVHLInfoNS.ShootoutState[] { SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE };
    public SLGetVHLInfoNS.ShootoutState[] _team2ShootoutsState = new SLGetVHLInfoNS.ShootoutState[] { SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE, SLGetVHLInfoNS.ShootoutState.NONE_ACTIVE_STATE };

    /// <summary>
    /// One entry per period, index 0 for the first; the Period setter keeps each list at Period
    /// entries, and the period-win getters may add one extra slot once the current period has been
    /// won.
    /// </summary>
    private readonly System.Collections.Generic.List<int> _team1PeriodsScore = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.IReadOnlyList<int> Team1PeriodsScore { get { return (_team1PeriodsScore); } }
    private readonly System.Collections.Generic.List<int> _team2PeriodsScore = new System.Collections.Generic.List<int>();
    public System.Collections.Generic.IReadOnlyList<int> Team2PeriodsScore { get { return (_team2PeriodsScore); } }

    private int _period = 1;
    private double _timeForGUI;
    public double _backTime = s_backTimeMax;
    private double _time;
    private double _maxBackTime = s_backTimeMax;
    private bool _bIsBackTimeShow = true;
    private int _team1Fouls;
    private int _team2Fouls;
    private int _maxFoulsCount = s_maxFoulsCount;
    private int[] _scoresToWin;
    private int _gamesToWin;
    private int _scoreDeltaToWin;
    private int _team1Timeouts = 0;
    private int _team2Timeouts = 0;
    private int _maxTimeoutsCount = s_maxTimeoutsCount;
    private bool _bTeam2Feeding = false;
    private bool _bUseAutoFeeding = false;
    private bool _bTeam1Feeding = true;
    private bool _bUseFeeding = false;
    private SLGetVHLInfoNS.enumVolleyballGameState _volleyballGameState;
    /// <summary>
    /// Guards SetAutoState; Monitor locks are reentrant, so the nested SetAutoState call made
    /// through the VolleyballGameState setter on the same thread does not block.
    /// </summary>
    private readonly object _volleyballStateLock = new object();

    // Используется ли обратный таймер
    public bool IsReverseTime { get; set; } = true;

    // Запущен ли таймер
    public bool IsTimeRunning { get; set; } = false;

    // Запущен ли обратный таймер
    public bool IsBackTimeRunning { get; set; } = false;

    // Идут ли стадии буллитов
    public bool IsShootouts { get; set; } = false;

    /// <summary>
    /// Setting it notifies both period-win counters and recomputes the game state. With auto
    /// feeding on, the serve goes to team 1 only when the score went up, so a downward correction
    /// keeps the serving side.
    /// </summary>
    public int Team1CurrPeriodScore
    {
      get { return (_team1PeriodsScore[PeriodInternal]); }
      set
      {
        int oldScore = _team1PeriodsScore[PeriodInternal];
        _team1PeriodsScore[PeriodInternal] = value;
        OnPropertyChanged("Team1ScoreByPeriod");
        OnPropertyChanged("Team2ScoreByPeriod");
        SetAutoState();
        if ((_bUseAutoFeeding == true) && (value > oldScore))
        {
          Team1Feeding = true;
          Team2Feeding = false;
        }
      }
    }

    /// <summary>
    /// Mirror of Team1CurrPeriodScore for team 2; an increase under auto feeding moves the serve to
    /// team 2.
    /// </summary>
    public int Team2CurrPeriodScore
    {
      get { return (_team2PeriodsScore[PeriodInternal]); }
      set
      {
        int oldScore = _team2PeriodsScore[PeriodInternal];
        _team2PeriodsScore[PeriodInternal] = value;
        OnPropertyChanged("Team1ScoreByPeriod");
        OnPropertyChanged("Team2ScoreByPeriod");
        SetAutoState();
        if ((_bUseAutoFeeding == true) && (value > oldScore))
        {
          Team2Feeding = true;
          Team1Feeding = false;
        }
      }
    }

    /// <summary>
    /// True when there is a previous period and the team scored exactly nGoals in it; always false
    /// in the first period.
    /// </summary>
    public bool IsTeam1OldScore(int nGoals) { return ((PeriodInternal > 0) && (_team1PeriodsScore[PeriodInternal - 1] == nGoals)); }
    public bool IsTeam2OldScore(int nGoals) { return ((PeriodInternal > 0) && (_team2PeriodsScore[PeriodInternal - 1] == nGoals)); }

    /// <summary>
    /// Periods won by team 1. Each earlier period counts when team 1 outscored team 2 in it, and
    /// the current one counts once PeriodWasFinished holds for team 1. When either team has
    /// finished the current period, a zero slot is appended for the next one; otherwise a slot left
    /// beyond the current one is removed. Example with 25 points and a lead of 2: period 1 at 25:23
    /// counts 1 and grows the list to two entries, and correcting it to 24:23 removes that entry
    /// again.
    /// </summary>
    public int Team1ScoreByPeriod
    {
      get
      {
        int nWinPeriodsCount = 0;
        for (int nPeriod = 0; nPeriod < PeriodInternal; ++nPeriod)
          nWinPeriodsCount += (_team1PeriodsScore[nPeriod] > _team2PeriodsScore[nPeriod]) ? 1 : 0;
        if ((_team1PeriodsScore.Count > PeriodInternal) && (_team1PeriodsScore[PeriodInternal] > _team2PeriodsScore[PeriodInternal])
            && PeriodWasFinished(_team1PeriodsScore[PeriodInternal], _team2PeriodsScore[PeriodInternal], PeriodInternal))
        {
          ++nWinPeriodsCount;
          if (_team1PeriodsScore.Count == PeriodInternal + 1)
            _team1PeriodsScore.Add(0);
        }
        else if ((_team2PeriodsScore.Count > PeriodInternal) && (_team2PeriodsScore[PeriodInternal] > _team1PeriodsScore[PeriodInternal])
          && PeriodWasFinished(_team2PeriodsScore[PeriodInternal], _team1PeriodsScore[PeriodInternal], PeriodInternal))
        {
          if (_team1PeriodsScore.Count == PeriodInternal + 1)
            _team1PeriodsScore.Add(0);
        }
        else
        {
          if (_team1PeriodsScore.Count == PeriodInternal + 2)
            _team1PeriodsScore.RemoveAt(PeriodInternal + 1);
        }
        return (nWinPeriodsCount);
      }
    }

    /// <summary>
    /// Same count for team 2, which keeps the extra slot of the team 2 list in step the same way.
    /// </summary>
    public int Team2ScoreByPeriod
    {
      get
      {
        int nWinPeriodsCount = 0;
        for (int nPeriod = 0; nPeriod < PeriodInternal; ++nPeriod)
          nWinPeriodsCount += (_team2PeriodsScore[nPeriod] > _team1PeriodsScore[nPeriod]) ? 1 : 0;

        if ((_team2PeriodsScore.Count > PeriodInternal) && (_team2PeriodsScore[PeriodInternal] > _team1PeriodsScore[PeriodInternal])
            && PeriodWasFinished(_team2PeriodsScore[PeriodInternal], _team1PeriodsScore[PeriodInternal], PeriodInternal))
        {
          ++nWinPeriodsCount;
          if (_team2PeriodsScore.Count == PeriodInternal + 1)
            _team2PeriodsScore.Add(0);
        }
        else if ((_team1PeriodsScore.Count > PeriodInternal) && (_team1PeriodsScore[PeriodInternal] > _team2PeriodsScore[PeriodInternal])
          && PeriodWasFinished(_team1PeriodsScore[PeriodInternal], _team2PeriodsScore[PeriodInternal], PeriodInternal))
        {
          if (_team2PeriodsScore.Count == PeriodInternal + 1)
            _team2PeriodsScore.Add(0);
        }
        else
        {
          if (_team2PeriodsScore.Count == PeriodInternal + 2)
            _team2PeriodsScore.RemoveAt(PeriodInternal + 1);
        }

        return (nWinPeriodsCount);
      }
    }

    /// <summary>
    /// Zero-based index of the current period into the score lists and ScoresToWin.
    /// </summary>
    private int PeriodInternal { get { return (Period - 1); } }

    // Текущий период волейбола
    public int Period
    {
      get { return _period; }
      set
      {
        // Values of zero or below become 1. The lists are then grown with zeros or trimmed to
        // exactly Period entries before the getters are notified and the state is recomputed.
        _period = (value <= 0) ? 1 : value;
        PreparePeriodScoresArrays();
        OnPropertyChanged("Period");
        OnPropertyChanged("Team1ScoreByPeriod");
        OnPropertyChanged("Team2ScoreByPeriod");
        SetAutoState();
      }
    }

    // Теущее время для показа на экране в данный момент
    public double TimeForGUI
    {
      get { return _timeForGUI; }
      set
      {
        _timeForGUI = value;
        OnPropertyChanged("TimeForGUI");
      }
    }

    // Текущее значение прямого игрового таймера
    public double Time
    {
      get { return _time; }
      set
      {
        _time = value;

        // Иногда правильнее отображать ОГТ, чем реальное время, хоть отображаться должно реальное.
        if (TimeMgr != null)
        {
          // With a board, the stored value is shown as is in reverse mode and subtracted from the
          // period length otherwise; without a board it is the other way round. Example: with a
          // 600 s period, Time 150, a board and no reverse mode, 450 is shown.
          if (TimeMgr.Settings.UseBoard)
          {
            if (IsReverseTime)
              TimeForGUI = _time;
            else
              TimeForGUI = TimeMgr.GetCurrentPeriodDuration() - _time;
          }
          else
          {
            if (IsReverseTime)
              TimeForGUI = TimeMgr.GetCurrentPeriodDuration() - _time;
            else
              TimeForGUI = _time;
          }
        }
        OnPropertyChanged("Time");
      }
    }

    // Текущее значение обратного таймера
    public double BackTime { set { _backTime = value; OnPropertyChanged("BackTime"); } get { return (_backTime); } }

    // Максимальное время обратного таймера
    public double MaxBackTime { set { _maxBackTime = value; OnPropertyChanged("MaxBackTime"); } get { return (_maxBackTime); } }
    /// <summary>
    /// Sent as the back timer's visibility; ResetBackTime turns it on again.
    /// </summary>
    public bool IsBackTimeShow { set { _bIsBackTimeShow = value; OnPropertyChanged("IsBackTimeShow"); } get { return (_bIsBackTimeShow); } }

    // Сумма штрафов первой и второй команд
    public int Team1Fouls
    {
      get { return _team1Fouls; }
      set
      {
        // The raw value is compared before clamping to 0..MaxFoulsCount, so asking for 7 with a
        // limit of 5 while already at 5 still stores 5 and raises the event.
        if (_team1Fouls != value)
        {
          _team1Fouls = (value < 0) ? 0 : ((value > MaxFoulsCount) ? MaxFoulsCount : value);
          OnPropertyChanged("Team1Fouls");
        }
      }
    }
    public int Team2Fouls
    {
      get { return _team2Fouls; }
      set
      {
        if (_team2Fouls != value)
        {
          _team2Fouls = (value < 0) ? 0 : ((value > MaxFoulsCount) ? MaxFoulsCount : value);
          OnPropertyChanged("Team2Fouls");
        }
      }
    }
    /// <summary>
    /// Changing the limit does not re-clamp counts already stored.
    /// </summary>
    public int MaxFoulsCount { set { _maxFoulsCount = value; OnPropertyChanged("MaxFoulsCount"); } get { return (_maxFoulsCount); } }

    // Сколько нужно очков в партии и партий в раунде, чтобы выиграть
    public int[] ScoresToWin { set { _scoresToWin = value; OnPropertyChanged("ScoresToWin"); } get { return (_scoresToWin); } }
    /// <summary>
    /// SetAutoState compares periods already won with GamesToWin - 1 to tell a game end from a
    /// period end; ScoreDeltaToWin is the lead a period needs.
    /// </summary>
    public int GamesToWin { set { _gamesToWin = value; OnPropertyChanged("GamesToWin"); } get { return (_gamesToWin); } }
    public int ScoreDeltaToWin { set { _scoreDeltaToWin = value; OnPropertyChanged("ScoreDeltaToWin"); } get { return (_scoreDeltaToWin); } }

    // Кол-во тайм-аутов первой и второй команд
    public int Team1Timeouts
    {
      get { return _team1Timeouts; }
      set
      {
        // Same clamping as for fouls, to 0..MaxTimeoutsCount.
        if (_team1Timeouts != value)
        {
          _team1Timeouts = (value < 0) ? 0 : ((value > MaxTimeoutsCount) ? MaxTimeoutsCount : value);
          OnPropertyChanged("Team1Timeouts");
        }
      }
    }
    public int Team2Timeouts
    {
      get { return _team2Timeouts; }
      set
      {
        if (_team2Timeouts != value)
        {
          _team2Timeouts = (value < 0) ? 0 : ((value > MaxTimeoutsCount) ? MaxTimeoutsCount : value);
          OnPropertyChanged("Team2Timeouts");
        }
      }
    }
    public int MaxTimeoutsCount { set { _maxTimeoutsCount = value; OnPropertyChanged("MaxTimeoutsCount"); } get { return (_maxTimeoutsCount); } }

    // Подача
    public bool Team1Feeding { set { _bTeam1Feeding = value; OnPropertyChanged("Team1Feeding"); } get { return (_bTeam1Feeding); } }
    public bool Team2Feeding { set { _bTeam2Feeding = value; OnPropertyChanged("Team2Feeding"); } get { return (_bTeam2Feeding); } }
    /// <summary>
    /// Only passed on to the display; the automatic serve switch follows the setting read in
    /// FromSettings.
    /// </summary>
    public bool UseFeeding { set { _bUseFeeding = value; OnPropertyChanged("UseFeeding"); } get { return (_bUseFeeding); } }

    public SLGetVHLInfoNS.enumVolleyballGameState VolleyballGameState
    {
      get { return (_volleyballGameState); }
      set
      {
        // Only real changes notify; entering TimeForGame re-runs SetAutoState, so a score that is
        // already at a period point is caught at once.
        if (_volleyballGameState != value)
        {
          _volleyballGameState = value;
          OnPropertyChanged("VolleyballGameState");
          if (_volleyballGameState == SLGetVHLInfoNS.enumVolleyballGameState.TimeForGame)
            SetAutoState();
        }
      }
    }

    /// <summary>
    /// Period is not assigned here, so the score lists stay empty until it is.
    /// </summary>
    public VhlInfoInternal()
    {
      IsReverseTime = true;
    }

    private void SetAutoState()
    {
      lock (_volleyballStateLock)
      {
        // The state is recomputed only while play is on or a period or the game is marked
        // finished; any other state is left alone.
        if ( (VolleyballGameState == SLGetVHLInfoNS.enumVolleyballGameState.TimeForGame) ||
          (VolleyballGameState == SLGetVHLInfoNS.enumVolleyballGameState.PeriodFinishedTeam1) ||
          (VolleyballGameState == SLGetVHLInfoNS.enumVolleyballGameState.PeriodFinishedTeam2) ||
          (VolleyballGameState == SLGetVHLInfoNS.enumVolleyballGameState.GameFinishedTeam1) ||
          (VolleyballGameState == SLGetVHLInfoNS.enumVolleyballGameState.GameFinishedTeam2) )
        {
          // The leader is checked for whether one more point would end the period. Example with 25
          // points and a lead of 2: 24:23 gives period finished for team 1, or game finished when
          // team 1 already holds GamesToWin - 1 periods, while 23:23 returns to play.
          if (Team1CurrPeriodScore > Team2CurrPeriodScore)
          {
            // Счет в этом периоде больше 1-ой команды
            if (PeriodIsFinishing(Team1CurrPeriodScore, Team2CurrPeriodScore, PeriodInternal) == true)
              VolleyballGameState = (Team1ScoreByPeriod == _gamesToWin - 1) ? SLGetVHLInfoNS.enumVolleyballGameState.GameFinishedTeam1 : SLGetVHLInfoNS.enumVolleyballGameState.PeriodFinishedTeam1;
            else
              VolleyballGameState = SLGetVHLInfoNS.enumVolleyballGameState.TimeForGame;
          }
          else if (Team1CurrPeriodScore < Team2CurrPeriodScore)
          {
            // Счет в этом периоде больше 2-ой команды
            if (PeriodIsFinishing(Team2CurrPeriodScore, Team1CurrPeriodScore, PeriodInternal) == true)
              VolleyballGameState = (Team2ScoreByPeriod == _gamesToWin - 1) ? SLGetVHLInfoNS.enumVolleyballGameState.GameFinishedTeam2 : SLGetVHLInfoNS.enumVolleyballGameState.PeriodFinishedTeam2;
            else
              VolleyballGameState = SLGetVHLInfoNS.enumVolleyballGameState.TimeForGame;
          }
          else
          {
            VolleyballGameState = SLGetVHLInfoNS.enumVolleyballGameState.TimeForGame;
          }
        }
      }
    }

    private void PreparePeriodScoresArrays()
    {
      SetArraySize(_team1PeriodsScore, Period);
      SetArraySize(_team2PeriodsScore, Period);
    }

    /// <summary>
    /// Appends zeros or drops trailing entries until the count matches; a size of -1 empties the
    /// list.
    /// </summary>
    private void SetArraySize(System.Collections.Generic.List<int> arr, int size)
    {
      if (size == -1)
      {
        arr.Clear();
        return;
      }
      while (arr.Count < size)
        arr.Add(0);
      while (arr.Count > size)
        arr.RemoveAt(arr.Count - 1);
    }

    /// <summary>
    /// True when one more point for the leader would end the period. Either that point reaches
    /// exactly ScoresToWin with a lead of at least ScoreDeltaToWin, or the leader is already at or
    /// past ScoresToWin and reaches exactly that lead. At 25 and 2, both 24:20 and 26:25 are true,
    /// and 23:20 is false.
    /// </summary>
    private bool PeriodIsFinishing(int nWinScore, int nLoseScore, int nPeriod)
    {
      if (nWinScore + 1 == _scoresToWin[nPeriod])
        return (nWinScore + 1 - nLoseScore >= _scoreDeltaToWin);
      else if ((nWinScore >= _scoresToWin[nPeriod]) && (nWinScore + 1 - nLoseScore == _scoreDeltaToWin))
        return (true);
      return (false);
    }

    /// <summary>
    /// True once the leader has at least ScoresToWin points and a lead of at least ScoreDeltaToWin;
    /// 25:23 qualifies and 25:24 does not.
    /// </summary>
    private bool PeriodWasFinished(int nWinScore, int nLoseScore, int nPeriod)
    {
      if (nWinScore < _scoresToWin[nPeriod])
        return (false);
      if (nWinScore - nLoseScore < _scoreDeltaToWin)
        return (false);
      return (true);
    }

    /// <summary>
    /// Depends only on Team1Feeding, so team 2 is reported whenever team 1 is not serving, even if
    /// Team2Feeding is false.
    /// </summary>
    public int GetFeedingTeamId()
    {
      return Team1Feeding ? s_team1Id : s_team2Id;
    }

    /// <summary>
    /// Copies the match rules, with ScoresToWin as its own array; they must be in place before
    /// scoring, since the period checks index ScoresToWin by the current period.
    /// </summary>
    public void FromGameDesc(GameDesc gameDesc)
    {
      if (gameDesc == null)
        throw new ArgumentNullException("gameDesc");

      IsReverseTime = gameDesc.IsReverseTime;
      MaxTimeoutsCount = gameDesc.TimeoutsMax;
      MaxFoulsCount = gameDesc.FoulsMax;
      ScoreDeltaToWin = gameDesc.ScoreDeltaToWin;
      ScoresToWin = gameDesc.ScoresToWin.ToArray();
      GamesToWin = gameDesc.GamesToWin;
    }

    /// <summary>
    /// Only the auto feeding switch is taken from the settings.
    /// </summary>
    public void FromSettings(Settings settings)
    {
      if (settings == null)
        throw new ArgumentNullException("settings");
      _bUseAutoFeeding = settings.UseAutoFeeding;
    }

    /// <summary>
    /// Zeros every stored period of team 1 without resizing and without recomputing the game state.
    /// </summary>
    public void ResetTeam1PeriodsScores()
    {
      for (int i = 0; i < _team1PeriodsScore.Count; i++)
        _team1PeriodsScore[i] = 0;
      OnPropertyChanged("Team1ScoreByPeriod");
      OnPropertyChanged("Team2ScoreByPeriod");
    }

    public void ResetTeam2PeriodsScores()
    {
      for (int i = 0; i < _team2PeriodsScore.Count; i++)
        _team2PeriodsScore[i] = 0;
      OnPropertyChanged("Team1ScoreByPeriod");
      OnPropertyChanged("Team2ScoreByPeriod");
    }

    /// <summary>
    /// Overwrites only the periods present in both the stored and the given list, leaving lengths
    /// and Period unchanged; extra input entries are ignored.
    /// </summary>
    public void CorrectTeamsPeriodsScores(List<int> team1PeriodScores, List<int> team2PeriodScores)
    {
      for (int i = 0; i < Math.Min(_team1PeriodsScore.Count, team1PeriodScores.Count); i++)
        _team1PeriodsScore[i] = team1PeriodScores[i];
      for (int i = 0; i < Math.Min(_team2PeriodsScore.Count, team2PeriodScores.Count); i++)
        _team2PeriodsScore[i] = team2PeriodScores[i];

      OnPropertyChanged("Team1ScoreByPeriod");
      OnPropertyChanged("Team2ScoreByPeriod");
    }

    /// <summary>
    /// Period is cut to the shorter input when it exceeds either list, so period 4 with 3 and 5
    /// entries becomes 3. Setting Period resizes the stored lists first, then the first newPeriod
    /// values are copied. Empty input gives period 1 with nothing copied.
    /// </summary>
    public void SetTeamsPeriodsScores(int period, List<int> team1PeriodScores, List<int> team2PeriodScores)
    {
      int newPeriod = ((period > team1PeriodScores.Count) || (period > team2PeriodScores.Count)) ? Math.Min(team1PeriodScores.Count, team2PeriodScores.Count) : period;
      Period = newPeriod; // Тут пересоздаются массивчики
      for (int i = 0; i < newPeriod; i++)
      {
        _team1PeriodsScore[i] = team1PeriodScores[i];
        _team2PeriodsScore[i] = team2PeriodScores[i];
      }
      OnPropertyChanged("Team1ScoreByPeriod");
      OnPropertyChanged("Team2ScoreByPeriod");
    }

    /// <summary>
    /// Restarts the back timer from 25 s rather than from MaxBackTime, stamps both times with the
    /// local clock, and marks it running and shown.
    /// </summary>
    public void ResetBackTime()
    {
      StartBackTime = s_backTimeMax;
      BackTime = s_backTimeMax;
      BackTimeStartTime = DateTime.Now;
      BackTimeLastUpdateTime = DateTime.Now;
      IsBackTimeRunning = true;
      IsBackTimeShow = true;
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = null;
    /// <summary>
    /// Every setter passes its property name explicitly, so nothing relies on the caller-name
    /// default.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName]string name = "")
    { if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name)); }
  }
}
