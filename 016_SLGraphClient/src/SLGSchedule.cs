/*
 * Keeps a client-side list of schedule entries in step with a scheduler reached through
 * SLGScheduler.ProcessRequest. Each request-sending method clears _errorInfo and builds an XML
 * document whose Request root carries an attribute naming the operation. It sends that document
 * with the fixed _xmlObjString and changes _tasks to match only after the call succeeds. Update
 * replaces the whole list from the server's ListTasks reply, while the add, modify and remove
 * methods patch single entries, so the list stays empty until Update or an add succeeds. Results
 * are HRESULT-style ints: exceptions inside those methods are swallowed and become E_FAIL, and
 * GetLastErrorInfo reports what ProcessRequest recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Xml.Serialization;
using System.Xml;
using System.Globalization;

namespace SLGraphClient
{
    /// <summary>
    /// The fixed Guid and ProgId give COM clients a stable identity for this class.
    /// ClassInterfaceType.None means no class interface is generated, so COM callers reach it only
    /// through the interfaces it implements.
    /// </summary>
    [Guid("DDFCCD27-57F9-4f94-9F3D-92C41D5925C0"),
     ClassInterface(ClassInterfaceType.None),
     ProgId("SLGraphClient.SLGSchedule")]
    public class SLGSchedule : ISLGSchedule, ISLGSupportErrorInfo, ISLGSchedule2
    {
        /// <summary>
        /// Shared transport: every request goes through its ProcessRequest, and error descriptions
        /// come from its GetErrorString.
        /// </summary>
        SLGScheduler _scheduler;

        /// <summary>
        /// Local mirror of the server's schedule entries. It is changed only after the matching
        /// server request succeeds, except in RemoveAllTasks, which edits it without contacting the
        /// server.
        /// </summary>
        List<SLGScheduleTask> _tasks = new List<SLGScheduleTask>();

        /// <summary>
        /// Serialized document holding just an empty Schedule element. It is built once in the
        /// constructor and passed unchanged as the first argument of every ProcessRequest call.
        /// </summary>
        string _xmlObjString;

        /// <summary>
        /// Receives error details from ProcessRequest. It is cleared at the start of each
        /// request-sending method, so details from an earlier call are not reported for a later
        /// one.
        /// </summary>
        ErrorInfo _errorInfo = new ErrorInfo();

        /// <summary>
        /// Internal, so only code in this assembly creates schedules, each bound to one scheduler.
        /// The task list starts empty and stays so until Update or an add call fills it.
        /// </summary>
        internal SLGSchedule(SLGScheduler scheduler)
        {
            _scheduler = scheduler;

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Schedule));

            _xmlObjString = XmlHelper.WriteToString(xmlDoc);
        }

        /// <summary>
        /// Returns an enumerator over the live list, not a snapshot. A later successful Update, add
        /// or remove changes _tasks, and a List&lt;T&gt; enumerator then throws
        /// InvalidOperationException on its next MoveNext.
        /// </summary>
        public IEnumerator<SLGScheduleTask> GetTaskEnumerator()
        {
            return _tasks.GetEnumerator();
        }

        /// <summary>
        /// Rebuilds _tasks from the server's ListTasks reply and returns S_OK. It returns E_FAIL if
        /// the request fails, the reply lacks a Result element, or parsing throws.
        /// </summary>
        public int Update()
        {
            try
            {
                _errorInfo.Clear();

                XmlDocument xmlDoc = new XmlDocument();
                XmlHelper.AppendAttribute(xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request)), XmlTags.Request, XmlTags.ListTasks);
                string resultXml = "";
                string requestXml = XmlHelper.WriteToString(xmlDoc);

                // A failed request returns before the list is cleared, so the previous entries are
                // kept intact.
                if (!_scheduler.ProcessRequest(_xmlObjString, requestXml, out resultXml, _errorInfo))
                {
                    return HR.E_FAIL;
                }

                // From here on the old list is gone: a reply without Result, or an exception while
                // parsing, leaves _tasks empty or only partly refilled.
                _tasks.Clear();

                xmlDoc.LoadXml(resultXml);
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                {
                    return HR.E_FAIL;
                }

                foreach (XmlNode taskNode in resultNode.ChildNodes)
                {
                    // Only Task elements are read, with the name compared case-insensitively;
                    // text, comments and other elements under Result are ignored.
                    if (taskNode.NodeType == XmlNodeType.Element && String.Compare(taskNode.Name, XmlTags.Task, true) == 0)
                    {
                        XmlAttribute idAttr = XmlHelper.GetAttributeByName(taskNode, XmlTags.Id);
                        XmlAttribute taskAttr = XmlHelper.GetAttributeByName(taskNode, XmlTags.Task);
                        XmlAttribute stateAttr = XmlHelper.GetAttributeByName(taskNode, XmlTags.State);

                        SLGTask task;

                        // An entry is kept only if it has both an Id and a Task attribute and the
                        // scheduler resolves the task name to an SLGTask (GetTask returning 0).
                        // Anything else is dropped silently without failing the update.
                        if (idAttr != null && taskAttr != null && _scheduler.GetTask(taskAttr.Value, out task) == 0)
                        {
                            // State defaults to Error: any value other than Running or Stopped,
                            // compared case-insensitively, ends up as Error.
                            SLGTaskState state = SLGTaskState.Error;
                            if (String.Compare(stateAttr.Value, XmlTags.Running, true) == 0)
                            {
                                state = SLGTaskState.Running;
                            }
                            else if (String.Compare(stateAttr.Value, XmlTags.Stopped, true) == 0)
                            {
                                state = SLGTaskState.Stopped;
                            }

                            XmlAttribute startTimeAttr = XmlHelper.GetAttributeByName(taskNode, XmlTags.StartTime);
                            // Times travel as the Int64 produced by DateTime.ToBinary, which the
                            // add and modify methods write. A missing attribute stands for
                            // DateTime.MinValue, matching how those methods omit unset times.
                            DateTime startTime = DateTime.MinValue;

                            if (startTimeAttr != null)
                            {
                                // Text that is not a valid Int64 makes Convert.ToInt64 throw, and
                                // the whole update then returns E_FAIL.
                                startTime = DateTime.FromBinary(Convert.ToInt64(startTimeAttr.Value));
                            }

                            XmlAttribute stopTimeAttr = XmlHelper.GetAttributeByName(taskNode, XmlTags.StopTime);
                            DateTime stopTime = DateTime.MinValue;

                            if (stopTimeAttr != null)
                            {
                                stopTime = DateTime.FromBinary(Convert.ToInt64(stopTimeAttr.Value));
                            }

                            XmlAttribute dailyAttr = XmlHelper.GetAttributeByName(taskNode, XmlTags.Daily);

                            bool bDaily = false;
                            // Only the exact string "1" means daily; "0", any other text or a
                            // missing attribute gives false.
                            if (dailyAttr != null && dailyAttr.Value == "1")
                            {
                                bDaily = true;
                            }

                            // Top-level times and the daily flag go into the constructor; the
                            // per-day descriptors below are added to the same entry through
                            // SetTime.
                            SLGScheduleTask scheduleTask = new SLGScheduleTask(idAttr.Value, task, state, startTime, stopTime, bDaily);

                            // Each TaskTimeDesc child contributes one day with its own start and
                            // stop, as written by AddTask2 and ModifyTask2. The name is compared
                            // case-sensitively here, unlike the Task check above.
                            foreach (XmlNode timeDescNode in taskNode.ChildNodes)
                            {
                                if (timeDescNode.NodeType == XmlNodeType.Element && timeDescNode.Name == XmlTags.TaskTimeDesc)
                                {
                                    // The top-level variables are reused, but each descriptor
                                    // resets them, so values never carry over from the task
                                    // element or a previous descriptor.
                                    startTimeAttr = XmlHelper.GetAttributeByName(timeDescNode, XmlTags.StartTime);
                                    startTime = DateTime.MinValue;
                                    if (startTimeAttr != null)
                                    {
                                        // Parsed with the invariant culture, matching the
                                        // invariant formatting AddTask2 and ModifyTask2 use when
                                        // writing these values.
                                        startTime = DateTime.FromBinary(Convert.ToInt64(startTimeAttr.Value, CultureInfo.InvariantCulture));
                                    }

                                    stopTimeAttr = XmlHelper.GetAttributeByName(timeDescNode, XmlTags.StopTime);
                                    stopTime = DateTime.MinValue;
                                    if (stopTimeAttr != null)
                                    {
                                        stopTime = DateTime.FromBinary(Convert.ToInt64(stopTimeAttr.Value, CultureInfo.InvariantCulture));
                                    }

                                    dailyAttr = XmlHelper.GetAttributeByName(timeDescNode, XmlTags.DayOfWeek);
                                    // Monday is the fallback: a missing DayOfWeek attribute, or a
                                    // value matching none of the seven tags (compared
                                    // case-sensitively), is treated as Monday.
                                    DayOfWeek dayOfWeek = DayOfWeek.Monday;
                                    if (dailyAttr != null)
                                    {
                                        if (dailyAttr.Value == XmlTags.Monday)
                                        {
                                            dayOfWeek = DayOfWeek.Monday;
                                        }
                                        else if (dailyAttr.Value == XmlTags.Tuesday)
                                        {
                                            dayOfWeek = DayOfWeek.Tuesday;
                                        }
                                        else if (dailyAttr.Value == XmlTags.Wednesday)
                                        {
                                            dayOfWeek = DayOfWeek.Wednesday;
                                        }
                                        else if (dailyAttr.Value == XmlTags.Thursday)
                                        {
                                            dayOfWeek = DayOfWeek.Thursday;
                                        }
                                        else if (dailyAttr.Value == XmlTags.Friday)
                                        {
                                            dayOfWeek = DayOfWeek.Friday;
                                        }
                                        else if (dailyAttr.Value == XmlTags.Saturday)
                                        {
                                            dayOfWeek = DayOfWeek.Saturday;
                                        }
                                        else if (dailyAttr.Value == XmlTags.Sunday)
                                        {
                                            dayOfWeek = DayOfWeek.Sunday;
                                        }
                                    }

                                    scheduleTask.SetTime(dayOfWeek, startTime, stopTime);
                                }
                            }

                            _tasks.Add(scheduleTask);
                        }
                    }
                }

                return HR.S_OK;
            }
            catch
            {

            }

            // Reached only after an exception. Every exception, including malformed XML or bad
            // numbers, is reported as E_FAIL, and this method adds nothing to _errorInfo.
            return HR.E_FAIL;
        }

        /// <summary>
        /// COM-facing variant: hands out a non-generic enumerator over the same live list, with the
        /// same invalidation rule as the generic overload, and always returns S_OK.
        /// </summary>
        public int GetTaskEnumerator(out System.Collections.IEnumerator tasksEnum)
        {
            tasksEnum = _tasks.GetEnumerator();
            return HR.S_OK;
        }

        /// <summary>
        /// Registers a task by name with the server and, on success, appends a new entry built from
        /// the Id the server returns. The entry starts Stopped and holds the times and flag exactly
        /// as passed in.
        /// </summary>
        public int AddTask(SLGTask task, DateTime startTime, DateTime stopTime, bool bDaily, out SLGScheduleTask scheduleTask)
        {
            scheduleTask = null;

            try
            {
                _errorInfo.Clear();

                // A null task fails before any request is built, so nothing reaches the server.
                if (task == null)
                {
                    return HR.E_FAIL;
                }

                XmlDocument xmlDoc = new XmlDocument();

                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.AddTask);
                
                XmlNode taskNode = requestNode.AppendChild(xmlDoc.CreateElement(XmlTags.Task));
                XmlHelper.AppendAttribute(taskNode, XmlTags.Task, task.Name);

                // DateTime.MinValue means no time: the attribute is left out, and Update reads a
                // missing attribute back as MinValue. For example, a set startTime with stopTime
                // at MinValue gives a Task element with only StartTime and Daily.
                if (startTime != DateTime.MinValue)
                {
                    // ToBinary packs the ticks and the DateTimeKind into one Int64, so FromBinary
                    // in Update can restore the same value.
                    XmlHelper.AppendAttribute(taskNode, XmlTags.StartTime, startTime.ToBinary().ToString());
                }

                if (stopTime != DateTime.MinValue)
                {
                    XmlHelper.AppendAttribute(taskNode, XmlTags.StopTime, stopTime.ToBinary().ToString());
                }

                // Daily is always written, as "1" or "0", which Update maps back to true or false.
                if (bDaily)
                {
                    XmlHelper.AppendAttribute(taskNode, XmlTags.Daily, "1");
                }
                else
                {
                    XmlHelper.AppendAttribute(taskNode, XmlTags.Daily, "0");
                }

                string resultXml = "";
                string requestXml = XmlHelper.WriteToString(xmlDoc);

                if (!_scheduler.ProcessRequest(_xmlObjString, requestXml, out resultXml, _errorInfo))
                {
                    return HR.E_FAIL;
                }

                // The reply is loaded into the same document, replacing the request nodes. It must
                // contain Result with a Task child carrying an Id, or the call fails with nothing
                // added locally.
                xmlDoc.LoadXml(resultXml);
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                {
                    return HR.E_FAIL;
                }

                XmlNode taskResultNode = XmlHelper.GetFirtsElementByName(resultNode.ChildNodes, XmlTags.Task);
                if (taskResultNode == null)
                {
                    return HR.E_FAIL;
                }

                XmlAttribute idAttribute = XmlHelper.GetAttributeByName(taskResultNode, XmlTags.Id);
                if (idAttribute == null)
                {
                    return HR.E_FAIL;
                }

                // The server's Id is what RemoveTask and ModifyTask later send to address this
                // entry.
                scheduleTask = new SLGScheduleTask(idAttribute.Value, task, SLGTaskState.Stopped, startTime, stopTime, bDaily);
                _tasks.Add(scheduleTask);

                return HR.S_OK;
            }
            catch
            {

            }

            return HR.E_FAIL;
        }

        /// <summary>
        /// Removes one entry on the server by its Id, then from the local list. The entry must
        /// already be in _tasks, as checked by List.Contains with Equals; otherwise E_FAIL is
        /// returned without a request.
        /// </summary>
        public int RemoveTask(SLGScheduleTask task)
        {
            try
            {
                _errorInfo.Clear();

                if (task == null || !_tasks.Contains(task))
                {
                    return HR.E_FAIL;
                }

                XmlDocument xmlDoc = new XmlDocument();
                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.RemoveTask);

                XmlNode taskNode = requestNode.AppendChild(xmlDoc.CreateElement(XmlTags.Task));
                XmlHelper.AppendAttribute(taskNode, XmlTags.Id, task.Id);

                string resultXml = "";
                string requestXml = XmlHelper.WriteToString(xmlDoc);

                // The reply content is not examined here: only ProcessRequest's boolean decides
                // success, and the local entry is removed only after it returns true.
                if (!_scheduler.ProcessRequest(_xmlObjString, requestXml, out resultXml, _errorInfo))
                {
                    return HR.E_FAIL;
                }

                _tasks.Remove(task);

                return HR.S_OK;
            }
            catch
            {

            }

            return HR.E_FAIL;
        }

        /// <summary>
        /// Sends new times and a daily flag for an existing entry, addressed by its Id, and on
        /// success updates the entry in place with SetTime. Unlike RemoveTask, it does not check
        /// that the entry is in _tasks.
        /// </summary>
        public int ModifyTask(SLGScheduleTask task, System.DateTime startTime, System.DateTime stopTime, bool bDaily)
        {
            try
            {
                _errorInfo.Clear();

                if (task == null)
                {
                    return HR.E_FAIL;
                }

                XmlDocument xmlDoc = new XmlDocument();

                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.ModifyTask);
                
                XmlNode taskNode = requestNode.AppendChild(xmlDoc.CreateElement(XmlTags.Task));
                XmlHelper.AppendAttribute(taskNode, XmlTags.Id, task.Id);

                // Same rule as AddTask: passing MinValue sends no attribute for that time, and the
                // local entry then receives MinValue as well.
                if (startTime != DateTime.MinValue)
                {
                    XmlHelper.AppendAttribute(taskNode, XmlTags.StartTime, startTime.ToBinary().ToString());
                }

                if (stopTime != DateTime.MinValue)
                {
                    XmlHelper.AppendAttribute(taskNode, XmlTags.StopTime, stopTime.ToBinary().ToString());
                }

                if (bDaily)
                {
                    XmlHelper.AppendAttribute(taskNode, XmlTags.Daily, "1");
                }
                else
                {
                    XmlHelper.AppendAttribute(taskNode, XmlTags.Daily, "0");
                }

                string resultXml = "";
                string requestXml = XmlHelper.WriteToString(xmlDoc);

                if (!_scheduler.ProcessRequest(_xmlObjString, requestXml, out resultXml, _errorInfo))
                {
                    return HR.E_FAIL;
                }

                // Local values change only after the server accepts, so on failure the entry keeps
                // its old times.
                task.SetTime(startTime, stopTime, bDaily);

                return HR.S_OK;
            }
            catch
            {

            }

            return HR.E_FAIL;
        }

        /// <summary>
        /// Weekly variant of AddTask: the three lists are parallel, and each index i becomes one
        /// TaskTimeDesc element with a day, a start and a stop. For example, days [Monday, Friday]
        /// with starts [s0, s1] and stops [t0, t1] sends two descriptors, Monday s0..t0 and Friday
        /// s1..t1.
        /// </summary>
        public int AddTask2(SLGTask task, List<DayOfWeek> dayOfWeeks, List<DateTime> startTimes, List<DateTime> stopTimes, out SLGScheduleTask scheduleTask)
        {
            scheduleTask = null;

            try
            {
                _errorInfo.Clear();

                if (task == null)
                {
                    return HR.E_FAIL;
                }

                // The lists must have equal length. A null list throws here, which the catch turns
                // into E_FAIL; empty lists pass and send a task with no descriptors.
                if (dayOfWeeks.Count != startTimes.Count || startTimes.Count != stopTimes.Count)
                {
                    return HR.E_FAIL;
                }

                XmlDocument xmlDoc = new XmlDocument();

                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.AddTask);

                XmlNode taskNode = requestNode.AppendChild(xmlDoc.CreateElement(XmlTags.Task));
                XmlHelper.AppendAttribute(taskNode, XmlTags.Task, task.Name);

                for (int i = 0; i < dayOfWeeks.Count; i++)
                {
                    XmlNode taskDescNode = taskNode.AppendChild(xmlDoc.CreateElement(XmlTags.TaskTimeDesc));

                    // Unset times are omitted per descriptor, as in AddTask, and written with the
                    // invariant culture that Update uses to read them back.
                    if (startTimes[i] != DateTime.MinValue)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.StartTime, startTimes[i].ToBinary().ToString(CultureInfo.InvariantCulture));
                    }

                    if (stopTimes[i] != DateTime.MinValue)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.StopTime, stopTimes[i].ToBinary().ToString(CultureInfo.InvariantCulture));
                    }

                    // Every named DayOfWeek value has a branch. Only a value outside the enum's
                    // seven names gets no DayOfWeek attribute, and Update would read that back as
                    // Monday.
                    if (dayOfWeeks[i] == DayOfWeek.Monday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Monday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Tuesday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Tuesday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Wednesday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Wednesday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Thursday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Thursday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Friday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Friday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Saturday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Saturday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Sunday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Sunday);
                    }
                }

                string resultXml = "";
        		string requestXml = XmlHelper.WriteToString(xmlDoc);

                if (!_scheduler.ProcessRequest(_xmlObjString, requestXml, out resultXml, _errorInfo))
                {
                    return HR.E_FAIL;
                }

                xmlDoc.LoadXml(resultXml);
                XmlNode resultNode = XmlHelper.GetFirtsElementByName(xmlDoc.ChildNodes, XmlTags.Result);
                if (resultNode == null)
                {
                    return HR.E_FAIL;
                }

                XmlNode taskResultNode = XmlHelper.GetFirtsElementByName(resultNode.ChildNodes, XmlTags.Task);
                if (taskResultNode == null)
                {
                    return HR.E_FAIL;
                }

                XmlAttribute idAttribute = XmlHelper.GetAttributeByName(taskResultNode, XmlTags.Id);
                if (idAttribute == null)
                {
                    return HR.E_FAIL;
                }

                // This constructor leaves out top-level times and the daily flag; the per-day
                // times are then added one by one in list order.
                scheduleTask = new SLGScheduleTask(idAttribute.Value, task, SLGTaskState.Stopped);
                for (int i = 0; i < dayOfWeeks.Count; i++)
                {
                    scheduleTask.SetTime(dayOfWeeks[i], startTimes[i], stopTimes[i]);
                }

                _tasks.Add(scheduleTask);

                return HR.S_OK;
            }
            catch
            {

            }

            return HR.E_FAIL;
        }

        /// <summary>
        /// Replaces an entry's weekly times by sending the full set of descriptors addressed by Id.
        /// On success it clears the entry's local times and re-adds them from the lists.
        /// </summary>
        public int ModifyTask2(SLGScheduleTask task, List<DayOfWeek> dayOfWeeks, List<DateTime> startTimes, List<DateTime> stopTimes)
        {
            try
            {
                _errorInfo.Clear();

                if (task == null)
                {
                    return HR.E_FAIL;
                }

                // Same parallel-list rule as AddTask2: unequal lengths fail before any request,
                // and a null list throws into the catch.
                if (dayOfWeeks.Count != startTimes.Count || startTimes.Count != stopTimes.Count)
                {
                    return HR.E_FAIL;
                }

                XmlDocument xmlDoc = new XmlDocument();

                XmlNode requestNode = xmlDoc.AppendChild(xmlDoc.CreateElement(XmlTags.Request));
                XmlHelper.AppendAttribute(requestNode, XmlTags.Request, XmlTags.ModifyTask);

                XmlNode taskNode = requestNode.AppendChild(xmlDoc.CreateElement(XmlTags.Task));
                XmlHelper.AppendAttribute(taskNode, XmlTags.Id, task.Id);

                for (int i = 0; i < dayOfWeeks.Count; i++)
                {
                    XmlNode taskDescNode = taskNode.AppendChild(xmlDoc.CreateElement(XmlTags.TaskTimeDesc));

                    if (startTimes[i] != DateTime.MinValue)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.StartTime, startTimes[i].ToBinary().ToString(CultureInfo.InvariantCulture));
                    }

                    if (stopTimes[i] != DateTime.MinValue)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.StopTime, stopTimes[i].ToBinary().ToString(CultureInfo.InvariantCulture));
                    }

                    if (dayOfWeeks[i] == DayOfWeek.Monday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Monday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Tuesday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Tuesday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Wednesday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Wednesday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Thursday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Thursday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Friday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Friday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Saturday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Saturday);
                    }
                    else if (dayOfWeeks[i] == DayOfWeek.Sunday)
                    {
                        XmlHelper.AppendAttribute(taskDescNode, XmlTags.DayOfWeek, XmlTags.Sunday);
                    }
                }

                string resultXml = "";
                string requestXml = XmlHelper.WriteToString(xmlDoc);

                if (!_scheduler.ProcessRequest(_xmlObjString, requestXml, out resultXml, _errorInfo))
                {
                    return HR.E_FAIL;
                }

                // Clearing first makes the local state an exact replacement of the sent set, not a
                // merge with the old days.
                task.RemoveAllTime();

                for (int i = 0; i < dayOfWeeks.Count; i++)
                {
                    task.SetTime(dayOfWeeks[i], startTimes[i], stopTimes[i]);
                }

                return HR.S_OK;
            }
            catch
            {

            }

            return HR.E_FAIL;
        }

        /// <summary>
        /// Drops from the local list every entry whose Task is the same SLGTask instance; no
        /// request is sent to the server.
        /// </summary>
        internal void RemoveAllTasks(SLGTask task)
        {
            bool bSomeItemsRemoved = true;
            // Removing inside foreach would invalidate the enumerator, so each removal breaks out
            // and the scan restarts. For example, three entries of which two match take three
            // passes, and the last pass finds nothing and ends the loop.
            while (bSomeItemsRemoved)
            {
                bSomeItemsRemoved = false;
                foreach (SLGScheduleTask scheduleTask in _tasks)
                {
                    if (Object.ReferenceEquals(scheduleTask.Task, task))
                    {
                        _tasks.Remove(scheduleTask);
                        bSomeItemsRemoved = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reports the code and details stored by the last request, plus the scheduler's text for
        /// that code. It follows the COM convention: S_FALSE when no error is recorded (code equals
        /// S_OK), and S_OK when there is one to report.
        /// </summary>
        public int GetLastErrorInfo(out int code, out string description, out string details)
        {
            code = _errorInfo.code;
            description = _scheduler.GetErrorString(_errorInfo.code);
            details = _errorInfo.details;

            if (_errorInfo.code == HR.S_OK)
            {
                return HR.S_FALSE;
            }

            return HR.S_OK;
        }

    }
}
