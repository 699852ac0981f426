// Stand-in for the title engine's render target and its preview interface
// (SLTitleRunTimeInterfaces.ISLTitleServerPreview). The real engine is a renderer; this one draws
// the playing objects' regions of the managers initialised on it as boxes with their task text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using SLTitleHelperLib;
using SLTMTitleCommon;
using SLTMTitleRunTime;

namespace SLTitleRunTimeInterfaces
{
    public interface ISLTitleServerPreview
    {
        void GetPreviewShot(int width, int height, CTitleShotDataType type, int size, IntPtr buffer);
    }
}

namespace SLTMTitleRunTime
{
    public class TitleRenderTarget : SLTitleRunTimeInterfaces.ISLTitleServerPreview
    {
        readonly List<TitleProjectMgr> _managers = new List<TitleProjectMgr>();

        public TitleRenderTarget(int width, int height)
        {
            FrameSize = new Size(width, height);
        }

        public Size FrameSize { get; set; }

        internal void Attach(TitleProjectMgr mgr) { lock (_managers) _managers.Add(mgr); }
        internal void Detach(TitleProjectMgr mgr) { lock (_managers) _managers.Remove(mgr); }

        /// <summary>Draws the frame scaled to the given size.</summary>
        public void Render(Graphics g, int width, int height)
        {
            g.Clear(Color.Black);
            if (FrameSize.Width <= 0 || FrameSize.Height <= 0)
                return;
            g.ScaleTransform((float)width / FrameSize.Width, (float)height / FrameSize.Height);
            using (Font font = new Font(FontFamily.GenericSansSerif, 24))
            lock (_managers)
                foreach (TitleProjectMgr mgr in _managers)
                    foreach (TitleObject obj in mgr.Objects)
                    {
                        if (obj.Status != SLTMRunTimeStatus.SLTMStatusPlay)
                            continue;
                        TitleRegionsCollection.ITitleRegionsCollectionEnumerator en = obj.GetEnumerator();
                        while (en.MoveNext())
                        {
                            TitleRegionRunTime region = en.Current as TitleRegionRunTime;
                            if (region == null || region.Hidden)
                                continue;
                            g.FillRectangle(Brushes.DarkBlue, region.Rect);
                            g.DrawString(region.Task ?? obj.Task ?? region.Name, font, Brushes.White, region.Rect);
                        }
                    }
        }

        public void GetPreviewShot(int width, int height, CTitleShotDataType type, int size, IntPtr buffer)
        {
            if (type != CTitleShotDataType.TitleShotDataType_BGRA || size < width * height * 4)
                throw new ArgumentException("Only a BGRA shot of width*height*4 bytes is made.");
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    Render(g, width, height);
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                try
                {
                    byte[] row = new byte[width * 4];
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                        Marshal.Copy(row, 0, buffer + y * width * 4, row.Length);
                    }
                }
                finally
                {
                    bitmap.UnlockBits(data);
                }
            }
        }
    }
}
