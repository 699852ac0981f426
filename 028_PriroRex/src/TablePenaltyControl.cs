/*
 * Shows a TimeMgr's shared VhlInfoInternal penalty collection in a read-only list view, without
 * subscribing to any events.
 */
using System.Windows.Controls;
using System.Windows.Threading;

namespace PriroRex
{
	/// <summary>
	/// Interaction logic for TablePenaltyControl.xaml
	/// </summary>
	public partial class TablePenaltyControl : UserControl
	{
		private TimeMgr _timeMgr;

		public TablePenaltyControl(TimeMgr timeMgr)
		{
			_timeMgr = timeMgr;
			InitializeComponent();
			listViewPen.ItemsSource = _timeMgr.VhlInfoInternal.PenaltiesInternal;
		}
	}
}
