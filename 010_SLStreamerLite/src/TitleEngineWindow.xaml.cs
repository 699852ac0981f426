/*
 * A modal dialog that edits a title engine's configuration. It reads the component's XML and wraps
 * it in an object shown by a hosted Windows Forms PropertyGrid. On OK it writes the grid's XML and
 * the chosen SD or HD type back to the component. In read-only mode the type box is disabled and
 * the OK, cancel and restore buttons are hidden, so the window only displays the settings. The
 * window's position and size are loaded from and saved to a per-user registry key, and any failure
 * there is ignored.
 */
using System;
using System.ComponentModel;
using System.Windows;
using SLGraphClient;

namespace SLStreamerLite
{
	/// <summary>
	/// Interaction logic for TitleEngineWindow.xaml
	/// </summary>
	public partial class TitleEngineWindow : Window
	{
		private SLGTitleEngine _titleEngine;
		private System.Windows.Forms.PropertyGrid _propertyGrid;
		private bool _isReadOnly;

		public TitleEngineWindow(SLGTitleEngine titleEngine, bool isReadOnly)
		{
			InitializeComponent();

			_titleEngine = titleEngine;
			_isReadOnly = isReadOnly;
			// Combo index 1 means HD and 0 means SD. The OK handler uses the same mapping, and
			// restoring defaults sets index 0.
			_typeComboBox.SelectedIndex = (titleEngine.TitleEngineType == SLGTitleEngineType.SLGTitleEngineType_HD) ? 1 : 0;
			_typeComboBox.IsEnabled = !_isReadOnly;

			// создадим экземпляр PropertyGrid с его помошью будет выполнено редактирование свойств
			_propertyGrid = new System.Windows.Forms.PropertyGrid();
			_propertyGrid.PropertySortChanged += new EventHandler(_propertyGrid_PropertySortChanged);
			_propertyGridHost.Child = _propertyGrid;

			// создадим оболочку для отображения свойств
			string xml;
			titleEngine.GetConfiguration(out xml);

			PropertyGrid.ObjectClass propertyGridObject = new PropertyGrid.ObjectClass(xml, "Settings", false);
			_propertyGrid.SelectedObject = propertyGridObject;

			_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			_propertyGrid.Refresh();

			// отключим кнопки сортировки
			foreach (var x in _propertyGrid.Controls)
			{
				System.Windows.Forms.ToolStrip toolStrip = x as System.Windows.Forms.ToolStrip;

				if (toolStrip != null)
				{
					// Disables at most the first two toolstrip items, checking Count so a shorter
					// strip cannot throw. The break stops after the first ToolStrip found.
					for (int i = 0; i < 2; i++)
					{
						if (i < toolStrip.Items.Count)
						{
							toolStrip.Items[i].Enabled = false;
						}
					}

					break;
				}
			}

			// при отображении текущего запуска выключим лишние кнопки
			if (isReadOnly)
			{
				_restoreDefaultButton.Visibility = Visibility.Collapsed;
				_okButton.Visibility = Visibility.Collapsed;
				_cancelButton.Visibility = Visibility.Collapsed;
			}

			// восстанавливаем положение и размеры окна
			try
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\SLStreamerLite\TitleEngineWindow"))
				{
					ControlSerializer.LoadForm(this, key, false);
				}
			}
			catch (Exception)
			{
			}
		}

		void Window_Closing(object sender, CancelEventArgs e)
		{
			// сохраняем положение и размеры окна
			try
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\SLStreamerLite\TitleEngineWindow"))
				{
					ControlSerializer.SaveForm(this, key, false);
				}
			}
			catch (Exception)
			{
			}
		}

		private void _propertyGrid_PropertySortChanged(object sender, EventArgs e)
		{
			// Alphabetical sort modes are never kept: CategorizedAlphabetical goes back to
			// Categorized, and Alphabetical becomes NoSort. Setting PropertySort here can raise
			// this event again, but on that pass neither condition matches.
			if (_propertyGrid.PropertySort == System.Windows.Forms.PropertySort.CategorizedAlphabetical)
			{
				_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			}
			else if (_propertyGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
			{
				_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			}
		}

		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			PropertyGrid.ObjectClass propertyGridObject = _propertyGrid.SelectedObject as PropertyGrid.ObjectClass;

			// In read-only mode nothing is applied and the dialog still closes with a true result.
			// If applying fails, the error is shown and the window stays open.
			if ((propertyGridObject != null) && !_isReadOnly)
			{
				// Применим конфигурацию
				if (_titleEngine.SetConfiguration((_typeComboBox.SelectedIndex == 1) ? SLGTitleEngineType.SLGTitleEngineType_HD : SLGTitleEngineType.SLGTitleEngineType_SD, propertyGridObject.GetXml()) != SLG.SLG_OK)
				{
					ErrorMessageBox.Show(this, StringResources.ApplyCfgError, _titleEngine);

					return;
				}
			}

			DialogResult = true;
			Close();
		}

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Clamps the position restored from the registry so the window's left and top edges
			// are not at negative coordinates.
			if (Left < 0) 
				Left = 0;
			if (Top < 0) 
				Top = 0;
		}

		private void _restoreDefaultButton_Click(object sender, RoutedEventArgs e)
		{
			_typeComboBox.SelectedIndex = 0;

			string xml;

			// Replaces the grid with the server's default configuration and resets the type to SD.
			// Nothing reaches the component until OK is pressed.
			_titleEngine.Graph.Server.GetTitleEngineConfiguration(out xml);

			PropertyGrid.ObjectClass propertyGridObject = new PropertyGrid.ObjectClass(xml, "Settings", false);
			_propertyGrid.SelectedObject = propertyGridObject;

			_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			_propertyGrid.Refresh();
		}
	}
}
