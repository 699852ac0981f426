/*
 * Main window that assembles the stack of scoreboard controls from the game description and the
 * settings. Window_Loaded first runs InitializeVariables, which loads both and builds the GPI,
 * VhlInfo, database and time managers. It then runs CreateLayout, which tears down any earlier
 * controls, adds a time control chosen by UseBoard plus the optional fouls, goalkeeper and penalty
 * rows, and starts the database thread and GPI. The settings menu then rebuilds the layout,
 * restarts GPI, or only pushes flags into the existing controls. Closing tears everything down and
 * saves the settings.
 */
using System;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PriroRex.Properties;
using System.Runtime.CompilerServices;
using RenraLio;
using PriroRex.Log;
using System.Xml.Serialization;
using System.Windows.Threading;


namespace PriroRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        internal Settings Settings
        {
            get
            {
                return _settings;
            }
        }

        #region Private members

        /// <summary>
        /// A window-owned Settings instance, not Settings.Default. It is loaded in
        /// InitializeVariables and saved in Window_Closed.
        /// </summary>
        readonly private Settings _settings = new Settings();
        /// <summary>
        /// Its UseFouls, UseGoalkeeper, UsePenalty, UseShootouts and BackTimerDuration values
        /// decide which controls appear and how they behave.
        /// </summary>
        readonly private GameDesc _localGameDesc = new GameDesc();

        /// <summary>
        /// The four managers stay null until InitializeVariables runs. CreateLayout and
        /// RemoveLayout dereference them, so both must run after it.
        /// </summary>
        private GPIMgr _gpiMgr;
        private TimeMgr _timeMgr;
        private DatabaseMgr _databaseMgr;
        private VhlInfoMgr _vhlInfoMgr;

        #endregion Private members

        #region Methods

        public MainWindow()
        {
            InitializeComponent();
        }

        private void CreateLayout()
        {
            // RemoveLayout stops the managers and deinitializes the old children first, so a
            // rebuild from the settings dialog leaves no stale event subscriptions or duplicate
            // controls.
            RemoveLayout();

            if (this.Settings.UseBoard)
            {
                var timeControl = new TableTimeControl(_timeMgr, _databaseMgr, this.Settings.UseBoardsGoals, _localGameDesc.UseShootouts);
                timeControl.Initialize();
                this.mainGrid.Children.Add(timeControl);                
            }
            else
            {
                var timeControl = new SimpleTimeControl(_timeMgr, _databaseMgr, _gpiMgr, _localGameDesc.UseShootouts);
                timeControl.Initialize();
                this.mainGrid.Children.Add(timeControl);
            }

            // The time control keeps row 0, and each enabled optional control takes the next row.
            // Example: with fouls off and goalkeeper and penalties on, the goalkeeper control gets
            // row 1 and the penalty control row 2.
            int nGridRow = 1;
            if (_localGameDesc.UseFouls)
            {
                var foulsControl = new SimpleFoulsControl(_timeMgr);
                foulsControl.Initialize();
                Grid.SetRow(foulsControl, nGridRow++);
                this.mainGrid.Children.Add(foulsControl);              
            }

            if (_localGameDesc.UseGoalkeeper)
            {
                var gkControl = new GoalkeeperUsageControl(_timeMgr);
                gkControl.Initialize();
                Grid.SetRow(gkControl, nGridRow++);
                this.mainGrid.Children.Add(gkControl);               
            }

            if (_localGameDesc.UsePenalty)
            {
                // Local penalties are used unless both the board and board penalties are enabled.
                var penaltyControl = new SimplePenaltyControl(_timeMgr, _databaseMgr, (!this.Settings.UseBoard || !this.Settings.UseBoardPenalties), this.Settings.UsePenaltyID);
                penaltyControl.Initialize();
                Grid.SetRow(penaltyControl, nGridRow++);
                this.mainGrid.Children.Add(penaltyControl);                
            }

            // Both are started only after every control has subscribed to the manager events.
            _databaseMgr.StartDataBaseUpdateThread();
            _gpiMgr.Start();
        }

        /// <summary>
        /// Applies changed board-goal and penalty flags to the existing controls without rebuilding
        /// them.
        /// </summary>
        private void UpdateLayoutInternal()
        {
            foreach (UIElement el in this.mainGrid.Children)
            {
                TableTimeControl timeControl = el as TableTimeControl;
                if (timeControl != null)
                {
                    timeControl.IsUseGoals = this.Settings.UseBoardsGoals;
                }

                SimplePenaltyControl penaltyControl = el as SimplePenaltyControl;
                if (penaltyControl != null)
                {
                    penaltyControl.UseLocalPenalties = (!this.Settings.UseBoard || !this.Settings.UseBoardPenalties);
                    penaltyControl.UsePenaltyID = this.Settings.UsePenaltyID;
                }
            }
        }

        private void RemoveLayout()
        {            
            // The managers are stopped before the controls are deinitialized and removed from the
            // grid.
            _gpiMgr.Stop();
            _timeMgr.StopTimeUpdate();
            _databaseMgr.StopDataBaseUpdateThread();

            foreach (UIElement el in this.mainGrid.Children)
            {
                TableTimeControl timeControl = el as TableTimeControl;
                if (timeControl != null)
                {
                    timeControl.Deinitialize();
                }

                SimpleTimeControl bbtimeControl = el as SimpleTimeControl;
                if (bbtimeControl != null)
                {
                    bbtimeControl.Deinitialize();
                }

                SimpleFoulsControl foulsControl = el as SimpleFoulsControl;
                if (foulsControl != null)
                {
                    foulsControl.Deinitialize();
                }

                GoalkeeperUsageControl gkControl = el as GoalkeeperUsageControl;
                if (gkControl != null)
                {
                    gkControl.Deinitialize();
                }

                SimplePenaltyControl penaltyControl = el as SimplePenaltyControl;
                if (penaltyControl != null)
                {
                    penaltyControl.Deinitialize();
                }
            }

            this.mainGrid.Children.Clear();
        }

        /// <summary>
        /// Loads the named game description from beside the executable. Without a name it loads the
        /// executable's full path plus the extension, e.g. "...\RenraLio.exe" +
        /// extension. A load failure is swallowed, so defaults stand and the info box is skipped.
        /// </summary>
        void InitializeVariables()
        {
            // If the application object is not RenraLio.App, appObj is null; the resulting failure
            // inside the try is swallowed and the defaults remain.
            var appObj = Application.Current as RenraLio.App;
            try
            {
                if (!String.IsNullOrEmpty(appObj.GameDescFileName))
                {
                    // Example: GameDescFileName "hockey" loads "hockey" plus s_gameDescFileExt
                    // from the executable's folder.
                    _localGameDesc.Load(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                        appObj.GameDescFileName + GameDesc.s_gameDescFileExt));
                    MessageBox.Show(String.Format(Helper.ResolveString("RenraLio:Strings:Msg_Info_GameDesc_Loaded"),
                                    appObj.GameDescFileName, _localGameDesc.ToString()), Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    _localGameDesc.Load(Path.GetFullPath(System.Reflection.Assembly.GetExecutingAssembly().Location) + GameDesc.s_gameDescFileExt);
                    MessageBox.Show(String.Format(Helper.ResolveString("RenraLio:Strings:Msg_Info_DefGameDesc_Loaded"),
                                    _localGameDesc.ToString()), Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch { }

            try
            {
                // A failed settings load is swallowed too, leaving the values the Settings object
                // starts with.
                this.Settings.Load();
            }
            catch { }

            // The window title is replaced only by a non-empty game description title.
            if (_localGameDesc.Title != null && _localGameDesc.Title != "")
            {
                this.Title = _localGameDesc.Title;
            }

            // TimeMgr is created last because it takes the VhlInfo manager, settings, game
            // description and database manager built here.
            _gpiMgr = new GPIMgr(this.Settings);
            _vhlInfoMgr = new VhlInfoMgr(this.Settings, _localGameDesc);
            _databaseMgr = new DatabaseMgr(this.Settings);
            _databaseMgr.StatusChanged += _databaseMgr_StatusChanged;
            _timeMgr = new TimeMgr(_vhlInfoMgr, this.Settings, _localGameDesc, _databaseMgr);
            // The back timer is switched on only for a positive BackTimerDuration.
            _timeMgr.VhlInfoInternal.UseBackTimer = _localGameDesc.BackTimerDuration > 0;
            // Lets WPF bindings read PenaltiesInternal from other threads, provided the code that
            // changes it locks on the same VhlInfoInternal object.
            BindingOperations.EnableCollectionSynchronization(_timeMgr.VhlInfoInternal.PenaltiesInternal, _timeMgr.VhlInfoInternal);
        }

        void _databaseMgr_StatusChanged(bool bConnected)
        {
            // On connect, time updates start. Without a board they are paused at once; with a
            // board they keep running. A disconnect does nothing here.
            if (bConnected)
            {
                _timeMgr.StartTimeUpdate();
                if (!this.Settings.UseBoard)
                    _timeMgr.PauseTimeUpdate();
            }
        }

        private void miConfig_Click(object sender, RoutedEventArgs e)
        {
            SettingsDlg dlg = new SettingsDlg(_gpiMgr);
            dlg.Owner = this;
            dlg.DatabaseAddr = this.Settings.DatabaseAddr;
            dlg.VhlInfoAddr = this.Settings.VhlInfoAddr;
            dlg.UseBoard = this.Settings.UseBoard;
            dlg.StartGPIDesc = this.Settings.StartGPIDesc;
            dlg.StopGPIDesc = this.Settings.StopGPIDesc;
            dlg.UseBoardsGoals = this.Settings.UseBoardsGoals;
            dlg.UseBoardsPenalties = this.Settings.UseBoardPenalties;
            dlg.UsePenaltyID = this.Settings.UsePenaltyID;

            // The old GPI names and UseBoard are captured before the dialog opens, so changes can
            // be detected after OK.
            string startGPIDescName = this.Settings.StartGPIDesc.Name;
            string stopGPIDescName = this.Settings.StopGPIDesc.Name;
            bool useBoard = this.Settings.UseBoard;

            if (dlg.ShowDialog() == true)
            {
                this.Settings.DatabaseAddr = dlg.DatabaseAddr;
                this.Settings.VhlInfoAddr = dlg.VhlInfoAddr;
                this.Settings.UseBoard = dlg.UseBoard;
                this.Settings.UseBoardsGoals = dlg.UseBoardsGoals;
                this.Settings.UseBoardPenalties = dlg.UseBoardsPenalties;
                this.Settings.UsePenaltyID = dlg.UsePenaltyID;
                this.Settings.StartGPIDesc = dlg.StartGPIDesc;
                this.Settings.StopGPIDesc = dlg.StopGPIDesc;                

                // A UseBoard change rebuilds the whole layout. Otherwise GPI is restarted only
                // when a start or stop input name changed, compared case-insensitively.
                if (useBoard != this.Settings.UseBoard)
                {
                    CreateLayout();
                }
                else
                {
                    if (String.Compare(startGPIDescName, this.Settings.StartGPIDesc.Name, true) != 0 || 
                        String.Compare(stopGPIDescName, this.Settings.StopGPIDesc.Name, true) != 0)
                    {
                        _gpiMgr.Stop();
                        _gpiMgr.Start();
                    }
                }

                // Runs on every OK, including after a rebuild.
                UpdateLayoutInternal();
            }
        }
    

        private void Window_Closed(object sender, EventArgs e)
        {
           try
           { 
               // If teardown throws, Save is skipped and the message box reports the error.
               RemoveLayout();
               this.Settings.Save();
           }
           catch (Exception ex)
           {
               MessageBox.Show(String.Format(Helper.ResolveString("RenraLio:Strings:Msg_Err_DeInit"), ex.Message), Title, MessageBoxButton.OK, MessageBoxImage.Error);
           }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failure in InitializeVariables skips CreateLayout, and the full exception text
                // is shown.
                InitializeVariables();                
                CreateLayout();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(Helper.ResolveString("RenraLio:Strings:Msg_Err_Init"), ex), Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void miExist_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void miRestart_Click(object sender, RoutedEventArgs e)
        {            
            // Restart and finish act only once TimeMgr has started.
            if (_timeMgr!=null && _timeMgr.Started )
            {
                _timeMgr.Reset();
                // Assigns Time its own value so its setter runs again after the reset.
                _timeMgr.VhlInfoInternal.Time = _timeMgr.VhlInfoInternal.Time;
            }
        }

        private void miGameFinish_Click(object sender, RoutedEventArgs e)
        {
            if (_timeMgr != null && _timeMgr.Started)
            {
                _timeMgr.GameFinish();
                _timeMgr.VhlInfoInternal.Time = _timeMgr.VhlInfoInternal.Time;
            }
        }

        private void miResetPenalty_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens only when TimeMgr reports that a penalty can be reset.
            if (_timeMgr.CanResetPenalty())
            {
                var dlg = new ResetPenaltyDlg(_timeMgr);
                dlg.Owner = this;
                dlg.ShowDialog();
            }
        }

        #endregion Methods        

    }
}
