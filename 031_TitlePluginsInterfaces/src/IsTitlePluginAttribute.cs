using System;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Attribute marks the class as title plugin
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class IsTitlePluginAttribute : Attribute
    {
    }
}
