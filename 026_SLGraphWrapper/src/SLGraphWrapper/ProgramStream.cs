using System.Collections.Generic;

namespace SLGraphWrapper
{
    /// <summary>
    /// One stream of an input program as configured or as found by the parser.
    /// </summary>
    class ProgramStream
    {
        public ProgramStream(uint pid, string type, string language, string name, int isScrambled, byte serviceType, byte isRunning)
        {
            PID = pid;
            Type = type;
            Language = language;
            Name = name;
            IsScrambled = isScrambled;
            ServiceType = serviceType;
            IsRunning = isRunning;
        }

        public uint PID { get; }
        public string Type { get; }
        public string Language { get; }
        public string Name { get; }
        public int IsScrambled { get; }
        public byte ServiceType { get; }
        public byte IsRunning { get; }
        public List<ProgramSubstream> Substreams { get; } = new List<ProgramSubstream>();
    }

    /// <summary>
    /// One elementary stream inside a transport stream program, with its encoder settings.
    /// </summary>
    class ProgramSubstream
    {
        public ProgramSubstream(uint pid, int streamInfo, string language, int avrBitRate, string settings)
        {
            PID = pid;
            StreamInfo = streamInfo;
            Language = language;
            AvrBitRate = avrBitRate;
            Settings = settings;
        }

        public uint PID { get; }
        public int StreamInfo { get; }
        public string Language { get; }
        public int AvrBitRate { get; }
        public string Settings { get; }
    }
}
