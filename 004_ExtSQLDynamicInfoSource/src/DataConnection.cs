/*
 * Loads database connections from an XML settings file and drives their periodic queries.
 * LoadConfig parses each <Connection> element into a DataConnection, which holds either an ODBC or
 * a SqlClient connection string and a list of TableManager queries, keeping only entries that pass
 * IsValid. Update opens the matching link lazily, runs every query against it, and removes queries
 * that report failure unless the link itself has dropped. Its boolean result tells the caller
 * whether to keep this connection: false after five consecutive failed opens or once no queries
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Diagnostics;
using System.Windows.Forms;

namespace ExtSQLDynamicInfoSource
{
/// <summary>
/// Коннектор к БД
/// </summary>
    class DataConnection
    {
        /// <summary>
        /// Expected layout: an &lt;ExtSQL&gt; root holding &lt;Connection&gt; elements with an ODBC
        /// or SQL attribute, each holding &lt;SqlSelect&gt; elements.
        /// </summary>
        static readonly string s_tagRoot = "ExtSQL";
        static readonly string s_tagConnection = "Connection";
        static readonly string s_attrODBC = "ODBC";
        static readonly string s_attrSQL = "SQL";
        static readonly string s_tagCommand = "SqlSelect";
        
        /// <summary>
        /// Only one of the two links is used, chosen by UseODBC; each is opened on first use in
        /// Update and stays open between calls.
        /// </summary>
        SqlConnection _linkSQL = null;
        OdbcConnection _linkODBC = null;
        /// <summary>
        /// Counts consecutive failed opens; a successful open resets it to zero.
        /// </summary>
        int _linkErrorCnt = 0;

        /// <summary>
        /// Загрузка набора коннекторов из файла настроек
        /// </summary>
        static public List<DataConnection> LoadConfig(string fileName)
        {
            List<DataConnection> result = new List<DataConnection>();
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                // Called on the document itself, so this matches only when the root element is
                // named ExtSQL.
                XmlNode root = doc.SelectSingleNode(s_tagRoot);
                if ( root == null )
                {
                    MessageBox.Show("Root XML tag must be <" + s_tagRoot + "> !!!",
                        "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // A missing root returns null rather than an empty list.
                    return null;
                }
                // загружаем коннекторы к БД
                foreach ( var node in root.SelectNodes(s_tagConnection) )
                {
                    var element = node as XmlElement;
                    if ( element == null )
                        continue;
                    var connect = new DataConnection();
                    connect.Load(element);
                    // Connections rejected by IsValid are dropped; Load has already shown any
                    // warning.
                    if ( connect.IsValid() )
                        result.Add(connect);
                }
            }
            catch ( Exception ex )
            {
                // Any exception during parsing discards everything loaded so far, so the caller
                // gets an empty list.
                result.Clear();
                string err_msg = string.Format("ExtSQL::Load SQL Config file '{0}' Exception:\r\n{1}", fileName, ex.ToString());
                Trace.WriteLine(err_msg);
                MessageBox.Show(err_msg, "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            return result;
        }

        /// <summary>
        /// URL сервера
        /// </summary>
        public string URL
        {
            get;
            set;
        }

        /// <summary>
        /// Использует коннектор ODBC или SQL ?
        /// </summary>
        public bool UseODBC
        {
            get;
            set;
        }

        /// <summary>
        /// Набор менеджеров таблиц
        /// </summary>
        public List<TableManager> Commands
        {
            get;
            set;
        }

/// <summary>
/// Можно ли считать данные коннектора загруженными корректно ?
/// </summary>
        private bool IsValid()
        {
            // A connection needs a non-empty URL and at least one valid query.
            if ( URL == "" )
                return false;
            if ( Commands == null )
                return false;
            if ( Commands.Count == 0 )
                return false;
            return true;
        }

/// <summary>
/// Загрузка настроек коннектора из файла настроек
/// </summary>
        private void Load(XmlElement connection)
        {
            // Load can be called on an existing object, so the previous query list is emptied
            // first.
            if ( Commands == null )
                Commands = new List<TableManager>();
            else
                Commands.Clear();

            var odbc = connection.GetAttribute(s_attrODBC);
            var sql = connection.GetAttribute(s_attrSQL);
            // If both attributes are present, ODBC wins.
            if ( odbc != "" )
            {
                URL = odbc;
                UseODBC = true;
            }
            else if ( sql != "" )
            {
                URL = sql;
                UseODBC = false;
            }
            else
            {
                // Neither URL nor UseODBC is assigned here; only a warning is shown.
                MessageBox.Show("Tag <Connection> must have attribute '" + s_attrODBC + "' or '" + s_attrSQL + "' !!!",
                    "SQL Config ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            foreach ( var node in connection.SelectNodes(s_tagCommand) )
            {
                var element = node as XmlElement;
                if ( element == null )
                    continue;
                var manager = new TableManager();
                manager.Load(element);
                // Queries rejected by TableManager.IsValid are left out.
                if ( manager.IsValid() )
                    Commands.Add(manager);
            }
        }

/// <summary>
/// Обработка ответа коннектора
/// </summary>
/// <param name="info">Выходная коллекция данных</param>
/// <param name="update">Информировать внешний обработчик при изменении данных?</param>
        public bool Update(GameRuntimeInfo info, bool update)
        {
            // подсоединяемся к серверу
            if ( UseODBC )
            {
                // The link is opened lazily and reopened on a later call after being dropped
                // below.
                if ( _linkODBC == null )
                {
                    try
                    {
                        _linkODBC = new OdbcConnection(URL);
                        _linkODBC.Open();
                        _linkErrorCnt = 0;
                    }
                    catch ( Exception ex )
                    {
                        _linkODBC = null;
                        string err_msg = string.Format("ExtSQL::Open ODBC Connection '{0}' Exception: {1}", URL, ex.ToString());
                        Trace.WriteLine(err_msg);
                        MessageBox.Show(err_msg, "SQL Connection ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                // The first four failed opens return true so the caller retries; the fifth returns
                // false. Example: counter 4 becomes 5, 5 < 5 is false.
                if ( _linkODBC == null )
                    return (++_linkErrorCnt) < 5;
                // Iterates a copy because failing queries are removed from Commands inside the
                // loop.
                foreach ( var command in Commands.ToArray() )
                {
                    if ( !command.Update(_linkODBC, info, update) )
                    {
                        // A failure on a broken or closed link is blamed on the link: it is
                        // dropped and true is returned, so the query is kept and the link reopens
                        // on the next call.
                        if ( _linkODBC.State == System.Data.ConnectionState.Broken || _linkODBC.State == System.Data.ConnectionState.Closed )
                        {
                            _linkODBC.Close();
                            _linkODBC = null;
                            return true;
                        }
                        // With the link still open the query itself is blamed and removed. A query
                        // with period 0 reports false on every call after its first run, so it is
                        // removed here after running once.
                        Commands.Remove(command);
                    }
                }
            }
            else
            {
                if ( _linkSQL == null )
                {
                    try
                    {
                        _linkSQL = new SqlConnection(URL);
                        _linkSQL.Open();
                        _linkErrorCnt = 0;
                    }
                    catch ( Exception ex )
                    {
                        _linkSQL = null;
                        string err_msg = string.Format("ExtSQL::Open SQL Connection '{0}' Exception: {1}", URL, ex.ToString());
                        Trace.WriteLine(err_msg);
                        MessageBox.Show(err_msg, "SQL Connection ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                if ( _linkSQL == null )
                    return (++_linkErrorCnt) < 5;
                // Same flow as the ODBC branch over SqlConnection, but each removal is also traced
                // and shown in a message box.
                foreach ( var command in Commands.ToArray() )
                {
                    if ( !command.Update(_linkSQL, info, update) )
                    {
                        if ( _linkSQL.State == System.Data.ConnectionState.Broken || _linkSQL.State == System.Data.ConnectionState.Closed )
                        {
                            _linkSQL.Close();
                            _linkSQL = null;
                            return true;
                        }
                        Commands.Remove(command);
                        string err_msg = string.Format("ExtSQL::Update ERROR - remove command '{0}'", command.Command);
                        Trace.WriteLine(err_msg);
                        MessageBox.Show(err_msg, "SQL Update ERROR", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
            // An empty query list makes the caller close and discard this connection.
            if ( Commands.Count == 0 )
                return false;
            return true;
        }

/// <summary>
/// Отключение от БД и очистка данных
/// </summary>
        public void Close()
        {
            // Clears the URL and queries as well as closing the links, so the object is left
            // unusable until Load runs again.
            URL = "";
            if ( Commands != null )
                Commands.Clear();
            if ( _linkODBC != null )
            {
                _linkODBC.Close();
                _linkODBC = null;
            }
            if ( _linkSQL != null )
            {
                _linkSQL.Close();
                _linkSQL = null;
            }
        }
    };
}
