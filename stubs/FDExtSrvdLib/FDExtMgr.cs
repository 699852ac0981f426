// Stand-in for the video-board manager COM server (coclass FDExtSrvdLib.FDExtMgr, CLSID 2934125D-...), a
// device that can't be had here: one board with two title engines, their composer outputs (video-mix
// sources) and two inputs. Video sources give moving colour bars (BGRA fields) at 25 frames a second.
// Only the members the parts call. Present is false only where a test takes the server away.
using System;
using System.Runtime.InteropServices;

namespace FDExtSrvdLib
{
    public class FDExtMgr
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
        private const string BoardName = "Board1", BoardType = "SD";

        private static readonly object[][] s_objects =
        {
            // type, registry name, name, friendly name
            new object[] { CFDObjType.FDObjType_Board, "Board", "Board", "Board 1" },
            new object[] { CFDObjType.FDObjType_TitleTarget, "TitleTarget1", "TE1", "Program 1" },
            new object[] { CFDObjType.FDObjType_TitleTarget, "TitleTarget2", "TE2", "Program 2" },
            new object[] { CFDObjType.FDObjType_VideoMixSrc, "VideoMixSrc1", "Mix1", "Program 1" },
            new object[] { CFDObjType.FDObjType_VideoMixSrc, "VideoMixSrc2", "Mix2", "Program 2" },
            new object[] { CFDObjType.FDObjType_VideoSrc, "VideoSrc1", "In1", "Input 1" },
            new object[] { CFDObjType.FDObjType_VideoSrc, "VideoSrc2", "In2", "Input 2" },
        };

        /// <summary>False makes creating the server fail as an unregistered COM class does.</summary>
        public static bool Present = true;

        public FDExtMgr()
        {
            if (!Present)
                throw new COMException("Class not registered", REGDB_E_CLASSNOTREG);
        }

        public int FDObjectsCount
        {
            get { return s_objects.Length; }
        }

        /// <summary>The first object of the type at or after pnIndex; pnIndex moves past it. None left: an error.</summary>
        public CFDObjectInfo get_NextValidFDObjectInfo(ref int pnIndex, CFDObjType type)
        {
            for (int i = Math.Max(pnIndex, 0); i < s_objects.Length; i++)
            {
                if (type == CFDObjType.FDObjType_Any || (CFDObjType)s_objects[i][0] == type)
                {
                    pnIndex = i + 1;
                    return Info(i);
                }
            }
            pnIndex = s_objects.Length;
            throw new COMException("No more objects", unchecked((int)0x80070103));
        }

        /// <summary>The board's names are the same in every language.</summary>
        public void TranslateFDObjectInfo(uint lcid, ref CFDObjectInfo info)
        {
        }

        public void GetObjectFullName(ref CFDObjectInfo info, out string name)
        {
            name = Text(info.m_BoardName) + "\\" + Text(info.m_FDObjName);
        }

        /// <summary>The video source at a board index (as get_NextValidFDObjectInfo counts) as a capture object.</summary>
        public object get_FDObjectByIndex(int index, CFDObjType type)
        {
            if (index < 0 || index >= s_objects.Length || (CFDObjType)s_objects[index][0] != type
                || (type != CFDObjType.FDObjType_VideoSrc && type != CFDObjType.FDObjType_VideoMixSrc))
                throw new ArgumentException("No capture object at " + index, "index");
            return new CaptureVideo(index);
        }

        private static CFDObjectInfo Info(int i)
        {
            return new CFDObjectInfo
            {
                m_Valid = 1,
                m_FDObjType = (CFDObjType)s_objects[i][0],
                m_FDObjRegName = Chars((string)s_objects[i][1]),
                m_FDObjName = Chars((string)s_objects[i][2]),
                m_FDObjFriendlyName = Chars((string)s_objects[i][3]),
                m_BoardIndex = 0,
                m_IndexInBoard = i,
                m_BoardName = Chars(BoardName),
                m_BoardType = Chars(BoardType),
            };
        }

        private static ushort[] Chars(string s)
        {
            var a = new ushort[128];
            for (int i = 0; i < s.Length && i < a.Length - 1; i++)
                a[i] = s[i];
            return a;
        }

        private static string Text(ushort[] a)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < a.Length && a[i] != 0; i++)
                sb.Append((char)a[i]);
            return sb.ToString();
        }

        /// <summary>A PAL source: 720x576 at 25 frames a second, fields of 288 lines.</summary>
        private class CaptureVideo : IFDCaptureVideo
        {
            private const int DX = 720, DY = 576;
            private static readonly DateTime s_start = DateTime.UtcNow;
            private readonly int _source;

            public CaptureVideo(int source)
            {
                _source = source;
            }

            private static ulong Now
            {
                get { return (ulong)((DateTime.UtcNow - s_start).Ticks / TimeSpan.FromMilliseconds(40).Ticks); }
            }

            /// <summary>Writes the current field (BGRA only) to Buffer and following bytes; gives its frame number.</summary>
            public unsafe void FDReadVideoFieldData(out byte Buffer, uint cb, ref ulong pFrameNumber, out ulong pWSSFlags, CFDCaptureVideoFormat DataFormat, sbyte UpperField)
            {
                Buffer = 0;
                pWSSFlags = 0;
                if (DataFormat != CFDCaptureVideoFormat.FDCaptureVideoFormat_BGRA || cb < DX * DY / 2 * 4)
                    throw new ArgumentException("Only BGRA fields into a buffer of a field's size");
                ulong frame = Now;
                fixed (byte* p = &Buffer)
                {
                    for (int y = 0; y < DY / 2; y++)
                        for (int x = 0; x < DX; x++)
                        {
                            int bar = (int)((x * 8 / DX + (long)frame / 25 + _source) % 8);
                            byte* px = p + (y * DX + x) * 4;
                            px[0] = (byte)((bar & 1) != 0 ? 255 : 0);
                            px[1] = (byte)((bar & 4) != 0 ? 255 : 0);
                            px[2] = (byte)((bar & 2) != 0 ? 255 : 0);
                            px[3] = 255;
                        }
                }
                pFrameNumber = frame;
            }

            public void FDGetVideoTime(out ulong pFrameNumber, out ulong pFrameTime)
            {
                pFrameNumber = Now;
                pFrameTime = (ulong)DateTime.UtcNow.ToFileTimeUtc();
            }

            public void FDGetVideoParams(out CBoardVideoParams pVideoParams)
            {
                pVideoParams = new CBoardVideoParams { m_DX = DX, m_DY = DY, m_FrameRate = 25, m_UpperFirst = 1 };
            }
        }
    }
}
