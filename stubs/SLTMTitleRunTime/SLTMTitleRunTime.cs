// Stand-in for the title runtime (SLTMTitleRunTime), a renderer that can't be had here. A title
// project file is read as XML:
//   <TitleProject><TitleObject Name="" Duration="5" Looped="0" TaskFilter="Name|mask">
//     <Region Name="" Type="Text|Timer" Rect="x,y,w,h" TaskName="" FileMask="Name|mask"/>
//   </TitleObject></TitleProject>
// Each object keeps its play state on the manager's clock (seconds since Init); nothing is drawn
// except by a TitleRenderTarget the manager was initialised on.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;
using SLTMTitleCommon;

namespace SLTMTitleRunTime
{
    /// <summary>Object status; the runtime's two naming schemes name the same three states.</summary>
    public enum SLTMRunTimeStatus
    {
        slTitleStatusNull = 0,
        slTitleStatusIdle = 1,
        slTitleStatusPlay = 2,
        SLTMStatusEmpty = slTitleStatusNull,
        SLTMStatusComplete = slTitleStatusIdle,
        SLTMStatusPlay = slTitleStatusPlay,
    }

    public interface ISLTMTitleSecurity
    {
        void SetSoftwareID(int id);
    }

    /// <summary>The boards of a video device; a board's target is the output the broadcast manager plays on.</summary>
    public interface ISLTitleServerTargetMgr
    {
        object this[int board] { get; }
    }

    public class TitleProjectMgr : TitleObjectsCollection, ISLTMTitleSecurity
    {
        readonly Stopwatch _clock = new Stopwatch();
        TitleRenderTarget _target;

        public string ProjectFile { get; private set; }
        internal double Now { get { return _clock.Elapsed.TotalSeconds; } }

        public void SetSoftwareID(int id) { }

        public void SuppressWarningBoxes(bool suppress, bool log) { }

        public void Init(string titleProjectFile, object target)
        {
            Uninit();
            XmlDocument doc = new XmlDocument();
            doc.Load(titleProjectFile);
            foreach (XmlElement xo in doc.DocumentElement.SelectNodes("TitleObject"))
                _objects.Add(new TitleObject(this, xo));
            ProjectFile = titleProjectFile;
            _clock.Restart();
            _target = target as TitleRenderTarget;
            if (_target != null)
                _target.Attach(this);
        }

        public void Uninit()
        {
            if (_target != null)
                _target.Detach(this);
            _target = null;
            _objects.Clear();
            ProjectFile = null;
        }

        internal System.Collections.Generic.IEnumerable<TitleObjectBase> Objects { get { return _objects; } }
    }

    public class TitleObject : TitleObjectBase
    {
        readonly TitleProjectMgr _mgr;
        bool _loaded, _started;
        double _end;

        internal TitleObject(TitleProjectMgr mgr, XmlElement xo)
        {
            _mgr = mgr;
            Name = xo.GetAttribute("Name");
            TaskFilter = xo.GetAttribute("TaskFilter");
            Duration = xo.HasAttribute("Duration") ? double.Parse(xo.GetAttribute("Duration"), CultureInfo.InvariantCulture) : 5;
            Looped = xo.GetAttribute("Looped") == "1";
            foreach (XmlElement xr in xo.SelectNodes("Region"))
                _regions.Add(new TitleRegionRunTime(xr));
        }

        public double Duration { get; private set; }
        public bool Looped { get; private set; }
        public string Task { get; private set; }

        public SLTMRunTimeStatus Status
        {
            get
            {
                if (_started && _mgr.Now < _end)
                    return SLTMRunTimeStatus.SLTMStatusPlay;
                return _loaded || _started ? SLTMRunTimeStatus.SLTMStatusComplete : SLTMRunTimeStatus.SLTMStatusEmpty;
            }
        }

        public void GetPlayInfo(out double currTime, out double restTime, out double allDuration, out bool looped)
        {
            currTime = _mgr.Now;
            restTime = Status == SLTMRunTimeStatus.SLTMStatusPlay && !double.IsInfinity(_end) ? _end - currTime : Duration;
            allDuration = Duration;
            looped = Looped;
        }

        public void LoadTask(string task)
        {
            Task = task;
            _loaded = true;
        }

        public void Start(double time, int flags)
        {
            _started = true;
            foreach (TitleRegionRunTime region in _regions)
                region.Hidden = false;
            _end = Looped ? double.PositiveInfinity : time + Duration;
        }

        public void Stop(double time, int flags)
        {
            _end = Math.Min(_end, time);
        }

        public void Abort(int flags)
        {
            _started = false;
            _loaded = true;
        }
    }

    public class TitleRegionRunTime : TitleRegionBase
    {
        internal TitleRegionRunTime(XmlElement xr)
        {
            Name = xr.GetAttribute("Name");
            Design["Type"] = xr.HasAttribute("Type") ? xr.GetAttribute("Type") : "Text";
            TaskName = xr.GetAttribute("TaskName");
            FileMask = xr.GetAttribute("FileMask");
            string[] r = (xr.HasAttribute("Rect") ? xr.GetAttribute("Rect") : "0,0,100,40").Split(',');
            Rect = new Rectangle(int.Parse(r[0]), int.Parse(r[1]), int.Parse(r[2]), int.Parse(r[3]));
        }

        public string TaskName { get; set; }
        public string FileMask { get; set; }
        /// <summary>The task last loaded: the text (or file) the region shows.</summary>
        public string Task { get; private set; }
        public bool Hidden { get; internal set; }

        public void LoadTask(string task) { Task = task; }
        public void Start(double time, int flags) { Hidden = false; }
        public void Abort(int flags) { Hidden = true; }
    }
}
