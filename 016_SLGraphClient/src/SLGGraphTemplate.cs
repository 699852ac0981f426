/*
 * Loads a graph template from an XML file, reads its name and per-language descriptions, and fills
 * in identifiers the file leaves out before storing the whole document as the Configuration
 * string. The Check methods walk a fixed nesting: input devices hold input programs, which hold
 * title engines, encoders, splicers and output devices. Title engines hold encoders and output
 * devices, and encoders and splicers hold output devices. Each missing Id, or missing
 * OutputProgram on an output device, gets a new GUID, so a file lacking ids yields different ids
 * on every Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace SLGraphClient {
  #pragma warning disable 1591 // Suppress compiler warnings for unnecessary documentation.

  [Guid("DF71616D-47E6-4597-8537-7596C99FB47E"), ClassInterface(ClassInterfaceType.None), ProgIdAttribute("SLGraphClient.SLGGraphTemplate")]
  public class SLGGraphTemplate : ISLGGraphTemplate
  {
    private string _name = null;
    private string _neutralDescription = null;

    private string _configuration = null;

    private List<SLGInputDevice> _inputDevices = new List<SLGInputDevice>();
    private List<SLGOutputDevice> _outputDevices = new List<SLGOutputDevice>();
    /// <summary>
    /// Keyed by culture name such as en-US, the form CultureInfo.Name produces in GetDescription.
    /// </summary>
    private Dictionary<string, string> _descriptions = new Dictionary<string, string>();

    public SLGGraphTemplate()
    {
    }

    public string Name
    {
      get { return _name; }
    }

    public string NeutralDescription
    {
      get { return _neutralDescription; }
    }

    public string Configuration
    {
      get { return _configuration; }
    }

    public IEnumerator<SLGOutputDevice> GetOutputDevicesEnumerator()
    {
      return _outputDevices.GetEnumerator();
    }

    public IEnumerator<SLGInputDevice> GetInputDevicesEnumerator()
    {
      return _inputDevices.GetEnumerator();
    }
    
    /// <summary>
    /// Returns S_OK or E_FAIL. Any exception, whether from reading or parsing the file or from the
    /// steps below, is swallowed, and fields set before the failure keep their new values.
    /// </summary>
    public int Load(string file)
    {
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(file);

        // Only nodes directly under the document are searched, so Graph must be the document
        // element.
        XmlNode cfgNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Graph);

        _name = XmlHelper.GetAttributeByName(cfgNode, XmlTags.Name).Value;
        XmlAttribute attr = XmlHelper.GetAttributeByName(cfgNode, XmlTags.Description);
        if (attr != null)
        {
          _neutralDescription = attr.Value;
        }

        // Load all descriptions
        foreach (XmlNode node in cfgNode.ChildNodes)
        {
          // Description element names are matched case-sensitively here, unlike the
          // case-insensitive matches in the Check methods.
          if (node.NodeType != XmlNodeType.Element || node.Name != XmlTags.Description)
          {
            continue;
          }

          XmlAttribute attrLang = XmlHelper.GetAttributeByName(node, XmlTags.Language);
          XmlAttribute attrText = XmlHelper.GetAttributeByName(node, XmlTags.Text);

          if (attrLang != null && attrText != null)
          {
            // The first Description for a language wins, and later duplicates are ignored.
            if (!_descriptions.ContainsKey(attrLang.Value))
            {
              _descriptions.Add(attrLang.Value, attrText.Value);
            }
          }
        }

        // Check and generate all what is not.
        // InputDevices
        CheckInputDevices(xmlDoc, cfgNode);
        // Serialized after the Check pass so the stored configuration includes the generated ids.
        _configuration = XmlHelper.WriteToString(xmlDoc);

        return HR.S_OK;
      }
      catch
      {
      }

      return HR.E_FAIL;
    }

    public int GetOutputDevicesEnumerator(out IEnumerator devEnum)
    {
      devEnum = _outputDevices.GetEnumerator();
      return HR.S_OK;
    }

    public int GetInputDevicesEnumerator(out IEnumerator devEnum)
    {
      devEnum = _inputDevices.GetEnumerator();
      return HR.S_OK;
    }

    /// <summary>
    /// Converts the LCID to a culture name and looks it up, so 1033 becomes en-US. An unknown
    /// language, or an LCID that CultureInfo rejects, falls back to the neutral description, which
    /// may be null.
    /// </summary>
    public string GetDescription(int lcid)
    {
      try
      {
        System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(lcid);

        string strText;
        if (_descriptions.TryGetValue(culture.Name, out strText))
        {
          return strText;
        }
      }
      catch
      {
      }
      return _neutralDescription;
    }

    private void CheckInputDevices(XmlDocument xmlDoc, XmlNode xmlGraph)
    {
      foreach (XmlNode node in xmlGraph.ChildNodes)
      {
        if (node.NodeType != XmlNodeType.Element || string.Compare(node.Name, XmlTags.InputDevice, true) != 0)
        {
          continue;
        }
        
        // Check device id
        if (XmlHelper.GetAttributeByName(node, XmlTags.Id) == null)
        {
          XmlHelper.AppendAttribute(node, XmlTags.Id, Guid.NewGuid().ToString());
        }

        CheckInputPrograms(xmlDoc, node);
      }
    }

    private void CheckInputPrograms(XmlDocument xmlDoc, XmlNode xmlInputDevice)
    {
      foreach (XmlNode node in xmlInputDevice.ChildNodes)
      {
        if (node.NodeType != XmlNodeType.Element || string.Compare(node.Name, XmlTags.InputProgram, true) != 0)
        {
          continue;
        }

        // Check program id
        if (XmlHelper.GetAttributeByName(node, XmlTags.Id) == null)
        {
          XmlHelper.AppendAttribute(node, XmlTags.Id, Guid.NewGuid().ToString());
        }

        // Title engines are handled first and may themselves contain encoders, which
        // CheckTitleEngines processes apart from encoders placed directly under the program.
        CheckTitleEngines(xmlDoc, node);
        CheckEncoders(xmlDoc, node);
        CheckSplicers(xmlDoc, node);
        CheckOutputPrograms(xmlDoc, node);
      }
    }

    /// <summary>
    /// Output devices are identified by an OutputProgram attribute rather than Id, and only direct
    /// children of xmlParent are checked.
    /// </summary>
    private void CheckOutputPrograms(XmlDocument xmlDoc, XmlNode xmlParent)
    {
      foreach (XmlNode node in xmlParent.ChildNodes)
      {
        // Check output destination device id
        if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.OutputDevice, true) == 0)
        {
          if (XmlHelper.GetAttributeByName(node, XmlTags.OutputProgram) == null)
          {
            XmlHelper.AppendAttribute(node, XmlTags.OutputProgram, Guid.NewGuid().ToString());
          }
        }
      }
    }

    private void CheckEncoders(XmlDocument xmlDoc, XmlNode xmlParent)
    {
      foreach (XmlNode node in xmlParent.ChildNodes)
      {
        if (node.NodeType != XmlNodeType.Element || string.Compare(node.Name, XmlTags.Encoder, true) != 0)
        {
          continue;
        }

        if (XmlHelper.GetAttributeByName(node, XmlTags.Id) == null)
        {
          XmlHelper.AppendAttribute(node, XmlTags.Id, Guid.NewGuid().ToString());
        }

        CheckOutputPrograms(xmlDoc, node);
      }
    }

    private void CheckSplicers(XmlDocument xmlDoc, XmlNode xmlParent)
    {
      foreach (XmlNode node in xmlParent.ChildNodes)
      {
        if (node.NodeType != XmlNodeType.Element || string.Compare(node.Name, XmlTags.Splicer, true) != 0)
        {
          continue;
        }

        // Check device id
        if (XmlHelper.GetAttributeByName(node, XmlTags.Id) == null)
        {
          XmlHelper.AppendAttribute(node, XmlTags.Id, Guid.NewGuid().ToString());
        }

        CheckOutputPrograms(xmlDoc, node);
      }
    }

    private void CheckTitleEngines(XmlDocument xmlDoc, XmlNode xmlParent)
    {
      foreach (XmlNode node in xmlParent.ChildNodes)
      {
        if (node.NodeType != XmlNodeType.Element || string.Compare(node.Name, XmlTags.TitleEngine, true) != 0)
        {
          continue;
        }

        // Check device id
        if (XmlHelper.GetAttributeByName(node, XmlTags.Id) == null)
        {
          XmlHelper.AppendAttribute(node, XmlTags.Id, Guid.NewGuid().ToString());
        }

        CheckEncoders(xmlDoc, node);
        CheckOutputPrograms(xmlDoc, node);
      }
    }
  }
}
