using System;
using TitlePluginsInterfaces;

namespace StaticInfoPlugin
{
    /// <summary>
    /// A configuration file of the plug-in (groups, replaces) has a bad format.
    /// </summary>
    [Serializable()]
    public class ConfigFormatException : TitlePluginException
    {
        public ConfigFormatException(string format, params object[] args) : base(format, args) { }
        protected ConfigFormatException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
