using SLGraphClient;

namespace RemultiplexerSimpleNS
{
    /// <summary>
    /// One program of the demultiplexed input, as the main window shows it: its program number
    /// (Pid), whether it goes straight to the multiplexer or through processing graphs (NR + VP, or
    /// a splicer), and the configurations of its per-program receive and send devices.
    /// </summary>
    public class InputProgram
    {
        public InputProgram(SLGInputProgram program)
        {
            Pid = program.Index;
        }

        public InputProgram(SLGProgram program)
        {
            Pid = program.Index;
        }

        public uint Pid { get; private set; }
        public bool DirectConnect { get; set; }
        public bool Connected { get; set; }
        public bool IsSplicing { get; set; }
        public string InputDeviceConfig { get; set; }
        public string OutputDeviceConfig { get; set; }
    }
}
