/*
 * Holds one game's rules: the period count, each period's duration and names, the timer direction,
 * the penalty limit and the feature flags. They are loaded from an XML file whose root element
 * must be GameDesc. Load resets the period data, reads the root attributes with fallback defaults,
 * then fills the per-period arrays from Period child elements. PeriodDuration and LimitPeriod read
 * those arrays with clamped indexes, and ToString builds a localized summary through
 * Helper.ResolveString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml;

namespace PriroRex
{
	public class GameDesc
	{
		public static readonly string s_gameDescFileExt = ".xml";
		/// <summary>
		/// Element and attribute names used by Load; the root name is matched without case, but
		/// GetAttribute and SelectNodes match these names exactly.
		/// </summary>
		private static readonly string s_gameDesc = "GameDesc";
		private static readonly string s_title = "Title";
		private static readonly string s_shortCut = "ShortCut";
		private static readonly string s_backTimerDuration = "BackTimerDuration";
		private static readonly string s_hideZero = "HideZero";
		private static readonly string s_maxPenaltyCnt = "MaxPenaltyCnt";
		private static readonly string s_reverseTime = "ReverseTime";
		private static readonly string s_periodsCnt = "PeriodsCount";
		private static readonly string s_beforeOvertime = "BeforeOvertime";
		private static readonly string s_useShootouts = "UseShootouts";
		private static readonly string s_useGoalkeeper = "UseGoalkeeper";
		private static readonly string s_usePenalty = "UsePenalty";
		private static readonly string s_useFouls = "UseFouls";
		private static readonly string s_period = "Period";
		private static readonly string s_name = "Name";
		private static readonly string s_shortName = "ShortName";
		private static readonly string s_duration = "Duration";
		
		private string _title = "";
		/// <summary>
		/// Returned by PeriodDuration whenever no Load has succeeded or the loaded file gave no
		/// periods.
		/// </summary>
		private int _defaultPeriodDuration = 1;
		
		private bool _bExist = false;
		private int _nPeriodCount;
		private int _nBeforeOvertimePeriodCount = 3;
		private int[] _periodsDuration;
		private string[] _periodsName;
		private string[] _periodsShortName;
		/// <summary>
		/// Holds -1 only until the first Load: int.TryParse sets its out value to 0 on failure, so
		/// a file without ShortCut leaves 0 here.
		/// </summary>
		private int _startStopShortCut = -1;
		private bool _bHideZero = false;
		private int _backTimerDuration = 0;
		private bool _bReverseTime = true;
		/// <summary>
		/// Starts at 2, inside the 1..3 range the MaxPenaltyCount setter enforces; Load parses
		/// straight into this field, so a file value such as 5 is kept as it is.
		/// </summary>
		private uint _nMaxPenaltyCount = 2;
		private bool _bUseShootouts = true;
		private bool _bUseGoalkeeper = true;
		private bool _bUsePenalty = true;
		private bool _bUseFouls = false;
		/// <summary>
		/// Maps a period index to that period's extra attributes (attribute name to value); a
		/// period with no extra attributes has no entry.
		/// </summary>
		private Dictionary<int, Dictionary<string, string>> _periodsNames = new Dictionary<int, Dictionary<string, string>>();
		private bool _bPenaltyImpl = true;
		private bool _bTableTimeForward = false;

		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		public int DefaultPeriodDuration
		{
			get { return _defaultPeriodDuration; }
			set { _defaultPeriodDuration = value; }
		}

		public bool Exist
		{
			get { return _bExist; }
			set { _bExist = value; }
		}

		public int PeriodsCount
		{
			get { return _nPeriodCount; }
		}

		/// <summary>
		/// Clamps an index into 0.._nPeriodCount-1: with 3 periods, -2 gives 0 and 7 gives 2. With
		/// no periods, any index of 0 or more gives -1, which must not be used as an array index.
		/// </summary>
		public int LimitPeriod(int nPeriodIndex)
		{
			if(nPeriodIndex < 0)
				return 0;
			if(nPeriodIndex >= _nPeriodCount)
				return _nPeriodCount - 1;
			return nPeriodIndex;
		}

		public int BeforeOvertimePeriodCount
		{
			get { return _nBeforeOvertimePeriodCount; }
		}
		
		public int[] PeriodsDuration
		{
			get { return _periodsDuration; }
			set { _periodsDuration = value; }
		}
		
		/// <summary>
		/// Falls back to DefaultPeriodDuration unless a Load succeeded with at least one period;
		/// otherwise the index is clamped, so period 4 of a 3-period game returns the third
		/// period's duration.
		/// </summary>
		public int PeriodDuration(int nPeriodIndex)
		{
			if(!Exist || PeriodsDuration == null || PeriodsDuration.Length == 0)
				return DefaultPeriodDuration;
			else
				return PeriodsDuration[LimitPeriod(nPeriodIndex)];
		}
		
		public string[] PeriodsName
		{
			get { return _periodsName; }
			set { _periodsName = value; }
		}
		
		public string[] PeriodsShortNames
		{
			get { return _periodsShortName; }
			set { _periodsShortName = value; }
		}
		
		public int StartStopShortCut
		{
			get { return _startStopShortCut; }
			set { _startStopShortCut = value; }
		}

		public bool HideZero
		{
			get { return _bHideZero; }
			set { _bHideZero = value; }
		}

		public int BackTimerDuration
		{
			get { return _backTimerDuration; }
			set { _backTimerDuration = value; }
		}

		public bool IsReverseTime
		{
			get { return _bReverseTime; }
			set { _bReverseTime = value; }
		}

		public uint MaxPenaltyCount
		{
			get { return _nMaxPenaltyCount; }
			set
			{
				// Clamps into 1..3: 0 is stored as 1, and 7 is stored as 3.
				if(value < 1)
					_nMaxPenaltyCount = 1;
				else if(value > 3)
					_nMaxPenaltyCount = 3;
				else
					_nMaxPenaltyCount = value;
			}
		}

		public bool UseShootouts
		{
			get { return _bUseShootouts; }
			set { _bUseShootouts = value; }
		}

		public bool UseGoalkeeper
		{
			get { return _bUseGoalkeeper; }
			set { _bUseGoalkeeper = value; }
		}

		public bool UsePenalty
		{
			get { return _bUsePenalty; }
			set { _bUsePenalty = value; }
		}

		public bool UseFouls
		{
			get { return _bUseFouls; }
			set { _bUseFouls = value; }
		}
		
		public Dictionary<int, Dictionary<string, string>> PeriodsNames
		{
			get { return _periodsNames; }
		}
		
		public bool TablePenaltyImplemented
		{
			get { return _bPenaltyImpl; }
			set { _bPenaltyImpl = value; }
		}

		public bool TableTimeForward
		{
			get { return _bTableTimeForward; }
			set { _bTableTimeForward = value; }
		}

		/// <summary>
		/// Starts with two blank lines, then two header lines and one line per period with a
		/// 1-based number; PeriodsDuration must hold at least _nPeriodCount entries, and Load sizes
		/// it from that same count.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine();
			sb.AppendLine();
			string time = IsReverseTime ? Helper.ResolveString("RenraLio:Strings:Msg_Info_GameDesc_Backward") : Helper.ResolveString("RenraLio:Strings:Msg_Info_GameDesc_Forward");
			sb.AppendFormat(Helper.ResolveString("RenraLio:Strings:Msg_Info_GameDesc_Header"), time, MaxPenaltyCount);
			sb.AppendLine();
			sb.AppendFormat(Helper.ResolveString("RenraLio:Strings:Msg_Info_GameDesc_Header2"), UseShootouts, UseGoalkeeper, UsePenalty, UseFouls);
			sb.AppendLine();
			for(int n = 0; n < _nPeriodCount; n++)
			{
				sb.AppendFormat(Helper.ResolveString("RenraLio:Strings:Msg_Info_GameDesc_PeriodInfo"), n + 1, PeriodsDuration[n]);
				sb.AppendLine();
			}
			return sb.ToString();
		}
		
		public void Load(string fileName)
		{
			try
			{
				// Exist is cleared first and set only at the end, so any failure below leaves it
				// false and PeriodDuration falls back to the default.
				_bExist = false;
				_periodsDuration = null;
				_periodsName = null;
				_periodsShortName = null;

				XmlDocument doc = new XmlDocument();
				// A missing file or malformed XML throws here and ends in the catch.
				doc.Load(fileName);
				
				XmlElement root = doc.DocumentElement;
				// The match ignores case, so gamedesc is accepted; any other root throws
				// NotSupportedException into the same catch.
				if(string.Compare(root.Name, s_gameDesc, true) != 0)
					throw new NotSupportedException();
				
				Title = root.GetAttribute(s_title);
				int.TryParse(root.GetAttribute(s_shortCut), out _startStopShortCut);

				int cnt = 0;
				int beforeOvertime = 0;
				// GetAttribute returns an empty string for a missing attribute, so each absent
				// value fails TryParse and takes the default on the next line; with no
				// PeriodsCount, for example, the game gets one period.
				if(!int.TryParse(root.GetAttribute(s_periodsCnt), out cnt))
					cnt = 1;
				if (!int.TryParse(root.GetAttribute(s_beforeOvertime), out beforeOvertime))
					beforeOvertime = 3;
				if (!int.TryParse(root.GetAttribute(s_backTimerDuration), out _backTimerDuration))
					_backTimerDuration = 0;
				if(!bool.TryParse(root.GetAttribute(s_hideZero), out _bHideZero))
					_bHideZero = false;
				if(!bool.TryParse(root.GetAttribute(s_reverseTime), out _bReverseTime))
					_bReverseTime = true;
				if(!uint.TryParse(root.GetAttribute(s_maxPenaltyCnt), out _nMaxPenaltyCount))
					_nMaxPenaltyCount = 2;
				if(!bool.TryParse(root.GetAttribute(s_useShootouts), out _bUseShootouts))
					_bUseShootouts = true;
				if(!bool.TryParse(root.GetAttribute(s_useGoalkeeper), out _bUseGoalkeeper))
					_bUseGoalkeeper = true;
				if(!bool.TryParse(root.GetAttribute(s_usePenalty), out _bUsePenalty))
					_bUsePenalty = true;
				if(!bool.TryParse(root.GetAttribute(s_useFouls), out _bUseFouls))
					_bUseFouls = false;

				_nPeriodCount = cnt;
				_nBeforeOvertimePeriodCount = beforeOvertime;
				// A negative count makes these allocations throw, and the catch then leaves an
				// empty description.
				_periodsDuration = new int[cnt];
				_periodsName = new string[cnt];
				_periodsShortName = new string[cnt];
				_periodsNames.Clear();
				// Only direct Period children, taken in document order.
				XmlNodeList periodNameList = root.SelectNodes(s_period);
				int nIndex = 0;
				foreach(XmlNode node in periodNameList)
				{
					// Period elements beyond the declared count are ignored; with fewer elements
					// than the count, the remaining slots keep duration 0 and null names.
					if(nIndex >= cnt)
						break;
					XmlElement periodNameElement = node as XmlElement;
					if(periodNameElement != null)
					{
						_periodsName[nIndex] = periodNameElement.GetAttribute(s_name);
						_periodsShortName[nIndex] = periodNameElement.GetAttribute(s_shortName);
						int duration = 0;
						// A missing or non-numeric Duration gives 20.
						if(!int.TryParse(periodNameElement.GetAttribute(s_duration), out duration))
							duration = 20;
						_periodsDuration[nIndex] = duration;

						// Each attribute other than Name, ShortName and Duration (compared without
						// case) is kept for this period: Name="1", Duration="20" and Label="A"
						// store only Label=A under this index.
						foreach(XmlAttribute attr in periodNameElement.Attributes)
						{
							if(string.Compare(attr.Name, s_name, true) != 0 &&
							   string.Compare(attr.Name, s_shortName, true) != 0 &&
							   string.Compare(attr.Name, s_duration, true) != 0)
							{
								if(!_periodsNames.ContainsKey(nIndex))
								{
									_periodsNames.Add(nIndex, new Dictionary<string, string>());
								}
								// Attribute names are unique within one well-formed element, and
								// the dictionary was cleared above, so Add never meets a duplicate
								// key here.
								_periodsNames[nIndex].Add(attr.Name, attr.Value);
							}
						}

						nIndex++;
					}
				}

				_bExist = true;
			}
			catch
			{
				// The title and flags parsed before the error keep their new values. The period
				// count and data are cleared.
				_nPeriodCount = 0;
				_periodsDuration = null;
				_periodsName = null;
				_periodsShortName = null;
				_periodsNames.Clear();
			}
		}
	}
}
