// Stand-in for the database service host: serves DataBaseManager on net.tcp://127.0.0.1:<port>/CallaLin/.
// Usage: DataBaseService.exe [port (4765)] [SQLite file (DataBase.sqlite beside the exe; made from schema.sql when absent)]
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using FensaZo;

namespace DataBaseService
{
    public static class Program
    {
        public static ServiceHost Start(int port, string dbFile)
        {
            var binding = new NetTcpBinding();
            binding.ReaderQuotas.MaxStringContentLength = 1000000;
            binding.MaxReceivedMessageSize = 1000000;
            binding.MaxBufferSize = 1000000;
            var host = new ServiceHost(new DataBaseManager(dbFile));
            host.AddServiceEndpoint(typeof(IDataBaseManager), binding, $"net.tcp://127.0.0.1:{port}/CallaLin/");
            // Mono's ServiceHost.Open leaves an ambient transaction on the thread that opens it; a thread
            // of its own keeps it off the caller's and the pool's threads.
            var opener = new Thread(host.Open);
            opener.Start();
            opener.Join();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4765;
            string dbFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBase.sqlite");
            ServiceHost host = Start(port, dbFile);
            Console.WriteLine($"Database service on net.tcp://127.0.0.1:{port}/CallaLin/ over {dbFile}. Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
