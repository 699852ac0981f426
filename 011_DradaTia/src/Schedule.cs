/*
 * Turns scheduler task records into display strings for a bound grid. UpdateProperties recomputes
 * every string from the wrapped task, and each setter raises PropertyChanged only when its value
 * changes. Schedule supports a mark-and-sweep refresh: MarkItemsForDeleting flags every row, and
 * refreshing a row through UpdateProperties or the Task setter clears its flag.
 * DeleteNonExistentTasks then removes the rows still flagged, so the marking step must come before
 * the refresh and the sweep after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;

using SLGraphClient;

namespace DradaTia
{
    internal class ScheduleTask : INotifyPropertyChanged
    {
        /// <summary>
        /// The source record; every display property below is derived from it and from nothing
        /// else.
        /// </summary>
        private SLGScheduleTask _task;
        
        private string _name;
        private string _startTime;
        private string _stopTime;
        private string _daily;
        private string _state;
        private bool _deletingFlag;
        private string _toolTip;

        public ScheduleTask(SLGScheduleTask task)
        {
            _task = task;

            UpdateProperties();
        }

        /// <summary>
        /// Assigning a task recomputes every display string and also clears the deleting flag, so
        /// the row survives the next sweep.
        /// </summary>
        public SLGScheduleTask Task { get { return _task; } set{ _task = value; UpdateProperties(); } }

        public string Name
        {
            get
            {
                return _name;
            }
            private set
            {
                // The equality test keeps a refresh with unchanged data from raising events; the
                // same pattern is used in the setters below.
                if (_name != value)
                {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        public string StartTime
        {
            get
            {
                return _startTime;
            }
            private set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    Notify("StartTime");
                }
            }
        }

        public string StopTime
        {
            get
            {
                return _stopTime;
            }
            private set
            {
                if (_stopTime != value)
                {
                    _stopTime = value;
                    Notify("StopTime");
                }
            }
        }

        public string Daily
        {
            get
            {
                return _daily;
            }
            private set
            {
                if (_daily != value)
                {
                    _daily = value;
                    Notify("Daily");
                }
            }            
        }

        public string State
        {
            get
            {
                return _state;
            }
            private set
            {
                if (_state != value)
                {
                    _state = value;
                    Notify("State");
                }
            }
        }

        public bool DeletingFlag 
        {
            get
            {
                return _deletingFlag;
            }
        }

        public string ToolTip
        {
            get
            {
                return _toolTip;
            }

            private set
            {
                // Compares without regard to case, so new text that differs only in letter case is
                // neither stored nor announced.
                if (String.Compare(_toolTip, value, true) != 0)
                {
                    _toolTip = value; 
                    Notify("ToolTip");
                }
            }
        }
        

        public event PropertyChangedEventHandler PropertyChanged;

        public void UpdateProperties()
        {
            Name = _task.Task.Name;

            // Without per-day time entries, start and stop are shown directly: daily tasks show
            // only the time, other tasks show time and date. DateTime.MinValue means "not set" and
            // is shown as an empty string.
            if (_task.TaskTimeDescs.Count == 0)
            {
                if (_task.Daily)
                {
                    StartTime = (_task.StartTime != DateTime.MinValue) ? _task.StartTime.ToLongTimeString() : string.Empty;
                    StopTime = (_task.StopTime != DateTime.MinValue) ? _task.StopTime.ToLongTimeString() : string.Empty;
                    Daily = StringResources.Yes; 
                }
                else
                {
                    StartTime = (_task.StartTime != DateTime.MinValue) ? string.Format(StringResources.DateTimeFromat, _task.StartTime.ToLongTimeString(), _task.StartTime.ToShortDateString()) : string.Empty;
                    StopTime = (_task.StopTime != DateTime.MinValue) ? string.Format(StringResources.DateTimeFromat, _task.StopTime.ToLongTimeString(), _task.StopTime.ToShortDateString()) : string.Empty;
                    Daily = StringResources.No; 
                }

                // The tooltip is used only for per-day schedules, so it is cleared in this mode.
                ToolTip = null;
            }
            else
            {
                StringBuilder toolTip = new StringBuilder();

                foreach (SLGTaskTimeDesc timeDesc in _task.TaskTimeDescs)
                {
                    // One line per entry, with the day name, start time and stop time formatted by
                    // InfoTooltipFormat. The per-day branch leaves Daily as it was.
                    toolTip.AppendLine(string.Format(StringResources.InfoTooltipFormat, DayOfWeekToString(timeDesc.DayOfWeek), timeDesc.StartTime.ToLongTimeString(), timeDesc.StopTime.ToLongTimeString()));
                }

                ToolTip = toolTip.ToString();

                StartTime = StringResources.InfoSeeTooltip;
                StopTime = StringResources.InfoSeeTooltip;
            }

            // A state other than these three leaves State with its previous text.
            switch (_task.State)
            {
                case SLGTaskState.Error:
                    State = StringResources.Error;
                    break;
                case SLGTaskState.Running:
                    State = StringResources.Running;
                    break;
                case SLGTaskState.Stopped:
                    State = StringResources.Stopped;
                    break;
            }

            // Clearing the flag last marks the task as still present for DeleteNonExistentTasks.
            _deletingFlag = false;
        }

        /// <summary>
        /// Values outside the seven days give an empty string.
        /// </summary>
        public string DayOfWeekToString(DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday:
                    return StringResources.InfoMon;
                case DayOfWeek.Tuesday:
                    return StringResources.InfoTue;
                case DayOfWeek.Wednesday:
                    return StringResources.InfoWed;
                case DayOfWeek.Thursday:
                    return StringResources.InfoThu;
                case DayOfWeek.Friday:
                    return StringResources.InfoFri;
                case DayOfWeek.Saturday:
                    return StringResources.InfoSat;
                case DayOfWeek.Sunday:
                    return StringResources.InfoSun;
                default:
                    return string.Empty;
            }
        }

        public void MarkForDeleting()
        {
            _deletingFlag = true;
        }

        private void Notify(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }

    internal class Schedule : ObservableCollection<ScheduleTask>
    {
        public void MarkItemsForDeleting()
        {
            foreach (ScheduleTask sst in this)
            {
                sst.MarkForDeleting();
            }
        }

        public void DeleteNonExistentTasks()
        {
            // The doomed rows are collected first, because removing items from an
            // ObservableCollection while a foreach runs over it throws InvalidOperationException.
            List<ScheduleTask> nonExId = new List<ScheduleTask>();

            foreach (ScheduleTask sst in this)
            {
                if (sst.DeletingFlag)
                {
                    nonExId.Add(sst);
                }
            }

            foreach (ScheduleTask sst in nonExId)
            {
                this.Remove(sst);
            }
        }
    }
}
