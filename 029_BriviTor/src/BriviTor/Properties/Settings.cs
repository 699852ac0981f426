/*
 * Declares the user-scoped settings. Each property reads and writes the settings indexer under its
 * own name, with a default given as a string that the settings system converts to the property's
 * type.
 */
namespace BriviTor.Properties
{
    /// <summary>
    /// User settings: the UI language (LCID), the encrypted archive and statistics addresses, the photo
    /// folder of the archive, and the flag that makes LoadFile.DoUpgrade copy the previous version's values.
    /// </summary>
    internal sealed class Settings : System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// The single shared instance, wrapped by Synchronized so that access from several threads
        /// goes through one synchronized object; callers use Default rather than creating Settings.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The stored LCID, which reads 0 until a value is saved.
        /// </summary>
        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("0")]
        public int Language
        {
            get { return (int)this["Language"]; }
            set { this["Language"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("")]
        public string PathToLog
        {
            get { return (string)this["PathToLog"]; }
            set { this["PathToLog"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("")]
        public string PathToStat
        {
            get { return (string)this["PathToStat"]; }
            set { this["PathToStat"] = value; }
        }

        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("players")]
        public string PhotoFolder
        {
            get { return (string)this["PhotoFolder"]; }
            set { this["PhotoFolder"] = value; }
        }

        /// <summary>
        /// A store with no saved value reads True here, so the first run asks for the copy.
        /// </summary>
        [System.Configuration.UserScopedSetting]
        [System.Configuration.DefaultSettingValue("True")]
        public bool UpgradeRequired
        {
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }
    }
}
