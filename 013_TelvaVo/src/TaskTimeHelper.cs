namespace TelvaVo
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SLGraphClient;
    using TelvaVo.Properties;

    /// <summary>
    /// Start, stop and repeat texts of a schedule entry for the schedule view, and the weekly
    /// pattern test of TaskTimeForm. The times come from DradaTia's TaskTimeHelper (011), which
    /// the graph manager shows the same way.
    /// </summary>
    public static class TaskTimeHelper
    {
        public static TimeSpan ClearMilliseconds(TimeSpan time)
        {
            return new TimeSpan(time.Days, time.Hours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// description names the repeat: once, every day, weekly (weekdays and/or weekends) or the
        /// days of a daily pattern.
        /// </summary>
        public static void GetStartStopTimeString(SLGScheduleTask task, out string startTimeStr, out string stopTimeStr, out string description)
        {
            DradaTia.TaskTimeHelper.GetStartStopTimeString(task, out startTimeStr, out stopTimeStr);

            var dayOfWeeks = task.TaskTimeDescs.Select(x => x.DayOfWeek).ToList();
            bool bWd, bWe;
            TimeSpan wdStart, wdStop, weStart, weStop;
            if (dayOfWeeks.Count == 0)
                description = task.Daily ? Resources.EveryDay : Resources.Once;
            else if (IsWeekly(dayOfWeeks, task.TaskTimeDescs.Select(x => x.StartTime).ToList(), task.TaskTimeDescs.Select(x => x.StopTime).ToList(),
                out bWd, out bWe, out wdStart, out wdStop, out weStart, out weStop))
                description = String.Join("/", new[] { bWd ? Resources.Weekdays : null, bWe ? Resources.Weekends : null }.Where(x => x != null));
            else
                description = String.Join(", ", dayOfWeeks);
        }

        /// <summary>
        /// True when the entries are one weekday time and/or one weekend time (see DradaTia's
        /// TaskTimeHelper.IsWeekly); the times are given as times of day.
        /// </summary>
        public static bool IsWeekly(List<DayOfWeek> dayOfWeeks, List<DateTime> startTimes, List<DateTime> stopTimes, out bool bWd, out bool bWe,
            out TimeSpan wdStart, out TimeSpan wdStop, out TimeSpan weStart, out TimeSpan weStop)
        {
            DateTime wdStartTime, wdStopTime, weStartTime, weStopTime;
            bool result = DradaTia.TaskTimeHelper.IsWeekly(dayOfWeeks, startTimes, stopTimes, out bWd, out bWe,
                out wdStartTime, out wdStopTime, out weStartTime, out weStopTime);
            wdStart = wdStartTime.TimeOfDay;
            wdStop = wdStopTime.TimeOfDay;
            weStart = weStartTime.TimeOfDay;
            weStop = weStopTime.TimeOfDay;
            return result;
        }
    }
}
