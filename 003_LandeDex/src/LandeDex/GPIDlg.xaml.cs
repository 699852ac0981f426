/*
 * Lets the user pick which boolean GPI input and which edge value, "0" or "1", serve as start and
 * as stop. The constructor keeps the Clone() results of the passed descriptors and fills the combo
 * boxes from the GPI manager. OK checks that start and stop differ and writes the choices into
 * those descriptors, which the caller reads back through StartGPIDesc and StopGPIDesc.
 */
using CalroZo;
using System;
using System.Windows;

namespace LandeDex
{
    /// <summary>
    /// Interaction logic for GPIDlg.xaml
    /// </summary>
    public partial class GPIDlg : Window
    {
        SLGPIMgr _gpiMgr = null;
        /// <summary>
        /// Fresh descriptors stand in when the caller passes null.
        /// </summary>
        GPIDesc _startGPIDesc = new GPIDesc(), _stopGPIDesc = new GPIDesc();
        public GPIDesc StartGPIDesc { get { return _startGPIDesc; } }
        public GPIDesc StopGPIDesc { get { return _stopGPIDesc; } }

        public GPIDlg(SLGPIMgr gpiMgr, GPIDesc startGPIDesc, GPIDesc stopGPIDesc)
        {
            _gpiMgr = gpiMgr;

            // The dialog edits the Clone() results rather than the caller's own objects.
            if (startGPIDesc != null)
                _startGPIDesc = startGPIDesc.Clone() as GPIDesc;
            if (stopGPIDesc != null)
                _stopGPIDesc = stopGPIDesc.Clone() as GPIDesc;

            InitializeComponent();
            // Runs after InitializeComponent, since the combo boxes exist only from then on.
            FillGPIList();
        }

        private void FillGPIList()
        {
            // Without a manager the lists stay empty, so OK then stores empty names and OnUp 0.
            if (_gpiMgr == null)
                return;

            cmbStartFront.Items.Clear();
            cmbStopFront.Items.Clear();
            cmbStart.Items.Clear();
            cmbStop.Items.Clear();

            // The edge choices are strings, matched below against OnUp.ToString() and parsed back
            // with Int32.TryParse on OK.
            cmbStopFront.Items.Add("0");
            cmbStopFront.Items.Add("1");
            cmbStartFront.Items.Add("0");
            cmbStartFront.Items.Add("1");
            int countOfGPIs;
            _gpiMgr.GetCountOfGPIs(out countOfGPIs);
            for (int k = 0; k < countOfGPIs; k++)
            {
                string name;
                CGPITypes type;
                int maxOfUsing;
                _gpiMgr.GetGPIInfoByIndex(k, out name, out type, out maxOfUsing);
                // Only boolean inputs with a nonzero maxOfUsing are offered, and the same list
                // fills both start and stop.
                if (type == CGPITypes.GPIT_InputBool && maxOfUsing != 0)
                {
                    cmbStart.Items.Add(name);
                    cmbStop.Items.Add(name);
                }
            }

            // select the current gpis
            if (string.IsNullOrEmpty(_startGPIDesc.Name))
                cmbStart.SelectedIndex = 0;
            else
                cmbStart.SelectedItem = _startGPIDesc.Name;
            cmbStartFront.SelectedItem = _startGPIDesc.OnUp.ToString();

            if (string.IsNullOrEmpty(_stopGPIDesc.Name))
                cmbStop.SelectedIndex = 0;
            else
                cmbStop.SelectedItem = _stopGPIDesc.Name;
            cmbStopFront.SelectedItem = _stopGPIDesc.OnUp.ToString();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // A choice is rejected only when both the input name and the edge match, compared
            // case-insensitively; the same input on opposite edges is allowed.
            if (cmbStart.SelectedItem != null && cmbStop.SelectedItem != null && cmbStartFront.SelectedItem != null && cmbStopFront.SelectedItem != null &&
                string.Compare(cmbStart.SelectedItem.ToString(), cmbStop.SelectedItem.ToString(), true) == 0 &&
                string.Compare(cmbStartFront.SelectedItem.ToString(), cmbStopFront.SelectedItem.ToString(), true) == 0)
            {
                MessageBox.Show(Helper.ResolveString("RenbeNix:Strings:Msg_Err_GPIDiff"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            int onUp = 0;

            _startGPIDesc.Name = cmbStart.SelectedItem != null ? cmbStart.SelectedItem.ToString() : string.Empty;
            // A missing or unparsable edge falls back to 0.
            if (!Int32.TryParse(cmbStartFront.SelectedItem != null ? cmbStartFront.SelectedItem.ToString() : string.Empty, out onUp))
                onUp = 0;
            _startGPIDesc.OnUp = onUp;

            _stopGPIDesc.Name = cmbStop.SelectedItem != null ? cmbStop.SelectedItem.ToString() : string.Empty;
            if (!Int32.TryParse(cmbStopFront.SelectedItem != null ? cmbStopFront.SelectedItem.ToString() : string.Empty, out onUp))
                onUp = 0;
            _stopGPIDesc.OnUp = onUp;
            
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
