/*
 * Holds one group description read from an XML element: an integer Min/Max range, a column name,
 * and either a sort flag with a start position or a fixed column value. Load reads the required
 * attributes in a fixed order and throws TitlePluginException at the first one that is missing or
 * not an integer, so properties set before the failure keep their new values. DefaultGroup is one
 * shared instance built by the parameterless constructor, so its numbers are zero and its strings
 * null until something loads it.
 */
using System;
using System.Xml.Linq;
using TitlePluginsInterfaces;

namespace GoalTitlePluginNS
{
    internal class GroupDesc
    {
        /// <summary>
        /// Attribute names looked up on the group element; LINQ to XML matches them
        /// case-sensitively.
        /// </summary>
        private static readonly string s_min = "Min";
        private static readonly string s_max = "Max";
        private static readonly string s_columnName = "ColumnName";
        private static readonly string s_columnValue = "ColumnValue";
        private static readonly string s_sorted = "Sorted";
        private static readonly string s_sortedStartPos = "SortedStartPos";

        //========================================================================================
        private static GroupDesc _defaultGroup = new GroupDesc();
        /// <summary>
        /// One instance shared by all callers, so changing its properties changes them everywhere.
        /// </summary>
        public static GroupDesc DefaultGroup{ get { return _defaultGroup; } }

        //========================================================================================
        public int Min{ get; set; }
        public int Max{ get; set; }
        public string ColumnName{ get; set; }
        public string ColumnValue{ get; set; }
        public int Sorted{ get; set; }
        public int SortedStartPos{ get; set; }

        //========================================================================================
        public void Load( XElement groupElement ) 
        {
            if( groupElement == null )
            {
                throw new ArgumentNullException("Group element must not be null");
            }

            int i;
            XAttribute a = groupElement.Attribute( s_min );
            if( a == null )
            {
                throw new TitlePluginException("There is no '{0}' attribute", s_min);
            }

            // Parsed with int.TryParse, so "12" passes while "1.5" or an empty value throws.
            if( !int.TryParse(a.Value, out i) )
            {
                throw new TitlePluginException("'{0}' attribute has invalid value", s_min);
            }

            this.Min = i;
            a = groupElement.Attribute( s_max );
            if( a == null )
            {
                throw new TitlePluginException("There is no '{0}' attribute", s_max);
            }

            if( !int.TryParse(a.Value, out i) )
            {
                throw new TitlePluginException("'{0}' attribute has invalid value", s_max);
            }

            this.Max = i;
            a = groupElement.Attribute( s_columnName );
            if( a == null )
            {
                throw new TitlePluginException("There is no '{0}' attribute", s_columnName );
            }
            this.ColumnName = a.Value;
            a = groupElement.Attribute( s_sorted );
            // Sorted is optional: a missing attribute yields null, which TryParse rejects, and
            // that or any non-integer falls back to 0.
            if( !int.TryParse(a?.Value, out i) )
            {
                i = 0;
            }
            this.Sorted = i;
            // Any nonzero value selects sorted mode, so "2" acts like "1"; sorted mode never reads
            // ColumnValue and unsorted mode never reads SortedStartPos.
            if( this.Sorted != 0 )
            {
                a = groupElement.Attribute( s_sortedStartPos );
                if( a == null )
                {
                    throw new TitlePluginException("There is no '{0}' attribute", s_sortedStartPos );
                }
                if( !int.TryParse(a.Value, out i) )
                {
                    throw new TitlePluginException("'{0}' attribute has invalid value", s_sortedStartPos);
                }
                // Negative start positions clamp to zero: "-3" gives 0, "5" gives 5.
                this.SortedStartPos = i < 0 ? 0 : i;
            }
            else
            {
                a = groupElement.Attribute( s_columnValue );
                if( a == null )
                {
                    throw new TitlePluginException("There is no '{0}' attribute", s_columnValue );
                }
                this.ColumnValue = a.Value;
            }
        }
    }
}
