/*
 * Parses a graph template XML file into a tree of presets. The root Graph element needs a Name
 * attribute and contains InputDevice elements, which may contain TitleEngine, Encoder and
 * OutputDevice elements. A TitleEngine may contain Encoder and OutputDevice elements, and an
 * Encoder contains OutputDevice elements. Each level's static Load walks the element children,
 * hands known names to the next level's Load and ignores other names and non-element nodes. A
 * level returns null when a child fails or when it collects nothing, and this null travels up so
 * GraphTemplate.Load returns null for the whole file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;

namespace SLStreamerLite
{
    /// <summary>
    /// Every class here has a private constructor, so instances come only from its static Load.
    /// </summary>
    public class OutputDevicePreset
    {
        private OutputDevicePreset()
        {
        }

        public static OutputDevicePreset Load(XmlNode xmlOutputDevice)
        {
            OutputDevicePreset res = new OutputDevicePreset();
            return res;
        }

        public eDevicePresetType PresetType
        {
            get { return presetType; }
        }
        public string DeviceType
        {
            get { return deviceType; }
        }
        public string FilterName
        {
            get { return filterName; }
        }

        private eDevicePresetType presetType;
        private string deviceType;
        private string filterName;
    }

    public class EncoderPreset
    {
        private EncoderPreset()
        {
        }

        /// <summary>
        /// Only OutputDevice children count, and other elements are skipped. For example, an
        /// Encoder element holding only text or comments yields null, and that null also fails
        /// every parent.
        /// </summary>
        public static EncoderPreset Load(XmlNode xmlEncoder)
        {
            EncoderPreset res = new EncoderPreset();
            foreach (XmlNode outputDeviceNode in xmlEncoder.ChildNodes)
            {
                if (outputDeviceNode.NodeType == XmlNodeType.Element && outputDeviceNode.Name == "OutputDevice")
                {
                    OutputDevicePreset outDevPreset = OutputDevicePreset.Load(outputDeviceNode);
                    if (outDevPreset == null)
                    {
                        return null;
                    }
                    res.outputDevices.Add(outDevPreset);
                }
            }

            if (res.outputDevices.Count < 1)
            {
                return null;
            }
            return res;
        }
        public System.Collections.Generic.IEnumerator<OutputDevicePreset> GetOutputDeviceEnumerator()
        {
            return outputDevices.GetEnumerator();
        }

        /// <summary>
        /// This list is filled only by Load, and the enumerator returned above reads the same list.
        /// </summary>
        private List<OutputDevicePreset> outputDevices = new List<OutputDevicePreset>();
    }

    public class TitleEnginePreset
    {
        private TitleEnginePreset()
        {
        }

        /// <summary>
        /// The engine is valid when at least one Encoder or OutputDevice child loads. For example,
        /// a single Encoder that holds one OutputDevice is enough. One empty Encoder child makes
        /// the whole engine null, even when its siblings are valid.
        /// </summary>
        public static TitleEnginePreset Load(XmlNode xmlTitleEngine)
        {
            TitleEnginePreset res = new TitleEnginePreset();
            foreach (XmlNode encoderNode in xmlTitleEngine.ChildNodes)
            {
                if (encoderNode.NodeType == XmlNodeType.Element)
                {
                    if (encoderNode.Name == "Encoder")
                    {
                        EncoderPreset encPreset = EncoderPreset.Load(encoderNode);
                        if (encPreset == null)
                        {
                            return null;
                        }
                        res.encoders.Add(encPreset);
                    }
                    else if (encoderNode.Name == "OutputDevice")
                    {
                        OutputDevicePreset outDevPreset = OutputDevicePreset.Load(encoderNode);
                        if (outDevPreset == null)
                        {
                            return null;
                        }
                        res.outputDevices.Add(outDevPreset);
                    }
                }
            }

            // The && means null is returned only when both lists are empty.
            if (res.outputDevices.Count < 1 && res.encoders.Count < 1)
            {
                return null;
            }
            return res;
        }
        public System.Collections.Generic.IEnumerator<OutputDevicePreset> GetOutputDeviceEnumerator()
        {
            return outputDevices.GetEnumerator();
        }
        public System.Collections.Generic.IEnumerator<EncoderPreset> GetEncoderEnumerator()
        {
            return encoders.GetEnumerator();
        }

        private List<OutputDevicePreset> outputDevices = new List<OutputDevicePreset>();
        private List<EncoderPreset> encoders = new List<EncoderPreset>();
    }

    public class InputDevicePreset
    {
        private InputDevicePreset()
        {
        }

        /// <summary>
        /// Three child kinds are accepted. The loop variable is named outputDeviceNode but receives
        /// every child, and one failing child of any kind rejects the whole input device.
        /// </summary>
        public static InputDevicePreset Load(XmlNode xmlInput)
        {
            InputDevicePreset res = new InputDevicePreset();
            foreach (XmlNode outputDeviceNode in xmlInput.ChildNodes)
            {
                if (outputDeviceNode.NodeType == XmlNodeType.Element)
                {
                    if (outputDeviceNode.Name == "TitleEngine")
                    {
                        TitleEnginePreset titleEnginePreset = TitleEnginePreset.Load(outputDeviceNode);
                        if (titleEnginePreset == null)
                        {
                            return null;
                        }
                        res.titleEngines.Add(titleEnginePreset);
                    }
                    else if (outputDeviceNode.Name == "Encoder")
                    {
                        EncoderPreset encPreset = EncoderPreset.Load(outputDeviceNode);
                        if (encPreset == null)
                        {
                            return null;
                        }
                        res.encoders.Add(encPreset);
                    }
                    else if (outputDeviceNode.Name == "OutputDevice")
                    {
                        OutputDevicePreset outDevPreset = OutputDevicePreset.Load(outputDeviceNode);
                        if (outDevPreset == null)
                        {
                            return null;
                        }
                        res.outputDevices.Add(outDevPreset);
                    }
                }
            }

            // Valid when any one of the three lists has an entry.
            if (res.outputDevices.Count < 1 && res.encoders.Count < 1 && res.titleEngines.Count < 1)
            {
                return null;
            }
            return res;
        }

        public eDevicePresetType PresetType
        {
            get { return presetType; }
        }
        public string DeviceType
        {
            get { return deviceType; }
        }
        public string FilterName
        {
            get { return filterName; }
        }

        public System.Collections.Generic.IEnumerator<OutputDevicePreset> GetOutputDeviceEnumerator()
        {
            return outputDevices.GetEnumerator();
        }
        public System.Collections.Generic.IEnumerator<EncoderPreset> GetEncoderEnumerator()
        {
            return encoders.GetEnumerator();
        }
        public System.Collections.Generic.IEnumerator<TitleEnginePreset> GetTitleEngineEnumerator()
        {
            return titleEngines.GetEnumerator();
        }

        private eDevicePresetType presetType;
        private string deviceType;
        private string filterName;

        private List<OutputDevicePreset> outputDevices = new List<OutputDevicePreset>();
        private List<EncoderPreset> encoders = new List<EncoderPreset>();
        private List<TitleEnginePreset> titleEngines = new List<TitleEnginePreset>();
    }

    public class GraphTemplate
    {
        private GraphTemplate()
        {
            name = null;
        }

        /// <summary>
        /// XmlDocument.Load throws for an unreadable file or malformed XML, and those exceptions
        /// reach the caller. A null return means only that the file has the wrong structure: no
        /// Graph element, no Name attribute, a failing InputDevice, or no InputDevice at all.
        /// </summary>
        public static GraphTemplate Load(string fileName)
        {
            GraphTemplate res = new GraphTemplate();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(fileName);

            // The search covers only the document's top-level nodes, where the root element lives.
            XmlNode graphNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, "Graph");
            if (graphNode == null)
            {
                return null;
            }

            XmlAttribute nameAttr = XmlHelper.GetAttributeByName(graphNode, "Name");
            if (nameAttr == null)
            {
                return null;
            }
            // Any value is accepted here, including an empty one.
            res.name = nameAttr.Value;

            foreach (XmlNode inputDeviceNode in graphNode.ChildNodes)
            {
                if (inputDeviceNode.NodeType == XmlNodeType.Element && inputDeviceNode.Name == "InputDevice")
                {
                    InputDevicePreset inDevPreset = InputDevicePreset.Load(inputDeviceNode);
                    if (inDevPreset == null)
                    {
                        return null;
                    }
                    res.inputDevices.Add(inDevPreset);
                }
            }

            // A template needs at least one InputDevice, and elements with other names under Graph
            // do not count.
            if (res.inputDevices.Count < 1)
            {
                return null;
            }
            return res;
        }

        public string Name
        {
            get { return name; }
        }
        public System.Collections.Generic.IEnumerator<InputDevicePreset> GetInputDeviceEnumerator()
        {
            return inputDevices.GetEnumerator();
        }

        private string name;
        private List<InputDevicePreset> inputDevices = new List<InputDevicePreset>();
    }
}
