/*
 * Holds in one place the string names of XML elements and attributes. The values match literals
 * that XmlGraphConfigParser uses for its own lookups, such as OutputDevice, FilterName, Settings
 * and Param.
 */
using System;
using System.Xml.Linq;

namespace TelvaVo
{
    internal class XmlTags
    {
        public const string Audio              = "Audio";
        public const string Encoder            = "Encoder";
        public const string Enum               = "Enum";
        public const string FilterName         = "FilterName";
        public const string Graph              = "Graph";
        public const string Id                 = "Id";
        public const string Info               = "Info";
        public const string InputDevice        = "InputDevice";
        public const string Name               = "Name";
        public const string OutputDevice       = "OutputDevice";
        public const string Param              = "Param";
        public const string ParamID            = "ParamID";
        public const string Root               = "Root";
        public const string Settings           = "Settings";
        public const string Statistics         = "Statistics";
        public const string TitleEngine        = "TitleEngine";
        public const string TypeDevice         = "TypeDevice";
        public const string Type               = "Type";
        public const string Value              = "Value";
        public const string Video              = "Video";
        /// <summary>
        /// From here on the names are static properties rather than const, so they cannot appear in
        /// switch case labels or attribute arguments.
        /// </summary>
        public static   string Schedule         => "Schedule";
        public static   string ScheduleTask     => "ScheduleTask";
        public static   string FileName         => "FileName";
        public static   string StartTime        => "StartTime";
        public static   string StopTime         => "StopTime";
        public static   string Daily            => "Daily";
        public static   string TaskTimeDesc     => "TaskTimeDesc";
        /// <summary>
        /// Typed as XName for LINQ to XML; the string converts implicitly to a name with no
        /// namespace.
        /// </summary>
        public static   XName  DayOfWeek        => "DayOfWeek";     

    }
}
