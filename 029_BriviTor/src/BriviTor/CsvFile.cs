using System;
using System.Collections.Generic;

namespace BriviTor
{
    /// <summary>
    /// One CSV line as its list of fields.
    /// </summary>
    [Serializable]
    public sealed class CsvRecord
    {
        public List<string> Fields { get; } = new List<string>();
    }

    /// <summary>
    /// The records of a CSV file, in order, ready for CsvWriter.
    /// </summary>
    public sealed class CsvFile
    {
        public CsvRecords Records { get; } = new CsvRecords();
    }
}
