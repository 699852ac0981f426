/*
 * Title data contract. Callers pass in a list for it to fill with selected players, optionally
 * with a type and a type id, and they register or unregister type descriptions.
 */
using System;
using System.Collections.Generic;

namespace TitlePluginsInterfaces
{
	public interface ITitleDataObject
	{
		void GetSelectedPlayers(List<PlayerDesc> players);

		void GetSelectedPlayers(List<PlayerDesc> players, Type type);

		void GetSelectedPlayers(List<PlayerDesc> players, Type type, Guid typeId);

        void RegisterType(TypeDesc type);

        void UnregisterType(TypeDesc type);

        void UnregisterAllTypes();
    }
}
