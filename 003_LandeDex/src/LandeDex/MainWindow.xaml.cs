/*
 * Main window that builds and tears down the timing setup. On load it reads the game description
 * and settings, then creates GPIMgr, VhlInfoMgr, DatabaseMgr and TimeMgr, with TimeMgr taking the
 * other three. It then places a SimpleTimeControl in mainGrid and starts the database thread and
 * GPIMgr. Time updates begin only when DatabaseMgr reports a connection. On close everything is
 * stopped and settings are saved.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LandeDex
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    public Settings Settings { get { return _settings; } }

    private Settings _settings = new Settings();
    private GameDesc _localGameDesc = new GameDesc();
    private GPIMgr _gpiMgr;
    private TimeMgr _timeMgr;
    private DatabaseMgr _databaseMgr;
    private VhlInfoMgr _vhlInfoMgr;

    public MainWindow()
    {
      InitializeComponent();
    }

    private void CreateLayout()
    {
      // Clearing first lets CreateLayout run again without leaving a second control or running
      // managers behind.
      RemoveLayout();

      SimpleTimeControl st = new SimpleTimeControl(_timeMgr, _databaseMgr, _gpiMgr);
      st.Initialize();
      mainGrid.Children.Add(st);

      _databaseMgr.StartDataBaseUpdateThread();
      _gpiMgr.Start();
    }
    
    private void RemoveLayout()
    {
      _gpiMgr.Stop();
      _timeMgr.StopTimeUpdate();
      _databaseMgr.StopDataBaseUpdateThread();
      // Each control is deinitialized before the grid is cleared.
      foreach (UIElement ue in mainGrid.Children)
      {
        SimpleTimeControl st = ue as SimpleTimeControl;
        if (st != null)
          st.Deinitialize();
      }
      mainGrid.Children.Clear();
    }

    private void InitializeVariables()
    {
      // Load failures are swallowed, so the objects keep whatever values they had before the load.
      try
      {
        _localGameDesc.Load();
      }
      catch
      {}
      try
      {
        _settings.Load();
      }
      catch
      {}

      _gpiMgr = new GPIMgr(_settings);
      _vhlInfoMgr = new VhlInfoMgr(_settings, _localGameDesc);
      
      _databaseMgr = new DatabaseMgr(_settings);
      // Subscribed before TimeMgr is created, so the handler would hit a null _timeMgr if the
      // event fired inside this method.
      _databaseMgr.StatusChanged += new DatabaseMgr.StatusChangedHandler(_databaseMgr_StatusChanged);
      
      _timeMgr = new TimeMgr(_vhlInfoMgr, _settings, _localGameDesc, _databaseMgr);
    }

    private void _databaseMgr_StatusChanged(bool bConnected)
    {
      // Starting and then pausing at once leaves time updates ready but held until resumed
      // elsewhere.
      if (bConnected)
      {
        _timeMgr.StartTimeUpdate();
        _timeMgr.PauseTimeUpdate();
      }
    }

    private void this_Closed(object sender, EventArgs e)
    {
      try
      {
        // If RemoveLayout throws, Save is skipped and only the error message is shown.
        RemoveLayout();
        _settings.Save();
      }
      catch (Exception ex)
      {
        MessageBox.Show(string.Format(Helper.ResolveString("RenbeNix:Strings:Msg_Err_DeInit"), ex.Message), 
                        this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void this_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        InitializeVariables();
        CreateLayout();
      }
      catch (Exception ex) 
      {
        MessageBox.Show(string.Format(Helper.ResolveString("RenbeNix:Strings:Msg_Err_Init"), ex.Message), 
                        this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void miRestart_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Does nothing until the time manager reports Started; errors go to a message box rather
        // than upward.
        if (_timeMgr != null && _timeMgr.Started)
          _timeMgr.StartNextPeriod(1, false);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void miConfig_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        SettingsDlg dlg = new SettingsDlg(_gpiMgr);
        dlg.Owner = this;
        dlg.DatabaseAddr = _settings.DatabaseAddr;
        dlg.VhlInfoAddr = _settings.VhlInfoAddr;
        dlg.ReverseTime = _settings.ReverseTime;
        dlg.StopTimeDuringAddTime = _settings.StopTimeDuringAddTime;
        dlg.StartGPIDesc = _settings.StartGPIDesc;
        dlg.StopGPIDesc = _settings.StopGPIDesc;

        // Names are kept before the dialog runs so that a change of either GPI can be detected
        // afterwards.
        string startGPIBefore = _settings.StartGPIDesc.Name;
        string stopGPIBefore = _settings.StopGPIDesc.Name;

        bool? dlgRes = dlg.ShowDialog();
        if (dlgRes.HasValue && dlgRes.Value)
        {
          _settings.DatabaseAddr = dlg.DatabaseAddr;
          _settings.VhlInfoAddr = dlg.VhlInfoAddr;
          _settings.ReverseTime = dlg.ReverseTime;
          // Reverse time is pushed into the running time manager at once, while the other values
          // are only stored in settings.
          _timeMgr.VhlInfoInternal.IsReverseTime = _settings.ReverseTime;
          _settings.StartGPIDesc = dlg.StartGPIDesc;
          _settings.StopGPIDesc = dlg.StopGPIDesc;
          _settings.StopTimeDuringAddTime = dlg.StopTimeDuringAddTime;

          // The case-insensitive compare means a name changed only in letter case does not restart
          // GPIMgr.
          if (string.Compare(startGPIBefore, _settings.StartGPIDesc.Name, true) != 0 ||
              string.Compare(stopGPIBefore, _settings.StopGPIDesc.Name, true) != 0)
          {
            _gpiMgr.Stop();
            _gpiMgr.Start();
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void miExist_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
