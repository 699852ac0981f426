/*
 * Reads a text file line by line and accepts it as CSV only if one separator appears the same
 * number of times on every line that contains it. The separators are tried in this order:
 * semicolon, comma, then tab. ReadFile returns the raw lines and reports the separator it chose.
 * It returns null for an empty file, for a file with no consistent separator, or after any
 * exception, which is written to Trace. StripEnding removes matching outer quote characters from a
 * single field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace TitlePluginsInterfaces.Helpers
{
    public static class CSVReadHelper
    {
        /// <summary>
        /// Method CheckSeparator - Проверяем, делит ли символ CSV файл по строкам
        /// </summary>
        public static bool CheckSeparator(List<string> data, char value)
        {
            int max = 0;
            int total = 0;
            int lines = 0;
            foreach (var line in data)
            {
                int count = 0;
                int pos = -1;
                while ((pos = line.IndexOf(value, pos + 1)) > 0)
                    count++;
                if (count > 0)
                {
                    if (count > max)
                        max = count;
                    total += count;
                    lines++;
                }
            }
            return (lines > 0 && max * lines == total);
        }

        public static string StripEnding(string text)
        {
            // Only strings longer than two characters with the same quote at both ends change.
            // Trim then removes every repeat of that quote at either end, so 'ab' becomes ab.
            if (text.Length > 2 && ((text[0] == '"' && text[text.Length - 1] == '"') || (text[0] == '\'' && text[text.Length - 1] == '\'')))
                return text.Trim(text[0]);
            return text;
        }

        public static List<string> ReadFile(string csvFileName, out char separator)
        {
            List<string> res = new List<string>();
            // Stays '\0' on every null return, so callers must check the list before using the
            // separator.
            separator = '\0';
            try
            {
                using (StreamReader sourceFile = File.OpenText(csvFileName))
                {
                    // Чтение данных из CSV фоайла
                    while (!sourceFile.EndOfStream)
                    {
                        string line = sourceFile.ReadLine();
                        res.Add(line);
                    }

                    // An empty file is rejected before any separator test. CheckSeparator would
                    // fail on it anyway, because lines would be 0.
                    if (res.Count == 0)
                    {
                        return null;
                    }

                    if (CheckSeparator(res, ';'))
                        separator = ';';
                    else if (CheckSeparator(res, ','))
                        separator = ',';
                    else if (CheckSeparator(res, '\t'))
                        separator = '\t';
                    else
                    {
                        return null;
                    }

                    // Да это CSV формат!
                    return res;
                }
            }
            catch(Exception ex)
            {
                Trace.WriteLine(string.Format("\nException on CSV file parsing file='{0}', ERROR='{1}'\n", csvFileName, ex.Message));
                return null;
            }
        }
    }
}
