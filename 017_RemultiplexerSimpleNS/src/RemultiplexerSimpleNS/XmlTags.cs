/*
 * Collects string constants used as XML element and attribute names, along with further fixed
 * strings. XmlHelper's name lookups compare these while ignoring case, so the spelling here need
 * not match the case used in the XML. GetChildsXml is the exception, since it compares with case.
 */
using System;
using System.Text;

namespace RemultiplexerSimpleNS
{
    class XmlTags
    {
        public const string Audio = "Audio";
        public const string SCTE35 = "SCTE35";
        public const string Encoder = "Encoder";
        public const string Enum = "Enum";
        public const string FilterName = "FilterName";
        public const string Graph = "Graph";
        public const string HD = "HD";
        public const string Id = "Id";
        public const string Info = "Info";
        public const string InputDevice = "InputDevice";
        public const string Name = "Name";
        public const string OutputDevice = "OutputDevice";
        /// <summary>
        /// Param, ParamID, Name, Value and Info are the names ObjectClass reads for each grid
        /// property, and Enum marks the choice entries under a Param.
        /// </summary>
        public const string Param = "Param";
        public const string ParamID = "ParamID";
        public const string Preset = "Preset";
        /// <summary>
        /// Root is the wrapper element that ObjectClass adds around the sections it parses.
        /// </summary>
        public const string Root = "Root";
        public const string SD = "SD";
        public const string Settings = "Settings";
        public const string Statistics = "Statistics";
        public const string TitleEngine = "TitleEngine";
        public const string TypeDevice = "TypeDevice";
        public const string Type = "Type";
        public const string Value = "Value";
        public const string Video = "Video";
        public const string PID = "PID";
        public const string Stream = "Stream";
        public const string Program = "Program";
        public const string Language = "Language";
        public const string Use = "Use";
        /// <summary>
        /// This value and several below contain spaces, so they cannot serve as XML element or
        /// attribute names and can only be matched as attribute values or text.
        /// </summary>
        public const string IpAddress = "IP address";
        public const string Port = "Port";
        public const string DestAddress = "Destination address";
        public const string NRGraphInputDeviceName = "Input: IP";
        public const string NRGraphOutputDeviceName = "NR";
        public const string VPGraphInputDeviceName = "Videoprocessor";
        public const string VPGraphOutputDeviceName = "Output: IP";
        public const string VPEncoderVideoConfiguration = "Encoder video";
        public const string VPEncoderAudioConfiguration = "Encoder audio";
        public const string SplicerConfiguration = "Splicer";
        public const string Interface = "Interface";
        public const string Number = "Number";
        public const string Subtitles = "Subtitles";
    }
}
