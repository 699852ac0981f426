/*
 * A WPF tile that drives a group of on-air communicators from one set of buttons. On Connect, each
 * id in OnAirIds is looked up in the settings manager and becomes an OnAirCommunicator that is
 * initialized and started; Disconnect stops, deinitializes and drops them again. Clicks, double
 * clicks, menu items and GPI inputs all lead to command methods that send one text command to
 * every communicator in list order. Communicator callbacks fold the state of the whole group into
 * HaveErrors and HaveReadOnly. Colours come from the per-button options first and the shared
 * general options second, and HaveErrors, ImageFileName and SetButtonColors move their work onto
 * the UI thread when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Windows.Media.Imaging;
using WPFLocalizeExtension.Engine;

namespace LanvaRex
{
    /// <summary>
    /// Interaction logic for OnAirButtonCtrl.xaml
    /// </summary>
    public partial class OnAirButtonCtrl : UserControl
    {
        #region For HaveErrors property. [bool]
        public static readonly DependencyProperty HaveErrorsProperty = DependencyProperty.Register("HaveErrors", typeof(bool), typeof(OnAirButtonCtrl), new PropertyMetadata(false));
        /// <summary>
        /// Only assignments through this wrapper repaint btnViewStates; a binding, a style or a
        /// direct SetValue on HaveErrorsProperty changes the value without running this setter.
        /// </summary>
        public bool HaveErrors
        {
            get { return (bool)GetValue(HaveErrorsProperty); }
            set 
            {
                // On the UI thread the value and the brush are applied at once. Without general
                // options the value still changes but the colour is left as it is.
                if (this.Dispatcher.CheckAccess())
                {
                    SetValue(HaveErrorsProperty, value);
                    if (_generalOptions != null)
                    {
                        if (value)
                            btnViewStates.Background = _generalOptions.BtnErrorBrush;
                        else
                            btnViewStates.Background = _generalOptions.BtnDefaultBrush;
                    }
                }
                else
                {
                    // Both the value and the brush change are marshalled to the UI thread.
                    Dispatcher.BeginInvoke(
                        new Action(() => 
                        {
                            SetValue(HaveErrorsProperty, value);
                            if (value)
                                btnViewStates.Background = _generalOptions.BtnErrorBrush;
                            else
                                btnViewStates.Background = _generalOptions.BtnDefaultBrush;
                        }));
                }
            }
        }
        #endregion
        
        #region For HaveReadOnly property. [bool]
        public static readonly DependencyProperty HaveReadOnlyProperty =
            DependencyProperty.Register("HaveReadOnly", typeof(bool), typeof(OnAirButtonCtrl), new PropertyMetadata(false));
        /// <summary>
        /// Plain wrapper: unlike HaveErrors, this setter does not move its work to the UI thread
        /// and repaints nothing. OnIsReadOnlyChanged and Disconnect are the code here that sets it.
        /// </summary>
        public bool HaveReadOnly
        {
            get { return (bool)GetValue(HaveReadOnlyProperty); }
            set { SetValue(HaveReadOnlyProperty, value); }
        }
        #endregion

        #region For ShortCutStart property.
        /// <summary>
        /// Kept so UpdateLanguage can rebuild the Start label with its shortcut.
        /// </summary>
        ShortCutKey _shortCutStart;
        public ShortCutKey ShortCutStart
        {
            get { return _shortCutStart; }
            set
            {
                _shortCutStart = value;

                // The shortcut text is appended in brackets. Resolved text "Start" and a key whose
                // ToString is "F5" give "Start(F5)"; a null key, or one that prints as empty,
                // leaves the bare text.
                if (_shortCutStart != null && !string.IsNullOrEmpty(_shortCutStart.ToString()))
                    btnStart.Content = string.Format("{0}({1})", Helper.ResolveString("CallaTo:Strings:Btn_Start"), _shortCutStart.ToString());
                else
                    btnStart.Content = Helper.ResolveString("CallaTo:Strings:Btn_Start");
            }
        }
        #endregion

        #region For GeneralOptions property.
        GeneralOptions _generalOptions;
        public GeneralOptions GeneralOptions
        {
            get { return _generalOptions; }
            set
            {
                // Null is ignored, so once set the options can be replaced but not cleared. The
                // constructor writes the field directly and can leave it null.
                if (value != null)
                    _generalOptions = value;
            }
        }
        #endregion

        #region For BtnOptions property.
        /// <summary>
        /// Starts as a fresh options object, so colouring and GPI matching have options before any
        /// are assigned.
        /// </summary>
        private OnAirButtonOptions _btnOptions = new OnAirButtonOptions();
        public OnAirButtonOptions BtnOptions
        {
            get { return _btnOptions; }
            set
            {
                // Null is accepted here; SetButtonColorsLocal then falls back to the general
                // default brush for Start and Next.
                _btnOptions = value;
                SetButtonColors();
            }
        }
        #endregion

        #region For ShortCutNext property.
        ShortCutKey _shortCutNext;
        public ShortCutKey ShortCutNext
        {
            get { return _shortCutNext; }
            set
            {
                _shortCutNext = value;

                // Same label rule as ShortCutStart, for the Next Block button.
                if (_shortCutNext != null && !string.IsNullOrEmpty(_shortCutNext.ToString()))
                    btnNextBlock.Content = string.Format("{0}({1})", Helper.ResolveString("CallaTo:Strings:Btn_NextBlock"), _shortCutNext.ToString());
                else
                    btnNextBlock.Content = Helper.ResolveString("CallaTo:Strings:Btn_NextBlock");
            }
        }
        #endregion

        #region For ImageFileName property.
        /// <summary>
        /// Starts empty, and the setter skips a value equal to the current one, so assigning an
        /// empty name never loads an image.
        /// </summary>
        private string _imageFileName = string.Empty;
        public string ImageFileName
        {
            get { return _imageFileName; }
            set
            {
                // The comparison ignores case, so "Logo.png" after "logo.png" keeps the old bitmap
                // without reloading.
                if (string.Compare(_imageFileName, value, true) != 0)
                {
                    _imageFileName = value;

                    if (this.Dispatcher.CheckAccess())
                    {
                        BitmapImage bitMapImage = new BitmapImage();
                        bitMapImage.BeginInit();
                        // new Uri needs an absolute path or URI; a relative name throws
                        // UriFormatException, which miEdit_Click catches and shows.
                        bitMapImage.UriSource = new Uri(_imageFileName);
                        bitMapImage.EndInit();
                        // The image element takes the bitmap's own size in device-independent
                        // units, so the tile layout follows the picture.
                        imgLogo.Height = bitMapImage.Height;
                        imgLogo.Width = bitMapImage.Width;

                        imgLogo.Source = bitMapImage;
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                // The queued action reads the field when it runs, not the value
                                // passed in, so two quick assignments both load the later name.
                                BitmapImage bitMapImage = new BitmapImage();
                                bitMapImage.BeginInit();
                                bitMapImage.UriSource = new Uri(_imageFileName);
                                bitMapImage.EndInit();
                                imgLogo.Height = bitMapImage.Height;
                                imgLogo.Width = bitMapImage.Width;

                                imgLogo.Source = bitMapImage;
                            }));
                    }
                }
            }
        }
	    #endregion

        #region For ButtonName property. [string]
        public static readonly DependencyProperty ButtonNameProperty =
            DependencyProperty.Register("ButtonName", typeof(string), typeof(OnAirButtonCtrl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// miEdit_Click copies this caption into the config dialog and back after OK.
        /// </summary>
        public string ButtonName
        {
            get { return (string)GetValue(ButtonNameProperty); }
            set
            {
                SetValue(ButtonNameProperty, value);
            }
        }
        #endregion

        #region For Connected property. [bool]
        public static readonly DependencyProperty ConnectedProperty =
            DependencyProperty.Register("Connected", typeof(bool), typeof(OnAirButtonCtrl), new PropertyMetadata(false));
        /// <summary>
        /// Guards Connect and Disconnect so neither runs twice in a row.
        /// </summary>
        public bool Connected
        {
            get { return (bool)GetValue(ConnectedProperty); }
            set
            {
                SetValue(ConnectedProperty, value);
            }
        }
        #endregion

        #region For SettingsMgr property.
        /// <summary>
        /// Source of the OnAirSettings looked up by id in Initialize, which throws if this is null.
        /// </summary>
        private OnAirSettingsMgr _settingsMgr;
        public OnAirSettingsMgr SettingsMgr
        {
            get { return _settingsMgr; }
            set { _settingsMgr = value; }
        }
        #endregion

        #region For OnAirIds property.
        /// <summary>
        /// The list is returned by reference, so changes made through it take effect only at the
        /// next Connect, when Initialize reads it.
        /// </summary>
        public List<int> OnAirIds
        {
            get { return _onAirIds; }
        }
        private List<int> _onAirIds = new List<int>();
        #endregion

        #region For Communicators property. [List<OnAirCommunicator>]
        /// <summary>
        /// Live communicators, filled by Initialize and emptied by Deinitialize. Every command
        /// method sends to each of them in list order.
        /// </summary>
        public List<OnAirCommunicator> Communicators
        {
            get { return _communicators; }
        }
        private List<OnAirCommunicator> _communicators = new List<OnAirCommunicator>();
        #endregion

        #region For Row property.
        private int _row = 1;
        /// <summary>
        /// The field starts at 1, but the attached Grid.Row is set only once this property is
        /// assigned; Column works the same way.
        /// </summary>
        public int Row
        {
            get { return _row; }
            set 
            {
                _row = value;
                Grid.SetRow(this, value);
            }
        }
        #endregion

        #region For Column property.
        private int _column = 1;
        public int Column
        {
            get { return _column; }
            set
            {
                _column = value;
                Grid.SetColumn(this, value);
            }
        }
        #endregion

        /// <summary>
        /// Passed on to ButtonConfigDlg; this control makes no other use of it.
        /// </summary>
        private CalroZo.SLGPIMgr _gpiMgr;

        /// <summary>
        /// _generalOptions is stored before InitializeComponent, and the controls exist before
        /// SetButtonColors paints them.
        /// </summary>
        public OnAirButtonCtrl(OnAirSettingsMgr settingsMgr, GeneralOptions generalOptions, CalroZo.SLGPIMgr gpiMgr)
        {
            _gpiMgr = gpiMgr;
            _generalOptions = generalOptions;

            InitializeComponent();

            // A ContextMenu sits outside the control's visual tree and does not inherit its
            // DataContext, so it is pointed at this control for its bindings.
            contextMenu.DataContext = this;
            _settingsMgr = settingsMgr;

            // Labels start without shortcut text; the ShortCut setters add it later.
            btnStart.Content = Helper.ResolveString("CallaTo:Strings:Btn_Start");
            btnNextBlock.Content = Helper.ResolveString("CallaTo:Strings:Btn_NextBlock");

            SetButtonColors();
        }

        /// <summary>
        /// Matching is case-sensitive and the start name is checked first, so a GPI name equal to
        /// both option names only starts. A name that matches neither is ignored.
        /// </summary>
        public void OnGPI(InputGPIDesc gpi)
        {
            if (gpi == null || _btnOptions == null)
                return;
            if (string.Compare(gpi.GPIName, _btnOptions.GPIStartName) == 0)
                Start();
            else if (string.Compare(gpi.GPIName, _btnOptions.GPINextName) == 0)
                NextBlock();
        }

        /// <summary>
        /// Besides relabelling, this calls run on every communicator whose RunState is false.
        /// </summary>
        public void UpdateLanguage()
        {
            foreach (OnAirCommunicator communicator in _communicators)
            {
                if (!communicator.RunState)
                    communicator.run();
            }

            // Resolves both labels again with the same rule the ShortCut setters use.
            if (_shortCutStart != null && !string.IsNullOrEmpty(_shortCutStart.ToString()))
                btnStart.Content = string.Format("{0}({1})", Helper.ResolveString("CallaTo:Strings:Btn_Start"), _shortCutStart.ToString());
            else
                btnStart.Content = Helper.ResolveString("CallaTo:Strings:Btn_Start");

            if (_shortCutNext != null && !string.IsNullOrEmpty(_shortCutNext.ToString()))
                btnNextBlock.Content = string.Format("{0}({1})", Helper.ResolveString("CallaTo:Strings:Btn_NextBlock"), _shortCutNext.ToString());
            else
                btnNextBlock.Content = Helper.ResolveString("CallaTo:Strings:Btn_NextBlock");
        }
        /// <summary>
        /// Start and Next take the per-button brushes, or the general default when there are no
        /// button options. The state button and all other buttons take general brushes only.
        /// Buttons with no source of brushes keep their current ones.
        /// </summary>
        void SetButtonColorsLocal()
        {
            if (BtnOptions != null)
            {
                btnStart.Background = BtnOptions.BtnStartBrush;
                btnNextBlock.Background = BtnOptions.BtnNextBrush;
            }
            else if (_generalOptions != null)
            {
                btnStart.Background = _generalOptions.BtnDefaultBrush;
                btnNextBlock.Background = _generalOptions.BtnDefaultBrush;
            }

            if (_generalOptions != null)
            {
                // The state colour is derived from HaveErrors again, so restoring after
                // OnDeactivateMainWindow shows the error colour if it is still set.
                if (HaveErrors)
                    btnViewStates.Background = _generalOptions.BtnErrorBrush;
                else
                    btnViewStates.Background = _generalOptions.BtnDefaultBrush;

                btnF9.Background = _generalOptions.BtnDefaultBrush;
                btnF10.Background = _generalOptions.BtnDefaultBrush;
                btnF11.Background = _generalOptions.BtnDefaultBrush;
                btnF12.Background = _generalOptions.BtnDefaultBrush;

                btnSF9.Background = _generalOptions.BtnDefaultBrush;
                btnSF10.Background = _generalOptions.BtnDefaultBrush;
                btnSF11.Background = _generalOptions.BtnDefaultBrush;
                btnSF12.Background = _generalOptions.BtnDefaultBrush;

                btnPrev.Background = _generalOptions.BtnDefaultBrush;

                btnTitleOn.Background = _generalOptions.BtnDefaultBrush;
                btnTitleOff.Background = _generalOptions.BtnDefaultBrush;
            }
        }
        /// <summary>
        /// Recolours from any thread. Off the UI thread the work is queued with BeginInvoke, and
        /// this returns before the brushes change.
        /// </summary>
        public void SetButtonColors()
        {
            if (this.Dispatcher.CheckAccess())
            {
                SetButtonColorsLocal();
            }
            else
            {
                Dispatcher.BeginInvoke(
                    new Action(() =>
                {
                    SetButtonColorsLocal();
                }));
            }
        }

        /// <summary>
        /// Needs a settings manager and the ids to be set. Initialize builds the communicators,
        /// then each one is started in list order; Connected is set only after all of them have
        /// started.
        /// </summary>
        public void Connect()
        {
            if (Connected)
                return;

            try
            {
                Initialize();

                foreach (OnAirCommunicator communicator in _communicators)
                {
                    communicator.run();
                }
                Connected = true;
            }
            catch
            {
                // Disconnect acts only while Connected is set; it stops and releases the
                // communicators already made, and clears Connected again.
                Connected = true;
                Disconnect();
                // throw; rethrows the original exception with its stack, and miConnect_Click
                // reports it.
                throw;
            }
        }

        /// <summary>
        /// Stops every communicator before Deinitialize releases and clears them, then resets both
        /// status flags so the tile shows no errors while disconnected.
        /// </summary>
        public void Disconnect()
        {
            if (!Connected)
                return;

            try
            {
                foreach (OnAirCommunicator communicator in _communicators)
                {
                    communicator.stop();
                }
                Deinitialize();

                HaveErrors = false;
                HaveReadOnly = false;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs even when stop or deinitialize throws, so a failed Disconnect still leaves
                // the tile marked disconnected, with the flags left as they were.
                Connected = false;
            }
        }

        /// <summary>
        /// Restores the colours that OnDeactivateMainWindow replaced.
        /// </summary>
        public void OnAcitvateMainWindow()
        {
            SetButtonColors();
        }
        /// <summary>
        /// Paints every button with the inactive brush directly, with no dispatcher step, so it
        /// must run on the UI thread. Without general options it does nothing.
        /// </summary>
        public void OnDeactivateMainWindow()
        {
            if (_generalOptions != null)
            {
                {
                    btnStart.Background = _generalOptions.BtnDeactiveBrush;
                    btnNextBlock.Background = _generalOptions.BtnDeactiveBrush;

                    btnPrev.Background = _generalOptions.BtnDeactiveBrush;

                    btnTitleOn.Background = _generalOptions.BtnDeactiveBrush;
                    btnTitleOff.Background = _generalOptions.BtnDeactiveBrush;

                    btnF9.Background = _generalOptions.BtnDeactiveBrush;
                    btnF10.Background = _generalOptions.BtnDeactiveBrush;
                    btnF11.Background = _generalOptions.BtnDeactiveBrush;
                    btnF12.Background = _generalOptions.BtnDeactiveBrush;

                    btnSF9.Background = _generalOptions.BtnDeactiveBrush;
                    btnSF10.Background = _generalOptions.BtnDeactiveBrush;
                    btnSF11.Background = _generalOptions.BtnDeactiveBrush;
                    btnSF12.Background = _generalOptions.BtnDeactiveBrush;

                    btnViewStates.Background = _generalOptions.BtnDeactiveBrush;
                }
            }
        }

        /// <summary>
        /// Adds to _communicators without clearing it first. Ids with no settings, and
        /// communicators whose initialize returns false, are skipped without an error.
        /// </summary>
        void Initialize()
        {
            if (_settingsMgr == null)
                throw new InvalidOperationException("OnAirButtonCtrl.Initialize()._settingsMgr == null");

            foreach (int id in _onAirIds)
            {
                OnAirSettings onAirSettings = null;
                _settingsMgr.GetOnAirById(id, out onAirSettings);
                if (onAirSettings != null)
                {
                    OnAirCommunicator comm = new OnAirCommunicator();
                    if (comm.initialize(onAirSettings))
                    {
                        // Handlers are attached only to communicators that initialized, before
                        // Connect starts them; both callbacks use the same delegate type.
                        comm.OnErrorStateStrChanged = new OnAirCommunicator.OnErrorStateStrChangedHandler(OnErrorStateStrChanged);
                        comm.OnIsReadOnlyChanged = new OnAirCommunicator.OnErrorStateStrChangedHandler(OnIsReadOnlyChanged);
                        // Queues one request holding three commands separated by newlines.
                        comm.addRequest("Setting.MirrorListen\nSetting.MirrorListenDisable\nShedule.Pause");
                        _communicators.Add(comm);
                    }
                }
            }
        }

        /// <summary>
        /// Called back by any communicator, it rescans the whole list rather than only the caller,
        /// so the flag reflects the group. The HaveErrors setter handles calls from threads other
        /// than the UI thread.
        /// </summary>
        void OnErrorStateStrChanged()
        {
            StringBuilder sb = new StringBuilder();
            int errCount = 0;
            // A communicator counts as failing if it has error text or if its status is anything
            // other than Ok. For example, with three communicators where one is still
            // connecting, errCount is 1 and the tile stays in error. An empty list clears the
            // flag.
            foreach (OnAirCommunicator communicator in _communicators)
            {
                sb.AppendLine(string.Format("{0} : {1} : {2}", communicator.OnAirSettings.Alias, communicator.ConnectionStatus, communicator.ErrorStateStr));
                if (!string.IsNullOrEmpty(communicator.ErrorStateStr) 
                    || communicator.ConnectionStatus != OnAirCommunicator.enum_ConnectionStatus.Ok)
                {
                    HaveErrors = true;
                    errCount++;
                }
            }
            if (errCount == 0)
                HaveErrors = false;
        }
        /// <summary>
        /// Same scan for read-only state: one read-only communicator sets HaveReadOnly, and none
        /// clears it.
        /// </summary>
        void OnIsReadOnlyChanged()
        {
            StringBuilder sb = new StringBuilder();
            int haveReadOnly = 0;
            foreach (OnAirCommunicator communicator in _communicators)
            {
                if (communicator.IsReadOnly)
                {
                    HaveReadOnly = true;
                    haveReadOnly++;
                }
            }
            if (haveReadOnly == 0)
                HaveReadOnly = false;
        }

        /// <summary>
        /// Each communicator is deinitialized before the list is cleared, so the next Initialize
        /// starts from an empty list.
        /// </summary>
        void Deinitialize()
        {
            foreach (OnAirCommunicator communicator in _communicators)
            {
                communicator.deinitialize();
            }
            _communicators.Clear();
        }

        public void Save(XmlElement currElement, XmlDocument doc)
        {
            if (currElement == null)
                return;
        }

        /// <summary>
        /// Sends Shedule.Start to each communicator in order. An exception from one ends the loop,
        /// so later communicators get nothing, and it is shown in a message box instead of being
        /// thrown.
        /// </summary>
        public void Start()
        {
            if (_communicators != null)
            {
                try
                {
                    foreach (OnAirCommunicator communicator in _communicators)
                    {
                        communicator.sendMessage("Shedule.Start");
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title, 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// n picks the title slot: btnF9 to btnF12 pass 1 to 4 and btnSF9 to btnSF12 pass 5 to 8.
        /// For n = 3 each communicator gets "Player.SetTitleButton 3 1". Errors are handled as in
        /// Start.
        /// </summary>
        public void SetTitleButton(int n)
        {
            if (_communicators != null)
            {
                try
                {
                    foreach (OnAirCommunicator communicator in _communicators)
                    {
                        communicator.sendMessage(string.Format("Player.SetTitleButton {0} 1", n));
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title, 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Sends Shedule.PrevBlock, with the same loop and error handling as Start.
        /// </summary>
        public void PrevBlock()
        {
            if (_communicators != null)
            {
                try
                {
                    foreach (OnAirCommunicator communicator in _communicators)
                    {
                        communicator.sendMessage("Shedule.PrevBlock");
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// TitleOn and TitleOff send Player.SetTitling with 1 and 0 respectively.
        /// </summary>
        public void TitleOn()
        {
            if (_communicators != null)
            {
                try
                {
                    foreach (OnAirCommunicator communicator in _communicators)
                    {
                        communicator.sendMessage("Player.SetTitling 1");
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        public void TitleOff()
        {
            if (_communicators != null)
            {
                try
                {
                    foreach (OnAirCommunicator communicator in _communicators)
                    {
                        communicator.sendMessage("Player.SetTitling 0");
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// One message carries two commands joined by a semicolon: Player.Video 1, then
        /// Shedule.SkipBlock 0.
        /// </summary>
        public void NextBlock()
        {
            if (_communicators != null)
            {
                try
                {
                    foreach (OnAirCommunicator communicator in _communicators)
                    {
                        communicator.sendMessage("Player.Video 1;Shedule.SkipBlock 0");
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// With UseDblClick set, single clicks do nothing and btnStart_MouseDoubleClick starts
        /// instead. Null options count as single-click mode.
        /// </summary>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
            if (BtnOptions == null || BtnOptions.UseDblClick == false)
                Start();
        }

        private void btnStart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (BtnOptions != null && BtnOptions.UseDblClick)
                Start();
        }

        private void btnNextBlock_Click(object sender, RoutedEventArgs e)
        {
            NextBlock();
        }

        /// <summary>
        /// Connect cleans up and rethrows on failure; the exception stops here and is shown to the
        /// user.
        /// </summary>
        private void miConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connect();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void miDisconnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Disconnect();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Only an OK result copies the name and image back and recolours. A failed image load in
        /// the ImageFileName setter ends up in this catch.
        /// </summary>
        private void miEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ButtonConfigDlg dlg = new ButtonConfigDlg(OnAirIds, _settingsMgr, this, _gpiMgr);
                dlg.Owner = System.Windows.Application.Current.MainWindow;
                dlg.ButtonName = ButtonName;
                dlg.ButtonImageFileName = _imageFileName;

                bool? r = dlg.ShowDialog();
                if (r.HasValue && r.Value == true)
                {
                    ButtonName = dlg.ButtonName;
                    ImageFileName = dlg.ButtonImageFileName;
                    SetButtonColors();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnViewStates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog is given the same list object this control uses, not a new list.
                OnAirStateDlg dlg = new OnAirStateDlg(_communicators);
                dlg.Owner = System.Windows.Application.Current.MainWindow;


                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Persists only the per-button options; the name, image, ids and grid position are not
        /// written by this method.
        /// </summary>
        public void Save(XmlElement element)
        {
            if (element == null || BtnOptions == null)
                return;

            BtnOptions.Save(element);
        }

        /// <summary>
        /// Hands the element to the existing options object and does not call SetButtonColors, so
        /// colours update only when that is next called.
        /// </summary>
        public void Load(XmlElement element)
        {
            if (element == null || BtnOptions == null)
                return;

            BtnOptions.Load(element);
        }

        private void btnF9_Click(object sender, RoutedEventArgs e)
        {
            SetTitleButton(1);
        }

        private void btnF10_Click(object sender, RoutedEventArgs e)
        {
            SetTitleButton(2);
        }

        private void btnF11_Click(object sender, RoutedEventArgs e)
        {
            SetTitleButton(3);
        }

        private void btnF12_Click(object sender, RoutedEventArgs e)
        {
            SetTitleButton(4);
        }

        private void btnSF9_Click(object sender, RoutedEventArgs e)
        {
            SetTitleButton(5);
        }

        private void btnSF10_Click(object sender, RoutedEventArgs e)
        {
            SetTitleButton(6);
        }

        private void btnSF11_Click(object sender, RoutedEventArgs e)
        {
            SetTitleButton(7);
        }

        private void btnSF12_Click(object sender, RoutedEventArgs e)
        {
            SetTitleButton(8);
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            PrevBlock();
        }

        private void btnTitleOn_Click(object sender, RoutedEventArgs e)
        {
            TitleOn();
        }

        private void btnTitleOff_Click(object sender, RoutedEventArgs e)
        {
            TitleOff();
        }
    }
}
