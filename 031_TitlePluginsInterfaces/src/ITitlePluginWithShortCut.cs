/*
 * Optional plugin contract that lists supported shortcut keys, each paired with a string, and
 * handles one key.
 */
using System;
using System.Collections.Generic;

namespace TitlePluginsInterfaces
{
    public interface ITitlePluginWithShortCut
	{
		void ProcessShortCut(ShortCutKey key);

		void GetSupportedShortCuts(List<Tuple<string, ShortCutKey>> keys);
	}
}
