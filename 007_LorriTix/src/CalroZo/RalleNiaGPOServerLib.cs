/*
 * Declares a COM interface that reads counters and the current state of an input, plus an enum of
 * numbered type codes that runs from 0 to 12 and ends in a count member.
 */
using System.Runtime.InteropServices;

namespace CalroZo {

	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("B6449BA0-617B-4249-873B-978B5678DEFE")]
	public interface ISLInputGPI {
		void GetStats(out int pCountUp, out int pCountDown, out int pCurrentStateUp);
	}

	public enum CGPITypes : int {
		GPIT_OutputBool 		=	0,
		GPIT_InputBool 			=	1,
		GPIT_OutputHandle		=	2,
		GPIT_InputHandle		=	3,
		GPIT_Sensor				=	4,
		GPIT_SynchroByOr 		=	5,
		GPIT_SynchroByAnd 		=	6,
		GPIT_SynchroByExcl 		=	7,
		GPIT_InputWheel			=	8,

		GPIT_OutputText			=	9,
		GPIT_OutputCommand		=	10,
		GPIT_InputCommand		=	11,
		GPIT_AutoDetect			=	12,

		/// <summary>
		/// Implicitly 13, one past the last numbered member, so it can serve as a count or an
		/// exclusive upper bound.
		/// </summary>
		GPIT_TotalTypes
	}
}
