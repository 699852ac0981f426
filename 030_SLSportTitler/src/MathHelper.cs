namespace SLSportTitler
{
    /// <summary>
    /// Copies of frame rectangles between buffers with their own strides (bytes per row).
    /// </summary>
    static class MathHelper
    {
        /// <summary>
        /// Copies widthBytes bytes of each of height rows.
        /// </summary>
        public static unsafe void CopyPart(int widthBytes, int height, byte* pDst, int dstStride, byte* pSrc, int srcStride)
        {
            for (int y = 0; y < height; y++)
            {
                System.Buffer.MemoryCopy(pSrc + y * srcStride, pDst + y * dstStride, widthBytes, widthBytes);
            }
        }

        /// <summary>
        /// Writes one field (the even rows when upperField, else the odd rows) from a full frame,
        /// each row filtered 1-2-1 with the rows above and below it to keep thin lines from
        /// flickering; the first and last rows stand in for their missing neighbours.
        /// </summary>
        public static unsafe void Filter121(int widthBytes, int height, byte* pDst, int dstStride, byte* pSrc, int srcStride, bool upperField)
        {
            for (int y = upperField ? 0 : 1; y < height; y += 2)
            {
                byte* above = pSrc + (y > 0 ? y - 1 : y) * srcStride;
                byte* row = pSrc + y * srcStride;
                byte* below = pSrc + (y < height - 1 ? y + 1 : y) * srcStride;
                byte* dst = pDst + y * dstStride;
                for (int x = 0; x < widthBytes; x++)
                {
                    dst[x] = (byte)((above[x] + 2 * row[x] + below[x] + 2) >> 2);
                }
            }
        }
    }
}
