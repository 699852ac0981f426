/*
 * Shows one encoder component as a selectable node on a graph panel. It copies the component's
 * name, brief info and initialized flag into dependency properties, which UpdateInfo refreshes
 * after construction and after each properties dialog. Context-menu and mouse handlers act on the
 * wrapped component; whenever a component call returns 0, they ask the panel to redraw with
 * UpdateGraph(false). The panel's IsConfiguring flag decides which actions are offered and whether
 * the properties dialog opens read-only. Export and import move the configuration to and from an
 * XML file whose root must be Encoder, with Video and Audio children.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Xml;

namespace DradaTia
{
	/// <summary>
	/// Interaction logic for Encoder.xaml
	/// </summary>
	public partial class Encoder : UserControl, IGraphItem
	{
		/// <summary>
		/// InitializeComponent must run first so the XAML-declared connectors and menu items exist,
		/// and both fields are stored before UpdateInfo because it reads _component.
		/// </summary>
		public Encoder(GraphPanel panel, SLGraphClient.SLGEncoder component)
		{
            this.InitializeComponent();
            _component = component;
            _panel = panel;
			UpdateInfo();

			// The menu is adjusted on each opening, so what it offers follows the panel's
			// configuring state at that moment rather than at construction.
			ContextMenuOpening += this.Encoder_ContextMenuOpening;
		}

		#region Dependency properties

		public static readonly DependencyProperty IsSelectedProperty = 
			DependencyProperty.Register("IsSelected", typeof(bool), typeof(Encoder), new FrameworkPropertyMetadata(false));
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		#endregion

		#region Private data

		private GraphPanel _panel;
		private SLGraphClient.SLGEncoder _component;

		#endregion

		#region IGraphItem implementation

		public SLGraphClient.SLGEncoder Component
		{
			get { return _component; }
		}

		public Connector InputConnector
		{
			get { return this._inputConnector; }
		}

		public Connector OutputConnector
		{
			get { return this._outputConnector; }
		}

		public static readonly DependencyProperty ComponentNameProperty = 
			DependencyProperty.Register("ComponentName", typeof(string), typeof(Encoder), new FrameworkPropertyMetadata(""));
		public string ComponentName
		{
			get { return (string)GetValue(ComponentNameProperty); }
			set { SetValue(ComponentNameProperty, value); }
		}

		public static readonly DependencyProperty ComponentInfoProperty =
			 DependencyProperty.Register("ComponentInfo", typeof(string), typeof(Encoder), new FrameworkPropertyMetadata(""));
		public string ComponentInfo
		{
			get { return (string)GetValue(ComponentInfoProperty); }
			set { SetValue(ComponentInfoProperty, value); }
		}

		/// <summary>
		/// Decides whether Export properties is enabled in the context menu; UpdateInfo copies it
		/// from the component.
		/// </summary>
		public static readonly DependencyProperty IsComponentInitializedProperty =
			DependencyProperty.Register("IsComponentInitialized", typeof(bool), typeof(Encoder), new FrameworkPropertyMetadata(false));
		public bool IsComponentInitialized
		{
			get { return Convert.ToBoolean(GetValue(IsComponentInitializedProperty)); }
			set { SetValue(IsComponentInitializedProperty, value); }
		}

		/// <summary>
		/// Copies the component's display text, brief info and initialized flag into the bound
		/// properties; call it after anything that may change the component, such as the properties
		/// dialog.
		/// </summary>
		public void UpdateInfo()
		{
			ComponentName = _component.ToString();
			ComponentInfo = _component.BriefInfo;
			IsComponentInitialized = _component.IsInitialized;
		}

		/// <summary>
		/// Removes the encoder through its upstream owner. The source of the first input connection
		/// is tried as an InputProgram, then as a TitleEngine, and that component's RemoveEncoder
		/// is called. A non-zero result shows an error naming this component, and zero redraws the
		/// graph. If the parent is neither type, nothing happens.
		/// </summary>
		public void DeleteFromGraph()
		{
			UserControl parentGraphItem = _inputConnector.Connections[0].Source.GraphItem;
			InputProgram inputProgram = parentGraphItem as InputProgram;
			if (inputProgram != null)
			{
				if (inputProgram.Component.RemoveEncoder(_component) != 0)
				{
					ErrorMessageBox.Show(Window.GetWindow(this),
						StringResources.DeleteEncoderError, _component);
				}
				else
				{
					_panel.UpdateGraph(false);
				}

				return;
			}

			TitleEngine titleEngine = parentGraphItem as TitleEngine;
			if (titleEngine != null)
			{
				if (titleEngine.Component.RemoveEncoder(_component) != 0)
				{
					ErrorMessageBox.Show(Window.GetWindow(this),
						StringResources.DeleteEncoderError, _component);
				}
				else
				{
					_panel.UpdateGraph(false);
				}

				return;
			}
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Selects this item on any button press during the tunneling preview phase; leaving
		/// Handled false lets the press keep routing to the controls beneath.
		/// </summary>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);
			_panel.SelectedItem = this;
			e.Handled = false;
		}

		/// <summary>
		/// Opens the encoder dialog modally, read-only unless the panel is configuring, then
		/// refreshes the displayed info because the dialog may have changed the component.
		/// </summary>
		private void _propertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			EncoderWindow form = new EncoderWindow(_component, !_panel.IsConfiguring);
			form.Owner = Window.GetWindow(this);
			form.ShowDialog();
			UpdateInfo();
		}

		private void _exportPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// hr starts as a failure code, so any exception before ExportConfiguration returns
			// still ends in the error message; Cancel returns before that check and shows nothing.
			int hr = unchecked((int)0x80004005); // E_FAIL
			try
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.AddExtension = true;
				saveFileDialog.DefaultExt = "xml";
				saveFileDialog.Filter = StringResources.XmlFilter;
				saveFileDialog.Title = StringResources.SelectFileCap;
				saveFileDialog.InitialDirectory = _panel.GetPropertiesDirectory();
				if (saveFileDialog.ShowDialog(Window.GetWindow(this)) != true)
				{
					// user pressed Cancel
					return;
				}

				// The chosen folder is stored on the panel so the next export or import dialog
				// opens there.
				_panel.SetPropertiesDirectory(System.IO.Path.GetDirectoryName(saveFileDialog.FileName));
				hr = _component.ExportConfiguration(saveFileDialog.FileName);
			}
			catch
			{
			}

			if (hr != 0)
			{
				MessageBox.Show(Window.GetWindow(this),
					StringResources.ExportPropertiesError, StringResources.ErrorCap,
					MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void _importPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// As with export, hr stays a failure unless SetConfiguration runs, so exceptions while
			// loading or parsing the file end in the import error message.
			int hr = unchecked((int)0x80004005); // E_FAIL
			try
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.AddExtension = true;
				openFileDialog.DefaultExt = "xml";
				openFileDialog.Filter = StringResources.XmlFilter;
				openFileDialog.Title = StringResources.SelectFileCap;
				openFileDialog.InitialDirectory = _panel.GetPropertiesDirectory();
				if (openFileDialog.ShowDialog(Window.GetWindow(this)) != true)
				{
					// user pressed Cancel
					return;
				}

				_panel.SetPropertiesDirectory(System.IO.Path.GetDirectoryName(openFileDialog.FileName));
				XmlDocument doc = new XmlDocument();
				// With no resolver, loading the file does not fetch external resources such as
				// referenced DTDs.
				doc.XmlResolver = null;
				doc.Load(openFileDialog.FileName);
				// This early return and the ones below show their own message, or none when the
				// user declines, and skip the generic import error because they leave before the
				// hr check.
				if (doc.DocumentElement.Name != "Encoder")
				{
					MessageBox.Show(Window.GetWindow(this),
						StringResources.NotEncoderCfg, StringResources.ErrorCap,
						MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				// Each of Video and Audio carries a Type attribute resolved by the graph server.
				// Each may also carry a Preset attribute looked up within that type; without
				// Preset the preset stays null.
				XmlNode videoNode = XmlHelper.GetFirtsElementByName(doc.DocumentElement.ChildNodes, "Video");
				SLGraphClient.SLGEncoderType videoType = _component.Graph.Server.GetEncoderTypeById(XmlHelper.GetAttributeByName(videoNode, "Type").Value);
				SLGraphClient.SLGEncoderPreset videoPreset = null;
				XmlAttribute presetXmlAttr = XmlHelper.GetAttributeByName(videoNode, "Preset");
				if (presetXmlAttr != null)
				{
					videoPreset = videoType.GetPresetsById(presetXmlAttr.Value);
				}

				XmlNode audioNode = XmlHelper.GetFirtsElementByName(doc.DocumentElement.ChildNodes, "Audio");
				SLGraphClient.SLGEncoderType audioType = _component.Graph.Server.GetEncoderTypeById(XmlHelper.GetAttributeByName(audioNode, "Type").Value);
				SLGraphClient.SLGEncoderPreset audioPreset = null;
				presetXmlAttr = XmlHelper.GetAttributeByName(audioNode, "Preset");
				if (presetXmlAttr != null)
				{
					audioPreset = audioType.GetPresetsById(presetXmlAttr.Value);
				}

				if (videoType == null || audioType == null)
				{
					MessageBox.Show(Window.GetWindow(this),
						StringResources.EncoderTypeInvalid, StringResources.ErrorCap,
						MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

                // Confirmation is asked only when a stream already has a type and the file's type
                // or preset differs from it; a stream with no current type is set silently.
                // Example: the current video type and preset match the file and the audio type is
                // null, so no prompt appears.
                if (_component.VideoType != null && (_component.VideoType != videoType || _component.VideoPreset != videoPreset) ||
                    _component.AudioType != null && (_component.AudioType != audioType || _component.AudioPreset != audioPreset))
				{
					if (MessageBoxResult.Yes != MessageBox.Show(Window.GetWindow(this),
						StringResources.EncoderTypeDiffers, StringResources.ImportCap,
						MessageBoxButton.YesNo, MessageBoxImage.Question))
					{
						return;
					}
				}

                // Only the children of each stream's Settings element are passed with the types
                // and presets; zero redraws the graph, and any other value falls through to the
                // error message.
                if ((hr = _component.SetConfiguration(videoType, videoPreset, XmlHelper.GetChildsXml(videoNode, "Settings"),
                    audioType, audioPreset, XmlHelper.GetChildsXml(audioNode, "Settings"))) == 0)
				{
					_panel.UpdateGraph(false);
				}
			}
			catch
			{
			}

			if (hr != 0)
			{
				MessageBox.Show(Window.GetWindow(this),
					StringResources.ImportPropertiesError, StringResources.ErrorCap,
					MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Walks upstream along single input connections until it reaches an InputProgram. It stops
		/// at any item with no input connector, or with zero or several connections, and then does
		/// nothing. Example: an encoder fed by a title engine fed by an input program reaches it in
		/// two steps if each has exactly one connection.
		/// </summary>
		private void _addOutputProgramMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Search the input program
			IGraphItem program = this;
			while (program != null && (!(program is InputProgram) &&
				program.InputConnector != null && program.InputConnector.Connections.Count == 1))
			{
				program = program.InputConnector.Connections[0].Source.GraphItem as IGraphItem;
			}
			InputProgram inputProgram = program as InputProgram;
			if (inputProgram == null)
				return;

			// The dialog receives the input program's component, the data type Encoded and the
			// encoder's existing output programs; its chosen device, index, PIDs and names then go
			// to AddOutputProgram2.
			AddOutputProgramWindow form = new AddOutputProgramWindow(_panel, SLGraphClient.eDataType.Encoded, inputProgram.Component, _component.GetOutputProgramsEnumerator());
			form.Owner = Window.GetWindow(this);
			if (form.ShowDialog() != true)
				return;

			SLGraphClient.SLGOutputProgram outProgram;
			if (_component.AddOutputProgram2(form.OutputDevice, form.Index, form.PID, form.PidPCR, form.ProgramName, form.ProgramProvider,
				form.InputPIDs, form.OutputPIDs, out outProgram) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this),
					StringResources.AddOutputProgramError, _component);
			}
			else
			{
				_panel.UpdateGraph(false);
			}
		}

		private void _deleteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			DeleteFromGraph();
		}

		/// <summary>
		/// A zero result with empty XML means there is nothing to show, so an information message
		/// appears. Non-empty XML opens the statistics window, and a non-zero result shows an
		/// error.
		/// </summary>
		private void _statisticsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			string xmlStatistics;
			if (_component.GetStatistics(out xmlStatistics) == 0)
			{
				if (String.IsNullOrEmpty(xmlStatistics))
				{
					MessageBox.Show(Window.GetWindow(this),
						StringResources.NoStatisticsMsg, StringResources.NoStatisticsCap,
						MessageBoxButton.OK);
				}
				else
				{
					StatisticsWindow form = new StatisticsWindow(_component, xmlStatistics);
					form.Owner = Window.GetWindow(this);
					form.ShowDialog();
				}
			}
			else
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.GetStatisticsError, _component);
			}
		}

		/// <summary>
		/// Does the same as the Properties menu item.
		/// </summary>
		private void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			EncoderWindow form = new EncoderWindow(_component, !_panel.IsConfiguring);
			form.Owner = Window.GetWindow(this);
			form.ShowDialog();
			UpdateInfo();
		}

		/// <summary>
		/// Statistics appear only outside configuring mode and are enabled only while the graph is
		/// running. Adding output programs, deleting and import appear only in configuring mode,
		/// while export shows in both modes but is enabled only once the component is initialized.
		/// </summary>
		private void Encoder_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			if (_panel.IsConfiguring)
				_statisticsMenuItem.Visibility = Visibility.Collapsed;
			else
			{
				_statisticsMenuItem.Visibility = Visibility.Visible;
				_statisticsMenuItem.IsEnabled = _component.Graph.State == SLGraphClient.SLGGraphState.Running;
			}

			Visibility visibility = _panel.IsConfiguring ? Visibility.Visible : Visibility.Collapsed;
			_separator1.Visibility = visibility;
			_addOutputProgramMenuItem.Visibility = visibility;
			_separator2.Visibility = visibility;
			_deleteMenuItem.Visibility = visibility;
			_exportPropertiesMenuItem.IsEnabled = IsComponentInitialized;
			_importPropertiesMenuItem.Visibility = visibility;
		}

		#endregion
	}
}
