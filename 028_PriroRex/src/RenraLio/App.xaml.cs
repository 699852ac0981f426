/*
 * Application startup: reads a game-description file name from the command line, then registers
 * handlers that show a message and log exceptions left unhandled on the UI dispatcher or in the
 * app domain.
 */
using RenraLio;
using PriroRex.Log;
using System;
using System.Linq;
using System.Windows;

namespace RenraLio {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {

        static private readonly string s_gameDescKey = "/GameDesc:";

        /// <summary>
        /// Stays empty when no matching argument is given.
        /// </summary>
        public string GameDescFileName { get; private set; } = string.Empty;

        // Get params on app startup
        protected override void OnStartup(StartupEventArgs e) {
            foreach (string arg in e.Args) {
                // The argument only has to contain the key. Splitting on ':' accepts it only with
                // exactly one colon: "/GameDesc:game.xml" gives "game.xml", but a path with a
                // drive letter yields three parts and is skipped. When several arguments match,
                // the last one wins.
                if (arg.Contains(s_gameDescKey)) {
                    string[] args = arg.Split(':');
                    if (args.Length == 2) {
                        GameDescFileName = args[1];
                    }
                }
            }

            // The handlers are attached before base.OnStartup runs, so they are already in place
            // for any exception raised after this point.
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            base.OnStartup(e);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
            MessageBox.Show("Unhandled exception occured. Application will be close.",
                "RenraLio", MessageBoxButton.OK, MessageBoxImage.Error);
            LogManager.Logger.LogException(e.ExceptionObject as Exception);
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            MessageBox.Show("Dispatcher Unhandled exception occured. Application will be close.",
                "RenraLio", MessageBoxButton.OK, MessageBoxImage.Error);
            // Handled is left false, so after the message and the log entry the exception keeps
            // propagating.
            LogManager.Logger.LogException(e.Exception);
        }
    }
}
