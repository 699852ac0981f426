/*
 * Keeps a tree of start and stop events for title objects, in which an event's time is its
 * parent's time plus an offset, and writes that tree to XML or rebuilds it from XML or from
 * another tree. Loading does not create events: it looks up the StartEvent or StopEvent already
 * held by each title object wrapper, detaches it from its current parent and reattaches it here,
 * then recurses into its children. Each event keeps one computed time and one "calculated" flag
 * per view mode, in arrays sized by the title object's InstancesCount and indexed by the ViewMode
 * cast to int. CalculateTime sets a parent's time before it recurses into the children that read
 * it, so it is called on a root to time a whole branch.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace LordeVan
{
    /// <summary>
    /// Событие на временной линии
    /// </summary>
    internal class TimelineEvent
    {
        /// <summary>
        /// Set by this event's own LoadChilds only when at least one child event is met; an event
        /// with the flag already set is skipped when it is referenced again, so its loaded subtree
        /// is not re-read or moved.
        /// </summary>
        private bool _isLoaded; // событие загружено из файла
        private List<TimelineEvent> _childEvents = new List<TimelineEvent>();   // дочерние события
        /// <summary>
        /// Indexed by (int)ViewMode. Both arrays stay null for an event without a TitleObject, such
        /// as a bare root.
        /// </summary>
        private double[] _time; // рассчитанное время события
        private bool[] _isTimeCalculated; // признак, что время события рассчитано
        /// <summary>
        /// The clamp to ±999 seconds is applied only when loading from XML, not when copying from
        /// another event or setting Offset directly.
        /// </summary>
        private double MaxEventOffset = 999; // максимально возможное смещение события от его родителя, секунды

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="titleObject">объект, к которому относится данное событие</param>
        /// <param name="parentEvent">родительское событие</param>
        public TimelineEvent(TitleObjectWrapper titleObject, TimelineEvent parentEvent)
        {
            TitleObject = titleObject;
            if (TitleObject != null)
            {
                // One slot per instance; a mode whose int value is not below this count is out of
                // range for GetTime, ResetTime and CalculateTime.
                int count = TitleObject.InstancesCount;
                _time = new double[count];
                _isTimeCalculated = new bool[count];
                for (int k = 0; k < count; k++)
                {
                    _isTimeCalculated[k] = false;
                }
            }

            // ParentEvent is assigned inside AddChild. A new event has no parent and no children,
            // so this add is never refused.
            if (parentEvent != null)
            {
                parentEvent.AddChild(this);
            }
            Offset = 0;
        }

        public TitleObjectWrapper TitleObject { get; private set; }

        public TimelineEvent ParentEvent { get; private set; }

        public bool IsStartEvent
        {
            get
            {
                if (TitleObject == null)
                {
                    return false;
                }
                // Reference comparison with the object's own start event; every other event with a
                // TitleObject counts as a stop event.
                return this == TitleObject.StartEvent;
            }
        }

        /// <summary>
        /// Смещение события относительно родительского
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// Сохранить в XML-файл
        /// </summary>
        /// <param name="xmlParent"></param>
        public void Save(XmlNode xmlParent)
        {
            // A root without a TitleObject produces a bare Event element that only holds its
            // children.
            XmlNode eventRoot = xmlParent.AppendChild(
                xmlParent.OwnerDocument.CreateElement("Event"));
            if (TitleObject != null)
            {
                XmlHelper.AppendAttribute(eventRoot, "TitleObject", TitleObject.Name);
                // Invariant culture keeps the decimal point fixed, so a value such as 1.5 parses
                // back the same way in LoadChilds whatever the machine's locale.
                XmlHelper.AppendAttribute(eventRoot, "Offset",
                    Offset.ToString(System.Globalization.CultureInfo.InvariantCulture));
                
                if (TitleObject.StartEvent == this)
                {
                    XmlHelper.AppendAttribute(eventRoot, "Type", "Start");
                }
                else
                {
                    XmlHelper.AppendAttribute(eventRoot, "Type", "Stop");
                }
            }

            // сохраняем дочерние события
            foreach (TimelineEvent childEvent in _childEvents)
            {
                childEvent.Save(eventRoot);
            }
        }

        /// <summary>
        /// Загрузить из Xml
        /// </summary>
        /// <param name="objectCollection"></param>
        /// <param name="xmlEvent"></param>
        /// <returns></returns>
        public bool LoadChilds(TitleObjectWrappersCollection objectCollection, XmlNode xmlEvent)
        {
            // Only element nodes named Event, compared case-insensitively, are read; text,
            // comments and other elements are ignored.
            _isLoaded = false;
            
            // загружаем дочерние события
            foreach (XmlNode childEvent in xmlEvent.ChildNodes)
            {
                if (childEvent.NodeType == XmlNodeType.Element &&
                    string.Compare(childEvent.Name, "Event", true) == 0)
                {
                    _isLoaded = true;
                    try
                    {
                        string name = XmlHelper.GetAttributeByName(childEvent, "TitleObject").Value;
                        string type = XmlHelper.GetAttributeByName(childEvent, "Type").Value;
                        TitleObjectWrapper objectWrapper = objectCollection[name];
                        TimelineEvent subevent = null;
                        // A Type other than Start or Stop leaves subevent null, so that child and
                        // its whole subtree are skipped without error.
                        if (string.Compare(type, "Start", true) == 0)
                        {
                            subevent = objectWrapper.StartEvent;
                        }
                        else if (string.Compare(type, "Stop", true) == 0)
                        {
                            subevent = objectWrapper.StopEvent;
                        }

                        if (subevent != null && !subevent._isLoaded)
                        {
                            subevent.Offset = Convert.ToDouble(
                                XmlHelper.GetAttributeByName(childEvent, "Offset").Value,
                                System.Globalization.CultureInfo.InvariantCulture);

                            // Example: an Offset of 1500 is stored as 999, and -2000 as -999.
                            if (subevent.Offset < -MaxEventOffset)
                            {
                                subevent.Offset = -MaxEventOffset;
                            }
                            else if (subevent.Offset > MaxEventOffset)
                            {
                                subevent.Offset = MaxEventOffset;
                            }

                            // Detaching comes first because AddChild refuses an event that already
                            // has a parent.
                            if (subevent.ParentEvent != null)
                            {
                                subevent.ParentEvent.RemoveChild(subevent);
                            }
                            AddChild(subevent);
                            // Depth-first: the child's own subtree is loaded before the next
                            // sibling is read.
                            subevent.LoadChilds(objectCollection, childEvent);
                        }
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(
                            "TimelineEvent.LoadChilds: "
                            + e.Message);
                        return false;
                    }
                }           
            }
            return true;
        }

        /// <summary>
        /// Загрузить из другого объекта TimelineEvent
        /// </summary>
        /// <param name="objectCollection"></param>
        /// <param name="timelineEvent"></param>
        /// <returns></returns>
        public bool LoadChilds(TitleObjectWrappersCollection objectCollection, TimelineEvent timelineEvent)
        {
            // Mirrors the XML overload, but matches events by the source child's TitleObject.Name
            // and IsStartEvent, copies Offset without clamping, and traces and returns false on
            // any exception.
            _isLoaded = false;

            // Загружаем дочерние события
            foreach (TimelineEvent childEvent in timelineEvent._childEvents)
            {
                _isLoaded = true;
                
                try
                {
                    TitleObjectWrapper objectWrapper = objectCollection[childEvent.TitleObject.Name];
                    TimelineEvent subevent = null;

                    if (childEvent.IsStartEvent)
                    {
                        subevent = objectWrapper.StartEvent;
                    }
                    else
                    {
                        subevent = objectWrapper.StopEvent;
                    }

                    if (subevent != null && !subevent._isLoaded)
                    {
                        subevent.Offset = childEvent.Offset;
                        
                        if (subevent.ParentEvent != null)
                        {
                            subevent.ParentEvent.RemoveChild(subevent);
                        }
                        AddChild(subevent);
                        subevent.LoadChilds(objectCollection, childEvent);
                    }
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("TimelineEvent.LoadChilds: " + e.Message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Добавить дочернее событие
        /// </summary>
        /// <param name="timelineEvent"></param>
        /// <returns></returns>
        public bool AddChild(TimelineEvent timelineEvent)
        {
            // Refuses null, an event that already has a parent, and an event whose subtree
            // contains this one. Example: with A above B, B.AddChild(A) is refused because
            // A.HasChild(B) is true, so no cycle can form.
            if (timelineEvent == null || timelineEvent.ParentEvent != null || timelineEvent.HasChild(this))
            {
                return false;
            }
            timelineEvent.ParentEvent = this;
            _childEvents.Add(timelineEvent);
            return true;
        }

        /// <summary>
        /// Удалить дочернее событие
        /// </summary>
        /// <param name="timelineEvent"></param>
        /// <returns></returns>
        public bool RemoveChild(TimelineEvent timelineEvent)
        {
            if (timelineEvent == null || !_childEvents.Contains(timelineEvent))
            {
                return false;
            }
            // Clearing ParentEvent is what allows the event to be added under another parent
            // afterwards.
            timelineEvent.ParentEvent = null;
            _childEvents.Remove(timelineEvent);
            return true;
        }

        /// <summary>
        /// удалить все дочерние события
        /// </summary>
        public void RemoveAllChilds()
        {
            // Only direct children are detached; each keeps its own subtree.
            foreach (TimelineEvent childEvent in _childEvents)
            {
                childEvent.ParentEvent = null;
            }
            _childEvents.Clear();
        }

        /// <summary>
        /// Проверка - данное событие данный объект уже содержит сам или в своей ветке
        /// </summary>
        /// <param name="timelineEvent"></param>
        /// <returns></returns>
        public bool HasChild(TimelineEvent timelineEvent)
        {
            // Searches the whole subtree depth-first; the event itself does not count as its own
            // child.
            if (_childEvents.Contains(timelineEvent))
            {
                return true;
            }

            foreach (TimelineEvent childEvent in _childEvents)
            {
                if (childEvent.HasChild(timelineEvent))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Сбросить признак расчитанного времени
        /// </summary>
        public void ResetTime(ViewMode mode)
        {
            // Clears only the flag; the stored time stays and GetTime still returns it.
            _isTimeCalculated[(int)mode] = false;
        }

        /// <summary>
        /// Вычислить время появления события
        /// </summary>
        public void CalculateTime(ViewMode mode)
        {
            // A root without a parent or TitleObject gets no time of its own but still passes the
            // call on to its children.
            if (ParentEvent != null && TitleObject != null)
            {
                double delay;           // Задержка
                double inDuration;      // Длительность анимации In
                double fullDuration;    // Длительность способа воспроизведения
                bool hasHold;           // Есть сдержка

                // Рассчитываем абсолютное время события
                if (TitleObject.StartEvent == ParentEvent)
                {
                    TitleObject.GetPlayInfo(mode, out delay, out inDuration, out fullDuration, out hasHold);
                    _time[(int)mode] = ParentEvent._time[(int)mode] + fullDuration;
                }
                else if (ParentEvent._time != null)
                {
                    _time[(int)mode] = ParentEvent._time[(int)mode] + Offset;
                }
                else
                {
                    _time[(int)mode] = Offset;
                }
                _isTimeCalculated[(int)mode] = true;
            }
            
            // Рассчитываем для дочерних объектов
            foreach (TimelineEvent childEvent in _childEvents)
            {
                // A failure in one child's subtree is traced and swallowed so that its siblings
                // are still timed; the failed subtree keeps its previous values.
                try
                {
                    childEvent.CalculateTime(mode);
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("TimelineEvent.CalculateTime: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Посчитанное ранее время события
        /// </summary>
        /// <returns></returns>
        public double GetTime(ViewMode mode)
        {
            // Returns the value stored by the last CalculateTime for this mode, whether or not
            // ResetTime has since cleared the flag.
            return _time[(int)mode];
        }

        /// <summary>
        /// Проверить, рассчитано ли время события
        /// </summary>
        public bool IsTimeCalculated(ViewMode mode)
        {
            return _isTimeCalculated[(int)mode];
        }

        /// <summary>
        /// Проверить что событие имеет дочерние события
        /// </summary>
        public bool HasChilds()
        {
            return _childEvents.Count > 0;
        }
    }
}
