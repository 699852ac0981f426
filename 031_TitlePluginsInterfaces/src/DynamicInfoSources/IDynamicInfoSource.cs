/*
 * Contract for a source of items of type T. It offers a current read-only list, change and load
 * notifications, and Start, Stop and Reload controls.
 */
using System;
using System.Collections.Generic;

namespace TitlePluginsInterfaces.DynamicInfoSources
{
	public interface IDynamicInfoSource<T>
	{
        IReadOnlyList<T> Infos { get; }

        event EventHandler<DynamicInfoChangedEventArgs<T>> InfoChanged;

        event EventHandler InfoLoaded;

        void Start();

        void Stop();

        void Reload();
    }
}
