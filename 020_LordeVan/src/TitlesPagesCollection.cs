/*
 * Keeps the ordered pages of one titles layer, loading them from the layer's Page elements and
 * saving them back in the same order. Add, Insert, Remove and GetEnumerator lock the list, and
 * enumeration returns a snapshot. Count, Contains, Save and UpdateTitleObjects read the list
 * without the lock. Removing a page first stops it in preview and broadcast.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LordeVan {
    internal class TitlesPagesCollection {
        private TitlesLayer _layer;
        private List<TitlesPage> _titlesPages = new List<TitlesPage>();

        public TitlesPagesCollection(TitlesLayer layer) {
            _layer = layer;
        }
        /// <summary>
        /// Only direct child elements named Page, matched case-insensitively, become pages, each
        /// bound to the given layer; other nodes are ignored.
        /// </summary>
        public TitlesPagesCollection(TitlesLayer layer, XmlNode xmlLayer, string baseDirectory) {
            _layer = layer;
            foreach (XmlNode node in xmlLayer.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && String.Compare(node.Name, "Page", true) == 0) {
                    _titlesPages.Add(new TitlesPage(_layer, node, baseDirectory));
                } 
            }
        }

        public void Add( TitlesPage page ) {
            lock (_titlesPages)
                _titlesPages.Add(page);
        }

        public void Insert(int index, TitlesPage page) {
            lock (_titlesPages)
                _titlesPages.Insert(index, page); 
        }
        /// <summary>
        /// The page is stopped in both view modes before the locked removal, even if it is not in
        /// the list.
        /// </summary>
        public void Remove(TitlesPage page) {
            page.Stop(ViewMode.Preview);
            page.Stop(ViewMode.Broadcast);
            lock (_titlesPages)
                _titlesPages.Remove(page);
        }

        public int Count {
            get {
                return _titlesPages.Count;
            }
        }

        public IEnumerator<TitlesPage> GetEnumerator() {
            // A copy, so the layer's checking thread can enumerate while pages are added or
            // removed.
            lock (_titlesPages)
                return new List<TitlesPage>(_titlesPages).GetEnumerator();
        }

        public bool Contains( TitlesPage page ) {
            return _titlesPages.Contains(page);
        }

        /// <summary>
        /// Pages write themselves into the same layer node in list order, so the saved order is the
        /// load order on the next read.
        /// </summary>
        public void Save(XmlNode xmlLayer, string baseDirectory) {
            foreach (TitlesPage page in _titlesPages) {
                page.Save(xmlLayer, baseDirectory);
            }
        }

        public void UpdateTitleObjects() {
            foreach( TitlesPage page in _titlesPages ) {
                page.UpdateTitleObjects();
            }
        }
    }
}
