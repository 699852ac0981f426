// Stand-in for the GPI manager COM server (coclass CalroZo.SLGPIMgr, CLSID 01C24032-...), a device that
// can't be had here: one GPI board with a fixed set of inputs, shared by every SLGPIMgr in the process.
// An input counts its rising and falling edges; a test flips it with SetInput. Only the members the parts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalroZo
{
    public class SLGPIMgr
    {
        private class InputGPI : ISLInputGPI
        {
            public int CountUp, CountDown, StateUp;

            public void GetStats(out int pCountUp, out int pCountDown, out int pCurrentStateUp)
            {
                lock (this)
                {
                    pCountUp = CountUp;
                    pCountDown = CountDown;
                    pCurrentStateUp = StateUp;
                }
            }
        }

        private static readonly KeyValuePair<string, CGPITypes>[] s_gpis =
            new[] { "GPI In 1", "GPI In 2", "GPI In 3", "GPI In 4" }.Select(n => new KeyValuePair<string, CGPITypes>(n, CGPITypes.GPIT_InputBool))
            .Concat(new[] { "GPI Auto 1", "GPI Auto 2" }.Select(n => new KeyValuePair<string, CGPITypes>(n, CGPITypes.GPIT_AutoDetect)))
            .ToArray();
        private static readonly Dictionary<string, InputGPI> s_inputs = s_gpis.ToDictionary(g => g.Key, g => new InputGPI());

        /// <summary>Sets the level of an input; a change of level counts one edge.</summary>
        public static void SetInput(string name, bool bUp)
        {
            InputGPI input = s_inputs[name];
            lock (input)
            {
                if ((input.StateUp != 0) == bUp)
                    return;
                input.StateUp = bUp ? 1 : 0;
                if (bUp) input.CountUp++; else input.CountDown++;
            }
        }

        public void Rescan(int nSignalGroup)
        {
        }

        public void GetCountOfGPIs(out int pnCount)
        {
            pnCount = s_gpis.Length;
        }

        /// <summary>pnMaxOfUsing: how many users may open the input at once (0: none).</summary>
        public void GetGPIInfoByIndex(int nIndex, out string pstrName, out CGPITypes pType, out int pnMaxOfUsing)
        {
            if (nIndex < 0 || nIndex >= s_gpis.Length)
                throw new ArgumentOutOfRangeException("nIndex");
            pstrName = s_gpis[nIndex].Key;
            pType = s_gpis[nIndex].Value;
            pnMaxOfUsing = 1;
        }

        /// <summary>Gives the GPI at pnIndex and moves pnIndex past it; past the last one the name is null.</summary>
        public void GetNextValidGPIInfo(ref int pnIndex, out string pstrName, out CGPITypes pType)
        {
            pstrName = null;
            pType = CGPITypes.GPIT_TotalTypes;
            if (pnIndex < 0 || pnIndex >= s_gpis.Length)
                return;
            pstrName = s_gpis[pnIndex].Key;
            pType = s_gpis[pnIndex].Value;
            pnIndex++;
        }

        public void CreateGPIByName(string strName, out object ppGPI)
        {
            InputGPI input;
            if (strName == null || !s_inputs.TryGetValue(strName, out input))
                throw new ArgumentException("No GPI named " + strName, "strName");
            ppGPI = input;
        }
    }
}
