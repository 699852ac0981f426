/*
 * Keeps the settings that decide how a recording file is named, and turns them into a file name.
 * save writes each setting to an attribute of an XmlElement and load reads the same attributes
 * back, so both must use the same Resources names. applyTemplate picks the naming rule from
 * TemplateType. Simple keeps the given name, Consecutive appends a counter, and DateTime appends
 * the start time, formatted by the pattern that generateDateNumFileName builds from the Use* flags
 * and DateMask.
 */
namespace TelvaVo
{
    using System;
    using System.Xml;
    using TelvaVo.Properties;

    public class FileNameTemplateHolder
    {
        /// <summary>
        /// Date masks in .NET custom DateTime format notation, with underscores as literal
        /// separators.
        /// </summary>
        public static string[] s_dateFormats = {"yyyy_MM_dd", "yyyy_dd_MM", "yy_MM_dd", "yy_dd_MM", "MM_dd", "dd_MM", "dd_MM_yyyy", "MM_dd_yyyy", "dd_MM_yy", "MM_dd_yy"};

        public enum FileNameTemplateType
        {
            Simple,

            Consecutive,

            DateTime
        }

        public int DateTemplateIndex { get; set; }

        public FileNameTemplateType TemplateType { get; set; }

        public bool UseDate { get; set; }

        public bool UseHours { get; set; }

        public bool UseMinutes { get; set; }

        public bool UseSeconds { get; set; }

        public bool EveryDay { get; set; }

        public void save(XmlElement objElement)
        {
            if (objElement == null)
            {
                // A null element fails here, before any attribute is written.
                throw new NullReferenceException();
            }
            // Booleans and enums are stored as their ToString text, such as "True" or
            // "Consecutive", which is the form load parses back.
            objElement.SetAttribute(Resources.XmlAttrUseSec, UseSeconds.ToString());
            objElement.SetAttribute(Resources.XmlAttrUseMin, UseMinutes.ToString());
            objElement.SetAttribute(Resources.XmlAttrUseHours, UseHours.ToString());
            objElement.SetAttribute(Resources.XmlAttrUseDate, UseDate.ToString());
            objElement.SetAttribute(Resources.XmlAttrDateMask, DateMask);
            objElement.SetAttribute(Resources.XmlAttrTemplateType, TemplateType.ToString());
            objElement.SetAttribute(Resources.XmlAttrNameMask, NameMask);
            objElement.SetAttribute(Resources.XmlAttrCurrTemplate, CurrentTemplate);
            objElement.SetAttribute(Resources.XmlAttrDateTemplateIndex, DateTemplateIndex.ToString());
            objElement.SetAttribute(Resources.XmlAttrEveryDay, EveryDay.ToString());
            objElement.SetAttribute(Resources.XmlAttrNumberOfDays, NumberOfDays.ToString());
        }

        public void load(XmlNode objNode)
        {
            // The cast makes both a null node and a node that is not an element fail the check
            // below.
            var objElement = objNode as XmlElement;
            if (objElement == null)
            {
                throw new NullReferenceException();
            }
            // Properties are set one by one, so a missing or malformed attribute makes bool.Parse
            // or int.Parse throw after the earlier properties have already been overwritten.
            // GetAttribute returns an empty string for an absent attribute, and both parsers
            // reject it.
            UseSeconds = bool.Parse(objElement.GetAttribute(Resources.XmlAttrUseSec));
            UseMinutes = bool.Parse(objElement.GetAttribute(Resources.XmlAttrUseMin));
            UseHours = bool.Parse(objElement.GetAttribute(Resources.XmlAttrUseHours));
            UseDate = bool.Parse(objElement.GetAttribute(Resources.XmlAttrUseDate));
            EveryDay = bool.Parse(objElement.GetAttribute(Resources.XmlAttrEveryDay));
            NumberOfDays = int.Parse(objElement.GetAttribute(Resources.XmlAttrNumberOfDays));
            DateMask = objElement.GetAttribute(Resources.XmlAttrDateMask);
            string typeString = objElement.GetAttribute(Resources.XmlAttrTemplateType);
            // The type name is matched ignoring case. A value that matches none of the three names
            // leaves TemplateType as it was.
            if (string.Compare(typeString, FileNameTemplateType.Consecutive.ToString(), true) == 0)
            {
                TemplateType = FileNameTemplateType.Consecutive;
            }
            else if (string.Compare(typeString, FileNameTemplateType.Simple.ToString(), true) == 0)
            {
                TemplateType = FileNameTemplateType.Simple;
            }
            else if (string.Compare(typeString, FileNameTemplateType.DateTime.ToString(), true) == 0)
            {
                TemplateType = FileNameTemplateType.DateTime;
            }
            NameMask = objElement.GetAttribute(Resources.XmlAttrNameMask);
            CurrentTemplate = objElement.GetAttribute(Resources.XmlAttrCurrTemplate);
            DateTemplateIndex = int.Parse(objElement.GetAttribute(Resources.XmlAttrDateTemplateIndex));
        }

        /// <summary>
        /// Builds a .NET DateTime format string in which each enabled part adds its own leading
        /// underscore. For example, UseDate with DateMask "yyyy_MM_dd" plus UseHours gives
        /// "_yyyy_MM_dd_HH". In .NET format strings, HH is the hour on the 24-hour clock (00-23).
        /// </summary>
        private string generateDateNumFileName()
        {
            string dateNumFileName = "";
            if (UseDate)
            {
                dateNumFileName += $"_{DateMask}";
            }
            if (UseHours)
            {
                dateNumFileName += "_HH";
            }
            if (UseMinutes)
            {
                dateNumFileName += "_mm";
            }
            if (UseSeconds)
            {
                dateNumFileName += "_ss";
            }
            return dateNumFileName;
        }

        public string applyTemplate(string currFileName, DateTime startTime, DateTime stopTime, int index)
        {
            if (TemplateType == FileNameTemplateType.Simple)
            {
                return currFileName;
            }
            if (TemplateType == FileNameTemplateType.Consecutive)
            {
                // With the default NameMask and index 3 this gives "rec1#3.wmv". The counter is
                // not zero-padded.
                return string.Format("{0}{1}{2}", NameMask, index, Extension);
            }
            if (TemplateType == FileNameTemplateType.DateTime)
            {
                var dateTimeFormat = generateDateNumFileName();
                var areaName = "";
                // With no Use* flag set the pattern is empty and the time is skipped, because
                // DateTime.ToString with an empty format would return the full general date and
                // time.
                if (!string.IsNullOrEmpty(dateTimeFormat))
                {
                    // Example: UseHours and UseMinutes with a start at 14:05 give "_14_05", so the
                    // name becomes "rec1#_14_05.wmv".
                    areaName = startTime.ToString(dateTimeFormat);
                }
                return $"{NameMask}{areaName}{Extension}";
            }
            // Reached only for a TemplateType value outside the three named members.
            return null;
        }

        public string Extension { get; } = ".wmv";

        public string CurrentTemplate { get; set; } = "CURRENT_FILENAME.wmv";

        public string NameMask { get; set; } = "rec1#";

        public string DateMask { get; set; } = "yyyy_MM_dd";

        /// <summary>
        /// save and load persist this value, but applyTemplate does not read it.
        /// </summary>
        public int NumberOfDays { get; set; } = 90;
    } 
}
