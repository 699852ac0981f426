/*
 * Models one preset of an encoder type and converts its configuration between an advanced form
 * (the encoder's full Settings blocks) and a simple form defined by the preset's Transformation
 * section. The constructor records only the Id. updateConfiguration must run before use: it
 * fetches the preset from the owning encoder type's server and builds one SimpleSettings per
 * Settings block. ConvertToSimple and ConvertToAdvanced then route each Settings block through the
 * SimpleSettings whose source or result id matches. MessagesCodes maps server status and error
 * codes to text.
 */
using System.Collections.Generic;
using System.Xml;
using SLGraphClient.Configurators;

namespace SLGraphClient {
  public class SLGEncoderPreset {
    private string _id = null;
    private string _name = null;
    private SLGEncoderType _encoderType = null;
    private string _configuration = null;
    private List<SimpleSettings> _simpleSettings = new List<SimpleSettings>();

    /// <summary>
    /// Name and Configuration stay null until updateConfiguration succeeds.
    /// </summary>
    internal SLGEncoderPreset(SLGEncoderType encoderType, XmlNode xmlPreset) {
      _encoderType = encoderType;

      // Retrieve information about preset.
      _id = XmlHelper.GetAttributeByName(xmlPreset, XmlTags.Id).Value;
    }

    /// <summary>
    /// Get id of the encoder preset.
    /// </summary>
    public string Id
    {
      get { return _id; }
    }

    /// <summary>
    /// Get name of the encoder preset.
    /// </summary>
    public string Name
    {
      get { return _name; }
    }

    internal SLGEncoderType EncoderType
    {
      get { return _encoderType; }
    }

    internal string Configuration
    {
      get { return _configuration; }
    }

    /// <summary>
    /// Retrieves display name of the encoder preset.
    /// </summary>
    /// <returns>Returns the display name.</returns>
    public override string ToString() {
      return _name;
    }

    /// <summary>
    /// Each call appends to _simpleSettings without clearing it. Every Configuration Settings block
    /// is paired with the Transformation Settings element whose Result attribute equals its Id, and
    /// the id and both nodes are handed to a new SimpleSettings.
    /// </summary>
    internal void updateConfiguration() {
      string xmlEncoder;
      _encoderType.Server.getEncoderPresetConfig(_encoderType.Id, _id, out xmlEncoder);

      // Read encoder preset config and build structure.
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml(xmlEncoder);
      // Read name.
      _name = XmlHelper.GetAttributeByName(xmlDocument.DocumentElement, XmlTags.Name).Value;

      // Read configuration.
      XmlNode cfgNode = XmlHelper.GetFirtsElementByName(xmlDocument.DocumentElement.ChildNodes, XmlTags.Configuration);
      _configuration = XmlHelper.GetChildsXml(cfgNode, XmlTags.Settings);

      XmlNode transformNode = XmlHelper.GetFirtsElementByName(xmlDocument.DocumentElement.ChildNodes, XmlTags.Transformation);

      foreach (XmlNode node in cfgNode.ChildNodes) {
        if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Settings, true) == 0) {
          string id = XmlHelper.GetAttributeByName(node, XmlTags.Id).Value;

          XmlNode resultNode = XmlHelper.GetFirtsElementByAttribute(transformNode.ChildNodes, XmlTags.Settings, XmlTags.Result, id);
          _simpleSettings.Add(new SimpleSettings(id, node, resultNode));
        }
      }
    }

    /// <summary>
    /// Converts advanced configuration of preset to simple.
    /// </summary>
    /// <returns>Returns converted simple configuration.</returns>
    public string ConvertToSimple(string advancedCfg) {
      // Builds the result under a fresh Root element. Only Settings elements of advancedCfg are
      // kept. One whose Id matches a SourceId exactly (case-sensitive) is converted by that
      // SimpleSettings; one without a match is copied across unchanged. Other top-level nodes are
      // dropped.
      XmlDocument docSimple = new XmlDocument();
      XmlNode nodeSimpleRoot = docSimple.AppendChild(docSimple.CreateElement(XmlTags.Root));

      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml("<" + XmlTags.Root + ">" + advancedCfg + "</" + XmlTags.Root + ">");

      foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes) {
        if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Settings, true) == 0) {
          string id = XmlHelper.GetAttributeByName(node, XmlTags.Id).Value;

          bool isOk = false;
          foreach (SimpleSettings simpleSettings in _simpleSettings) {
            if (simpleSettings.SourceId == id) {
              simpleSettings.ConvertToSimple(nodeSimpleRoot, node);
              isOk = true;
              break;
            }
          }
          // We didn`t find setings.
          if (!isOk) {
            XmlHelper.AppendNode(nodeSimpleRoot, node);
          }
        }
      }

      return nodeSimpleRoot.InnerXml;
    }

    /// <summary>
    /// Converts simple configuration to advanced.
    /// </summary>
    /// <returns>Returns converted advanced configuration.</returns>
    public string ConvertToAdvanced(string simpleCfg) {
      // Starts from the encoder type's full template, so any advanced Settings block not addressed
      // by simpleCfg keeps its template values. Each simple Settings block is matched to a
      // SimpleSettings by ResultId and applied to the template block carrying its SourceId. Simple
      // blocks matching no ResultId are ignored.
      XmlDocument docAdvanced = new XmlDocument();
      docAdvanced.LoadXml("<" + XmlTags.Root + ">" + _encoderType.Configuration + "</" + XmlTags.Root + ">");

      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml("<" + XmlTags.Root + ">" + simpleCfg + "</" + XmlTags.Root + ">");

      foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes) {
        if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Settings, true) == 0) {
          string id = XmlHelper.GetAttributeByName(node, XmlTags.Id).Value;
          foreach (SimpleSettings simpleSettings in _simpleSettings) {
            if (simpleSettings.ResultId == id) {
              XmlNode nodeADV = XmlHelper.GetFirtsElementByAttribute(docAdvanced.DocumentElement.ChildNodes, XmlTags.Settings, XmlTags.Id, simpleSettings.SourceId);
              simpleSettings.ConvertToAdvanced(nodeADV, node);
              break;
            }
          }
        }
      }

      return docAdvanced.DocumentElement.InnerXml;
    }
  }

  internal class MessagesCodes {

    /// <summary>
    /// Negative codes are status notifications, positive codes are errors, and 0 means there is no
    /// message.
    /// </summary>
    Dictionary<int, string> errorCodes = new Dictionary<int, string>();
    // Error description of the error that is not in the [dictionary].
    private string unkownMessageString = "Unknown message.";

    public MessagesCodes() {
      errorCodes.Add(-1, "Graph configuration was started.");
      errorCodes.Add(-2, "Graph configuration was stopped.");
      errorCodes.Add(-3, "Graph configuration was successfully saved.");
      errorCodes.Add(-4, "Graph was stopped.");
      errorCodes.Add(-5, "Graph was started.");
      errorCodes.Add(-6, "Graph was renamed.");
      errorCodes.Add(-7, "Graph configuration was changed.");

      errorCodes.Add(1, "Unknown error.");
      errorCodes.Add(2, "Request is invalid.");
      errorCodes.Add(3, "Result is invalid.");
      errorCodes.Add(4, "Failed to create graph.");
      errorCodes.Add(5, "Failed to delete other graph.");
      errorCodes.Add(6, "Failed to delete graph.");
      errorCodes.Add(7, "Failed to forward request.");
      errorCodes.Add(8, "Graph is not stopped.");
      errorCodes.Add(9, "Graph is not in configuration mode.");
      errorCodes.Add(10, "Graph is not running.");
      errorCodes.Add(11, "Failed to parse input programs.");
      errorCodes.Add(12, "Failed to start graph configuration.");
      errorCodes.Add(13, "Failed to stop graph configuration.");
      errorCodes.Add(14, "Failed to save graph configuration.");
      errorCodes.Add(15, "Failed to stop graph.");
      errorCodes.Add(16, "Failed to start graph.");
      errorCodes.Add(17, "Failed to rename graph.");
      errorCodes.Add(18, "Graph Load Failed - Exist");
      errorCodes.Add(19, "ListProgramFailed");
    }

    /// <summary>
    /// Returns null for 0, and the fixed unknown text for any code missing from the table, which
    /// surfaces as the failed dictionary lookup caught below.
    /// </summary>
    public string GetMessageString(int msgCode) {
      if (msgCode == 0) {
        return null;
      }
      try {
        return errorCodes[msgCode];
      }
      catch {
      }
      return unkownMessageString;
    }
  }
}
