/*
 * Displays a component's statistics text in a hosted PropertyGrid as an ObjectClass built from the
 * "Statistics" content, and rebuilds it once a second while the update box is checked. The
 * DispatcherTimer started in the constructor ticks on the UI thread, so the tick handler can
 * replace the grid object directly. Window_Closing stops the timer and saves the window layout to
 * a per-user registry key, which the constructor reads back.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using SLGraphClient;
using DradaTia.PropertyGrid;
using Microsoft.Win32;

namespace DradaTia
{
    public partial class StatisticsWindow : Window
    {
        /// <summary>
        /// Created along with the window and stopped only in Window_Closing.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        private System.Windows.Forms.PropertyGrid _propertyGrid;
        /// <summary>
        /// Kept so each tick can query the component for fresh statistics.
        /// </summary>
        private ISLGComponent _component;

        public StatisticsWindow(ISLGComponent component, string statistics)
        {
            InitializeComponent();
            _component = component;

            _propertyGrid = new System.Windows.Forms.PropertyGrid();
            _propertyGrid.PropertySortChanged += _propertyGrid_PropertySortChanged;
            _propertyGridHost.Child = _propertyGrid;

            ObjectClass obj = new ObjectClass(statistics, "Statistics", false);
            _propertyGrid.SelectedObject = obj;
            _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            _propertyGrid.Refresh();
            // Disables at most the first two items of the grid's toolbar, the standard sort
            // buttons, so the Categorized sort set above stays in place.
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

            try
            {
                using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\DradaTia\StatisticsWindow"))
                {
                    ControlSerializer.LoadForm(this, k, false);
                }
            }
            catch
            {
            }

            _timer.Interval = System.TimeSpan.FromSeconds(1);
            _timer.Tick += _timer_Tick;
            _timer.Start();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _timer.Stop();

            try
            {
                using (RegistryKey k = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\DradaTia\StatisticsWindow"))
                {
                    ControlSerializer.SaveForm(this, k, false);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Restricts sorting to Categorized or NoSort. The reassignment re-raises the event once,
        /// then matches neither branch and stops.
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

        private void _timer_Tick(object sender, System.EventArgs e)
        {
            // While the box is unchecked, ticks still fire but do nothing, so the display stays
            // frozen on the last values.
            if (_updateCheckBox.IsChecked != true) { return; }

            string statistics;
            // A failed query leaves the previous values on screen; on success the grid object is
            // rebuilt from scratch and set back to Categorized.
            if (_component.GetStatistics(out statistics) == HR.S_OK)
            {
                ObjectClass obj = new ObjectClass(statistics, "Statistics", false);
                _propertyGrid.SelectedObject = obj;
                _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
                _propertyGrid.Refresh();
            }
        }

        /// <summary>
        /// Negative Left or Top values are clamped to zero so a restored position cannot place the
        /// window's corner off the top or left of the screen.
        /// </summary>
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
    }
}
