/*
 * Answers device-listing requests by building one XML element for each input or output device
 * reported by the device-manager COM object. ProcessRequest picks the listing from the Request
 * attribute of the request document's Request element. Each listing asks the manager for a count
 * and fetches devices by index. It copies their names, type, optional subtype and configuration
 * string into attributes of a new element under xmlResult, then releases the COM objects it
 * obtained. A device that fails is skipped without stopping the others.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using SLGraphServiceLib;
using System.Globalization;

namespace SLGraphWrapper
{
    /// <summary>
    /// Holds only static members; the private constructor keeps it from being instantiated.
    /// </summary>
    class DeviceManager
    {
        private DeviceManager()
        {
        }

        /// <summary>
        /// Returns false when the Request attribute is missing or names neither listing; otherwise
        /// it returns the listing's result, which is true.
        /// </summary>
        public static bool ProcessRequest(XmlNode xmlObj, XmlDocument xmlDocReq, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            XmlNode xmlRequest = XmlHelper.GetFirtsElementByName("Request", xmlDocReq.ChildNodes);
            XmlAttribute xmlAttr = XmlHelper.GetAttributeByName(xmlRequest, "Request");
            if (xmlAttr == null)
            {
                return false;
            }
            // Comparisons are exact and case-sensitive, so "listinputdevices" falls through to
            // false.
            if (xmlAttr.Value == "ListInputDevices")
            {
                return DeviceManager.ListInputDevices(xmlRequest, xmlDocRes, xmlResult);
            }
            else
                if (xmlAttr.Value == "ListOutputDevices")
                {
                    return DeviceManager.ListOutputDevices(xmlRequest, xmlDocRes, xmlResult);
                }
            return false;
        }

        private static bool ListOutputDevices(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            ISLDeviceMgr slDeviceMgr = new SLDeviceMgr();
            try
            {
                // The count is read once, and devices are then fetched by indices 0 to count minus
                // 1, so a count of 0 leaves xmlResult without children.
                int nCount = slDeviceMgr.GetCountOutputDevice();
                for (int nIndex = 0; nIndex < nCount; ++nIndex)
                {
                    ISLOutputDevice slOutputDevice = null;
                    ISLOutputDeviceEx slOutputDeviceEx = null;
                    // Any exception ends work on this device only, and the empty catch lets the
                    // loop go on to the next index.
                    try
                    {
                        slOutputDevice = slDeviceMgr.GetOutputDeviceByIndex(nIndex);
                        string strFilterName;
                        string strDisplayName;
                        SLGraphServiceLib.SLTypeDevice slTypeDevice;
                        slOutputDevice.GetDeviceInfo(out strFilterName, out strDisplayName, out slTypeDevice);

                        // The as-cast gives null when the device lacks the extended interface, and
                        // the SubtypeDevice attribute is then left out.
                        slOutputDeviceEx = slOutputDevice as ISLOutputDeviceEx;

                        SLGraphServiceLib.SLSubtypeDevice slSubtypeDevice;

                        // The element is appended before its attributes are set, so a device whose
                        // later calls throw still appears, carrying only the attributes set up to
                        // that point.
                        XmlNode xmlDevice = xmlResult.AppendChild(xmlDocRes.CreateElement("OutputDevice"));
                        if (slOutputDeviceEx != null)
                        {
                            slOutputDeviceEx.GetSubtypeDevice(out slSubtypeDevice);
                            // Enum values are written as invariant-culture integers; for example,
                            // a subtype of 3 becomes "3".
                            XmlHelper.AppendAttribute(xmlDevice, "SubtypeDevice", ((int)slSubtypeDevice).ToString(CultureInfo.InvariantCulture));
                        }
                        
                        XmlHelper.AppendAttribute(xmlDevice, "FilterName", strFilterName);
                        XmlHelper.AppendAttribute(xmlDevice, "DisplayName", strDisplayName);
                        XmlHelper.AppendAttribute(xmlDevice, "TypeDevice", ((int)slTypeDevice).ToString(CultureInfo.InvariantCulture));

                        // When the device does not expose ISLConfig, slConfig is null and the next
                        // line throws; the empty catch absorbs this and the element has no
                        // Configuration attribute.
                        ISLConfig slConfig = slOutputDevice as ISLConfig;

                        XmlHelper.AppendAttribute(xmlDevice, "Configuration", slConfig.Get());
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // The extended and config interfaces are casts of this same object, so one
                        // release of slOutputDevice covers them.
                        if (slOutputDevice != null)
                        {
                            if (Marshal.IsComObject(slOutputDevice)) Marshal.ReleaseComObject(slOutputDevice);
                        }
                    }
                }
            }
            finally
            {
                // The manager is released even when the count call throws.
                if (Marshal.IsComObject(slDeviceMgr)) Marshal.ReleaseComObject(slDeviceMgr);
            }
            // True is returned whatever happened to individual devices, including when none exist.
            return true;
        }

        /// <summary>
        /// Follows the same steps as ListOutputDevices, using the input-device count, index lookup
        /// and interfaces, and produces InputDevice elements.
        /// </summary>
        private static bool ListInputDevices(XmlNode xmlRequest, XmlDocument xmlDocRes, XmlNode xmlResult)
        {
            ISLDeviceMgr slDeviceMgr = new SLDeviceMgr();
            try
            {
                int nCount = slDeviceMgr.GetCountInputDevice();
                for (int nIndex = 0; nIndex < nCount; ++nIndex)
                {
                    ISLInputDevice slInputDevice = null;
                    ISLInputDeviceEx slInputDeviceEx = null;
                    try
                    {
                        slInputDevice = slDeviceMgr.GetInputDeviceByIndex(nIndex);
                        string strFilterName;
                        string strDisplayName;
                        SLGraphServiceLib.SLTypeDevice slTypeDevice;
                        slInputDevice.GetDeviceInfo(out strFilterName, out strDisplayName, out slTypeDevice);

                        slInputDeviceEx = slInputDevice as ISLInputDeviceEx;

                        SLGraphServiceLib.SLSubtypeDevice slSubtypeDevice;

                        XmlNode xmlDevice = xmlResult.AppendChild(xmlDocRes.CreateElement("InputDevice"));
                        if (slInputDeviceEx != null)
                        {
                            slInputDeviceEx.GetSubtypeDevice(out slSubtypeDevice);
                            XmlHelper.AppendAttribute(xmlDevice, "SubtypeDevice", ((int)slSubtypeDevice).ToString(CultureInfo.InvariantCulture));
                        }

                        XmlHelper.AppendAttribute(xmlDevice, "FilterName", strFilterName);
                        XmlHelper.AppendAttribute(xmlDevice, "DisplayName", strDisplayName);
                        XmlHelper.AppendAttribute(xmlDevice, "TypeDevice", ((int)slTypeDevice).ToString(CultureInfo.InvariantCulture));

                        ISLConfig slConfig = slInputDevice as ISLConfig;

                        XmlHelper.AppendAttribute(xmlDevice, "Configuration", slConfig.Get());
                    }
                    catch
                    {
                    }
                    finally
                    {
                        if (slInputDevice != null)
                        {
                            if (Marshal.IsComObject(slInputDevice)) Marshal.ReleaseComObject(slInputDevice);
                        }
                    }
                }
            }
            finally
            {
                if (Marshal.IsComObject(slDeviceMgr)) Marshal.ReleaseComObject(slDeviceMgr);
            }
            return true;
        }
    }
}
