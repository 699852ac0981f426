/*
 * Reads biathlon race data through stored-procedure calls on BT_TitlerEntities and hands single
 * values back as strings, picking the column by property name through reflection. The methods
 * ending in Static read from lists cached by LoadDataBase, so that method must run first, with the
 * same race id the callers later pass. The other methods open a fresh entities context per call
 * and query the database live. Parameter names carry a table prefix (Race_, Competition_,
 * Ranking_) that chooses the source and is cut off before the property lookup. Unmatched input
 * yields an empty string, -1, null or DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Objects;
using TablesManagerNS;
using System.Reflection;

namespace TablesManagerNS
{
  public class BiathlonSKTableManager
  {
    // constants
    // tables name prefixes	
    private const string _cCompetitionPrefix = "Competition_";
    /// <summary>
    /// A name counts as prefixed if it contains the prefix anywhere; the text after its first
    /// occurrence becomes the property name, so "Ranking_Place" looks up the property Place.
    /// </summary>
    private const string _cRacePrefix = "Race_";
    private const string _cRankingPrefix = "Ranking_";
    // members
    private int _raceId = -1;
    /// <summary>
    /// Caches filled only by LoadDataBase: schedule and competition rows cover all races, while
    /// competitors and rankings belong to _raceId alone. They stay null until LoadDataBase has run.
    /// </summary>
    private List<SKGetShedule_Result> _sheduleRes;
    private List<SKGetCompetition_Result> _competitionRes;
    private List<SKGetCompetitor_Result> _compRes;
    private List<SKGetTitrByShedule_Result> _rankings;

    // properties
    public List<SKGetCompetitor_Result> Competitors
    {
      // Returns the cached competitor list, so it is null before LoadDataBase and shows the last
      // race loaded.
      get { return _compRes; }
    }

    // methods
    public void LoadDataBase(string raceId)
    {
      // The parse writes straight into _raceId, which every Static method later compares against
      // its own race id argument.
      if (string.IsNullOrEmpty(raceId) || (!Int32.TryParse(raceId, out _raceId)))
        return;

      // All four results are turned into lists before the context is disposed, so the caches
      // remain readable after the connection closes.
      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        _sheduleRes = entities.SKGetShedule().ToList();
        _competitionRes = entities.SKGetCompetition().ToList();
        _compRes = entities.SKGetCompetitor(_raceId).ToList();
        _rankings = entities.SKGetTitrByShedule(_raceId).ToList();
      }
    }

    /// <summary>
    /// Orders two rankings, each given by EventID and lap, by their position in the cached ranking
    /// list. Example: with cached order A/1, B/1, C/1, comparing (C,1) with (A,1) gives places 2
    /// and 0 and returns 1. A ranking that is not found keeps place -1 and so sorts before every
    /// found one.
    /// </summary>
    public int CompareRankings(string raceId, string rankId, string rankLap, string rankId2, string rankLap2)
    {
      // The race id is compared as text, so "07" does not match a cached race 7 and the result is
      // 0.
      if (string.Compare(_raceId.ToString(), raceId) != 0)
        return 0;

      int position = 0;
      int place = -1;
      int place2 = -1;
      // Only the first match counts for each side, so a duplicate EventID/lap pair later in the
      // list does not move its place.
      foreach (var rank in _rankings)
      {
        // detect pace of participant1
        if ((place == -1) && (string.Compare(rank.EventID, rankId, true) == 0))
          if (string.Compare(rank.Lap.ToString(), rankLap, true) == 0)
            place = position;
        // detect pace of participant2
        if ((place2 == -1) && (string.Compare(rank.EventID, rankId2, true) == 0))
          if (string.Compare(rank.Lap.ToString(), rankLap2, true) == 0)
            place2 = position;
        position++;
      }

      if (place == place2)
        return 0;
      else
        if (place >=place2)
          return 1;
        else
          return -1;
    }

    /// <summary>
    /// Cached version of GetRaceParam. A Race_ name is read from the schedule row whose ID text
    /// equals raceId; a Competition_ name is read from the first competition row, whatever the race
    /// id.
    /// </summary>
    public void GetRaceParamStatic(string raceId, string paramName, out string paramValue)
    {
      paramValue = string.Empty;

      if (string.IsNullOrEmpty(raceId) || string.IsNullOrEmpty(paramName))
        return;

      // if param from race table
      if (paramName.Contains(_cRacePrefix))
      {
        paramName = paramName.Substring(paramName.IndexOf(_cRacePrefix) + _cRacePrefix.Length);

        // Reflection lets any public property of the schedule row be asked for by name; a name
        // with no such property leaves paramValue empty.
        Type t = typeof(SKGetShedule_Result);

        foreach (var raceRes in _sheduleRes)
        {
          if (string.Compare(raceRes.ID.ToString(), raceId) == 0)
          {
            PropertyInfo propertyInfo = t.GetProperty(paramName);
            if (propertyInfo == null)
              return;
            paramValue = propertyInfo.GetValue(raceRes, null).ToString();
            return;
          }
        }
      }
      // if param from competition table
      else if (paramName.Contains(_cCompetitionPrefix))
      {
        paramName = paramName.Substring(paramName.IndexOf(_cCompetitionPrefix) + _cCompetitionPrefix.Length);

        Type t = typeof(SKGetCompetition_Result);

        // The loop returns on its first pass, so only the first competition row is ever read, and
        // an empty list leaves paramValue empty.
        foreach (var competitionRes in _competitionRes)
        {
          PropertyInfo propertyInfo = t.GetProperty(paramName);
          if (propertyInfo == null)
            return;
          paramValue = propertyInfo.GetValue(competitionRes, null).ToString();
          return;
        }
      }
    }

    /// <summary>
    /// Cached ranking lookup. Unlike CompareRankings, EventID and lap are compared case-sensitively
    /// here, and the race id must parse and equal the loaded _raceId.
    /// </summary>
    public void GetRankingParamStatic(string strRaceId, string rankingId, string rankingLap, string paramName, out string paramValue)
    {
      paramValue = string.Empty;

      if (string.IsNullOrEmpty(strRaceId) || string.IsNullOrEmpty(rankingId) || string.IsNullOrEmpty(rankingLap) ||
          string.IsNullOrEmpty(paramName))
        return;

      int raceId = 0;
      if (!Int32.TryParse(strRaceId, out raceId))
        return;

      if (_raceId != raceId)
        return;

      if (!paramName.Contains(_cRankingPrefix))
        return;

      // Removes the prefix, e.g. "Ranking_Lap" becomes "Lap".
      paramName = paramName.Substring(paramName.IndexOf(_cRankingPrefix) + _cRankingPrefix.Length);
      Type t = typeof(SKGetTitrByShedule_Result);

      foreach (var rk in _rankings)
      {
        if (string.Compare(rk.EventID, rankingId) == 0)
          if (string.Compare(rk.Lap.ToString(), rankingLap) == 0)
          {
            PropertyInfo propertyInfo = t.GetProperty(paramName);
            if (propertyInfo == null)
              return;
            paramValue = propertyInfo.GetValue(rk, null).ToString();
            return;
          }
      }
    }

    /// <summary>
    /// Looks up a competitor ID by bib in the cached list; returns -1 when the bib is empty, the
    /// race is not the loaded one, no bib matches, or the matching row has no ID.
    /// </summary>
    public int GetParticipantIdByBibStatic(string strRaceId, string bib)
    {
      if (string.IsNullOrEmpty(bib))
        return -1;

      int iRaceId = 0;
      if (!Int32.TryParse(strRaceId, out iRaceId))
        return -1;

      if (_raceId != iRaceId)
        return -1;

      foreach (var res in _compRes)
      {
        // Rows without a bib are skipped. The rest are compared by the bib's number as text, so
        // "012" does not match bib 12.
        if (res.Bib != null)
          if (string.Compare(res.Bib.Value.ToString(), bib, true) == 0)
            return (res.ID == null) ? -1 : res.ID.Value;
      }

      return -1;
    }

    /// <summary>
    /// Cached competitor lookup by ID. No table prefix is used here: paramName is taken as the
    /// property name as it stands.
    /// </summary>
    public void GetParticipantParamStatic(string strRaceId, string id, string paramName, out string paramValue)
    {
      paramValue = string.Empty;

      if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(paramName))
        return;

      int raceId = 0;
      if (!Int32.TryParse(strRaceId, out raceId))
        return;

      if (_raceId != raceId)
        return;

      Type t = typeof(SKGetCompetitor_Result);

      foreach (var part in _compRes)
      {
        if (string.Compare(part.ID.ToString(), id) == 0)
        {
          PropertyInfo propertyInfo = t.GetProperty(paramName);
          if (propertyInfo == null)
            return;
          paramValue = propertyInfo.GetValue(part, null).ToString();
          return;
        }
      }
    }

    /// <summary>
    /// Live version of GetRaceParamStatic; it runs the schedule or competition procedure on each
    /// call instead of using the cache, so LoadDataBase is not needed.
    /// </summary>
    public void GetRaceParam(string raceId, string paramName, out string paramValue)
    {
      paramValue = string.Empty;

      if (string.IsNullOrEmpty(raceId) || string.IsNullOrEmpty(paramName))
        return;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        // if param from race table
        if (paramName.Contains(_cRacePrefix))
        {
          paramName = paramName.Substring(paramName.IndexOf(_cRacePrefix) + _cRacePrefix.Length);

          var raceRes = entities.SKGetShedule();
          Type t = typeof(SKGetShedule_Result);

          foreach (var race in raceRes)
          {
            if (string.Compare(race.ID.ToString(), raceId) == 0)
            {
              PropertyInfo propertyInfo = t.GetProperty(paramName);
              if (propertyInfo == null)
                return;
              paramValue = propertyInfo.GetValue(race, null).ToString();
              return;
            }
          }
          // A matched prefix ends the method even if no row was found; a name with neither prefix
          // falls through and leaves paramValue empty.
          return;
        }
        // if param from competition table
        if (paramName.Contains(_cCompetitionPrefix))
        {
          paramName = paramName.Substring(paramName.IndexOf(_cCompetitionPrefix) + _cCompetitionPrefix.Length);

          var raceRes = entities.SKGetCompetition();
          Type t = typeof(SKGetCompetition_Result);

          foreach (var race in raceRes)
          {
            PropertyInfo propertyInfo = t.GetProperty(paramName);
            if (propertyInfo == null)
              return;
            paramValue = propertyInfo.GetValue(race, null).ToString();
            return;
          }
          return;
        }
      }
    }

    /// <summary>
    /// Live ranking lookup for any race. A null or empty strRaceId is rejected by TryParse rather
    /// than by the first check.
    /// </summary>
    public void GetRankingParam(string strRaceId, string rankingId, string rankingLap, string paramName, out string paramValue)
    {
      paramValue = string.Empty;

      if (string.IsNullOrEmpty(rankingId) || string.IsNullOrEmpty(rankingLap) || string.IsNullOrEmpty(paramName))
        return;

      int raceId = 0;
      if (!Int32.TryParse(strRaceId, out raceId))
        return;

      if (!paramName.Contains(_cRankingPrefix))
        return;

      paramName = paramName.Substring(paramName.IndexOf(_cRankingPrefix) + _cRankingPrefix.Length);

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        // Rankings are fetched for the parsed race id, so no earlier load or race match is needed.
        var ranking = entities.SKGetTitrByShedule(raceId);
        Type t = typeof(SKGetTitrByShedule_Result);

        foreach (var rk in ranking)
        {
          if (string.Compare(rk.EventID, rankingId) == 0)
            if (string.Compare(rk.Lap.ToString(), rankingLap) == 0)
            {
              PropertyInfo propertyInfo = t.GetProperty(paramName);
              if (propertyInfo == null)
                return;
              paramValue = propertyInfo.GetValue(rk, null).ToString();
              return;
            }
        }
      }
    }

    /// <summary>
    /// Live version of GetParticipantIdByBibStatic with the same bib matching and the same -1
    /// results.
    /// </summary>
    public int GetParticipantIdByBib(string strRaceId, string bib)
    {
      if (string.IsNullOrEmpty(bib))
        return -1;

      int raceId = 0;
      if (!Int32.TryParse(strRaceId, out raceId))
        return -1;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        var results = entities.SKGetCompetitor(raceId);
        foreach (var res in results)
        {
          if(res.Bib != null)
            if (string.Compare(res.Bib.Value.ToString(), bib, true) == 0)
              return (res.ID == null) ?  -1 : res.ID.Value;
        }
      }

      return -1;
    }

    /// <summary>
    /// Live version of GetParticipantParamStatic; the whole competitor list of the race is read to
    /// find one ID.
    /// </summary>
    public void GetParticipantParam(string strRaceId, string id, string paramName, out string paramValue)
    {
      paramValue = string.Empty;

      if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(paramName))
        return;

      int raceId = 0;
      if (!Int32.TryParse(strRaceId, out raceId))
        return;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        var results = entities.SKGetCompetitor(raceId);
        Type t = typeof(SKGetCompetitor_Result);

        foreach (var part in results)
        {
          if (string.Compare(part.ID.ToString(), id) == 0)
          {
            PropertyInfo propertyInfo = t.GetProperty(paramName);
            if (propertyInfo == null)
              return;
            paramValue = propertyInfo.GetValue(part, null).ToString();
            return;
          }
        }
      }
    }

    /// <summary>
    /// Reads a competitor's start time through the procedure's output parameter. It gives
    /// DateTime.MinValue when either id is empty or not an integer, or when the value is DBNull or
    /// does not parse.
    /// </summary>
    public void GetParticipantStartDate(string strRaceId, string strPartId, out DateTime startTime)
    {
      startTime = DateTime.MinValue;
      if (string.IsNullOrEmpty(strRaceId) || string.IsNullOrEmpty(strPartId))
        return;

      int raceId = 0;
      if (string.IsNullOrEmpty(strRaceId) || !Int32.TryParse(strRaceId, out raceId))
        return;

      int partId = 0;
      if (string.IsNullOrEmpty(strPartId) || !Int32.TryParse(strPartId, out partId))
        return;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        // The name "StartDate" must match the procedure's output parameter, which receives the
        // value after the call.
        ObjectParameter timeParam = new ObjectParameter("StartDate", typeof(DateTime));
        entities.SKGetStartDate(raceId, partId, timeParam);
        // DBNull becomes a null string, which makes TryParse fail; any other value makes a round
        // trip through its text, parsed with the current culture.
        if (!DateTime.TryParse(Convert.IsDBNull(timeParam.Value) ? null : timeParam.Value.ToString(), out startTime))
          startTime = DateTime.MinValue;
      }
    }

    /// <summary>
    /// Two-step lookup: the team is found by BibName, compared case-insensitively, then its
    /// participants are read by TeamId and matched by bib text.
    /// </summary>
    public void GetTeamParticipanParam(string strRaceId, string teamBib, string bib, string paramName, out string paramValue)
    {
      paramValue = string.Empty;

      if (string.IsNullOrEmpty(strRaceId) || string.IsNullOrEmpty(teamBib) || string.IsNullOrEmpty(bib) || string.IsNullOrEmpty(paramName))
        return;

      int raceId = 0;
      if (string.IsNullOrEmpty(strRaceId) || !Int32.TryParse(strRaceId, out raceId))
        return;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        int nteamId = -1;
        // try to find team id from name
        var teamRes = entities.SKGetTeams(raceId);
        foreach (var team in teamRes)
        {
          if (string.Compare(team.BibName, teamBib, true) == 0)
          {
            nteamId = team.TeamId;
            break;
          }
        }
        // -1 means no team carried the given BibName, so there is no participant list to search.
        if (nteamId == -1)
          return;

        var results = entities.SKGetParticipants(nteamId);
        Type t = typeof(SKGetParticipants_Result);

        foreach (var part in results)
        {
          if (string.Compare(part.Bib.ToString(), bib, true) == 0)
          {
            PropertyInfo propertyInfo = t.GetProperty(paramName);
            if (propertyInfo == null)
              return;
            paramValue = propertyInfo.GetValue(part, null).ToString();
            return;
          }
        }
      }
    }

    /// <summary>
    /// Returns null for bad input or an unknown team; otherwise the team's participants as a list,
    /// which may be empty.
    /// </summary>
    public List<SKGetParticipants_Result> GetTeamParticipans(string strRaceId, string teamBib)
    {
      if (string.IsNullOrEmpty(strRaceId) || string.IsNullOrEmpty(teamBib))
        return null;

      int raceId = 0;
      if (string.IsNullOrEmpty(strRaceId) || !Int32.TryParse(strRaceId, out raceId))
        return null;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        int nteamId = -1;
        // try to find team id from name
        var teamRes = entities.SKGetTeams(raceId);
        foreach (var team in teamRes)
        {
          if (string.Compare(team.BibName, teamBib, true) == 0)
          {
            nteamId = team.TeamId;
            break;
          }
        }
        if (nteamId == -1)
          return null;

        var results = entities.SKGetParticipants(nteamId);
        return results.ToList<SKGetParticipants_Result>();
      }
    }

    /// <summary>
    /// Reads one property of the team row whose BibName matches teamBib, compared
    /// case-insensitively.
    /// </summary>
    public void GetTeamParam(string strRaceId, string teamBib, string paramName, out string paramValue)
    {
      paramValue = string.Empty;

      if (string.IsNullOrEmpty(strRaceId) || string.IsNullOrEmpty(teamBib) || string.IsNullOrEmpty(paramName))
        return;

      int raceId = 0;
      if (string.IsNullOrEmpty(strRaceId) || !Int32.TryParse(strRaceId, out raceId))
        return;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        var results = entities.SKGetTeams(raceId);
        Type t = typeof(SKGetTeams_Result);

        foreach (var res in results)
        {
          if (string.Compare(res.BibName, teamBib, true) == 0)
          {
            PropertyInfo propertyInfo = t.GetProperty(paramName);
            if (propertyInfo == null)
              return;
            paramValue = propertyInfo.GetValue(res, null).ToString();
            return;
          }
        }
      }
    }

    /// <summary>
    /// Returns the live rankings of a race as a list, or null when the race id is not an integer.
    /// </summary>
    public List<SKGetTitrByShedule_Result> GetRankings(string strRaceId)
    {
      int raceId = 0;
      if (string.IsNullOrEmpty(strRaceId) || !Int32.TryParse(strRaceId, out raceId))
        return null;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        var results = entities.SKGetTitrByShedule(raceId);
        return results.ToList<SKGetTitrByShedule_Result>();
      }
    }

    public List<SKGetTeams_Result> GetTeams(string strRaceId)
    {
      int raceId = 0;
      if (string.IsNullOrEmpty(strRaceId) || !Int32.TryParse(strRaceId, out raceId))
        return null;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        var results = entities.SKGetTeams(raceId);
        return results.ToList<SKGetTeams_Result>();
      }
    }

    /// <summary>
    /// Returns all schedule rows, read live, without touching the cache.
    /// </summary>
    public List<SKGetShedule_Result> GetRaces()
    {
      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        var results = entities.SKGetShedule();
        return results.ToList<SKGetShedule_Result>();
      }
    }

    /// <summary>
    /// Returns the check-place rows for one ranking and lap; null when either number fails to
    /// parse.
    /// </summary>
    public List<SKGetCheckPlace2_Result> GetRankingResults(string strRaceId, string rankId, string strLap)
    {
      int raceId = 0;
      if (string.IsNullOrEmpty(strRaceId) || !Int32.TryParse(strRaceId, out raceId))
        return null;

      int lap = 0;
      if (string.IsNullOrEmpty(strLap) || !Int32.TryParse(strLap, out lap))
        return null;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        var results = entities.SKGetCheckPlace2(raceId, rankId, lap, 1);
        return results.ToList<SKGetCheckPlace2_Result>();
      }
    }

    /// <summary>
    /// Finds the first ranking, in schedule order, that the participant has not yet passed.
    /// Example: rankings A/1, B/1, C/1 with the participant listed in A's and B's results gives C
    /// and "1". If the participant is in every result list, the outputs are an empty id and "0".
    /// </summary>
    public void FindNextSKRankingForParticipant(string strRaceId, string bib, out string rankingId, out string rankingLap)
    {
      rankingId = string.Empty;
      rankingLap = string.Empty;

      int raceId = 0;
      if (string.IsNullOrEmpty(strRaceId) || !Int32.TryParse(strRaceId, out raceId))
        return;

      string tempRankingId = string.Empty;
      int tempRankingLap = 0;

      int partId = -1;

      using (BT_TitlerEntities entities = new BT_TitlerEntities())
      {
        // find participant id
        var teamRes = entities.SKGetTeams(raceId);
        // The bib is matched against team BibName, and that team's CompId is used as the
        // participant id; a missing CompId ends the search as not found.
        foreach (var team in teamRes)
        {
          if (string.Compare(team.BibName, bib, true) == 0)
          {
            partId = (team.CompId == null) ? -1 : team.CompId.Value;
            break;
          }
        }
        if (partId == -1)
          return;
        // iterate raks
        var ranking = entities.SKGetTitrByShedule(raceId);
        foreach (var rk in ranking)
        {
          bool passedFinish = false;
          // Issues one check-place query per ranking, so the cost grows with the number of
          // rankings until the first ranking not yet passed is found.
          var results = entities.SKGetCheckPlace2(raceId, rk.EventID, rk.Lap, 1);
          foreach (var res in results)
          {
            if (res.ID == partId)
            {
              passedFinish = true;
              break;
            }
          }
          if (passedFinish == false)
          {
            tempRankingId = rk.EventID;
            tempRankingLap = rk.Lap.Value;
            break;
          }
        }

        // The outputs are set only after a participant was found, so an unknown bib leaves both
        // empty rather than giving lap "0".
        rankingId = tempRankingId;
        rankingLap = tempRankingLap.ToString();
      }
    }
  }
}
