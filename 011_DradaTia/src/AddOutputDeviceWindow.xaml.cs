/*
 * Modal dialog for choosing a name and an output device type from those a server offers,
 * optionally limited to types matching a data type. Either constructor fills the type list and
 * preselects its first entry. OK captures the name and selected type for DeviceName and
 * DeviceType.
 */
namespace DradaTia
{
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Net.NetworkInformation;
	using System.Net.Configuration;
	using System.Security.Principal;
	using System.ServiceModel;
	using System.Collections;
	using SLGraphClient;
	using Microsoft.Win32;
	
	/// <summary>
	/// Interaction logic for AddOutputDeviceWindow.xaml
	/// </summary>
	public partial class AddOutputDeviceWindow : Window
	{
		private string _name;
		private SLGDeviceType _deviceType;

		public AddOutputDeviceWindow(SLGServer server)
		{
			InitializeComponent();

			IEnumerator<SLGDeviceType> enumerator = server.GetOutputDevicesEnumenator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				_typeComboBox.Items.Add(enumerator.Current);
			}
			if (_typeComboBox.Items.Count > 0)
			{
				_typeComboBox.SelectedIndex = 0;
			}
		}

		public AddOutputDeviceWindow(SLGServer server, eDataType dataType)
		{
			InitializeComponent();

			IEnumerator<SLGDeviceType> enumerator = server.GetOutputDevicesEnumenator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				eDataType dt;
				enumerator.Current.GetDataType(enumerator.Current.DeviceType, out dt);
				// Flag test: a type qualifies if its data type shares any bit with the requested
				// one, so a request combining two flags accepts types supporting either.
				if ((dataType & dt) != 0)
				{
					_typeComboBox.Items.Add(enumerator.Current);
				}
			}
			if (_typeComboBox.Items.Count > 0)
			{
				_typeComboBox.SelectedIndex = 0;
			}
		}

		public string DeviceName
		{
			get
			{
				return _name;
			}
		}
		public SLGDeviceType DeviceType
		{
			get
			{
				return _deviceType;
			}
		}

		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			_name = _nameTextBox.Text;
			_deviceType = _typeComboBox.SelectedItem as SLGDeviceType;

			DialogResult = true;

			Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Clamps a negative position to zero so the window's top-left corner is not at a
			// negative coordinate.
			if (Left < 0)
				Left = 0;
			if (Top < 0)
				Top = 0;
		}

		private void _nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Requires both an available device type and a non-empty name before OK can be
			// pressed.
			_okButton.IsEnabled = (_typeComboBox.Items.Count > 0 && !string.IsNullOrEmpty(_nameTextBox.Text));
		}
	}
}
