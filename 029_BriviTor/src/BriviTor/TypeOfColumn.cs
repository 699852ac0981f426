/*
 * Describes one table column and converts it to and from a compact text form. CsvName packs a
 * one-letter type, the name, an optional source after '<' and an optional formula after '='. Its
 * setter parses that form back. TypeString appends a '/1' or '/0' visibility flag, which the
 * single-string constructor reads. CsvType holds the letter, and ColumnType maps "i" to Int64 and
 * every other letter to String.
 */
using System;

namespace BriviTor
{

    public class TypeOfColumn
    {
        /// <summary>
        /// Holds one lowercase letter, i, s or p, once CsvType has been set; every constructor sets
        /// it by assigning CsvName first.
        /// </summary>
        private string _csvtype;
        public Boolean Visible { get; set; }
        public String Name { get; set; }
        public String Sourcer { get; set; }
        public String Formula { get; set; }
        public int Length { get; set; }

        public System.Type ColumnType
        {
            get
            {
                if (_csvtype=="i") {
                    return typeof(Int64);
                } else {
                    return typeof(System.String);
                }
            }
            set
            {
                // Setting String keeps a current s or p and turns only i into s; any other type
                // becomes i.
                if (value.Equals(typeof(System.String))) {
                    if (!"sp".Contains(CsvType)) {
                        CsvType = "s";
                    }
                } else {
                    CsvType = "i";
                }
            }

        }

        public String CsvType
        {
            get
            {
                return _csvtype.Substring(0, 1).ToLower();
            }
            set
            {
                // Only the first character counts, case-insensitively, so "Int" stores i; empty or
                // unknown text falls back to s.
                if (value.Length > 0 && "isp".Contains(value.Substring(0, 1).ToLower()))
                {
                    _csvtype = value.Substring(0, 1).ToLower();
                }
                else
                {
                    _csvtype = "s";
                }
            }
        }

        public String CsvName
        {
            // For CsvType i, Name Age, Sourcer AGE_SRC and no formula this yields "i:Age <AGE_SRC
            // ". The source part is left out when it is empty or matches the name ignoring case.
            get { return CsvType + ":" + Name + (Name.Equals(Sourcer, StringComparison.CurrentCultureIgnoreCase) || string.IsNullOrEmpty(Sourcer) ? "" : " <" + Sourcer + " ") + (string.IsNullOrEmpty(Formula) ? "" : "=" + Formula); }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Name = string.Empty;
                    Sourcer = string.Empty;
                    CsvType = "s";
                }
                else
                {
                    String[] CsvSplit0 = value.Split(new char[] { '=' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    String CsvNameSource = CsvSplit0[0];
                    Formula = CsvSplit0.Length == 2 ? CsvSplit0[1] : string.Empty;
                    String[] CsvSplit = CsvNameSource.Split(new char[] { '<' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    String CsvType_Name = CsvSplit[0];
                    // Without a '<' part the formula is dropped too, so a formula survives only
                    // beside the source !CLC!. For example, "i:Total <!CLC! =A+B" gives Formula
                    // A+B, Sourcer !CLC!, Name Total and CsvType i.
                    if (CsvSplit.Length < 2)
                    {
                        Sourcer = string.Empty;
                        Formula = string.Empty;
                    }
                    else
                    {
                        // CsvName writes the source as " <Source ", so it is trimmed to read back the same column.
                        Sourcer = CsvSplit[1].Trim();
                        if (!Sourcer.Equals("!CLC!", StringComparison.CurrentCultureIgnoreCase))
                        {
                            Formula = string.Empty;
                        }
                    }
                    CsvSplit = CsvType_Name.Split(new char[] { ':' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    // With no ':' the whole text is the name, and the type defaults to s.
                    if (CsvSplit.Length < 2)
                    {
                        Name = CsvSplit[0];
                        CsvType = "s";
                    }
                    else
                    {
                        Name = CsvSplit[1];
                        CsvType = CsvSplit[0];
                    }
                    // Likewise the name, unless it is blank (a cell such as " <PTS" keeps it as it is).
                    if (Name.Trim().Length > 0)
                    {
                        Name = Name.Trim();
                    }
                    // A missing source means the column reads from its own name.
                    if (string.IsNullOrEmpty(Sourcer))
                    {
                        Sourcer = Name;
                    }
                }
            }
        }

        public TypeOfColumn(String TypeSting)
        {
            String[] TypeSplit = TypeSting.Split('/');
            this.CsvName = TypeSplit[0];
            // Visible when nothing follows a '/' or the flag is exactly "1"; TypeString writes
            // this same form.
            this.Visible = TypeSplit.Length < 2 || TypeSplit[1] == "1";
        }
        public TypeOfColumn(String CsvName, Boolean Visible)
        {
            this.CsvName = CsvName;
            this.Visible = Visible;
        }
        public TypeOfColumn(String Name, System.Type Type, String Source, Boolean Visible)
        {
            // The name is parsed as a CsvName. Then ColumnType overrides the parsed type, and
            // Sourcer is replaced by Source, or by the unparsed Name argument when Source is
            // empty.
            this.CsvName = Name;
            this.ColumnType = Type;
            this.Visible = Visible;
            this.Sourcer = string.IsNullOrEmpty(Source) ? Name : Source;
        }
        public String TypeString { get { return string.Format("{0}/{1}", CsvName, Visible ? "1" : "0"); } }
    }

}
