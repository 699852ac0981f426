/*
 * Wraps an encoder preset stored as an XML file, reading the root element's Id at construction, so
 * a missing file or Id attribute fails there. getConfig copies either a language-specific copy of
 * the file or the base file into a result node. It then appends the base file's Transformation
 * element.
 */
using System;
using System.Xml;
using System.IO;

namespace SLGraphWrapper
{
    class EncoderPreset
    {
        private string _configFile;
        private string _id;

        public EncoderPreset(string configFile)
        {
            _configFile = configFile;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(configFile);
            _id = XmlHelper.GetAttributeByName(xmlDoc.DocumentElement, "Id").Value;
        }

        public string Id
        {
            get
            {
                return _id;
            }
        }

        public void getConfig(string language, XmlNode xmlResult)
        {
            bool isTranslated = false;
            XmlDocument xmlDoc;
            if ( language != null )
            {
                try
                {
                    string folder = Path.GetDirectoryName(_configFile);
                    // For example, a config of "presets/fast.xml" and a language of "de" give
                    // "presets/de/fast.xml".
                    string filename = Path.Combine(Path.Combine(folder, language), Path.GetFileName(_configFile));
                    // Rejects language values such as "..\.." that would lead outside the preset's
                    // folder.
                    if (IsInsideFolder(folder, filename))
                    {
                        xmlDoc = new XmlDocument();

                        xmlDoc.Load(filename);
                        if (string.Compare(xmlDoc.DocumentElement.Name, "Preset", true) == 0)
                        {
                            XmlHelper.CopyNode(xmlResult.OwnerDocument, xmlResult, xmlDoc.DocumentElement);
                            isTranslated = true;
                        }
                    }
                }
                catch
                {
                }
            }
            xmlDoc = new XmlDocument();
            xmlDoc.Load(_configFile);
            // Transformation always comes from the base file, even when a translated copy was
            // used.
            XmlNode xmlTransformationNode = XmlHelper.GetFirtsElementByName("Transformation", xmlDoc.DocumentElement.ChildNodes);
            if (!isTranslated)
            {
                XmlHelper.CopyNode(xmlResult.OwnerDocument, xmlResult, xmlDoc.DocumentElement);
            }
            XmlHelper.AppendNode(xmlResult.OwnerDocument, xmlResult, xmlTransformationNode);
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // The trailing separator keeps a sibling such as "presets2" from matching the root
            // "presets"; the comparison ignores case.
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
