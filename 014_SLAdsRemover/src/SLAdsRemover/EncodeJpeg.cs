/*
 * Encodes a raw Pbgra32 frame into JPEG bytes at quality 60, with a horizontal DPI that keeps a
 * 16:9 or 4:3 display shape.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace SLAdsRemover
{
	/// <summary>
	/// Dependencies:
	/// PresentationCore
	/// WindowsBase
	/// </summary>
	class EncodeJpeg
	{
		static JpegBitmapEncoder Encoder = new JpegBitmapEncoder() { QualityLevel = 60 };
		static byte[] EnBuffer = new byte[1000000];

		public byte[] Encode(IntPtr buffer, int buffer_w, int buffer_h, int buffer_stride, int buffer_size, bool wss)
		{
			// aspect_ratio is the display width in pixels. For 720x576 without wss it is 768, so
			// hor_dpi is 96*720/768 = 90; with wss it is 1024, giving 67.5.
			double aspect_ratio = wss ? (double)buffer_h * 16.0 / 9.0 : (double)buffer_h * 4.0 / 3.0;
			double pix_dpi = 96.0;
			double hor_dpi = pix_dpi * (double)buffer_w / aspect_ratio;
			BitmapSource bitmap = BitmapSource.Create(
				buffer_w, buffer_h, hor_dpi, pix_dpi, PixelFormats.Pbgra32, null,
				buffer, buffer_size, buffer_stride);

			Encoder.Frames.Clear();
			Encoder.Frames.Add(BitmapFrame.Create(bitmap));
			// This stream wraps the fixed 1,000,000-byte buffer and cannot grow, so the encoded
			// output must fit in it.
			MemoryStream ms = new MemoryStream(EnBuffer);
			ms.SetLength(0);

			Encoder.Save(ms);

			return ms.ToArray();
		}
	}
}
