/*
 * A serializable list of CsvRecord items that adds no members.
 */
using System;
using System.Collections.Generic;

namespace BriviTor
{
    [Serializable]
    public sealed class CsvRecordCollection : List<CsvRecord>
    { }
}
