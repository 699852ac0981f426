/*
 * Fills a caller's list with absent elements and gives back a PluginState.
 */
using System.Collections.Generic;

namespace TitlePluginsInterfaces
{
    public interface IXamlChecker
    {
        void CheckXAML(List<AbsentElementDesc> elementDescs, out PluginState state);
    }
}
