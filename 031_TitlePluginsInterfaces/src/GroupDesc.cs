/*
 * Reads one group definition from the attributes of an XML element. `Min`, `Max` and `ColumnName`
 * are required, and `Min` and `Max` must parse as integers. A missing or unparsable attribute
 * raises `TitlePluginException` naming that attribute. `Sorted` is optional and defaults to 0, and
 * it decides which further attribute is required. A non-zero value requires `SortedStartPos`; zero
 * requires `ColumnValue`. `DefaultGroup` is one shared static instance built with the
 * parameterless constructor, so every property holds its default.
 */
using System;
using System.Xml.Linq;

namespace TitlePluginsInterfaces
{
    public class GroupDesc
    {
        private static readonly string s_min = "Min";
        private static readonly string s_max = "Max";
        private static readonly string s_columnName = "ColumnName";
        private static readonly string s_columnValue = "ColumnValue";
        private static readonly string s_sorted = "Sorted";
        private static readonly string s_sortedStartPos = "SortedStartPos";
        private static readonly string s_sortByInt = "SortByInt";
        private static readonly string s_sortByStr = "SortByStr";

        /// <summary>
        /// Shared by all callers and has public setters, so a change made through `DefaultGroup` is
        /// seen everywhere.
        /// </summary>
        private static GroupDesc _defaultGroup = new GroupDesc();
        public static GroupDesc DefaultGroup
        {
            get { return _defaultGroup; }
        }
        public int Min { get; set; }
        public int Max { get; set; }
        public string ColumnName { get; set; }
        public string ColumnValue { get; set; }
        public int Sorted { get; set; }
        public int SortedStartPos { get; set; }
        /// <summary>
        /// Optional column to sort a sorted group by, as integers or as strings; "" when absent.
        /// </summary>
        public string SortByInt { get; set; } = "";
        public string SortByStr { get; set; } = "";
        public void Load(XElement groupElement)
        {
            if (groupElement == null)
                throw new ArgumentNullException("Group element must not be null");
            // Min
            //
            XAttribute attribute = groupElement.Attribute(s_min);
            if (attribute == null)
                throw new TitlePluginException("There is no '{0}' attribute", s_min);
            int min;
            if (!Int32.TryParse(attribute.Value, out min))
                throw new TitlePluginException("'{0}' attribute has invalid value", s_min);
            Min = min;
            // Max
            //
            attribute = groupElement.Attribute(s_max);
            if (attribute == null)
                throw new TitlePluginException("There is no '{0}' attribute", s_max);
            int max;
            if (!Int32.TryParse(attribute.Value, out max))
                throw new TitlePluginException("'{0}' attribute has invalid value", s_max);
            Max = max;
            // ColumnName
            //
            attribute = groupElement.Attribute(s_columnName);
            if (attribute == null)
                throw new TitlePluginException("There is no '{0}' attribute", s_columnName);
            ColumnName = attribute.Value;
            // Sorted
            // may not be present
            attribute = groupElement.Attribute(s_sorted);
            int sorted;
            // A missing `Sorted` attribute and an unparsable one both give 0; e.g. Sorted="yes" is
            // treated as unsorted rather than rejected.
            if (!Int32.TryParse(attribute?.Value ?? "0", out sorted))
                sorted = 0;
            Sorted = sorted;
            // Neither sort column is required or checked against `Sorted`; an absent attribute
            // leaves "".
            SortByInt = groupElement.Attribute(s_sortByInt)?.Value ?? "";
            SortByStr = groupElement.Attribute(s_sortByStr)?.Value ?? "";
            // Only one of `SortedStartPos` and `ColumnValue` is read. The other keeps whatever
            // value the instance already had, so reusing an instance can leave a stale value
            // there.
            if (Sorted != 0)
            { // SortedStartPos
                attribute = groupElement.Attribute(s_sortedStartPos);
                if (attribute == null)
                    throw new TitlePluginException("There is no '{0}' attribute", s_sortedStartPos);
                int sortedPos;
                if (!Int32.TryParse(attribute.Value, out sortedPos))
                    throw new TitlePluginException("'{0}' attribute has invalid value", s_sortedStartPos);
                // Negative start positions are clamped, e.g. SortedStartPos="-3" is stored as 0.
                SortedStartPos = (sortedPos < 0) ? 0 : sortedPos;
            }
            else
            { // ColumnValue
                //
                attribute = groupElement.Attribute(s_columnValue);
                if (attribute == null)
                    throw new TitlePluginException("There is no '{0}' attribute", s_columnValue);
                ColumnValue = attribute.Value;
            }
        }
    }
}
