/*
 * Runs one configured SELECT on a schedule and hands each result row to the value requests parsed
 * from its <SqlSelect> element. Load reads the command text, the period in seconds and the child
 * Table, Column, Row and Cell tags into DataRequests. Update, in SqlClient and ODBC forms with the
 * same logic, runs the query once the period has passed since the last run, numbering rows from 1.
 * A period of 0 means run once: later calls return false, which DataConnection treats as a failed
 * query and removes it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Windows.Forms;
using System.Diagnostics;

namespace ExtSQLDynamicInfoSource
{
/// <summary>
/// Менеджер таблиц
/// </summary>
    class TableManager
    {
        static readonly string s_attrCommand = "command";
        static readonly string s_attrPeriod = "period";
        static readonly string s_tagTable = "Table";
        static readonly string s_tagColumn = "Column";
        static readonly string s_tagRow = "Row";
        static readonly string s_tagCell = "Cell";
        /// <summary>
        /// MinValue marks "never run"; the first call always runs, because Now minus MinValue
        /// exceeds any period.
        /// </summary>
        DateTime _lastUpdate = DateTime.MinValue;

        /// <summary>
        /// Interval in seconds between runs; 0 means a single run.
        /// </summary>
        public int Period
        {
            get;
            set;
        }

        public string Command
        {
            get;
            set;
        }

        public List<DataRequest> DataRequests
        {
            get;
            set;
        }

/// <summary>
/// Можно ли считать запрос загруженным корректно ?
/// </summary>
        public bool IsValid()
        {
            if ( Command == "" )
                return false;
            if ( DataRequests == null )
                return false;
            if ( DataRequests.Count == 0 )
                return false;
            return true;
        }

/// <summary>
/// Загрузка атрибутов менеджера таблиц из файла настроек
/// </summary>
        public void Load(XmlElement command)
        {
            // All fields are reset so a repeated Load does not mix with earlier settings.
            Period = 0;
            Command = "";
            if ( DataRequests != null )
                DataRequests.Clear();
            else
                DataRequests = new List<DataRequest>();
            int n;
            // A missing or non-numeric period leaves 0, which makes the query run only once.
            if ( int.TryParse(command.GetAttribute(s_attrPeriod), out n) )
                Period = n;
            Command = command.GetAttribute(s_attrCommand);
            if ( "" == Command )
            {
                MessageBox.Show("XML tag <SqlSelect> must have attribute '" + s_attrCommand + "' !!!",
                    "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Counts matching nodes, not accepted requests, so a tag that IsValid rejects still
            // suppresses the warning below. Requests are grouped by kind in the order Table,
            // Column, Row, Cell, not document order, so when two write the same key for a row the
            // later group wins.
            int cnt = 0;
            foreach ( XmlNode node in command.SelectNodes(s_tagTable) )
            {
                AddTable(node);
                cnt++;
            }
            foreach ( XmlNode node in command.SelectNodes(s_tagColumn) )
            {
                AddColumn(node);
                cnt++;
            }
            foreach ( XmlNode node in command.SelectNodes(s_tagRow) )
            {
                AddRow(node);
                cnt++;
            }
            foreach ( XmlNode node in command.SelectNodes(s_tagCell) )
            {
                AddCell(node);
                cnt++;
            }
            if ( cnt == 0 )
            {
                MessageBox.Show("XML tag <SqlSelect> must have at least one tag <" + s_tagTable + ">, <" + s_tagColumn + ">, <" + s_tagRow + "> or <" + s_tagCell + "> !!!",
                    "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

/// <summary>
/// Обработка ответа БД
/// </summary>
        public bool Update(SqlConnection link, GameRuntimeInfo info, bool update)
        {
            // A one-shot query that has already run reports false so its owner removes it.
            if ( 0 == Period && DateTime.MinValue != _lastUpdate )
                return false;
            DateTime curTime = DateTime.Now;
            // Example: Period 5, last run at t=100 s. At t=103 the difference is 3 s, so nothing
            // runs and true is returned. At t=105 the query runs.
            if ( curTime - _lastUpdate >= TimeSpan.FromSeconds(Period) )
            {
                // If the command or reader throws, the exception leaves this method with
                // _lastUpdate unchanged, so the next call retries immediately.
                using ( SqlCommand cmd = new SqlCommand(Command, link) )
                using ( SqlDataReader reader = cmd.ExecuteReader() )
                {
                    if ( reader == null )
                    {
                        string err_msg = string.Format("ExtSQL::SQL command '{0}' ERROR", Command);
                        Trace.WriteLine(err_msg);
                        MessageBox.Show(err_msg, "SQL Request ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }

                    // An empty result counts as success: the timer restarts, and previously stored
                    // values are kept rather than cleared.
                    if ( !reader.HasRows || reader.FieldCount == 0 )
                    {
                        Trace.WriteLine(string.Format("ExtSQL::SQL command '{0}' NO DATA", Command));
                        reader.Close();
                        _lastUpdate = curTime;
                        return true;
                    }

                    // Names are read once per query so requests can match columns by name and
                    // report the name for a column index.
                    var nCnt = reader.FieldCount;
                    string[] names = new string[nCnt];
                    for ( int j = 0; j < nCnt; j++ )
                        names[j] = reader.GetName(j);

                    // Row numbers start at 1 to match the row and row_number settings of the
                    // requests.
                    int nRow = 0;
                    while ( reader.Read() )
                    {
                        nRow++;
                        foreach ( DataRequest req in DataRequests )
                            req.UpdateRow(reader, nRow, nCnt, names, info, update);
                    }
                    reader.Close();

                    // The time taken before the query is used, so the period is measured from the
                    // start of each run.
                    _lastUpdate = curTime;
                }
            }
            return true;
        }

/// <summary>
/// Обработка ответа БД
/// </summary>
        public bool Update(OdbcConnection link, GameRuntimeInfo info, bool update)
        {
            // Same schedule and row handling as the SqlConnection overload, using ODBC types.
            if ( 0 == Period && DateTime.MinValue != _lastUpdate )
                return false;
            DateTime curTime = DateTime.Now;
            if ( curTime - _lastUpdate >= TimeSpan.FromSeconds(Period) )
            {
                using ( OdbcCommand cmd = new OdbcCommand(Command, link) )
                using ( OdbcDataReader reader = cmd.ExecuteReader() )
                {
                    if ( reader == null )
                    {
                        string err_msg = string.Format("ExtSQL::ODBC command '{0}' ERROR", Command);
                        Trace.WriteLine(err_msg);
                        MessageBox.Show(err_msg, "SQL Request ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }

                    if ( !reader.HasRows || reader.FieldCount == 0 )
                    {
                        Trace.WriteLine(string.Format("ExtSQL::ODBC command '{0}' NO DATA", Command));
                        reader.Close();
                        _lastUpdate = curTime;
                        return true;
                    }

                    var nCnt = reader.FieldCount;
                    string[] names = new string[nCnt];
                    for ( int j = 0; j < nCnt; j++ )
                        names[j] = reader.GetName(j);

                    int nRow = 0;
                    while ( reader.Read() )
                    {
                        nRow++;
                        foreach ( DataRequest req in DataRequests )
                            req.UpdateRow(reader, nRow, nCnt, names, info, update);
                    }
                    reader.Close();

                    _lastUpdate = curTime;
                }
            }
            return true;
        }

        /// <summary>
        /// Non-element nodes are skipped; a request failing IsValid is dropped after any warning
        /// from its Load. The other Add methods follow the same pattern.
        /// </summary>
        private void AddTable(XmlNode node)
        {
            var element = node as XmlElement;
            if ( element == null )
                return;
            TableRequest req = new TableRequest();
            req.Load(element);
            if ( req.IsValid() )
                DataRequests.Add(req);
        }

        private void AddColumn(XmlNode node)
        {
            var element = node as XmlElement;
            if ( element == null )
                return;
            ColumnRequest req = new ColumnRequest();
            req.Load(element);
            if ( req.IsValid() )
                DataRequests.Add(req);
        }

        private void AddRow(XmlNode node)
        {
            var element = node as XmlElement;
            if ( element == null )
                return;
            RowRequest req = new RowRequest();
            req.Load(element);
            if ( req.IsValid() )
                DataRequests.Add(req);
        }

        private void AddCell(XmlNode node)
        {
            var element = node as XmlElement;
            if ( element == null )
                return;
            CellRequest req = new CellRequest();
            req.Load(element);
            if ( req.IsValid() )
                DataRequests.Add(req);
        }
    };
}
