/*
 * Binds one named title object to a run-time TitleObject per view mode and places it on a timeline
 * through a start event and a stop event. StartEvent hangs off the global start event. StopEvent
 * hangs off StartEvent for an object that is not looped and off the global start for a looped one,
 * so IsLooped is read from where StopEvent is attached. A caller binds the run-time objects with
 * UpdateTitleObject, then calls LoadTask, which resets event times and loads either one task for
 * the whole object or each element's task. It then calls Start, which refuses to play unless the
 * load succeeded and the event times are consistent. Stop either schedules the end of a looped
 * object at its stop time or aborts it at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SLTMTitleRunTime;
using SLTMTitleCommon;
using System.Xml;
using System.Diagnostics;

namespace LordeVan
{
    internal abstract class TitleObjectWrapper
    {
        /// <summary>
        /// One run-time object per view mode, indexed by the integer value of ViewMode; wrappers
        /// loaded from XML start with null slots.
        /// </summary>
        private TitleObject[] _titleObjects;
        /// <summary>
        /// Set by LoadTask; Start refuses to play while it is false.
        /// </summary>
        private bool _bTaskLoaded;
        /// <summary>
        /// An endless object has no stop time: Start skips the stop-time checks, and the timed Stop
        /// leaves it playing.
        /// </summary>
        private bool _isEndless;
        /// <summary>
        /// Volatile, so a read on another thread sees the latest write; it stays true until a Start
        /// succeeds.
        /// </summary>
        private volatile bool _isStopped = true;
        protected string _Task;

        /// <summary>
        /// Copies the given array, so later changes to the caller's array do not reach the wrapper;
        /// instance 0 supplies the name and the loop flag for all instances.
        /// </summary>
        public TitleObjectWrapper(TimelineEvent globalStartEvent, TitleObject[] titleObjects)
        {
            Name = titleObjects[0].Name;
            GlobalStartEvent = globalStartEvent;
            InstancesCount = titleObjects.Length;
            _titleObjects = new TitleObject[titleObjects.Length];
            titleObjects.CopyTo(_titleObjects, 0);

            double currTime, restTime, allDuration;
            bool looped;
            _titleObjects[0].GetPlayInfo(out currTime, out restTime, out allDuration, out looped);
            StartEvent = new TimelineEvent(this, GlobalStartEvent);
            // A looped object gets its StopEvent under the global start event, which makes
            // IsLooped true.
            if (looped)
                StopEvent = new TimelineEvent(this, GlobalStartEvent);
            else
                StopEvent = new TimelineEvent(this, StartEvent);
        }

        public TitleObjectWrapper(TimelineEvent globalStartEvent, int instancesCount, XmlNode xmlObject)
        {
            Name = XmlHelper.GetAttributeByName(xmlObject, "Name").Value;
            XmlAttribute endlessAttr = XmlHelper.GetAttributeByName(xmlObject, "Endless");
            _isEndless = endlessAttr != null && endlessAttr.Value == "1";
            GlobalStartEvent = globalStartEvent;
            InstancesCount = instancesCount;
            _titleObjects = new TitleObject[InstancesCount];
            for (int i = 0; i < InstancesCount; i++)
            {
                _titleObjects[i] = null;
            }
            // Both events start under the global start event, so IsLooped reads true until
            // UpdateTitleObject compares it with the run-time loop flag and moves StopEvent if
            // needed.
            StartEvent = new TimelineEvent(this, GlobalStartEvent);
            StopEvent = new TimelineEvent(this, GlobalStartEvent);
        }

        public string Name
        {
            get;
            private set;
        }

        public bool HasComplexTask
        {
            get;
            set;
        }

        public virtual string Task
        {
            set
            {
                _Task = value;
            }
            get
            {
                return _Task;
            }
        }

        public int InstancesCount
        {
            get;
            private set;
        }

        public TimelineEvent GlobalStartEvent
        {
            get;
            private set;
        }

        public TimelineEvent StartEvent
        {
            get;
            private set;
        }

        public TimelineEvent StopEvent
        {
            get;
            private set;
        }

        /// <summary>
        /// True when StopEvent is attached to anything other than this object's own StartEvent.
        /// </summary>
        public bool IsLooped
        {
            get
            {
                return StartEvent != StopEvent.ParentEvent;
            }
        }

        public bool IsEndless
        {
            get
            {
                return _isEndless;
            }
            // Turning endless on detaches every event chained to this object's stop event, since
            // there is no stop time for them to follow.
            set
            {
                _isEndless = value;
                if (_isEndless)
                {
                    StopEvent.RemoveAllChilds();
                }
            }
        }

        public TitleObject this[ViewMode mode]
        {
            get
            {
                return _titleObjects[(int)mode];
            }
        }

        /// <summary>
        /// Returns false with every output zeroed when the mode's slot is empty; otherwise passes
        /// through the run-time object's values.
        /// </summary>
        public bool GetPlayInfo(ViewMode mode, out double currTime,
            out double restTime, out double allDuration, out bool looped)
        {
            currTime = 0;
            restTime = 0;
            allDuration = 0;
            looped = false;
            if (_titleObjects[(int)mode] == null)
                return false;

            _titleObjects[(int)mode].GetPlayInfo(out currTime, out restTime, out allDuration, out looped);
            return true;
        }

        /// <summary>
        /// Binds the mode's slot to the first object in the manager whose name matches and returns
        /// true; returns false and leaves the slot unchanged when none matches. Each entry is cast
        /// to TitleObject, so an entry of another type throws.
        /// </summary>
        public virtual bool UpdateTitleObject(TitleProjectMgr titleProjectMgr, ViewMode mode)
        {
            foreach (TitleObjectBase title in titleProjectMgr)
            {
                TitleObject titleObject = (TitleObject)title;
                if (titleObject.Name == Name)
                {
                    _titleObjects[(int)mode] = titleObject;
                    double currTime, restTime, allDuration;
                    bool loped;
                    _titleObjects[(int)mode].GetPlayInfo(out currTime, out restTime, out allDuration, out loped);
                    // Keeps the timeline in step with the run-time loop flag. Example: a wrapper
                    // loaded from XML reads IsLooped true; if the bound object is not looped,
                    // StopEvent moves from its parent to StartEvent. The reverse move happens when
                    // a wrapper that is not looped finds a looped object.
                    if (IsLooped && !loped)
                    {
                        StopEvent.ParentEvent.RemoveChild(StopEvent);
                        StartEvent.AddChild(StopEvent);
                    }
                    else if (!IsLooped && loped)
                    {
                        StartEvent.RemoveChild(StopEvent);
                        GlobalStartEvent.AddChild(StopEvent);
                    }
                    return true;
                }
            }
            return false;
        }

        public bool LoadTask(ViewMode mode)
        {
            // Event times for this mode are reset on every load, including loads that fail below.
            StartEvent.ResetTime(mode);
            StopEvent.ResetTime(mode);

            // A complex task is one script for the whole object; otherwise each element loads its
            // own task.
            if (HasComplexTask)
            {
                // With no task set, an object whose status is neither Complete nor Empty is
                // aborted, and the load still counts as successful.
                if (IsTaskSet == false)
                {
					if (_titleObjects[(int)mode].Status != SLTMRunTimeStatus.SLTMStatusComplete &&
					    _titleObjects[(int) mode].Status != SLTMRunTimeStatus.SLTMStatusEmpty)
						_titleObjects[(int)mode].Abort(0);
				}
                else if (Task == null)
                {
                    _bTaskLoaded = false;
                    return false;
                }
				else
                {
                    try
                    {
                        _titleObjects[(int) mode].LoadTask(Task);
                    }
                    catch (Exception exception)
                    {
                        Trace.WriteLine(string.Format("TitleObjectWrapper.LoadTask({0}): {1}", Task, exception.Message));
                        _bTaskLoaded = false;
                        return false;
                    }
                }
            }
            else
            {
				// Aborts only when the status is neither Complete nor Empty, then loads every
				// TitleElement from the subclass's enumerator; an element that throws is traced
				// and skipped.
				if(_titleObjects[(int)mode].Status != SLTMRunTimeStatus.SLTMStatusComplete &&
					_titleObjects[(int)mode].Status != SLTMRunTimeStatus.SLTMStatusEmpty)
					_titleObjects[(int)mode].Abort(0);

                IEnumerator enumerator = GetElementsEnumerator();
                enumerator.Reset();

                while (enumerator.MoveNext())
                {
                    TitleElement titleElement = enumerator.Current as TitleElement;
                    if (titleElement != null)
                    {
                        try
                        {
                            if (titleElement.LoadTask(mode) == false)
                            {
                                _bTaskLoaded = false;
                                return false;
                            }
                        }
                        catch (Exception exception)
                        {
                            Trace.WriteLine("TitleObjectWrapper.LoadTask2: " + exception.Message);
                        }
                    }
                }
            }
            _bTaskLoaded = true;
            return true;
        }

        public abstract IEnumerator GetElementsEnumerator();
        public abstract bool IsTaskSet
        {
            get;
        }

        /// <summary>
        /// baseTime and sysTime are shifted by this object's start time. Example: baseTime 100 and
        /// a start time of 2 give Start(102, 0) on the run-time object.
        /// </summary>
        public bool Start(DateTime sysTime, double baseTime, ViewMode mode)
        {
            try
            {
                _isStopped = true;
                baseTime += StartEvent.GetTime(mode);
                sysTime = sysTime.AddSeconds(StartEvent.GetTime(mode));

                IEnumerator enumerator = GetElementsEnumerator();
                enumerator.Reset();

                while (enumerator.MoveNext())
                {
                    TitleElement titleElement = enumerator.Current as TitleElement;
                    if (titleElement != null)
                    {
                        // Timer elements are refreshed with their timer's current task before the
                        // checks below, so this happens even when Start then returns false.
                        titleElement.UpdateTimer(sysTime, baseTime, mode);
                    }
                }

                // Refuses to play when LoadTask failed or the start time is not calculated. A
                // non-endless object is also refused when its stop time is not calculated or does
                // not come after the start; start 5 and stop 5 return false.
                if ((_bTaskLoaded == false) || (StartEvent.IsTimeCalculated(mode) == false) ||
                    (_isEndless == false && (StopEvent.IsTimeCalculated(mode) == false ||
                    StartEvent.GetTime(mode) >= StopEvent.GetTime(mode))))
                    return false;

                // Aborting before Start makes a second Start restart the object.
                _titleObjects[(int)mode].Abort(0);
                _titleObjects[(int)mode].Start(baseTime, 0);
                enumerator.Reset();

                // After the start, each timer element whose timer is missing, or is not started
                // and set to hide on stop, is aborted so it does not show.
                while (enumerator.MoveNext())
                {
                    TitleElement titleElement = enumerator.Current as TitleElement;
                    if (titleElement != null && titleElement.IsTimer)
                    {
                        LordeVan.Timers.SLTimer timer = MainForm.Project._Timers[titleElement.TimerName];
                        if (timer != null)
                        {
                            if (!timer.Started && timer.HideOnStop)
                                titleElement.Abort(mode);
                        }
                        else
                            titleElement.Abort(mode);
                    }
                }
                _isStopped = false;
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("TitleObjectWrapper.Start: " + exception.Message);
            }
            return false;
        }

        /// <summary>
        /// Schedules a stop at baseTime plus the stop time; baseTime 100 and a stop time of 5 give
        /// Stop(105, 0). Returns true without acting when the object is already stopped, not
        /// looped, endless, or its times are missing or out of order. Returns false when the object
        /// is not playing.
        /// </summary>
        public bool Stop(double baseTime, ViewMode mode)
        {
            try
            {
                if ((_isStopped == true) || IsLooped == false || _isEndless == true ||
                    StartEvent.IsTimeCalculated(mode) == false || StopEvent.IsTimeCalculated(mode) == false ||
                    StartEvent.GetTime(mode) >= StopEvent.GetTime(mode))
                    return true;

                if (_titleObjects[(int)mode].Status != SLTMRunTimeStatus.SLTMStatusPlay)
                    return false;

                _titleObjects[(int)mode].Stop(baseTime + StopEvent.GetTime(mode), 0);
                _isStopped = true;
                return true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("TitleObjectWrapper.Stop: " + exception.Message);
            }
            return false;
        }

        /// <summary>
        /// Aborts at once unless the status is Complete or Empty, and marks the wrapper stopped
        /// either way.
        /// </summary>
        public void Stop(ViewMode mode)
        {
            try
            {
                if (_titleObjects[(int)mode].Status != SLTMRunTimeStatus.SLTMStatusComplete &&
                    _titleObjects[(int)mode].Status != SLTMRunTimeStatus.SLTMStatusEmpty)
                    _titleObjects[(int) mode].Abort(0);
                _isStopped = true;
            }
            catch (Exception exception)
            {
                Trace.WriteLine("TitleObjectWrapper.Stop: " + exception.Message);
            }
        }

        /// <summary>
        /// An empty slot counts as stopped; otherwise only the Complete and Empty statuses do.
        /// </summary>
        public bool IsStopped(ViewMode mode)
        {
            if (_titleObjects[(int)mode] == null)
                return true;
            return _titleObjects[(int) mode].Status == SLTMRunTimeStatus.SLTMStatusComplete ||
                _titleObjects[(int)mode].Status == SLTMRunTimeStatus.SLTMStatusEmpty;
        }

        /// <summary>
        /// Only Complete counts here; an Empty status returns false.
        /// </summary>
        public bool IsLoadTaskComplete(ViewMode mode)
        {
            return _titleObjects[(int) mode].Status == SLTMRunTimeStatus.SLTMStatusComplete;
        }

        /// <summary>
        /// Writes Endless as "1" or "0", the form the XML constructor reads back.
        /// </summary>
        public virtual XmlNode Save(XmlNode xmlParent, string baseDirectory)
        {
            XmlNode xmlObject = xmlParent.AppendChild(xmlParent.OwnerDocument.CreateElement("TitleObject"));
            XmlHelper.AppendAttribute(xmlObject, "Name", Name);
            XmlHelper.AppendAttribute(xmlObject, "Endless", _isEndless ? "1" : "0");  
            return xmlObject;
        }
    }
}
