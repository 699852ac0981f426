/*
 * Shows an XML configuration string in a Windows Forms PropertyGrid hosted in WPF. The string goes
 * into a PropertyGrid.ObjectClass, and the edited text comes back out through GetXml. Restore
 * Default replaces the grid's object with a fresh one built from the default string, and that text
 * becomes the result only if OK is pressed. The grid's sort toolbar buttons are disabled, and a
 * sort-change handler maps both alphabetical modes back to unsorted ones. Window placement is
 * loaded from and saved to the user's registry.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Microsoft.Win32;

namespace DradaTia
{
    /// <summary>
    /// Логика взаимодействия для PropertiesWindow.xaml
    /// </summary>
    public partial class PropertiesWindow : Window
    {
        /// <summary>
        /// Created in code and placed into the WindowsFormsHost below, because WPF has no built-in
        /// property grid.
        /// </summary>
        System.Windows.Forms.PropertyGrid _propertyGrid;
        bool _isReadOnly;
        /// <summary>
        /// The text returned by Configuration; it stays null until OK or Next stores the grid's
        /// XML.
        /// </summary>
        string _configuration;
        string _defaultConfiguration;

        /// <summary>
        /// Configuration stays null unless OK is pressed in editable mode. In read-only mode all
        /// three buttons are hidden. As a wizard step (isWizard) the buttons are Back (result true)
        /// and Next (result false), and both return the configuration.
        /// </summary>
        public PropertiesWindow(string configuration, string defaultConfiguration, bool isReadOnly, bool isWizard = false)
        {
            InitializeComponent();

            _isReadOnly = isReadOnly;
            _defaultConfiguration = defaultConfiguration;

            _propertyGrid = new System.Windows.Forms.PropertyGrid();
            // Subscribed before PropertySort is set below, so that first assignment also goes
            // through the handler, which leaves Categorized as it is.
            _propertyGrid.PropertySortChanged += new EventHandler(_propertyGrid_PropertySortChanged);

            _propertyGridHost.Child = _propertyGrid;

            PropertyGrid.ObjectClass oc = new PropertyGrid.ObjectClass(configuration, "Settings", false);
            this._propertyGrid.SelectedObject = oc;
            this._propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._propertyGrid.Refresh();

            // Disable Category view and Alphabetical view
            foreach (System.Windows.Forms.Control c in this._propertyGrid.Controls)
            {
                System.Windows.Forms.ToolStrip t = c as System.Windows.Forms.ToolStrip;
                if (t != null)
                {
                    // Disables at most the first two toolbar items, and the count check protects a
                    // toolbar with fewer items. The break stops after the first ToolStrip found.
                    for (int i = 0; i < 2 && i < t.Items.Count; ++i)
                    {
                        t.Items[i].Enabled = false;
                    }
                    break;
                }
            }

            if (isReadOnly)
            {
                _restoreDefaultButton.Visibility = Visibility.Collapsed;
                _okButton.Visibility = Visibility.Collapsed;
                _cancelButton.Visibility = Visibility.Collapsed;
            }
            if (isWizard)
            {
                _okButton.Content = "Back";
                _cancelButton.Content = "Next";
                // The ?. gives null when the selected object is not an ObjectClass. Setting
                // DialogResult on the modal window closes it, so no Close call is needed.
                _cancelButton.Click += (s, e) => { _configuration = (_propertyGrid.SelectedObject as PropertyGrid.ObjectClass)?.GetXml(); DialogResult = false; };
            }

            // restore settings
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\DradaTia\PropertiesWindow"))
                {
                    ControlSerializer.LoadForm(this, key, false);
                }
            }
            catch
            {
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // save settings
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\DradaTia\PropertiesWindow"))
                {
                    ControlSerializer.SaveForm(this, key, false);
                }
            }
            catch
            {
            }
        }
     
        public string Configuration
        {
            get
            {
                return this._configuration;
            }
        }

        /// <summary>
        /// CategorizedAlphabetical becomes Categorized and Alphabetical becomes NoSort. Each
        /// assignment raises the event again, but the new value matches neither branch, so the
        /// handler does not loop.
        /// </summary>
        private void _propertyGrid_PropertySortChanged(object sender, EventArgs e)
        {
            if (this._propertyGrid.PropertySort == System.Windows.Forms.PropertySort.CategorizedAlphabetical)
            {
                this._propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            }
            else if (this._propertyGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
            {
                this._propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            }
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            PropertyGrid.ObjectClass oc = this._propertyGrid.SelectedObject as PropertyGrid.ObjectClass;

            // In read-only mode Configuration stays null even though the result is true, so
            // callers can't read a configuration from a read-only view.
            if (oc != null && !this._isReadOnly)
            {
                this._configuration = oc.GetXml();
            }

            DialogResult = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps a restored position on screen; for example Top = -300 becomes 0.
            if (this.Left < 0.0)
            {
                this.Left = 0.0;
            }

            if (this.Top < 0.0)
            {
                this.Top = 0.0;
            }
        }

        private void _restoreDefaultButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the grid is reset here; Configuration changes only if OK is then pressed, and
            // cancelling keeps it null.
            PropertyGrid.ObjectClass oc = new PropertyGrid.ObjectClass(this._defaultConfiguration, "Settings", false);
            this._propertyGrid.SelectedObject = oc;
            this._propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this._propertyGrid.Refresh();
        }
    }
}
