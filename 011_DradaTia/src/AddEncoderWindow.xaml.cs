/*
 * Modal dialog that lets the user pick one video and one audio encoder type from the types the
 * graph's server reports. The constructor sorts the server's types into two combo boxes by their
 * DataType string. The OK handler copies the current selections into fields, which the VideoType
 * and AudioType properties expose once the dialog returns true.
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
	using System.Linq;
	using System.Collections;
	using SLGraphClient;
	using Microsoft.Win32;
	
	/// <summary>
	/// Interaction logic for AddEncoderWindow.xaml
	/// </summary>
	public partial class AddEncoderWindow : Window
	{
		private SLGEncoderType _videoType;
		private SLGEncoderType _audioType;

		public AddEncoderWindow(SLGGraph graph)
		{
			InitializeComponent();

			IEnumerator<SLGEncoderType> enumerator = graph.Server.GetEncodersTypesEnumenator();
			enumerator.Reset();
			while(enumerator.MoveNext())
			{
				// Types whose DataType is neither "Video" nor "Audio" are dropped.
				if (enumerator.Current.DataType == "Video")
					_videoComboBox.Items.Add(enumerator.Current);
				else if (enumerator.Current.DataType == "Audio")
					_audioComboBox.Items.Add(enumerator.Current);
			}
			// OK stays usable if at least one list has entries; a list that is empty then yields
			// null for its type when OK is pressed.
			if (_videoComboBox.Items.Count < 1 && _audioComboBox.Items.Count < 1)
				_okButton.IsEnabled = false;
			if (_videoComboBox.Items.Count > 0)
				_videoComboBox.SelectedIndex = 0;
			if (_audioComboBox.Items.Count > 0)
				_audioComboBox.SelectedIndex = 0;
		}

		public SLGEncoderType VideoType
		{
			get
			{
				return _videoType;
			}
		}
		public SLGEncoderType AudioType
		{
			get
			{
				return _audioType;
			}
		}

		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			_videoType = _videoComboBox.SelectedItem as SLGEncoderType;
			_audioType = _audioComboBox.SelectedItem as SLGEncoderType;

			DialogResult = true;

			Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (Left < 0)
				Left = 0;
			if (Top < 0)
				Top = 0;
		}
	}
}
