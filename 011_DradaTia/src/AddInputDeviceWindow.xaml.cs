/*
 * Modal dialog for choosing a name and an input device type offered by a server. The constructor
 * fills the type list and preselects the first entry. The OK handler captures the name text and
 * the selected type, which DeviceName and DeviceType expose after DialogResult is true.
 */
namespace DradaTia
{
	using System;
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
	/// Interaction logic for AddInputDeviceWindow.xaml
	/// </summary>
	public partial class AddInputDeviceWindow : Window
	{
		private string _name;
		private SLGDeviceType _deviceType;

		public AddInputDeviceWindow(SLGServer server)
		{
			InitializeComponent();

			IEnumerator<SLGDeviceType> enumerator = server.GetInputDevicesEnumenator();
			enumerator.Reset();
			while(enumerator.MoveNext())
			{
				_typeComboBox.Items.Add(enumerator.Current);
			}
			if (_typeComboBox.Items.Count > 0)
			{
				_typeComboBox.SelectedIndex = 0;
			}
		}

		public String DeviceName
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
			// Moves the window so its top-left corner does not start at a negative screen
			// coordinate.
			if (Left < 0)
				Left = 0;
			if (Top < 0)
				Top = 0;
		}

		private void _nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// OK is usable only while at least one device type exists and the name is non-empty.
			_okButton.IsEnabled = (_typeComboBox.Items.Count > 0 && !string.IsNullOrEmpty(_nameTextBox.Text));
		}
	}
}
