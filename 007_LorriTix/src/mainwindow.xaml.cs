/*
 * Main window that builds a basketball or volleyball layout of time, fouls and timeout controls in
 * mainGrid, rows top to bottom. On Loaded it fills and loads the special buttons, registers their
 * shortcuts, loads the game description, creates the managers and builds the layout; a failed
 * game-description load shuts the application down. The managers all share one settings object and
 * one game description. The config dialogs write back into that settings object, then either
 * rebuild the layout or only refresh it. On close, shortcuts are released, the layout is torn down
 * and state is saved, but only if the game description had loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LorriTix.ViewModels;
using LorriTix.Views;
using ShortCutsHelper.Implementations;
using SLBasketballFIBAReferee;
using SLBasketballFIBAReferee.Models;
using SLSportTitler.Models;
using System.IO;

namespace LorriTix
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private GPIMgr _gpiMgr;
        private TimeMgr _timeMgr;
        private DatabaseMgr _databaseMgr;
        private VhlInfoMgr _vhlInfoMgr;
        private readonly ShortCutManager _shortCutManager;
        /// <summary>
        /// The path is the user's application data folder, then a subfolder named by s_appName,
        /// then Configuration.xml. It is used both to load the special buttons on startup and to
        /// save them on closing.
        /// </summary>
        private string GetConfigurationFileName()
        {
            return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), s_appName, s_configurationFileName );
        }
        /// <summary>
        /// The settings object handed to every manager in InitializeVariables. The config dialogs
        /// write into it, and it is saved in this_Closed.
        /// </summary>
        private readonly Settings           _settings       = new Settings();
        /// <summary>
        /// Filled by LoadGameDesc, then passed to VhlInfoMgr and TimeMgr.
        /// </summary>
        private readonly GameDesc           _localGameDesc  = new GameDesc();
        /// <summary>
        /// Attached to each button model in InitializeSpecBtnsRepo and passed to the simple time
        /// controls.
        /// </summary>
        private readonly SpecialButtonsProcessor _specBtnsProcessor = new SpecialButtonsProcessor();
        private readonly SpecialButtonsRepository _specBtnsRepo = new SpecialButtonsRepository();
        /// <summary>
        /// Set only after LoadGameDesc succeeds. Both save steps on close check it.
        /// </summary>
        private bool _gameDescLoaded;
        private static readonly string     s_appName       = "SLBasketballReferee";
        /// <summary>
        /// These fixed titles are set by CreateLayout and replace the localized title set earlier
        /// by SetTitle.
        /// </summary>
        private static readonly string     s_basketballTitle = "SLBasketballReferee";
        private static readonly string     s_volleyballTitle = "SLVolleyballReferee";
        private static readonly string     s_configurationFileName = "Configuration.xml";

        public MainWindow()
        {
            _shortCutManager = new ShortCutManager(this);
            InitializeComponent();
        }

        private void InitializeShortCuts()
        {
            // Needs the repository already filled and loaded, so registration uses the stored key
            // assignments.
            _shortCutManager.InitializeGlobal(_specBtnsRepo.SpecialButtons);
        }

        private void DeinitializeShortCuts()
        {
            _shortCutManager.Deinitialize();
        }

        /// <summary>
        /// Tears down the old layout first, so calling this again after a board setting changes
        /// replaces the controls instead of stacking new ones on the old.
        /// </summary>
        private void CreateLayout()
        {
            RemoveLayout();
            if (_settings.BasketballGame)
            {
                Title = s_basketballTitle;
                CreateBasketballLayout();
            }
            else
            {
                Title = s_volleyballTitle;
                CreateVolleyballLayout();
            }
        }


        /// <summary>
        /// The basketball layout uses three rows: time in row 0, fouls in row 1, timeouts in row 2.
        /// In board mode the table time control gets the goals flag, and the fouls come from the
        /// board only when UseBoardsFouls is set. For example, UseBoard true with UseBoardsFouls
        /// false gives TableTimeControl, then SimpleFoulsControl, then SimpleTimeoutsControl.
        /// Without a board, the simple time control also gets the GPI manager and the special
        /// buttons processor.
        /// </summary>
        private void CreateBasketballLayout()
        {
            if (_settings.UseBoard)
            {
                TableTimeControl tableTimeControl = new TableTimeControl(_timeMgr, _databaseMgr,_settings.UseBoardsGoals);
                tableTimeControl.Initialize();
                mainGrid.Children.Add(tableTimeControl);

                if (_settings.UseBoardsFouls)
                {
                    TableFoulsControl tableFoulsControl = new TableFoulsControl(_timeMgr);
                    tableFoulsControl.Initialize();
                    Grid.SetRow(tableFoulsControl, 1);
                    mainGrid.Children.Add(tableFoulsControl);
                }
                else
                {
                    SimpleFoulsControl simpleFoulsControl = new SimpleFoulsControl(_timeMgr);
                    simpleFoulsControl.Initialize();
                    Grid.SetRow(simpleFoulsControl, 1);
                    mainGrid.Children.Add(simpleFoulsControl);
                }
            }
            else
            {
                SimpleTimeControl simpleTimeControl = new SimpleTimeControl(_timeMgr, _databaseMgr, _gpiMgr,_specBtnsProcessor );
                simpleTimeControl.Initialize();
                mainGrid.Children.Add(simpleTimeControl);

                SimpleFoulsControl simpleFoulsControl = new SimpleFoulsControl(_timeMgr);
                simpleFoulsControl.Initialize();
                Grid.SetRow(simpleFoulsControl, 1);
                mainGrid.Children.Add(simpleFoulsControl);
            }

            SimpleTimeoutsControl simpleTimeoutsControl = new SimpleTimeoutsControl(_timeMgr);
            simpleTimeoutsControl.Initialize();
            Grid.SetRow(simpleTimeoutsControl, 2);
            mainGrid.Children.Add(simpleTimeoutsControl);

            // Both basketball modes start the database thread and the GPI manager, and they do so
            // only after every control is initialized.
            _databaseMgr.StartDataBaseUpdateThread();
            _gpiMgr.Start();
        }

        /// <summary>
        /// The volleyball layout uses two rows: time in row 0 and timeouts in row 1. There is no
        /// fouls control, and the GPI manager is not started.
        /// </summary>
        private void CreateVolleyballLayout()
        {
            VolleyballSimpleTimeControl simpleTimeControl = new VolleyballSimpleTimeControl(_timeMgr, _databaseMgr, _specBtnsProcessor, _settings.UseBoardsGoals );
            simpleTimeControl.Initialize();
            mainGrid.Children.Add(simpleTimeControl);
            SimpleTimeoutsControl simpleTimeoutsControl = new SimpleTimeoutsControl(_timeMgr);
            simpleTimeoutsControl.Initialize();
            Grid.SetRow(simpleTimeoutsControl, 1);
            mainGrid.Children.Add(simpleTimeoutsControl);

            // Time updates are not started here; _databaseMgr_StatusChanged starts them when the
            // database reports a connection.
            _databaseMgr.StartDataBaseUpdateThread();
        }

        /// <summary>
        /// Обновление состояния пользовательского интерфейса после операций Сохранить из Настроек
        /// </summary>
        private void UpdateLayoutInternal()
        {
            // Only the goals flag is refreshed, on the two control types that have one. Other
            // setting changes, such as UseBoard or UseBoardsFouls, need CreateLayout instead.
            foreach (UIElement uiElem in mainGrid.Children)
            {
                TableTimeControl tableTimeControl = uiElem as TableTimeControl;
                if (tableTimeControl != null)
                {
                    tableTimeControl.IsUseGoals = _settings.UseBoardsGoals;
                }

                VolleyballSimpleTimeControl volleyballSimpleTimeControl = uiElem as VolleyballSimpleTimeControl;
                if (volleyballSimpleTimeControl !=null )
                {
                    volleyballSimpleTimeControl.IsUseGoals = _settings.UseBoardsGoals;
                }
            }

        }

        /// <summary>
        /// The null checks cover a call made before InitializeVariables has created the managers,
        /// such as when the window closes after a failed start.
        /// </summary>
        private void RemoveLayout()
        {
            // The background workers are stopped before the controls that use them are
            // deinitialized.
            if (_gpiMgr != null)
                _gpiMgr.Stop();
            if (_timeMgr != null)
                _timeMgr.StopTimeUpdate();
            if (_databaseMgr != null)
                _databaseMgr.StopDataBaseUpdateThread();

            // Each child is tested against every known control type. The grid is cleared only
            // after all of them are deinitialized.
            foreach (UIElement uiElem in mainGrid.Children)
            {
                SimpleTimeControl simpleTimeControl = uiElem as SimpleTimeControl;
                if (simpleTimeControl != null)
                {
                    simpleTimeControl.Deinitialize();
                }
                SimpleFoulsControl simpleFoulsControl = uiElem as SimpleFoulsControl;
                if (simpleFoulsControl != null)
                {
                    simpleFoulsControl.Deinitialize();
                }
                SimpleTimeoutsControl simpleTimeoutsControl = uiElem as SimpleTimeoutsControl;
                if (simpleTimeoutsControl != null)
                {
                    simpleTimeoutsControl.Deinitialize();
                }
                TableFoulsControl tableFoulsControl = uiElem as TableFoulsControl;
                if (tableFoulsControl != null)
                {
                    tableFoulsControl.Deinitialize();
                }
                TableTimeControl tableTimeControl = uiElem as TableTimeControl;
                if (tableTimeControl != null)
                {
                    tableTimeControl.Deinitialize();
                }
                VolleyballSimpleTimeControl volleyballSimpleTimeControl = uiElem as VolleyballSimpleTimeControl;
                if (volleyballSimpleTimeControl != null)
                {
                    volleyballSimpleTimeControl.Deinitialize();
                }
            }

            mainGrid.Children.Clear();
        }

        /// <summary>
        /// Exceptions are not caught here; this_Loaded turns them into an error and a shutdown. A
        /// message box reports which description was loaded.
        /// </summary>
        private void LoadGameDesc()
        {
            App currentApp = System.Windows.Application.Current as App;
            if (!String.IsNullOrEmpty(currentApp.GameDescFileName))
            {
                // With a name from App, the file is that name plus the game description extension,
                // in the folder of the executing assembly.
                _localGameDesc.Load(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), currentApp.GameDescFileName + GameDesc.s_gameDescFileExt));
                MessageBox.Show( String.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Info_GameDesc_Loaded"), currentApp.GameDescFileName, _localGameDesc.ToString() ), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                // Without a name, the extension is appended to the assembly's own full file path,
                // so the file sits next to the executable and shares its whole file name as a
                // prefix.
                _localGameDesc.Load(Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location) + GameDesc.s_gameDescFileExt);
                MessageBox.Show(String.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Info_DefGameDesc_Loaded"), _localGameDesc.ToString()), this.Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        #region Events handler
        private void InitializeVariables()
        {
            try
            {
                // A failed load is ignored, so the settings keep their defaults.
                _settings.Load();
            }
            catch
            {
            }

            App currentApp = System.Windows.Application.Current as App;
            // The sport always comes from App and overwrites whatever the loaded settings held.
            _settings.BasketballGame = currentApp.BasketballGame;

            _gpiMgr         = new GPIMgr(_settings);
            _vhlInfoMgr     = new VhlInfoMgr(_settings, _localGameDesc);
            _databaseMgr    = new DatabaseMgr(_settings);
            // The handler is attached before anything starts the database thread. TimeMgr is built
            // last because it takes the other managers.
            _databaseMgr.StatusChanged += new DatabaseMgr.StatusChangedHandler(_databaseMgr_StatusChanged);
            _timeMgr = new TimeMgr(_vhlInfoMgr, _settings, _localGameDesc, _databaseMgr);
        }

        /// <summary>
        /// On connection, time updates start, then pause at once when the settings say no board is
        /// required. On disconnection, they stop. Errors are only shown to the user.
        /// </summary>
        private void _databaseMgr_StatusChanged(bool bConnected)
        {
            try
            {
                if (bConnected)
                {
                    _timeMgr.StartTimeUpdate();
                    if (!_settings.IsBoardRequired())
                        _timeMgr.PauseTimeUpdate();
                }
                else
                {
                    _timeMgr.StopTimeUpdate();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Shortcuts are released and special buttons saved here, before Closed. Closed then tears
        /// down the layout and saves the settings. Nothing is saved when startup stopped at the
        /// game description, because the stored buttons and settings were never read.
        /// </summary>
        private void this_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Shortcuts are released on every close, even when startup stopped early.
            DeinitializeShortCuts();
            if (_gameDescLoaded)
                _specBtnsRepo.Save(GetConfigurationFileName());
        }

        private void this_Closed(object sender, EventArgs e)
        {
            try
            {
                // RemoveLayout runs before the settings are saved, so the workers are stopped
                // first.
                RemoveLayout();
                if (_gameDescLoaded)
                    _settings.Save();
            }
            catch( Exception ex )
            {
                MessageBox.Show(String.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_DeInit"), ex.Message), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The order matters. The repository gets its buttons and processor before the stored file
        /// is read, and shortcuts are registered after it. Managers and layout come last, after the
        /// game description they depend on.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            InitializeSpecBtnsRepo();
            SetTitle();


            try
            {
                LoadGameDesc();
            }
            catch( Exception ex )
            {
                MessageBox.Show(String.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_LocalGameDesc_Loading"), ex.Message), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                // The early return leaves _gameDescLoaded false, so closing does not overwrite the
                // stored buttons or settings.
                System.Windows.Application.Current.Shutdown();
                return;
            }
            _gameDescLoaded = true;

            try
            {
                // Errors from loading the stored buttons are ignored and startup continues.
                _specBtnsRepo.Load(GetConfigurationFileName());
            }
            catch (System.Exception)
            { 
            }

            InitializeShortCuts();

            try
            {
                InitializeVariables();
                CreateLayout();
            }
            catch ( Exception ex )
            {
                // After a failed init the window stays open, without a layout.
                MessageBox.Show(String.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Msg_Err_Init"), ex.Message), this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The helper fills the repository. Every non-null model then gets the shared processor.
        /// </summary>
        private void InitializeSpecBtnsRepo()
        {
            SpecialButtonsHelper.FillSpecBtnsRepository(_specBtnsRepo);
            foreach(SpecialButtonModel model in _specBtnsRepo.SpecialButtons)
            {
                model?.SetSpecialButtonProcessor(_specBtnsProcessor);
            }
        }

        /// <summary>
        /// The localized title comes from App's sport flag. CreateLayout later replaces it with a
        /// fixed string.
        /// </summary>
        private void SetTitle()
        {
            App app = System.Windows.Application.Current as App;
            if (app.BasketballGame)
                Title = Helper.ResolveString("SLBasketballFIBAReferee:Strings:Title_SLBasketballReferee");
            else
                Title = Helper.ResolveString("SLBasketballFIBAReferee:Strings:Title_SLVolleyballReferee");
        }

        /// <summary>
        /// Acts only once the time manager exists and has started. It restarts at period 1, and in
        /// board mode it also resets the board.
        /// </summary>
        private void miRestart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_timeMgr != null && _timeMgr.Started)
                {
                    _timeMgr.StartNextPeriod(1, false);
                    if (_settings.UseBoard)
                        _timeMgr.ResetBoard();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void miConfig_Click(object sender, RoutedEventArgs e)
        {
            ConfigClick();
        }

        /// <summary>
        /// The sport flag was copied from App in InitializeVariables.
        /// </summary>
        private void ConfigClick()
        {
            if (_settings.BasketballGame)
                ShowBasketballConfig();
            else
                ShowVolleyballConfig();
        }

        /// <summary>
        /// Current settings are copied into the dialog, and the old values are kept for comparison.
        /// On OK, every field is copied back and the internal info is refreshed from it.
        /// </summary>
        private void ShowBasketballConfig()
        {

            try
            {
                SettingsDlg settingsDlg = new SettingsDlg(_gpiMgr);
                settingsDlg.Owner               = this;
                settingsDlg.DatabaseAddr        = _settings.DatabaseAddr;
                settingsDlg.VhlInfoAddr         = _settings.VhlInfoAddr;
                settingsDlg.UseBoard            = _settings.UseBoard;
                settingsDlg.UseBoardsFouls      = _settings.UseBoardsFouls;
                settingsDlg.UseBoardsGoals      = _settings.UseBoardsGoals;
                settingsDlg.StopTimeDuringAddTime = _settings.StopTimeDuringAddTime;
                settingsDlg.StartGPIDesc        = _settings.StartGPIDesc;
                settingsDlg.StopGPIDesc         = _settings.StopGPIDesc;
                // These names and flags are captured before ShowDialog, so they can be compared
                // with what the dialog returns.
                string oldStartGPIDescName      = _settings.StartGPIDesc.Name;
                string oldStopGPIDescName       = _settings.StopGPIDesc.Name;
                bool oldUseBoard                = _settings.UseBoard;
                bool oldUseBoardsFouls          = _settings.UseBoardsFouls;

                if (settingsDlg.ShowDialog() ?? false)
                {
                    _settings.DatabaseAddr              = settingsDlg.DatabaseAddr;
                    _settings.VhlInfoAddr               = settingsDlg.VhlInfoAddr;
                    _settings.StartGPIDesc              = settingsDlg.StartGPIDesc;
                    _settings.StopGPIDesc               = settingsDlg.StopGPIDesc;
                    _settings.UseBoard                  = settingsDlg.UseBoard;
                    _settings.UseBoardsFouls            = settingsDlg.UseBoardsFouls;
                    _settings.UseBoardsGoals            = settingsDlg.UseBoardsGoals;
                    _settings.StopTimeDuringAddTime     = settingsDlg.StopTimeDuringAddTime;

                    _timeMgr.VhlInfoInternal.FromSettings(_settings);

                    // A change to UseBoard or UseBoardsFouls changes which controls exist, so the
                    // whole layout is rebuilt.
                    if (oldUseBoard != _settings.UseBoard || oldUseBoardsFouls != _settings.UseBoardsFouls)
                    {
                        CreateLayout();
                    }
                    else if (String.Compare(oldStartGPIDescName, _settings.StartGPIDesc.Name, true) != 0 || String.Compare(oldStopGPIDescName, _settings.StopGPIDesc.Name, true) != 0)
                    {
                        _gpiMgr.Stop();
                        _gpiMgr.Start();
                    }

                    // Runs after either branch so the goals flag reaches the controls, including
                    // newly built ones.
                    UpdateLayoutInternal();
                }

            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The view model copies the settings in and writes them back only on OK. The layout is
        /// refreshed only when UseBoardsInfo changed.
        /// </summary>
        private void ShowVolleyballConfig()
        {
            try
            {
                VolleyballSettingsViewModel viewModel = new VolleyballSettingsViewModel();
                viewModel.FromSettings(_settings);
                VolleyballSettingsView settingsView = new VolleyballSettingsView(viewModel);
                settingsView.Owner = this;
                bool oldUseBoardsInfo = viewModel.UseBoardsInfo;

                if (settingsView.ShowDialog() ?? false)
                {
                    viewModel.ToSettings(_settings);
                    _timeMgr.VhlInfoInternal.FromSettings(_settings);
                    if (viewModel.UseBoardsInfo != oldUseBoardsInfo )
                    {
                        UpdateLayoutInternal();
                    }
                }
            }
            catch ( Exception ex )
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        private void miExist_Click(object sender, RoutedEventArgs e)
        {
            // Closing here raises Closing and Closed, where shortcuts are released and state is
            // saved.
            this.Close();
        }

        /// <summary>
        /// The dialog edits the shared repository through the view model. On OK, shortcuts are
        /// re-registered so the new assignments take effect. On cancel, the edits are rolled back
        /// and the registrations stay as they were.
        /// </summary>
        private void miSpecialButtonsConfig_Click(object sender, RoutedEventArgs e)
        {
            SpecialButtonsConfigViewModel viewModel = new SpecialButtonsConfigViewModel( _specBtnsRepo, new ShortCutsCombiner(_specBtnsRepo) );
            SpecialButtonsConfigView specialButtonsView = new SpecialButtonsConfigView(viewModel);

            bool? dlgResult = specialButtonsView.ShowDialog();
            if (dlgResult.GetValueOrDefault())
            {
                _shortCutManager.Deinitialize();
                _shortCutManager.InitializeGlobal(_specBtnsRepo.SpecialButtons);
            }
        }
    }
}
