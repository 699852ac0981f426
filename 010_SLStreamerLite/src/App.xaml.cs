/*
 * Reads the saved UI language from the current user's registry key and applies it as both the UI
 * and formatting culture of the startup thread, then enables Windows Forms visual styles.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

namespace SLStreamerLite
{
    public partial class App : Application
    {
        public App()
        {
            try
            {
                string language = "en-US";
                RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\PrivaDor-NSK\\SLStreamerLite");
                // A missing Language value makes the CultureInfo constructor throw, and the empty
                // catch then leaves the thread's existing cultures untouched.
                language = (string)key.GetValue("Language");
                key.Close();
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
            }
            catch
            {
            }
            System.Windows.Forms.Application.EnableVisualStyles();
        }
    }
}
