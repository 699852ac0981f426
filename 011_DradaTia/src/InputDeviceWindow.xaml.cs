using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SLGraphClient;

namespace DradaTia
{
	/// <summary>
	/// Window, used for creating/modifying/viewing SLStreamer input device.
	/// </summary>
	public partial class InputDeviceWindow : Window
	{
		private SLGInputDevice _inputDevice;
		private SLGDeviceType _deviceType;
		private string _configuration;
		private string _defaultConfiguration;
		private bool _isReadOnly = true;

		/// <summary>
		/// Initializes new instance of the <see cref="InputDeviceWindow"/> class.
		/// </summary>
		/// <param name="inputDevice">SLStreamer input device.</param>
		/// <param name="isReadOnly">Value indicating whether window is read only.</param>
		public InputDeviceWindow(SLGInputDevice inputDevice, bool isReadOnly)
		{
			InitializeComponent();
			
			// init members
			_inputDevice = inputDevice;
			_isReadOnly = isReadOnly;
			// _deviceType is set before the combo box is filled. The initial SelectionChanged then
			// sees the same type and keeps the device's own configuration instead of loading
			// defaults.
			_deviceType = inputDevice.DeviceType;
			if (_deviceType != null)
			{
				// With no type, _defaultConfiguration stays unset; the Properties button is
				// disabled in that case.
				_deviceType.GetConfiguration(out _defaultConfiguration);
			}
			// The device's current configuration is what OK applies, even if Properties is never
			// opened.
			_inputDevice.GetConfiguration(out _configuration);

			// update UI
			if (isReadOnly)
			{
				_nameTextBox.IsReadOnly = true;
				_typeComboBox.Items.Add(inputDevice.DeviceType);
				_typeComboBox.SelectedIndex = 0; // only one device type
				_okButton.Visibility = Visibility.Collapsed;
				_cancelButton.Visibility = Visibility.Collapsed;
			}
			else
			{
				IEnumerator<SLGDeviceType> enumerator = inputDevice.Graph.Server.GetInputDevicesEnumenator();
				enumerator.Reset();
				while (enumerator.MoveNext())
				{
					// An untyped device is offered every server type; a typed one only entries of
					// its own DeviceType category.
					if (inputDevice.DeviceType == null || 
						inputDevice.DeviceType.DeviceType == enumerator.Current.DeviceType) // add only compatable ones
					{
						_typeComboBox.Items.Add(enumerator.Current);
					}
				}

				if (_typeComboBox.Items.Count > 0 )
				{
					_typeComboBox.SelectedItem = inputDevice.DeviceType;
				}
			}
			// Setting Text raises TextChanged. It comes after the combo box is filled, so OK is
			// enabled against the final item count.
			_nameTextBox.Text = inputDevice.Name;
			_propertiesButton.IsEnabled = (inputDevice.DeviceType != null && inputDevice.DeviceType.HasConfiguration() == (int)HR.S_OK);
		}
		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			// In read-only mode OK is hidden and nothing is applied.
			if (!_isReadOnly)
			{
				// apply configuration
				if (_inputDevice.SetConfiguration(
					_nameTextBox.Text, 
					_typeComboBox.SelectedItem as SLGDeviceType, 
					_configuration) != (int)HR.S_OK)
				{
					// On failure the window stays open so the values can be corrected.
					ErrorMessageBox.Show(this, StringResources.ApplyCfgError, _inputDevice);
					// do not leave
					return;
				}

				// parse program
				if (_inputDevice.Graph.ParseProgram() != (int)HR.S_OK)
				{
					// The window still closes with true, so the caller refreshes the graph.
					ErrorMessageBox.Show(this, StringResources.ParseError, _inputDevice.Graph);
					// leave anyway
				}
			}

			// leave
			DialogResult = true;
			Close();
		}
		private void _propertiesButton_Click(object sender, RoutedEventArgs e)
		{
			// show window
			PropertiesWindow window = new PropertiesWindow(_configuration, _defaultConfiguration, _isReadOnly);
			window.Owner = this;
			// Edits are kept only when accepted and the window is editable.
			if (true == window.ShowDialog())
			{
				// update
				if(!_isReadOnly)
					_configuration = window.Configuration;
			}
		}
		private void _typeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// check type
			SLGDeviceType newType = _typeComboBox.SelectedItem as SLGDeviceType;
			if (newType == null) return;
			
			// check type
			if (_deviceType == newType) return;
			
			// type changed, update default config
			_deviceType = newType;
			
			// get configuration and save it in dictionary
			_deviceType.GetConfiguration(out _defaultConfiguration);
			_configuration = _defaultConfiguration;

			// update UI
			_propertiesButton.IsEnabled = (newType.HasConfiguration() == (int)HR.S_OK);
		}
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Centering on an owner near the screen edge can give negative coordinates, so the
			// window is kept on screen.
			if (Left < 0) Left = 0;
			if (Top < 0) Top = 0;
		}
		private void _nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// is OK?
			_okButton.IsEnabled = _typeComboBox.Items.Count > 0 && !string.IsNullOrEmpty(_nameTextBox.Text);
		}
	}
}
