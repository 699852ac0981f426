namespace LanvaRex
{
    /// <summary>
    /// Times of an input's last rise and fall, for a trigger held back until then.
    /// </summary>
    public interface ISLInputGPITime
    {
        void GetLastChangeTime(out int pTimeUp, out int pTimeDown);
    }

    /// <summary>
    /// One polled GPI input and the counters last read from it. Fields, not properties: the GPI
    /// thread passes them as out arguments.
    /// </summary>
    public class InputGPIDesc
    {
        public CalroZo.ISLInputGPI InputGPI;
        public ISLInputGPITime InputGPITime;
        public string GPIName;
        public int CountUp;
        public int CountDown;
        public int StateUp;
        public int TimeUp;
        public int TimeDown;
        public bool AtTime;
    }
}
