/*
 * Contract that loads text block dependency pairs into the given users, using a string parameter
 * dictionary as input.
 */
namespace TitlePluginsInterfaces
{
    public interface ITextBlockDependencyLoader
    {
        void LoadDependencies(Interfaces.IDependencyPairUser[] dependencyPairUsers, System.Collections.Generic.Dictionary<string, string> paramsDict);
    }
}
