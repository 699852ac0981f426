/*
 * Lets the user configure one on-air button: its start and next keyboard shortcuts, its start and
 * next GPI inputs, two button colours, an image file, and the on-air entries it drives. The
 * constructor fills the GPI combos and colour swatches from the button control. It then shows the
 * settings manager's entries through a filtered view that keeps only those whose Id is in the
 * shared id list, so adding or removing ids changes what the list shows. Key presses in the two
 * shortcut boxes build a ShortCutKey that is kept in the box's DataContext, and the Assign buttons
 * copy that value onto the button control. Colour and GPI choices are written straight into the
 * button's options as soon as they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CalroZo;

namespace LanvaRex
{
    /// <summary>
    /// Interaction logic for ButtonConfigDlg.xaml
    /// </summary>
    public partial class ButtonConfigDlg : Window
    {

        #region Construction

        /// <summary>
        /// ids is kept by reference, so the add and remove handlers change the caller's list as
        /// well.
        /// </summary>
        public ButtonConfigDlg(List<int> ids, OnAirSettingsMgr settingsMgr,OnAirButtonCtrl btnCtrl,SLGPIMgr gpiMgr)
        {
            // Both fields are stored before FillGPICmb and SetButtonColors run, since those
            // methods read them.
            _gpiMgr = gpiMgr;
            _btnCtrl = btnCtrl;
            InitializeComponent();
            // Delete and Ctrl+X, Ctrl+C, Ctrl+V and Ctrl+A can never be taken as shortcuts; the
            // key handler refuses them.
            _notAssignableKeyLst.Add(new ShortCutKey(Key.Delete,ModifierKeys.None));
            _notAssignableKeyLst.Add(new ShortCutKey(Key.X, ModifierKeys.Control));
            _notAssignableKeyLst.Add(new ShortCutKey(Key.C, ModifierKeys.Control));
            _notAssignableKeyLst.Add(new ShortCutKey(Key.V, ModifierKeys.Control));
            _notAssignableKeyLst.Add(new ShortCutKey(Key.A, ModifierKeys.Control));
            FillGPICmb();
            SetButtonColors();
            // _settingsMgr must be set before the view below is built, because SettingsMgr returns
            // this field.
            _settingsMgr = settingsMgr;
            if (_btnCtrl != null)
            {
                // Preselects the GPI names already stored on the button.
                cmbStartGPI.SelectedItem = _btnCtrl.BtnOptions.GPIStartName;
                cmbNextGPI.SelectedItem = _btnCtrl.BtnOptions.GPINextName;
            }
            _ids = ids;
            CollectionViewSource viewSource =
                new CollectionViewSource() { Source = SettingsMgr.Settings };
            // View is null when Settings is null, and in that case the list is left unbound.
            _listView = (ListCollectionView)viewSource.View;
            if (_listView != null)
            {
                // The filter reads the _ids field each time it runs, so after _ids changes a
                // Refresh is enough to show the new set. Items that are not OnAirSettings are
                // hidden.
                _listView.Filter = delegate(object item)
                    {
                        OnAirSettings settings = item as OnAirSettings;
                        if (settings != null)
                        {
                            return _ids.Contains(settings.Id);
                        }
                        return false;
                    };
                lstViewOnAirs.ItemsSource = _listView;
            }

        }
        
        #endregion


        #region Public Properties

        public OnAirButtonCtrl BtnCtrl
        {
            get
            {
                return _btnCtrl;
            }
        }

        /// <summary>
        /// Keys the shortcut boxes refuse; the list is filled once in the constructor.
        /// </summary>
        public List<ShortCutKey> NotAssignableKeyLst
        {
            get
            {
                return _notAssignableKeyLst;
            }
        }

        /// <summary>
        /// This is the same list the filter reads, so changes made through it show after the view
        /// refreshes.
        /// </summary>
        public List<int> Ids
        {
            get
            {
                return _ids;
            }
        }
        public string ButtonName
        {
            get { return (string)GetValue(ButtonNameProperty); }
            set { SetValue(ButtonNameProperty, value); }
        }

        public string ButtonImageFileName
        {
            get { return (string)GetValue(ButtonImageFileNameProperty); }
            set { SetValue(ButtonImageFileNameProperty, value); }
        }

        public OnAirSettingsMgr SettingsMgr
        {
            get
            {
                return _settingsMgr;
            }
        }

        /// <summary>
        /// Both dependency properties default to an empty string, which btnBrowse_Click treats as
        /// no image chosen.
        /// </summary>
        public static readonly DependencyProperty ButtonNameProperty =
            DependencyProperty.Register("ButtonName", typeof(string),
            typeof(ButtonConfigDlg), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty ButtonImageFileNameProperty =
            DependencyProperty.Register("ButtonImageFileName", typeof(string),
            typeof(ButtonConfigDlg), new PropertyMetadata(string.Empty));
        #endregion

        #region Private Members
        private OnAirButtonCtrl _btnCtrl = null;
        private List<ShortCutKey> _notAssignableKeyLst = new List<ShortCutKey>();
        private List<int> _ids = new List<int>();
        private OnAirSettingsMgr _settingsMgr = null;
        private ListCollectionView _listView;
        private CalroZo.SLGPIMgr _gpiMgr = null;
        #endregion

        #region Implementation

        /// <summary>
        /// Rebuilds both GPI combos. An empty first entry stands for no GPI, followed by each named
        /// GPI of auto-detect type in the manager's index order. With no manager, only the empty
        /// entry is present.
        /// </summary>
        private void FillGPICmb()
        {
            cmbNextGPI.Items.Clear();
            cmbStartGPI.Items.Clear();
            cmbNextGPI.Items.Add(string.Empty);
            cmbStartGPI.Items.Add(string.Empty);
            if (_gpiMgr != null)
            {
                // Any failure from the GPI manager is swallowed, which leaves whatever entries
                // were added before it.
                try
                {
                    int cnt = 0;
                    _gpiMgr.GetCountOfGPIs(out cnt);
                    for (int i = 0; i < cnt; i++)
                    {
                        string name;
                        CGPITypes type;
                        int index;
                        _gpiMgr.GetGPIInfoByIndex(i, out name,
                            out type, out index);
                        if (!string.IsNullOrEmpty(name))
                        {
                            // Only auto-detect GPIs are offered; other types are skipped.
                            switch (type)
                            {
                                case CGPITypes.GPIT_AutoDetect:
                                    cmbNextGPI.Items.Add(name);
                                    cmbStartGPI.Items.Add(name);
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
                catch
                {
                }

            }
        }
        /// <summary>
        /// Opens a blank OnAirConfigDlg. On OK the entry is added to the settings manager, its new
        /// Id is appended to _ids, and the view is refreshed so the filter lets it through.
        /// </summary>
        private void btnAddOnAir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OnAirConfigDlg dlg = new OnAirConfigDlg(_settingsMgr,null);
                dlg.Owner = this;
                bool? res = dlg.ShowDialog();
                if (res.HasValue && res.Value == true)
                {
                    OnAirSettings s=null;
                    _settingsMgr.AddOnAir(dlg.Settings.Alias, dlg.Settings.HostName,
                        dlg.Settings.OnAirNumber,out s);
                    // AddOnAir may hand back null, in which case nothing is added to the id list.
                    if (s != null)
                    {
                        _ids.Add(s.Id);
                        _listView.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }

        /// <summary>
        /// The dialog edits a clone, so cancelling leaves the selected entry unchanged; only on OK
        /// is the result copied back into it.
        /// </summary>
        private void btnEditOnAir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OnAirSettings s = lstViewOnAirs.SelectedItem as OnAirSettings;
                if (s != null)
                {
                    OnAirConfigDlg dlg = new OnAirConfigDlg(_settingsMgr, s.Clone() as OnAirSettings);
                    dlg.Owner = this;
                    bool? res = dlg.ShowDialog();
                    if (res.HasValue && res.Value == true)
                    {
                        s.Copy(dlg.Settings);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }


        }

        /// <summary>
        /// After a Yes answer, the entry is deleted from the settings manager and its Id is dropped
        /// from _ids, the list the view filters on.
        /// </summary>
        private void btnRemoveOnAir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OnAirSettings s = lstViewOnAirs.SelectedItem as OnAirSettings;
                if (s != null && MessageBox.Show(Helper.ResolveString("CallaTo:Strings:Qst_RemoveOnAir"),
                    Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    
                        _settingsMgr.RemoveOnAirById(s.Id);
                    _ids.Remove(s.Id);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Closes with DialogResult true. The changes already live in the button control, the
        /// manager and the id list.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "Png file|*.Png";
                // An existing name is converted to the platform separator, so "images/a.png"
                // becomes "images\a.png" on Windows. Its directory, resolved against the current
                // directory when relative, becomes the starting folder.
                if (!string.IsNullOrEmpty(ButtonImageFileName))
                {
                    
                    dlg.FileName = ButtonImageFileName.Replace(System.IO.Path.AltDirectorySeparatorChar,
                        System.IO.Path.DirectorySeparatorChar);
                    dlg.InitialDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(ButtonImageFileName));
                }
                bool? res = dlg.ShowDialog();
                if (res.HasValue && res.Value==true)
                {
                    // Only a confirmed choice replaces the stored file name.
                    ButtonImageFileName = dlg.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the key held in the start box's DataContext onto the button. After Backspace that
        /// value is null, which clears the start shortcut.
        /// </summary>
        private void AssignStart()
        {
            
            if (_btnCtrl != null)
            {
                _btnCtrl.ShortCutStart = txtShortCutStart.DataContext as ShortCutKey;
            }
        }

        /// <summary>
        /// Same as AssignStart, for the next shortcut.
        /// </summary>
        private void AssignNext()
        {
            if (_btnCtrl != null)
            {
                _btnCtrl.ShortCutNext = txtShortCutNext.DataContext as ShortCutKey;
            }
            
        }


        /// <summary>
        /// Shared key handler for both shortcut boxes. It turns the pressed key and the current
        /// modifiers into a ShortCutKey, shows it in txtShortCut and keeps it in DataContext for
        /// the Assign button. It also shows in txtUsed which command already uses that key.
        /// </summary>
        private void TxtShortCutPreviewKeyDownInternal(object sender,KeyEventArgs e,
            TextBox txtShortCut, TextBox txtUsed,Button btnAssigned)
        {
            if(e==null)
                return;
            // Backspace alone clears the box and its key, and re-enables Assign so that null can
            // be assigned to remove the shortcut.
            if(e.Key ==Key.Back && Keyboard.Modifiers== ModifierKeys.None)
            {
                txtShortCut.Text = string.Empty;
                txtShortCut.DataContext = null;
                btnAssigned.IsEnabled = true;
                return;
            }
            
            // A lone Alt, Ctrl or Shift press is ignored, so the box waits for the key that
            // completes the combination. Both Key and SystemKey are checked because keys pressed
            // with Alt arrive as Key.System.
            if (e.Key != Key.LeftAlt && 
                e.Key != Key.RightAlt &&
                e.SystemKey != Key.LeftAlt &&
                e.SystemKey != Key.RightAlt &&
                e.Key != Key.LeftCtrl &&
                e.Key != Key.RightCtrl &&
                e.SystemKey != Key.LeftCtrl &&
                e.SystemKey != Key.RightCtrl &&
                e.Key != Key.LeftShift &&
                e.Key != Key.RightShift &&
                e.SystemKey != Key.LeftShift &&
                e.SystemKey != Key.RightShift
                )
            {
                ShortCutKey key = null;
                // With Alt held, the real key is in SystemKey: for example, Alt+F4 gives
                // Key.System with SystemKey F4.
                if (e.Key == Key.System)
                {
                    key = new ShortCutKey(e.SystemKey, Keyboard.Modifiers);
                }
                else
                {
                    key = new ShortCutKey(e.Key, Keyboard.Modifiers);
                }
                // Membership goes through List.Contains and so through ShortCutKey's equality. A
                // refused key such as Ctrl+C leaves the box showing its previous value.
                if (!NotAssignableKeyLst.Contains(key))
                {
                    txtShortCut.Text = key.ToString();
                    txtShortCut.DataContext = key;
                    string name = string.Empty;
                    // The main window reports the name of any command already bound to this key.
                    // When one exists, the Assign button is disabled so the key cannot be bound
                    // twice.
                    MainWindow window = Application.Current.MainWindow as MainWindow;
                    window.ContainsShortCut(key,
                        out name);
                    if(string.IsNullOrEmpty(name))
                    {
                        txtUsed.Text=string.Empty;
                        btnAssigned.IsEnabled = true;
                    }
                    else
                    {
                        txtUsed.Text = name;
                        btnAssigned.IsEnabled = false;
                    }
                }
            }
            
           
            // Every key is marked handled, so nothing is typed into the box itself.
            e.Handled = true; 
        }

        private void txtShortCutStart_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TxtShortCutPreviewKeyDownInternal(sender, e, txtShortCutStart, 
                txtShortCutUsedStart,
                btnAssignStart);
        }

        private void btnAssignStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AssignStart();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void txtShortCutNext_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TxtShortCutPreviewKeyDownInternal(sender, e, txtShortCutNext,
                txtShortCutUsedNext,
                btnAssignNext);
        }

        private void btnAssignNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AssignNext();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Selects the first on-air entry. Shows the button's current shortcuts as already used by
        /// this button, with Assign disabled, and puts each one in its box's DataContext so it
        /// matches what is shown.
        /// </summary>
        private void this_Loaded(object sender, RoutedEventArgs e)
        {
            lstViewOnAirs.SelectedIndex = 0;
            if (_btnCtrl != null)
            {
                if (_btnCtrl.ShortCutStart != null)
                {
                    txtShortCutStart.Text = _btnCtrl.ShortCutStart.ToString();
                    txtShortCutUsedStart.Text = _btnCtrl.ButtonName.ToString();
                    btnAssignStart.IsEnabled = false;
                    txtShortCutStart.DataContext = _btnCtrl.ShortCutStart;
                }
                if (_btnCtrl.ShortCutNext != null)
                {
                    txtShortCutNext.Text = _btnCtrl.ShortCutNext.ToString();
                    txtShortCutUsedNext.Text = _btnCtrl.ButtonName.ToString();
                    btnAssignNext.IsEnabled = false;
                    txtShortCutNext.DataContext = _btnCtrl.ShortCutNext;
                }
                
            }
        }

        /// <summary>
        /// Round-trips the start colour through the Windows Forms colour picker, copying all four
        /// ARGB channels each way, then refreshes the swatches.
        /// </summary>
        private void btnStartColor_Click(object sender, RoutedEventArgs e)
        {
            
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
            dlg.Color =System.Drawing.Color.FromArgb(_btnCtrl.BtnOptions.BtnStartColor.A,
                 _btnCtrl.BtnOptions.BtnStartColor.R,_btnCtrl.BtnOptions.BtnStartColor.G,
                 _btnCtrl.BtnOptions.BtnStartColor.B);
            dlg.ShowHelp = true;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _btnCtrl.BtnOptions.BtnStartColor = System.Windows.Media.Color.FromArgb(dlg.Color.A,
                    dlg.Color.R,dlg.Color.G,dlg.Color.B);
                SetButtonColors();
            }
        }

        /// <summary>
        /// Same as btnStartColor_Click, for the next colour.
        /// </summary>
        private void btnNextColor_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();         
            dlg.Color = System.Drawing.Color.FromArgb(_btnCtrl.BtnOptions.BtnNextColor.A,
                _btnCtrl.BtnOptions.BtnNextColor.R, _btnCtrl.BtnOptions.BtnNextColor.G,
                _btnCtrl.BtnOptions.BtnNextColor.B);
            dlg.ShowHelp = true;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _btnCtrl.BtnOptions.BtnNextColor = System.Windows.Media.Color.FromArgb(dlg.Color.A,
                    dlg.Color.R, dlg.Color.G, dlg.Color.B);
                SetButtonColors();
            }
        }

        /// <summary>
        /// Paints the swatches from the brushes BtnOptions exposes; a value that is not a Brush
        /// gives a null background. Does nothing without a button control or its options.
        /// </summary>
        private void SetButtonColors()
        {
            if ((_btnCtrl != null) && (_btnCtrl.BtnOptions != null))
            {
                btnStartColorClr.Background = _btnCtrl.BtnOptions.BtnStartBrush as Brush;
                btnNextColorClr.Background = _btnCtrl.BtnOptions.BtnNextBrush as Brush;
            }
        }

        /// <summary>
        /// Stores the chosen start GPI name. The empty first entry and no selection both store an
        /// empty string.
        /// </summary>
        private void cmbStartGPI_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if( _btnCtrl==null )
                return;
            _btnCtrl.BtnOptions.GPIStartName = cmbStartGPI.SelectedItem==null ?string.Empty : cmbStartGPI.SelectedItem.ToString();
        }

        /// <summary>
        /// Same as the start GPI handler, for the next GPI.
        /// </summary>
        private void cmbNextGPI_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_btnCtrl == null)
                return;
             _btnCtrl.BtnOptions.GPINextName =cmbNextGPI.SelectedItem==null ? string.Empty : cmbNextGPI.SelectedItem.ToString();
        }
        #endregion
    }
}
