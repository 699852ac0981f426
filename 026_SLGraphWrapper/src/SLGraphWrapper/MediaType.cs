/*
 * Maps DirectShow media GUIDs to the codec names reported for streams. GetNameByGuid first tests
 * the subtype against the codec subtypes and falls back to the major type only when none matches.
 * The uncompressed picture subtypes and the format GUIDs take no part in that naming.
 */
using System;

namespace SLGraphWrapper
{
    /// <summary>
    /// DirectShow media type, subtype and format GUIDs the wrapper recognises, and the stream type
    /// names it reports for them.
    /// </summary>
    class MediaType
    {
        /// <summary>
        /// Major types: Video and Audio decide the MPEG1 name and the fallback name below.
        /// </summary>
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
        public static readonly Guid Audio = new Guid("73647561-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIATYPE_MPEG2_PES = new Guid("E06D8020-DB46-11CF-B4D1-00805F6CBBEA");

        /// <summary>
        /// Uncompressed picture subtypes, which GetNameByGuid never names, so a YUY2 or RGB24 video
        /// stream is reported as plain "Video".
        /// </summary>
        public static readonly Guid MEDIASUBTYPE_RGB32 = new Guid("E436EB7E-524F-11CE-9F53-0020AF0BA770");
        public static readonly Guid MEDIASUBTYPE_ARGB32 = new Guid("773C9AC0-3274-11D0-B724-00AA006C1A01");
        public static readonly Guid MEDIASUBTYPE_RGB24 = new Guid("E436EB7D-524F-11CE-9F53-0020AF0BA770");
        public static readonly Guid MEDIASUBTYPE_RGB565 = new Guid("E436EB7B-524F-11CE-9F53-0020AF0BA770");
        public static readonly Guid MEDIASUBTYPE_RGB555 = new Guid("E436EB7C-524F-11CE-9F53-0020AF0BA770");
        public static readonly Guid MEDIASUBTYPE_YUYV = new Guid("56595559-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_YVYU = new Guid("55595659-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_YUY2 = new Guid("32595559-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_UYVY = new Guid("59565955-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_YV12 = new Guid("32315659-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_IYUV = new Guid("56555949-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_MPEG1Packet = new Guid("E436EB80-524F-11CE-9F53-0020AF0BA770");
        public static readonly Guid MEDIASUBTYPE_MPEG1Payload = new Guid("E436EB81-524F-11CE-9F53-0020AF0BA770");
        public static readonly Guid MEDIASUBTYPE_MPEG2_VIDEO = new Guid("E06D8026-DB46-11CF-B4D1-00805F6CBBEA");
        public static readonly Guid MEDIASUBTYPE_AVC = new Guid("34363248-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_MC_HEVC1 = new Guid("43564548-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_MC_HEVC2 = new Guid("31435648-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_MPEG1AudioPayload = new Guid("00000050-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_PCM = new Guid("00000001-0000-0010-8000-00AA00389B71");
        public static readonly Guid MEDIASUBTYPE_MPEG2_AUDIO = new Guid("E06D802B-DB46-11CF-B4D1-00805F6CBBEA");
        public static readonly Guid MEDIASUBTYPE_DOLBY_AC3 = new Guid("E06D802C-DB46-11CF-B4D1-00805F6CBBEA");
        public static readonly Guid MEDIASUBTYPE_DOLBY_DDPLUS = new Guid("A7FB87AF-2D02-42FB-A4D4-05CD93843BDD");
        public static readonly Guid MEDIASUBTYPE_AAC = new Guid("000000FF-0000-0010-8000-00AA00389B71");

        /// <summary>
        /// Format types: in DirectShow, a media type's formatType names the structure its format
        /// block holds.
        /// </summary>
        public static readonly Guid FORMAT_VideoInfo = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");
        public static readonly Guid FORMAT_VideoInfo2 = new Guid("F72A76A0-EB0A-11D0-ACE4-0000C0CC16BA");
        public static readonly Guid FORMAT_MPEGVideo = new Guid("05589F82-C356-11CE-BF01-00AA0055595A");
        public static readonly Guid FORMAT_MPEG2Video = new Guid("E06D80E3-DB46-11CF-B4D1-00805F6CBBEA");
        public static readonly Guid FORMAT_WaveFormatEx = new Guid("05589F81-C356-11CE-BF01-00AA0055595A");

        /// <summary>
        /// The subtype names the codec; an unknown subtype is named after its major type.
        /// </summary>
        public static string GetNameByGuid(Guid majorType, Guid subType)
        {
            // The MPEG1 packet and payload subtypes serve both kinds of stream, so the major type
            // picks the name. Audio gives "MPEG1 Audio"; any other major type, even an unknown
            // one, gives "MPEG1 Video".
            if (subType == MEDIASUBTYPE_MPEG1Packet || subType == MEDIASUBTYPE_MPEG1Payload)
                return majorType == Audio ? "MPEG1 Audio" : "MPEG1 Video";
            if (subType == MEDIASUBTYPE_MPEG2_VIDEO) return "MPEG2 Video";
            if (subType == MEDIASUBTYPE_AVC) return "AVC Video";
            // Both HEVC subtype GUIDs report the same name.
            if (subType == MEDIASUBTYPE_MC_HEVC1 || subType == MEDIASUBTYPE_MC_HEVC2) return "HEVC Video";
            if (subType == MEDIASUBTYPE_MPEG1AudioPayload) return "MPEG1 Audio";
            if (subType == MEDIASUBTYPE_MPEG2_AUDIO) return "MPEG2 Audio";
            if (subType == MEDIASUBTYPE_DOLBY_AC3) return "AC3 Audio";
            if (subType == MEDIASUBTYPE_DOLBY_DDPLUS) return "E-AC3 Audio";
            if (subType == MEDIASUBTYPE_AAC) return "AAC Audio";
            if (subType == MEDIASUBTYPE_PCM) return "PCM Audio";
            // Reached only when no subtype above matched. For example, RGB24 under Video gives
            // "Video", and an unknown subtype under MEDIATYPE_MPEG2_PES gives "Unknown".
            if (majorType == Video) return "Video";
            if (majorType == Audio) return "Audio";
            return "Unknown";
        }
    }
}
