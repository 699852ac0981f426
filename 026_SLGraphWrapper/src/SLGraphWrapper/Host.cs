using System;
using System.ServiceModel;
using System.Threading;

namespace SLGraphWrapper
{
    /// <summary>
    /// Console start: hosts the GraphManager service on the endpoints of the program's config file.
    /// </summary>
    static class Host
    {
        static void Main()
        {
            using (ServiceHost host = new ServiceHost(new GraphManager()))
            {
                host.Open();
                foreach (var endpoint in host.Description.Endpoints)
                    Console.WriteLine("SLGraphWrapper listening on " + endpoint.Address);
                Console.WriteLine("Press Enter to stop.");
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
