/*
 * Code-behind for a WPF window that edits one OnAirSettings object and closes with a true
 * DialogResult only when its alias and its host-and-number pair clash with no other entry known to
 * the OnAirSettingsMgr. An Id of -1 marks a new entry, where any match rejects it; for an existing
 * entry a match with the same Id is the entry itself and is accepted. The host name can also be
 * picked through ComputerBrowser.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LanvaRex;



namespace LanvaRex
{
  /// <summary>
  /// Interaction logic for OnAirConfigDlg.xaml
  /// </summary>
  public partial class OnAirConfigDlg : System.Windows.Window
  {
    public OnAirSettings Settings
    {
      get { return _settings; }
      set { _settings = value; }
    }

    /// <summary>
    /// Without a settings argument the dialog edits a fresh entry with Id -1, which btnOk_Click
    /// treats as an add.
    /// </summary>
    public OnAirConfigDlg(OnAirSettingsMgr settingsMgr, OnAirSettings settings = null )
    {
      if(settings!=null)
      {
        _settings = settings;
      }
      InitializeComponent();
      _settingsMgr = settingsMgr;
    }

    private void this_Loaded(object sender, RoutedEventArgs e)
    {
    }

    private OnAirSettings _settings = new OnAirSettings(-1);
    private OnAirSettingsMgr _settingsMgr;

    private void btnFolderSelect_Click(object sender, RoutedEventArgs e)
    {
      // A cancelled browse returns null, and that or an empty name leaves the host name unchanged.
      string localComputerName = ComputerBrowser.GetComputerName(Helper.ResolveString("CallaTo:Strings:Header_Dlg_HostOpen"));
      if(!String.IsNullOrEmpty(localComputerName))
      {
        _settings.HostName = localComputerName;
      }
    }
    private bool OKOnEditDlg()
    {
      OnAirSettings resOnAir = null;
      // A match carrying the edited entry's own Id is that entry, so only a different Id counts as
      // a duplicate.
      _settingsMgr.GetOnAirByAlias(_settings.Alias, out resOnAir);
      if(resOnAir!=null && (resOnAir.Id != _settings.Id))
      {
        MessageBox.Show(Helper.ResolveString("CallaTo:Strings:Msg_ConfigOnAir_Alias_Exist"),
          this.Title,
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
        // On a clash focus moves to the offending field and the dialog stays open for correction.
        txtBoxAlias.Focus();
        return false;
      }
      // This lookup is keyed by the host name together with the on-air number.
      _settingsMgr.GetOnAirByHost(_settings.HostName, _settings.OnAirNumber, out resOnAir);
      if(resOnAir != null && (resOnAir.Id != _settings.Id))
      {
        MessageBox.Show(Helper.ResolveString("CallaTo:Strings:Msg_ConfigOnAir_HostName_Exist"),
          this.Title,
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
        txtBoxHostName.Focus();
        return false;
      }
      return true;
    }

    private bool OkOnAddDlg()
    {
      OnAirSettings resOnAir = null;

      _settingsMgr.GetOnAirByAlias(_settings.Alias, out resOnAir);
      if(resOnAir!=null)
      {
        MessageBox.Show(Helper.ResolveString("CallaTo:Strings:Msg_ConfigOnAir_Alias_Exist"),
          this.Title,
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
        txtBoxAlias.Focus();
        return false;
      }
      _settingsMgr.GetOnAirByHost(_settings.HostName, _settings.OnAirNumber, out resOnAir);
      if(resOnAir != null)
      {
        MessageBox.Show(Helper.ResolveString("CallaTo:Strings:Msg_ConfigOnAir_HostName_Exist"),
          this.Title,
          MessageBoxButton.OK,
          MessageBoxImage.Hand);
        txtBoxHostName.Focus();
        return false;
      }
      return true;
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
      bool res = false;
      if(_settings.Id==-1)
      {
        res = OkOnAddDlg();
      }
      else
      {
        res = OKOnEditDlg();
      }
      if(res)
      {
        this.DialogResult = true;
        this.Close();
      }
    }
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      this.Close();
    }
  }
}
