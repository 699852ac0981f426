/*
 * Optional plugin contract through which the host supplies an ILogger.
 */
namespace TitlePluginsInterfaces
{
    public interface ITitlePluginWithLogger
	{
		void SetLogger(ILogger logger);
	}
}
