/*
 * Dialog for choosing a start GPI and a stop GPI, each with an OnUp value of 0 or 1. The
 * constructor clones the passed descriptors, the lists are filled from the SLGPIMgr, and OK writes
 * the selections into the clones, which the caller reads through StartGPIDesc and StopGPIDesc
 * after a true DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using CalroZo;

namespace LorriTix
{
  /// <summary>
  /// Interaction logic for GPIDlg.xaml
  /// </summary>
  public partial class GPIDlg : Window
  {
    public GPIDesc StartGPIDesc { get { return _startGPIDesc; } }
    private GPIDesc _startGPIDesc = new GPIDesc();
    public GPIDesc StopGPIDesc { get { return _stopGPIDesc; } }
    private GPIDesc _stopGPIDesc = new GPIDesc();
    private SLGPIMgr _gpiMgr;

    public GPIDlg(SLGPIMgr gpiMgr, GPIDesc startGPIDesc, GPIDesc stopGPIDesc)
    {
      _gpiMgr = gpiMgr;
      if (startGPIDesc != null) _startGPIDesc = startGPIDesc.Clone() as GPIDesc;
      if (stopGPIDesc != null) _stopGPIDesc = stopGPIDesc.Clone() as GPIDesc;
      InitializeComponent();
      FillGPIList();
    }

    /// <summary>
    /// Only boolean inputs whose variable value is non-zero are offered, and the same names fill
    /// both the start and stop lists; with no manager every list stays empty.
    /// </summary>
    private void FillGPIList()
    {
      if (_gpiMgr == null) return;

      cmbStartFront.Items.Clear();
      cmbStopFront.Items.Clear();
      cmbStart.Items.Clear();
      cmbStop.Items.Clear();

      cmbStopFront.Items.Add("0");
      cmbStopFront.Items.Add("1");
      cmbStartFront.Items.Add("0");
      cmbStartFront.Items.Add("1");

      int count;
      _gpiMgr.GetCountOfGPIs(out count);
      for (int i = 0; i < count; i++)
      {
        string name;
        CGPITypes type;
        int variable;
        _gpiMgr.GetGPIInfoByIndex(i, out name, out type, out variable);
        if ((type != CGPITypes.GPIT_InputBool) || (variable == 0)) continue;
        {
          cmbStart.Items.Add(name);
          cmbStop.Items.Add(name);
        }
      }

      // With no saved name the first input is preselected.
      if (string.IsNullOrEmpty(_startGPIDesc.Name)) cmbStart.SelectedIndex = 0;
      else cmbStart.SelectedItem = _startGPIDesc.Name;
      cmbStartFront.SelectedItem = _startGPIDesc.OnUp.ToString();

      if (string.IsNullOrEmpty(_stopGPIDesc.Name)) cmbStop.SelectedIndex = 0;
      else cmbStop.SelectedItem = _stopGPIDesc.Name;
      cmbStopFront.SelectedItem = _stopGPIDesc.OnUp.ToString();
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
      // Rejects the choice only when all four lists have a selection and start and stop use the
      // same input with the same OnUp value, compared ignoring case; the same input with different
      // values is allowed.
      if ((cmbStart.SelectedItem != null) && (cmbStop.SelectedItem != null) &&
          (cmbStartFront.SelectedItem != null) && (cmbStopFront.SelectedItem != null) &&
          (string.Compare(cmbStart.SelectedItem.ToString(), cmbStop.SelectedItem.ToString(), true) == 0) &&
          (string.Compare(cmbStartFront.SelectedItem.ToString(), cmbStopFront.SelectedItem.ToString(), true) == 0))
      {
        MessageBox.Show(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_GPIDiff"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
        return;
      }

      int wrkInt = 0;
      // A missing selection is stored as an empty name and OnUp 0 instead of blocking OK.
      _startGPIDesc.Name = cmbStart.SelectedItem != null ? cmbStart.SelectedItem.ToString() : string.Empty;
      if (!int.TryParse(cmbStartFront.SelectedItem != null ? cmbStartFront.SelectedItem.ToString() : string.Empty, out wrkInt)) wrkInt = 0;
      _startGPIDesc.OnUp = wrkInt;

      _stopGPIDesc.Name = cmbStop.SelectedItem != null ? cmbStop.SelectedItem.ToString() : string.Empty;
      if (!int.TryParse(cmbStopFront.SelectedItem != null ? cmbStopFront.SelectedItem.ToString() : string.Empty, out wrkInt)) wrkInt = 0;
      _stopGPIDesc.OnUp = wrkInt;
      // Setting DialogResult is what tells the caller to read the edited descriptors.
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
