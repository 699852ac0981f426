/*
 * A graph-panel control for one SLGTitleEngine component, showing its name, brief info and
 * initialized state through dependency properties that UpdateInfo refreshes from the component. A
 * mouse-down selects it on the owning GraphPanel. A double-click or the Properties menu opens
 * TitleEngineWindow, read-only unless the panel is configuring, and refreshes the info afterwards.
 * Menu handlers export or import the XML configuration, add an encoder through three dialogs in
 * sequence, add an output program under the upstream InputProgram, show statistics, or delete the
 * engine. Import, add and delete call _panel.UpdateGraph(false) after the library call succeeds.
 * While the panel is configuring, the context menu shows the editing items.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Xml;
using System.IO;

namespace DradaTia
{
	using SLGraphClient;

	/// <summary>
	/// Логика взаимодействия для TitleEngine.xaml
	/// </summary>
	public partial class TitleEngine : UserControl, IGraphItem
	{
		/// <summary>
		/// All four dependency properties are set only by UpdateInfo or their wrappers; IsSelected
		/// defaults to false and the strings to empty.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected",
			typeof(Boolean), typeof(TitleEngine), new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ComponentNameProperty = DependencyProperty.Register("ComponentName",
			typeof(String), typeof(TitleEngine), new FrameworkPropertyMetadata(""));

		public static readonly DependencyProperty ComponentInfoProperty = DependencyProperty.Register("ComponentInfo",
			typeof(String), typeof(TitleEngine), new FrameworkPropertyMetadata(""));

		public static readonly DependencyProperty IsComponentInitializedProperty = DependencyProperty.Register("IsComponentInitialized",
			typeof(Boolean), typeof(TitleEngine), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// The owning panel, used for selection, configuring mode, the remembered properties
		/// directory and graph refreshes.
		/// </summary>
		GraphPanel _panel;
		SLGTitleEngine _component;

		//--------------------------------------------------
		public TitleEngine(GraphPanel panel, SLGTitleEngine component)
		{
			InitializeComponent();

			_component = component;
			_panel = panel;
			UpdateInfo();

			// The menu is adjusted each time it opens, so it always matches the panel's current
			// mode and the component's state.
			ContextMenuOpening += TitleEngine_ContextMenuOpening;
		}

		//--------------------------------------------------
		public bool IsSelected
		{
			get
			{
				return (bool)GetValue(IsSelectedProperty);
			}

			set
			{
				SetValue(IsSelectedProperty, value);
			}
		}

		//--------------------------------------------------
		public SLGTitleEngine Component
		{
			get
			{
				return _component;
			}
		}

		//--------------------------------------------------
		public Connector InputConnector
		{
			get
			{
				return _inputConnector;
			}
		}

		//--------------------------------------------------
		public Connector OutputConnector
		{
			get
			{
				return _outputConnector;
			}
		}

		//--------------------------------------------------
		public String ComponentName
		{
			get
			{
				return (String)GetValue(ComponentNameProperty);
			}

			set
			{
				SetValue(ComponentNameProperty, value);
			}
		}

		//--------------------------------------------------
		public String ComponentInfo
		{
			get
			{
				return (String)GetValue(ComponentInfoProperty);
			}

			set
			{
				SetValue(ComponentInfoProperty, value);
			}
		}

		//--------------------------------------------------
		public Boolean IsComponentInitialized
		{
			get
			{
				return (Boolean)GetValue(IsComponentInitializedProperty);
			}

			set
			{
				SetValue(IsComponentInitializedProperty, value);
			}
		}

		//--------------------------------------------------
		public void UpdateInfo()
		{
			// The name comes from the component's ToString, the info from BriefInfo and the flag
			// from IsInitialized.
			ComponentName = _component.ToString();
			ComponentInfo = _component.BriefInfo;
			IsComponentInitialized = _component.IsInitialized;
		}

		//--------------------------------------------------
		public void DeleteFromGraph()
		{
			// The engine is assumed to hang directly under an InputProgram: the source of the
			// first connection on the input connector is taken as its owner.
			InputProgram inputProgram = _inputConnector.Connections[0].Source.GraphItem as InputProgram;

			// A nonzero return means failure; the error is shown and the graph is not refreshed.
			if (inputProgram.Component.RemoveTitleEngine(_component) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.DeleteVideoprocessorError, _component);
				return;
			}

			_panel.UpdateGraph(false);
		}

		//--------------------------------------------------
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);

			// Selection happens in the tunnelling preview phase, so it takes effect before any
			// child element handles the press.
			_panel.SelectedItem = this;

			// Здесь нужно обязательно Handled = false, иначе функция OnMouseDown
			// в базовом классе со всеми вытекающими последствиями не будет вызвана.
			e.Handled = false;
		}

		//--------------------------------------------------
		private void _propertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The window is opened read-only unless the panel is configuring.
			TitleEngineWindow queueWindow = new TitleEngineWindow(_component, !_panel.IsConfiguring);
			queueWindow.Owner = Window.GetWindow(this);
			queueWindow.ShowDialog();	// Даже если приложение не Read-Only, данные могут быть изменены lib-к сторонней программой, поэтому информацию надо обновить
			UpdateInfo();
		}

		//--------------------------------------------------
		private void _exportPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// ret starts at a nonzero failure code, so an exception swallowed below still ends in
			// the error message. Cancelling the dialog returns before the check, so no message
			// appears.
			int ret = unchecked((int)0x80004005);

			try
			{
				SaveFileDialog sf = new SaveFileDialog();
				sf.AddExtension = true;
				sf.DefaultExt = "xml";
				sf.Filter = StringResources.XmlFilter;
				sf.Title = StringResources.SelectFileCap;
				// The dialog opens in the directory the panel last remembered for property files.
				sf.InitialDirectory = _panel.GetPropertiesDirectory();

				if (sf.ShowDialog(Window.GetWindow(this)) != true)
				{
					return;
				}

				// Только удачное выполнение команд запоминает директорию
				_panel.SetPropertiesDirectory(Path.GetDirectoryName(sf.FileName));

				// ExportConfiguration returns 0 on success, which suppresses the message below.
				ret = _component.ExportConfiguration(sf.FileName);
			}
			catch
			{
			}

			if (ret != 0)
			{
				MessageBox.Show(Window.GetWindow(this), StringResources.ExportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		//--------------------------------------------------
		private void _importPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The same failure-first pattern as export: a missing file, malformed XML or any other
			// exception leaves ret nonzero and shows the import error.
			int ret = unchecked((int)0x80004005);

			try
			{
				OpenFileDialog of = new OpenFileDialog();
				of.AddExtension = true;
				of.DefaultExt = "xml";
				of.Filter = StringResources.XmlFilter;
				of.Title = StringResources.SelectFileCap;
				of.InitialDirectory = _panel.GetPropertiesDirectory();

				if (of.ShowDialog(Window.GetWindow(this)) != true)
				{
					return;
				}

				// Только удачное выполнение команд запоминает директорию
				_panel.SetPropertiesDirectory(Path.GetDirectoryName(of.FileName));

				XmlDocument doc = new XmlDocument();
				doc.Load(of.FileName);

				// A file whose root element is not TitleEngine gets its own message and returns
				// before the generic error check.
				if (doc.DocumentElement.Name != "TitleEngine")
				{
					MessageBox.Show(Window.GetWindow(this), StringResources.NotTitleEngineCfg, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

				XmlAttribute attr = XmlHelper.GetAttributeByName(doc.DocumentElement, "Type");
				// Only an exact "HD" value selects HD. A missing attribute or any other value,
				// including "hd", falls back to SD.
				SLGTitleEngineType type = ((attr != null) && (attr.Value == "HD")) ? SLGTitleEngineType.HD : SLGTitleEngineType.SD;

				// Only the root's inner XML is passed, i.e. its child elements without the
				// TitleEngine wrapper.
				if ((ret = _component.SetConfiguration(type, doc.DocumentElement.InnerXml)) == 0)
				{
					_panel.UpdateGraph(false);
				}
			}
			catch
			{
			}

			if (ret != 0)
			{
				MessageBox.Show(Window.GetWindow(this), StringResources.ImportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		//--------------------------------------------------
		private void _addEncoderMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Three modal dialogs run in order (type choice, video settings, audio settings);
			// cancelling any of them adds nothing.
			AddEncoderWindow addEncoderWindow = new AddEncoderWindow(_panel.Graph);
			addEncoderWindow.Owner = Window.GetWindow(this);

			if (addEncoderWindow.ShowDialog() != true)
			{
				return;
			}

			// Each settings window starts from the chosen type's own Configuration.
			EncoderPropertiesWindow videoPropWindow = new EncoderPropertiesWindow(addEncoderWindow.VideoType, null,
				addEncoderWindow.VideoType.Configuration, false);
			videoPropWindow.Owner = Window.GetWindow(this);

			if (videoPropWindow.ShowDialog() != true)
			{
				return;
			}

			EncoderPropertiesWindow audioPropWindow = new EncoderPropertiesWindow(addEncoderWindow.AudioType, null,
				addEncoderWindow.AudioType.Configuration, false);
			audioPropWindow.Owner = Window.GetWindow(this);

			if (audioPropWindow.ShowDialog() != true)
			{
				return;
			}

			SLGEncoder encoder;

			// The library returns 0 on success; the created encoder is not used here, because the
			// panel refresh picks it up from the graph.
			if (_component.AddEncoder(addEncoderWindow.VideoType, videoPropWindow.Preset, videoPropWindow.Configuration,
				addEncoderWindow.AudioType, audioPropWindow.Preset, audioPropWindow.Configuration, out encoder) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddEncoderError, _component);

				return;
			}

			_panel.UpdateGraph(false);
		}

		//--------------------------------------------------
		private void _addOutputProgramMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Ищем InputProgram
			IGraphItem temp = this;

			// Climbs upstream one node at a time while each node has exactly one input connection.
			// Example: with the engine fed straight from an InputProgram, one step reaches it. A
			// node with zero or several inputs, or no input connector, stops the climb short of
			// InputProgram.
			while (temp != null && !(temp is InputProgram) && temp.InputConnector != null && temp.InputConnector.Connections.Count == 1)
			{
				// If a source is not an IGraphItem, temp becomes null and the method returns
				// without showing a dialog.
				temp = temp.InputConnector.Connections[0].Source.GraphItem as IGraphItem;
			}

			InputProgram inputProgram = temp as InputProgram;

			if (inputProgram == null)
			{
				return;
			}

			// The dialog receives the program owning this engine and the engine's existing output
			// programs, and works with encoded data.
			AddOutputProgramWindow addOutputProgramPropWindow = new AddOutputProgramWindow(_panel, eDataType.Encoded,
				inputProgram.Component, _component.GetOutputProgramsEnumerator());
			addOutputProgramPropWindow.Owner = Window.GetWindow(this);

			if (addOutputProgramPropWindow.ShowDialog() != true)
			{
				return;
			}

			SLGOutputProgram outputProgram;

			if (_component.AddOutputProgram2(addOutputProgramPropWindow.OutputDevice, addOutputProgramPropWindow.Index, addOutputProgramPropWindow.PID,
				addOutputProgramPropWindow.PidPCR, addOutputProgramPropWindow.ProgramName,
				addOutputProgramPropWindow.ProgramProvider, addOutputProgramPropWindow.InputPIDs,
				addOutputProgramPropWindow.OutputPIDs, out outputProgram) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddOutputProgramError, _component);

				return;
			}

			_panel.UpdateGraph(false);
		}

		//--------------------------------------------------
		private void _deleteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			DeleteFromGraph();
		}

		//--------------------------------------------------
		private void _statisticsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Three outcomes: a failure code shows an error, success with empty text shows a
			// notice, and anything else opens the statistics window.
			String statistics;
			int rc = _component.GetStatistics(out statistics);

			if (rc == 0)
			{
				if (String.IsNullOrEmpty(statistics))
				{
					MessageBox.Show(Window.GetWindow(this), StringResources.NoStatisticsMsg, StringResources.NoStatisticsCap, MessageBoxButton.OK);
				}
				else
				{
					StatisticsWindow notificationsWindow = new StatisticsWindow(_component, statistics);
					notificationsWindow.Owner = Window.GetWindow(this);
					notificationsWindow.ShowDialog();
				}
			}
			else
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.GetStatisticsError, _component);
			}
		}

		//--------------------------------------------------
		private void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			TitleEngineWindow queueWindow = new TitleEngineWindow(_component, !_panel.IsConfiguring);
			queueWindow.Owner = Window.GetWindow(this);
			queueWindow.ShowDialog();	// Даже если приложение не Read-Only, данные могут быть изменены lib-к сторонней программой, поэтому информацию надо обновить
			UpdateInfo();
		}

		//--------------------------------------------------
		private void TitleEngine_ContextMenuOpening(Object sender, ContextMenuEventArgs e)
		{
			// While configuring, Statistics is Hidden (keeping its space) rather than Collapsed.
			// Otherwise it is shown but enabled only when the graph is running.
			if (_panel.IsConfiguring)
			{
				_statisticsMenuItem.Visibility = System.Windows.Visibility.Hidden;
			}
			else
			{
				_statisticsMenuItem.Visibility = System.Windows.Visibility.Visible;
				_statisticsMenuItem.IsEnabled = _component.Graph.State == SLGGraphState.Running;
			}

			// The editing items appear only while configuring. Export stays visible in both modes
			// but is enabled only once the component is initialized.
			Visibility visibility = _panel.IsConfiguring ? Visibility.Visible : Visibility.Collapsed;
			_separator1.Visibility = visibility;
			_addEncoderMenuItem.Visibility = visibility;
			_addOutputProgramMenuItem.Visibility = visibility;
			_separator2.Visibility = visibility;
			_deleteMenuItem.Visibility = visibility;
			_exportPropertiesMenuItem.IsEnabled = IsComponentInitialized;
			_importPropertiesMenuItem.Visibility = visibility;
		}
	}
}
