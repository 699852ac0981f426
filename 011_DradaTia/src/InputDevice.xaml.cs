using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using SLGraphClient;
using System.Xml;
using Microsoft.Win32;

namespace DradaTia
{
	/// <summary>
	/// GraphPanel devices.
	/// </summary>
	public partial class InputDevice : UserControl, IGraphItem
	{
		/// <summary>
		/// <see cref="IsSelected"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
			"IsSelected",
			typeof(bool),
			typeof(InputDevice),
			new FrameworkPropertyMetadata(false));
		/// <summary>
		/// <see cref="ComponentName"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ComponentNameProperty = DependencyProperty.Register(
			"ComponentName",
			typeof(string),
			typeof(InputDevice),
			new FrameworkPropertyMetadata(""));
		/// <summary>
		/// <see cref="ComponentInfo"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ComponentInfoProperty = DependencyProperty.Register(
			"ComponentInfo",
			typeof(string),
			typeof(InputDevice),
			new FrameworkPropertyMetadata(""));
		/// <summary>
		/// <see cref="IsComponentInitialized"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsComponentInitializedProperty = DependencyProperty.Register(
			"IsComponentInitialized",
			typeof(bool),
			typeof(InputDevice),
			new FrameworkPropertyMetadata(false));

		private GraphPanel _panel;
		private SLGInputDevice _component;

		/// <summary>
		/// Initializes new instance of the <see cref="InputDevice"/> UserControl with specified properties.
		/// </summary>
		/// <param name="panel">The panel the user control is placed on.</param>
		/// <param name="component">SLStreamer input device.</param>
		public InputDevice(GraphPanel panel, SLGInputDevice component)
		{
			// InitializeComponent must run before UpdateInfo and UpdateClocks, which write to the
			// bound properties and to _clocksImage; both also read _component, so the fields are
			// set first.
			InitializeComponent();
			_panel = panel;
			_component = component;

			UpdateInfo();
			UpdateClocks();

			// The menu is adjusted on every opening, so it always matches the panel's current
			// configuring or running mode.
			ContextMenuOpening += new ContextMenuEventHandler(InputDevice_ContextMenuOpening);
		}
		/// <summary>
		/// Gets or sets the value, which indicates whether this item is selected in the Diagram Editor panel.
		/// </summary>
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}
		/// <summary>
		/// Gets the SLStreamer component associated with this Toolbox item.
		/// </summary>
		public SLGInputDevice Component
		{
			get { return _component; }
		}
		/// <summary>
		/// Gets the Item Input connector located on top of Graph Panel Item, if it exists.
		/// </summary>
		public Connector InputConnector
		{
			get
			{
				// An input device only feeds the graph, so it has no input connector, only the
				// output one at the bottom.
				return null;
			}
		}
		/// <summary>
		/// Gets the Item Output connector located on bottom of Graph Panel Item, if it exists.
		/// </summary>
		public Connector OutputConnector
		{
			get
			{
				return _outputConnector;
			}
		}
		/// <summary>
		/// Gets or sets the name of the device.
		/// </summary>
		public string ComponentName
		{
			get { return (string)GetValue(ComponentNameProperty); }
			set { SetValue(ComponentNameProperty, value); }
		}
		/// <summary>
		/// Gets or sets the description of the device.
		/// </summary>
		public string ComponentInfo
		{
			get { return (string)GetValue(ComponentInfoProperty); }
			set { SetValue(ComponentInfoProperty, value); }
		}
		/// <summary>
		/// Gets or sets the value, which indicates whether device is initialized.
		/// </summary>
		public bool IsComponentInitialized
		{
			get { return (bool)GetValue(IsComponentInitializedProperty); }
			set { SetValue(IsComponentInitializedProperty, value); }
		}
		/// <summary>
		/// Updates information about the device, which is displayed on UserControl.
		/// </summary>
		public void UpdateInfo()
		{
			// update UI
			ComponentName = _component.ToString();
			ComponentInfo = _component.BriefInfo;
			IsComponentInitialized = _component.IsInitialized;
		}
		/// <summary>
		/// Updates clocks indicator of the device.
		/// </summary>
		public void UpdateClocks()
		{
			// update UI
			_clocksImage.Visibility = (_component.HasClocks) ? Visibility.Visible : Visibility.Hidden;

			// update UI
			ComponentName = _component.ToString();
			ComponentInfo = _component.BriefInfo;
			IsComponentInitialized = _component.IsInitialized;
		}
		/// <summary>
		/// Deletes the device from the SLStreamer graph.
		/// </summary>
		public void DeleteFromGraph()
		{
			// The graph is redrawn only when removal succeeds; on failure the panel is left as it
			// is.
			if (_panel.Graph.RemoveInputDevice(_component) != (int)HR.S_OK)
			{
				ErrorMessageBox.Show(
					Window.GetWindow(this),
					StringResources.DeleteInputDeviceError,
					_component);
			}
			else
				_panel.UpdateGraph(false);
		}

		/// <summary>
		/// This runs on the tunneling pass, so the item becomes selected before any child such as
		/// the connector sees the press. Handled stays false so the press still reaches the
		/// children and the double-click handler.
		/// </summary>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			// base
			base.OnPreviewMouseDown(e);
			
			// select this one
			_panel.SelectedItem = this;
			
			// do not handle
			e.Handled = false;
		}
		private void _addProgramMenuItem_Click(object sender, RoutedEventArgs e)
		{
			AddInputProgramWindow window = new AddInputProgramWindow(_component);
			window.Owner = window.Owner = Window.GetWindow(this);
			// ShowDialog returns a nullable bool, so a closed or cancelled dialog does not refresh
			// the graph.
			if (true == window.ShowDialog())
			{
				// update ui
				_panel.UpdateGraph(false);
			}
		}
		private void _propertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The dialog is read-only unless the panel is configuring. The graph is refreshed
			// after any close, because the dialog may have applied changes.
			InputDeviceWindow window = new InputDeviceWindow(_component, !_panel.IsConfiguring);
			window.Owner = Window.GetWindow(this);
			window.ShowDialog();

			// update ui
			_panel.UpdateGraph(false);
		}
		private void _exportPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Status starts as E_FAIL, so any exception swallowed by the empty catch still ends in
			// the error message.
			int status = (int)HR.E_FAIL;
			try
			{
				// select file
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.AddExtension = true;
				dialog.DefaultExt = "xml";
				dialog.Filter = StringResources.XmlFilter;
				dialog.Title = StringResources.SelectFileCap;
				dialog.InitialDirectory = _panel.GetPropertiesDirectory();
				// Cancelling returns before the status check, so no error is shown.
				if(true != dialog.ShowDialog(Window.GetWindow(this))) return;

				// set directory
				_panel.SetPropertiesDirectory(System.IO.Path.GetDirectoryName(dialog.FileName));

				// save configuraiton
				status = _component.ExportConfiguration(dialog.FileName);
			}
			catch { }

			// check status
			if (status != (int)HR.S_OK)
			{
				System.Windows.MessageBox.Show(
					Window.GetWindow(this),
					StringResources.ExportPropertiesError,
					StringResources.ErrorCap,
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
		}
		private void _importPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			int status = (int)HR.E_FAIL;
			try
			{
				// select file
				OpenFileDialog dialog = new OpenFileDialog();
				dialog.AddExtension = true;
				dialog.DefaultExt = "xml";
				dialog.Filter = StringResources.XmlFilter;
				dialog.Title = StringResources.SelectFileCap;
				dialog.InitialDirectory = _panel.GetPropertiesDirectory();
				if (true != dialog.ShowDialog(Window.GetWindow(this))) return;

				// set directory
				_panel.SetPropertiesDirectory(System.IO.Path.GetDirectoryName(dialog.FileName));

				// parse configuration
				XmlDocument document = new XmlDocument();
				// With no resolver, loading does not fetch external DTDs or entities named in the
				// file.
				document.XmlResolver = null;
				document.Load(dialog.FileName);

				// check document root
				if (document.DocumentElement.Name != "InputDevice" )
				{
					// Returning from inside the try skips the final status check, so this is the
					// only message shown.
					System.Windows.MessageBox.Show(
						Window.GetWindow(this),
						StringResources.NotInputDeviceCfg,
						StringResources.ErrorCap,
						MessageBoxButton.OK,
						MessageBoxImage.Error);
					// do not apply and leave
					return;
				}

				// get device type & filter name
				string filterName = XmlHelper.GetAttributeByName(document.DocumentElement, "FilterName").Value;
				string deviceType = XmlHelper.GetAttributeByName(document.DocumentElement, "TypeDevice").Value;

				// find device type
				IEnumerator<SLGDeviceType> enumerator = _component.Graph.Server.GetInputDevicesEnumenator();
				enumerator.Reset();
				SLGDeviceType typeOfDevice = null;
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.FilterName == filterName &&
						enumerator.Current.DeviceType == deviceType)
					{
						typeOfDevice = enumerator.Current;
						break;
					}
				}
				
				// check type
				if (typeOfDevice == null)
				{
					System.Windows.MessageBox.Show(
						Window.GetWindow(this),
						StringResources.DeviceTypeInvalid,
						StringResources.ErrorCap,
						MessageBoxButton.OK,
						MessageBoxImage.Error);
					// do not apply and leave
					return;
				}
				// check current type
				if (_component.DeviceType != null)
				{
					// check that new type is same type
					if (typeOfDevice.DeviceType != _component.DeviceType.DeviceType)
					{
						System.Windows.MessageBox.Show(
							Window.GetWindow(this),
							StringResources.DeviceTypeDiffers,
							StringResources.ErrorCap,
							MessageBoxButton.OK,
							MessageBoxImage.Error);
						// do not apply and leave
						return;
					}
					// check that new filter name
					if (_component.DeviceType != typeOfDevice)
					{
						// confirmation
						if (System.Windows.MessageBoxResult.Yes != System.Windows.MessageBox.Show(
							Window.GetWindow(this),
							StringResources.FilterNameDiffers,
							StringResources.ImportCap,
							MessageBoxButton.YesNo,
							MessageBoxImage.Question))
						return;
					}
				}
				// Only the children of the root are passed as configuration. Status is taken from
				// SetConfiguration alone, so a later parse failure still counts as a successful
				// import.
				if ((status = _component.SetConfiguration(null, typeOfDevice, document.DocumentElement.InnerXml)) == (int)HR.S_OK)
				{
					// parse program
					if (_component.Graph.ParseProgram() != (int)HR.S_OK)
					{
						// The parse error is reported, but the import is not rolled back.
						ErrorMessageBox.Show(Window.GetWindow(this), StringResources.ParseError, _component.Graph);
						// kind of does not really matter
					}

					// update GUI
					_panel.UpdateGraph(false);
				}
			}
			catch { }
			
			// check status
			if (status != (int)HR.S_OK)
			{
				System.Windows.MessageBox.Show(
					Window.GetWindow(this),
					StringResources.ImportPropertiesError,
					StringResources.ErrorCap,
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
		}
		private void _deleteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			DeleteFromGraph();
		}
		private void _statisticsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// get statistics
			string stats;
			// The statistics item is enabled only while the graph is running. An empty result
			// shows a notice instead of an empty window.
			int status = _component.GetStatistics(out stats);
			if (status == (int)HR.S_OK)
			{
				if(string.IsNullOrEmpty(stats))
				{
					MessageBox.Show(
						Window.GetWindow(this),
						StringResources.NoStatisticsMsg,
						StringResources.NoStatisticsCap,
						MessageBoxButton.OK);
				}
				else
				{
					new StatisticsWindow(_component, stats)
					{
						Owner = Window.GetWindow(this)
					}.ShowDialog();
				}
			}
			else
			{
				ErrorMessageBox.Show(
					Window.GetWindow(this),
					StringResources.GetStatisticsError,
					_component);
			}
		}
		/// <summary>
		/// The panel indicators are refreshed whether or not SetClocks succeeds.
		/// </summary>
		private void _setClocksMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// set device device clock to host clock
			if (_component.SetClocks() != (int)HR.S_OK)
			{
				ErrorMessageBox.Show(
					Window.GetWindow(this),
					StringResources.SetClocksError,
					_component);
			}

			// update clocks indicator
			_panel.UpdateClocks();
		}
		/// <summary>
		/// Double-clicking opens the same dialog as the Properties menu item.
		/// </summary>
		private void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			InputDeviceWindow window = new InputDeviceWindow(_component, !_panel.IsConfiguring);
			window.Owner = Window.GetWindow(this);
			window.ShowDialog();

			// update ui
			_panel.UpdateGraph(false);
		}
		/// <summary>
		/// In configuring mode Statistics is hidden and the editing items are shown; in running
		/// mode it is the other way round. Properties is always available.
		/// </summary>
		private void InputDevice_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// menu
			if (_panel.IsConfiguring)
			{
				_statisticsMenuItem.Visibility = Visibility.Collapsed;
			}
			else
			{
				_statisticsMenuItem.Visibility = Visibility.Visible;
				_statisticsMenuItem.IsEnabled = _component.Graph.State == SLGGraphState.Running;
			}

			// configuration
			Visibility configVisibility = _panel.IsConfiguring ? Visibility.Visible : Visibility.Collapsed;
			_separator1.Visibility = configVisibility;
			_addProgramMenuItem.Visibility = configVisibility;
			_deleteMenuItem.Visibility = configVisibility;
			_setClocksMenuItem.Visibility = configVisibility;
			// Export stays visible in both modes but needs an initialized device. The flag holds
			// the value from the last UpdateInfo or UpdateClocks call.
			_exportPropertiesMenuItem.IsEnabled = this.IsComponentInitialized;
			_importPropertiesMenuItem.Visibility = configVisibility;
		}
	}
}
