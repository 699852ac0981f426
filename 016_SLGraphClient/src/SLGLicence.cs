/*
 * Wraps one licence XML element: the constructor reads its name and maps its type attribute onto a
 * LicenceType value, and both are then exposed read-only through the ISLGLicence members.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SLGraphClient.SLGOutputDevice")]
    [Guid("D7A952AC-110B-4B3C-B958-E8A824022E3B")]
    public class SLGLicence : ISLGLicence
    {
        private string _name;
        /// <summary>
        /// Stays Unknown when the type attribute is absent or when its text matches none of the
        /// tags compared in the constructor.
        /// </summary>
        private LicenceType _type = LicenceType.Unknown;

        internal SLGLicence(XmlNode xmlLicence)
        {
            // The name attribute's Value is read directly, while the type attribute is checked for
            // null before it is used.
            _name = XmlHelper.GetAttributeByName(xmlLicence, XmlTags.Name).Value;
            XmlAttribute typeAttr = XmlHelper.GetAttributeByName(xmlLicence, XmlTags.Type);
            if (typeAttr != null)
            {
                // Each comparison ignores case, and the chain is tried top to bottom, so the first
                // tag that matches sets the type.
                if (String.Compare(typeAttr.Value, XmlTags.TitleEngine, true) == 0)
                    _type = LicenceType.TitleEngine;
                else if (String.Compare(typeAttr.Value, XmlTags.MPEG2, true) == 0)
                    _type = LicenceType.MPEG2;
                else if (String.Compare(typeAttr.Value, XmlTags.AVC, true) == 0)
                    _type = LicenceType.AVC;
                else if (String.Compare(typeAttr.Value, XmlTags.TitleEngineHD, true) == 0)
                    _type = LicenceType.TitleEngineHD;
                else if (String.Compare(typeAttr.Value, XmlTags.HEVC, true) == 0)
                    _type = LicenceType.HEVC;
                else if (String.Compare(typeAttr.Value, XmlTags.AVC_INTEL_QS, true) == 0)
                    _type = LicenceType.AVC_Intel_QS;
                else if (String.Compare(typeAttr.Value, XmlTags.MPEG2_INTEL_QS, true) == 0)
                    _type = LicenceType.MPEG2_Intel_QS;
                else if (String.Compare(typeAttr.Value, XmlTags.HEVC_INTEL_QS, true) == 0)
                    _type = LicenceType.HEVC_Intel_QS;
                else if (String.Compare(typeAttr.Value, XmlTags.HEVC_NVIDIA, true) == 0)
                    _type = LicenceType.HEVC_NVIDIA;
                else if (String.Compare(typeAttr.Value, XmlTags.AVC_NVIDIA, true) == 0)
                    _type = LicenceType.AVC_NVIDIA;
            }
        }

        #region ISLGLicence Members

        public string Name
        {
            get { return _name; }
        }

        public LicenceType Type
        {
            get { return _type; }
        }

        public override string ToString()
        {
            // Returns only the name, so anything that displays a licence through ToString shows
            // the name without its type.
            return _name;
        }

        #endregion
    }
}
