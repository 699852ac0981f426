/*
 * Graph-panel item that shows one splicer component and offers a context menu for properties,
 * export, import and statistics. It mirrors the component's name, brief info and initialized flag
 * into dependency properties for the XAML to bind. The GraphPanel passed in is shared state:
 * selecting the item sets its SelectedItem, and it stores the last folder used for property files.
 * Its IsConfiguring flag decides which menu entries show and whether the properties dialog is
 * read-only. After any dialog or import that may change the component, UpdateInfo or the panel's
 * UpdateGraph(false) refreshes what is shown.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using Microsoft.Win32;
using SLGraphClient;

namespace SLStreamerLite
{
	/// <summary>
	/// Interaction logic for Splicer.xaml
	/// </summary>
	public partial class Splicer : System.Windows.Controls.UserControl, IGraphItem
	{
		/// <summary>
		/// These are registered as dependency properties so the control's XAML can bind to them.
		/// They hold false or an empty string until UpdateInfo runs in the constructor.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register( "IsSelected", typeof( Boolean ), typeof( Splicer ), new FrameworkPropertyMetadata( false ) );
		public static readonly DependencyProperty ComponentNameProperty = DependencyProperty.Register( "ComponentName", typeof( String ), typeof( Splicer ), new FrameworkPropertyMetadata( String.Empty ) );
		public static readonly DependencyProperty ComponentInfoProperty = DependencyProperty.Register( "ComponentInfo", typeof( String ), typeof( Splicer ), new FrameworkPropertyMetadata( String.Empty ) );
		public static readonly DependencyProperty IsComponentInitializedProperty = DependencyProperty.Register( "IsComponentInitialized", typeof( Boolean ), typeof( Splicer ), new FrameworkPropertyMetadata( false ) );


		/// <summary>
		/// The panel that owns this item, used for selection, mode checks, redraws and the
		/// remembered properties folder.
		/// </summary>
		private GraphPanel		_panel;
		private SLGSplicer		_component;

		public Boolean IsSelected
		{
			get { return (Boolean)GetValue( IsSelectedProperty ); }
			set { SetValue( IsSelectedProperty, value ); }
		}

		public SLGSplicer Component
		{
			get
			{
				return _component;
			}
		}

		public Connector InputConnector
		{
			get 
			{
				return _inputConnector; 
			}
		}

		public Connector OutputConnector
		{
			get
			{
				return _outputConnector;
			}
		}

		public String ComponentName
		{
			get { return (string)GetValue( ComponentNameProperty ); }
			set { SetValue( ComponentNameProperty, value ); }
		}

		public String ComponentInfo
		{
			get { return (string)GetValue( ComponentInfoProperty ); }
			set { SetValue( ComponentInfoProperty, value ); }
		}

		public Boolean IsComponentInitialized
		{
			get { return (Boolean)GetValue( IsComponentInitializedProperty ); }
			set { SetValue( IsComponentInitializedProperty, value ); }
		}


		/// <summary>
		/// UpdateInfo reads the component's members right away, so component must not be null.
		/// </summary>
		public Splicer( GraphPanel panel, SLGSplicer component )
		{
			InitializeComponent();
			_component = component;
			_panel = panel;
			UpdateInfo();

			ContextMenuOpening += Splicer_ContextMenuOpening;
		}

		/// <summary>
		/// Copies the component's current state into the bound properties; call it after anything
		/// that may have changed the component.
		/// </summary>
		public void UpdateInfo()
		{
			ComponentName       = _component.ToString();
			ComponentInfo       = _component.BriefInfo;
			IsComponentInitialized = _component.IsInitialized;
		}

		/// <summary>
		/// Removal goes through the owning input program. The source of the first connection on the
		/// input connector must be an InputProgram, otherwise nothing happens. The connector needs
		/// at least one connection, or the indexing throws. On success the whole graph is redrawn;
		/// on failure an error box names this splicer.
		/// </summary>
		public void DeleteFromGraph()
		{
			var inputProgram = _inputConnector.Connections[0].Source.GraphItem as InputProgram;
			if (inputProgram != null)
			{
			    if( inputProgram.Component.RemoveSplicer( _component ) != SLG.SLG_OK )
			    {
			        ErrorMessageBox.Show( Window.GetWindow( this ), StringResources.DeleteSplicerError, _component );
			    }
			    else
			    {
			        _panel.UpdateGraph(false);
			    }
			}
		}

        /// <summary>
        /// Runs in the tunneling phase, so a press anywhere on the item, including its child
        /// elements, selects it first. Handled stays false so the children and later handlers still
        /// see the click.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            _panel.SelectedItem = this;
            e.Handled = false;
        }

        /// <summary>
        /// Opens the properties dialog modally, read-only unless the panel is in configuring mode.
        /// ShowDialog blocks, so UpdateInfo picks up whatever the dialog applied.
        /// </summary>
        private void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
                new SplicerWindow( _component, !_panel.IsConfiguring ) { Owner = Window.GetWindow( this ) }.ShowDialog();
                UpdateInfo();
        }

        /// <summary>
        /// Same as a double click on the item.
        /// </summary>
        private void _propertiesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new SplicerWindow( _component, !_panel.IsConfiguring ) { Owner = Window.GetWindow( this ) }.ShowDialog();
            UpdateInfo();
        }

        /// <summary>
        /// ret starts as a failure, so an exception swallowed by the catch still ends in the error
        /// box. Cancelling the file dialog returns early and shows nothing. The chosen folder is
        /// remembered on the panel before the export runs, even if the export then fails.
        /// </summary>
        private void _exportPropertiesMenuItem_Click( object sender, RoutedEventArgs e )
        {
            Int32 ret = SLG.SLG_E_FAIL;
            try
            {
                SaveFileDialog dlg      = new SaveFileDialog();
                dlg.AddExtension        = true;
                dlg.DefaultExt          = "xml";
                dlg.Filter              = StringResources.XmlFilter;
                dlg.Title               = StringResources.SelectFileCap;
                dlg.InitialDirectory    = _panel.GetPropertiesDirectory();
                if( dlg.ShowDialog( Window.GetWindow( this ) ) != true )
                    return;
                _panel.SetPropertiesDirectory( Path.GetDirectoryName( dlg.FileName ) );
                               
                ret = _component.ExportConfiguration( dlg.FileName );
            }
            catch {}

            if (ret != SLG.SLG_OK)
            {
                MessageBox.Show( Window.GetWindow( this ), StringResources.ExportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Hand );
            }
        }

        private void _importPropertiesMenuItem_Click( object sender, RoutedEventArgs e )
        {
            Int32 ret = SLG.SLG_E_FAIL;
            try
            {
                OpenFileDialog dlg      = new OpenFileDialog();
                dlg.AddExtension        = true;
                dlg.DefaultExt          = "xml";
                dlg.Filter              = StringResources.XmlFilter;
                dlg.Title               = StringResources.SelectFileCap;
                dlg.InitialDirectory	= _panel.GetPropertiesDirectory();
                if( dlg.ShowDialog( Window.GetWindow( this ) ) != true )
                    return;
                _panel.SetPropertiesDirectory( Path.GetDirectoryName( dlg.FileName ) );

                XmlDocument xml = new XmlDocument();
                // A null resolver stops the loader from fetching external DTDs or entities named
                // in the file.
                xml.XmlResolver = null;
                xml.Load( dlg.FileName );
                // Only files whose root element is Splicer are accepted. A wrong root shows its
                // own message and returns before the generic error box.
                if( xml.DocumentElement.Name != "Splicer" )
                {
                    MessageBox.Show( Window.GetWindow( this ), StringResources.NotSplicerCfg, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Hand );
                    return;
                }

                // Only the XML of the Settings children is passed to the component, and the graph
                // is redrawn only when the component accepts it.
                ret = _component.SetConfiguration( XmlHelper.GetChildsXml( xml.DocumentElement, "Settings" ) );

                if( ret == SLG.SLG_OK )
                    _panel.UpdateGraph( false );
            }
            catch {}

            if (ret != SLG.SLG_OK)
            {
                MessageBox.Show( Window.GetWindow( this ), StringResources.ImportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Hand );
            }        
        }

        /// <summary>
        /// A successful call with no text means there is nothing to show, which gets a notice
        /// rather than an empty window. A failing call gets an error box naming the splicer.
        /// </summary>
        private void _statisticsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            String statistics;
            Int32 ret = _component.GetStatistics( out statistics );
            if( ret == SLG.SLG_OK )
            {
                if( String.IsNullOrEmpty( statistics ) )
                    MessageBox.Show( Window.GetWindow( this ), StringResources.NoStatisticsMsg, StringResources.NoStatisticsCap, MessageBoxButton.OK );
                else
                    new StatisticsWindow( _component, statistics ) {Owner = Window.GetWindow( this ) }.ShowDialog();
            }
            else
                ErrorMessageBox.Show( Window.GetWindow( this ), StringResources.GetStatisticsError, _component );
        }

        /// <summary>
        /// Rebuilt on every opening so the menu follows the current mode. Statistics are hidden
        /// while configuring and otherwise enabled only while the graph is operating. Import shows
        /// only while configuring, and export needs an initialized component.
        /// </summary>
        private void Splicer_ContextMenuOpening( object sender, ContextMenuEventArgs e )
        {
            if( _panel.IsConfiguring )
                _statisticsMenuItem.Visibility = System.Windows.Visibility.Collapsed;
            else
            {
                _statisticsMenuItem.Visibility = System.Windows.Visibility.Visible;
                _statisticsMenuItem.IsEnabled = ( _component.Graph.State == SLGGraphState.SLG_GS_OPERATING );
            }
            System.Windows.Visibility propertiesVisibility = _panel.IsConfiguring ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            _exportPropertiesMenuItem.IsEnabled     = IsComponentInitialized;
            _importPropertiesMenuItem.Visibility    = propertiesVisibility;
        }
    }
}
