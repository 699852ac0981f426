/*
 * Keeps playlists in an in-memory list, exposes them through the non-generic ICollection interface
 * and supports lookup by playlist Id.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.Playlists
{
    class PlaylistCollection : System.Collections.ICollection
    {
        private List<Playlist> _playlist = new List<Playlist>();

        /// <summary>
        /// Duplicates are not checked, so the same playlist can be added twice.
        /// </summary>
        public void Add(Playlist playlist)
        {
            _playlist.Add(playlist);
        }

        public void Clear()
        {
            _playlist.Clear();
        }

        public bool Remove(Playlist playlist)
        {
            return _playlist.Remove(playlist);
        }

        #region ICollection Members

       
        /// <summary>
        /// Searches the list linearly and returns the first playlist whose Id matches, or null when
        /// none does.
        /// </summary>
        public Playlist this[Guid index]
        {
            get
            {
                foreach (Playlist playlist in this._playlist)
                {
                    if (playlist.Id == index)
                        return playlist;
                }
                return null;
            }
        }

        public void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)this._playlist).CopyTo(array, index);
        }

        public int Count
        {
            get
            {
                return this._playlist.Count;
            }
        }

        /// <summary>
        /// Reports no built-in synchronization; SyncRoot is the collection itself, for callers that
        /// lock externally.
        /// </summary>
        public bool IsSynchronized
        {
            get {
                return false;
            }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return this._playlist.GetEnumerator();
        }

        #endregion
    }
}
