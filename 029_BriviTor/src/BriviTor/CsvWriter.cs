using System;
using System.IO;
using System.Linq;
using System.Text;

namespace BriviTor
{
    /// <summary>
    /// Writes a CsvFile: one line a record, fields separated by commas and quoted when they hold a
    /// comma, a quote or a line break.
    /// </summary>
    public sealed class CsvWriter : IDisposable
    {
        public void WriteCsv(CsvFile csvFile, string fileName)
        {
            WriteCsv(csvFile, fileName, Encoding.UTF8);
        }

        public void WriteCsv(CsvFile csvFile, string fileName, Encoding encoding)
        {
            using (var writer = new StreamWriter(fileName, false, encoding))
            {
                foreach (CsvRecord record in csvFile.Records)
                {
                    writer.WriteLine(string.Join(",", record.Fields.Select(Quote)));
                }
            }
        }

        private static string Quote(string field)
        {
            field = field ?? "";
            return field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? field : "\"" + field.Replace("\"", "\"\"") + "\"";
        }

        public void Dispose()
        {
        }
    }
}
