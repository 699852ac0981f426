/*
 * Reads XML descriptions of component settings and uses them to rewrite configuration fragments.
 * ComponentConfigurator builds SettingsConfigurator, ParamConfigurator and EnumConfigurator
 * objects from a description node, then walks a configuration and, by case-insensitive id lookup,
 * writes display names and info text onto matching elements or builds a newline-separated brief
 * summary. Static helpers copy values into a default configuration and build a brief summary from
 * the configuration alone. SimpleSettings, SimpleParam and SimpleEnum map between a full parameter
 * set and a reduced one: Product values are scaled by a factor, Constant values are fixed, and one
 * Enum choice expands into several parameter values. Parameters that none of them touch pass
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using SLGraphClient;

namespace SLGraphClient.Configurators
{
    /// <summary>
    /// Holds one SettingsConfigurator per settings element of a component description; the list is
    /// filled once in the constructor and only read afterwards.
    /// </summary>
    internal class ComponentConfigurator
    {
        List<SettingsConfigurator> settings = new List<SettingsConfigurator>();

        public ComponentConfigurator(XmlNode xmlComponent)
        {
            // A null node yields a configurator with no settings, so Translate then applies no
            // names and GetBriefInfo returns an empty string.
            if (xmlComponent != null) {
                foreach (XmlNode node in xmlComponent.ChildNodes) {
                    // Element names match case-insensitively, and settings without an id attribute
                    // are skipped because FindSettings could never select them.
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Settings, true) == 0) {
                        XmlAttribute attrId = XmlHelper.GetAttributeByName(node, XmlTags.Id);
                        if (attrId != null) {
                            settings.Add(new SettingsConfigurator(attrId.Value, node));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each read returns a new enumerator over the same list, so callers must call MoveNext
        /// before reading Current.
        /// </summary>
        public IEnumerator<SettingsConfigurator> Settings
        {
            get { return settings.GetEnumerator(); }
        }

        public string Translate(string configuration)
        {
            XmlDocument xmlDomCfg = new XmlDocument();
            // The fragment may hold several sibling settings elements, which is not a well-formed
            // document on its own, so it is wrapped in a Root element before parsing; malformed
            // text makes LoadXml throw XmlException.
            xmlDomCfg.LoadXml("<" + XmlTags.Root + ">" + configuration + "</" + XmlTags.Root + ">");
            XmlNode xmlRes = XmlHelper.GetFirtsElementByName(xmlDomCfg.ChildNodes, XmlTags.Root);
            // The parsed nodes are modified in place. Each settings element whose id has a
            // description gets names written by SettingsConfigurator.Translate, and the others
            // keep their content.
            foreach (XmlNode node in xmlRes.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Settings, true) == 0) {
                    string strId = XmlHelper.GetAttributeByName(node, XmlTags.Id).Value;
                    SettingsConfigurator settingsConfig = FindSettings(strId);
                    if (settingsConfig != null)
                        settingsConfig.Translate(node);
                }
            }
            // The result is the XML that GetChildsXml produces for the root's settings children,
            // which now carry the written names, without the added wrapper.
            return XmlHelper.GetChildsXml(xmlRes, XmlTags.Settings);
        }

        /// <summary>
        /// Builds a summary from the brief-flagged parameters of described settings. strInfo is
        /// passed by ref through SettingsConfigurator and ParamConfigurator, each of which appends
        /// "Name: value" lines separated by a newline; it stays empty when nothing is flagged.
        /// </summary>
        public string GetBriefInfo(string configuration)
        {
            XmlDocument xmlDomCfg = new XmlDocument();
            xmlDomCfg.LoadXml("<" + XmlTags.Root + ">" + configuration + "</" + XmlTags.Root + ">");
            XmlNode xmlRes = XmlHelper.GetFirtsElementByName(xmlDomCfg.ChildNodes, XmlTags.Root);
            string strInfo = "";
            foreach (XmlNode node in xmlRes.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Settings, true) == 0) {
                    string strId = XmlHelper.GetAttributeByName(node, XmlTags.Id).Value;
                    SettingsConfigurator settingsConfig = FindSettings(strId);
                    if (settingsConfig != null)
                        settingsConfig.GetBriefInfo(node, ref strInfo);
                }
            }
            return strInfo;
        }

        /// <summary>
        /// The base class passes both forms through unchanged, and ConvertToAdvanced ignores
        /// defaultCfg here.
        /// </summary>
        public virtual string ConvertToSimple(string advancedCfg)
        {
            return advancedCfg;
        }

        public virtual string ConvertToAdvanced(string simpleCfg, string defaultCfg)
        {
            return simpleCfg;
        }

        /// <summary>
        /// Linear, case-insensitive search that returns the first match, so with duplicate ids only
        /// the earliest settings element is ever used; returns null when none match.
        /// </summary>
        private SettingsConfigurator FindSettings(string id)
        {
            foreach (SettingsConfigurator settingsConfig in settings) {
                if (string.Compare(settingsConfig.Id, id, true) == 0)
                    return settingsConfig;
            }
            return null;
        }

        /// <summary>
        /// Fills a default configuration with values from another. For each default settings
        /// element, every configuration settings element with the same id, compared
        /// case-insensitively, copies its param values by name. The output keeps the structure of
        /// defaultCfg, so settings or params present only in configuration are dropped. An empty or
        /// null defaultCfg returns an empty string without parsing configuration.
        /// </summary>
        static public string TranslateToNeutral(string defaultCfg, string configuration)
        {
            if (string.IsNullOrEmpty(defaultCfg)) {
                return "";
            }

            XmlDocument xmlDomDefaultCfg = new XmlDocument();
            xmlDomDefaultCfg.LoadXml("<" + XmlTags.Root + ">" + defaultCfg + "</" + XmlTags.Root + ">");
            XmlNode xmlDefaultCfgRes = XmlHelper.GetFirtsElementByName(xmlDomDefaultCfg.ChildNodes, XmlTags.Root);

            XmlDocument xmlDomCfg = new XmlDocument();
            xmlDomCfg.LoadXml("<" + XmlTags.Root + ">" + configuration + "</" + XmlTags.Root + ">");
            XmlNode xmlCfgRes = XmlHelper.GetFirtsElementByName(xmlDomCfg.ChildNodes, XmlTags.Root);

            foreach (XmlNode nodeDef in xmlDefaultCfgRes.ChildNodes) {
                // The default side matches the settings element name case-sensitively, while the
                // inner loop on the configuration side ignores case.
                if (nodeDef.NodeType == XmlNodeType.Element && string.Compare(nodeDef.Name, XmlTags.Settings) == 0) {
                    string strId = XmlHelper.GetAttributeByName(nodeDef, XmlTags.Id).Value;
                    foreach (XmlNode nodeCfg in xmlCfgRes.ChildNodes) {
                        if (nodeCfg.NodeType == XmlNodeType.Element && string.Compare(nodeCfg.Name, XmlTags.Settings, true) == 0
                            && string.Compare(strId, XmlHelper.GetAttributeByName(nodeCfg, XmlTags.Id).Value, true) == 0) {
                            TranslateParamsToNeutral(nodeDef, nodeCfg);
                        }
                    }
                }
            }
            return XmlHelper.GetChildsXml(xmlDefaultCfgRes, XmlTags.Settings);
        }

        /// <summary>
        /// Copies the value attribute of each configuration param onto the default param with the
        /// same name attribute, applying them in document order when several configuration params
        /// share a name. Default params with no counterpart keep whatever value they already had.
        /// </summary>
        public static void TranslateParamsToNeutral(XmlNode xmlSettingsRes, XmlNode xmlSettings)
        {
            foreach (XmlNode node in xmlSettingsRes.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param) == 0) {
                    string strName = XmlHelper.GetAttributeByName(node, XmlTags.Name).Value;
                    foreach (XmlNode nodeCfg in xmlSettings.ChildNodes) {
                        if (nodeCfg.NodeType == XmlNodeType.Element && string.Compare(nodeCfg.Name, XmlTags.Param, true) == 0
                            && string.Compare(strName, XmlHelper.GetAttributeByName(nodeCfg, XmlTags.Name).Value, true) == 0) {
                            XmlHelper.AppendAttribute(node, XmlTags.Value, XmlHelper.GetAttributeByName(nodeCfg, XmlTags.Value).Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the same "Name: value" summary as GetBriefInfo, but reads names, the brief flag
        /// and enum labels from the configuration itself instead of from a description. A param
        /// contributes only when it has both name and value attributes and its brief attribute is
        /// exactly "1". Example: a param name="Mode" value="2" brief="1" with a child enum
        /// value="2" name="Fast" gives "Mode: Fast".
        /// </summary>
        public static string GetNeutralBriefInfo(string configuration)
        {
            XmlDocument xmlDomCfg = new XmlDocument();
            xmlDomCfg.LoadXml("<" + XmlTags.Root + ">" + configuration + "</" + XmlTags.Root + ">");
            XmlNode xmlRes = XmlHelper.GetFirtsElementByName(xmlDomCfg.ChildNodes, XmlTags.Root);
            string strInfo = "";
            foreach (XmlNode nodeSettings in xmlRes.ChildNodes) {
                if (nodeSettings.NodeType == XmlNodeType.Element && string.Compare(nodeSettings.Name, XmlTags.Settings, true) == 0) {
                    foreach (XmlNode nodeParam in nodeSettings.ChildNodes) {
                        if (nodeParam.NodeType == XmlNodeType.Element && string.Compare(nodeParam.Name, XmlTags.Param, true) == 0) {
                            XmlAttribute attrName = XmlHelper.GetAttributeByName(nodeParam, XmlTags.Name);
                            XmlAttribute attrValue = XmlHelper.GetAttributeByName(nodeParam, XmlTags.Value);
                            if (attrName != null && attrValue != null) {
                                XmlAttribute attrBrief = XmlHelper.GetAttributeByName(nodeParam, XmlTags.Brief);
                                if (attrBrief != null && attrBrief.Value == "1") {
                                    string strValue = XmlHelper.GetAttributeByName(nodeParam, XmlTags.Value).Value;
                                    // Each enum whose value matches case-insensitively replaces
                                    // strValue with its name, and the raw value is shown if none
                                    // matches. After a replacement, later enums are compared
                                    // against that name rather than the original value.
                                    foreach (XmlNode nodeEnum in nodeParam.ChildNodes) {
                                        if (nodeEnum.NodeType == XmlNodeType.Element && string.Compare(nodeEnum.Name, XmlTags.Enum, true) == 0 
                                            && string.Compare(XmlHelper.GetAttributeByName(nodeEnum, XmlTags.Value).Value, strValue, true) == 0) {
                                            strValue = XmlHelper.GetAttributeByName(nodeEnum, XmlTags.Name).Value;
                                        }
                                    }

                                    // Only lines after the first get a newline in front, so the
                                    // summary neither starts nor ends with one.
                                    if (string.IsNullOrEmpty(strInfo)) {
                                        strInfo = attrName.Value + ": " + strValue;
                                    } else {
                                        strInfo = strInfo + "\n" + attrName.Value + ": " + strValue;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return strInfo;
        }
    }

    /// <summary>
    /// Adds the device's filter name, type, display name and subtype, read from attributes of the
    /// same node whose settings children the base constructor loads.
    /// </summary>
    internal class DeviceConfigurator : ComponentConfigurator
    {
        public DeviceConfigurator(XmlNode xmlDevice) : base(xmlDevice)
        {
            _filterName = XmlHelper.GetAttributeByName(xmlDevice, XmlTags.FilterName).Value;
            _type = XmlHelper.GetAttributeByName(xmlDevice, XmlTags.TypeDevice).Value;
            _displayName = XmlHelper.GetAttributeByName(xmlDevice, XmlTags.DisplayName).Value;
            _subType = XmlHelper.GetAttributeByName(xmlDevice, XmlTags.SubtypeDevice).Value;
        }

        public string DisplayName
        {
            get { return _displayName; }
        }

        public string FilterName
        {
            get { return _filterName; }
        }

        public string Type
        {
            get { return _type; }
        }

        public string SubType
        {
            get { return _subType; }
        }

        string _displayName;
        string _filterName;
        string _type;
        string _subType;
    }

    /// <summary>
    /// One enum choice of a parameter: Id is the enum's value attribute and Text is its name
    /// attribute, left null when that attribute is absent.
    /// </summary>
    internal class EnumConfigurator
    {
        public EnumConfigurator(string id, XmlNode xmlEnum)
        {
            _id = id;
            XmlAttribute attrName = XmlHelper.GetAttributeByName(xmlEnum, XmlTags.Name);
            if (attrName != null)
                _text = attrName.Value;
        }

        public string Id { get { return _id; } }
        public string Text { get { return _text; } }

        /// <summary>
        /// Writes the described name onto a configuration enum element, which is how a raw value
        /// gains display text during translation.
        /// </summary>
        internal void Translate(XmlNode xmlEnum)
        {
            XmlHelper.AppendAttribute(xmlEnum, XmlTags.Name, _text);
        }

        string _id;
        string _text;
    } 

    /// <summary>
    /// Describes one parameter: its display text, its info text, whether it appears in brief
    /// summaries, and its enum choices keyed by value.
    /// </summary>
    internal class ParamConfigurator
    {
        public ParamConfigurator(string id, XmlNode xmlParam)
        {
            _id = id;
            XmlAttribute attrBrief = XmlHelper.GetAttributeByName(xmlParam, XmlTags.Brief);
            // Only the exact string "1" enables the brief flag; values such as "true" or " 1"
            // leave it off.
            _bBrief = (attrBrief != null && attrBrief.Value == "1");
            XmlAttribute attrName = XmlHelper.GetAttributeByName(xmlParam, XmlTags.Name);
            if (attrName != null)
                _text = attrName.Value;
            XmlAttribute attrInfo = XmlHelper.GetAttributeByName(xmlParam, XmlTags.Info);
            if (attrInfo != null)
                _info = attrInfo.Value;
            // Enum children without a value attribute are skipped, since FindEnum looks choices up
            // by that value.
            foreach (XmlNode node in xmlParam.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Enum, true) == 0) {
                    XmlAttribute attrValue = XmlHelper.GetAttributeByName(node, XmlTags.Value);
                    if (attrValue != null)
                        enums.Add(new EnumConfigurator(attrValue.Value, node));
                }
            }
        }

        public string Id
        {
            get { return _id; }
        }

        public string Text
        {
            get { return _text; }
        }

        public string Info
        {
            get { return _info; }
        }

        public IEnumerator<EnumConfigurator> Enums
        {
            get { return enums.GetEnumerator(); }
        }

        /// <summary>
        /// Writes text and info attributes onto the configuration param, then names every enum
        /// child whose value has a described choice; unknown values are left as they are.
        /// </summary>
        internal void Translate(XmlNode xmlParam)
        {
            XmlHelper.AppendAttribute(xmlParam, XmlTags.Name, _text);
            XmlHelper.AppendAttribute(xmlParam, XmlTags.Info, _info);

            foreach (XmlNode node in xmlParam.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Enum, true) == 0) {
                    string strValue = XmlHelper.GetAttributeByName(node, XmlTags.Value).Value;
                    EnumConfigurator e = FindEnum(strValue);
                    if (e != null) {
                        e.Translate(node);
                    }
                }
            }
        }

        /// <summary>
        /// Appends a "Text: value" line to info only when the brief flag is set, starting from the
        /// configuration's value attribute, so unflagged params add nothing.
        /// </summary>
        internal void GetBriefInfo(XmlNode xmlParamSrc, ref string info)
        {
            if (!_bBrief)
                return;

            string strVal = XmlHelper.GetAttributeByName(xmlParamSrc, XmlTags.Value).Value;
            foreach (XmlNode node in xmlParamSrc.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Enum, true) == 0 
                    && string.Compare(XmlHelper.GetAttributeByName(node, XmlTags.Value).Value, strVal, true) == 0) {
                    string strName = XmlHelper.GetAttributeByName(node, XmlTags.Name).Value;
                    EnumConfigurator e = FindEnum(strName);
                    if (e != null) {
                        strVal = e.Text;
                    }
                }
            }
            if (string.IsNullOrEmpty(info)) {
                info = _text + ": " + strVal;
            } else {
                info = info + "\n" + _text + ": " + strVal;
            }
        }

        /// <summary>
        /// Case-insensitive linear search on the enum value; the first match wins, and null is
        /// returned when none match.
        /// </summary>
        private EnumConfigurator FindEnum(string id)
        {
            foreach (EnumConfigurator enumValue in enums) {
                if (string.Compare(enumValue.Id, id, true) == 0)
                    return enumValue;
            }
            return null;
        }

        List<EnumConfigurator> enums = new List<EnumConfigurator>();

        string _id;
        string _text;
        string _info;
        bool _bBrief;
    }

    /// <summary>
    /// One choice of a simplified enum parameter, together with the full-configuration parameter
    /// values that choice stands for, keyed by param id.
    /// </summary>
    internal class SimpleEnum
    {
        public SimpleEnum(string value, XmlNode xmlEnumCfg, XmlNode xmlEnum)
        {
            _name = XmlHelper.GetAttributeByName(xmlEnumCfg, XmlTags.Name).Value;
            _value = value;

            foreach (XmlNode node in xmlEnum.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param, true) == 0) {
                    // Dictionary.Add throws ArgumentException if the enum lists the same param id
                    // twice with identical case. Ids that differ only in case become two keys,
                    // while CheckParams matches ids case-insensitively.
                    _parameters.Add(XmlHelper.GetAttributeByName(node, XmlTags.ParamID).Value, XmlHelper.GetAttributeByName(node, XmlTags.Value).Value);
                }
            }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value
        {
            get { return _value; }
        }

        /// <summary>
        /// A param id is invariant for this choice when the choice does not set it; the key lookup
        /// uses the dictionary's default comparer, so it is case-sensitive.
        /// </summary>
        public bool IsInvariantParameter(string id)
        {
            return !_parameters.ContainsKey(id);
        }

        /// <summary>
        /// Returns true when every param this choice sets has the same value in the given full
        /// settings, compared case-insensitively. A listed param that the settings lack does not
        /// fail the check, but a matching param without a value attribute does, and a choice with
        /// no params always matches. Example: a choice setting bitrate=8000 and mode=cbr matches
        /// settings whose bitrate is 8000 and whose mode is CBR.
        /// </summary>
        public bool CheckParams(XmlNode xmlSettings)
        {
            foreach (KeyValuePair<string, string> param in _parameters) {
                foreach (XmlNode node in xmlSettings.ChildNodes) {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param, true) == 0) {
                        XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.ParamID);
                        if (attr != null && string.Compare(attr.Value, param.Key, true) == 0) {
                            XmlAttribute attrValue = XmlHelper.GetAttributeByName(node, XmlTags.Value);
                            if (attrValue == null || string.Compare(attrValue.Value, param.Value, true) != 0) {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes each stored value onto the result param with the same id, expanding one simple
        /// choice into its full set of values.
        /// </summary>
        public void ConvertToAdvaced(XmlNode xmlSettingsRes)
        {
            foreach (KeyValuePair<string, string> param in _parameters) {
                XmlNode xmlParam = XmlHelper.GetFirtsElementByAttribute(xmlSettingsRes.ChildNodes, XmlTags.Param, XmlTags.ParamID, param.Key);
                XmlHelper.AppendAttribute(xmlParam, XmlTags.Value, param.Value);
            }
        }

        private string _name;
        private string _value;
        private Dictionary<string, string> _parameters = new Dictionary<string, string>();
    }

    /// <summary>
    /// One parameter of a simplified view, built from its description (xmlParamCfg) and its mapping
    /// element (xmlParam). The mapping's type attribute selects the behaviour: Enum offers choices
    /// that each set several full parameters, Constant writes a fixed value, and Product scales a
    /// full value by a factor.
    /// </summary>
    internal class SimpleParam
    {
        public SimpleParam(string paramId, XmlNode xmlParamCfg, XmlNode xmlParam)
        {
            _id = paramId;
            string strType = XmlHelper.GetAttributeByName(xmlParam, XmlTags.Type).Value;

            // Type names match case-insensitively, and any other type makes construction throw.
            if (string.Compare(strType, XmlTags.Enum, true) == 0) {
                _name = XmlHelper.GetAttributeByName(xmlParamCfg, XmlTags.Name).Value;
                foreach (XmlNode node in xmlParamCfg.ChildNodes) {
                    if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Enum, true) == 0) {
                        string strValue = XmlHelper.GetAttributeByName(node, XmlTags.Value).Value;
                        // Each described choice is paired with the mapping's enum of the same
                        // value, whose param children give the full values that choice sets.
                        XmlNode nodeEnum = XmlHelper.GetFirtsElementByAttribute(xmlParam.ChildNodes, XmlTags.Enum, XmlTags.Value, strValue);
                        _enums.Add(new SimpleEnum(strValue, node, nodeEnum));
                    }
                }
                // The description's value is the default choice, used when the simple settings
                // give none.
                _value = XmlHelper.GetAttributeByName(xmlParamCfg, XmlTags.Value).Value;
                _type = ParamType.Enum;
            } else if (string.Compare(strType, XmlTags.Constant, true) == 0) {
                _value = XmlHelper.GetAttributeByName(xmlParam, XmlTags.Value).Value;
                _type = ParamType.Constant;
            } else if (string.Compare(strType, XmlTags.Product, true) == 0) {
                _name = XmlHelper.GetAttributeByName(xmlParamCfg, XmlTags.Name).Value;
                // The factor is parsed with the invariant culture, so "0.5" reads the same in
                // every locale; the field's default of 1 applies only to non-Product types.
                _factor = Convert.ToDouble(XmlHelper.GetAttributeByName(xmlParam, XmlTags.Factor).Value, CultureInfo.InvariantCulture);
                _type = ParamType.Product;
            } else {
                throw (new Exception("Unknown parameter type."));
            }
        }

        /// <summary>
        /// An id is not invariant when it is this param's own id or is set by any of its enum
        /// choices; SimpleSettings copies invariant params verbatim between the two forms.
        /// </summary>
        public bool IsInvariantParameter(string id)
        {
            if (string.Compare(_id, id, true) == 0)
                return false;
            foreach (SimpleEnum se in _enums) {
                if (!se.IsInvariantParameter(id))
                    return false;
            }
            return true;
        }

        public void ConvertToSimple(XmlNode xmlSettingsRes, XmlNode xmlSettings)
        {
            // Product: the full value is multiplied by the factor and truncated to uint. Example:
            // value 300 with factor 2 gives 600, while with factor 0.5 the value 301 gives 150.5
            // and is written as 150.
            if (_type == ParamType.Product) {
                XmlNode node = XmlHelper.GetFirtsElementByAttribute(xmlSettings.ChildNodes, XmlTags.Param, XmlTags.ParamID, _id);
                XmlNode nodeSettingsRes = xmlSettingsRes.AppendChild(xmlSettingsRes.OwnerDocument.CreateElement(XmlTags.Param));
                XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.ParamID, _id);
                XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.Name, _name);
                uint uiValue;
                XmlHelper.GetUIntAttribute(node, XmlTags.Value, out uiValue);
                XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.Value, ((uint)(uiValue * _factor)).ToString());
            } else if (_type == ParamType.Enum) {
                XmlNode nodeSettingsRes = xmlSettingsRes.AppendChild(xmlSettingsRes.OwnerDocument.CreateElement(XmlTags.Param));
                XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.ParamID, _id);
                XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.Name, _name);
                XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.Value, _value);
                foreach (SimpleEnum me in _enums) {
                    if (me.CheckParams(xmlSettings)) {
                        XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.Value, me.Value);
                    }
                    XmlNode nodeEnumRes = nodeSettingsRes.AppendChild(nodeSettingsRes.OwnerDocument.CreateElement(XmlTags.Enum));
                    XmlHelper.AppendAttribute(nodeEnumRes, XmlTags.Name, me.Name);
                    XmlHelper.AppendAttribute(nodeEnumRes, XmlTags.Value, me.Value);
                }
            }
        }

        public void ConvertToAdvaced(XmlNode xmlSettingsRes, XmlNode xmlSettings)
        {
            // Constant: the fixed mapping value is written onto the full param with this id,
            // whatever the simple settings hold.
            if (_type == ParamType.Constant) {
                XmlNode nodeSettingsRes = XmlHelper.GetFirtsElementByAttribute(xmlSettingsRes.ChildNodes, XmlTags.Param, XmlTags.ParamID, _id);
                XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.Value, _value);
            } else if (_type == ParamType.Product) {
                XmlNode node = XmlHelper.GetFirtsElementByAttribute(xmlSettings.ChildNodes, XmlTags.Param, XmlTags.ParamID, _id);
                XmlNode nodeSettingsRes = XmlHelper.GetFirtsElementByAttribute(xmlSettingsRes.ChildNodes, XmlTags.Param, XmlTags.ParamID, _id);
                uint uiValue;
                XmlHelper.GetUIntAttribute(node, XmlTags.Value, out uiValue);
                XmlHelper.AppendAttribute(nodeSettingsRes, XmlTags.Value, ((uint)(uiValue / _factor)).ToString());
            } else if (_type == ParamType.Enum) {
                XmlNode node = XmlHelper.GetFirtsElementByAttribute(xmlSettings.ChildNodes, XmlTags.Param, XmlTags.ParamID, _id);
                XmlAttribute attrValue = XmlHelper.GetAttributeByName(node, XmlTags.Value);
                string strValue = _value;
                if (attrValue != null) {
                    strValue = attrValue.Value;
                }
                foreach (SimpleEnum me in _enums) {
                    if (string.Compare(me.Value, strValue, true) == 0) {
                        me.ConvertToAdvaced(xmlSettingsRes);
                        break;
                    }
                }
            }
        }

        private string _id;
        private string _name;
        private double _factor = 1;
        private string _value = "";
        private ParamType _type = ParamType.Constant;
        private List<SimpleEnum> _enums = new List<SimpleEnum>();
    }

    /// <summary>
    /// Maps one full settings element to a simplified one with id resultId. SourceId names the full
    /// settings it is built from, and each mapping param becomes a SimpleParam that uses the
    /// description param with the same id.
    /// </summary>
    internal class SimpleSettings
    {
        public SimpleSettings(string resultId, XmlNode xmlSettingsCfg, XmlNode xmlSettings)
        {
            _resultId = resultId;
            _name = XmlHelper.GetAttributeByName(xmlSettingsCfg, XmlTags.Name).Value;
            _sourceId = XmlHelper.GetAttributeByName(xmlSettings, XmlTags.Source).Value;
            foreach (XmlNode node in xmlSettings.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param, true) == 0) {
                    string strParamId = XmlHelper.GetAttributeByName(node, XmlTags.ParamID).Value;
                    XmlNode nodeParam = XmlHelper.GetFirtsElementByAttribute(xmlSettingsCfg.ChildNodes, XmlTags.Param, XmlTags.ParamID, strParamId);
                    _parameters.Add(new SimpleParam(strParamId, nodeParam, node));
                }
            }
        }

        public string ResultId
        {
            get { return _resultId; }
        }

        public string SourceId
        {
            get { return _sourceId; }
        }

        /// <summary>
        /// Appends a new settings element with the result id and name under xmlRootRes, lets every
        /// SimpleParam add its simplified param, then copies each full param that no SimpleParam
        /// owns or sets. Example: if an enum choice sets mode and bitrate and a Product maps gain,
        /// a full param named channels is copied unchanged, while mode, bitrate and gain are not.
        /// </summary>
        public void ConvertToSimple(XmlNode xmlRootRes, XmlNode xmlSettings)
        {
            XmlNode settingsRes = xmlRootRes.AppendChild(xmlRootRes.OwnerDocument.CreateElement(XmlTags.Settings));
            XmlHelper.AppendAttribute(settingsRes, XmlTags.Id, _resultId);
            XmlHelper.AppendAttribute(settingsRes, XmlTags.Name, _name);

            foreach (SimpleParam sp in _parameters) {
                sp.ConvertToSimple(settingsRes, xmlSettings);
            }
            foreach (XmlNode node in xmlSettings.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param, true) == 0) {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.ParamID);
                    if (attr != null && IsInvariantParameter(attr.Value)) {
                        XmlHelper.CopyNode(settingsRes.AppendChild(xmlRootRes.OwnerDocument.CreateElement(XmlTags.Param)), node);
                    }
                }
            }
        }

        /// <summary>
        /// The reverse direction writes into an existing full settings element. SimpleParams write
        /// their values first, then each invariant simple param copies its value onto the full
        /// param with the same id.
        /// </summary>
        public void ConvertToAdvanced(XmlNode xmlSettingsRes, XmlNode xmlSettings)
        {
            foreach (SimpleParam sp in _parameters) {
                sp.ConvertToAdvaced(xmlSettingsRes, xmlSettings);
            }
            foreach (XmlNode node in xmlSettings.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param, true) == 0) {
                    XmlAttribute attr = XmlHelper.GetAttributeByName(node, XmlTags.ParamID);
                    if (attr != null && IsInvariantParameter(attr.Value)) {
                        XmlNode settingsRes = XmlHelper.GetFirtsElementByAttribute(xmlSettingsRes.ChildNodes, XmlTags.Param, XmlTags.ParamID, attr.Value);
                        XmlHelper.AppendAttribute(settingsRes, XmlTags.Value, XmlHelper.GetAttributeByName(node, XmlTags.Value).Value);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when no SimpleParam claims the id, either as its own id or through any
        /// enum choice; with no params, every id is invariant.
        /// </summary>
        private bool IsInvariantParameter(string name)
        {
            foreach (SimpleParam sp in _parameters) {
                if (!sp.IsInvariantParameter(name))
                    return false;
            }
            return true;
        }

        private string _name;
        private string _resultId;
        private string _sourceId;
        private List<SimpleParam> _parameters = new List<SimpleParam>();
    }

    /// <summary>
    /// Describes one settings element: its display text and a ParamConfigurator for each param
    /// child that has a param id.
    /// </summary>
    internal class SettingsConfigurator
    {
        public SettingsConfigurator(string id, XmlNode xmlSettings)
        {
            _id = id;
            XmlAttribute attrName = XmlHelper.GetAttributeByName(xmlSettings, XmlTags.Name);
            if (attrName != null)
                _text = attrName.Value;
            foreach (XmlNode node in xmlSettings.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param, true)==0) {
                    XmlAttribute attrParamId = XmlHelper.GetAttributeByName(node, XmlTags.ParamID);
                    if (attrParamId != null)
                        _parameters.Add(new ParamConfigurator(attrParamId.Value, node));
                }
            }
        }

        public string Id { get { return _id; } }
        public string Text { get { return _text; } }

        public IEnumerator<ParamConfigurator> Parameters
        {
            get { return _parameters.GetEnumerator(); }
        }

        /// <summary>
        /// Writes the display text onto the configuration settings element, then translates each
        /// param whose id has a description; unknown params are left unchanged.
        /// </summary>
        internal void Translate(XmlNode xmlSettings)
        {
            XmlHelper.AppendAttribute(xmlSettings, XmlTags.Name, _text);
            foreach (XmlNode node in xmlSettings.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param, true) == 0) {
                    string id = XmlHelper.GetAttributeByName(node, XmlTags.ParamID).Value;
                    ParamConfigurator param = FindParam(id);
                    if (param != null) {
                        param.Translate(node);
                    }
                }
            }
        }

        /// <summary>
        /// Lets each described param append its brief line to info, in the order the params appear
        /// in the configuration.
        /// </summary>
        internal void GetBriefInfo(XmlNode xmlSettingsSrc, ref string info)
        {
            foreach (XmlNode node in xmlSettingsSrc.ChildNodes) {
                if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param, true) == 0) {
                    // Params are looked up by param id, as in Translate.
                    string id = XmlHelper.GetAttributeByName(node, XmlTags.ParamID).Value;
                    ParamConfigurator param = FindParam(id);
                    if (param != null) {
                        param.GetBriefInfo(node, ref info);
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive linear search; with duplicate param ids, the first one wins.
        /// </summary>
        private ParamConfigurator FindParam(string id)
        {
            foreach (ParamConfigurator param in _parameters) {
                if (string.Compare(param.Id, id, true) == 0)
                    return param;
            }
            return null;
        }

        
        List<ParamConfigurator> _parameters = new List<ParamConfigurator>();

        string _id;
        string _text;
    }
}
