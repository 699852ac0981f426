using System.ServiceProcess;

namespace SLAdsRemoveService
{
  static class Program
  {

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static void Main(string[] args)
    {
      
      // Blocks until the Service Control Manager stops this single service.
      ServiceBase.Run(new ServiceBase[] { new SLAdsRemoverService() });
    }



  }
}
