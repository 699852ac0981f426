/*
 * Holds a named playlist with its own Guid: a linked list of clip items plus two column widths,
 * which it can load from and save to a Playlist XML element. A new playlist gets a fresh Guid. The
 * XML constructor reads the Id, Name, Item and Column children, and Save writes the same shapes
 * back so that a saved playlist can be reloaded. Items are added, removed and reordered under the
 * project's shared PlaylistLock. Callers keep the LinkedListNode handles these methods return and
 * use them to refer to items later.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SLTMPlaybackLib;

namespace LordeVan.Playlists
{
    class Playlist
    {
        private string _name;
        /// <summary>
        /// Playlist of clips associated with project.
        /// </summary>
        private LinkedList<PlaylistItem> _items = new LinkedList<PlaylistItem>();
        /// <summary>
        /// Default widths, replaced in order by positive Width values from saved Column elements;
        /// Save writes one Column element per entry.
        /// </summary>
        private int[] _columns = new int[] { 200, 75 };
        
        #region Constructor
        /// <summary>
        /// Initializes plylist with specified name.
        /// </summary>
        /// <param name="name">Name of playlist.</param>
        public Playlist(string name)
        {
            _name = name;
            Id = Guid.NewGuid();
        }

        public Playlist(XmlNode xmlPlaylist, string baseDirectory)
        {
            Id = new Guid(XmlHelper.GetAttributeByName(xmlPlaylist, "Id").Value);
            _name = XmlHelper.GetAttributeByName(xmlPlaylist, "Name").Value;

            // Item elements are matched case-insensitively; an item whose construction throws is
            // traced and skipped, so the remaining items still load.
            foreach (XmlNode node in xmlPlaylist.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && 
                        string.Compare(node.Name, "Item", true) == 0)
                {
                    try
                    {
                        _items.AddLast(new PlaylistItem(node,baseDirectory));
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine("Playlist.Playlist: " + e.Message);
                    }

                }
            }
            // A second pass over the same children reads Column elements, which are matched
            // case-sensitively. The index advances for every Column, even when parsing fails or
            // the width is zero or negative, so widths 0 then 90 keep 200 and set the second slot
            // to 90.
            int index = 0;
            foreach (XmlNode node in xmlPlaylist.ChildNodes)
            {
                if(index > _columns.Length)
                    return;
                if (node.NodeType == XmlNodeType.Element &&
                        node.Name == "Column")
                {
                    try
                    {
                        int width = Convert.ToInt32(XmlHelper.GetAttributeByName(node, "Width").Value);
                        if (width > 0)
                            _columns[index] = width;
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine("Playlist.Playlist: " + e.Message);
                    }
                    ++index;

                }
            }
        }
        #endregion Constructor

        public Guid Id { get; private set; }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // NameChanged fires only when the value actually differs, and it passes null event
                // args.
                if (_name != value)
                {
                    _name = value;

                    if (NameChanged != null)
                        NameChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Playlist of clips associated with project.
        /// </summary>
        public LinkedList<PlaylistItem> Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Returns the internal array itself, so writing an element changes the width that Save
        /// stores.
        /// </summary>
        public int[] Columns
        {
            get
            {
                return _columns;
            }
        }

        #region Events
        public event EventHandler NameChanged;
        #endregion Events

        #region Methods
        /// <summary>
        /// Saves playlist to XmlNode
        /// </summary>
        /// <param name="xmlParent">Parent note for attaching.</param>
        public void Save(XmlNode xmlParent, string baseDirectory)
        {
            // Columns are written after the items as child elements, in the order and with the
            // names that the XML constructor reads back.
            XmlNode xmlPlaylist = xmlParent.AppendChild(xmlParent.OwnerDocument.CreateElement("Playlist"));
            XmlHelper.AppendAttribute(xmlPlaylist, "Id", this.Id.ToString());
            XmlHelper.AppendAttribute(xmlPlaylist, "Name", _name);

            foreach (PlaylistItem item in Items)
            {
                item.Save(xmlPlaylist,baseDirectory);
            }
            for (int index = 0; index < _columns.Length; ++index)
            {
                XmlHelper.AppendAttribute(xmlPlaylist.AppendChild(xmlParent.OwnerDocument.CreateElement("Column")),
                                              "Width", _columns[index].ToString());
            }
        }

        public void RemoveItem(LinkedListNode<PlaylistItem> playlistItem)
        {
            lock (MainForm.Project.PlaylistLock)
            {
                // The project is told about the removal before the node is unlinked, and both
                // steps run inside the same lock.
                MainForm.Project.OnItemRemoval(playlistItem);
                _items.Remove(playlistItem);

                MainForm.Project.SetProjectModified();
            }
        }

        public LinkedListNode<PlaylistItem> AddLive(SLTMVPVideoLineType liveLine)
        {
                lock (MainForm.Project.PlaylistLock)
                {
                    LinkedListNode<PlaylistItem> tmpNode;
                    tmpNode = new LinkedListNode<PlaylistItem>(new PlaylistItem(liveLine));
                    // The node is created explicitly so the caller gets back the exact handle that
                    // sits in the list.
                    _items.AddLast(tmpNode);

                    MainForm.Project.SetProjectModified();
                    return tmpNode;
                }
        }

        public LinkedListNode<PlaylistItem>[] AddFiles(string[] files)
        {
            // Null or empty input returns null rather than an empty array, and it does not mark
            // the project modified.
            if (files == null || files.Length == 0)
                return null;
            lock (MainForm.Project.PlaylistLock)
            {
                List<LinkedListNode<PlaylistItem>> listOfNodes = new List<LinkedListNode<PlaylistItem>>();

                foreach (string file in files)
                {
                    LinkedListNode<PlaylistItem> tmpNode;
                    tmpNode = new LinkedListNode<PlaylistItem>(new PlaylistItem(file));
                    _items.AddLast(tmpNode);
                    // Returned nodes keep the order of the files array, which is also the order
                    // they are appended to the playlist.
                    listOfNodes.Add(tmpNode);
                }

                MainForm.Project.SetProjectModified();

                return listOfNodes.ToArray();
            }
        }

        public bool Contains(LinkedListNode<PlaylistItem> item)
        {
            // A node counts as part of this playlist only if its List is this playlist's list; a
            // node that has been removed has no list and yields false.
            return (item.List == _items);
        }

        public void MoveDown(LinkedListNode<PlaylistItem> playlistItem)
        {
            lock (MainForm.Project.PlaylistLock)
            {
                if (playlistItem.Next == null)
                    return;

                // The neighbour is captured first because removing the node clears its Next link.
                // Re-inserting the same node object after the neighbour swaps the two, so moving A
                // down in A,B,C gives B,A,C, and handles held by callers stay valid.
                LinkedListNode<PlaylistItem> nextItem = playlistItem.Next;

                _items.Remove(playlistItem);
                _items.AddAfter(nextItem, playlistItem);
            }
        }

        public void MoveUp(LinkedListNode<PlaylistItem> playlistItem)
        {
            lock (MainForm.Project.PlaylistLock)
            {
                if (playlistItem.Previous == null)
                    return;

                // Mirrors MoveDown: moving C up in A,B,C gives A,C,B, while the first item has no
                // Previous and is left in place.
                LinkedListNode<PlaylistItem> previousItem = playlistItem.Previous;

                _items.Remove(playlistItem);
                _items.AddBefore(previousItem, playlistItem);
            }
        }
        #endregion Methods
    }
}
