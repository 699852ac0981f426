/*
 * Result levels for checks; Ok is 0 and is therefore the default value.
 */
namespace TitlePluginsInterfaces
{
    public enum PluginState
    {
        Ok,
        Warning,
        Error
    }
}
