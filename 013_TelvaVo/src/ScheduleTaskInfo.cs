namespace TelvaVo
{
    using System.Collections.Generic;

    /// <summary>
    /// Tag of one row of the schedule view: the schedule entry's Id, its task name, and the log
    /// lines last read from the entry's graph.
    /// </summary>
    public class ScheduleTaskInfo
    {
        public ScheduleTaskInfo(string id, string taskName)
        {
            Id = id;
            TaskName = taskName;
        }

        public string Id { get; }

        public string TaskName { get; }

        public List<string> LogLst { get; } = new List<string>();
    }

    /// <summary>
    /// The output folder last used for one base graph, kept in the settings file.
    /// </summary>
    public class ScheduleDesc
    {
        public string Name { get; set; }

        public string FolderPath { get; set; }
    }

    /// <summary>
    /// How a recording repeats. Custom is the name MainForm gives the one-off run that
    /// TaskTimeForm calls Normal.
    /// </summary>
    public enum TaskTimeType
    {
        Normal,
        EveryDay,
        Weekly,
        Daily,
        Custom = Normal
    }
}
