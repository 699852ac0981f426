/*
 * Builds and reads an in-memory XML settings document: a root Settings element with a name and a
 * fresh GUID, holding Param children that each record a name, a type tag, info text, a value and
 * their own GUID. resetDocument or loadXML has to run first, because the add methods append to the
 * document's last child, and on an empty document that append throws and the method returns false.
 * The getters walk Param elements in document order and act only on the first one whose name
 * matches. Every method catches all exceptions and reports success as a bool.
 */
using System;
using System.Xml;

namespace TelvaVo
{
    public class WMEWriterConfigParser
    {
        /// <summary>
        /// Shared by every method; resetDocument replaces it with a new instance, while loadXML
        /// reuses the existing one.
        /// </summary>
        private XmlDocument m_document = new XmlDocument();

        public bool resetDocument()
        {
            try
            {
                // clear document
                m_document = new XmlDocument();

                XmlElement e = m_document.CreateElement("Settings");

                // A new GUID on each reset, so two resets never produce the same Settings ID.
                Guid settingsID = Guid.NewGuid();

                e.SetAttribute("Name", Properties.Resources.FilterName);
                e.SetAttribute("ID", settingsID.ToString());

                m_document.AppendChild(e);

                return true;
            }
            catch
            {
            }

            return false;
        }

        public bool loadXML(String xml)
        {
            try
            {
                // Parse errors are caught below and turned into a false return.
                m_document.LoadXml(xml);
                return true;
            }
            catch
            {
            }

            return false;
        }

        public bool addIntParam(String paramName, string info, int value)
        {
            try
            {
                XmlElement e = m_document.CreateElement("Param");

                Guid ID = Guid.NewGuid();

                e.SetAttribute("Name", paramName);
                e.SetAttribute("Type", "int");
                e.SetAttribute("Info", info);
                e.SetAttribute("Value", value.ToString());
                e.SetAttribute("ParamID", ID.ToString());

                // LastChild is the Settings element after resetDocument; after loadXML it is the
                // root element only when no other node follows it at document level.
                m_document.LastChild.AppendChild(e);

                return true;
            }
            catch
            {
            }

            return false;
        }

        public bool addStringParam(string paramName, string info, string value)
        {
            try
            {
                XmlElement e = m_document.CreateElement("Param");

                Guid ID = Guid.NewGuid();

                e.SetAttribute("Name", paramName);
                e.SetAttribute("Type", "string");
                e.SetAttribute("Info", info);
                e.SetAttribute("Value", value);
                e.SetAttribute("ParamID", ID.ToString());

                m_document.LastChild.AppendChild(e);

                return true;
            }
            catch
            {
            }

            return false;
        }

        public bool getIntParam(string paramName, out int value)
        {
            // Assigned up front so the out value is defined on every return path, including
            // failures.
            value = 0;

            try
            {
                XmlNodeList paramList = m_document.GetElementsByTagName("Param");

                for (int i = 0; i < paramList.Count; i++)
                {
                    String name = "";
                    if (XmlHelper.GetStringAttribute(paramList[i], "Name", out name))
                    {
                        // The comparison ignores case, so "Bitrate" matches a Param named
                        // "BITRATE". The first match decides the result: if its type is not "int",
                        // the method returns false without looking at later Params with the same
                        // name.
                        if (String.Compare(name, paramName, true) == 0)
                        {
                            String type = "";
                            if (XmlHelper.GetStringAttribute(paramList[i], "Type", out type) == false ||
                                String.Compare(type, "int", true) != 0)
                                return false;

                            // Succeeds only when the helper reports that it read Value as an int.
                            if (XmlHelper.GetIntAttribute(paramList[i], "Value", out value))
                                return true;

                            return false;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        public bool getStringParam(string paramName, out string value)
        {
            // Empty rather than null, so a failed lookup still leaves the caller a usable string.
            value = "";

            try
            {
                XmlNodeList paramList = m_document.GetElementsByTagName("Param");

                for (int i = 0; i < paramList.Count; i++)
                {
                    String name = "";
                    if (XmlHelper.GetStringAttribute(paramList[i], "Name", out name))
                    {
                        if (String.Compare(name, paramName, true) == 0)
                        {
                            String type = "";
                            // Same first-match rule as getIntParam, here requiring the "string"
                            // type tag.
                            if (XmlHelper.GetStringAttribute(paramList[i], "Type", out type) == false ||
                                String.Compare(type, "string", true) != 0)
                                return false;

                            if (XmlHelper.GetStringAttribute(paramList[i], "Value", out value))
                                return true;

                            return false;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
