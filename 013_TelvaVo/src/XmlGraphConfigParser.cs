/*
 * Reads and edits output-device settings inside a graph configuration passed in as an XML string.
 * Most methods parse the string afresh and walk the OutputDevice children of the root element.
 * They pick the devices whose FilterName matches the given name ignoring case, then the
 * Settings/Param elements whose Name matches, and each setting lives in that Param's Value
 * attribute. Getters return null, or the defaults -1 and null, when parsing fails or nothing
 * matches, because each catch swallows every exception. Setters change the parsed copy and return
 * it re-serialized through XmlHelper.WriteToString; the device setters only update Params that
 * already exist and never add new ones.
 */
using System;
using System.Xml;

using System.IO;

namespace TelvaVo
{
    public static class XmlGraphConfigParser
    {
        /// <summary>
        /// Selected from the document node, so it matches only when the root element itself is
        /// named Graph.
        /// </summary>
        private static string GraphNodePath { get; } = "Graph";
        private static string OutputDeviceNodeName { get; } = "OutputDevice";
        private static string FilterNameAttrName { get; } = "FilterName";
        /// <summary>
        /// Relative path: it finds Param elements directly under a Settings child of the device
        /// element, and no Params nested any other way.
        /// </summary>
        private static string SettingsParamPath { get; } = "Settings/Param";
        private static string NameAttrName { get; } = "Name";
        private static string ValueAttrName { get; } = "Value";
        private static string EnumAttrName { get; } = "Enum";
        private static string IdAttrName { get; } = "Id";

        /// <summary>
        /// Matched against a Param's Name attribute ignoring case, so a Name of "file NAME" still
        /// matches FileNameParamName.
        /// </summary>
        public static string FileNameParamName { get; } = "File name";
        public static string FileExtesionParamName { get; } = "File extension";
        public static string FileTimeTemplateParamName { get; } = "File time template";
        public static string FileTemplateTypeParamName { get; } = "File template type";

        /// <summary>
        /// Returns the Id attribute of the first OutputDevice that has one, whatever its
        /// FilterName. Malformed XML, or no Id on any device, gives null.
        /// </summary>
        public static string GetOutputDeviceId(string configuration)
        {
            XmlDocument xmlGraph = new XmlDocument();
            try
            {
                xmlGraph.LoadXml(configuration);
                foreach (XmlNode node in xmlGraph.DocumentElement.SelectNodes(OutputDeviceNodeName))
                {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, IdAttrName);
                    if (attr != null)
                    {
                        return attr.Value;
                    }
                }
            }
            catch
            {

            }

            return null;
        }

        /// <summary>
        /// The first match wins: the first device with a matching FilterName and, inside it, the
        /// first Param with a matching Name decide the result. A matching Param with no Value
        /// therefore returns null at once, even if a later duplicate has a Value.
        /// </summary>
        public static string getDeviceParam(string configuration, string deviceName, string paramName)
        {
            XmlDocument xmlGraph = new XmlDocument();
            try
            {
                xmlGraph.LoadXml(configuration);
                foreach (XmlNode node in xmlGraph.DocumentElement.SelectNodes(OutputDeviceNodeName))
                {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, FilterNameAttrName);
                    if (attr != null && string.Compare(attr.Value, deviceName, true) == 0)
                    {
                        foreach (XmlNode paramNode in node.SelectNodes(SettingsParamPath))
                        {
                            XmlAttribute paramNameAttr = XmlHelper.GetAttributeByName(paramNode, NameAttrName);
                            if (paramNameAttr != null && string.Compare(paramNameAttr.Value, paramName, true) == 0)
                            {
                                XmlAttribute paramValueAttr = XmlHelper.GetAttributeByName(paramNode, ValueAttrName);
                                
                                if (paramValueAttr == null)
                                    return null;
                                return paramValueAttr.Value;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Translates a Param's stored Value into the Name of its matching Enum child. Example:
        /// Param Value="2" with Enum children (Value="1", Name="Low") and (Value="2", Name="High")
        /// yields "High".
        /// </summary>
        public static string getDeviceEnumParamValue(string configuration, string deviceName, string paramName)
        {
            XmlDocument xmlGraph = new XmlDocument();
            try
            {
                xmlGraph.LoadXml(configuration);
                foreach (XmlNode node in xmlGraph.DocumentElement.SelectNodes(OutputDeviceNodeName))
                {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, FilterNameAttrName);
                    // The device name is compared with ordinal ignore-case here, while the Param
                    // name below uses the culture-aware ignore-case compare found in the other
                    // methods.
                    if (attr != null && String.Equals(deviceName, attr.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (XmlNode paramNode in node.SelectNodes(SettingsParamPath))
                        {
                            XmlAttribute paramNameAttr = XmlHelper.GetAttributeByName(paramNode, NameAttrName);
                            if (paramNameAttr != null && string.Compare(paramNameAttr.Value, paramName, true) == 0)
                            {
                                XmlAttribute paramValueAttr = XmlHelper.GetAttributeByName(paramNode, ValueAttrName);
                                if (paramValueAttr == null)
                                    return null;

                                string paramValue = paramValueAttr.Value;
                                // Enum is used here as a child element name, not as an attribute.
                                foreach (XmlNode paramEnumNode in paramNode.SelectNodes(EnumAttrName))
                                {
                                    XmlAttribute enumValueAttr = XmlHelper.GetAttributeByName(paramEnumNode, ValueAttrName);
                                    // The Enum Value must equal the Param Value exactly, case
                                    // included. With no matching Enum, the search goes on to later
                                    // Params and devices and ends in null.
                                    if (enumValueAttr != null && enumValueAttr.Value == paramValue)
                                    {
                                        XmlAttribute enumNameAttr = XmlHelper.GetAttributeByName(paramEnumNode, NameAttrName);
                                        if (enumNameAttr == null)
                                            return null;
                                        return enumNameAttr.Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Unlike the getters above, this does not stop at the first hit: it scans every matching
        /// device and Param, so the last occurrence of each setting wins. Both outputs keep -1 and
        /// null when a setting is absent.
        /// </summary>
        public static void getDeviceFileTemplate(string configuration, string deviceName, out int templateType, out string timeTemplate)
        {
            timeTemplate = null;
            templateType = -1;
            try
            {
                XmlDocument xmlGraph = new XmlDocument();
                xmlGraph.LoadXml(configuration);
                foreach (XmlNode node in xmlGraph.DocumentElement.SelectNodes(OutputDeviceNodeName))
                {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, FilterNameAttrName);
                    if (attr != null && string.Compare(attr.Value, deviceName, true) == 0)
                    {
                        foreach (XmlNode paramNode in node.SelectNodes(SettingsParamPath))
                        {
                            XmlAttribute paramNameAttr = XmlHelper.GetAttributeByName(paramNode, NameAttrName);
                            if (paramNameAttr != null && string.Compare(paramNameAttr.Value, FileTimeTemplateParamName, true) == 0)
                            {
                                XmlAttribute paramValueAttr = XmlHelper.GetAttributeByName(paramNode, ValueAttrName);
                                if (paramValueAttr != null)
                                {
                                    timeTemplate = paramValueAttr.Value;
                                }
                            }
                            else if (paramNameAttr != null && string.Compare(paramNameAttr.Value, FileTemplateTypeParamName, true) == 0)
                            {
                                XmlAttribute paramValueAttr = XmlHelper.GetAttributeByName(paramNode, ValueAttrName);
                                if (paramValueAttr != null)
                                {
                                    // int.Parse throws on non-numeric text, and the catch then
                                    // ends the scan, leaving whatever was already assigned to
                                    // either output.
                                    templateType = int.Parse(paramValueAttr.Value);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public static string getDeviceFileName(string configuration, string deviceName)
        {
            return getDeviceParam(configuration, deviceName, FileNameParamName);
        }

        /// <summary>
        /// Sets or adds the Name attribute on a root Graph element. Any other root element leaves
        /// the content unchanged apart from re-serialization.
        /// </summary>
        public static string setGraphName(string configuration, string newGraphName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(configuration);
                XmlNode graphNode = xmlDoc.SelectSingleNode(GraphNodePath);
                if (graphNode != null)
                {
                    XmlHelper.AppendAttribute(xmlDoc, graphNode, NameAttrName, newGraphName);
                }
            }
            catch
            {
            }
            // Runs outside the try, so any exception from saving reaches the caller.
            return XmlHelper.WriteToString(xmlDoc);
        }

        /// <summary>
        /// Overwrites the Value of the existing time-template and template-type Params on every
        /// matching device. If either Param is missing, it is not created and the returned XML
        /// lacks that setting.
        /// </summary>
        public static string setDeviceFileTemplate(string configuration, string deviceName, int templateType, string timeTemplate)
        {
            XmlDocument xmlGraph = new XmlDocument();
            try
            {
                xmlGraph.LoadXml(configuration);
                foreach (XmlNode node in xmlGraph.DocumentElement.SelectNodes(OutputDeviceNodeName))
                {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, FilterNameAttrName);
                    if (attr != null && string.Compare(attr.Value, deviceName, true) == 0)
                    {
                        foreach (XmlNode paramNode in node.SelectNodes(SettingsParamPath))
                        {
                            XmlAttribute paramNameAttr = XmlHelper.GetAttributeByName(paramNode, NameAttrName);
                            if (paramNameAttr != null && string.Compare(paramNameAttr.Value, FileTimeTemplateParamName, true) == 0)
                            {
                                XmlHelper.AppendAttribute(xmlGraph, paramNode, ValueAttrName, timeTemplate);
                            }
                            else if (paramNameAttr != null && string.Compare(paramNameAttr.Value, FileTemplateTypeParamName, true) == 0)
                            {
                                XmlHelper.AppendAttribute(xmlGraph, paramNode, ValueAttrName, templateType.ToString());
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return XmlHelper.WriteToString(xmlGraph);
        }

        public static string setDeviceFileName(string configuration, string deviceName, string fileName)
        {
            // The extension comes from the same device's "File extension" Param, falling back to
            // FileTemplateHelper.Extension, and is forced onto the name. Example: "rec.avi" with
            // extension "mp4" becomes "rec.mp4", since Path.ChangeExtension adds the dot.
            string fileExtension = getDeviceParam(configuration, deviceName, FileExtesionParamName) ?? FileTemplateHelper.Extension;
            fileName = Path.ChangeExtension(fileName, fileExtension);
            XmlDocument xmlGraph = new XmlDocument();
            try
            {
                // Parsed again here because getDeviceParam above worked on its own separate
                // document.
                xmlGraph.LoadXml(configuration);
                foreach (XmlNode node in xmlGraph.DocumentElement.SelectNodes(OutputDeviceNodeName))
                {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, FilterNameAttrName);
                    if (attr != null && string.Compare(attr.Value, deviceName, true) == 0)
                    {
                        foreach (XmlNode paramNode in node.SelectNodes(SettingsParamPath))
                        {
                            XmlAttribute paramNameAttr = XmlHelper.GetAttributeByName(paramNode, NameAttrName);
                            if (paramNameAttr != null && string.Compare(paramNameAttr.Value, FileNameParamName, true) == 0)
                            {
                                // Every matching File name Param is updated; none is added if
                                // absent.
                                XmlHelper.AppendAttribute(xmlGraph, paramNode, ValueAttrName, fileName);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return XmlHelper.WriteToString(xmlGraph);
        }
    }
}
