/*
 * Data holder pairing a runtime Type with its descriptive settings.
 */
using System;

namespace TitlePluginsInterfaces
{
	public class TypeDesc
	{
		public string FriendlyName { get; set; }

		public Type Type { get; set; }

		public int MaxSelectedPlayers { get; set; }

		public Guid TypeId { get; set; }
	}
}
