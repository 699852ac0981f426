/*
 * Holds three registry subkey paths, a root path and two child paths below it, each spelled out in
 * full.
 */
namespace ZalviRa.Helpers
{
    class RegistryHelper
    {
        public static readonly string RegFolder = @"Software\BelnoTia\ZalviRa";
        public static readonly string MainViewFolder = @"Software\BelnoTia\ZalviRa\MainView";
        public static readonly string ProgramSettingsFolder = @"Software\BelnoTia\ZalviRa\ProgramSettings";
    }
}
