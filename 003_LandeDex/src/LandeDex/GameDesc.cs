/*
 * Loads the game's period layout from an XML file named after the running assembly with ".xml"
 * appended, and exposes it as parallel per-period arrays. Load expects a GameDesc root with
 * ShortCut and PeriodsCount attributes and one Period element per period. Each Period carries
 * Name, ShortName and Duration, and any further attributes go into PeriodsNames keyed by
 * zero-based period index. Exist is true only after a load that ran to the end; on any failure the
 * arrays are null, PeriodsNames is empty and Exist is false.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.IO;

namespace LandeDex
{
    public class GameDesc
    {
        #region Properties

        #region DefaultPeriodDuration

        /// <summary>
        /// Used by VhlInfoMgr, which multiplies it by 60, when no description file was loaded.
        /// </summary>
        public int DefaultPeriodDuration
        {
            get
            {
                return _defaultPeriodDuration;
            }
            set
            {
                _defaultPeriodDuration = value;
            }
        }

        #endregion // DefaultPeriodDuration
        #region Exist

        public bool Exist
        {
            get
            {
                return _bExist;
            }
            set
            {
                _bExist = value;
            }
        }

        #endregion // Exist
        #region PeriodsDuration

        /// <summary>
        /// One entry per period; a period without a parsable Duration gets 20.
        /// </summary>
        public int[] PeriodsDuration
        {
            get
            {
                return _periodsDuration;
            }
            set
            {
                _periodsDuration = value;
            }
        }

        #endregion // PeriodsDuration
        #region PeriodsName

        public string[] PeriodsName
        {
            get
            {
                return _periodsName;
            }
            set
            {
                _periodsName = value;
            }
        }

        #endregion // PeriodsName
        #region PeriodsShortNames

        public string[] PeriodsShortNames
        {
            get
            {
                return _periodsShortName;
            }
            set
            {
                _periodsShortName = value;
            }
        }

        #endregion // PeriodsShortNames
        #region StartStopShortCut

        public int StartStopShortCut
        {
            get
            {
                return _startStopShortCut;
            }
            set
            {
                _startStopShortCut = value;
            }
        }

        #endregion // StartStopShortCut
        #region PeriodsNames

        /// <summary>
        /// Holds entries only for periods whose element has attributes besides Name, ShortName and
        /// Duration.
        /// </summary>
        public Dictionary<int, Dictionary<string, string>> PeriodsNames
        {
            get
            {
                return _periodsNames;
            }
        }

        #endregion // PeriodsNames
        #endregion // Properties

        #region Operations
        #region Load()

        public void Load()
        {
            try
            {
                _bExist = false;
                _periodsDuration = null;
                _periodsName = null;
                _periodsShortName = null;

                // An assembly at C:\app\App.exe reads C:\app\App.exe.xml; a missing file throws
                // and ends up in the catch below.
                string fileName = Path.GetFullPath(Assembly.GetExecutingAssembly().Location) + ".xml";
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                XmlElement root = doc.DocumentElement;

                // The root name is compared case-insensitively.
                if (String.Compare(root.Name, "GameDesc", true) != 0)
                {
                    throw new NotSupportedException();
                }

                // TryParse writes 0 on failure, so a missing ShortCut gives 0, not the field's
                // initial -1.
                Int32.TryParse(root.GetAttribute("ShortCut"), out _startStopShortCut);

                int periodsCount = 0;
                // A missing PeriodsCount means one period. "0" gives empty arrays, while a
                // negative count makes the array allocation throw and so fails the load.
                if (!Int32.TryParse(root.GetAttribute("PeriodsCount"), out periodsCount))
                {
                    periodsCount = 1;
                }

                int aPeriodsSize = periodsCount;
                _periodsDuration = new int[aPeriodsSize];
                _periodsName = new string[aPeriodsSize];
                _periodsShortName = new string[aPeriodsSize];
                _periodsNames.Clear();

                
                XmlNodeList nodeList = root.SelectNodes("Period");
                int iPeriod = 0;
                foreach (XmlNode node in nodeList)
                {
                    // Period elements beyond the count are ignored; with fewer elements, the
                    // remaining slots keep null names and zero durations.
                    if (iPeriod >= periodsCount)
                    {
                        break;
                    }
                    XmlElement element = node as XmlElement;
                    if (element != null)
                    {
                        _periodsName[iPeriod] = element.GetAttribute("Name");
                        _periodsShortName[iPeriod] = element.GetAttribute("ShortName");

                        int duration = 0;
                        if (!Int32.TryParse(element.GetAttribute("Duration"), out duration))
                        {
                            duration = 20;
                        }
                        _periodsDuration[iPeriod] = duration;

                        foreach (XmlAttribute attr in element.Attributes)
                        {
                            if (String.Compare(attr.Name, "Name", true) != 0 &&
                                String.Compare(attr.Name, "ShortName", true) != 0 &&
                                String.Compare(attr.Name, "Duration", true) != 0)
                            {
                                if (!_periodsNames.ContainsKey(iPeriod))
                                {
                                    _periodsNames.Add(iPeriod, new Dictionary<string, string>());
                                }
                                _periodsNames[iPeriod].Add(attr.Name, attr.Value);
                            }
                        }

                        ++iPeriod;
                    }
                }

                _bExist = true;
            }
            catch
            {
                // ShortCut may already have been changed by the failed load, because it is not
                // reset here.
                _periodsDuration = null;
                _periodsName = null;
                _periodsShortName = null;
                _periodsNames.Clear();
            }
        }

        #endregion // Load()
        #endregion // Operations

        #region Fields

        private bool _bExist;
        private int[] _periodsDuration;
        private string[] _periodsName;
        private string[] _periodsShortName;
        private int _defaultPeriodDuration = 1; // minutes
        private int _startStopShortCut = -1;
        private Dictionary<int, Dictionary<string, string>> _periodsNames = new Dictionary<int, Dictionary<string, string>>();

        #endregion // Fields
   }
}
