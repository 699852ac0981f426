/*
 * Pairs a frame byte buffer with its global shot number; the buffer reference is kept as passed,
 * not copied.
 */
namespace TitlePluginsInterfaces
{
    public class ShotInfo
    {
        private byte[] m_buffer;
        private int m_globalShotNumber;

        public ShotInfo(byte[] buffer, int globalShotNumber)
        {
            m_buffer = buffer;
            m_globalShotNumber = globalShotNumber;
        }

        public byte[] Buffer
        {
            get { return m_buffer; }
        }

        public int GlobalShotNumber
        {
            get { return m_globalShotNumber; }
        }
    }
}
