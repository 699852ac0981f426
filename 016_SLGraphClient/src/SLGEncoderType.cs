using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using SLGraphClient.Configurators;


namespace SLGraphClient
{
  #pragma warning disable 1591 // Suppress compiler warnings for unnecessary documentation.

  /// <summary>
  /// Encoder type read from the server: its name, default settings, configurator and presets.
  /// </summary>
  [Guid("5AE3B7E3-80B7-4471-9425-3D40759D35AE"), ClassInterface(ClassInterfaceType.None), ProgIdAttribute("SLGraphClient.SLGEncoderType")]
  public class SLGEncoderType : ISLGEncoderType {
    private string _id = null;
    private string _name = null;
    private string _dataType = null;
    private SLGServer _server = null;
    private string _configuration = null;
    private ComponentConfigurator _configurator = null;
    private List<SLGEncoderPreset> _presets = new List<SLGEncoderPreset>();

    /// <summary>
    /// Makes server calls for the encoder config and again for each preset, so construction costs
    /// several round trips.
    /// </summary>
    internal SLGEncoderType(SLGServer server, XmlNode xmlEncoder) {
      _server = server;
      _id = XmlHelper.GetAttributeByName(xmlEncoder, XmlTags.Id).Value;
      _dataType = XmlHelper.GetAttributeByName(xmlEncoder, XmlTags.Type).Value;

      string xmlEncoderCfg;
      _server.getEncoderConfig(_id, out xmlEncoderCfg);

      // Read encoder config and build structure.
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.LoadXml(xmlEncoderCfg);
      // Read name.
      _name = XmlHelper.GetAttributeByName(xmlDocument.DocumentElement, XmlTags.Name).Value;

      // Read configuration.
      _configuration = XmlHelper.GetChildsXml(xmlDocument.DocumentElement, XmlTags.Settings);

      // Find all configurators for settings.
      _configurator = new ComponentConfigurator(xmlDocument.DocumentElement);

      // Load presets
      foreach (XmlNode node in xmlEncoder.ChildNodes) {
        if (node.NodeType == XmlNodeType.Element && string.Compare(node.Name, XmlTags.Preset, true) == 0) {
          // A preset that throws while loading is left out, so the preset list can be shorter than
          // the preset elements.
          try {
            SLGEncoderPreset preset = new SLGEncoderPreset(this, node);
            preset.updateConfiguration();
            _presets.Add(preset);
          }
          catch {
            // No matter what happened, skip this preset.
          }
        }
      }
    }

    /// <summary>
    /// Get id of the encoder.
    /// </summary>
    public string Id
    {
      get { return _id; }
    }

    /// <summary>
    /// Get name of the encoder.
    /// </summary>
    public string Name
    {
      get { return _name; }
    }

    public string DataType
    {
      get { return _dataType; }
    }

    internal SLGServer Server
    {
      get { return _server; }
    }

    public string Configuration
    {
      get { return _configuration; }
    }

    internal ComponentConfigurator Configurator
    {
      get { return _configurator; }
    }

    /// <summary>
    /// Retrieves display name of the encoder type.
    /// </summary>
    /// <returns>Returns the display name.</returns>
    public override string ToString() {
      return _name;
    }

    /// <summary>
    /// Checks whether the encoder has configuration or not.
    /// </summary>
    /// <returns>Returns S_FALSE if encoder doesn't has configuration or S_OK if encoder has configuration.</returns>  
    public int HasConfiguration() {
      return string.IsNullOrEmpty(_configuration) ? HR.S_FALSE : HR.S_OK;
    }

    public IEnumerator<SLGEncoderPreset> GetPresetsEnumerator() {
      return _presets.GetEnumerator();
    }

    /// <summary>
    /// Returns the first preset whose id matches case-insensitively, or null.
    /// </summary>
    public SLGEncoderPreset GetPresetsById(string id) {
      foreach (SLGEncoderPreset preset in _presets) {
        if (string.Compare(preset.Id, id, true) == 0) {
          return preset;
        }
      }
      return null;
    }
  }
}
