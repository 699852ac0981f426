/*
 * Models a timer that counts from Start towards Stop: upward when Start is below Stop, downward
 * otherwise. A timer has an optional master parent and a list of slaves. Setting Name or Parent
 * raises RenameTimer with the old and new full names, passes renames on to slaves, and refreshes
 * the attached ListViewItem. NextStepOrStop advances the time on each tick and, through the
 * project's title element, starts or aborts preview and broadcast output when the timer ends or
 * broadcasting switches. TimerCollection keeps timers and finds them by full name, which Load uses
 * to resolve a saved parent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace LordeVan.Timers
{
	internal class TimerCollection : System.Collections.ICollection
	{
		List<SLTimer> _timers = new List<SLTimer>();

		public void Add(SLTimer timer)
		{
			_timers.Add(timer);
		}
		
		/// <summary>
		/// Matches by full name through CompareTo, so a different object with the same full name
		/// counts as present.
		/// </summary>
		public bool Contains(SLTimer timer1)
		{
			foreach (SLTimer timer in _timers) {
				if (timer.CompareTo(timer1) == 0) {
					return true;
				}
			}
			return false;
		}

		SLTimer Find(string fullName)
		{
			if (!string.IsNullOrEmpty(fullName)) {
				foreach (SLTimer timer in _timers) {
					if (timer.FullName == fullName) {
						return timer;
					}
				}
			}
			return null;
		}
		
		public void Clear()
		{
			_timers.Clear();
		}
		
		public bool Remove(SLTimer timer)
		{
			return _timers.Remove(timer);
		}

		public SLTimer this[string fullName] {
			get {
				return _timers.Find(
					delegate(SLTimer timer) { return timer.FullName == fullName; }
				);
			}
		}
		
		#region System.Collections.ICollection
		
		public void CopyTo(Array array, int index)
		{
			foreach (SLTimer timer in _timers) {
				array.SetValue(timer, index++);
			}
		}

		public int Count {
			get { return _timers.Count; }
		}

		public bool IsSynchronized {
			get { return false; }
		}

		public object SyncRoot {
			get { return this; }
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return _timers.GetEnumerator();
		}

		#endregion
	}

	public class RenameTimerArgs
	{
		public string OldName { get; private set; }
		public string NewName { get; private set; }

		public RenameTimerArgs(string oldName, string newName)
		{
			OldName = oldName;
			NewName = newName;
		}
	}

	internal class SLTimer : IComparable
	{
		public delegate void RenameTimerHandler(object sender, RenameTimerArgs e);

		public event RenameTimerHandler RenameTimer;

		/// <summary>
		/// Sentinel offered as the "no parent" choice. The Parent setter turns it into null, so it
		/// is never stored as a parent.
		/// </summary>
		public static SLTimer NoParent = new SLTimer { Name = SR.GetString("NoParent") };

		public static bool IsNullOrEmpty(SLTimer timer)
		{
			return timer == null || timer == SLTimer.NoParent;
		}
		
		List<SLTimer> _slaveTimers = new List<SLTimer>();
		string _name = string.Empty;
		
		/// <summary>
		/// Broadcast state seen on the previous tick. Because it starts false, the first tick with
		/// broadcasting on triggers a Play update.
		/// </summary>
		bool bOldBroadcastRunning = false;

		public SLTimer()
		{
			Active = false;
			Parent = null;
			Start = new TimeSpan(0, 0, 0, 0);
			Stop = new TimeSpan(0, 1, 0);
			Current = new TimeSpan(0, 0, 0);
			Started = false;
			AutoReset = false;
			HideOnStop = true;
		}
		
		public SLTimer Load(XmlNode xmlTimer)
		{
			// Every attribute read here must exist, since a missing one makes the Value access
			// throw. Master is read first so the name rule below can use it.
			Active = Boolean.Parse(XmlHelper.GetAttributeByName(xmlTimer, XmlTags.Active).Value);
			Master = (TimerType)Enum.Parse(typeof(TimerType), XmlHelper.GetAttributeByName(xmlTimer, XmlTags.Master).Value);

			string name   = XmlHelper.GetAttributeByName(xmlTimer, XmlTags.Name).Value;
			string parent = XmlHelper.GetAttributeByName(xmlTimer, XmlTags.Parent).Value;
			// A slave name keeps only what follows the first dot, so "Clock.Lap" becomes "Lap".
			// "Lap" has no dot, so IndexOf gives -1 and the whole name stays.
			if (Master == TimerType.Master) {
				Name = name;
			} else {
				// Master.Slave name is similar to Master.Master.SlaveName => removes Master prefix
				Name = name.Substring(name.IndexOf('.') + 1);
			}
			
			if (!string.IsNullOrEmpty(parent)) {
				// The parent is looked up by full name. If it is not in the project's timers yet,
				// the lookup yields null and the timer ends up a master.
				Parent = MainForm.Project._Timers[parent];
			}
			
			Start = TimeSpan.Parse(XmlHelper.GetAttributeByName(xmlTimer, XmlTags.Start).Value);
			Stop = TimeSpan.Parse(XmlHelper.GetAttributeByName(xmlTimer, XmlTags.Stop).Value);
			
			AutoReset = Boolean.Parse(XmlHelper.GetAttributeByName(xmlTimer, XmlTags.AutoReset).Value);
			HideOnStop = Boolean.Parse(XmlHelper.GetAttributeByName(xmlTimer, XmlTags.HideOnStop).Value);
			return this;
		}
		
		public void Save(XmlNode xmlTimers)
		{
			XmlNode xmlTimer = xmlTimers.AppendChild(xmlTimers.OwnerDocument.CreateElement(XmlTags.Timer));
			XmlHelper.AppendAttribute(xmlTimer, XmlTags.Active, this.Active.ToString());
			XmlHelper.AppendAttribute(xmlTimer, XmlTags.Master, this.Master.ToString());
			XmlHelper.AppendAttribute(xmlTimer, XmlTags.Name, this.Name);
			if (Parent != null) {
				XmlHelper.AppendAttribute(xmlTimer, XmlTags.Parent, this.Parent.Name);
			} else {
				XmlHelper.AppendAttribute(xmlTimer, XmlTags.Parent, "");
			}
			XmlHelper.AppendAttribute(xmlTimer, XmlTags.Start, this.Start.ToString());
			XmlHelper.AppendAttribute(xmlTimer, XmlTags.Stop, this.Stop.ToString());
			XmlHelper.AppendAttribute(xmlTimer, XmlTags.AutoReset, this.AutoReset.ToString());
			XmlHelper.AppendAttribute(xmlTimer, XmlTags.HideOnStop, this.HideOnStop.ToString());
		}
		
		public int AddSlave(SLTimer timer)
		{
			if (!_slaveTimers.Contains(timer)) {
				_slaveTimers.Add(timer);
			}
			return _slaveTimers.Count;
		}
		
		public bool RemoveSlave(SLTimer timer)
		{
			return _slaveTimers.Remove(timer);
		}
		
		/// <summary>
		/// Each pass detaches the first slave through its Parent setter, which removes it from this
		/// list; the loop relies on that to end.
		/// </summary>
		public void RemoveSlaves()
		{
			while (_slaveTimers.Count > 0) {
				_slaveTimers[0].Parent = null;
			}
		}
		
		/// <summary>
		/// Called after this timer's full name changed. Each slave is told its old full name, built
		/// from oldName and its short name, and its new one: with master A renamed to B, slave x
		/// reports A.x to B.x.
		/// </summary>
		void RenameSlaves(string oldName)
		{
			for (int i = 0; i < _slaveTimers.Count; i++) {
				SLTimer slt = _slaveTimers[i];
				if (slt.RenameTimer != null) {
					slt.RenameTimer(this, new RenameTimerArgs(string.Format("{0}.{1}", oldName, slt._name), slt.FullName));
				}
				if (slt.Item != null) {
					slt.Item.Text = slt.FullName;
				}
			}
		}
		
		public void NextStepOrStop(TimeSpan step, bool bBroadcastRunning)
		{
			if (bOldBroadcastRunning != bBroadcastRunning) {
				BroadcastingStateChange(bBroadcastRunning ? RunTimeState.Play : RunTimeState.Stop);
				bOldBroadcastRunning = bBroadcastRunning;
			}

			// Stepping past Stop clamps to Stop, clears Started, rewinds to Start when AutoReset
			// is set, and reports Stop. Landing exactly on Stop keeps running until the next tick.
			// With Start 0, Stop 60 s, Current 59.5 s and a 1 s step, next is 60.5 s, so Current
			// becomes 60 s. _current is written directly, so the list item's time column is not
			// refreshed here.
			if (Clockwise) {
				TimeSpan next = _current.Add(step);
				if (next > Stop) {
					_current = Stop;
					Started = false;
					
					if (AutoReset) {
						_current = Start;
					}
					RunTimeStateChange(RunTimeState.Stop, bBroadcastRunning);
				} else {
					_current = next;
				}
			} else { // count back
				TimeSpan next = _current.Subtract(step);
				if (next < Stop) {
					_current = Stop;
					Started = false;
					
					if (AutoReset) {
						_current = Start;
					}
					RunTimeStateChange(RunTimeState.Stop, bBroadcastRunning);
				} else {
					_current = next;
				}
			}
		}
		
		void BroadcastingStateChange(RunTimeState state)
		{
			TitleElement te = MainForm.Project.GetTitleElement(this);
			if (te == null) {
				return;
			}
			
			te.LoadTask(ViewMode.Broadcast);
			if (state == RunTimeState.Play) {
				if (!Started && HideOnStop) {
					te.Abort(ViewMode.Broadcast);
				} else {
					te.Start(ViewMode.Broadcast);
				}
			} else {
				te.Abort(ViewMode.Broadcast);
			}
		}
		
		/// <summary>
		/// Preview output is always updated; broadcast output only while broadcasting runs. On Play
		/// the element is started, unless the timer is not started and HideOnStop is set. On Stop
		/// it is started only when HideOnStop is clear; otherwise it is loaded but neither started
		/// nor aborted.
		/// </summary>
		public void RunTimeStateChange(RunTimeState state, bool bBroadcastRunning)
		{
			TitleElement te = MainForm.Project.GetTitleElement(this);
			if (te == null) {
				return;
			}
			
			te.LoadTask(ViewMode.Preview);
			if (bBroadcastRunning) {
				te.LoadTask(ViewMode.Broadcast);
			}
			if (state == RunTimeState.Play) {
				if (!Started && HideOnStop) {
					te.Abort(ViewMode.Preview);
					if (bBroadcastRunning) {
						te.Abort(ViewMode.Broadcast);
					}
				} else {
					te.Start(ViewMode.Preview);
					if (bBroadcastRunning) {
						te.Start(ViewMode.Broadcast);
					}
				}
			} else {
				if (!HideOnStop) {
					te.Start(ViewMode.Preview);
					if (bBroadcastRunning) {
						te.Start(ViewMode.Broadcast);
					}
				}
			}
		}
		
		/// <summary>
		/// When Start equals Stop the timer counts back, so it reads as stopped as soon as Current
		/// is at or below Stop.
		/// </summary>
		public bool IsStopped {
			get {
				if (Clockwise) {
					if (_current >= Stop) {
						return true;
					}
				} else {
					if (_current <= Stop) {
						return true;
					}
				}
				return false;
			}
		}
		
		public string Name {
			get {
				return _name;
			}
			set {
				// name can't be empty
				if (!string.IsNullOrEmpty(value)) {
					string oldName = FullName;
					_name = value;
					if (RenameTimer != null) {
						RenameTimer(this, new RenameTimerArgs(oldName, FullName));
					}
					if (Master == TimerType.Master) {
						RenameSlaves(oldName);
					}
					if (Item != null) {
						Item.Text = FullName;
					}
				}
			}
		}
		
		/// <summary>
		/// A slave prefixes its parent's short Name, so a slave Lap under Clock is Clock.Lap. A
		/// slave with no parent yet gets the NoParent name as prefix.
		/// </summary>
		public string FullName {
			get {
				if (Master == TimerType.Master) {
					return _name;
				}
				return string.Format("{0}.{1}", Parent.Name, _name);
			}
		}
		
		public TimerType Master { get; private set; }
		
		public SLTimer Parent {
			get {
				if (_parent == null) {
					return NoParent;
				}
				return _parent;
			}
			// The old full name is captured before anything changes. NoParent and null both
			// detach, leave the timer a master and are stored as null. The timer moves from the
			// old parent's slave list to the new one. The list item's text and column 1 are
			// refreshed, so an item needs at least two subitems.
			set {
				string oldName = this.FullName;
				
				if (SLTimer.IsNullOrEmpty(value)) {
					value = null;
				}
				
				if (_parent != null) {
					_parent.RemoveSlave(this);
				}
				
				_parent = value;
				Master = value == null ? TimerType.Master : TimerType.Slave;
				
				if (_parent != null) {
					_parent.AddSlave(this);
					RenameSlaves(oldName);
				}
				
				if (RenameTimer != null) {
					RenameTimer(this, new RenameTimerArgs(oldName, FullName));
				}
				
				if (Item != null) {
					Item.Text = FullName;
					Item.SubItems[1].Text = Master.ToString();
				}
			}
		}
		
		public List<SLTimer> Slaves {
			get {
				return _slaveTimers;
			}
		}
		
		SLTimer _parent;
		
		TimeSpan _start;
		
		public TimeSpan Start {
			get {
				return _start;
			}
			set {
				_start = Current = value;
			}
		}
		
		public TimeSpan Stop {
			get;
			set;
		}
		
		TimeSpan _current; 		
		public TimeSpan Current {
			get {
				return _current;
			}
			// Refreshes column 3 of the list item only on a real change; the item needs at least
			// four subitems.
			set {
				if (_current != value) {
					_current = value;
					if (Item != null) {
						Item.SubItems[3].Text = Format(_current);
					}
				}
			}
		}
		
		public bool Started { get; set; }

		public bool AutoReset { get; set; }
		
		public bool HideOnStop { get; set; }

		public bool Active { get; set; }
		
		/// <summary>
		/// Time left to Stop. Counting up from 0 to 60 s at 45 s leaves 15 s; counting down from 60
		/// s to 0 at 45 s leaves 45 s.
		/// </summary>
		public TimeSpan Duration {
			get {
				if (Clockwise) {
					return Stop - Current;
				}
				return Current - Stop;
			}
		}
		
		public bool Clockwise {
			get {
				return Start < Stop;
			}
		}

		/// <summary>
		/// Gives Current in seconds with the invariant culture, so the decimal point is a dot. A
		/// running count-up at 1:02.5 gives "run 62.5"; a stopped one gives "pause 62.5".
		/// </summary>
		public string Task {
			get {
				string sCommand;
				if (Started) {
					if (Clockwise) {
						sCommand = "run";
					} else {
						sCommand = "runback";
					}
				} else {
					sCommand = "pause";
				}
				return string.Format("{0} {1}", sCommand, (Current.TotalMilliseconds / 1000).ToString(CultureInfo.InvariantCulture));
			}
		}
		
		public override string ToString()
		{
			return FullName;
		}
		
		#region IComparable implementation
		
		public int CompareTo(object obj)
		{
			if (obj is SLTimer) {
				SLTimer timer = (SLTimer)obj;
				return this.FullName.CompareTo(timer.FullName);
			} else {
				throw new ArgumentException("Object is not a Timer");
			}
		}
		
		#endregion
		
		// Hour:minutes:seconds
		public static string Format(TimeSpan value)
		{
			// Uses the Hours component, so days are dropped: 1 day 2 h 3 min 4 s gives 02:03:04.
			// Milliseconds appear only when non-zero, as in 00:00:05.250.
			string formatValue = value.Hours.ToString("00") + ":" +
				                  value.Minutes.ToString("00") + ":" +
				                  value.Seconds.ToString("00");
			if (value.Milliseconds != 0) {
				formatValue += "." +  value.Milliseconds.ToString("000");
			}
			return formatValue;
		}
		
		public ListViewItem Item { get; set; }
	}
}
