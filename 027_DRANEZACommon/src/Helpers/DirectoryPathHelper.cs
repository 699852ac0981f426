/*
 * Resolves per-application folders for settings and data. It prefers the directories reported by
 * the SLDefaultDirectories component and falls back to the roaming AppData folder when that
 * component cannot be created. Both methods append a subfolder named after the entry assembly and
 * create each level if it is missing, so callers always receive an existing path.
 */
using System;
using System.IO;
using System.Reflection;
using SLRegServiceLib;

namespace DRANEZA.Common.Helpers
{
    public static class DirectoryPathHelper
    {
        public static string GetDirectoryForSettings()
        {
            SLDefaultDirectories defaultDirectories = null;

            try
            {
                // Any failure to create the component is swallowed; a null reference here is the
                // only thing that selects the AppData fallback.
                defaultDirectories = new SLDefaultDirectories();

            }
            catch (Exception)
            {
            }

            // Combining with an empty string returns the folder path unchanged;
            // SpecialFolderOption.Create makes sure the folder exists.
            string settingsDirectory = Path.Combine("", Environment.
                                        GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create));

            // Exceptions thrown by GetSettingsDirectory itself are not caught and reach the
            // caller.
            if (defaultDirectories != null)
                settingsDirectory = defaultDirectories.GetSettingsDirectory();

            if (!Directory.Exists(settingsDirectory))
                Directory.CreateDirectory(settingsDirectory);

            // E.g. an entry assembly named App yields the base folder followed by "App".
            settingsDirectory = Path.Combine(settingsDirectory, Assembly.GetEntryAssembly().GetName().Name);

            if (!Directory.Exists(settingsDirectory))
                Directory.CreateDirectory(settingsDirectory);

            return settingsDirectory;
        }

        public static string GetDirectoryForData()
        {
            SLDefaultDirectories defaultDirectories = null;

            try
            {
                defaultDirectories = new SLDefaultDirectories();
            }
            catch (Exception)
            {
            }

            string dataDirectory = Path.Combine("", Environment.
                                        GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create));

            // Same steps as the settings path, except that the base comes from
            // GetDefaultDirectory.
            if (defaultDirectories != null)
                dataDirectory = defaultDirectories.GetDefaultDirectory();

            if (!Directory.Exists(dataDirectory))
                Directory.CreateDirectory(dataDirectory);

            dataDirectory = Path.Combine(dataDirectory, Assembly.GetEntryAssembly().GetName().Name);

            if (!Directory.Exists(dataDirectory))
                Directory.CreateDirectory(dataDirectory);

            return dataDirectory;
        }
    }
}
