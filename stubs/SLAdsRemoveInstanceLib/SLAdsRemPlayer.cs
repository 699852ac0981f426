// Stand-in for the ads-replacement engine COM server (coclass SLAdsRemoveInstanceLib.SLAdsRemPlayer,
// CLSID 15DC69CC-...), a licensed engine on a title engine that can't be had here. Its licence count is a
// licence check: this stand-in has no licence (no free one), so Init refuses, as the engine does without
// one. Behind it: the channel's state machine Bypass / Live / Task, where a rising edge of a start GPI
// turns Live into Task, and a stop GPI or the timeout turns Task back into Live.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using CalroZo;

namespace SLAdsRemoveInstanceLib
{
    public class SLAdsRemPlayer : ISLAdsRemPlayer
    {
        private const int Licences = 0;

        private string _start = "", _stop = "";
        private ISLInputGPI[] _startGPIs = new ISLInputGPI[0], _stopGPIs = new ISLInputGPI[0];
        private int[] _startUps = new int[0], _stopUps = new int[0];
        private eSLAdsRemoverState _state = eSLAdsRemoverState.SLAR_None;
        private DateTime _taskStart;

        public void Init(string bstrPlayerName, string bstrFDExtName, string bstrPrompterName)
        {
            int all, free, used;
            GetLicInfo(out all, out free, out used);
            if (free < 1)
                throw new COMException("There is no free license", unchecked((int)0x80004005));
            PlayerName = bstrPlayerName;
            InputName = "RVirt " + bstrPlayerName + " on";
            _state = eSLAdsRemoverState.SLAR_Bypass;
        }

        public string PlayerName { get; set; }

        public string GPIList4Start
        {
            get { return _start; }
            set { _start = value ?? ""; _startGPIs = Open(_start, out _startUps); }
        }

        public string GPIList4Stop
        {
            get { return _stop; }
            set { _stop = value ?? ""; _stopGPIs = Open(_stop, out _stopUps); }
        }

        public string Task { get; set; }

        /// <summary>Seconds a task runs before the channel goes back to Live.</summary>
        public int Timeout { get; set; }

        public eSLAdsRemoverState State
        {
            get { double rest; eSLAdsRemoverState state; GetState(out state, out rest); return state; }
            set
            {
                if (_state == eSLAdsRemoverState.SLAR_None)
                    throw new COMException("Not initialized", unchecked((int)0x8000FFFF));
                if (value == eSLAdsRemoverState.SLAR_Task)
                    _taskStart = DateTime.UtcNow;
                _state = value;
            }
        }

        public void GetState(out eSLAdsRemoverState pnState, out double pfRestTime)
        {
            bool started = Rose(_startGPIs, _startUps), stopped = Rose(_stopGPIs, _stopUps);
            if (_state == eSLAdsRemoverState.SLAR_Live && started)
                State = eSLAdsRemoverState.SLAR_Task;
            pfRestTime = 0;
            if (_state == eSLAdsRemoverState.SLAR_Task)
            {
                pfRestTime = Timeout - (DateTime.UtcNow - _taskStart).TotalSeconds;
                if (stopped || pfRestTime <= 0)
                {
                    _state = eSLAdsRemoverState.SLAR_Live;
                    pfRestTime = 0;
                }
            }
            pnState = _state;
        }

        public string ErrorDescription { get; private set; } = "";

        public string InputName { get; private set; } = "Undefined";

        public void GetLicInfo(out int pnAll, out int pnFree, out int pnUsed)
        {
            pnAll = Licences;
            pnUsed = 0;
            pnFree = pnAll - pnUsed;
        }

        /// <summary>The GPI inputs named one a line; an unknown name is the engine's error.</summary>
        private ISLInputGPI[] Open(string list, out int[] ups)
        {
            var gpis = list.Split('\n').Where(n => n.Length > 0).Select(n =>
            {
                object gpi = null;
                try { new SLGPIMgr().CreateGPIByName(n, out gpi); }
                catch (Exception x) { ErrorDescription = x.Message; }
                return gpi as ISLInputGPI;
            }).Where(g => g != null).ToArray();
            ups = gpis.Select(g => { int up, down, state; g.GetStats(out up, out down, out state); return up; }).ToArray();
            return gpis;
        }

        private static bool Rose(ISLInputGPI[] gpis, int[] ups)
        {
            bool rose = false;
            for (int i = 0; i < gpis.Length; i++)
            {
                int up, down, state;
                gpis[i].GetStats(out up, out down, out state);
                rose |= up != ups[i];
                ups[i] = up;
            }
            return rose;
        }
    }
}
