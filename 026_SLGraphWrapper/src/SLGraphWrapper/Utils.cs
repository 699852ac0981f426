using SLGraphServiceLib;
using System;
using System.Runtime.InteropServices;

namespace SLGraphWrapper
{
    internal class Utils
    {
        /// <summary>
        /// Safe to call twice: the pointers and size are reset, so a second call finds nothing to
        /// free. A null media type is ignored.
        /// </summary>
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType != null)
            {
                // formatPtr is freed only when formatSize is non-zero, so a format block with size
                // 0 is never freed here.
                if (mediaType.formatSize != 0)
                {
                    Marshal.FreeCoTaskMem(mediaType.formatPtr);
                    mediaType.formatSize = 0;
                    mediaType.formatPtr = IntPtr.Zero;
                }
                if (mediaType.unkPtr != IntPtr.Zero)
                {
                    Marshal.Release(mediaType.unkPtr);
                    mediaType.unkPtr = IntPtr.Zero;
                }
            }
        }
    }
}
