/*
 * Holds one device type offered to a graph: its filter name, display name, type codes and a stored
 * template configuration made of Settings elements, optionally paired with a DeviceConfigurator.
 * RepairConfiguration merges a graph's saved configuration string into this template. It uses
 * RepairParams to copy parameter values and CompareEnums to detect parameters whose child
 * enumeration no longer matches. GetConfiguration and HasConfiguration expose the template to
 * callers, translated by the configurator when one is present. HR supplies the COM-style result
 * codes these methods return.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Windows.Forms;
using SLGraphClient.Configurators;

namespace SLGraphClient
{
#pragma warning disable 1591 // Suppress compiler warnings for unnecessary documentation.

  /// <summary>
  /// COM HRESULT values returned by this library's methods; S_FALSE is a success code that
  /// HasConfiguration uses to say "no" without reporting a failure.
  /// </summary>
  public class HR
  {
    public const int E_POINTER = unchecked((int)0x80004003);
    public const int E_INVALIDARG = unchecked((int)0x80070057);
    public const int E_FAIL = unchecked((int)0x80004005);

    public const int S_OK = unchecked((int)0x00000000);
    public const int S_FALSE = unchecked((int)0x00000001);
  }

  // SLGDeviceType is a device instance in the graph
  [Guid("B88F1579-98F0-4349-8CCD-0688D5553EBB"), ClassInterface(ClassInterfaceType.None), ProgIdAttribute("SLGraphClient.SLGDeviceType")]
  public class SLGDeviceType : ISLGDeviceType, ISLGDeviceTypeEx
  {
    private string _subtype = null;
    private string _filterName = null;
    private string _displayName = null;
    private string _type = null;
    private DeviceConfigurator _configurator = null;
    private string _configuration = null;

    /// <summary>
    /// When a configurator is given, its DisplayName wins and the displayName argument is ignored.
    /// </summary>
    internal SLGDeviceType(string name, string displayName, string type, string subtype, DeviceConfigurator configurator, string configuration)
    {
      _filterName = name;
      if (configurator != null)
      {
        _displayName = configurator.DisplayName;
      }
      else
      {
        _displayName = displayName;
      }
      _type = type;
      _subtype = subtype;
      _configurator = configurator;
      _configuration = configuration;
    }

    public string DeviceSubtype
    {
      get { return _subtype; }
    }

    public string FilterName
    {
      get { return _filterName; }
    }

    public string DisplayName
    {
      get { return _displayName; }
    }

    public string DeviceType
    {
      get { return _type; }
    }
    
    internal DeviceConfigurator Configurator
    {
      get { return _configurator; }
    }

    internal string Configuration
    {
      get { return _configuration; }
    }

    /// <summary>
    /// Retrieves display name of the device type.
    /// </summary>
    /// <returns>Returns the display name.</returns>
    public override string ToString()
    {
      return _displayName;
    }

    /// <summary>
    /// Returns true and rewrites cfgString when the saved graph configuration differs in structure
    /// from this type's template. The new string is always rebuilt from the template, carrying over
    /// matching parameter values from cfgString. Returns false and leaves cfgString untouched when
    /// every template Settings block and parameter was found with identical enumerations.
    /// </summary>
    internal bool RepairConfiguration(ref string cfgString)
    {
      // With no template, any non-empty saved configuration is replaced by the template's own null
      // or empty value and counted as a change.
      if (string.IsNullOrEmpty(_configuration))
      {
        if (string.IsNullOrEmpty(cfgString))
        {
          return false;
        }
        cfgString = _configuration;
        return true;
      }

      // Both strings are fragments holding several Settings elements, so each is wrapped in a Root
      // element to form one well-formed document.
      XmlDocument xmlDocSetting = new XmlDocument();
      xmlDocSetting.LoadXml("<" + XmlTags.Root + ">" + _configuration + "</" + XmlTags.Root + ">");
      XmlNode nodeAll = xmlDocSetting.DocumentElement;

      XmlDocument xmlDocSetGr = new XmlDocument();
      xmlDocSetGr.LoadXml("<" + XmlTags.Root + ">" + cfgString + "</" + XmlTags.Root + ">");
      XmlNode nodeAllGraph = xmlDocSetGr.DocumentElement;

      bool isChanled = false;

      // Template Settings names are matched case-sensitively, while graph Settings names and Id
      // values are matched case-insensitively.
      foreach (XmlNode node in nodeAll.ChildNodes)
      {
        if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Settings) == 0)
        {
          bool init = false;
          string id = XmlHelper.GetAttributeByName(node, XmlTags.Id).Value;
          foreach (XmlNode nodeG in nodeAllGraph.ChildNodes)
          {
            if (nodeG.NodeType == XmlNodeType.Element
              && string.Compare(nodeG.Name, XmlTags.Settings, true) == 0)
            {
              XmlAttribute attr = XmlHelper.GetAttributeByName(nodeG, XmlTags.Id);
              if (attr != null && string.Compare(id, attr.Value, true) == 0)
              {
                init = true;
                // RepairParams writes graph values into the template node even when it returns
                // false. Those values reach cfgString only if some other block marks a change.
                if (!RepairParams(node, xmlDocSetGr, nodeG))
                {
                  break;
                }
                else
                {
                  isChanled = true;
                  break;
                }
              }
            }
          }
          // A template Settings block absent from the graph configuration forces regeneration, so
          // the new block arrives with its template values.
          if (!init)
          {
            isChanled = true;
          }
        }
      }

      if (!isChanled)
      {
        return false;
      }

      // Re-generate configuration
      cfgString = XmlHelper.GetChildsXml(nodeAll, XmlTags.Settings);

      return true;
    }

    /// <summary>
    /// Walks the template's Param elements and looks each one up by Name, case-insensitively, in
    /// the graph's Settings block. A parameter missing from the graph, or whose enumeration differs
    /// per CompareEnums, marks a change and keeps its template value. Otherwise the graph's Value,
    /// when present, is written onto the template parameter. Returns true if any parameter was
    /// missing or differed.
    /// </summary>
    private bool RepairParams(XmlNode xmlSettingsDst, XmlDocument xmlDocSrc, XmlNode xmlSettingsSrc)
    {
      bool isChanled = false;

      foreach (XmlNode node in xmlSettingsDst.ChildNodes)
      {
        if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Param) == 0)
        {
          bool find = false;
          string name = XmlHelper.GetAttributeByName(node, XmlTags.Name).Value;

          foreach (XmlNode nodeG in xmlSettingsSrc.ChildNodes)
          {
            if (nodeG.NodeType == XmlNodeType.Element && string.Compare(nodeG.Name, XmlTags.Param, true) == 0)
            {
              XmlAttribute attr = XmlHelper.GetAttributeByName(nodeG, XmlTags.Name);
              if (attr != null && string.Compare(name, attr.Value, true) == 0)
              {
                find = true;
                if (!CompareEnums(node, nodeG))
                {
                  isChanled = true;
                  break;
                }
                attr = XmlHelper.GetAttributeByName(nodeG, XmlTags.Value);
                if (attr == null)
                {
                  break;
                }
                XmlHelper.AppendAttribute(node, XmlTags.Value, attr.Value);
                break;
              }
            }
          }
          if (!find)
          {
            isChanled = true;
          }
        }
      }
      return isChanled;
    }

    /// <summary>
    /// Returns true only when both nodes have the same set of element children, matched on element
    /// name plus Name attribute and compared on Value, all case-insensitively. Example: type
    /// children A=1, B=2 against device children B=2, A=1 gives true; against A=1 alone, or A=1,
    /// B=2, C=3, it gives false. Each type child matches only the first suitable device child, so a
    /// duplicated device child stays unmatched and yields false.
    /// </summary>
    public static bool CompareEnums(XmlNode xmlParamType, XmlNode xmlParamDev)
    {
      // Save founded elements in xmlParamDev.
      List<XmlNode> list = new List<XmlNode>();
      // Try to match elements on primary key = Name + Value.
      foreach (XmlNode param in xmlParamType.ChildNodes)
      {
        if (param.NodeType == XmlNodeType.Element)
        {
          bool bNotForund = true;
          // Take name and value from element in xmlParamType.
          string name = XmlHelper.GetAttributeByName(param, XmlTags.Name).Value;
          string val = XmlHelper.GetAttributeByName(param, XmlTags.Value).Value;

          // Cycle elements in xmlParamDev;
          foreach (XmlNode enm in xmlParamDev.ChildNodes)
          {
            if (enm.NodeType == XmlNodeType.Element
                && string.Compare(param.Name, enm.Name, true) == 0
                && string.Compare(name, XmlHelper.GetAttributeByName(enm, XmlTags.Name).Value, true) == 0)
            {
              // Compare equality of values.
              if (string.Compare(val, XmlHelper.GetAttributeByName(enm, XmlTags.Value).Value, true) != 0)
              {
                // Something is different...
                return false;
              }
              bNotForund = false;
              list.Add(enm);
              break;
            }
          }

          // If nothing founde it mean that elements are different.
          if (bNotForund)
          {
            return false;
          }
        }
      }
      // Try find extra element in xmlParamDev.
      foreach (XmlNode enm in xmlParamDev.ChildNodes)
      {
        // Check all founded elements.
        if (enm.NodeType == XmlNodeType.Element && !list.Contains(enm))
        {
          // It mean that element is not equal
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Applies the CompareEnums matching to attributes. Every attribute of node1 must exist on
    /// node2 with an equal value, names and values compared case-insensitively, and node2 may have
    /// no extra attributes. Example: a="X" b="1" against B="1" A="x" gives true.
    /// </summary>
    public static bool CompareAttributes(XmlNode node1, XmlNode node2)
    {
      List<XmlAttribute> list = new List<XmlAttribute>();
      // Try to match elements on primary key = Name + Value. 
      foreach (XmlAttribute attr1 in node1.Attributes)
      {
        bool bNotForund = true;
        {
          // Cycle elements in xmlParamDev;
          foreach (XmlAttribute attr2 in node2.Attributes)
          {
            if (string.Compare(attr1.Name, attr2.Name, true) == 0)
            {
              // Compare equality of values.
              if (string.Compare(attr1.Value, attr2.Value, true) != 0)
              {
                // Something is different...
                return false;
              }
              bNotForund = false;
              list.Add(attr2);
              break;
            }
          }

          // If nothing founde it mean that elements are different.
          if (bNotForund)
          {
            return false;
          }
        }
      }
      // Try find extra element in xmlParamDev.
      foreach (XmlAttribute attr2 in node2.Attributes)
      {
        // Check all founded elements.
        if (!list.Contains(attr2))
        {
          // It mean that element is not equal
          return false;
        }
      }
      return true;
    }

    // Get PersisterTimeShiftGraphFactory confiugration for device.
    public int GetConfiguration(out string configuration)
    {
      // The configurator, when present, turns the stored template into the form handed to callers;
      // the method always returns 0.
      if (_configurator != null)
      {
        configuration = _configurator.Translate(_configuration);
      }
      else
      {
        configuration = _configuration;
      }
      return 0;
    }

    /// <summary>
    /// Checks whether the device has configuration or not.
    /// </summary>
    /// <returns>Returns S_FALSE if device doesn't has configuration or S_OK if device has configuration.</returns>  
    public int HasConfiguration()
    {
      return string.IsNullOrEmpty(_configuration) ? HR.S_FALSE : HR.S_OK;
    }

    /// <summary>
    /// Maps the given code string to data-type flags. Any string outside the listed codes,
    /// including null, yields Unknown while still returning S_OK. The instance's own DeviceType is
    /// not consulted, so the caller passes the code explicitly.
    /// </summary>
    public int GetDataType(string deviceType, out eDataType dataType)
    {
      dataType = eDataType.Unknown;
      if (deviceType == "0" || deviceType == "3")
      {
        dataType = eDataType.Raw;
      }
      else if (deviceType == "1" || deviceType == "2" || deviceType == "6")
      {
        dataType = eDataType.Raw | eDataType.Encoded;
      }
      else if (deviceType == "4" || deviceType == "5")
      {
        dataType = eDataType.Encoded;
      }
      else if (deviceType == "7" || deviceType == "8")
      {
        dataType = eDataType.RawTS;
      }
      return HR.S_OK;
    }
  }
}
