// Stand-in for the sport-time server process: hosts the WCF service ISLGetVHLInfoService (the shared
// SLSportTime state) on NetTcp with no security, at the address given as the first argument
// (default net.tcp://127.0.0.1:41041/), until Enter is pressed or the process is stopped.
using System;
using System.ServiceModel;
using System.Threading;
using DalvaVia;
using SLGetVHLInfoNS;

namespace SLSportTimeServer
{
    public static class Program
    {
        public static ServiceHost Open(string address)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            binding.ReaderQuotas.MaxStringContentLength = 1000000;
            binding.MaxReceivedMessageSize = 1000000;
            binding.MaxBufferSize = 1000000;
            var host = new ServiceHost(new SLSportTime());
            host.AddServiceEndpoint(typeof(ISLGetVHLInfoService), binding, new Uri(address));
            host.Open();
            return host;
        }

        public static int Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "net.tcp://127.0.0.1:41041/";
            ServiceHost host = Open(address);
            Console.WriteLine("SLGetVHLInfoService listening at {0}; press Enter to stop.", address);
            // Without a console (started in the background) it runs until the process is stopped.
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
            return 0;
        }
    }
}
