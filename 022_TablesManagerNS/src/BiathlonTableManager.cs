/*
 * Reads tables that the inherited _dataBaseMgr returns as XML text, and answers string lookups for
 * races, rankings, participants and patrol teams. LoadRenameInfo fills a key-to-value rename
 * dictionary, and LoadDataBase fills up to five cached DataTables through LoadTable. The Get
 * methods only read those cached fields, so they return empty strings until the matching table has
 * been loaded. Several getters accept a column name ending in "_Title". When that column is empty
 * for the matched row, they fall back to the column that FindParentColumnName derives from the
 * text before the first underscore.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace TablesManagerNS
{
   public class BiathlonTableManager : BaseTableManager
   {
      private static string KeyColumnName = "Key";
      private static string ValueColunmName = "Value";

      private static string RenameTableName = "RenameTable";
      private static string RankingsTableName = "Rankings";
      private static string ParticipantsTableName = "Participants";
      private static string RacesTableName = "Races";
      private static string EventsTableName = "Events";
      private static string PatrolTeamsTableName = "PatrolTeams";


      private static string RaceIdColumnName = "RaceId";
      private static string BibColumnName = "Bib";
      private static string IdColumnName = "Id";
      private static string FamilyNameColumnName = "FamilyName";
      private static string GivenNameColumnName = "GivenName";
      private static string RankingNrColumnName = "RankingNr";

      /// <summary>
      /// Suffix that marks a column as a title variant with a fallback parent column, e.g.
      /// "Name_Title" falls back to "Name".
      /// </summary>
      private static string _postFix = "_Title";

      /// <summary>
      /// Cached tables, null until LoadDataBase loads them; every getter checks for null or a
      /// missing column and returns an empty string instead of throwing.
      /// </summary>
      private DataTable _rankingsTable = null;
      private DataTable _racesTable = null;
      private DataTable _eventsTable = null;
      private DataTable _participantsTable = null;
      private DataTable _patrolTeamsTable = null;

      /// <summary>
      /// Holds the parsed rename table between loads; it is reset on each LoadRenameInfo call.
      /// </summary>
      private readonly DataSet _renameDataSet = new DataSet();

      private readonly Dictionary<string, string> _renameDict = new Dictionary<string, string>();

      public BiathlonTableManager()
      {

      }

      /// <summary>
      /// Only checks that the columns exist; their types and row count are not checked.
      /// </summary>
      private static bool CheckRenameTableFormat(DataTable gameInfoTable)
      {
         if(gameInfoTable.Columns.Contains(KeyColumnName) == false ||
            gameInfoTable.Columns.Contains(ValueColunmName) == false)
         {
            return false;
         }

         return true;
      }

      /// <summary>
      /// Returns the live dictionary, so a caller holding it sees it cleared and refilled by the
      /// next LoadRenameInfo.
      /// </summary>
      public Dictionary<string, string> RenameDict { get { return _renameDict; } }

      private void FillRenameDictionary()
      {
         _renameDict.Clear();

         // When a Key appears more than once, the first row wins and later rows are ignored;
         // DBNull values become empty strings through ToString.
         foreach(DataRow r in _renameDataSet.Tables[0].Rows)
         {
            string oldKey = r[KeyColumnName].ToString();
            if(_renameDict.ContainsKey(oldKey) == false)
            {
               _renameDict.Add(oldKey, r[ValueColunmName].ToString());
            }
         }
      }

      /// <summary>
      /// An empty query result throws; a result that parses into zero or several tables silently
      /// leaves the out table null, which the getters then treat as not loaded.
      /// </summary>
      private void LoadTable(string tableName, out DataTable table)
      {
         table = null;

         string rankningDataBase = this._dataBaseMgr.executeSelectCommand(string.Format("SELECT * FROM {0}", tableName));
         if(string.IsNullOrEmpty(rankningDataBase))
         {
            throw new InvalidDataException(string.Format("Wrong database file. There is no {0} table", tableName));
         }

         using(DataSet ds = new DataSet())
         {
            ds.ReadXml(new StringReader(rankningDataBase));

            if(ds.Tables.Count == 1)
            {
               table = ds.Tables[0];
               // The parsed table keeps its XML element name until it is renamed here to the
               // requested table name.
               table.TableName = tableName;
            }
         }
      }

      /// <summary>
      /// A name without the suffix is its own parent; a suffixed name keeps only the part before
      /// the first underscore, so "Family_Name_Title" gives "Family", not "Family_Name".
      /// </summary>
      private void FindParentColumnName(DataTable table, string columnName, out string parentColumnName)
      {
         parentColumnName = string.Empty;

         if(table == null || string.IsNullOrEmpty(columnName))
            return;

         if(columnName.EndsWith(_postFix) == false)
         {
            parentColumnName = columnName;
            return;
         }

         string[] split = columnName.Split(new char[] { '_' });
         if(split.Length < 2)
            return;

         parentColumnName = split[0];
      }

      private bool ContainsColumn(DataTable table, string columnName)
      {
         if(table == null || string.IsNullOrEmpty(columnName))
            return false;

         return table.Columns.Contains(columnName);
      }

      public void LoadRenameInfo()
      {
         // The set is reset first, dropping the table of an earlier load, so that ReadXml builds a
         // fresh table. FillRenameDictionary then rebuilds the dictionary from scratch.
         _renameDataSet.Reset();

         string renameTable = this._dataBaseMgr.executeSelectCommand(string.Format("SELECT * FROM {0}", RenameTableName));
         if(string.IsNullOrEmpty(renameTable))
         {
            throw new InvalidDataException("Wrong database file. There is no rename table");
         }

         _renameDataSet.ReadXml(new StringReader(renameTable));
         if(_renameDataSet.Tables.Count == 0)
         {
            throw new InvalidDataException("Wrong database file. There is no rename table");
         }


         // Only the first parsed table is checked and used; any further tables in the XML are
         // ignored.
         if(CheckRenameTableFormat(_renameDataSet.Tables[0]) == false)
         {
            throw new InvalidDataException("Wrong rename table format. It must contains columns Key and Value");
         }

         _renameDataSet.Tables[0].TableName = RenameTableName;

         FillRenameDictionary();
      }

      /// <summary>
      /// Only the flagged tables are reloaded; the others keep whatever an earlier load left in
      /// them, possibly null.
      /// </summary>
      public void LoadDataBase(bool bLoadRankings, bool bLoadRaces, bool bLoadEvents, bool bLoadParts, bool bLoadPatrols)
      {
         if(bLoadRankings == true)
         {
            LoadTable(RankingsTableName, out this._rankingsTable);
         }

         if(bLoadRaces == true)
         {
            LoadTable(RacesTableName, out this._racesTable);
         }

         if(bLoadEvents == true)
         {
            LoadTable(EventsTableName, out this._eventsTable);
         }

         if(bLoadParts == true)
         {
            LoadTable(ParticipantsTableName, out this._participantsTable);
         }

         if(bLoadPatrols == true)
         {
            LoadTable(PatrolTeamsTableName, out this._patrolTeamsTable);
         }
      }

      /// <summary>
      /// Loads in a fixed order and stops at the first table whose query returns nothing, so tables
      /// after it keep their earlier contents.
      /// </summary>
      public void LoadDataBase()
      {
         LoadTable(RankingsTableName, out this._rankingsTable);
         LoadTable(RacesTableName, out this._racesTable);
         LoadTable(EventsTableName, out this._eventsTable);
         LoadTable(ParticipantsTableName, out this._participantsTable);
         LoadTable(PatrolTeamsTableName, out this._patrolTeamsTable);
      }

      public void GetRaceParam(string raceId, string paramName, out string paramValue)
      {
         paramValue = string.Empty;

         if(string.IsNullOrEmpty(raceId) || string.IsNullOrEmpty(paramName) || _racesTable == null)
            return;

         string parentColumnName;
         FindParentColumnName(_racesTable, paramName, out parentColumnName);

         // Proceeds if the name or its parent exists in the races table, or the parent exists in
         // the events table, which lets the events fallback below still run; a races table without
         // RaceId always yields empty.
         if((ContainsColumn(_racesTable, paramName) == false && ContainsColumn(_racesTable, parentColumnName) == false && ContainsColumn(_eventsTable, parentColumnName) == false) ||
            ContainsColumn(_racesTable, RaceIdColumnName) == false)
            return;

         foreach(DataRow r in _racesTable.Rows)
         {
            // RaceId is matched as text, ignoring case, and only the first matching row is used.
            if(string.Compare(r[RaceIdColumnName].ToString(), raceId, true) == 0)
            {
               try
               {
                  // Exceptions, such as a missing column or a non-string column type, are
                  // swallowed and leave the value empty.
                  paramValue = r.Field<string>(paramName);
               }
               catch
               { }

               // The parent column is tried only for a "_Title" name whose own value came back
               // empty; e.g. "Title_Title" empty and "Title" = "Sprint" returns "Sprint".
               if(string.IsNullOrEmpty(paramValue) == false || paramName.EndsWith(_postFix) == false || string.IsNullOrEmpty(parentColumnName) == true)
                  break;

               try
               {
                  paramValue = r.Field<string>(parentColumnName);
                  break;
               }
               catch
               {
                  break;
               }
            }
         }

         // Last fallback: reads the same paramName, not its parent, from the first events row;
         // ToString turns DBNull into an empty string.
         if(string.IsNullOrEmpty(paramValue) == true && _eventsTable != null && _eventsTable.Rows.Count>0)
         {
            try
            {
               paramValue = this._eventsTable.Rows[0][paramName].ToString();
            }
            catch
            { }
         }
      }

      public void GetRankingParam(string raceId, int rankingNr, string paramName, out string paramValue)
      {
         paramValue = string.Empty;

         if(string.IsNullOrEmpty(raceId) || string.IsNullOrEmpty(paramName) || _rankingsTable == null)
            return;

         string parentColumnName;
         FindParentColumnName(_rankingsTable, paramName, out parentColumnName);

         // Both RaceId and RankingNr columns are required, and the requested name or its parent
         // must be present; unlike GetRaceParam there is no events fallback.
         if((ContainsColumn(_rankingsTable, paramName) == false && ContainsColumn(_rankingsTable, parentColumnName) == false) ||
            ContainsColumn(_rankingsTable, RaceIdColumnName) == false || ContainsColumn(_rankingsTable, RankingNrColumnName) == false)
            return;

         // Ranking numbers are compared as text, so rankingNr 3 matches a cell "3" but not "03".
         string strRankingNr = rankingNr.ToString();

         foreach(DataRow r in _rankingsTable.Rows)
         {
            if(string.Compare(r[RaceIdColumnName].ToString(), raceId, true) == 0 &&
               string.Compare(r[RankingNrColumnName].ToString(), strRankingNr, true) == 0)
            {
               try
               {
                  paramValue = r.Field<string>(paramName);
               }
               catch
               { }

               if(string.IsNullOrEmpty(paramValue) == false || paramName.EndsWith(_postFix) == false || string.IsNullOrEmpty(parentColumnName) == true)
                  break;

               try
               {
                  paramValue = r.Field<string>(parentColumnName);
                  return;
               }
               catch
               {
                  return;
               }
            }
         }
      }

      /// <summary>
      /// Returns the Id of the first row whose family and given names both match, ignoring case;
      /// empty names, missing columns or an unloaded table give an empty string.
      /// </summary>
      public string GetParticipantIdByNames(string familyName, string givenName)
      {
         if(string.IsNullOrEmpty(familyName) || string.IsNullOrEmpty(givenName))
            return string.Empty;

         if(ContainsColumn(_participantsTable, IdColumnName) == false ||
            ContainsColumn(_participantsTable, FamilyNameColumnName) == false ||
            ContainsColumn(_participantsTable, GivenNameColumnName) == false)
            return string.Empty;

         foreach(DataRow r in _participantsTable.Rows)
         {
            // No exception handling here, so these columns must hold strings for Field<string> to
            // succeed.
            if(string.Compare(r.Field<string>(FamilyNameColumnName), familyName, true) == 0 &&
               string.Compare(r.Field<string>(GivenNameColumnName), givenName, true) == 0)
            {
               return r.Field<string>(IdColumnName);
            }
         }

         return string.Empty;
      }


      public void GetParticipantParam(string id, string paramName, out string paramValue)
      {
         paramValue = string.Empty;

         if(string.IsNullOrEmpty(id) || string.IsNullOrEmpty(paramName) || _participantsTable == null)
            return;

         string parentColumnName;
         FindParentColumnName(_participantsTable, paramName, out parentColumnName);

         if(ContainsColumn(_participantsTable, IdColumnName) == false)
            return;

         foreach(DataRow r in _participantsTable.Rows)
         {
            if(string.Compare(r.Field<string>(IdColumnName), id, true) == 0)
            {
               // The column is checked before reading, so a missing column leaves the value empty
               // instead of throwing.
               if(ContainsColumn(_participantsTable, paramName))
                  paramValue = r.Field<string>(paramName);

               // Falls back to the parent column only for an empty "_Title" value whose parent
               // column exists; break and return both end the lookup.
               if(string.IsNullOrEmpty(paramValue) == false || paramName.EndsWith(_postFix) == false || string.IsNullOrEmpty(parentColumnName) == true || ContainsColumn(_participantsTable, parentColumnName) == false)
                  break;

               paramValue = r.Field<string>(parentColumnName);
               return;
            }
         }
      }

      public void GetPatrolParticipantParam(string raceId, string bib, string paramName, out string paramValue)
      {
         paramValue = string.Empty;

         if(string.IsNullOrEmpty(bib) || string.IsNullOrEmpty(paramName) || String.IsNullOrEmpty(raceId) || _patrolTeamsTable == null)
            return;

         // The requested column must exist directly; patrol lookups have no "_Title" parent
         // fallback.
         if(ContainsColumn(_patrolTeamsTable, paramName) == false || ContainsColumn(_patrolTeamsTable, BibColumnName) == false || ContainsColumn(_patrolTeamsTable, RaceIdColumnName) == false)
            return;

         foreach(DataRow r in _patrolTeamsTable.Rows)
         {
            // A row matches when both Bib and RaceId agree as text, ignoring case; the first such
            // row decides the result even if reading its value fails.
            if(string.Compare(r[BibColumnName].ToString(), bib, true) == 0 &&
               string.Compare(r[RaceIdColumnName].ToString(), raceId, true) == 0)
            {
               try
               {
                  paramValue = r.Field<string>(paramName);
                  return;
               }
               catch
               {
                  return;
               }
            }
         }
      }
   }
}
