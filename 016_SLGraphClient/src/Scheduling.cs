/*
 * Declares the COM interfaces for a schedule and its entries. ISLGSchedule refreshes and
 * enumerates scheduled tasks, and adds, removes or modifies an entry for an SLGTask with one start
 * time, one stop time and a daily flag. ISLGScheduleTask reports an entry's id, task, times, daily
 * flag and state. ISLGSchedule2 adds variants that take lists of weekdays, start times and stop
 * times.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.ServiceModel;
using System.Collections.Generic;

namespace SLGraphClient
{
    #region SLGSchedule

    [Guid("96C320A6-EDB8-4280-B2BE-793F63797601")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGSchedule
    {
        int Update();
        int GetTaskEnumerator(out IEnumerator tasksEnum);
        /// <summary>
        /// AddTask returns the created entry as an SLGScheduleTask, which RemoveTask and ModifyTask
        /// then take to identify it.
        /// </summary>
        int AddTask(SLGTask task, DateTime startTime, DateTime stopTime, bool bDaily, out SLGScheduleTask scheduleTask);
        int RemoveTask(SLGScheduleTask task);
        int ModifyTask(SLGScheduleTask task, DateTime startTime, DateTime stopTime, bool bDaily);
    }

    #endregion

    #region SLGScheduleTask

    [Guid("3811CDCF-0FE8-4c6b-970A-D62C556DCDB8")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGScheduleTask
    {
        string Id
        {
            get;
        }
        SLGTask Task
        {
            get;
        }
        DateTime StartTime
        {
            get;
        }
        DateTime StopTime
        {
            get;
        }
        bool Daily
        {
            get;
        }
        SLGTaskState State
        {
            get;
        }
    }

    #endregion


    #region ISLGSchedule2
    [Guid("6AD73DF2-C873-4d2c-AC17-E37AD414E933")]
    [InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLGSchedule2
    {
        /// <summary>
        /// AddTask2 and ModifyTask2 take the same three lists, and AddTask2 also returns the
        /// created SLGScheduleTask through its out parameter.
        /// </summary>
        int AddTask2(SLGTask task, List<DayOfWeek> dayOfWeeks, List<DateTime> startTimes, List<DateTime> stopTimes, out SLGScheduleTask scheduleTask);
        int ModifyTask2(SLGScheduleTask task, List<DayOfWeek> dayOfWeeks, List<DateTime> startTimes, List<DateTime> stopTimes);
    }
    #endregion
}
