/*
 * Turns relative paths into full paths and reports the current project path.
 */
namespace TitlePluginsInterfaces
{
    public interface IPathManager
    {
        string GetFullPath(string relativePath);

        string GetProjectPath();
    }
}
