/*
 * A dialog that edits a title engine's type and its XML settings in a hosted Windows Forms
 * PropertyGrid showing an ObjectClass built from the configuration string. One constructor edits
 * an existing engine, optionally read-only with the editing buttons hidden. The other starts from
 * the server's default configuration for a graph and only records the result. On OK the
 * configuration is applied to the engine when there is one. TitleEngineType and Configuration are
 * meant to be read by the caller once DialogResult is true. The window size is loaded from and
 * saved to a per-user registry key.
 */
using Microsoft.Win32;
using SLGraphClient;
using System;
using System.Windows;
using DradaTia.PropertyGrid;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using PropertySort = System.Windows.Forms.PropertySort;

namespace DradaTia
{
	/// <summary>
	/// Логика взаимодействия для TitleEngineWindow.xaml
	/// </summary>
	public partial class TitleEngineWindow : Window
	{
		private SLGGraph _graph;
		private SLGTitleEngine _titleEngine;
		private System.Windows.Forms.PropertyGrid _propertyGrid;
		private bool _isReadOnly;
		/// <summary>
		/// Filled only when OK is pressed.
		/// </summary>
		private SLGTitleEngineType _titleEngineType;
		private string _configuration;

		//--------------------------------------------------
		public TitleEngineWindow(SLGTitleEngine titleEngine, bool isReadOnly)
		{
			InitializeComponent();

			_titleEngine = titleEngine;
			_graph = _titleEngine.Graph;
			_isReadOnly = isReadOnly;

			// Combo index 1 means HD and index 0 means SD; the same mapping is used when OK reads
			// it back.
			_typeComboBox.SelectedIndex = titleEngine.TitleEngineType == SLGTitleEngineType.HD ? 1 : 0;
			_typeComboBox.IsEnabled = !_isReadOnly;

			_propertyGrid = new System.Windows.Forms.PropertyGrid();
			_propertyGrid.PropertySortChanged += _propertyGrid_PropertySortChanged;
			_propertyGridHost.Child = _propertyGrid;

			String cfg;
			// The configuration string is wrapped in an ObjectClass with root name "Settings" so
			// the grid can show it in categories.
			titleEngine.GetConfiguration(out cfg);
			ObjectClass obj = new ObjectClass(cfg, "Settings", false);
			_propertyGrid.SelectedObject = obj;
			_propertyGrid.PropertySort = PropertySort.Categorized;
			_propertyGrid.Refresh();

			// Отключаем кнопку "свойства"
			foreach (Control child in _propertyGrid.Controls)
			{
				ToolStrip toolStrip = child as ToolStrip;
				if (toolStrip != null)
				{
					// Up to the first two items of the grid's first ToolStrip are disabled, after
					// which the search stops.
					for (int index = 0; index < 2 && index < toolStrip.Items.Count; ++index)
					{
						toolStrip.Items[index].Enabled = false;
					}

					break;
				}
			}

			// In read-only mode there is no OK, Cancel or Restore, so the window can only be
			// closed from its frame.
			if(isReadOnly)
			{
				_restoreDefaultButton.Visibility = Visibility.Hidden;
				_okButton.Visibility = Visibility.Hidden;
				_cancelButton.Visibility = Visibility.Hidden;
			}

			// сохранение размера окна
			try
			{
				// Any failure while restoring the saved size is ignored, so the dialog still
				// opens.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\PrivaDor-NSK\\DradaTia\\TitleEngineWindow"))
				{
					ControlSerializer.LoadForm(this, key, false);
				}
			}
			catch
			{
			}
		}

		//--------------------------------------------------
		public TitleEngineWindow(SLGGraph graph)
		{
			InitializeComponent();

			// _titleEngine stays null here, so OK only stores the chosen type and configuration
			// for the caller.
			_graph = graph;
			_isReadOnly = false;

			_typeComboBox.SelectedIndex = 0;
			_typeComboBox.IsEnabled = true;

			_propertyGrid = new System.Windows.Forms.PropertyGrid();
			_propertyGrid.PropertySortChanged += _propertyGrid_PropertySortChanged;
			_propertyGridHost.Child = _propertyGrid;

			String cfg;
			// Starts from the server's default title engine configuration.
			_graph.Server.GetTitleEngineConfiguration(out cfg);
			ObjectClass obj = new ObjectClass(cfg, "Settings", false);
			_propertyGrid.SelectedObject = obj;
			_propertyGrid.PropertySort = PropertySort.Categorized;
			_propertyGrid.Refresh();

			// Отключаем кнопку "свойства"
			foreach (Control child in _propertyGrid.Controls)
			{
				ToolStrip toolStrip = child as ToolStrip;
				if (toolStrip != null)
				{
					for (int index = 0; index < 2 && index < toolStrip.Items.Count; ++index)
					{
						toolStrip.Items[index].Enabled = false;
					}

					break;
				}
			}

			// сохранение размера окна
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\PrivaDor-NSK\\DradaTia\\TitleEngineWindow"))
			{
				ControlSerializer.LoadForm(this, key, false);
			}
		}

		//--------------------------------------------------
		public SLGTitleEngineType TitleEngineType
		{
			get { return _titleEngineType; }
		}

		//--------------------------------------------------
		public String Configuration
		{
			get { return _configuration; }
		}

		//--------------------------------------------------
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// сохранение размера окна
			try
			{
				// CreateSubKey creates the key if it does not exist yet, so the first close also
				// saves.
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\PrivaDor-NSK\\DradaTia\\TitleEngineWindow"))
				{
					ControlSerializer.SaveForm(this, key, false);
				}
			}
			catch
			{
			}
		}

		//--------------------------------------------------
		private void _propertyGrid_PropertySortChanged(object sender, EventArgs e)
		{
			// Alphabetical sorting is never kept: CategorizedAlphabetical becomes Categorized and
			// Alphabetical becomes NoSort. Reassigning raises this event again, but the new value
			// matches neither branch, so it stops there.
			if (_propertyGrid.PropertySort == PropertySort.CategorizedAlphabetical)
			{
				_propertyGrid.PropertySort = PropertySort.Categorized;
			}
			else if (_propertyGrid.PropertySort == PropertySort.Alphabetical)
			{
				_propertyGrid.PropertySort = PropertySort.NoSort;
			}
		}

		//--------------------------------------------------
		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			// In read-only mode _configuration is left unset and nothing is applied.
			ObjectClass obj = _propertyGrid.SelectedObject as ObjectClass;

			if (obj != null && !_isReadOnly)
			{
				_configuration = obj.GetXml();
			}

			// The type is always read from the combo, even when read-only.
			_titleEngineType = _typeComboBox.SelectedIndex == 1 ? SLGTitleEngineType.HD : SLGTitleEngineType.SD;

			if (_titleEngine != null && obj != null && !_isReadOnly)
			{
				// On a nonzero result the error is shown and the dialog stays open, so the user
				// can correct the values.
				if (_titleEngine.SetConfiguration(_titleEngineType, _configuration) != 0)
				{
					ErrorMessageBox.Show(this, StringResources.ApplyCfgError, _titleEngine);
					return;
				}
			}

			DialogResult = true;
			Close();
		}

		//--------------------------------------------------
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// После того как окно фактически отрисовалось, оно должно быть отображено в
			// пределах видимости.
			if (Left < 0)
			{
				// Only negative coordinates are clamped, e.g. Left = -30 becomes 0; a window past
				// the right or bottom edge is not moved.
				Left = 0;
			}

			if (Top < 0)
			{
				Top = 0;
			}
		}

		//--------------------------------------------------
		private void _restoreDefaultButton_Click(object sender, RoutedEventArgs e)
		{
			// Resets to SD with the server defaults; nothing reaches the engine until OK.
			this._typeComboBox.SelectedIndex = 0;

			String cfg;
			_graph.Server.GetTitleEngineConfiguration(out cfg);
			ObjectClass obj = new ObjectClass(cfg, "Settings", false);
			_propertyGrid.SelectedObject = obj;
			_propertyGrid.PropertySort = PropertySort.Categorized;
			_propertyGrid.Refresh();
		}
	}
}
