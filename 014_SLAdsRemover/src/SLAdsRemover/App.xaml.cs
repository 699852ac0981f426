/*
 * Starts the shared application and common services as soon as the WPF application object is
 * constructed.
 */
using System.Windows;
using SLAppWork;
using SLCommonWork;
namespace SLAdsRemover
{
    public partial class App : Application
    {
        public App()
        {
            AppInfo.StartMany(true, false);
            CommonWork.Start();
        }
    }
}
