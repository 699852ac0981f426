// Stand-in for the SLGraphScheduler service host (not in the repository): hosts SchedulerService
// on basicHttp at the address given on the command line, or else the App.config "Address" setting;
// it reaches 026's SLGraphWrapper at the second argument, or else the "WrapperAddress" setting.
using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading;

namespace SLGraphScheduler
{
    public static class Program
    {
        public const string DefaultAddress = "http://localhost:8732/SLGraphScheduler";
        public const string DefaultWrapperAddress = "net.tcp://localhost:8740/SLGraphWrapper";

        /// <summary>Opens a host on the address; callers (the console start or a test) close it.</summary>
        public static ServiceHost Start(string address, SchedulerService service)
        {
            ServiceHost host = new ServiceHost(service);
            host.AddServiceEndpoint(typeof(ISLGraphScheduler), new BasicHttpBinding { MaxReceivedMessageSize = 16 * 1024 * 1024 }, address);
            host.Closed += delegate { service.Disconnect(); };
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : (ConfigurationManager.AppSettings["Address"] ?? DefaultAddress);
            string wrapperAddress = args.Length > 1 ? args[1] : (ConfigurationManager.AppSettings["WrapperAddress"] ?? DefaultWrapperAddress);
            ServiceHost host = Start(address, new SchedulerService(new Uri(address).Host, wrapperAddress));
            Console.WriteLine("SLGraphScheduler stand-in listening on " + address + " (Ctrl+C to stop)");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            host.Close();
        }
    }
}
