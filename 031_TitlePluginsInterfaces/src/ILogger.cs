/*
 * Logging contract that takes plain text, an exception, or an exception with a formatted message.
 */
using System;

namespace TitlePluginsInterfaces
{
    public interface ILogger
    {
        void LogText(string text);

        void LogException(Exception ex, string format, params object[] args);

        void LogException(Exception ex);
    }
}
