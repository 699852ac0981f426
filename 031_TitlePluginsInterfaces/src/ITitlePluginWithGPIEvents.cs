/*
 * Optional plugin contract. It lists the GPI events it supports as string pairs in a list from the
 * caller, and handles one event by name.
 */
using System;
using System.Collections.Generic;

namespace TitlePluginsInterfaces
{
	public interface ITitlePluginWithGPIEvents
	{
		void ProcessGPIEvent(string gpiName);
		void GetSupportedGPIEvents(List<Tuple<string, string>> gpis);
	}
}
