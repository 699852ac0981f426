/*
 * Defines the exception type for title plugin libraries, with constructors for a message, a format
 * with arguments, an inner exception and serialization.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TitlePluginsInterfaces.Events;
using TitlePluginsInterfaces.Helpers;

namespace TitlePluginsInterfaces
{
    #region DLL Exceptions
    /// <summary>
    /// Exception for title plugin dll's.
    /// </summary>
    [Serializable()]
    public class TitlePluginException : System.Exception
    {
        public TitlePluginException() : base() { }
        public TitlePluginException(string message) : base(message) { }
        /// <summary>
        /// The message is formatted at once, so a format string that refers to more arguments than
        /// given throws FormatException from this constructor.
        /// </summary>
        public TitlePluginException(string format, params object[] args) : base(string.Format(format, args)) { }
        public TitlePluginException(string message, System.Exception innerException) : base(message, innerException) { }
        public TitlePluginException(string format, System.Exception innerException, params object[] args) : base(string.Format(format, args), innerException) { }
        /// <summary>
        /// Used when deserializing an instance, as required by the Serializable attribute.
        /// </summary>
        protected TitlePluginException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
    #endregion
}
