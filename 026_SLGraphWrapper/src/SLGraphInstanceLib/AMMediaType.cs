using System;
using System.Runtime.InteropServices;

namespace SLGraphWrapper
{
    /// <summary>
    /// The media type an engine stream reports (AM_MEDIA_TYPE layout). The format block and the
    /// unknown pointer are owned by the receiver and freed through Utils.FreeAMMediaType.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)]
        public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;
    }
}
