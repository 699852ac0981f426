/*
 * Reads a DirectShow AMMediaType that describes a video or audio stream and, when its major type,
 * subtype and format block are recognised, appends child "Param" elements with Name and Value
 * attributes under the given XML stream node. GetVideoStreamInfo and GetAudioStreamInfo are the
 * entry points; the video one hands width, height, frame rate and aspect ratio to
 * GetGeneralVideoInfo or GetGeneralVideoInfo2, depending on which header layout the format block
 * holds. Each entry point checks formatSize against the marshalled struct size before copying the
 * unmanaged format block into a managed struct, and returns false without appending anything when
 * a check fails. xmlStream must belong to a document, because every element is created through its
 * OwnerDocument.
 */
using System;
using System.Xml;

using DirectShowLib;

namespace SLGraphWrapper
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state and may come in any order.
    /// </summary>
    class StreamInfoHelper
    {
        #region General

        /// <summary>
        /// Returns true after writing "Type", the general video params and, for compressed
        /// subtypes, "Bitrate". Recognised cases are: the listed raw subtypes with VideoInfo or
        /// VideoInfo2; MPEG-1 with FORMAT_MPEGVideo; MPEG-2 and AVC with FORMAT_MPEG2Video; and
        /// HEVC with VideoInfo2. Anything else returns false.
        /// </summary>
        public static bool GetVideoStreamInfo(XmlNode xmlStream, AMMediaType mediaType)
        {
            // MPEG2_PES is let through next to Video, so a stream with that major type is still
            // classified by its subtype below.
            if (mediaType.majorType != MediaType.Video && mediaType.majorType != MediaType.MEDIATYPE_MPEG2_PES)
                return false; // unknown stream

            // Uncompressed subtypes: no "Bitrate" param is written for them, only Type, Width,
            // Height, Frame rate and, for VideoInfo2, Aspect ratio.
            if (mediaType.subType == MediaType.MEDIASUBTYPE_RGB32 ||
                mediaType.subType == MediaType.MEDIASUBTYPE_ARGB32 ||
                mediaType.subType == MediaType.MEDIASUBTYPE_RGB24 ||
                mediaType.subType == MediaType.MEDIASUBTYPE_YUYV ||
                mediaType.subType == MediaType.MEDIASUBTYPE_YVYU ||
                mediaType.subType == MediaType.MEDIASUBTYPE_YUY2 ||
                mediaType.subType == MediaType.MEDIASUBTYPE_UYVY ||
                mediaType.subType == MediaType.MEDIASUBTYPE_YV12 ||
                mediaType.subType == MediaType.MEDIASUBTYPE_RGB565 ||
                mediaType.subType == MediaType.MEDIASUBTYPE_RGB555 ||
                mediaType.subType == MediaType.MEDIASUBTYPE_IYUV)
            {
                if (mediaType.formatType == MediaType.FORMAT_VideoInfo)
                {
                    // Without this size check PtrToStructure could read past the end of the format
                    // block. A block smaller than the struct is treated as an unknown stream.
                    if (mediaType.formatSize < System.Runtime.InteropServices.Marshal.SizeOf(typeof(VideoInfoHeader)))
                        return false; // unknown stream

                    // PtrToStructure copies the unmanaged bytes into a new managed struct, so
                    // later reads use this copy and not formatPtr.
                    VideoInfoHeader header = (VideoInfoHeader)System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader));

                    // Child order follows append order, so "Type" always comes before the size and
                    // rate params written by the helper.
                    XmlNode node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                    XmlHelper.AppendAttribute(node, "Name", "Type");
                    XmlHelper.AppendAttribute(node, "Value", "Video (raw data)");

                    // A VideoInfoHeader carries no aspect ratio, so this path writes Width, Height
                    // and Frame rate only.
                    GetGeneralVideoInfo(xmlStream, header);

                    return true;
                }
                else if (mediaType.formatType == MediaType.FORMAT_VideoInfo2)
                {
                    if (mediaType.formatSize < System.Runtime.InteropServices.Marshal.SizeOf(typeof(VideoInfoHeader2)))
                        return false; // unknown stream

                    VideoInfoHeader2 header = (VideoInfoHeader2)System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader2));

                    XmlNode node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                    XmlHelper.AppendAttribute(node, "Name", "Type");
                    XmlHelper.AppendAttribute(node, "Value", "Video (raw data)");

                    // The VideoInfoHeader2 helper adds an "Aspect ratio" param after the frame
                    // rate.
                    GetGeneralVideoInfo2(xmlStream, header);

                    return true;
                }
                else
                    return false;
            }
            else if (mediaType.subType == MediaType.MEDIASUBTYPE_MPEG1Packet ||
                     mediaType.subType == MediaType.MEDIASUBTYPE_MPEG1Payload)
            {
                // MPEG-1 video is accepted only with the FORMAT_MPEGVideo layout. The size is
                // checked against the whole Mpeg1VideoInfo, not just its embedded header.
                if ((mediaType.formatType != MediaType.FORMAT_MPEGVideo) ||
                    (mediaType.formatSize < System.Runtime.InteropServices.Marshal.SizeOf(typeof(Mpeg1VideoInfo))))
                    return false; // unknown stream

                Mpeg1VideoInfo header = (Mpeg1VideoInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, typeof(Mpeg1VideoInfo));

                XmlNode node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Type");
                XmlHelper.AppendAttribute(node, "Value", "Mpeg1 video");

                // hdr is the VideoInfoHeader embedded in Mpeg1VideoInfo, so the same dimension and
                // frame-rate logic as raw VideoInfo applies.
                GetGeneralVideoInfo(xmlStream, header.hdr);

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Bitrate");
                // BitRate is treated as bits per second: 2,500,000 gives "2.50 Mbit/sec", 384,000
                // gives "384.00 Kbit/sec", and exactly 1,000,000 gives "1.00 Mbit/sec". Zero falls
                // to the Kbit branch as "0.00 Kbit/sec".
                if (header.hdr.BitRate >= 1000000)
                    XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Mbit/sec", (header.hdr.BitRate / 1000000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
                else
                    XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Kbit/sec", (header.hdr.BitRate / 1000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));

                return true;
            }
            else if (mediaType.subType == MediaType.MEDIASUBTYPE_MPEG2_VIDEO)
            {
                // MPEG-2 video needs the FORMAT_MPEG2Video layout, whose hdr is a
                // VideoInfoHeader2, so this stream also gets an aspect ratio.
                if ((mediaType.formatType != MediaType.FORMAT_MPEG2Video) ||
                    (mediaType.formatSize < System.Runtime.InteropServices.Marshal.SizeOf(typeof(Mpeg2VideoInfo))))
                    return false; // unknown stream

                Mpeg2VideoInfo header = (Mpeg2VideoInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, typeof(Mpeg2VideoInfo));

                XmlNode node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Type");
                XmlHelper.AppendAttribute(node, "Value", "Mpeg2 video");

                // Uses the VideoInfoHeader2 inside Mpeg2VideoInfo for the dimensions, frame rate
                // and aspect ratio.
                GetGeneralVideoInfo2(xmlStream, header.hdr);

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Bitrate");
                if (header.hdr.BitRate >= 1000000)
                    XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Mbit/sec", (header.hdr.BitRate / 1000000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
                else
                    XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Kbit/sec", (header.hdr.BitRate / 1000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));

                return true;
            }
            else if (mediaType.subType == MediaType.MEDIASUBTYPE_AVC)
            {
                // AVC uses the same Mpeg2VideoInfo layout and the same checks as MPEG-2 video.
                // Only the Type label differs.
                if ((mediaType.formatType != MediaType.FORMAT_MPEG2Video) ||
                    (mediaType.formatSize < System.Runtime.InteropServices.Marshal.SizeOf(typeof(Mpeg2VideoInfo))))
                    return false; // unknown stream

                Mpeg2VideoInfo header = (Mpeg2VideoInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, typeof(Mpeg2VideoInfo));

                XmlNode node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Type");
                XmlHelper.AppendAttribute(node, "Value", "AVC (H264) video");

                GetGeneralVideoInfo2(xmlStream, header.hdr);

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Bitrate");
                if (header.hdr.BitRate >= 1000000)
                    XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Mbit/sec", (header.hdr.BitRate / 1000000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
                else
                    XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Kbit/sec", (header.hdr.BitRate / 1000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));

                return true;
            }
            else if (mediaType.subType == MediaType.MEDIASUBTYPE_MC_HEVC1 || mediaType.subType == MediaType.MEDIASUBTYPE_MC_HEVC2)
            {
                // HEVC is recognised only with a VideoInfo2 block of sufficient size. Otherwise
                // control skips this block and reaches the final return false, having appended
                // nothing.
                if ((mediaType.formatType == MediaType.FORMAT_VideoInfo2) &&
                    (mediaType.formatSize >= System.Runtime.InteropServices.Marshal.SizeOf(typeof(VideoInfoHeader2))))
                {
                    XmlNode node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                    XmlHelper.AppendAttribute(node, "Name", "Type");
                    XmlHelper.AppendAttribute(node, "Value", "HEVC (H265) video");

                    // Unlike the other branches, the Type param is appended before the struct is
                    // read. This is harmless because the size check has already passed.
                    VideoInfoHeader2 header = (VideoInfoHeader2)System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader2));
                    GetGeneralVideoInfo2(xmlStream, header);

                    node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                    XmlHelper.AppendAttribute(node, "Name", "Bitrate");
                    // Same thresholds as the other bitrate params, but read straight from the
                    // VideoInfoHeader2, since there is no wrapping struct here.
                    if (header.BitRate >= 1000000)
                        XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Mbit/sec", (header.BitRate / 1000000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
                    else
                        XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Kbit/sec", (header.BitRate / 1000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));

                    return true; // we know this stream
                }
            }

            // Reached by any subtype not listed above and by HEVC without a usable VideoInfo2
            // block.
            return false;
        }

        /// <summary>
        /// Writes Width, Height and Frame rate from a VideoInfoHeader. It returns nothing and
        /// always appends exactly three params.
        /// </summary>
        public static void GetGeneralVideoInfo(XmlNode xmlStream, VideoInfoHeader videoInfo)
        {
            XmlNode node;

            // Dimensions come from the first non-empty source: SrcRect, then TargetRect, then the
            // bitmap header. For example, SrcRect 0,0,1920,1080 yields Width 1920 and Height 1080.
            // An all-zero SrcRect fails the strict comparisons, so the next source is tried.
            if ((videoInfo.SrcRect.Bottom > videoInfo.SrcRect.Top) &&
                (videoInfo.SrcRect.Right > videoInfo.SrcRect.Left))
            {
                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Width");
                XmlHelper.AppendAttribute(node, "Value", (videoInfo.SrcRect.Right - videoInfo.SrcRect.Left).ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Height");
                XmlHelper.AppendAttribute(node, "Value", (videoInfo.SrcRect.Bottom - videoInfo.SrcRect.Top).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if ((videoInfo.TargetRect.Bottom > videoInfo.TargetRect.Top) &&
                     (videoInfo.TargetRect.Right > videoInfo.TargetRect.Left))
            {
                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Width");
                XmlHelper.AppendAttribute(node, "Value", (videoInfo.TargetRect.Right - videoInfo.TargetRect.Left).ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Height");
                XmlHelper.AppendAttribute(node, "Value", (videoInfo.TargetRect.Bottom - videoInfo.TargetRect.Top).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                // Last fallback: the bitmap header's values are written exactly as stored, so any
                // sign in Height carries through to the output.
                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Width");
                XmlHelper.AppendAttribute(node, "Value", videoInfo.BmiHeader.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Height");
                XmlHelper.AppendAttribute(node, "Value", videoInfo.BmiHeader.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
            XmlHelper.AppendAttribute(node, "Name", "Frame rate");
            // AvgTimePerFrame is in 100-nanosecond units, so 10,000,000 divided by it gives frames
            // per second. For example, 333,667 gives "29.97 fps" and 400,000 gives "25.00 fps".
            // Zero writes "Unknown" rather than dividing by zero.
            if (videoInfo.AvgTimePerFrame != 0)
                XmlHelper.AppendAttribute(node, "Value", string.Format("{0} fps", ((double)10000000 / videoInfo.AvgTimePerFrame).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
            else
                XmlHelper.AppendAttribute(node, "Value", "Unknown");
        }

        /// <summary>
        /// Same as GetGeneralVideoInfo for a VideoInfoHeader2, with a fourth "Aspect ratio" param
        /// appended last.
        /// </summary>
        public static void GetGeneralVideoInfo2(XmlNode xmlStream, VideoInfoHeader2 videoInfo)
        {
            XmlNode node;

            // Uses the same SrcRect, then TargetRect, then bitmap header fallback order as
            // GetGeneralVideoInfo, so both header layouts report sizes consistently.
            if ((videoInfo.SrcRect.Bottom > videoInfo.SrcRect.Top) &&
                (videoInfo.SrcRect.Right > videoInfo.SrcRect.Left))
            {
                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Width");
                XmlHelper.AppendAttribute(node, "Value", (videoInfo.SrcRect.Right - videoInfo.SrcRect.Left).ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Height");
                XmlHelper.AppendAttribute(node, "Value", (videoInfo.SrcRect.Bottom - videoInfo.SrcRect.Top).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else if ((videoInfo.TargetRect.Bottom > videoInfo.TargetRect.Top) &&
                     (videoInfo.TargetRect.Right > videoInfo.TargetRect.Left))
            {
                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Width");
                XmlHelper.AppendAttribute(node, "Value", (videoInfo.TargetRect.Right - videoInfo.TargetRect.Left).ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Height");
                XmlHelper.AppendAttribute(node, "Value", (videoInfo.TargetRect.Bottom - videoInfo.TargetRect.Top).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            else
            {
                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Width");
                XmlHelper.AppendAttribute(node, "Value", videoInfo.BmiHeader.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Height");
                XmlHelper.AppendAttribute(node, "Value", videoInfo.BmiHeader.Height.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
            XmlHelper.AppendAttribute(node, "Name", "Frame rate");
            // Same 100-nanosecond conversion as in GetGeneralVideoInfo. A zero duration is
            // reported as "Unknown".
            if (videoInfo.AvgTimePerFrame != 0)
                XmlHelper.AppendAttribute(node, "Value", string.Format("{0} fps", ((double)10000000 / videoInfo.AvgTimePerFrame).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
            else
                XmlHelper.AppendAttribute(node, "Value", "Unknown");

            node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
            XmlHelper.AppendAttribute(node, "Name", "Aspect ratio");
            // "None" is written only when both parts are zero. If only one is zero, it is written
            // as is: for example, 16 and 0 gives "16:0", and 16 and 9 gives "16:9".
            if ((videoInfo.PictAspectRatioX == 0) &&
                (videoInfo.PictAspectRatioY == 0))
                XmlHelper.AppendAttribute(node, "Value", "None");
            else
                XmlHelper.AppendAttribute(node, "Value", string.Format("{0}:{1}", videoInfo.PictAspectRatioX, videoInfo.PictAspectRatioY));
        }

        /// <summary>
        /// Audio counterpart of GetVideoStreamInfo. It returns true after writing Type, Channels
        /// and Samples per second, plus Bitrate for every recognised subtype except PCM.
        /// Unrecognised subtypes or undersized format blocks return false with nothing appended.
        /// </summary>
        public static bool GetAudioStreamInfo(XmlNode xmlStream, AMMediaType mediaType)
        {
            // As with video, MPEG2_PES is accepted as a major type so the subtype decides the
            // outcome.
            if (mediaType.majorType != MediaType.Audio && mediaType.majorType != MediaType.MEDIATYPE_MPEG2_PES)
                return false; // unknown stream

            // The three MPEG-1 subtypes expect an Mpeg1WaveFormat inside a FORMAT_WaveFormatEx
            // block, so the size is checked against that larger struct.
            if (mediaType.subType == MediaType.MEDIASUBTYPE_MPEG1Packet ||
                mediaType.subType == MediaType.MEDIASUBTYPE_MPEG1Payload ||
                mediaType.subType == MediaType.MEDIASUBTYPE_MPEG1AudioPayload)
            {
                if ((mediaType.formatType != MediaType.FORMAT_WaveFormatEx) ||
                    (mediaType.formatSize < System.Runtime.InteropServices.Marshal.SizeOf(typeof(Mpeg1WaveFormat))))
                    return false; // unknown stream

                Mpeg1WaveFormat header = (Mpeg1WaveFormat)System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, typeof(Mpeg1WaveFormat));

                XmlNode node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Type");
                // Values 1, 2 and 4 map to Layers 1, 2 and 3. Any other value, including 0 or a
                // combination such as 6, gets the plain "Mpeg1 audio" label.
                switch (header.fwHeadLayer)
                {
                    default: XmlHelper.AppendAttribute(node, "Value", "Mpeg1 audio"); break;
                    case 1: XmlHelper.AppendAttribute(node, "Value", "Mpeg1 audio - Layer 1"); break;
                    case 2: XmlHelper.AppendAttribute(node, "Value", "Mpeg1 audio - Layer 2"); break;
                    case 4: XmlHelper.AppendAttribute(node, "Value", "Mpeg1 audio - Layer 3"); break;
                }

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Channels");
                // Channel count and sample rate come from wfx, the WaveFormatEx embedded at the
                // start of Mpeg1WaveFormat.
                XmlHelper.AppendAttribute(node, "Value", header.wfx.nChannels.ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Samples per second");
                XmlHelper.AppendAttribute(node, "Value", header.wfx.nSamplesPerSec.ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Bitrate");
                // dwHeadBitrate is treated as bits per second: 128,000 gives "128.00 Kbit/sec" and
                // 1,536,000 gives "1.54 Mbit/sec".
                if (header.dwHeadBitrate >= 1000000)
                    XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Mbit/sec", (header.dwHeadBitrate / 1000000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
                else
                    XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Kbit/sec", (header.dwHeadBitrate / 1000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));

                return true;
            }
            else if ((mediaType.subType == MediaType.MEDIASUBTYPE_PCM) ||
                     (mediaType.subType == MediaType.MEDIASUBTYPE_MPEG2_AUDIO) ||
                     (mediaType.subType == MediaType.MEDIASUBTYPE_DOLBY_AC3) ||
                     (mediaType.subType == MediaType.MEDIASUBTYPE_DOLBY_DDPLUS) ||
                     (mediaType.subType == MediaType.MEDIASUBTYPE_AAC))
            {
                // Only the base WaveFormatEx size is required here. Any extra bytes the block
                // holds beyond the struct are ignored.
                if ((mediaType.formatType != MediaType.FORMAT_WaveFormatEx) ||
                    (mediaType.formatSize < System.Runtime.InteropServices.Marshal.SizeOf(typeof(WaveFormatEx))))
                    return false; // unknown stream

                WaveFormatEx header = (WaveFormatEx)System.Runtime.InteropServices.Marshal.PtrToStructure(mediaType.formatPtr, typeof(WaveFormatEx));

                XmlNode node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Type");
                // This chain covers every subtype admitted by the condition above, so the Type
                // param always receives a Value.
                if (mediaType.subType == MediaType.MEDIASUBTYPE_PCM)
                    XmlHelper.AppendAttribute(node, "Value", "PCM");
                else if (mediaType.subType == MediaType.MEDIASUBTYPE_MPEG2_AUDIO)
                    XmlHelper.AppendAttribute(node, "Value", "Mpeg2 audio");
                else if (mediaType.subType == MediaType.MEDIASUBTYPE_DOLBY_AC3)
                    XmlHelper.AppendAttribute(node, "Value", "AC3 audio");
                else if (mediaType.subType == MediaType.MEDIASUBTYPE_DOLBY_DDPLUS)
                    XmlHelper.AppendAttribute(node, "Value", "E-AC3 audio");
                else if (mediaType.subType == MediaType.MEDIASUBTYPE_AAC)
                    XmlHelper.AppendAttribute(node, "Value", "AAC audio");

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Channels");
                XmlHelper.AppendAttribute(node, "Value", header.nChannels.ToString(System.Globalization.CultureInfo.InvariantCulture));

                node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                XmlHelper.AppendAttribute(node, "Name", "Samples per second");
                XmlHelper.AppendAttribute(node, "Value", header.nSamplesPerSec.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // PCM gets no Bitrate param. Every other subtype in this branch derives one from
                // the average byte rate.
                if (mediaType.subType != MediaType.MEDIASUBTYPE_PCM)
                {
                    // Multiplying by 8.0 works in double, so a large byte rate cannot overflow.
                    // For example, 48,000 bytes per second gives 384,000, written as "384.00
                    // Kbit/sec", and 768,000 gives 6,144,000, written as "6.14 Mbit/sec".
                    double bitrate = header.nAvgBytesPerSec * 8.0;

                    node = xmlStream.AppendChild(xmlStream.OwnerDocument.CreateElement("Param"));
                    XmlHelper.AppendAttribute(node, "Name", "Bitrate");
                    if (bitrate >= 1000000)
                        XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Mbit/sec", (bitrate / 1000000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
                    else
                        XmlHelper.AppendAttribute(node, "Value", string.Format("{0} Kbit/sec", (bitrate / 1000.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
                }

                return true;
            }

            // Reached by any audio subtype not listed in the two branches above.
            return false;
        }

        #endregion
    }
}
