/*
 * Shows a component's statistics XML in a categorized PropertyGrid and, while the update box is
 * checked, refetches it every second. The first snapshot comes from the caller; later ones come
 * from the component's GetStatistics on each timer tick. Layout is restored from and saved to a
 * per-user registry key, and closing stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using SLGraphClient;
using SLStreamerLite.PropertyGrid;
using System.ComponentModel;

namespace SLStreamerLite
{
	/// <summary>
	/// Interaction logic for StatisticsWindow.xaml
	/// </summary>
	public partial class StatisticsWindow : Window
	{
		private System.Windows.Forms.PropertyGrid _propertyGrid;
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread that created it, so the tick handler can touch
        /// the grid directly.
        /// </summary>
        private DispatcherTimer     _timer = new DispatcherTimer();
        private ISLGComponent       _component;

		public StatisticsWindow( ISLGComponent component, String statistics )
		{
            InitializeComponent();
            _component = component;

			_propertyGrid = new System.Windows.Forms.PropertyGrid();
			_propertyGrid.PropertySortChanged +=new EventHandler(_propertyGrid_PropertySortChanged);
			_propertyGridHost.Child = _propertyGrid;
			
			ObjectClass objectClass = new ObjectClass( statistics, "Statistics", false );

			_propertyGrid.SelectedObject = objectClass;
            _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			_propertyGrid.Refresh();

            // Same toolbar handling as in the splicer dialog: at most the first two items of the
            // first ToolStrip are disabled.
            foreach( Control control in _propertyGrid.Controls )
            {
                ToolStrip toolStrip = control as ToolStrip;
                if( toolStrip != null )
                {
                    for( int i = 0; i < 2 && i < toolStrip.Items.Count; i++ )
                        toolStrip.Items[i].Enabled = false;
                    break;
                }
            }

            try
            {
                using( RegistryKey regKey = Registry.CurrentUser.OpenSubKey( @"Software\PrivaDor-VALDANIX\SLStreamerLite\StatisticsWindow" ) )
                {
                    ControlSerializer.LoadForm( this, regKey, false );
                }
            }
            catch {}

            // Started only after the first snapshot and the saved layout are in place; it keeps
            // firing until Window_Closing stops it.
            _timer.Interval = TimeSpan.FromSeconds( 1 );
            _timer.Tick += new EventHandler( _timer_Tick );
            _timer.Start();
		}

        /// <summary>
        /// Stopping the timer first means no further tick polls the component once the window is
        /// closing.
        /// </summary>
        private void Window_Closing( object sender, CancelEventArgs e )
        {
            _timer.Stop();
            try
            {
                using( RegistryKey regKey = Registry.CurrentUser.CreateSubKey( @"Software\PrivaDor-VALDANIX\SLStreamerLite\StatisticsWindow" ) )
                {
                    ControlSerializer.SaveForm( this, regKey, false );
                }
            }
            catch {}
        }


		/// <summary>
		/// Same sort mapping as in the splicer dialog: alphabetical modes are turned back into
		/// Categorized or NoSort.
		/// </summary>
		private void _propertyGrid_PropertySortChanged( object sender, EventArgs e )
		{
			if( _propertyGrid.PropertySort == System.Windows.Forms.PropertySort.CategorizedAlphabetical )
			{
				_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
				return;
			}
			else if( _propertyGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical )
			{
				_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
				return;
			}
		}

        /// <summary>
        /// Each tick builds a new grid object, so the sort is reset to Categorized and the view is
        /// rebuilt. A failed fetch leaves the last snapshot on screen, and an unchecked box skips
        /// fetching altogether.
        /// </summary>
        private void _timer_Tick( object sender, EventArgs e )
        {
            if( _updateCheckBox.IsChecked == true )
            {
                String statistics;
                if( _component.GetStatistics( out statistics ) == SLG.SLG_OK )
                {
				    ObjectClass objectClass = new ObjectClass( statistics, "Statistics", false );

				    _propertyGrid.SelectedObject = objectClass;
                    _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
				    _propertyGrid.Refresh();
                }
            }
        }
		/// <summary>
		/// Moves a window saved at a negative position back to 0 on that axis.
		/// </summary>
		private void Window_Loaded( object sender, RoutedEventArgs e )
		{
			if( Left < 0 )
				Left = 0;
			if( Top < 0 )
				Top = 0;
		}
	}
}
