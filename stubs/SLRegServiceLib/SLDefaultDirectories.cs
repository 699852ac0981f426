// Stand-in for the directories part of the SLRegServiceLib COM server (coclass SLDefaultDirectories,
// CLSID AF581F2B-A951-489B-AFE6-8D6D9D2D0B16), which can't be had here: the suite's default and
// settings folders, kept under the user's application data folder.
using System;
using System.IO;

namespace SLRegServiceLib
{
    public interface ISLDefaultDirectories
    {
        string GetDefaultDirectory();
        string GetSettingsDirectory();
    }

    public class SLDefaultDirectories : ISLDefaultDirectories
    {
        private static readonly string s_root =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SLCommon");

        /// <summary>The folder for the suite's data files; created when missing.</summary>
        public string GetDefaultDirectory()
        {
            return Directory.CreateDirectory(s_root).FullName;
        }

        /// <summary>The folder for the programs' settings files; created when missing.</summary>
        public string GetSettingsDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(s_root, "Settings")).FullName;
        }
    }

    /// <summary>The coclass name the interop gives the same server.</summary>
    public class SLDefaultDirectoriesClass : SLDefaultDirectories
    {
    }
}
