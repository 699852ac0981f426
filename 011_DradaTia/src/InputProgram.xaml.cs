/*
 * Shows one input program as a selectable node in the graph panel and edits the graph around it.
 * UpdateInfo copies the display properties from the SLGInputProgram. Each menu handler opens its
 * dialogs and stops at the first one not confirmed, then calls an add or remove method on the
 * component or its device. A nonzero result shows an error box and leaves the panel as drawn; zero
 * redraws it through UpdateGraph(false).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SLGraphClient;

namespace DradaTia
{
	/// <summary>
	/// Graph-panel node for an input program: the source of the title engines, encoders, splicers
	/// and output programs drawn to its right. Its menu adds them; the add/remove calls go to the
	/// SLGInputProgram, and the panel is redrawn after each change.
	/// </summary>
	public partial class InputProgram : UserControl, IGraphItem
	{
		/// <summary>
		/// Dependency properties rather than plain fields, so WPF bindings on this control see each
		/// change made through the setters.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected",
			typeof(Boolean), typeof(InputProgram), new FrameworkPropertyMetadata(false));

		public static readonly DependencyProperty ComponentNameProperty = DependencyProperty.Register("ComponentName",
			typeof(String), typeof(InputProgram), new FrameworkPropertyMetadata(""));

		public static readonly DependencyProperty ComponentInfoProperty = DependencyProperty.Register("ComponentInfo",
			typeof(String), typeof(InputProgram), new FrameworkPropertyMetadata(""));

		public static readonly DependencyProperty IsComponentInitializedProperty = DependencyProperty.Register("IsComponentInitialized",
			typeof(Boolean), typeof(InputProgram), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// The owning panel, used for selection, the redraw after each change, its configuring
		/// state and the graph handed to the dialogs.
		/// </summary>
		GraphPanel _panel;
		SLGInputProgram _component;

		public InputProgram(GraphPanel panel, SLGInputProgram component)
		{
			// UpdateInfo runs at construction so the node shows the component's name, brief info
			// and initialized state as soon as it exists.
			InitializeComponent();

			_component = component;
			_panel = panel;
			UpdateInfo();

			ContextMenuOpening += InputProgram_ContextMenuOpening;
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		public SLGInputProgram Component
		{
			get { return _component; }
		}

		public Connector InputConnector
		{
			get { return _inputConnector; }
		}

		public Connector OutputConnector
		{
			get { return _outputConnector; }
		}

		public String ComponentName
		{
			get { return (String)GetValue(ComponentNameProperty); }
			set { SetValue(ComponentNameProperty, value); }
		}

		public String ComponentInfo
		{
			get { return (String)GetValue(ComponentInfoProperty); }
			set { SetValue(ComponentInfoProperty, value); }
		}

		public Boolean IsComponentInitialized
		{
			get { return (Boolean)GetValue(IsComponentInitializedProperty); }
			set { SetValue(IsComponentInitializedProperty, value); }
		}

		/// <summary>
		/// Copies the component's current state into the display properties; nothing in this class
		/// watches the component, so it must be called again after it changes.
		/// </summary>
		public void UpdateInfo()
		{
			ComponentName = _component.ToString();
			ComponentInfo = _component.BriefInfo;
			IsComponentInitialized = _component.IsInitialized;
		}

		public void DeleteFromGraph()
		{
			// The input program is removed through the device that owns it; a nonzero result
			// leaves the graph as drawn and only reports the error.
			if (_component.Device.RemoveInputProgram(_component) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.DeleteInputProgramError, _component.Device);
				return;
			}
			_panel.UpdateGraph(false);
		}

		/// <summary>
		/// Preview events tunnel down before child controls see the click, so pressing anywhere on
		/// the node makes it the panel's selected item; Handled stays false so the children still
		/// get the event.
		/// </summary>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);
			_panel.SelectedItem = this;
			e.Handled = false;
		}

		private void _addTitleEngineMenuItem_Click(object sender, RoutedEventArgs e)
		{
			TitleEngineWindow window = new TitleEngineWindow(_panel.Graph);
			window.Owner = Window.GetWindow(this);
			if (window.ShowDialog() != true)
			{
				return;
			}

			SLGTitleEngine titleEngine;
			if (_component.AddTitleEngine(window.TitleEngineType, window.Configuration, out titleEngine) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddVideoprocessorError, _component);
				return;
			}
			_panel.UpdateGraph(false);
		}

		private void _addEncoderMenuItem_Click(object sender, RoutedEventArgs e)
		{
			AddEncoderWindow addEncoderWindow = new AddEncoderWindow(_panel.Graph);
			addEncoderWindow.Owner = Window.GetWindow(this);
			if (addEncoderWindow.ShowDialog() != true)
			{
				return;
			}

			// Three dialogs run in turn, the encoder types, then video properties, then audio
			// properties, each starting from the chosen type's own Configuration; cancelling any
			// of them adds nothing.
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
			// The presets and configurations passed are the ones edited in the two property
			// windows.
			if (_component.AddEncoder(addEncoderWindow.VideoType, videoPropWindow.Preset, videoPropWindow.Configuration,
				addEncoderWindow.AudioType, audioPropWindow.Preset, audioPropWindow.Configuration, out encoder) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddEncoderError, _component);
				return;
			}
			_panel.UpdateGraph(false);
		}

		private void _addSplicerMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SplicerWindow window = new SplicerWindow(_panel.Graph);
			window.Owner = Window.GetWindow(this);
			if (window.ShowDialog() != true)
			{
				return;
			}

			SLGSplicer splicer;
			if (_component.AddSplicer(window.Configuration, out splicer) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddSplicerError, _component);
				return;
			}
			_panel.UpdateGraph(false);
		}

		private void _addOutputProgramMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The input program passes its transport stream on unchanged.
			AddOutputProgramWindow window = new AddOutputProgramWindow(_panel, eDataType.Encoded | eDataType.RawTS,
				_component, _component.GetOutputProgramsEnumerator());
			window.Owner = Window.GetWindow(this);
			if (window.ShowDialog() != true)
			{
				return;
			}

			SLGOutputProgram outputProgram;
			// Every setting of the new output program comes from the dialog, including the input
			// and output PID lists.
			if (_component.AddOutputProgram2(window.OutputDevice, window.Index, window.PID, window.PidPCR, window.ProgramName,
				window.ProgramProvider, window.InputPIDs, window.OutputPIDs, out outputProgram) != 0)
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.AddOutputProgramError, _component);
				return;
			}
			_panel.UpdateGraph(false);
		}

		private void _deleteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			DeleteFromGraph();
		}

		/// <summary>
		/// Read each time the menu opens, so it follows the panel entering or leaving
		/// configuration; items that are not UIElements are left alone.
		/// </summary>
		private void InputProgram_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// The graph changes only while it is being configured.
			foreach (object item in ContextMenu.Items)
			{
				UIElement element = item as UIElement;
				if (element != null)
				{
					element.IsEnabled = _panel.IsConfiguring;
				}
			}
		}
	}
}
