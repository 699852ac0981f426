/*
 * Shows a modal dialog for choosing which boolean GPI input starts and which stops something, each
 * with a 0/1 edge value. The constructor copies the given descriptors and fills the combo boxes
 * from the GPI manager. OK writes the selections back into those copies. Callers read StartGPIDesc
 * and StopGPIDesc after the dialog closes with a true DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using CalroZo;

namespace PriroRex
{
	/// <summary>
	/// Interaktionslogik für GPIDlg.xaml
	/// </summary>
	public partial class GPIDlg : Window
	{
		/// <summary>
		/// Source of the GPI list. When null, every combo box stays empty and OK stores empty names
		/// with edge 0.
		/// </summary>
		private SLGPIMgr _gpiMgr;

		public GPIDesc StartGPIDesc
		{
			get { return _startGPIDesc; }
		}

		public GPIDesc StopGPIDesc
		{
			get { return _stopGPIDesc; }
		}

		private GPIDesc _startGPIDesc = new GPIDesc();
		private GPIDesc _stopGPIDesc = new GPIDesc();

		/// <summary>
		/// Null descriptors keep the fresh defaults. Non-null ones are cloned, so the caller's
		/// objects stay unchanged even when the dialog is cancelled.
		/// </summary>
		public GPIDlg(SLGPIMgr gpiMgr, GPIDesc startGPIDesc, GPIDesc stopGPIDesc)
		{
			_gpiMgr = gpiMgr;

			if (startGPIDesc != null)
			{
				_startGPIDesc = startGPIDesc.Clone() as GPIDesc;
			}

			if (stopGPIDesc != null)
			{
				_stopGPIDesc = stopGPIDesc.Clone() as GPIDesc;
			}

			InitializeComponent();

			// Runs after InitializeComponent because it fills the combo boxes that call creates.
			FillGPIList();
		}

		private void FillGPIList()
		{
			if (_gpiMgr == null)
			{
				return;
			}

			cmbStartFront.Items.Clear();
			cmbStopFront.Items.Clear();

			cmbStart.Items.Clear();
			cmbStop.Items.Clear();

			cmbStopFront.Items.Add("0");
			cmbStopFront.Items.Add("1");

			cmbStartFront.Items.Add("0");
			cmbStartFront.Items.Add("1");

			_gpiMgr.GetCountOfGPIs(out int gpiCnt);

			for (int i = 0; i < gpiCnt; i++)
			{
				_gpiMgr.GetGPIInfoByIndex(i, out string gpiName, out CGPITypes gpiType, out int value);

				// only bool inputs allowed
				// invalid inputs have a value of 0 (inputs haven't been assigned yet)
				if (gpiType == CGPITypes.GPIT_InputBool && value != 0)
				{
					cmbStart.Items.Add(gpiName);
					cmbStop.Items.Add(gpiName);
				}
			}

			// With no stored name the first listed input is preselected. Otherwise the stored name
			// is selected, which matches only if that input is still listed.
			if (string.IsNullOrEmpty(_startGPIDesc.Name))
			{
				cmbStart.SelectedIndex = 0;
			}
			else
			{
				cmbStart.SelectedItem = _startGPIDesc.Name;
			}
			// Only an OnUp of 0 or 1 matches one of the two listed strings.
			cmbStartFront.SelectedItem = _startGPIDesc.OnUp.ToString();

			if (string.IsNullOrEmpty(_stopGPIDesc.Name))
			{
				cmbStop.SelectedIndex = 0;
			}
			else
			{
				cmbStop.SelectedItem = _stopGPIDesc.Name;
			}
			cmbStopFront.SelectedItem = _stopGPIDesc.OnUp.ToString();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			// Rejects identical start and stop settings. For example, start "In1"/"1" and stop
			// "in1"/"1" fail because both comparisons ignore case. This check runs only when all
			// four boxes have a selection.
			if (cmbStart.SelectedItem != null && cmbStop.SelectedItem != null && cmbStartFront.SelectedItem != null && cmbStopFront.SelectedItem != null && string.Compare(cmbStart.SelectedItem.ToString(), cmbStop.SelectedItem.ToString(), true) == 0
				&& string.Compare(cmbStartFront.SelectedItem.ToString(), cmbStopFront.SelectedItem.ToString(), true) == 0)
			{
				MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_Err_GPIDiff"), Title, MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			int val = 0;

			// A missing selection is stored as an empty name. An edge that is missing or does not
			// parse is stored as 0.
			_startGPIDesc.Name = cmbStart.SelectedItem != null ? cmbStart.SelectedItem.ToString() : string.Empty;
			val = 0;
			if (!int.TryParse(cmbStartFront.SelectedItem != null ? cmbStartFront.SelectedItem.ToString() : string.Empty, out val))
			{
				val = 0;
			}
			_startGPIDesc.OnUp = val;

			_stopGPIDesc.Name = cmbStop.SelectedItem != null ? cmbStop.SelectedItem.ToString() : string.Empty;
			if (!int.TryParse(cmbStopFront.SelectedItem != null ? cmbStopFront.SelectedItem.ToString() : string.Empty, out val))
			{
				val = 0;
			}
			_stopGPIDesc.OnUp = val;

			DialogResult = true;
			Close();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
