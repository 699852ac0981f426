/*
 * Receives text block dependency pairs one at a time.
 */
namespace TitlePluginsInterfaces.Interfaces
{
    public interface IDependencyPairUser
    {
        void AddTxtBlockDependencyPair(TextBlockDependencyPair pair);
    }
}
