/*
 * Turns scheduler tasks into plain records that can be compared, shown as text and written to or
 * read from XML. ScheduleTask copies a scheduler task's times and pairs them with an output file
 * name. ScheduleTaskCollection wraps a list of them as one Schedule element and saves it as a
 * document. FromXElement on the collection reads back what ToXElement writes, task by task.
 */
namespace TelvaVo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using SLGraphClient;

    /// <summary>
    /// One recording task as it is written to and read from a tasks file: the output file name and
    /// the times of its schedule entry.
    /// </summary>
    public class ScheduleTask : ScheduleTaskDesc
    {
        public string FileName { get; set; } = "";

        public ScheduleTask()
        {
        }

        public ScheduleTask(SLGScheduleTask task, string fileName)
        {
            // A null file name or task name becomes an empty string.
            FileName = fileName ?? "";
            GraphName = task.Task?.Name ?? "";
            Daily = task.Daily;
            StartTime = task.StartTime;
            StopTime = task.StopTime;
            TaskTimeDescs.AddRange(task.TaskTimeDescs);
        }

        /// <summary>
        /// These three give parallel views of TaskTimeDescs, one element per entry in the same
        /// order, used by Compare.
        /// </summary>
        public List<DayOfWeek> DayOfWeeks { get { return TaskTimeDescs.Select(x => x.DayOfWeek).ToList(); } }
        public List<DateTime> StartTimes { get { return TaskTimeDescs.Select(x => x.StartTime).ToList(); } }
        public List<DateTime> StopTimes { get { return TaskTimeDescs.Select(x => x.StopTime).ToList(); } }

        /// <summary>
        /// Same file name (ignoring case) and same times.
        /// </summary>
        public bool Compare(ScheduleTask other)
        {
            if (other == null || string.Compare(FileName, other.FileName, true) != 0 || Daily != other.Daily)
                return false;
            // Without per-day entries, the task's own start and stop times decide. With entries,
            // only the entries count, compared position by position, so the same days in another
            // order differ. The graph name is not compared.
            if (TaskTimeDescs.Count == 0)
                return other.TaskTimeDescs.Count == 0 && StartTime == other.StartTime && StopTime == other.StopTime;
            return DayOfWeeks.SequenceEqual(other.DayOfWeeks) && StartTimes.SequenceEqual(other.StartTimes) && StopTimes.SequenceEqual(other.StopTimes);
        }

        public override string ToString()
        {
            // e.g. a one-off task prints "file: start - stop", and a daily one adds the every-day
            // text in brackets; per-day entries print the day and the times of day only.
            if (TaskTimeDescs.Count == 0)
                return String.Format("{0}: {1} - {2}{3}", FileName, StartTime, StopTime, Daily ? " (" + Properties.Resources.EveryDay + ")" : "");
            return FileName + ": " + String.Join(", ", TaskTimeDescs.Select(x => String.Format("{0} {1:HH:mm:ss} - {2:HH:mm:ss}", x.DayOfWeek, x.StartTime, x.StopTime)));
        }

        public XElement ToXElement()
        {
            // GraphName is not part of the element, so FromXElement cannot restore it.
            return new XElement(XmlTags.ScheduleTask,
                new XAttribute(XmlTags.FileName, FileName),
                new XAttribute(XmlTags.StartTime, StartTime),
                new XAttribute(XmlTags.StopTime, StopTime),
                new XAttribute(XmlTags.Daily, Daily),
                TaskTimeDescs.Select(x => new XElement(XmlTags.TaskTimeDesc,
                    new XAttribute(XmlTags.DayOfWeek, x.DayOfWeek),
                    new XAttribute(XmlTags.StartTime, x.StartTime),
                    new XAttribute(XmlTags.StopTime, x.StopTime))));
        }

        public static ScheduleTask FromXElement(XElement element)
        {
            // A missing file name reads as empty; a missing or malformed time or Daily attribute
            // throws from the explicit conversion.
            var task = new ScheduleTask()
            {
                FileName = (string)element.Attribute(XmlTags.FileName) ?? "",
                StartTime = (DateTime)element.Attribute(XmlTags.StartTime),
                StopTime = (DateTime)element.Attribute(XmlTags.StopTime),
                Daily = (bool)element.Attribute(XmlTags.Daily)
            };
            // DayOfWeek is written as the enum name and parsed back by Enum.Parse.
            task.TaskTimeDescs.AddRange(element.Elements(XmlTags.TaskTimeDesc).Select(x => new SLGTaskTimeDesc(
                (DayOfWeek)Enum.Parse(typeof(DayOfWeek), (string)x.Attribute(XmlTags.DayOfWeek)),
                (DateTime)x.Attribute(XmlTags.StartTime),
                (DateTime)x.Attribute(XmlTags.StopTime))));
            return task;
        }
    }

    /// <summary>
    /// The tasks of a tasks file: a Schedule element holding ScheduleTask elements.
    /// </summary>
    public class ScheduleTaskCollection
    {
        public List<ScheduleTask> ScheduleTasks { get; } = new List<ScheduleTask>();

        public ScheduleTaskCollection(params ScheduleTask[] tasks) : this((IEnumerable<ScheduleTask>)tasks)
        {
        }

        public ScheduleTaskCollection(IEnumerable<ScheduleTask> tasks)
        {
            // Null tasks are dropped; the params constructor passes its array here.
            ScheduleTasks.AddRange(tasks.Where(x => x != null));
        }

        public static ScheduleTaskCollection FromXElement(XElement schedule)
        {
            // Only direct ScheduleTask children of the given element are read.
            return new ScheduleTaskCollection(schedule.Elements(XmlTags.ScheduleTask).Select(ScheduleTask.FromXElement));
        }

        public XElement ToXElement()
        {
            return new XElement(XmlTags.Schedule, ScheduleTasks.Select(x => x.ToXElement()));
        }

        public void Save(string fileName)
        {
            // Overwrites any existing file at fileName.
            new XDocument(ToXElement()).Save(fileName);
        }
    }
}
