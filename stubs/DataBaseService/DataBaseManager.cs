// Stand-in for the database service that the parts reach through FensaZo.IDataBaseManager ("CallaLin"):
// it runs the SQL it is sent on an SQLite file and returns SELECT results as DataSet XML.
using System;
using System.Data;
using System.IO;
using System.Runtime.ExceptionServices;
using System.ServiceModel;
using System.Threading;
using FensaZo;
using Mono.Data.Sqlite;

namespace DataBaseService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]
    public class DataBaseManager : IDataBaseManager
    {
        private readonly string _connectionString;

        public DataBaseManager(string dbFile)
        {
            bool isNew = !File.Exists(dbFile);
            _connectionString = "Data Source=" + dbFile + ";Enlist=N";
            if (isNew)
            {
                using (var reader = new StreamReader(typeof(DataBaseManager).Assembly.GetManifestResourceStream("schema.sql")))
                    executeInsertCommand(reader.ReadToEnd());
            }
        }

        public string executeSelectCommand(string sqlCommandText)
        {
            return OnOwnThread(() =>
            {
                using (var connection = Open())
                using (var adapter = new SqliteDataAdapter(sqlCommandText, connection))
                {
                    var dataSet = new DataSet();
                    adapter.Fill(dataSet);
                    return dataSet.GetXml();
                }
            });
        }

        public string executeSelectCommandResTable(string sqlCommandText)
        {
            throw new NotSupportedException("No caller uses executeSelectCommandResTable.");
        }

        public int executeInsertCommand(string sqlCommandText)
        {
            return OnOwnThread(() =>
            {
                using (var connection = Open())
                using (var command = new SqliteCommand(sqlCommandText, connection))
                    return command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Mono's WCF leaves finished transaction scopes on its threads, and SqliteConnection.Open reads
        /// Transaction.Current (which then throws); a fresh thread has none.
        /// </summary>
        private static T OnOwnThread<T>(Func<T> work)
        {
            T result = default(T);
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                try { result = work(); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            });
            thread.Start();
            thread.Join();
            error?.Throw();
            return result;
        }

        private SqliteConnection Open()
        {
            var connection = new SqliteConnection(_connectionString);
            connection.Open();
            return connection;
        }
    }
}
