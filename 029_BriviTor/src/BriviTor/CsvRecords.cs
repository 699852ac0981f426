/*
 * Declares a list of CsvRecord items, marked serializable, that adds no members of its own.
 */
using System.Collections.Generic;

namespace BriviTor {
  [System.Serializable()]
  public sealed class CsvRecords : List<CsvRecord> { 
	}
}
