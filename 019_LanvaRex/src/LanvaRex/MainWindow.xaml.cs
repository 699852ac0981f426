/*
 * Hosts a grid of OnAirButtonCtrl controls whose size comes from a row count and a column count.
 * It keeps the button list, the grid's children and its row and column definitions in step. It
 * saves and restores the buttons, general options and on-air settings in an XML file in the
 * settings directory, and keeps the window's size and position in the registry. On load it creates
 * the GPI manager, restores position and layout, reads the file and then builds the language menu.
 * Connect All registers hotkeys, connects every button and starts a GPI polling thread that
 * forwards input changes to the buttons. Closing disconnects first and then saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using WPFLocalizeExtension.Engine;
using System.Threading;
using System.Globalization;

namespace LanvaRex
{
    public partial class MainWindow : Window, IDisposable
    {
        private GeneralOptions _generalOptions = new GeneralOptions();
        /// <summary>
        /// A single settings manager is handed to every button, so on-air settings are shared
        /// across the grid by id and must be removed here when their button goes away.
        /// </summary>
        private OnAirSettingsMgr _settingsMgr = new OnAirSettingsMgr();
        /// <summary>
        /// Buttons in this list are also children of mainGrid; each code path that adds or removes
        /// a button here also adds or removes it in the grid's children.
        /// </summary>
        private List<OnAirButtonCtrl> _onAirButtons = new List<OnAirButtonCtrl>();
        /// <summary>
        /// The row and column counts start at 1, so with no saved layout LoadDefaultConfiguration
        /// still builds a 1x1 grid with a single button.
        /// </summary>
        private int _rowCount = 1;
        private int _columnCount = 1;
        private KeyboardHandler _keyboardHandler;
        /// <summary>
        /// Holds a two-letter ISO language code; while it equals DefaultLang, no language has been
        /// chosen yet.
        /// </summary>
        private string _currLang = DefaultLang;
        /// <summary>
        /// Stays null if construction fails in Window_Loaded; the GPI thread methods return early
        /// in that case, and buttons receive whatever value is current when they are built.
        /// </summary>
        private CalroZo.SLGPIMgr _gpiMgr;
        private Thread _gpiThread;
        /// <summary>
        /// A manual-reset event stays signalled once set, so the polling loop's WaitOne returns
        /// true at once and the loop ends; StartGPIThread resets it before a new thread runs.
        /// </summary>
        private ManualResetEvent _gpiThreadStopEvent = new ManualResetEvent(false);

        #region Vars
        private static string RegWidth = "Width";
        private static string RegHeight = "Height";
        private static string RegLeft = "Left";
        private static string RegTop = "Top";
        /// <summary>
        /// Opened under HKEY_CURRENT_USER in the 32-bit registry view by both LoadPosition and
        /// SavePosition.
        /// </summary>
        private static string RegPath = @"Software\PrivaDor-NSK\CallaTo\";
        /// <summary>
        /// Format arguments are column then row, both 1-based: column index 0 and row index 1 give
        /// "Button_1_2".
        /// </summary>
        private static string DefaultBtnName = "Button_{0}_{1}";

        /// <summary>
        /// Names of the XML elements and attributes; Load and Save must use the same names for a
        /// saved file to be read back.
        /// </summary>
        private static string XmlRowCount = "RowCount";
        private static string XmlColumnCount = "ColumnCount";
        private static string XmlName = "Name";
        private static string XmlImage = "ImageFileName";
        private static string XmlRow = "Row";
        private static string XmlColumn = "Column";
        private static string XmlId = "Id";
        private static string XmlOnAirSettings = "OnAirSettings";
        private static string XmlGeneralOptions = "GeneralOptions";
        private static string XmlOnAirButtons = "OnAirButtons";
        private static string XmlButton = "Button";
        private static string XmlShortcutKeyStart = "KeyStart";
        private static string XmlShortcutModifiersStart = "ModifiersStart";
        private static string XmlShortcutKeyNext = "KeyNext";
        private static string XmlShortcutModifiersNext = "ModifiersNext";
        private static string XmlLang = "Language";

        /// <summary>
        /// "iv" is the two-letter name .NET gives the invariant culture, so LoadLanguage uses it
        /// both to skip that culture and to mark "nothing chosen yet".
        /// </summary>
        private static string DefaultLang = "iv";

        /// <summary>
        /// As a dependency property, Connected raises WPF change notification whenever ConnectAll
        /// or DisconnectAll sets it.
        /// </summary>
        public static readonly DependencyProperty ConnectedProperty =
            DependencyProperty.Register("Connected", typeof(Boolean), typeof(MainWindow), new PropertyMetadata(false));
        #endregion

        #region Props
        public GeneralOptions GeneralOptions
        {
            get
            {
                return _generalOptions;
            }
            // Replacing the options also pushes the new object to every existing button, so the
            // grid and the window share one options instance.
            set
            {
                _generalOptions = value;
                foreach (OnAirButtonCtrl btn in _onAirButtons)
                    btn.GeneralOptions = value;
            }
        }
        public List<OnAirButtonCtrl> OnAirButtons
        {
            get { return _onAirButtons; }
        }
        public bool Connected
        {
            get { return (bool)GetValue(ConnectedProperty); }
            set { SetValue(ConnectedProperty, value); }
        }
        #endregion

        #region Lang

        /// <summary>
        /// Adds a menu item for each available culture except the invariant one, and disables the
        /// menu when there is at most one culture. A culture is selected when its code matches the
        /// saved language. If no language was saved, the first non-invariant culture is selected
        /// and _currLang takes its code, so no later item matches. Selection updates the
        /// localization engine, the thread's UI culture and the text of every button.
        /// </summary>
        void LoadLanguage()
        {
            if (LocalizeDictionary.Instance.DefaultProvider.AvailableCultures.Count > 1)
            {
                foreach (CultureInfo ci in LocalizeDictionary.Instance.DefaultProvider.AvailableCultures)
                {
                    if (String.Compare(ci.TwoLetterISOLanguageName, DefaultLang) != 0)
                    {
                        MenuItem newMenuItem = new MenuItem();
                        // The Russian culture gets a fixed header instead of its NativeName.
                        if (String.Compare(ci.TwoLetterISOLanguageName, "ru", true) == 0)
                            newMenuItem.Header = "Русский (Россия)";
                        else
                            newMenuItem.Header = ci.NativeName;
                        newMenuItem.Click += new RoutedEventHandler(LangClick);
                        miLang.Items.Add(newMenuItem);
                        if (String.Compare(_currLang, DefaultLang) == 0 || String.Compare(ci.TwoLetterISOLanguageName, _currLang) == 0) // Default language signed as iv
                        {
                            LocalizeDictionary.Instance.Culture = ci;
                            Thread.CurrentThread.CurrentUICulture = ci;
                            _currLang = ci.TwoLetterISOLanguageName;
                            foreach (OnAirButtonCtrl btn in _onAirButtons)
                                btn.UpdateLanguage();
                            newMenuItem.IsChecked = true;
                        }
                    }
                }
            }
            else
                miLang.IsEnabled = false;
        }
        /// <summary>
        /// Finds the culture whose NativeName equals the clicked header, ignoring case. It clears
        /// every check mark so that LangClick can check only the clicked item, then refreshes every
        /// button's text. If no culture matches, nothing changes.
        /// </summary>
        void SetLanguage(string langName)
        {
            foreach (CultureInfo ci in LocalizeDictionary.Instance.DefaultProvider.AvailableCultures)
            {
                if (String.Compare(ci.NativeName, langName, true) == 0)
                {
                    _currLang = ci.TwoLetterISOLanguageName;
                    LocalizeDictionary.Instance.Culture = ci;
                    Thread.CurrentThread.CurrentUICulture = ci;

                    foreach (MenuItem foundedMenuItem in miLang.Items)
                        foundedMenuItem.IsChecked = false;
                    foreach (OnAirButtonCtrl btn in _onAirButtons)
                        btn.UpdateLanguage();
                    break;
                }
            }
        }

        /// <summary>
        /// Only MenuItem senders are handled; the header text is what SetLanguage matches on, and
        /// the item is checked even if no culture matched.
        /// </summary>
        void LangClick(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                string name = mi.Header.ToString();
                SetLanguage(name);
                mi.IsChecked = true;
            }
        }

        #endregion

        public MainWindow()
        {
            // Pins the UI culture to en-US before the XAML is built; LoadLanguage later replaces
            // it with the saved or first available culture.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            InitializeComponent();

            // The keyboard handler is created here but registers hotkeys only when Connect All is
            // chosen.
            _keyboardHandler = new KeyboardHandler(this); 
        }

        #region Keyboard conflict detection

        /// <summary>
        /// Returns in btnText the name of a button whose start or next shortcut equals the key. It
        /// returns an empty string for a null key or when no button matches. All buttons are
        /// scanned, so when several match, the last one in the list wins.
        /// </summary>
        public void ContainsShortCut(ShortCutKey key, out string btnText)
        {
            btnText = String.Empty;

            if (key == null)
                return;

            foreach (OnAirButtonCtrl button in _onAirButtons)
            {
                if (button != null)
                {
                    if (button.ShortCutStart == key || button.ShortCutNext == key)
                        btnText = button.ButtonName;
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Hands the current counts to the dialog; on OK, UpdateLayout turns the old grid into the
        /// new one, adding or removing buttons as needed.
        /// </summary>
        private void miConfig_Click(object sender, RoutedEventArgs e)
        {
            ButtonAddDlg dlg = new ButtonAddDlg();
            dlg.Owner = this;
            dlg.RowCount = _rowCount;
            dlg.ColumnCount = _columnCount;
            if (dlg.ShowDialog() == true)
                UpdateLayout(_columnCount, _rowCount, dlg.ColumnCount, dlg.RowCount);
        }
        /// <summary>
        /// The dialog edits a clone, so cancelling leaves the live options untouched; on OK the
        /// setter passes the new options to every button.
        /// </summary>
        private void miOptions_Click(object sender, RoutedEventArgs e)
        {
            GeneralOptionsDlg dlg = new GeneralOptionsDlg(_generalOptions.Clone() as GeneralOptions);
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                GeneralOptions = dlg.Options;
            }
        }

        /// <summary>
        /// Creates one default-named button per cell, column by column, then row by row within each
        /// column. It adds to the grid's children and does not touch its definitions, which
        /// PrepareLayout must already have built for the same counts.
        /// </summary>
        private void LoadDefaultConfiguration()
        {
            for (int c = 0; c < _columnCount; c++)
            for (int r = 0; r < _rowCount; r++)
            {
                OnAirButtonCtrl btn = new OnAirButtonCtrl(_settingsMgr, _generalOptions, _gpiMgr);
                btn.ButtonName = String.Format(DefaultBtnName, c + 1, r + 1);
                btn.Row = r;
                btn.Column = c;
                _onAirButtons.Add(btn);
                mainGrid.Children.Add(btn);
            }
        }

        /// <summary>
        /// Restores the system window background and tells each button the main window is active
        /// again; DeactivateWindow sets the options' deactive brush instead.
        /// </summary>
        public void ActivateWindow()
        {
            Background = SystemColors.WindowBrush;
            foreach (OnAirButtonCtrl btn in _onAirButtons)
                btn.OnAcitvateMainWindow();
        }

        public void DeactivateWindow()
        {
            Background = _generalOptions.BtnDeactiveBrush;
            foreach (OnAirButtonCtrl btn in _onAirButtons)
                btn.OnDeactivateMainWindow();
        }

        /// <summary>
        /// Shows the about dialog through a COM object, passing the window handle, this module's
        /// instance handle, an icon id and the current UI culture's LCID. The description string is
        /// set only when the object supports the set-string interface. Any failure is swallowed, so
        /// the menu click never throws.
        /// </summary>
        private void ShowAboutDialog()
        {
            try
            {
                BeltaDexDialogLib.IShowAboutDlgDispatch ShowAboutDlg = new BeltaDexDialogLib.ShowAboutDlg();
                BeltaDexDialogLib.IBeltaDexSetString lShowAboutDlg2 = ShowAboutDlg as BeltaDexDialogLib.IBeltaDexSetString;
                if (lShowAboutDlg2 != null)
                    lShowAboutDlg2.SetString(3, Helper.ResolveString("CallaTo:Strings:ProgramDescription"));
                int iconId = 1;
                IntPtr hInst = Marshal.GetHINSTANCE(this.GetType().Module);
                WindowInteropHelper helper = new WindowInteropHelper(this);
                ShowAboutDlg.ShowAboutDlg2(helper.Handle.ToInt64(), hInst.ToInt64(), 32512, iconId, Thread.CurrentThread.CurrentUICulture.TextInfo.LCID);
            }
            catch
            { }
        }
        #endregion

        #region Private function
        /// <summary>
        /// Resizes the grid in place. First it drops buttons outside the new bounds and deletes
        /// their on-air settings. Then it adds columns, then rows, and finally stores the new
        /// counts. Growing 2x2 to 3x3 adds column 2 for rows 0 to 1 (Math.Min(3, 2) = 2), which is
        /// 2 buttons, then row 2 for columns 0 to 2, which is 3 buttons, giving 9 in all. Shrinking
        /// 3x3 to 2x2 removes the 5 buttons with row or column equal to 2.
        /// </summary>
        private void UpdateLayout(int oldColumnCount, int oldRowCount, int columnCount, int rowCount)
        {
            List<OnAirButtonCtrl> removeList = new List<OnAirButtonCtrl>();
            // Removals are collected first because removing from _onAirButtons while enumerating
            // it would throw.
            foreach (OnAirButtonCtrl btn in _onAirButtons)
            {
                if (btn.Row >= rowCount || btn.Column >= columnCount)
                    removeList.Add(btn);
            }

            foreach (OnAirButtonCtrl btn in removeList)
            {
                mainGrid.Children.Remove(btn);
                _onAirButtons.Remove(btn);

                // now we must also delete on airs associated with the removed button
                _settingsMgr.RemoveOnAirsById(btn.OnAirIds);
            }

            removeList.Clear();

            if (oldColumnCount < columnCount)
            {
                // New columns get a button for every row kept from the old row count. New rows are
                // filled below.
                for (int column = oldColumnCount; column < columnCount; column++)
                {
                    // Stopping at the smaller of the old and new row counts avoids making the
                    // new-row cells twice, since the row loop below fills every column of each new
                    // row.
                    for (int row = 0; row < Math.Min(rowCount, oldRowCount); row++)
                    {
                        OnAirButtonCtrl btn = new OnAirButtonCtrl(_settingsMgr, _generalOptions, _gpiMgr);
                        btn.ButtonName = String.Format(DefaultBtnName, column + 1, row + 1);
                        btn.Row = row;
                        btn.Column = column;
                        _onAirButtons.Add(btn);
                        mainGrid.Children.Add(btn);
                    }
                }
                // The column definition loop starts from the grid's current count, so it adds only
                // the missing star-sized columns even though several new columns came in one step.
                for (int c = mainGrid.ColumnDefinitions.Count; c < columnCount; c++)
                {
                    ColumnDefinition col = new ColumnDefinition();
                    col.Width = new GridLength(1.0, GridUnitType.Star);
                    mainGrid.ColumnDefinitions.Add(col);
                }
            }
            else
            {
                // Removes one definition from the end for each dropped column; the buttons in
                // those columns were already removed above.
                for (int c = columnCount; c < oldColumnCount; c++)
                    mainGrid.ColumnDefinitions.RemoveAt(mainGrid.ColumnDefinitions.Count - 1);
            }

            if (oldRowCount < rowCount)
            {
                for (int row = oldRowCount; row < rowCount; row++)
                {
                    for (int column = 0; column < columnCount; column++)
                    {
                        OnAirButtonCtrl btn = new OnAirButtonCtrl(_settingsMgr, _generalOptions, _gpiMgr);
                        btn.ButtonName = String.Format(DefaultBtnName, column + 1, row + 1);
                        btn.Row = row;
                        btn.Column = column;
                        _onAirButtons.Add(btn);
                        mainGrid.Children.Add(btn);
                    }
                }

                for (int r = mainGrid.RowDefinitions.Count; r < rowCount; r++)
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(1.0, GridUnitType.Star);
                    mainGrid.RowDefinitions.Add(row);
                }
            }
            else
            {
                // Removes the surplus row definitions from the end, mirroring the column case.
                for (int r = rowCount; r < oldRowCount; r++)
                    mainGrid.RowDefinitions.RemoveAt(mainGrid.RowDefinitions.Count - 1);
            }

            _rowCount = rowCount;
            _columnCount = columnCount;
        }
        /// <summary>
        /// Empties the grid of both children and definitions, then builds equal star-sized rows and
        /// columns for the current counts. Callers must set _rowCount and _columnCount first and
        /// add buttons afterwards.
        /// </summary>
        private void PrepareLayout()
        {
            mainGrid.Children.Clear();
            mainGrid.RowDefinitions.Clear();
            mainGrid.ColumnDefinitions.Clear();
            for (int r = 0; r < _rowCount; r++)
            {
                RowDefinition row = new RowDefinition();
                row.Height = new GridLength(1.0, GridUnitType.Star);
                mainGrid.RowDefinitions.Add(row);
            }

            for (int c = 0; c < _columnCount; c++)
            {
                ColumnDefinition col = new ColumnDefinition();
                col.Width = new GridLength(1.0, GridUnitType.Star);
                mainGrid.ColumnDefinitions.Add(col);
            }
        }
        /// <summary>
        /// Rebuilds the button list from each Button child element, reading name, image, row,
        /// column, both shortcuts and the list of on-air ids. An attribute that is missing or not a
        /// number parses as 0, so a missing row puts the button in row 0. An id is kept only if the
        /// settings manager has settings for it, which is why the settings must be loaded first.
        /// </summary>
        private void LoadOnAirButtons(XmlElement buttonsElement)
        {
            if (buttonsElement == null)
                return;

            // Only the list is cleared; Load calls PrepareLayout just before, and that has already
            // cleared the grid's children.
            _onAirButtons.Clear();

            XmlNodeList onAirSettingsNodeList = buttonsElement.SelectNodes(XmlButton);
            foreach (XmlElement settingsElement in onAirSettingsNodeList)
            {
                OnAirButtonCtrl btn = new OnAirButtonCtrl(_settingsMgr, _generalOptions, _gpiMgr);
                btn.Load(settingsElement);
                btn.ButtonName = settingsElement.GetAttribute(XmlName);
                btn.ImageFileName = settingsElement.GetAttribute(XmlImage);
                int val = 0;
                int.TryParse(settingsElement.GetAttribute(XmlRow), out val);
                btn.Row = val;
                int.TryParse(settingsElement.GetAttribute(XmlColumn), out val);
                btn.Column = val;

                try
                {
                    ShortCutKey startKey = new ShortCutKey();
                    // int.TryParse leaves val at 0 on failure, so a button saved without a
                    // shortcut gets key 0 and modifier 0 and never keeps a stale value from the
                    // previous attribute.
                    int.TryParse(settingsElement.GetAttribute(XmlShortcutKeyStart), out val);
                    startKey.Key = (Key)val;
                    int.TryParse(settingsElement.GetAttribute(XmlShortcutModifiersStart), out val);
                    startKey.Modifier = (ModifierKeys)val;
                    btn.ShortCutStart = startKey;
                }
                catch { }

                try
                {
                    ShortCutKey nextKey = new ShortCutKey();
                    int.TryParse(settingsElement.GetAttribute(XmlShortcutKeyNext), out val);
                    nextKey.Key = (Key)val;
                    int.TryParse(settingsElement.GetAttribute(XmlShortcutModifiersNext), out val);
                    nextKey.Modifier = (ModifierKeys)val;
                    btn.ShortCutNext = nextKey;
                }
                catch { }

                XmlNodeList idNodeList = settingsElement.SelectNodes(XmlId);
                foreach (XmlElement idElement in idNodeList)
                {
                    // Several Id child elements may exist per button; each one carries the id in
                    // an attribute that is also named Id.
                    int.TryParse(idElement.GetAttribute(XmlId), out val);
                    OnAirSettings settings = null;
                    _settingsMgr.GetOnAirById(val, out settings);
                    if (settings != null)
                        btn.OnAirIds.Add(val);
                }
                _onAirButtons.Add(btn);
                mainGrid.Children.Add(btn);
            }
        }
        /// <summary>
        /// Writes one Button element per button with name, image, row and column as attributes. The
        /// button's own Save adds its data to the same element. Shortcut attributes are written
        /// only when that shortcut is set, and each on-air id becomes an Id child.
        /// </summary>
        private void SaveOnAirButtons(XmlElement buttonsElement, XmlDocument doc)
        {
            if (buttonsElement == null || doc == null)
                return;
            foreach (OnAirButtonCtrl btn in _onAirButtons)
            {
                XmlElement btnElement = doc.CreateElement(XmlButton);
                if (btnElement != null)
                {
                    btnElement.SetAttribute(XmlName, btn.ButtonName);
                    btnElement.SetAttribute(XmlImage, btn.ImageFileName);
                    btnElement.SetAttribute(XmlRow, btn.Row.ToString());
                    btnElement.SetAttribute(XmlColumn, btn.Column.ToString());
                    btn.Save(btnElement);
                    if (btn.ShortCutStart != null)
                    {
                        // The Key and ModifierKeys enums are stored as their integer values, which
                        // LoadOnAirButtons casts back.
                        int val = (int)btn.ShortCutStart.Key;
                        int modif = (int)btn.ShortCutStart.Modifier;
                        btnElement.SetAttribute(XmlShortcutKeyStart, val.ToString());
                        btnElement.SetAttribute(XmlShortcutModifiersStart, modif.ToString());
                    }
                    if (btn.ShortCutNext != null)
                    {
                        int val = (int)btn.ShortCutNext.Key;
                        int modif = (int)btn.ShortCutNext.Modifier;
                        btnElement.SetAttribute(XmlShortcutKeyNext, val.ToString());
                        btnElement.SetAttribute(XmlShortcutModifiersNext, modif.ToString());
                    }
                    foreach (int id in btn.OnAirIds)
                    {
                        XmlElement idElement = doc.CreateElement(XmlId);
                        idElement.SetAttribute(XmlId, id.ToString());
                        btnElement.AppendChild(idElement);
                    }
                    buttonsElement.AppendChild(btnElement);
                }
            }
        }

        /// <summary>
        /// Reads the config file in a fixed order: on-air settings, then general options, then the
        /// button layout and buttons, then the language. Buttons come after the settings because
        /// their ids are checked against the settings manager. If the file has no buttons section
        /// or no buttons, defaults are created from the counts. Any exception also builds the
        /// defaults and shows the message.
        /// </summary>
        private void Load(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
                return;

            XmlDocument doc = new XmlDocument();
            // Setting XmlResolver to null stops the parser from fetching external DTDs or entities
            // named in the file.
            doc.XmlResolver = null;
            try
            {
                doc.Load(fileName);
                XmlElement onAirSettingsElement = doc.DocumentElement.SelectSingleNode(XmlOnAirSettings) as XmlElement;
                _settingsMgr.Load(onAirSettingsElement);

                XmlElement generalOptionsElement = doc.DocumentElement.SelectSingleNode(XmlGeneralOptions) as XmlElement;
                _generalOptions.Load(generalOptionsElement);
                
                XmlElement onAirButtonsElement = doc.DocumentElement.SelectSingleNode(XmlOnAirButtons) as XmlElement;
                if (onAirButtonsElement != null)
                {
                    // A row or column count that is missing or not a number leaves the current
                    // count unchanged, 1 by default.
                    int val = 1;
                    if (int.TryParse(onAirButtonsElement.GetAttribute(XmlRowCount), out val))
                        _rowCount = val;
                    if (int.TryParse(onAirButtonsElement.GetAttribute(XmlColumnCount), out val))
                        _columnCount = val;
                    PrepareLayout();
                    LoadOnAirButtons(onAirButtonsElement);
                }
                // GetAttribute returns an empty string when the attribute is absent, and that is
                // mapped to the "iv" marker so LoadLanguage picks the first available culture.
                _currLang = doc.DocumentElement.GetAttribute(XmlLang);
                if (String.IsNullOrEmpty(_currLang))
                    _currLang = DefaultLang;
                if (_rowCount > 0 || _columnCount > 0)
                {
                    if (_onAirButtons.Count == 0)
                        LoadDefaultConfiguration();
                }
            }
            catch (Exception ex)
            {
                LoadDefaultConfiguration();
                MessageBox.Show(ex.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a Configuration root carrying the language attribute, with OnAirSettings,
        /// GeneralOptions and OnAirButtons children in the same order Load reads them. The buttons
        /// section also records the row and column counts. Every exception is swallowed, so closing
        /// goes on even when the file cannot be written.
        /// </summary>
        private void Save(string fileName)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                if (doc != null)
                {
                    XmlElement rootElement = doc.CreateElement("Configuration");
                    if (rootElement != null)
                    {
                        doc.AppendChild(rootElement);
                        rootElement.SetAttribute(XmlLang, _currLang);
                        XmlElement onAirSettingsElement = doc.CreateElement(XmlOnAirSettings);
                        if (onAirSettingsElement != null)
                        {
                            _settingsMgr.Save(onAirSettingsElement, doc);
                            rootElement.AppendChild(onAirSettingsElement);
                        }
                        XmlElement generalOptionsElement = doc.CreateElement(XmlGeneralOptions);
                        if (generalOptionsElement != null)
                        {
                            _generalOptions.Save(generalOptionsElement);
                            rootElement.AppendChild(generalOptionsElement);
                        }
                        XmlElement onAirButtonsElement = doc.CreateElement(XmlOnAirButtons);
                        if (onAirButtonsElement != null)
                        {
                            onAirButtonsElement.SetAttribute(XmlRowCount, _rowCount.ToString());
                            onAirButtonsElement.SetAttribute(XmlColumnCount, _columnCount.ToString());
                            SaveOnAirButtons(onAirButtonsElement, doc);
                            rootElement.AppendChild(onAirButtonsElement);
                        }
                        doc.Save(fileName);
                    }
                }
            }
            catch { }
        }
        #endregion

        #region Saving/restoring position

        /// <summary>
        /// Restores size and position only when the registry key exists; otherwise the window keeps
        /// its XAML values. Each value is read as a string and parsed. If a value is missing or
        /// does not parse as an integer, its default is used: width 350, height 525, left 0 and top
        /// 0.
        /// </summary>
        private void LoadPosition()
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                {
                    if (baseKey != null)
                    {
                        using (RegistryKey commonKey = baseKey.OpenSubKey(RegPath))
                        {
                            if (commonKey != null)
                            {
                                int val;
                                if (!int.TryParse(commonKey.GetValue(RegWidth, "350").ToString(), out val))
                                    val = 350;
                                this.Width = val;
                                if (!int.TryParse(commonKey.GetValue(RegHeight, "525").ToString(), out val))
                                    val = 525;
                                this.Height = val;
                                if (!int.TryParse(commonKey.GetValue(RegLeft, "0").ToString(), out val))
                                    val = 0;
                                this.Left = val;
                                if (!int.TryParse(commonKey.GetValue(RegTop, "0").ToString(), out val))
                                    val = 0;
                                this.Top = val;
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// CreateSubKey opens the key or makes it, so the first run also creates it. Window sizes
        /// are doubles, which SetValue stores as strings that LoadPosition parses back. Errors are
        /// swallowed.
        /// </summary>
        private void SavePosition()
        {
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                {
                    if (baseKey != null)
                    {
                        using (RegistryKey commonKey = baseKey.CreateSubKey(RegPath))
                        {
                            if (commonKey != null)
                            {
                                commonKey.SetValue(RegWidth, Width);
                                commonKey.SetValue(RegHeight, Height);
                                commonKey.SetValue(RegLeft, Left);
                                commonKey.SetValue(RegTop, Top);
                            }
                        }
                    }
                }
            }
            catch { }
        }
        #endregion

        #region GPI Handling

        /// <summary>
        /// Collects the distinct start and next GPI names across all buttons and skips empty ones.
        /// Each name is created through the GPI manager, and only objects that implement the input
        /// GPI interface are kept. Their current counts and state are captured so the polling loop
        /// reports only later changes. An exception ends the loop, leaving whatever was added
        /// before it.
        /// </summary>
        private void CreateGPIs(List<InputGPIDesc> gpis)
        {
            gpis.Clear();

            List<string> gpiNames = new List<string>();
            foreach (OnAirButtonCtrl btn in _onAirButtons)
            {
                if (!gpiNames.Contains(btn.BtnOptions.GPIStartName))
                    gpiNames.Add(btn.BtnOptions.GPIStartName);
                if (!gpiNames.Contains(btn.BtnOptions.GPINextName))
                    gpiNames.Add(btn.BtnOptions.GPINextName);
            }

            try
            {
                foreach (string gpiName in gpiNames)
                {
                    if (!String.IsNullOrEmpty(gpiName))
                    {
                        object gpi;
                        _gpiMgr.CreateGPIByName(gpiName, out gpi);
                        if (gpi != null)
                        {
                            CalroZo.ISLInputGPI iGpi = gpi as CalroZo.ISLInputGPI;
                            if (iGpi != null)
                            {
                                InputGPIDesc desc = new InputGPIDesc();
                                desc.InputGPI = iGpi;
                                desc.GPIName = gpiName;
                                iGpi.GetStats(out desc.CountUp, out desc.CountDown, out desc.StateUp);
                                gpis.Add(desc);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Clears the stop event before starting, and starts a thread only if none is recorded, so
        /// repeated Connect All calls do not start a second poller.
        /// </summary>
        private void StartGPIThread()
        {
            if (_gpiMgr == null)
                return;
            _gpiThreadStopEvent.Reset();
            if (_gpiThread == null)
            {
                _gpiThread = new Thread(new ParameterizedThreadStart(GPIThreadStart));
                _gpiThread.Start(this);
            }
        }
        /// <summary>
        /// Signals the loop to end and waits up to 5000 ms for it to exit before trying Abort; any
        /// Abort failure is ignored. The thread reference is cleared either way.
        /// </summary>
        private void StopGPIThread()
        {
            if (_gpiMgr == null)
                return;
            _gpiThreadStopEvent.Set();
            if (_gpiThread != null)
            {
                if (!_gpiThread.Join(5000))
                {
                    try
                    {
                        _gpiThread.Abort();
                    }
                    catch { }
                }
            }
            _gpiThread = null;
        }

        /// <summary>
        /// Called on the polling thread after an exception: it signals the event and drops the
        /// reference without joining, since a thread cannot join itself, so a later StartGPIThread
        /// can create a fresh thread.
        /// </summary>
        private void StopGPIThreadInternal()
        {
            if (_gpiMgr == null)
                return;
            _gpiThreadStopEvent.Set();
            _gpiThread = null;
        }

        /// <summary>
        /// Static entry point for the thread; the window arrives as the start parameter. An
        /// exception from the polling loop ends the thread through StopGPIThreadInternal.
        /// </summary>
        private static void GPIThreadStart(object obj)
        {
            MainWindow wnd = obj as MainWindow;
            try
            {
                if (wnd != null)
                    wnd.GPIThread();
            }
            catch (Exception)
            {
                wnd.StopGPIThreadInternal();
            }
        }
        /// <summary>
        /// Polls every GPI about every 100 ms until the stop event is set. When the up or down
        /// counts change, the new stats are stored and, where a timing interface exists, the last
        /// change times are read. If either time is 0, every button is told at once. Otherwise
        /// AtTime marks the event as pending, and it is sent on the first later pass where
        /// Environment.TickCount has reached TimeUp.
        /// </summary>
        private void GPIThread()
        {
            List<InputGPIDesc> gpis = new List<InputGPIDesc>();
            CreateGPIs(gpis);

            while (!_gpiThreadStopEvent.WaitOne(100))
            {
                int countUp, countDown, stateUp;
                foreach (InputGPIDesc gpi in gpis)
                {
                    if (gpi.AtTime && Environment.TickCount >= gpi.TimeUp)
                    {
                        foreach (OnAirButtonCtrl btn in _onAirButtons)
                            btn.OnGPI(gpi);
                        gpi.AtTime = false;
                    }
                    gpi.InputGPI.GetStats(out countUp, out countDown, out stateUp);
                    if (gpi.CountUp != countUp || gpi.CountDown != countDown)
                    {
                        gpi.CountUp = countUp;
                        gpi.CountDown = countDown;
                        gpi.StateUp = stateUp;
                        if (gpi.InputGPITime != null)
                            gpi.InputGPITime.GetLastChangeTime(out gpi.TimeUp, out gpi.TimeDown);
                        if (gpi.TimeUp == 0 || gpi.TimeDown == 0)
                        {
                            foreach (OnAirButtonCtrl btn in _onAirButtons)
                                btn.OnGPI(gpi);
                            gpi.AtTime = false;
                        }
                        else
                            gpi.AtTime = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Connects every button before the GPI thread starts, so polled inputs reach connected
        /// buttons, then sets Connected for the UI.
        /// </summary>
        private void ConnectAll()
        {
            foreach (OnAirButtonCtrl btn in _onAirButtons)
                btn.Connect();
            StartGPIThread();
            Connected = true;
        }
        /// <summary>
        /// Disconnects the buttons, then stops the GPI thread, waiting up to 5 s, before clearing
        /// Connected.
        /// </summary>
        private void DisconnectAll()
        {
            foreach (OnAirButtonCtrl btn in _onAirButtons)
                btn.Disconnect();
            StopGPIThread();
            Connected = false;
        }
        /// <summary>
        /// Pairs the key with the modifiers held now and offers it to connected buttons only. Next
        /// is tested before Start, so a key bound to both on one button calls NextBlock and then
        /// Start.
        /// </summary>
        public void OnKeyDownInternal(Key key)
        {
            ShortCutKey sKey = new ShortCutKey(key, Keyboard.Modifiers);
            foreach (OnAirButtonCtrl btn in _onAirButtons)
            {
                if (btn.Connected)
                {
                    if (btn.ShortCutNext != null && btn.ShortCutNext == sKey)
                        btn.NextBlock();
                    if (btn.ShortCutStart != null && btn.ShortCutStart == sKey)
                        btn.Start();
                }
            }
        }
        /// <summary>
        /// The GPI manager is created first because buttons built by Load take it in their
        /// constructor; a failure is shown but loading continues. PrepareLayout builds the default
        /// 1x1 grid in case the file has no buttons section. LoadLanguage runs last because it
        /// needs the language read by Load and updates the buttons Load created.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _gpiMgr = new CalroZo.SLGPIMgr();
                _gpiMgr.Rescan(4096);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            LoadPosition();
            PrepareLayout();

            SLRegServiceLib.SLDefaultDirectories lDefaultDirectories = new SLRegServiceLib.SLDefaultDirectories();

            string fullName = String.Format("{0}{1}{2}", lDefaultDirectories.GetSettingsDirectory(), System.IO.Path.DirectorySeparatorChar, "CallaTo.cfg");
            Load(fullName);
            LoadLanguage();
        }
        /// <summary>
        /// Disconnecting first stops the GPI thread before state is saved; its exceptions are
        /// swallowed so the config and window position are still written.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                DisconnectAll();
                
            }
            catch { }

            SLRegServiceLib.SLDefaultDirectories lDefaultDirectories = new SLRegServiceLib.SLDefaultDirectories();
            string fullName = String.Format("{0}{1}{2}", lDefaultDirectories.GetSettingsDirectory(), System.IO.Path.DirectorySeparatorChar, "CallaTo.cfg");
            Save(fullName);
            SavePosition();
        }
        private void miExist_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Hotkeys are registered before connecting; if registration throws, ConnectAll is skipped
        /// and the error is shown.
        /// </summary>
        private void miConnectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _keyboardHandler.RegisteyHotKeys();
                ConnectAll();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Unregisters hotkeys and disconnects, ignoring any error so the menu action never throws.
        /// </summary>
        private void miDisconnectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _keyboardHandler.UnregisterHotKeys();
                DisconnectAll();
            }
            catch { }
        }

        /// <summary>
        /// Only the keyboard handler is disposed here; the GPI thread is stopped through
        /// DisconnectAll instead.
        /// </summary>
        public void Dispose()
        {
            if (_keyboardHandler != null)
                _keyboardHandler.Dispose();
        }

        private void miAbout_Click(object sender, RoutedEventArgs e)
        {
            ShowAboutDialog();
        }
    }
}
