/*
 * Holds the scheduling data for a task: a single start/stop window with a daily flag, plus a list
 * of per-weekday start/stop windows. SLGTaskTimeDesc stores one weekday's window and is mutable so
 * that it can be updated in place. SLGScheduleTask keeps these entries in one list, and its
 * internal SetTime overload for a weekday either updates the existing entry or appends a new one.
 * RemoveTime and RemoveAllTime shrink that list. Outside callers get read-only properties plus the
 * list itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    /// <summary>
    /// One weekday's window. It has public setters so that SLGScheduleTask.SetTime can change an
    /// existing entry instead of adding a second entry for the same day.
    /// </summary>
    public class SLGTaskTimeDesc
    {
        private DayOfWeek _dayOfWeek;

        public DayOfWeek DayOfWeek { 
            get 
            {
                return _dayOfWeek;
            } 
            set
            {
                _dayOfWeek = value;
            }
        }

        private DateTime _startTime;

        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        private DateTime _stopTime;

        public DateTime StopTime
        {
            get
            {
                return _stopTime;
            }
            set
            {
                _stopTime = value;
            }
        }

        /// <summary>
        /// Stores the values as given; nothing checks that startTime precedes stopTime.
        /// </summary>
        public SLGTaskTimeDesc(DayOfWeek dayOfWeek, DateTime startTime, DateTime stopTime)
        {
            _dayOfWeek = dayOfWeek;
            _startTime = startTime;
            _stopTime = stopTime;
        }
    }
    

    /// <summary>
    /// ClassInterfaceType.None gives COM clients no generated class interface, so they reach this
    /// object only through the interfaces it implements, here ISLGScheduleTask.
    /// </summary>
    [System.Runtime.InteropServices.Guid("3811CDCF-0FE8-4c6b-970A-D62C556DCDB8")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ProgId("SLGraphClient.SLGScheduleTask")]
    public class SLGScheduleTask : ISLGScheduleTask
    {
        private String _id;
        private SLGTask _task;
        private DateTime _startTime;
        private DateTime _stopTime;
        private bool _bDaily;
        private SLGTaskState _state;
        
        /// <summary>
        /// Created with the object, so it is never null, even when no weekday has been set.
        /// </summary>
        private List<SLGTaskTimeDesc> _taskTimeDescs = new List<SLGTaskTimeDesc>();
        /// <summary>
        /// Returns the live list rather than a copy, so changes a caller makes to it change this
        /// schedule directly and bypass SetTime's one-entry-per-day handling.
        /// </summary>
        public List<SLGTaskTimeDesc> TaskTimeDescs
        {
            get
            {
                return _taskTimeDescs;
            }
        }

        internal SLGScheduleTask(String id, SLGTask task, SLGTaskState state, DateTime startTime, DateTime stopTime, bool bDaily)
        {
            _task = task;
            _startTime = startTime;
            _stopTime = stopTime;
            _bDaily = bDaily;
            _id = id;
            _state = state;
        }

        /// <summary>
        /// This overload leaves the start and stop times at default(DateTime) and Daily false;
        /// weekday windows are added afterwards through SetTime(DayOfWeek, ...).
        /// </summary>
        internal SLGScheduleTask(String id, SLGTask task, SLGTaskState state)
        {
            _task = task;
            _id = id;
            _state = state;
        }

        public String Id { get { return _id; }}
        public SLGTask Task { get { return _task; }}
        public DateTime StartTime { get { return _startTime; }}
        public DateTime StopTime { get { return _stopTime; }}
        public bool Daily { get { return _bDaily; }}
        public SLGTaskState State { get { return _state; } }

        /// <summary>
        /// Overwrites all three values together and always returns true.
        /// </summary>
        internal bool SetTime(DateTime startTime, DateTime stopTime, bool bDaily)
        {
            _startTime = startTime;
            _stopTime = stopTime;
            _bDaily = bDaily;
            return true;
        }

        /// <summary>
        /// Updates the first entry for dayOfWeek, or appends one. For example, with Monday
        /// 9:00–17:00 stored, SetTime(Monday, 10:00, 18:00) changes that entry, while
        /// SetTime(Tuesday, ...) appends a second entry. It always returns true.
        /// </summary>
        internal bool SetTime(DayOfWeek dayOfWeek, DateTime startTime, DateTime stopTime)
        {
            foreach (SLGTaskTimeDesc desc in _taskTimeDescs)
            {
                if (desc.DayOfWeek == dayOfWeek)
                {
                    desc.StartTime = startTime;
                    desc.StopTime = stopTime;
                    return true;
                }
            }

            SLGTaskTimeDesc newDesc = new SLGTaskTimeDesc(dayOfWeek, startTime, stopTime);
            _taskTimeDescs.Add(newDesc);

            return true;
        }

        internal void RemoveAllTime()
        {
            _taskTimeDescs.Clear();
        }

        /// <summary>
        /// Removes only the first entry for dayOfWeek and returns false when there is none. index
        /// is counted by hand because foreach gives no position.
        /// </summary>
        internal bool RemoveTime(DayOfWeek dayOfWeek)
        {
            int index = 0;
            foreach (SLGTaskTimeDesc desc in _taskTimeDescs)
            {
                if (desc.DayOfWeek == dayOfWeek)
                {
                    // Returning right after RemoveAt is required: letting the foreach go on after
                    // the list changed would make the enumerator throw InvalidOperationException.
                    _taskTimeDescs.RemoveAt(index);
                    return true;
                }
                ++index;
            }
  

            return false;
        }

    }
}
