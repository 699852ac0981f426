using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SLGraphWrapper
{
    /// <summary>
    /// An encoder type described by one XML file (root Encoder with Id, Type = Video or Audio, Name
    /// and its Settings); its presets are the XML files in the folder named after the Id beside it.
    /// </summary>
    class EncoderType
    {
        private readonly string _configFile;
        private readonly List<EncoderPreset> _presets = new List<EncoderPreset>();

        public EncoderType(string configFile)
        {
            _configFile = configFile;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(configFile);
            Id = XmlHelper.GetAttributeByName(xmlDoc.DocumentElement, "Id").Value;
            DataType = (EncoderDataType)Enum.Parse(typeof(EncoderDataType), XmlHelper.GetAttributeByName(xmlDoc.DocumentElement, "Type").Value, true);

            string presetsFolder = Path.Combine(Path.GetDirectoryName(configFile), Id);
            if (Directory.Exists(presetsFolder))
            {
                foreach (string presetFile in Directory.GetFiles(presetsFolder, "*.xml"))
                    _presets.Add(new EncoderPreset(presetFile));
            }
        }

        public string Id { get; }
        public EncoderDataType DataType { get; }

        public EncoderPreset getPresetsById(string id)
        {
            foreach (EncoderPreset preset in _presets)
            {
                if (string.Compare(preset.Id, id, true) == 0)
                    return preset;
            }
            return null;
        }

        /// <summary>
        /// Lists the type with its presets, as ListEncoders reports it.
        /// </summary>
        public void Save(XmlDocument xmlDoc, XmlNode xmlResult)
        {
            XmlNode xmlEncoder = xmlResult.AppendChild(xmlDoc.CreateElement("Encoder"));
            XmlHelper.AppendAttribute(xmlEncoder, "Id", Id);
            XmlHelper.AppendAttribute(xmlEncoder, "Type", DataType.ToString());
            foreach (EncoderPreset preset in _presets)
            {
                XmlNode xmlPreset = xmlEncoder.AppendChild(xmlDoc.CreateElement("Preset"));
                XmlHelper.AppendAttribute(xmlPreset, "Id", preset.Id);
            }
        }

        public void getConfig(XmlNode xmlResult)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(_configFile);
            XmlHelper.CopyNode(xmlResult.OwnerDocument, xmlResult, xmlDoc.DocumentElement);
        }
    }
}
