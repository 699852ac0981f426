/*
 * Answers a request document whose Request element carries a Request attribute. Only the value
 * ListLicences is handled: it walks every licence the engine's licence manager reports and appends
 * a Licence element with Name and Type under xmlResult for each licence whose type it recognises.
 * It returns true when the request was handled and false otherwise. Every COM licence reference
 * and the manager itself are released in finally blocks, so an exception while listing still frees
 * them.
 */
using SLGraphInstanceLib;
using SLGraphServiceLib;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Xml;

namespace SLGraphWrapper
{
    internal static class LicenceManager
    {
        /// <summary>
        /// The request type is read from the first element named Request among the request
        /// document's child nodes, not from xmlObj. It returns false when that attribute is absent
        /// or holds another value, and true after listing even if nothing was appended.
        /// </summary>
        public static bool ProcessRequest(XmlNode xmlObj,
            XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlAttribute attrType =
                XmlHelper.GetAttributeByName(XmlHelper.GetFirtsElementByName("Request",
                xmlDocReq.ChildNodes),
                "Request");
            if (attrType == null)
            {
                return false;
            }
            if (attrType.Value == "ListLicences")
            {
                ISLLicenceMgr liceneceMgr = new SLLicenceMgr();
                try
                {
                    int LicenceCount = liceneceMgr.GetCountLicence();
                    for (int i = 0; i < LicenceCount; i++)
                    {
                        ISLLicence licenece = liceneceMgr.GetLicenceByIndex(i);
                        try
                        {
                            String typeName;
                            // Maps the engine's licence type to the text written in the response.
                            // For example, TL_HEVC_NVIDIA_CUDA becomes "HEVC_NVIDIA", and the
                            // Intel types get an upper-case INTEL_QS suffix. Any type not listed
                            // here gives null.
                            switch (licenece.GetLicenceType())
                            {
                                case SLTypeLicence.TL_AVC:
                                    typeName = "AVC";
                                    break;
                                case SLTypeLicence.TL_MPEG2:
                                    typeName = "MPEG2";
                                    break;
                                case SLTypeLicence.TL_TitleEngine:
                                    typeName = "TitleEngine";
                                    break;
                                case SLTypeLicence.TL_TitleEngineHD:
                                    typeName = "TitleEngineHD";
                                    break;
                                case SLTypeLicence.TL_Splicer:
                                    typeName = "Splicer";
                                    break;
                                case SLTypeLicence.TL_HEVC:
                                    typeName = "HEVC";
                                    break;
                                case SLTypeLicence.TL_HEVC_Intel_QS:
                                    typeName = "HEVC_INTEL_QS";
                                    break;
                                case SLTypeLicence.TL_AVC_Intel_QS:
                                    typeName = "AVC_INTEL_QS";
                                    break;
                                case SLTypeLicence.TL_MPEG2_Intel_QS:
                                    typeName = "MPEG2_INTEL_QS";
                                    break;
                                case SLTypeLicence.TL_AVC_BC:
                                    typeName = "AVC_BC";
                                    break;
                                case SLTypeLicence.TL_HEVC_NVIDIA_CUDA:
                                    typeName = "HEVC_NVIDIA";
                                    break;
                                case SLTypeLicence.TL_AVC_NVIDIA_CUDA:
                                    typeName = "AVC_NVIDIA";
                                    break;
                                default:
                                    typeName = null;
                                    break;
                            }
                            // Licences of unlisted types are skipped, so the response can hold
                            // fewer elements than GetCountLicence reported.
                            if (typeName != null)
                            {
                                XmlNode xmlLicence = xmlResult.AppendChild(xmlDocRes.CreateElement("Licence"));
                                XmlHelper.AppendAttribute(xmlLicence, "Name", licenece.GetLicenceName());
                                XmlHelper.AppendAttribute(xmlLicence, "Type", typeName);
                            }

                        }
                        finally
                        {
                            // Sits in finally, so a licence is still released when GetLicenceType
                            // or GetLicenceName throws.
                            if (licenece != null)
                            {
                                if (Marshal.IsComObject(licenece)) Marshal.ReleaseComObject(licenece);
                            }
                        }
                    }
                }
                finally
                {
                    // The manager is released only after every per-licence reference taken through
                    // it has been released.
                    if (liceneceMgr != null)
                    {
                        if (Marshal.IsComObject(liceneceMgr)) Marshal.ReleaseComObject(liceneceMgr);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
