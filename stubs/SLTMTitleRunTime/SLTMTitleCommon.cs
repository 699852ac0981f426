// Stand-in for the title runtime's common classes (SLTMTitleCommon): title objects and their
// regions as a title project declares them. The real runtime is a renderer that can't be had here.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace SLTMTitleCommon
{
    public class TitleRegionCommon
    {
        public string Name { get; set; }
        public Rectangle Rect { get; set; }
        /// <summary>Design properties of the region ("Type" is "Text", "Timer", ...); null for an unknown key.</summary>
        public Hashtable Design { get; } = new Hashtable();
    }

    public class TitleRegionBase : TitleRegionCommon
    {
    }

    public class TitleRegionsCollection
    {
        protected readonly List<TitleRegionCommon> _regions = new List<TitleRegionCommon>();

        public interface ITitleRegionsCollectionEnumerator
        {
            void Reset();
            bool MoveNext();
            TitleRegionCommon Current { get; }
        }

        public ITitleRegionsCollectionEnumerator GetEnumerator()
        {
            return new Enumerator<TitleRegionCommon>(_regions);
        }

        internal class Enumerator<T> : ITitleRegionsCollectionEnumerator, TitleObjectsCollection.ITitleObjectsCollectionEnumerator where T : class
        {
            readonly IList<T> _list;
            int _index = -1;
            public Enumerator(IList<T> list) { _list = list; }
            public void Reset() { _index = -1; }
            public bool MoveNext() { return ++_index < _list.Count; }
            TitleRegionCommon ITitleRegionsCollectionEnumerator.Current { get { return _list[_index] as TitleRegionCommon; } }
            TitleObjectBase TitleObjectsCollection.ITitleObjectsCollectionEnumerator.Current { get { return _list[_index] as TitleObjectBase; } }
        }
    }

    public class TitleObjectBase : TitleRegionsCollection
    {
        public string Name { get; set; }
        /// <summary>"Name|mask|Name|mask" pairs of the task files the object takes.</summary>
        public string TaskFilter { get; set; }

        public string GetTaskFilter()
        {
            return TaskFilter ?? "";
        }
    }

    public class TitleObjectsCollection
    {
        protected readonly List<TitleObjectBase> _objects = new List<TitleObjectBase>();

        public interface ITitleObjectsCollectionEnumerator
        {
            void Reset();
            bool MoveNext();
            TitleObjectBase Current { get; }
        }

        public ITitleObjectsCollectionEnumerator GetEnumerator()
        {
            return new TitleRegionsCollection.Enumerator<TitleObjectBase>(_objects);
        }
    }
}
