/*
 * Dialog that edits splicer settings in a hosted Windows Forms PropertyGrid, with the settings XML
 * wrapped in an ObjectClass built from its "Settings" content. One constructor loads an existing
 * splicer's configuration; the other loads the server's splicer configuration for a graph with no
 * splicer attached. OK turns the grid object back into XML, exposes it through Configuration and
 * applies it when a splicer is present. In read-only mode the editing buttons are hidden and
 * nothing is applied. Window placement is restored from a per-user registry key on construction
 * and saved there on close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using SLGraphClient;
using DradaTia.PropertyGrid;
using Microsoft.Win32;

namespace DradaTia
{
    public partial class SplicerWindow : Window
    {
        /// <summary>
        /// Per-user key holding the saved window layout; it is opened for reading in the
        /// constructors and created when the window closes.
        /// </summary>
        private const string c_regPath = @"Software\BelnoTia\DradaTia\SplicerWindow";

        private SLGGraph _graph;
        private SLGSplicer _splicer;
        private System.Windows.Forms.PropertyGrid _propertyGrid;
        private bool _isReadOnly;
        private string _configuration;

        public string Configuration => _configuration;

        public SplicerWindow(SLGSplicer splicer, bool isReadOnly)
        {
            InitializeComponent();
            _splicer = splicer;
            _graph = _splicer.Graph;
            _isReadOnly = isReadOnly;

            _propertyGrid = new System.Windows.Forms.PropertyGrid();
            _propertyGrid.PropertySortChanged += _propertyGrid_PropertySortChanged;
            _propertyGridHost.Child = _propertyGrid;

            string configuration;
            splicer.GetConfiguration(out configuration);
            ObjectClass obj = new ObjectClass(configuration, "Settings", false);
            _propertyGrid.SelectedObject = obj;
            _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            _propertyGrid.Refresh();
            // Disables at most the first two items of the first ToolStrip among the grid's child
            // controls. In the standard PropertyGrid toolbar these are the Categorized and
            // Alphabetical buttons, so the sort chosen here cannot be changed from the toolbar.
            foreach (var ctrl in _propertyGrid.Controls)
            {
                ToolStrip tstr = ctrl as ToolStrip;
                if (tstr != null)
                {
                    for (int i = 0; i < tstr.Items.Count && i < 2; i++)
                    {
                        tstr.Items[i].Enabled = false;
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

            // Any failure while restoring the saved layout is swallowed, so the dialog still
            // opens.
            try
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(c_regPath))
                {
                    ControlSerializer.LoadForm(this, k, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Used when no splicer exists: _splicer stays null, so OK only records Configuration for
        /// the caller and never applies it.
        /// </summary>
        public SplicerWindow(SLGGraph graph)
        {
            InitializeComponent();
            _graph = graph;
            _isReadOnly = false;

            _propertyGrid = new System.Windows.Forms.PropertyGrid();
            _propertyGrid.PropertySortChanged += _propertyGrid_PropertySortChanged;
            _propertyGridHost.Child = _propertyGrid;

            string configuration;
            // The same source that Restore Default reloads from.
            _graph.Server.GetSplicerConfiguration(out configuration);
            ObjectClass obj = new ObjectClass(configuration, "Settings", false);
            _propertyGrid.SelectedObject = obj;
            _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            _propertyGrid.Refresh();
            foreach (var ctrl in _propertyGrid.Controls)
            {
                ToolStrip tstr = ctrl as ToolStrip;
                if (tstr != null)
                {
                    for (int i = 0; i < tstr.Items.Count && i < 2; i++)
                    {
                        tstr.Items[i].Enabled = false;
                    }
                    break;
                }
            }

            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(c_regPath))
            {
                ControlSerializer.LoadForm(this, k, false);
            }
        }

        /// <summary>
        /// Replaces the edited object with a fresh one built from the server's splicer
        /// configuration; nothing is applied until OK.
        /// </summary>
        private void _restoreDefaultButton_Click(object sender, RoutedEventArgs e)
        {
            string configuration;
            _graph.Server.GetSplicerConfiguration(out configuration);
            ObjectClass obj = new ObjectClass(configuration, "Settings", false);
            _propertyGrid.SelectedObject = obj;
            _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            _propertyGrid.Refresh();
        }

        /// <summary>
        /// Restricts sorting to Categorized or NoSort. Setting PropertySort here raises the event
        /// again, but the new value matches neither branch, so it stops after one step; for
        /// example, CategorizedAlphabetical becomes Categorized.
        /// </summary>
        private void _propertyGrid_PropertySortChanged(object sender, System.EventArgs e)
        {
            if (_propertyGrid.PropertySort == System.Windows.Forms.PropertySort.CategorizedAlphabetical)
            {
                _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            }
            else if (_propertyGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
            {
                _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            }
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            ObjectClass obj = _propertyGrid.SelectedObject as ObjectClass;
            // Configuration stays null when the dialog is read-only or the grid does not hold an
            // ObjectClass.
            if (obj != null && !_isReadOnly) _configuration = obj.GetXml();

            // If the splicer rejects the settings, the dialog stays open so the values can be
            // corrected; success, or having no splicer, closes it with DialogResult true.
            if (_splicer != null && obj != null && !_isReadOnly && _splicer.SetConfiguration(_configuration) != HR.S_OK)
            {
                ErrorMessageBox.Show(this, StringResources.ApplyCfgError, _splicer);
                return;
            }

            DialogResult = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Left < 0.0)
            {
                Left = 0.0;
            }

            if (Top < 0.0)
            {
                Top = 0.0;
            }
        }

        /// <summary>
        /// The layout is saved on every close, including Cancel; errors writing the key are
        /// ignored.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(c_regPath))
                {
                    ControlSerializer.SaveForm(this, k, false);
                }
            }
            catch
            {
            }
        }
    }
}
