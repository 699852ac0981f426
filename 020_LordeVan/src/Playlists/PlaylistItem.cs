/*
 * Holds one playlist entry, which is either a video file or a live input line, and reads and
 * writes it as an XML Item element. File paths are stored relative to a base directory and
 * combined with it again on load. Live lines are stored as the line's enum value minus one.
 * Setting State to a new value raises StateOfPlayChanged with the ListViewItem the form attached,
 * so the form can update that row.
 */
using System.Xml;
using System.IO;
using SLTMPlaybackLib;
using System;
using System.Windows.Forms;

namespace LordeVan.Playlists
{
    class PlaylistItem
    {
        internal delegate void StateOfPlayHandle(object sender, StateOfPlayEventArg e);
        internal event StateOfPlayHandle StateOfPlayChanged;

        private PlayStatus _state;

        internal PlaylistItem(XmlNode xmlItem, string baseDirectory)
        {
            XmlAttribute attrib = XmlHelper.GetAttributeByName(xmlItem, "Live");
            if ((null != attrib) && (attrib.Value == "1"))  // Live item
            {
                IsLive = true;
                FileName = null;
                int i = Convert.ToInt32(XmlHelper.GetAttributeByName(xmlItem, "LineType").Value);
                // Only stored values 0 to 5 are accepted; e.g. LineType "2" becomes enum value 3,
                // and "6" throws.
                if (i < 0 || i > 5)
                    throw new Exception("Line type is invalid.");
                LiveLine = (SLTMVPVideoLineType)(1 + i);
            }
            else  // video
            {
                IsLive = false;
                LiveLine = SLTMVPVideoLineType.SLTMVPVideo_Live1;
                // The stored path is relative, so it is combined with the playlist's base
                // directory to give a full path.
                FileName = Path.Combine(baseDirectory, XmlHelper.GetAttributeByName(xmlItem, "File").Value);
            }

        }

        internal PlaylistItem(SLTMVPVideoLineType liveLine)
        {
            this.IsLive = true;
            this.FileName = null;
            this.LiveLine = liveLine;
        }

        internal PlaylistItem(string fileName)
        {
            this.IsLive = false;
            this.LiveLine = SLTMVPVideoLineType.SLTMVPVideo_NoLive;
            this.FileName = fileName;
        }

        internal void Save(XmlNode xmlParent, string baseDirectory)
        {
            XmlNode xmlItem = xmlParent.AppendChild(xmlParent.OwnerDocument.CreateElement("Item"));
            if (this.IsLive)
            {
                XmlHelper.AppendAttribute(xmlItem, "Live", "1");

                // The inverse of loading: enum value 3 is written as "2".
                int i = (int)(this.LiveLine) - 1;
                XmlHelper.AppendAttribute(xmlItem, "LineType", i.ToString());
            }
            else  // video
            {
                XmlHelper.AppendAttribute(xmlItem, "File", Utils.GetRelativePath(this.FileName, baseDirectory));
            }
        }

        #region Public Properties

        internal PlayStatus State
        {
            get { return _state; }
            set
            {
                // Assigning the current value again raises no event.
                if (_state != value)
                {
                    _state = value;
                    if (StateOfPlayChanged != null)
                    {
                        // Passes the row the form attached; without a listening form, no event is
                        // raised.
                        StateOfPlayChanged(this, new StateOfPlayEventArg(this.ListViewItem, _state));
                    }
                }
            }
        }

        internal bool IsLive { get; private set; }
        internal string FileName { get; private set; }

        internal string Text
        {
            get
            {
                if (this.IsLive)
                {
                    switch (this.LiveLine)
                    {
                        case SLTMVPVideoLineType.SLTMVPVideo_Live1:
                            return Resources.Strings.Input1;
                        case SLTMVPVideoLineType.SLTMVPVideo_Live2:
                            return Resources.Strings.Input2;
                        case SLTMVPVideoLineType.SLTMVPVideo_Live3:
                            return Resources.Strings.Input3;
                        case SLTMVPVideoLineType.SLTMVPVideo_Live4:
                            return Resources.Strings.Input4;
                        case SLTMVPVideoLineType.SLTMVPVideo_Live5:
                            return Resources.Strings.Input5;
                        case SLTMVPVideoLineType.SLTMVPVideo_Live6:
                            return Resources.Strings.Input6;
                        default:
                            // Any line other than the six inputs, such as SLTMVPVideo_NoLive, is
                            // shown as "Nothing".
                            return "Nothing";
                    }

                }
                else
                {
                    return Path.GetFileName(this.FileName);
                }

            }
        }

        internal SLTMVPVideoLineType LiveLine { get; private set; }

        internal ListViewItem ListViewItem { get; set; }

        #endregion
    }
}
