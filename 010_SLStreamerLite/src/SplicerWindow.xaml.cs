/*
 * Properties dialog that shows a splicer configuration XML as a categorized WinForms PropertyGrid
 * hosted in WPF. It serves either an existing splicer or, given only a graph, the server's default
 * splicer configuration. OK turns the edited grid back into XML. In the splicer case the XML is
 * applied to the splicer at once; in the graph case the caller reads it from Configuration. Window
 * layout is loaded from and saved to a per-user registry key.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Forms;
using SLGraphClient;
using SLStreamerLite.PropertyGrid;

namespace SLStreamerLite
{
	/// <summary>
	/// Interaction logic for SplicerWindow.xaml
	/// </summary>
	public partial class SplicerWindow : Window
	{
        /// <summary>
        /// Per-user registry key that holds this window's saved layout; both constructors read it
        /// and closing writes it.
        /// </summary>
        const String c_regPath = @"Software\PrivaDor-VALDANIX\DradaTia\SplicerWindow";


		private SLGGraph            _graph;
		private SLGSplicer          _splicer;
		private System.Windows.Forms.PropertyGrid _propertyGrid;
		private bool                _isReadOnly;
		private String              _configuration;

		public String Configuration
		{
			get { return _configuration; }
		}

        
		/// <summary>
		/// isReadOnly hides the restore, OK and cancel buttons, leaving a viewer. The splicer's own
		/// current configuration fills the grid.
		/// </summary>
		public SplicerWindow( SLGSplicer splicer, bool isReadOnly )
		{
			InitializeComponent();
			_splicer = splicer;
			_graph = _splicer.Graph;
			_isReadOnly = isReadOnly;

			_propertyGrid = new System.Windows.Forms.PropertyGrid();
			_propertyGrid.PropertySortChanged +=new EventHandler(_propertyGrid_PropertySortChanged);
			_propertyGridHost.Child = _propertyGrid;
			
			String configuration;
			splicer.GetConfiguration( out configuration );
			ObjectClass objectClass = new ObjectClass( configuration, "Settings", false );

			_propertyGrid.SelectedObject = objectClass;
            _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			_propertyGrid.Refresh();

            // Disables at most the first two items of the grid's built-in toolbar, stopping at the
            // first ToolStrip found.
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

			if( isReadOnly )
			{
				_restoreDefaultButton.Visibility = Visibility.Collapsed;
				_okButton.Visibility = Visibility.Collapsed;
				_cancelButton.Visibility = Visibility.Collapsed;
			}
            // Any exception while reading the saved layout is ignored, leaving the layout from
            // XAML.
            try
            {
                using( RegistryKey regKey = Registry.CurrentUser.OpenSubKey( c_regPath ) )
                {
                    ControlSerializer.LoadForm( this, regKey, false );
                }
            }
            catch {}
		}


        /// <summary>
        /// Graph mode: no splicer is set, so OK only records the edited XML in Configuration. The
        /// layout load here has no catch, so an exception from it reaches the caller.
        /// </summary>
        public SplicerWindow(SLGGraph graph)
        {
            InitializeComponent();
            _graph = graph;
            _isReadOnly = false;

            _propertyGrid = new System.Windows.Forms.PropertyGrid();
            _propertyGrid.PropertySortChanged +=new EventHandler(_propertyGrid_PropertySortChanged);
            _propertyGridHost.Child = _propertyGrid;
            
            String configuration;
            _graph.Server.GetSplicerConfiguration( out configuration );
            ObjectClass objectClass = new ObjectClass(configuration, "Settings", false);

            _propertyGrid.SelectedObject = objectClass;
            _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            _propertyGrid.Refresh();

            foreach (Control control in _propertyGrid.Controls)
            {
                ToolStrip toolStrip = control as ToolStrip;
                if (toolStrip != null)
                {
                    for (int i = 0; i < 2 && i < toolStrip.Items.Count; i++)
                        toolStrip.Items[i].Enabled = false;
                    break;
                }
            }

            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(c_regPath))
            {
                ControlSerializer.LoadForm( this, regKey, false );
            }
        }

		/// <summary>
		/// Replaces the grid with the server's default splicer configuration; nothing is applied
		/// until OK.
		/// </summary>
		private void _restoreDefaultButton_Click( object sender, RoutedEventArgs e )
		{
			String configuration;
			_graph.Server.GetSplicerConfiguration( out configuration );
			ObjectClass objectClass = new ObjectClass( configuration, "Settings", false );

			_propertyGrid.SelectedObject = objectClass;
            _propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			_propertyGrid.Refresh();
		}

		/// <summary>
		/// Keeps the grid out of alphabetical sorting: CategorizedAlphabetical becomes Categorized,
		/// and Alphabetical becomes NoSort. Setting the property raises this event again, but the
		/// new value matches neither branch, so it stops there.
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
		/// When read-only, _configuration is left as it was and the dialog still closes with
		/// DialogResult true. If the splicer rejects the XML, an error is shown and the dialog
		/// stays open for another try.
		/// </summary>
		private void _okButton_Click( object sender, RoutedEventArgs e )
		{
			ObjectClass config = _propertyGrid.SelectedObject as ObjectClass;
            if( config != null && !_isReadOnly )
    			_configuration = config.GetXml();

			if( ( _splicer != null ) && ( config != null ) && !_isReadOnly )
			{
				if( _splicer.SetConfiguration( _configuration ) != SLG.SLG_OK )
				{
					ErrorMessageBox.Show( this, StringResources.ApplyCfgError, _splicer );
					return;
				}
			}

			DialogResult = true;
			Close();
		}

		private void Window_Loaded( object sender, RoutedEventArgs e )
		{
			if( Left < 0 )
				Left = 0;
			if( Top < 0 )
				Top = 0;
		}

        /// <summary>
        /// CreateSubKey opens or creates the key, so the layout is saved even when no key exists
        /// yet; errors are ignored.
        /// </summary>
        private void Window_Closing( object sender, CancelEventArgs e )
        {
            try
            {
                using( RegistryKey regKey = Registry.CurrentUser.CreateSubKey( c_regPath ) )
                {
                    ControlSerializer.SaveForm( this, regKey, false );
                }
            }
            catch {}
        }
    }
}
