// Stand-in for the native media-graph engine (COM servers SLGraphServiceLib and SLGraphInstanceLib):
// the graph, device and licence managers that SLGraphWrapper creates by their coclass names, and
// the graphs, devices, programs, streams, title engines, encoders, splicers and output programs
// behind them, kept in memory for this process. The devices are those of Devices.xml, each with its
// starting configuration. A plain device/renderer: every capture device
// carries one program with an AVC video and an MPEG-1 layer II audio stream, nothing is captured,
// encoded or rendered. Components exist only for licences added to a graph, and the licence
// manager has no licences to give.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using DirectShowLib;
using SLGraphInstanceLib;
using SLGraphWrapper;

namespace SLGraphServiceLib
{
    public class SLGraphMgr : ISLGraphMgr
    {
        private static readonly List<EngineGraph> Graphs = new List<EngineGraph>();

        public object CreateGraphByName(string bstrGraphName)
        {
            lock (Graphs)
            {
                if (Graphs.Exists(g => g.Name == bstrGraphName))
                    throw new COMException("Graph " + bstrGraphName + " already exists.", unchecked((int)0x80004005));
                EngineGraph graph = new EngineGraph(bstrGraphName);
                Graphs.Add(graph);
                return graph;
            }
        }

        public object GetGraphByName(string bstrGraphName)
        {
            lock (Graphs)
                return Graphs.Find(g => g.Name == bstrGraphName);
        }

        public int GetCountGraph()
        {
            lock (Graphs)
                return Graphs.Count;
        }

        public void DeleteGraphByName(string bstrGraphName)
        {
            DeleteGraph(GetGraphByName(bstrGraphName));
        }

        public void DeleteGraph(object pGraph)
        {
            EngineGraph graph = pGraph as EngineGraph;
            if (graph == null)
                throw new COMException("No such graph.", unchecked((int)0x80070057));
            graph.Stop();
            lock (Graphs)
                Graphs.Remove(graph);
        }

        public string GetNameByIndex(int lIndex)
        {
            lock (Graphs)
                return Graphs[lIndex].Name;
        }
    }

    /// <summary>
    /// The machine's hardware, as Devices.xml lists it. Each call hands out a new device object
    /// with its own class id and the device's starting configuration.
    /// </summary>
    public class SLDeviceMgr : ISLDeviceMgr
    {
        private static readonly XmlDocument Data = Load();

        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            using (Stream s = typeof(SLDeviceMgr).Assembly.GetManifestResourceStream("SLGraphServiceLib.Devices.xml"))
                doc.Load(s);
            return doc;
        }

        private static XmlElement Device(string kind, int index)
        {
            XmlElement[] devices = Data.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == kind).ToArray();
            if (index < 0 || index >= devices.Length)
                throw new COMException("No such device.", unchecked((int)0x80070057));
            return devices[index];
        }

        public int GetCountInputDevice() { return Data.DocumentElement.GetElementsByTagName("InputDevice").Count; }

        public int GetCountOutputDevice() { return Data.DocumentElement.GetElementsByTagName("OutputDevice").Count; }

        public SLInputDevice GetInputDeviceByIndex(int lIndex) { return new EngineInputDevice(Device("InputDevice", lIndex)); }

        public SLOutputDevice GetOutputDeviceByIndex(int lIndex) { return new EngineOutputDevice(Device("OutputDevice", lIndex)); }
    }

    /// <summary>
    /// No licence server is here: there are no licences to list or give.
    /// </summary>
    public class SLLicenceMgr : ISLLicenceMgr
    {
        public int GetCountLicence() { return 0; }

        public SLLicence GetLicenceByIndex(int lIndex)
        {
            throw new COMException("No such licence.", unchecked((int)0x80070057));
        }
    }

    /// <summary>
    /// Class id and configuration text, common to every engine object.
    /// </summary>
    class EngineObject : ISLPersist, ISLConfig
    {
        private readonly Guid _classId = Guid.NewGuid();
        private string _configuration = string.Empty;

        public Guid GetClassID() { return _classId; }

        public void Set(string bstr) { _configuration = bstr ?? string.Empty; }

        public string Get() { return _configuration; }
    }

    class EngineDevice : EngineObject
    {
        private readonly string _filterName;
        private readonly string _displayName;
        private readonly SLTypeDevice _type;
        private readonly SLSubtypeDevice _subtype;

        public EngineDevice(XmlElement device)
        {
            _filterName = device.GetAttribute("FilterName");
            _displayName = device.GetAttribute("DisplayName");
            _type = (SLTypeDevice)int.Parse(device.GetAttribute("TypeDevice"), CultureInfo.InvariantCulture);
            _subtype = (SLSubtypeDevice)int.Parse(device.GetAttribute("SubtypeDevice"), CultureInfo.InvariantCulture);
            Set(device.InnerXml);
        }

        public void GetDeviceInfo(out string bstrFilterName, out string bstrDisplayName, out SLTypeDevice pslTypeDevice)
        {
            bstrFilterName = _filterName;
            bstrDisplayName = _displayName;
            pslTypeDevice = _type;
        }

        public void GetSubtypeDevice(out SLSubtypeDevice plSubtypeDevice)
        {
            plSubtypeDevice = _subtype;
        }
    }

    class EngineInputDevice : EngineDevice, SLInputDevice, ISLInputDeviceEx
    {
        public EngineInputDevice(XmlElement device) : base(device)
        {
        }

        /// <summary>
        /// What the parser finds on this input: program 1 with a video and an audio stream.
        /// </summary>
        public EngineProgram Parse()
        {
            EngineProgram program = new EngineProgram(this, 1, "Program 1", 4096, 256);
            program.Streams.Add(new EngineStream(program, 256, EngineStream.Kind.Video, null));
            program.Streams.Add(new EngineStream(program, 257, EngineStream.Kind.Audio, "eng"));
            return program;
        }
    }

    class EngineOutputDevice : EngineDevice, SLOutputDevice, ISLOutputDeviceEx
    {
        public EngineOutputDevice(XmlElement device) : base(device)
        {
        }
    }

    /// <summary>
    /// A program: parsed from an input device, or the output of a title engine, encoder or splicer
    /// (EngineComponent). Output devices take its used streams.
    /// </summary>
    class EngineProgram : EngineObject, SLProgram
    {
        private readonly object _inputDevice;
        private readonly uint _number;
        private readonly List<EngineOutputProgram> _outputPrograms = new List<EngineOutputProgram>();

        public EngineProgram(object inputDevice, uint number, string name, ushort pmtPid, ushort pcrPid)
        {
            _inputDevice = inputDevice;
            _number = number;
            Name = name;
            PmtPid = pmtPid;
            PcrPid = pcrPid;
        }

        public string Name { get; }
        public ushort PmtPid { get; }
        public ushort PcrPid { get; }
        public List<EngineStream> Streams { get; } = new List<EngineStream>();

        public uint GetInputNumber() { return _number; }

        public uint GetCountStream() { return (uint)Streams.Count; }

        public SLStream GetStreamByIndex(uint lIndex) { return Streams[(int)lIndex]; }

        public object GetInputDevice() { return _inputDevice; }

        public void AddOutputDevice(ref tagSLProgramInfo pProgramInfo, object pDevice)
        {
            if (!(pDevice is EngineOutputDevice))
                throw new COMException("Not an output device.", unchecked((int)0x80070057));
            _outputPrograms.Add(new EngineOutputProgram(pDevice, UsedStreams()));
        }

        public SLEnumOutputProgram GetEnumOutputProgram()
        {
            return new EngineEnum<EngineOutputProgram>(_outputPrograms, null);
        }

        public void AddTitleEngine(SLTitleEngine pTitleEngine) { ((EngineComponent)pTitleEngine).Attach(this); }

        public void AddEncoder(SLEncoder pEncoder) { ((EngineComponent)pEncoder).Attach(this); }

        public void AddSplicer(SLSplicer pSplicer) { ((EngineComponent)pSplicer).Attach(this); }

        public List<EngineStream> UsedStreams()
        {
            List<EngineStream> streams = new List<EngineStream>();
            foreach (EngineStream stream in Streams)
            {
                if (stream.Used)
                    streams.Add(stream.Copy());
            }
            return streams;
        }
    }

    /// <summary>
    /// A title engine, encoder or splicer of a graph, created for one licence. It is free until it
    /// is attached to a source program, whose used streams it then carries.
    /// </summary>
    class EngineComponent : EngineProgram, SLTitleEngine, SLEncoder, SLSplicer
    {
        private readonly SLTypeEncoder _encoderType;

        public EngineComponent(string name, SLTypeEncoder encoderType) : base(null, 1, name, 4096, 256)
        {
            _encoderType = encoderType;
        }

        public EngineProgram Source { get; private set; }

        public void Attach(EngineProgram source)
        {
            if (Source != null)
                throw new COMException(Name + " is in use.", unchecked((int)0x80004005));
            Source = source;
            Streams.AddRange(source.UsedStreams());
        }

        public SLTypeEncoder GetEcoderType() { return _encoderType; }
    }

    class EngineOutputProgram : SLOutputProgram
    {
        private readonly object _device;
        private readonly List<EngineStream> _streams;

        public EngineOutputProgram(object device, List<EngineStream> streams)
        {
            _device = device;
            _streams = streams;
        }

        public uint GetCountStream() { return (uint)_streams.Count; }

        public SLStream GetStreamByIndex(uint lIndex) { return _streams[(int)lIndex]; }

        public object GetOutputDevice() { return _device; }
    }

    /// <summary>
    /// An elementary stream with its DirectShow media type and the program information of the
    /// transport stream it comes from.
    /// </summary>
    class EngineStream : EngineObject, SLStream, SLGraphWrapper.ISLStream, ISLDSDProgramInfo3
    {
        public enum Kind { Video, Audio }

        private static readonly Guid MediaTypeVideo = new Guid("73646976-0000-0010-8000-00AA00389B71");
        private static readonly Guid MediaTypeAudio = new Guid("73647561-0000-0010-8000-00AA00389B71");
        private static readonly Guid SubtypeH264 = new Guid("34363248-0000-0010-8000-00AA00389B71");
        private static readonly Guid SubtypeMpeg1Audio = new Guid("00000050-0000-0010-8000-00AA00389B71");
        private static readonly Guid FormatMpeg2Video = new Guid("E06D80E3-DB46-11CF-B4D1-00805F6CBBEA");
        private static readonly Guid FormatWaveFormatEx = new Guid("05589F81-C356-11CE-BF01-00AA0055595A");

        private readonly EngineProgram _program;
        private readonly Kind _kind;
        private uint _pid;
        private string _lang;

        public EngineStream(EngineProgram program, uint pid, Kind kind, string lang)
        {
            _program = program;
            _pid = pid;
            _kind = kind;
            _lang = lang;
        }

        public bool Used { get; private set; } = true;

        public EngineStream Copy()
        {
            return new EngineStream(_program, _pid, _kind, _lang);
        }

        public uint GetStreamPID() { return _pid; }

        public void SetStreamPID(uint dwStreamPID) { _pid = dwStreamPID; }

        public void SetUsed(int bUsed) { Used = bUsed != 0; }

        public void SetLang(string bstrLang) { _lang = bstrLang; }

        public string GetLang()
        {
            if (_lang == null)
                throw new COMException("The stream has no language.", unchecked((int)0x80004001));
            return _lang;
        }

        /// <summary>
        /// A new media type with its format block in task memory; the caller frees it.
        /// </summary>
        public AMMediaType GetMediaType()
        {
            AMMediaType mediaType = new AMMediaType();
            if (_kind == Kind.Video)
            {
                Mpeg2VideoInfo info = new Mpeg2VideoInfo();
                info.hdr.SrcRect.Right = 1920;
                info.hdr.SrcRect.Bottom = 1080;
                info.hdr.BitRate = 8000000;
                info.hdr.AvgTimePerFrame = 400000;
                info.hdr.PictAspectRatioX = 16;
                info.hdr.PictAspectRatioY = 9;
                info.hdr.BmiHeader.Size = Marshal.SizeOf(typeof(BitmapInfoHeader));
                info.hdr.BmiHeader.Width = 1920;
                info.hdr.BmiHeader.Height = 1080;
                mediaType.majorType = MediaTypeVideo;
                mediaType.subType = SubtypeH264;
                mediaType.formatType = FormatMpeg2Video;
                SetFormat(mediaType, info);
            }
            else
            {
                Mpeg1WaveFormat format = new Mpeg1WaveFormat();
                format.wfx.wFormatTag = 0x50;
                format.wfx.nChannels = 2;
                format.wfx.nSamplesPerSec = 48000;
                format.wfx.nAvgBytesPerSec = 24000;
                format.fwHeadLayer = 2;
                format.dwHeadBitrate = 192000;
                mediaType.majorType = MediaTypeAudio;
                mediaType.subType = SubtypeMpeg1Audio;
                mediaType.formatType = FormatWaveFormatEx;
                SetFormat(mediaType, format);
            }
            return mediaType;
        }

        private static void SetFormat(AMMediaType mediaType, object format)
        {
            mediaType.formatSize = Marshal.SizeOf(format);
            mediaType.formatPtr = Marshal.AllocCoTaskMem(mediaType.formatSize);
            Marshal.StructureToPtr(format, mediaType.formatPtr, false);
        }

        public int GetCountStream() { return _program.Streams.Count; }

        public void GetProgramInfoEx(out int plNumberProgram, out ushort pwPmtPid, out ushort pwPcrPid, out string pbstrName, out int pbScrambled, out byte pbServiceType, out byte pbRunningStatus)
        {
            plNumberProgram = (int)_program.GetInputNumber();
            pwPmtPid = _program.PmtPid;
            pwPcrPid = _program.PcrPid;
            pbstrName = _program.Name;
            pbScrambled = 0;
            pbServiceType = 1;
            pbRunningStatus = 4;
        }

        public void GetStreamInfoByIndexEx(int lIndex, out ushort wlPid, out int plStreamType, out string pbstrLang, out int plAvrBitRate)
        {
            EngineStream stream = _program.Streams[lIndex];
            wlPid = (ushort)stream._pid;
            plStreamType = stream._kind == Kind.Video ? 0x1B : 0x03;
            pbstrLang = stream._lang ?? string.Empty;
            plAvrBitRate = stream._kind == Kind.Video ? 8000000 : 192000;
        }

        public void GetEncoderConfigByPid(ushort wPid, out string pbstrConfig)
        {
            EngineStream stream = _program.Streams.Find(s => s._pid == wPid);
            pbstrConfig = (stream == null) ? string.Empty : stream.Get();
        }
    }

    /// <summary>
    /// Enumerator over a live list; with a filter it skips the items the filter refuses (used to
    /// hand out only free components).
    /// </summary>
    class EngineEnum<T> : SLEnumInputDevice, SLEnumOutputDevice, SLEnumProgram, SLEnumTitleEngine, SLEnumEncoder, SLEnumSplicer, SLEnumOutputProgram
    {
        private readonly IList<T> _items;
        private readonly Predicate<T> _filter;
        private int _next;

        public EngineEnum(IList<T> items, Predicate<T> filter)
        {
            _items = items;
            _filter = filter;
        }

        public void Reset() { _next = 0; }

        private T NextItem(out uint fetched)
        {
            while (_next < _items.Count)
            {
                T item = _items[_next++];
                if ((_filter == null) || _filter(item))
                {
                    fetched = 1;
                    return item;
                }
            }
            fetched = 0;
            return default(T);
        }

        public void Next(uint celt, out object rgelt, out uint pceltFetched) { rgelt = NextItem(out pceltFetched); }
        public void Next(uint celt, out SLProgram rgelt, out uint pceltFetched) { rgelt = (SLProgram)NextItem(out pceltFetched); }
        public void Next(uint celt, out SLTitleEngine rgelt, out uint pceltFetched) { rgelt = (SLTitleEngine)NextItem(out pceltFetched); }
        public void Next(uint celt, out SLEncoder rgelt, out uint pceltFetched) { rgelt = (SLEncoder)NextItem(out pceltFetched); }
        public void Next(uint celt, out SLSplicer rgelt, out uint pceltFetched) { rgelt = (SLSplicer)NextItem(out pceltFetched); }
        public void Next(uint celt, out SLOutputProgram rgelt, out uint pceltFetched) { rgelt = (SLOutputProgram)NextItem(out pceltFetched); }
    }

    class EngineGraph : ISLGraph2, ISLParser, ISLAffinityMaskEx, ISLSystemInfo, ISLClockOwner, ISLDeviceStatistics
    {
        private readonly List<object> _inputDevices = new List<object>();
        private readonly List<object> _outputDevices = new List<object>();
        private readonly List<EngineComponent> _titleEngines = new List<EngineComponent>();
        private readonly List<EngineComponent> _encoders = new List<EngineComponent>();
        private readonly List<EngineComponent> _splicers = new List<EngineComponent>();
        private readonly List<EngineProgram> _programs = new List<EngineProgram>();
        private SLGraphState _state = SLGraphState.GS_STOPPED;
        private uint _priority = 0x20;
        private ulong _affinityMask;
        private readonly ulong _systemMask;
        private bool _parsed;
        private object _clockOwner;

        public EngineGraph(string name)
        {
            Name = name;
            _systemMask = Environment.ProcessorCount >= 64 ? ulong.MaxValue : (1UL << Environment.ProcessorCount) - 1;
            _affinityMask = _systemMask;
        }

        public string Name { get; }

        /// <summary>
        /// Each licence adds one component of its type to the graph.
        /// </summary>
        public void AddLicence(object pLicence)
        {
            SLTypeLicence type = ((ISLLicence)pLicence).GetLicenceType();
            switch (type)
            {
                case SLTypeLicence.TL_TitleEngine: _titleEngines.Add(new EngineComponent("SD title engine", 0)); break;
                case SLTypeLicence.TL_TitleEngineHD: _titleEngines.Add(new EngineComponent("HD title engine", 0)); break;
                case SLTypeLicence.TL_Splicer: _splicers.Add(new EngineComponent("Splicer", 0)); break;
                case SLTypeLicence.TL_MPEG2: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_MPEG2)); break;
                case SLTypeLicence.TL_AVC: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_AVC)); break;
                case SLTypeLicence.TL_HEVC: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_HEVC)); break;
                case SLTypeLicence.TL_MPEG2_Intel_QS: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_MPEG2_INTEL_QS)); break;
                case SLTypeLicence.TL_AVC_Intel_QS: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_AVC_INTEL_QS)); break;
                case SLTypeLicence.TL_HEVC_Intel_QS: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_HEVC_INTEL_QS)); break;
                case SLTypeLicence.TL_AVC_BC: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_AVC_BC)); break;
                case SLTypeLicence.TL_HEVC_NVIDIA_CUDA: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_HEVC_NVIDIA_CUDA)); break;
                case SLTypeLicence.TL_AVC_NVIDIA_CUDA: _encoders.Add(new EngineComponent("Encoder", SLTypeEncoder.SL_ENCODER_AVC_NVIDIA_CUDA)); break;
            }
        }

        public SLEnumInputDevice GetEnumInputDevice() { return new EngineEnum<object>(_inputDevices.ToArray(), null); }

        public void AddInputDevice(object pInputDevice)
        {
            if (!(pInputDevice is EngineInputDevice))
                throw new COMException("Not an input device.", unchecked((int)0x80070057));
            _inputDevices.Add(pInputDevice);
            _programs.Add(((EngineInputDevice)pInputDevice).Parse());
        }

        public void RemoveInputDevice(object pInputDevice)
        {
            _inputDevices.Remove(pInputDevice);
            _programs.RemoveAll(p => p.GetInputDevice() == pInputDevice);
        }

        public SLEnumOutputDevice GetEnumOutputDevice() { return new EngineEnum<object>(_outputDevices.ToArray(), null); }

        public void AddOutputDevice(object pOutputDevice)
        {
            if (!(pOutputDevice is EngineOutputDevice))
                throw new COMException("Not an output device.", unchecked((int)0x80070057));
            _outputDevices.Add(pOutputDevice);
        }

        public SLEnumTitleEngine GetEnumTitleEngine() { return new EngineEnum<EngineComponent>(_titleEngines, c => c.Source == null); }

        public SLEnumEncoder GetEnumEncoder() { return new EngineEnum<EngineComponent>(_encoders, c => c.Source == null); }

        public SLEnumSplicer GetEnumSplicer() { return new EngineEnum<EngineComponent>(_splicers, c => c.Source == null); }

        public void Start()
        {
            if (_inputDevices.Count == 0)
                throw new COMException("The graph has no input device.", unchecked((int)0x80004005));
            _state = SLGraphState.GS_RUNNING;
        }

        public void Stop() { _state = SLGraphState.GS_STOPPED; }

        public SLGraphState GetState() { return _state; }

        public void InitParser()
        {
            _programs.Clear();
            _parsed = false;
        }

        public void Begin()
        {
            _programs.Clear();
            foreach (EngineInputDevice inputDevice in _inputDevices)
                _programs.Add(inputDevice.Parse());
            _parsed = true;
        }

        public void End() { }

        public int IsReady() { return _parsed ? 1 : 0; }

        public SLEnumProgram GetEnumProgram() { return new EngineEnum<EngineProgram>(_programs.ToArray(), null); }

        public void GetPriorityClass(out uint pdwPriority) { pdwPriority = _priority; }

        public void SetPriorityClass(uint dwPriority) { _priority = dwPriority; }

        public void GetProcessAffinityMask64(out ulong pnProcessMask, out ulong pnSystemMask)
        {
            pnProcessMask = _affinityMask;
            pnSystemMask = _systemMask;
        }

        public void SetProcessAffinityMask64(ulong nProcessMask)
        {
            if (nProcessMask == 0)
                throw new COMException("Empty affinity mask.", unchecked((int)0x80070057));
            _affinityMask = nProcessMask;
        }

        public uint GetCurrentProcessId() { return (uint)Process.GetCurrentProcess().Id; }

        public void SetOwner(object pDevice) { _clockOwner = pDevice; }

        /// <summary>
        /// The state of one of this graph's devices or components.
        /// </summary>
        public string GetStatistics(object pPersist)
        {
            string kind = _inputDevices.Contains(pPersist) ? "InputDevice" : _outputDevices.Contains(pPersist) ? "OutputDevice" :
                _encoders.Contains(pPersist as EngineComponent) ? "Encoder" : _titleEngines.Contains(pPersist as EngineComponent) ? "TitleEngine" :
                _splicers.Contains(pPersist as EngineComponent) ? "Splicer" : null;
            if (kind == null)
                throw new COMException("The object is not in the graph.", unchecked((int)0x80070057));
            int programs = _programs.FindAll(p => p.GetInputDevice() == pPersist).Count;
            return string.Format("<Statistics Component=\"{0}\" State=\"{1}\" Programs=\"{2}\" ClockOwner=\"{3}\" />",
                kind, _state == SLGraphState.GS_RUNNING ? "Running" : "Stopped", programs, _clockOwner == pPersist ? "True" : "False");
        }
    }
}
