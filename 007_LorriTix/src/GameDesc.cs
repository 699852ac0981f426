/*
 * Reads a game description from an XML file whose root must be GameDesc: root attributes set the
 * shortcut, timeout and foul limits, games to win, score margin and time direction, and each
 * Period child adds a name, short name, duration in minutes, score to win and any further
 * attributes. Per-period arrays are sized to the number of Period elements, at least one, and that
 * count is kept privately so GetPeriodDuration and LimitPeriod can clamp indexes. ToString turns
 * the loaded values into a localized summary. A failed Load clears the period data and rethrows,
 * leaving Exist false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;

namespace LorriTix
{
  public class GameDesc
  {
    #region XML Ext
    public static readonly string s_gameDescFileExt = ".xml";
    #endregion // XML Ext
    #region XML Names
    // Tags.
    private static readonly string s_gameDesc = "GameDesc";
    private static readonly string s_shortCut = "ShortCut";
    private static readonly string s_reverseTime = "ReverseTime";
    private static readonly string s_period = "Period";
    // Attributes.
    private static readonly string s_name = "Name";
    private static readonly string s_shortName = "ShortName";
    private static readonly string s_duration = "Duration";
    private static readonly string s_timoutsMax = "TimeoutsMax";
    private static readonly string s_foulsMax = "FoulsMax";
    private static readonly string s_gamesToWin = "GamesToWin";
    private static readonly string s_scoreToWin = "ScoreToWin";
    private static readonly string s_scoreDeltaToWin = "ScoreDeltaToWin";
    #endregion // XML Names
    #region Defauls[common]
    private static readonly int s_foulsMaxDefault = 5;
    private static readonly int s_timeoutsMaxDefault = 5;
    private static readonly int s_gamesToWinDefault = 3;
    private static readonly int s_scoreToWinDefault = 25;
    private static readonly int s_scoreDeltaToWinDefault = 2;
    private static readonly bool s_isReverseTime = false;
    #endregion // Defauls[common]
    #region Defaults[period]
    private static readonly int s_periodDurationDefault = 1;
    #endregion // Defaults[period]
    #region Accessors
    public bool Exist { get; set; }
    /// <summary>
    /// Stays -1 unless the root's ShortCut attribute parses.
    /// </summary>
    public int StartStopShortCut { get; set; } = -1;
    public int TimeoutsMax { get; set; } = s_timeoutsMaxDefault;
    public int FoulsMax { get; set; } = s_foulsMaxDefault;
    public int GamesToWin { get; set; } = s_gamesToWinDefault;
    public int ScoreDeltaToWin { get; set; } = s_scoreDeltaToWinDefault;
    public bool IsReverseTime { get; set; } = s_isReverseTime;
    public int[] PeriodsDuration { get; set; } // in minutes
    public string[] PeriodsNames { get; set; }
    public string[] PeriodsShortNames { get; set; }
    public int[] ScoresToWin { get; set; }
    public bool TableTimeForward { get; set; }
    private readonly Dictionary<int, Dictionary<string, string>> _additionPeriodsNames =
        new Dictionary<int, Dictionary<string, string>>();
    /// <summary>
    /// Keyed by zero-based period index; each entry maps the extra attribute names of that Period
    /// element to their values, and periods without extra attributes have no entry.
    /// </summary>
    public Dictionary<int, Dictionary<string, string>> AdditionPeriodsNames { get { return _additionPeriodsNames; } } 
    #endregion // Accessors

    #region Methods
    /// <summary>
    /// Returns seconds: the index is clamped to the loaded range and its minutes scaled by
    /// Helper.SecondsInMinutes. Example: durations {20, 20, 5} with index 7 use 5 minutes; with no
    /// periods loaded the one-minute default is used.
    /// </summary>
    public double GetPeriodDuration(int nPeriodIndex)
    {
      if (nPeriodIndex < 0) nPeriodIndex = 0; else
      if (nPeriodIndex >= _periodCount) nPeriodIndex = _periodCount - 1;
      return _periodCount <= 0 ? Helper.SecondsInMinutes * s_periodDurationDefault : Helper.SecondsInMinutes * PeriodsDuration[nPeriodIndex];
    }

    /// <summary>
    /// Clamps an index into 0 to count-1; with count 3, 5 gives 2 and -2 gives 0. With no periods
    /// loaded, any non-negative index gives -1.
    /// </summary>
    public int LimitPeriod(int nPeriodIndex)
    {
      if (nPeriodIndex < 0) return 0;
      return nPeriodIndex >= _periodCount ? _periodCount - 1 : nPeriodIndex;
    }

    /// <summary>
    /// Two blank lines, a localized header with time direction and limits, then one line per period
    /// with its number, minutes and score to win.
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();
      sb.AppendLine();
      sb.AppendLine();
      string gameDir = IsReverseTime ? Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_GameDesc_Backward") : Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_GameDesc_Forward");
      sb.AppendFormat(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_GameDesc_Header"), gameDir, TimeoutsMax, FoulsMax, GamesToWin, ScoreDeltaToWin);
      sb.AppendLine();
      for (int i = 0; i < _periodCount; i++)
      {
        sb.AppendFormat(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_GameDesc_Period"), i + 1, PeriodsDuration[i], ScoresToWin[i]);
        sb.AppendLine();
      }
      return sb.ToString();
    }

    public void Load(string fileName)
    {
      try
      {
        // Period data is dropped before parsing, but the root-level limits are not reset, so an
        // attribute missing from this file keeps the value it had, possibly from an earlier file.
        Exist = false;
        PeriodsDuration = null;
        PeriodsNames = null;
        PeriodsShortNames = null;
        ScoresToWin = null;

        XDocument contentGameDesc = XDocument.Load(fileName);
        // The root element name is compared ignoring case.
        if (string.Compare(contentGameDesc.Root.Name.ToString(), s_gameDesc, true) != 0)
          throw new NotSupportedException(string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_XmlElement_Absent"), s_gameDesc));

        int wrkInt;
        if (int.TryParse(contentGameDesc.Root.Attribute(s_shortCut)?.Value, out wrkInt))
          StartStopShortCut = wrkInt;

        if (int.TryParse(contentGameDesc.Root.Attribute(s_timoutsMax)?.Value, out wrkInt))
          TimeoutsMax = wrkInt;

        if (int.TryParse(contentGameDesc.Root.Attribute(s_foulsMax)?.Value, out wrkInt))
          FoulsMax = wrkInt;

        if (int.TryParse(contentGameDesc.Root.Attribute(s_scoreDeltaToWin)?.Value, out wrkInt))
          ScoreDeltaToWin = wrkInt;

        if (int.TryParse(contentGameDesc.Root.Attribute(s_gamesToWin)?.Value, out wrkInt))
          GamesToWin = wrkInt;

        bool reverseTime;
        if (bool.TryParse(contentGameDesc.Root.Attribute(s_reverseTime)?.Value, out reverseTime))
          IsReverseTime = reverseTime;

        IEnumerable<XElement> listPeriods = contentGameDesc.Root.Elements(s_period);
        _periodCount = listPeriods.Count();
        // A file with no Period elements still gets one period, filled by the defaults below.
        if (_periodCount < 1) _periodCount = 1;
        PeriodsDuration = new int[_periodCount];
        PeriodsNames = new string[_periodCount];
        PeriodsShortNames = new string[_periodCount];
        ScoresToWin = new int[_periodCount];
        _additionPeriodsNames.Clear();

        // Default first period
        PeriodsDuration[0] = s_periodDurationDefault;
        // These defaults remain only when no Period element exists; otherwise the loop overwrites
        // index 0.
        PeriodsNames[0] = null;
        PeriodsShortNames[0] = null;
        ScoresToWin[0] = s_scoreToWinDefault;

        int nextPeriodIndex = 0;
        foreach (XElement element in listPeriods)
        {
          PeriodsNames[nextPeriodIndex] = element.Attribute(s_name)?.Value;
          PeriodsShortNames[nextPeriodIndex] = element.Attribute(s_shortName)?.Value;
            
          // A missing or non-numeric Duration becomes 1 minute, and ScoreToWin likewise falls back
          // to 25.
          if (!int.TryParse(element.Attribute(s_duration)?.Value, out wrkInt)) wrkInt = s_periodDurationDefault;
          PeriodsDuration[nextPeriodIndex] = wrkInt;
          if (!int.TryParse(element.Attribute(s_scoreToWin)?.Value, out wrkInt)) wrkInt = s_scoreToWinDefault;
          ScoresToWin[nextPeriodIndex] = wrkInt;

          // Every attribute except Name, ShortName and Duration, matched ignoring case, counts as
          // extra, so ScoreToWin also lands in AdditionPeriodsNames.
          var listAdditionPeriods =
            element.Attributes().Where(
              attr => string.Compare(attr.Name.ToString(), s_name, true) != 0
                      && string.Compare(attr.Name.ToString(), s_shortName, true) != 0
                      && string.Compare(attr.Name.ToString(), s_duration, true) != 0);
          foreach (XAttribute singleAdditionPeriod in listAdditionPeriods)
          {
            if (!_additionPeriodsNames.ContainsKey(nextPeriodIndex))
              _additionPeriodsNames.Add(nextPeriodIndex, new Dictionary<string, string>());
            _additionPeriodsNames[nextPeriodIndex].Add(singleAdditionPeriod.Name.ToString(), singleAdditionPeriod.Value);
          }

          ++nextPeriodIndex;
        }
        Exist = true;
      }
      catch
      {
        // Arrays and the count are cleared so GetPeriodDuration falls back to its default; the
        // exception then reaches the caller.
        PeriodsDuration = null;
        PeriodsNames = null;
        PeriodsShortNames = null;
        ScoresToWin = null;
        _additionPeriodsNames.Clear();
        _periodCount = 0;
        throw;
      }
    }
    #endregion // Methods
    #region Fields
    /// <summary>
    /// Number of Period entries from the last successful Load; 0 before that or after a failure.
    /// </summary>
    private int _periodCount;
    public GameDesc() { }
    #endregion // Fields
  }
}
