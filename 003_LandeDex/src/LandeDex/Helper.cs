/*
 * Static helpers for period scores and period timing. A score is a list of ints, one per period in
 * order. It is joined with an underscore into a string and split back by ParseScoreString, and the
 * totals sum the list. The timing methods take a 1-based period and a GameDesc and return seconds.
 * They use the PeriodsDuration array, in minutes, when Exist is true and DefaultPeriodDuration
 * otherwise. ResolveString looks up a localized string by key.
 */
using System.Collections.Generic;
using System.Text;
using WPFLocalizeExtension.Extensions;

namespace LandeDex
{
  public class Helper
  {
    public static int AbortThreadTimeout { get { return _sAbortThreadTimeout; } }
    public static double SecondsInMinutes { get { return _sSecondsInMinutes; } }

    public static string CreateScoreString(int currPeriod, List<int> periodScore, int currPeriodScore)
    {
      // Changes the caller's list: it is padded with zeros up to currPeriod and that period's
      // entry is overwritten. For example, currPeriod 3, list [2,1] and score 4 give [2,1,4] and
      // return '2_1_4' in single quotes.
      if (periodScore != null && currPeriod > 0)
      {
        while (periodScore.Count < currPeriod)
        {
          periodScore.Add(0);
        }
        periodScore[currPeriod - 1] = currPeriodScore;
        StringBuilder sb = new StringBuilder();
        foreach (int i in periodScore)
        {
          if (sb.Length > 0)
            sb.AppendFormat("{0}{1}", _sPeriodsSeparator, i);
          else
            sb.AppendFormat("'{0}", i);
        }
        if (sb.Length > 0)
        {
          sb.Append("'");
        }
        return sb.ToString();
      }
      // A null list or a period below 1 returns the quoted zero and leaves the list untouched.
      return "'0'";
    }
    public static void ParseScoreString(string scoreStr, List<int> periodsScore)
    {
      if (periodsScore == null)
        return;
      periodsScore.Clear();
      if (string.IsNullOrEmpty(scoreStr))
        return;

      // Pieces that are not plain integers are skipped, so the list can be shorter than the number
      // of pieces.
      string[] sa = scoreStr.Split('_');
      foreach (string s in sa)
      {
        int i;
        if (int.TryParse(s, out i))
          periodsScore.Add(i);
      }
    }
    public static int GetTotalScore(List<int> periodScore)
    {
      if (periodScore == null)
        return 0;

      int iRes = 0;
      foreach (int i in periodScore)
      {
        iRes += i;
      }
      return iRes;
    }
    public static int GetTotalScoreExcludingLastPeriod(List<int> periodScore)
    {
      if (periodScore == null)
        return 0;

      int iRes = 0;
      if (periodScore.Count == 0)
        return 0;
      // Sums every entry except the last, so [3,1,2] gives 4.
      for (int i = 0; i < periodScore.Count - 1; i++)
      {
        iRes += periodScore[i];
      }
      return iRes;
    }
    public static string ResolveString(string locExtString)
    {
      try
      {
        string locStr;
        LocExtension locExt = new LocExtension(locExtString);
        if (!locExt.ResolveLocalizedValue(out locStr))
          locStr = string.Empty;
        return locStr;
      }
      catch
      {
        return string.Empty;
      }
    }
    public static double GetPeriodMinTime(int period, GameDesc gameDesc)
    {
      bool periodsExist = gameDesc.Exist;
      if (periodsExist)
      {
        double dblRes = 0;
        // Out-of-range or non-positive periods fall back to the first period. The loop adds only
        // earlier periods, so durations {20,20,10} and period 3 give (20+20)*60 = 2400.
        period = (period > 0 && period <= gameDesc.PeriodsDuration.Length) ? period - 1 : 0;
        for (int i = 0; i < period; i++)
        {
          dblRes += SecondsInMinutes * gameDesc.PeriodsDuration[i];
        }
        return dblRes;
      }
      else
      {
        period = (period > 0) ? period - 1 : 0;
        // Every period has the default length, so period 3 with a default of 15 starts at 2*60*15
        // = 1800. Here a large period is not clamped.
        return period * SecondsInMinutes * gameDesc.DefaultPeriodDuration;
      }
    }
    public static double GetPeriodMaxTime(int period, GameDesc gameDesc)
    {
      bool periodsExist = gameDesc.Exist;
      if (periodsExist)
      {
        period = (period > 0 && period <= gameDesc.PeriodsDuration.Length) ? period - 1 : 0;
        double dblRes = 0;
        // The bound is inclusive, so the current period is added too: period 3 of {20,20,10} ends
        // at 3000.
        for (int i = 0; i <= period; i++)
        {
          dblRes += SecondsInMinutes * gameDesc.PeriodsDuration[i];
        }
        return dblRes;
      }
      else
      {
        period = (period > 0) ? period - 1 : 0;
        return (period + 1) * SecondsInMinutes * gameDesc.DefaultPeriodDuration;
      }
    }
    public static double GetPeriodDuration(int period, GameDesc gameDesc)
    {
      bool periodsExist = gameDesc.Exist;
      if (periodsExist)
      {
        period = (period > 0 && period <= gameDesc.PeriodsDuration.Length) ? period - 1 : 0;
        return SecondsInMinutes * gameDesc.PeriodsDuration[period];
      }
      else
        return SecondsInMinutes * gameDesc.DefaultPeriodDuration;
    }

    private static int _sAbortThreadTimeout = 5000;
    private static double _sSecondsInMinutes = 60;
    public static string _sPeriodsSeparator = "_"; 
  }
}
