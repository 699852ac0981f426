/*
 * Splits a UTF-8 text file into records of string fields, one ReadNextRecord call at a time, and
 * keeps the last record in Fields and FieldCount. The parser walks each line character by
 * character with a flag for an open quote. While a quote is open it pulls more lines from the same
 * StreamReader, so one record can use up several lines. Dispose closes the reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BriviTor
{
    /// <summary>
    /// Reads a comma-separated file record by record. Fields may be quoted with '"' (a doubled quote
    /// inside stands for one, and a quoted field may span lines); empty lines are skipped.
    /// </summary>
    public sealed class CsvReader : IDisposable
    {
        private readonly StreamReader reader;

        public CsvReader(string fileName)
        {
            // The true argument lets a byte order mark in the file override UTF-8.
            reader = new StreamReader(fileName, Encoding.UTF8, true);
        }

        /// <summary>
        /// When true, spaces around unquoted fields are removed.
        /// </summary>
        public bool TrimColumns { get; set; } = true;

        public string[] Fields { get; private set; } = new string[0];

        public int FieldCount => Fields.Length;

        /// <summary>
        /// Moves to the next record; false at the end of the file.
        /// </summary>
        public bool ReadNextRecord()
        {
            string line;
            do
            {
                line = reader.ReadLine();
                if (line == null)
                {
                    // After the end of the file Fields is empty, so FieldCount reads 0 once false
                    // is returned.
                    Fields = new string[0];
                    return false;
                }
            } while (line.Length == 0);

            var fields = new List<string>();
            var field = new StringBuilder();
            // quoted means a quote is still open; wasQuoted means the current field began with a
            // quote, which keeps Finish from trimming it.
            bool quoted = false, wasQuoted = false;
            for (int i = 0; ; i++)
            {
                if (i == line.Length)
                {
                    // ReadLine drops the line break, so a quoted field that spans lines gets a
                    // single '\n'. Setting i to -1 restarts at 0 after the loop's i++. If the file
                    // ends inside a quote, the field is closed as it stands.
                    if (quoted)
                    {
                        string next = reader.ReadLine();
                        if (next != null)
                        {
                            field.Append('\n');
                            line = next;
                            i = -1;
                            continue;
                        }
                    }
                    fields.Add(Finish(field, wasQuoted));
                    break;
                }
                char c = line[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == '"')
                        field.Append(line[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"' && field.ToString().Trim().Length == 0)
                {
                    // An opening quote counts only when nothing but spaces came before it, and
                    // those spaces are dropped. A quote after other text is kept as a plain
                    // character.
                    field.Clear();
                    quoted = wasQuoted = true;
                }
                else if (c == ',')
                {
                    // A comma ends the field, so "a,,b" gives "a", "" and "b", and a trailing
                    // comma gives a final empty field.
                    fields.Add(Finish(field, wasQuoted));
                    field.Clear();
                    wasQuoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            Fields = fields.ToArray();
            return true;
        }

        private string Finish(StringBuilder field, bool wasQuoted)
        {
            return TrimColumns && !wasQuoted ? field.ToString().Trim() : field.ToString();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
