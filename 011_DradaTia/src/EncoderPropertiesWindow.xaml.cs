/*
 * Edits an encoder type's settings in a Windows Forms PropertyGrid hosted in WPF, optionally
 * through a preset that converts between the full configuration XML and a reduced form. While a
 * preset is active, the grid holds the converted form. Input passes through ConvertToSimple, and
 * output passes back through ConvertToAdvanced, so Configuration comes out in full form. A
 * _bRestoring flag stops the sort and preset handlers from reacting while defaults are reloaded,
 * and the window's layout is loaded from and saved to a per-user registry key through
 * ControlSerializer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Collections.Generic;
using System.ComponentModel;

namespace DradaTia
{
	/// <summary>
	/// Interaction logic for EncoderPropertiesWindow.xaml
	/// </summary>
	public partial class EncoderPropertiesWindow : Window
	{
		/// <summary>
		/// In read-only mode the combo box holds only the current preset, or None, and the edit
		/// buttons are hidden. Otherwise it lists None followed by every preset of the type and
		/// selects the current preset or None.
		/// </summary>
		public EncoderPropertiesWindow(SLGraphClient.SLGEncoderType encoderType, SLGraphClient.SLGEncoderPreset encoderPreset, string configuration, bool isReadOnly)
		{
			InitializeComponent();
			Title = String.Format(StringResources.EncoderPropertiesCap, encoderType.Name);

			// The Dolby image stays visible only for types whose lowercased name contains ac3 or
			// dolby.
			string name = encoderType.Name.ToLower();
			if (!(name.Contains("ac3") || name.Contains("dolby")))
				DolbyImage.Visibility = Visibility.Collapsed;

			_encoderType = encoderType;
            _preset = encoderPreset;
			_isReadOnly = isReadOnly;
			_propertyGrid = new System.Windows.Forms.PropertyGrid();
			_propertyGrid.PropertySortChanged += this._propertyGrid_PropertySortChanged;
			_propertyGridHost.Child = _propertyGrid;

			if (_isReadOnly)
			{
                if (_preset != null)
                {
                    _presetComboBox.Items.Add(_preset);
                }
                else
                {
				    _presetComboBox.Items.Add(StringResources.None);
                }
				_presetComboBox.SelectedIndex = 0;

				_restoreDefaultButton.Visibility = Visibility.Collapsed;
				_okButton.Visibility = Visibility.Collapsed;
				_cancelButton.Visibility = Visibility.Collapsed;
			}
			else
			{
                _presetComboBox.Items.Add(StringResources.None);
                IEnumerator<SLGraphClient.SLGEncoderPreset> presetEnumerator = encoderType.GetPresetsEnumerator();
                presetEnumerator.Reset();
                while (presetEnumerator.MoveNext())
                {
                    _presetComboBox.Items.Add(presetEnumerator.Current);
                }
                if (_preset != null)
                {
                    _presetComboBox.SelectedItem = _preset;
                }
                else
                {
				    _presetComboBox.SelectedIndex = 0;
                }
			}

			// The incoming configuration is in full form, so with a preset it is converted before
			// display.
			if (_preset == null)
			{
				RefreshProperties(configuration);
			}
			else
			{
				RefreshProperties(_preset.ConvertToSimple(configuration));
			}

			// Any exception while restoring the saved layout is swallowed, leaving the XAML
			// defaults.
			try
			{
				using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\BelnoTia\DradaTia\EncoderPropertiesWindow"))
				{
					ControlSerializer.LoadForm(this, rk, false);
				}
			}
			catch
			{
			}
		}

		#region Event handlers

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\DradaTia\EncoderPropertiesWindow"))
				{
					ControlSerializer.SaveForm(this, rk, false);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Configuration is filled only when editable and the grid holds a settings object; in
		/// read-only mode it stays null, yet DialogResult is still true.
		/// </summary>
		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			PropertyGrid.ObjectClass graphItemClass = _propertyGrid.SelectedObject as PropertyGrid.ObjectClass;
			if (graphItemClass != null && !_isReadOnly)
			{
				_configuration = graphItemClass.GetXml();
                if (_preset != null)
                {
                    _configuration = _preset.ConvertToAdvanced(_configuration);
                }
			}

			DialogResult = true;
			Close();
		}

		/// <summary>
		/// Folds the toolbar's sort states: Alphabetical added on top of Categorized returns to
		/// plain Categorized, and plain Alphabetical becomes NoSort, so alphabetical ordering is
		/// never kept.
		/// </summary>
		private void _propertyGrid_PropertySortChanged(object sender, EventArgs e)
		{
			if (_bRestoring)
				return;

			if (_propertyGrid.PropertySort == System.Windows.Forms.PropertySort.CategorizedAlphabetical)
			{
				_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			}
			else if (_propertyGrid.PropertySort == System.Windows.Forms.PropertySort.Alphabetical)
			{
				_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.NoSort;
			}
		}

        /// <summary>
        /// Switches presets by reading the grid back to full form with the previous preset, then
        /// converting with the newly selected one, or showing the full form when None is picked.
        /// Example: moving from preset A to B calls A.ConvertToAdvanced and then B.ConvertToSimple.
        /// Any exception is swallowed and leaves _preset unchanged.
        /// </summary>
        private void _presetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
			if (_bRestoring)
				return;

            SLGraphClient.SLGEncoderPreset selectedPreset = _presetComboBox.SelectedItem as SLGraphClient.SLGEncoderPreset;
			PropertyGrid.ObjectClass graphItemClass = _propertyGrid.SelectedObject as PropertyGrid.ObjectClass;
            try
            {
			    if (graphItemClass != null)
			    {
                    string configuration = graphItemClass.GetXml();
                    if (_preset != null)
                    {
                        configuration = _preset.ConvertToAdvanced(configuration);
                    }

                    if (selectedPreset != null)
                    {
                        RefreshProperties(selectedPreset.ConvertToSimple(configuration));
                    }
                    else
                    {
                        RefreshProperties(configuration);
                    }
			    }

				_preset = selectedPreset;
            }
            catch
            {
            }
        }

		/// <summary>
		/// Moves the window back if the restored layout put its left or top edge at a negative
		/// coordinate.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.Left < 0)
				this.Left = 0;
			if (this.Top < 0)
				this.Top = 0;
		}

		private void _restoreDefaultButton_Click(object sender, RoutedEventArgs e)
		{
			_bRestoring = true;
			try
			{
				// Loads the type's default settings; the guarded handler skips the "None" selection
				// below, so the preset is cleared here.
				string configuration = _encoderType.Configuration;
			    _presetComboBox.SelectedIndex = 0;
				_preset = null;
				RefreshProperties(configuration);
			}
			finally
			{
				// Cleared in finally so a failure while loading defaults cannot leave both guarded
				// handlers disabled.
				_bRestoring = false;
			}
		}

		#endregion

		#region Public properties

        public SLGraphClient.SLGEncoderPreset Preset
        {
            get { return _preset; }
        }

		public string Configuration
		{
			get { return _configuration; }
		}

		#endregion

		#region Private data

		private System.Windows.Forms.PropertyGrid _propertyGrid;
		private SLGraphClient.SLGEncoderType _encoderType;
        /// <summary>
        /// The preset applied to the grid's current contents; it decides how they are converted
        /// back to full form.
        /// </summary>
        private SLGraphClient.SLGEncoderPreset _preset;
        private string _configuration;
		private bool _isReadOnly;
		private bool _bRestoring = false;

		#endregion

		#region Private helpers

		/// <summary>
		/// Builds a fresh settings object from the XML's Settings section and resets sorting to
		/// Categorized each time. It then disables the first two buttons of the first ToolStrip in
		/// the grid, which in the standard PropertyGrid toolbar are the sort buttons.
		/// </summary>
		private void RefreshProperties(string configuration)
		{
			PropertyGrid.ObjectClass cfgItemsPropertyGrid = new PropertyGrid.ObjectClass(configuration, "Settings", false);
			_propertyGrid.SelectedObject = cfgItemsPropertyGrid;
			_propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Categorized;
			_propertyGrid.Refresh();

			// Disable the first two toolstrip buttons
			foreach (var control in _propertyGrid.Controls)
			{
				System.Windows.Forms.ToolStrip toolStrip = control as System.Windows.Forms.ToolStrip;
				if (toolStrip != null)
				{
					// Stops at two items or at the item count, whichever is smaller, and the
					// return leaves any later ToolStrip untouched.
					for (int i = 0; (i < toolStrip.Items.Count) && (i < 2); i++)
						toolStrip.Items[i].Enabled = false;
					return;
				}
			}
		}

		#endregion
    }
}
