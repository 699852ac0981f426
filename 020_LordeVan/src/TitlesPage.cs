/*
 * A page is a named set of title-object wrappers, taken from a template or loaded from XML,
 * together with a snapshot image and the pages group it belongs to. Each wrapper is bound to the
 * preview and broadcast run-time objects through the titles layer's two project managers. When
 * loading from XML or refreshing with UpdateTitleObjects, wrappers that fail to bind in either
 * mode are dropped. Save writes the name, group id, snapshot and objects in the form the XML
 * constructor reads, followed by the start event.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace LordeVan
{
    internal class TitlesPage : TitleObjectWrappersCollection
    {
        public TitlesPage(TitlesTemplate titlesTemplate, string name, Bitmap snapShot, PagesGroup pageGroup)
            : base(titlesTemplate.TitlesLayer)
        {
            Name = name;
            SnapShot = snapShot;
            Group = pageGroup;

            List<TitleObjectWrapper> list = new List<TitleObjectWrapper>();
            if (titlesTemplate.TitleObjects != null)
            {
                // Every template object becomes a page object even if binding fails in a mode;
                // only the XML path and UpdateTitleObjects filter.
                foreach (TemplateTitleObject templateObject in titlesTemplate.TitleObjects)
                {
                    PageTitleObject pageTitleObject = new PageTitleObject(this, templateObject);
                    list.Add(pageTitleObject);
                    pageTitleObject.UpdateTitleObject(TitlesLayer.PreviewTitleProjectMgr, ViewMode.Preview);
                    pageTitleObject.UpdateTitleObject(TitlesLayer.BroadcastTitleProjectMgr, ViewMode.Broadcast);
                }
            }
            _titleObjects = list.ToArray();

            // Event children are loaded from the template's start event after _titleObjects is
            // set, so the page's objects are in place when LoadChilds receives this page.
            StartEvent.LoadChilds(this, titlesTemplate.StartEvent);
        }

        public TitlesPage(TitlesLayer titlesLayer, XmlNode xmlPage, string baseDirectory)
            : base(titlesLayer)
        {
            Name = XmlHelper.GetAttributeByName(xmlPage, "Name").Value;
            string gui = XmlHelper.GetAttributeByName(xmlPage, "PagesGroup").Value;
            // The group id must parse as a Guid, or the Guid constructor throws.
            Group = MainForm.Project.PagesGroups[new Guid(gui)];
            Group.Add(this);

            XmlAttribute snapShotAttr = XmlHelper.GetAttributeByName(xmlPage, "SnapShot");
            if (snapShotAttr != null)
            {
                // The attribute holds the image bytes as hex text, decoded here into a bitmap.
                SoapHexBinary hexBinary = SoapHexBinary.Parse(snapShotAttr.Value);
                SnapShot = new Bitmap(new MemoryStream(hexBinary.Value));
                XmlHelper.AppendAttribute(xmlPage, "SnapShot", hexBinary.ToString());
            }

            List<PageTitleObject> list = new List<PageTitleObject>();
            foreach (XmlNode xmlObject in xmlPage)
            {
                // Element names match case-insensitively; every other child node is ignored.
                if (xmlObject.NodeType == XmlNodeType.Element && string.Compare(xmlObject.Name, "TitleObject", true) == 0)
                {
                    PageTitleObject pageTitleObject = new PageTitleObject(this, xmlObject, baseDirectory);
                    // && short-circuits: when Preview binding fails, Broadcast binding is skipped
                    // and the object is dropped.
                    if (pageTitleObject.UpdateTitleObject(TitlesLayer.PreviewTitleProjectMgr, ViewMode.Preview) &&
                        pageTitleObject.UpdateTitleObject(TitlesLayer.BroadcastTitleProjectMgr, ViewMode.Broadcast))
                    {
                        list.Add(pageTitleObject);
                    }
                }
            }
            _titleObjects = list.ToArray();

            XmlNode xmlEvent = XmlHelper.GetFirtsElementByName(xmlPage.ChildNodes, "Event");
            if (xmlEvent != null)
            {
                StartEvent.LoadChilds(this, xmlEvent);
            }
        }

        public string Name
        {
            get;
            set;
        }

        public Bitmap SnapShot
        {
            get;
            private set;
        }

        public PagesGroup Group
        {
            get;
            private set;
        }

        public void Save(XmlNode xmlParent, string baseDirectory)
        {
            XmlNode xmlPage = xmlParent.AppendChild(xmlParent.OwnerDocument.CreateElement("Page"));

            XmlHelper.AppendAttribute(xmlPage, "Name", Name);
            XmlHelper.AppendAttribute(xmlPage, "PagesGroup", Group.Id.ToString());
            if (SnapShot != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // The snapshot is stored as JPEG bytes written out as hex text, which the XML
                    // constructor decodes.
                    SnapShot.Save(stream, ImageFormat.Jpeg);
                    SoapHexBinary hexBinary = new SoapHexBinary(stream.GetBuffer());
                    XmlHelper.AppendAttribute(xmlPage, "SnapShot", hexBinary.ToString());
                }
            }
            if (_titleObjects != null)
            {
                foreach (TitleObjectWrapper pageTitleObject in _titleObjects)
                {
                    pageTitleObject.Save(xmlPage, baseDirectory);
                }
            }
            StartEvent.Save(xmlPage);
        }

        /// <summary>
        /// Rebinds every wrapper to both managers and keeps only those found in both, so objects
        /// missing from either project leave the page.
        /// </summary>
        public void UpdateTitleObjects()
        {
            List<TitleObjectWrapper> list = new List<TitleObjectWrapper>();
            foreach (TitleObjectWrapper titleObjectWrapper in _titleObjects)
            {
                if (titleObjectWrapper.UpdateTitleObject(TitlesLayer.PreviewTitleProjectMgr, ViewMode.Preview)&&
                    titleObjectWrapper.UpdateTitleObject(TitlesLayer.BroadcastTitleProjectMgr, ViewMode.Broadcast))
                {
                    list.Add(titleObjectWrapper);
                }
            }
            _titleObjects = list.ToArray();
        }
    }
}
