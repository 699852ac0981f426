/*
 * Wraps the run-time title regions that show one named element in each view mode, and drives their
 * tasks. A region's Design "Type" value marks the element as a timer. A timer element treats its
 * Task as the name of a project timer and loads that timer's task, while any other element loads
 * its own Task text. Each call picks the region for one ViewMode by casting the mode to an array
 * index, does nothing when that slot is empty, and aborts the region before loading or starting
 * it. COM errors are written to the trace and not rethrown.
 */
using System;

using SLTMTitleRunTime;
using SLTMTitleCommon;
using System.Xml;
using LordeVan.Timers;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace LordeVan
{
    internal abstract class TitleElement
    {
        /// <summary>
        /// One run-time region per view mode, indexed by the integer value of ViewMode; a slot may
        /// be null.
        /// </summary>
        private TitleRegionRunTime[] _titleElements;

        public TitleElement(TitleRegionRunTime[] titleElements)
        {
            _titleElements = titleElements;

            // Name and the timer flag come from the first non-null region; the loop breaks there,
            // so later regions are not read.
            foreach (TitleRegionRunTime titleElement in _titleElements)
            {
                if (titleElement == null)
                    continue;
                Name = titleElement.Name;
                string type = (string)titleElement.Design["Type"];
                // Either of the two accepted Type strings marks a timer; any other value leaves
                // IsTimer false.
                IsTimer = type == "Timer" || type == "Таймер";
                if (IsTimer)
                    TimerName = Name;
                break;
            }
        }

        public TitleElement(XmlNode xmlElement)
        {
            Name = XmlHelper.GetAttributeByName(xmlElement, "Name").Value;
            // Two empty slots that are filled later through the indexer; only Name is restored
            // from XML.
            _titleElements = new TitleRegionRunTime[2];
        }

        public string Name
        {
            get;
            private set;
        }

        public bool IsTimer
        {
            get;
            set;
        }

        public string TimerName
        {
            get;
            set;
        }

        public abstract string Task
        {
            get;
        }

        public abstract bool IsTaskSet
        {
            get;
        }

        public TitleRegionRunTime this[ViewMode mode]
        {
            get
            {
                return _titleElements[(int)mode];
            }
            // Assigning a region also refreshes Name and the timer flag from it, as the
            // region-array constructor does; assigning null only clears the slot and keeps both.
            set
            {
                _titleElements[(int)mode] = value;
                if (value != null)
                {
                    Name = value.Name;
                    string type = (string)value.Design["Type"];
                    IsTimer = type == "Timer" || type == "Таймер";
                    if (IsTimer)
                        TimerName = Name;
                }
            }
        }

        public bool LoadTask(ViewMode mode)
        {
            if (IsTimer)
            {
                // For a timer element, Task holds the timer's name rather than a script, so it
                // becomes the key into the project's timers.
                TimerName = Task;
                // Fallback task, used when no timer with that name is found.
                string task = "pause 0";
                if (!string.IsNullOrEmpty(TimerName))
                {
                    SLTimer timer = MainForm.Project._Timers[TimerName];
                    if (timer != null)
                    {
                        task = timer.Task;
                    }

                    if (_titleElements[(int)mode] != null)
                    {
                        try
                        {
                            _titleElements[(int)mode].Abort(0);
                            _titleElements[(int)mode].LoadTask(task);
                        }
                        catch (COMException exception)
                        {
                            Trace.WriteLine("LoadTask - " + exception.Message);
                        }
                    }
                }
            }
            else if (IsTaskSet)
            {
                if (_titleElements[(int)mode] != null)
                {
                    string task = "";
                    // A null, empty or single-space Task sends an empty task, so the region does
                    // not keep its previous one after the abort.
                    if (!string.IsNullOrEmpty(Task) && Task != " ")
                        task = Task;

                    try
                    {
                        _titleElements[(int)mode].Abort(0);
                        _titleElements[(int)mode].LoadTask(task);
                    }
                    catch (COMException exception)
                    {
                        Trace.WriteLine("TitleElement.LoadTask: " + exception.Message);
                    }
                }
            }

            // Returns true on every path that does not throw; caught COM failures are only traced.
            return true;
        }

        public void Start(ViewMode mode)
        {
            if (_titleElements[(int)mode] != null)
            {
                try
                {
                    // Aborting first makes Start act as a restart when the region is already
                    // running.
                    _titleElements[(int)mode].Abort(0);
                    _titleElements[(int)mode].Start(0, 0);
                }
                catch (COMException exception)
                {
                    Trace.WriteLine("LoadTask - " + exception.Message);
                }
            }
        }

        public void Abort(ViewMode mode)
        {
            if (_titleElements[(int)mode] != null)
            {
                try
                {
                    _titleElements[(int)mode].Abort(0);
                }
                catch (COMException exception)
                {
                    Trace.WriteLine("LoadTask - " + exception.Message);
                }
            }
        }

        public void UpdateTimer(DateTime sysTime, double startTime, ViewMode mode)
        {
            // Reloads the region with the current task of the timer named by TimerName, so a
            // change to that timer's task reaches the screen.
            SLTimer timer = MainForm.Project._Timers[TimerName];
            if (timer != null)
            {
                if (_titleElements[(int)mode] != null)
                {
                    try
                    {
                        _titleElements[(int)mode].Abort(0);
                        _titleElements[(int)mode].LoadTask(timer.Task);
                    }
                    catch (COMException exception)
                    {
                        Trace.WriteLine("LoadTask - " + exception.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a TitleElement node holding only Name; overrides can add to the returned node.
        /// </summary>
        public virtual XmlNode Save(XmlNode xmlObject, string baseDirectory)
        {
            XmlNode xmlElement = xmlObject.AppendChild(xmlObject.OwnerDocument.CreateElement("TitleElement"));
            XmlHelper.AppendAttribute(xmlElement, "Name", Name);
            return xmlElement;
        }
    }
}
