using System;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Attribute marks the class as title plugin view
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class IsTitleViewPluginAttribute : Attribute
    {
    }
}
