/*
 * A composite info source. It keeps a list of other sources, joins their Infos on request, and
 * raises their InfoChanged and InfoLoaded events again with the original source as sender.
 * Registering a source subscribes to it and by default starts it. Unregistering unsubscribes and
 * stops it. Reload, Start and Stop pass through to each registered source. Every access to the
 * list, including those calls into the sources, happens under a lock on the list itself.
 */
using System;
using System.Collections.Generic;

namespace TitlePluginsInterfaces.DynamicInfoSources
{
    public class DynamicInfoSourceManager : IDynamicInfoSource<DynamicInfo>
    {
        private readonly List<IDynamicInfoSource<DynamicInfo>> _sources = new List<IDynamicInfoSource<DynamicInfo>>();

        /// <summary>
        /// Builds a new list on each call by appending each source's Infos in registration order.
        /// </summary>
        public IReadOnlyList<DynamicInfo> Infos
        {
            get
            {
                lock (_sources)
                {
                    var results = new List<DynamicInfo>();
                    _sources.ForEach(s =>
                    {
                        results.AddRange(s.Infos);
                    });
                    return results;
                }
            }
        }

        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;

        public event EventHandler InfoLoaded;

        protected void OnInfoChanged(object source, DynamicInfo info)
        {
            InfoChanged?.Invoke(source, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
        }

        protected void OnInfoLoaded(object source)
        {
            InfoLoaded?.Invoke(source, EventArgs.Empty);
        }

        public void RegisterSource(IDynamicInfoSource<DynamicInfo> source, bool bNeedStart = true)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            lock (_sources)
            {
                // A second registration of the same source is ignored, so its handlers are never
                // attached twice.
                if (_sources.Contains(source))
                    return;

                _sources.Add(source);
                source.InfoChanged += Source_InfoChanged;
                source.InfoLoaded += Source_InfoLoaded;
                if (bNeedStart)
                    source.Start();
            }
        }

        public void UnregisterSource(IDynamicInfoSource<DynamicInfo> source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            lock (_sources)
            {
                // Remove does nothing for a source that was never registered, but the handler
                // removal and Stop below still run on it.
                _sources.Remove(source);
                source.InfoChanged -= Source_InfoChanged;
                source.InfoLoaded -= Source_InfoLoaded;
                source.Stop();
            }
        }

        public void UnregisterAll()
        {
            lock (_sources)
            {
                _sources.ForEach(s =>
                {
                    s.InfoChanged -= Source_InfoChanged;
                    s.InfoLoaded -= Source_InfoLoaded;
                    try
                    {
                        // Exceptions from Stop are swallowed, so one failing source does not stop
                        // the others from being detached or the list from being cleared.
                        s.Stop();
                    }
                    catch (Exception) { }
                });
                _sources.Clear();
            }
        }

        private void Source_InfoChanged(object sender, DynamicInfoChangedEventArgs<DynamicInfo> e)
        {
            // The sender passed on is the original source, not this manager.
            OnInfoChanged(sender, e.Info);
        }

        private void Source_InfoLoaded(object sender, EventArgs e)
        {
            OnInfoLoaded(sender);
        }

        public void Reload()
        {
            lock (_sources)
            {
                // Unlike UnregisterAll, an exception thrown by one source here propagates and the
                // sources after it are skipped.
                _sources.ForEach(s =>
                {
                    s.Reload();
                });
            }
        }

        public void Start()
        {
            lock (_sources)
            {
                _sources.ForEach(s =>
                {
                    s.Start();
                });
            }
        }

        public void Stop()
        {
            lock (_sources)
            {
                _sources.ForEach(s =>
                {
                    s.Stop();
                });
            }
        }
    }
}
