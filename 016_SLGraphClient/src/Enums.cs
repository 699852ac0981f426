/*
 * Int-backed enums for graph states, task states, title engine types and data kinds.
 */
using System;

namespace SLGraphClient
{
    public enum SLGGraphState : int
    {
        Configuration = 0,
        Running = 1,
        Stopped = 2,
    }

    public enum SLGTaskState : int
    {
        Error = 0,
        Stopped = 1,
        Running = 2,
    }

    public enum SLGTitleEngineType : int
    {
        SD = 0,
        HD = 1,
    }

    /// <summary>
    /// Flags enum, so values combine: Raw | RawTS = 5, and Unknown = 0 means no bit is set.
    /// </summary>
    [Flags]
    public enum eDataType : int
    {
        Unknown = 0,
        Raw = 1,
        Encoded = 2,
        RawTS = 4,
    }
}
