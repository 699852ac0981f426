/*
 * Checks the machine's registration before anything else; when the check fails it shows an error
 * and shuts the application down, otherwise it loads the program settings and opens the main
 * window bound to a MainViewModel built on them.
 */
using System.Windows;
using DRANEZA.Common.Security;
using ZalviRa.Localization;
using ZalviRa.Models;
using ZalviRa.ViewModels;
using ZalviRa.Views;

namespace ZalviRa
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The program runs only on a machine where the licence service accepts it.
            if (!SecurityHelper.CheckSoftwareID())
            {
                MessageBox.Show(Strings.Message_Err_NoRegistration, Strings.Title_Main, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                // Returning here keeps the settings and the window from being created after
                // Shutdown.
                return;
            }

            ProgramSettingsModel settings = new ProgramSettingsModel();
            settings.LoadLanguages();
            settings.LoadFromRegistry();

            MainWindow window = new MainWindow { DataContext = new MainViewModel(settings) };
            MainWindow = window;
            window.Show();
        }
    }
}
