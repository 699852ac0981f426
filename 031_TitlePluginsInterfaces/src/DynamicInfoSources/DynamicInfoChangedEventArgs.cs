/*
 * Event arguments that carry one changed item of type T, set only in the constructor.
 */
using System;

namespace TitlePluginsInterfaces.DynamicInfoSources
{
	public class DynamicInfoChangedEventArgs<T> :  EventArgs
	{
		public T Info { get; private set; }

		public DynamicInfoChangedEventArgs(T info)
		{
			Info = info;
		}
	}
}
