/*
 * Fills the parent drop-down for a ViewTimer with the NoParent entry, followed by the master
 * timers it may attach to, and returns the picked entry.
 */
#pragma warning disable 618

using System.Collections.Generic;
using System.ComponentModel;

namespace LordeVan.Timers
{
	public class ParentComboBoxEditor : ComboBoxEditor
	{
		protected override object GetDataObjectSelected(ITypeDescriptorContext context)
		{
			object obj = ListBox.SelectedItem;
			
			// A ViewTimer wrapping NoParent yields null, which EditValue treats as keeping the old
			// value.
			if (obj is ViewTimer && ((ViewTimer)obj).Timer.Equals(SLTimer.NoParent)) {
				return null;
			}
			return obj;
		}

		protected override void RetrieveDataList(ITypeDescriptorContext context)
		{
			// For any other edited object the list stays empty.
			if (!(context.Instance is ViewTimer)) {
				DataList = null;
				return;
			}
			
			var dataList = new List<SLTimer>();
			SLTimer selfTimer = ((ViewTimer)context.Instance).Timer;
			
			dataList.Add(SLTimer.NoParent);
			
			// timer already has slaves or he is a slave => he can't have another master
			if ((selfTimer.Master == TimerType.Master && (selfTimer.Slaves == null || selfTimer.Slaves.Count == 0)) ||
			    (selfTimer.Master == TimerType.Slave)) {
				foreach (SLTimer timer in MainForm.Project._Timers) {
					// Only masters are offered, and never the timer itself.
					if (timer.Master == TimerType.Master && timer != selfTimer) {
						dataList.Add(timer);
					}
				}
			}
			DataList = dataList;
		}
	}
}
#pragma warning restore 618
