/*
 * Turns a schedule task's timing into start and stop display strings. When the task has per-day
 * time entries, GetStartStopTimeString copies them into parallel lists. It then asks IsWeekly
 * whether they form one shared weekday window and one shared weekend window. If they do, it shows
 * those windows, joined by a slash when both exist; otherwise it shows only the first entry. A
 * task without entries shows its full start and stop date-times instead.
 */
using System;
using System.Collections.Generic;

using SLGraphClient;

namespace DradaTia
{
    public class TaskTimeHelper
    {
        public enum TaskTimeType
        {
            Once, EveryDay, Weekly, Daily
        }

        public static void GetStartStopTimeString(SLGScheduleTask task, out string startTimeStr, out string stopTimeStr)
        {
            startTimeStr = string.Empty;
            stopTimeStr = string.Empty;

            // addTime stays zero unless the chosen start is later than the chosen stop. In that
            // case one day is added to the stop before formatting.
            TimeSpan addTime = new TimeSpan();
            if (task.TaskTimeDescs.Count > 0)
            {
                List<DayOfWeek> dayOfWeeks = new List<DayOfWeek>();
                List<DateTime> startTimes = new List<DateTime>();
                List<DateTime> stopTimes = new List<DateTime>();
                foreach (SLGTaskTimeDesc taskTimeDesc in task.TaskTimeDescs)
                {
                    dayOfWeeks.Add(taskTimeDesc.DayOfWeek);
                    startTimes.Add(taskTimeDesc.StartTime);
                    stopTimes.Add(taskTimeDesc.StopTime);
                }

                bool bWd;
                bool bWe;
                DateTime wdStartTime, wdStopTime;
                DateTime weStartTime, weStopTime;
                if (IsWeekly(dayOfWeeks, startTimes, stopTimes, out bWd, out bWe, out wdStartTime, out wdStopTime, out weStartTime, out weStopTime))
                {
                    if (bWd && bWe)
                    {
                        // Both windows are shown with the weekday value first. A weekday window of
                        // 08:00:00–17:00:00 and a weekend window of 10:00:00–14:00:00 give
                        // 08:00:00/10:00:00 and 17:00:00/14:00:00.
                        startTimeStr = String.Format("{0}/{1}", wdStartTime.ToString("HH:mm:ss"), weStartTime.ToString("HH:mm:ss"));
                        stopTimeStr = String.Format("{0}/{1}", wdStopTime.ToString("HH:mm:ss"), weStopTime.ToString("HH:mm:ss"));
                    }
                    else if (bWd)
                    {
                        if (wdStartTime > wdStopTime) addTime = new TimeSpan(1, 0, 0, 0);
                            startTimeStr = wdStartTime.ToString("HH:mm:ss");
                            stopTimeStr = (wdStopTime + addTime).ToString("HH:mm:ss");
                    }
                    else if (bWe)
                    {
                        if (weStartTime > weStopTime) addTime = new TimeSpan(1, 0, 0, 0);
                            startTimeStr = weStartTime.ToString("HH:mm:ss");
                            stopTimeStr = (weStopTime + addTime).ToString("HH:mm:ss");
                    }
                }
                else
                {
                    // Entries that do not form a uniform weekly pattern are summarised by the
                    // first entry alone. The other entries do not appear in the strings.
                    if (startTimes[0] > stopTimes[0]) addTime = new TimeSpan(1, 0, 0, 0);
                        startTimeStr = startTimes[0].ToString("HH:mm:ss");
                        stopTimeStr = (stopTimes[0] + addTime).ToString("HH:mm:ss");
                }
            }
            else
            {
                // This branch prints the full DateTime in the current culture's default format, so
                // the added day is visible. A start of 22:00 and a stop of 02:00 on the same date
                // show the stop as 02:00 on the following date.
                if (task.StartTime > task.StopTime) addTime = new TimeSpan(1, 0, 0, 0);
                startTimeStr = task.StartTime.ToString();
                stopTimeStr = (task.StopTime + addTime).ToString();
            }
        }

        public static bool IsWeekly(List<DayOfWeek> dayOfWeeks, List<DateTime> startTimes, List<DateTime> stopTimes, out bool bWd, out bool bWe, out DateTime wdStartTime, out DateTime wdStopTime, out DateTime weStartTime, out DateTime weStopTime)
        {
            bWd = false;
            bWe = false;
            // Every out time starts as DateTime.Now. A time is meaningful only when its matching
            // flag is true.
            wdStartTime = DateTime.Now;
            wdStopTime = wdStartTime;
            weStartTime = wdStartTime;
            weStopTime = wdStartTime;

            if (dayOfWeeks.Count == 0)
            {
                return false;
            }

            bool bWdNotSet = true;
            bool bWeNotSet = true;

            // Only the number of entries is tested here, not which days they name. 7, 5 or 2
            // entries pass this gate; any other count returns false.
            if (dayOfWeeks.Count == 7 || dayOfWeeks.Count == 5 || dayOfWeeks.Count == 2)
            {
                for (int i = 0; i < dayOfWeeks.Count; i++)
                {
                    // Saturday and Sunday entries form the weekend group, and every other day
                    // forms the weekday group. The first entry of a group sets that group's
                    // window. Every later entry in the group must match it exactly, date part
                    // included, or the method returns false at once. Example: Saturday 10:00–12:00
                    // and Sunday 10:00–12:00 on matching dates give bWe true, bWd false, and a
                    // result of true.
                    if (dayOfWeeks[i] != DayOfWeek.Saturday && dayOfWeeks[i] != DayOfWeek.Sunday)
                    {
                        if (bWdNotSet)
                        {
                            wdStartTime = startTimes[i];
                            wdStopTime = stopTimes[i];
                            bWdNotSet = false;
                            bWd = true;
                        }
                        else
                        {
                            if (wdStartTime != startTimes[i] || wdStopTime != stopTimes[i])
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        if (bWeNotSet)
                        {
                            weStartTime = startTimes[i];
                            weStopTime = stopTimes[i];
                            bWeNotSet = false;
                            bWe = true;
                        }
                        else
                        {
                            if (weStartTime != startTimes[i] || weStopTime != stopTimes[i])
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }

            return false;
        }
    }
}
