/*
 * Holds one decoded frame buffer with its frame number, a validity flag and a usage counter. The
 * frame number is -1 until it is set, and the buffer is fixed at construction. The valid flag and
 * usage count start at false and 0, and any caller can change them.
 */
using System.Windows;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Class holds movie shot info
    /// </summary>
    public class MovieReaderShotInfo
    {
        private byte[] _buffer;
        private bool _bValid;
        private int _usingCnt;
        private int _frameNumber = -1;
        public MovieReaderShotInfo(byte[] buffer)
        {
            _buffer = buffer;
        }
        public byte[] Buffer
        {
            get { return _buffer; }
        }
        public int FrameNumber
        {
            get { return _frameNumber; }
            set { _frameNumber = value; }
        }
        public bool Valid
        {
            get { return _bValid; }
            set { _bValid = value; }
        }
        public int UsingCnt
        {
            get { return _usingCnt; }
            set { _usingCnt = value; }
        }
    }
}
