/*
 * A graph-panel element that shows one title engine component. It copies the component's name,
 * brief info and initialized flag into dependency properties that the XAML binds to, and it
 * reports clicks to the owning panel so the panel can select it. The context menu and a double
 * click open a property dialog, export or import the component's XML configuration, or show
 * run-time statistics. The panel's IsConfiguring flag decides what is allowed: the properties
 * dialog is editable and import is offered only while configuring, and statistics only outside it.
 * After a dialog closes or an import succeeds, the displayed info is refreshed from the component.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using SLGraphClient;

namespace SLStreamerLite
{
	/// <summary>
	/// Interaction logic for TitleEngine.xaml
	/// </summary>
	public partial class TitleEngine : UserControl, IGraphItem
	{
		/// <summary>
		/// Owning panel. It supplies selection, the configuring state, the last used properties
		/// directory and graph refresh.
		/// </summary>
		private GraphPanel _panel;
		/// <summary>
		/// Component whose state this element shows and edits; it is set once in the constructor.
		/// </summary>
		private SLGTitleEngine _component;

		#region IGraphItem support

		/// <summary>
		/// Dependency properties let XAML styles and triggers bind to selection, name, info and
		/// initialized state. They start as false or empty until UpdateInfo runs.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(TitleEngine), new FrameworkPropertyMetadata(false));
		public static readonly DependencyProperty ComponentNameProperty = DependencyProperty.Register("ComponentName", typeof(string), typeof(TitleEngine),
																new FrameworkPropertyMetadata(""));
		public static readonly DependencyProperty ComponentInfoProperty = DependencyProperty.Register("ComponentInfo", typeof(string), typeof(TitleEngine),
																new FrameworkPropertyMetadata(""));
		public static readonly DependencyProperty IsComponentInitializedProperty = DependencyProperty.Register("IsComponentInitialized", typeof(bool), typeof(TitleEngine),
																new FrameworkPropertyMetadata(false));

		public TitleEngine(GraphPanel panel, SLGTitleEngine component)
		{
			InitializeComponent();

			// Both fields must be set before UpdateInfo, because it reads _component.
			_component = component;
			_panel = panel;

			UpdateInfo();

			ContextMenuOpening += TitleEngine_ContextMenuOpening;
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		/// <summary>
		///	Component associated with element.
		/// </summary>
		public SLGTitleEngine Component
		{
			get
			{
				return _component;
			}
		}

		public Connector InputConnector
		{
			get { return _inputConnector; }
		}

		public Connector OutputConnector
		{
			get { return _outputConnector; }
		}

		public string ComponentName
		{
			get { return (string)GetValue(ComponentNameProperty); }
			set { SetValue(ComponentNameProperty, value); }
		}

		public string ComponentInfo
		{
			get { return (string)GetValue(ComponentInfoProperty); }
			set { SetValue(ComponentInfoProperty, value); }
		}

		public bool IsComponentInitialized
		{
			get { return (bool)GetValue(IsComponentInitializedProperty); }
			set { SetValue(IsComponentInitializedProperty, value); }
		}

		/// <summary>
		///	Updates information in the element.
		/// </summary>
		public void UpdateInfo()
		{
			// Copies the component's current state into the bound properties. Call it after
			// anything that may change the component, as the dialog and import handlers do.
			ComponentName = _component.ToString();
			ComponentInfo = _component.BriefInfo;
			IsComponentInitialized = _component.IsInitialized;
		}

		#endregion

		#region UI handlers

		/// <summary>
		/// Selecting on the tunneling preview pass marks the element selected before its child
		/// controls see the click. Handled stays false so the click still reaches them, including
		/// the double click handler.
		/// </summary>
		protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);

			// сделаем элемент выделенным
			_panel.SelectedItem = this;

			// передадим событие дальше
			e.Handled = false;
		}

		private void _propertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The dialog is read-only unless the panel is configuring. UpdateInfo afterwards picks
			// up any change that the dialog's OK button applied.
			TitleEngineWindow window = new TitleEngineWindow(_component, !_panel.IsConfiguring);
			window.Owner = Window.GetWindow(this);

			window.ShowDialog();

			UpdateInfo();
		}

		void _exportPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// res starts as failure, so an exception in the try block, which is swallowed, still
			// ends in the error box. A cancelled dialog returns early and shows nothing.
			int res = SLG.SLG_E_FAIL;

			try
			{
				Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
				saveDialog.AddExtension = true;
				saveDialog.DefaultExt = "xml";
				saveDialog.Filter = StringResources.XmlFilter;
				saveDialog.Title = StringResources.SelectFileCap;
				saveDialog.InitialDirectory = _panel.GetPropertiesDirectory();

				if (saveDialog.ShowDialog(Window.GetWindow(this)) != true)
					return;

				// The chosen folder is stored back before exporting, so the next export or import
				// opens there even if this export fails.
				_panel.SetPropertiesDirectory(System.IO.Path.GetDirectoryName(saveDialog.FileName));

				// Any return code other than SLG_OK, like an exception, leads to the error box
				// below.
				res = _component.ExportConfiguration(saveDialog.FileName);
			}
			catch
			{
			}

			if (res != SLG.SLG_OK)
			{
				System.Windows.MessageBox.Show(Window.GetWindow(this), StringResources.ExportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		void _importPropertiesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			int res = SLG.SLG_E_FAIL;

			try
			{
				Microsoft.Win32.OpenFileDialog openDialog = new Microsoft.Win32.OpenFileDialog();
				openDialog.AddExtension = true;
				openDialog.DefaultExt = "xml";
				openDialog.Filter = StringResources.XmlFilter;
				openDialog.Title = StringResources.SelectFileCap;
				openDialog.InitialDirectory = _panel.GetPropertiesDirectory();

				if (openDialog.ShowDialog(Window.GetWindow(this)) != true)
					return;

				_panel.SetPropertiesDirectory(System.IO.Path.GetDirectoryName(openDialog.FileName));

				XmlDocument doc = new XmlDocument();
				// With a null resolver, external DTDs and entities are not fetched while the file
				// loads.
				doc.XmlResolver = null;
				doc.Load(openDialog.FileName);

				// The root must be named TitleEngine. Otherwise a specific message is shown, and
				// return skips the generic import error because res is never checked.
				if (doc.DocumentElement.Name != "TitleEngine")
				{
					System.Windows.MessageBox.Show(Window.GetWindow(this), StringResources.NotTitleEngineCfg, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);

					return;
				}

				var typeAttr = XmlHelper.GetAttributeByName(doc.DocumentElement, "Type");
				// A Type attribute of exactly "HD" selects the HD engine. A missing attribute or
				// any other value, for example "SD" or "hd", falls back to SD because the
				// comparison is case-sensitive.
				SLGTitleEngineType type = (typeAttr != null && typeAttr.Value == "HD") ? SLGTitleEngineType.SLGTitleEngineType_HD : SLGTitleEngineType.SLGTitleEngineType_SD;

				// The root's InnerXml, meaning the child content without the TitleEngine wrapper,
				// is what gets applied. On success the panel redraws the graph.
				res = _component.SetConfiguration(type, doc.DocumentElement.InnerXml);

				if (res == SLG.SLG_OK)
				{
					_panel.UpdateGraph(false);
				}
			}
			catch
			{
			}

			if (res != SLG.SLG_OK)
			{
				System.Windows.MessageBox.Show(Window.GetWindow(this), StringResources.ImportPropertiesError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void _statisticsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			string statistics;

			// There are three outcomes. A failed call shows an error box with the component's
			// details. Success with null or empty text shows an informational box. Otherwise the
			// text opens in the statistics window.
			if (_component.GetStatistics(out statistics) == SLG.SLG_OK)
			{
				if (string.IsNullOrEmpty(statistics))
				{
					System.Windows.MessageBox.Show(Window.GetWindow(this), StringResources.NoStatisticsMsg, StringResources.NoStatisticsCap, 
						MessageBoxButton.OK);

					return;
				}

				StatisticsWindow window = new StatisticsWindow(_component, statistics);
				window.Owner = Window.GetWindow(this);

				window.ShowDialog();
			}
			else
			{
				ErrorMessageBox.Show(Window.GetWindow(this), StringResources.GetStatisticsError, _component);
			}
		}

		/// <summary>
		/// Does the same as the properties menu item, including the read-only rule and the refresh
		/// afterwards.
		/// </summary>
		void this_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			TitleEngineWindow window = new TitleEngineWindow(_component, !_panel.IsConfiguring);
			window.Owner = Window.GetWindow(this);

			window.ShowDialog();

			UpdateInfo();
		}

		void TitleEngine_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// устанавливаем состояния пунктов меню
			if (_panel.IsConfiguring)
			{
				_statisticsMenuItem.Visibility = Visibility.Collapsed;
			}
			else
			{
				_statisticsMenuItem.Visibility = Visibility.Visible;
				// Statistics are offered outside configuring but enabled only while the graph is
				// running; during configuring the item is hidden.
				_statisticsMenuItem.IsEnabled = _component.Graph.State == SLGGraphState.SLGGraphState_Running;
			}

			Visibility visibility = _panel.IsConfiguring ? Visibility.Visible : Visibility.Collapsed;
			// Export needs an initialized component. Import is shown only while configuring, and
			// its IsEnabled is never changed here.
			_exportPropertiesMenuItem.IsEnabled = IsComponentInitialized;
			_importPropertiesMenuItem.Visibility = visibility;
		}

		#endregion
	}
}
