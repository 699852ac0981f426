using System;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Attribute marks the field as auto storyboard
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    class IsAutoStoryboardAttribute : Attribute
    {
    }
}
