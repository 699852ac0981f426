/*
 * A dialog for viewing and editing the video and audio encoder settings of one SLGEncoder. The
 * constructor copies the encoder's current type, preset and configuration into working fields.
 * Combo box selection and the two properties dialogs change only those copies, and the OK click
 * writes them back in a single SetConfiguration call. In read-only mode each combo holds just the
 * current type, and OK and Cancel are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SLGraphClient;

namespace DradaTia
{
	/// <summary>
	/// Логика взаимодействия для EncoderWindow.xaml
	/// </summary>
	public partial class EncoderWindow : Window
	{
		/// <summary>
		/// The encoder being shown. It is changed only by the OK click, through SetConfiguration.
		/// </summary>
		private SLGEncoder _encoder;
		private bool _isReadOnly = true;

		/// <summary>
		/// Working copies of the encoder's settings. They are edited freely while the dialog is
		/// open and reach the encoder only on OK.
		/// </summary>
		private SLGEncoderType _videoType;
		private SLGEncoderType _audioType;
		private SLGEncoderPreset _videoPreset;
		private SLGEncoderPreset _audioPreset;
		private String _videoConfig;
		private String _audioConfig; 

		public EncoderWindow(SLGEncoder encoder, bool isReadOnly)
		{
			InitializeComponent();
			_encoder = encoder;
			_isReadOnly = isReadOnly;

			_videoType = encoder.VideoType;
			_videoPreset = encoder.VideoPreset;
			_videoConfig = encoder.VideoConfiguration;
			_audioType = encoder.AudioType;
			_audioPreset = encoder.AudioPreset;
			_audioConfig = encoder.AudioConfiguration;

			// Setting SelectedIndex fires SelectionChanged. The selected item equals the stored
			// type, so the handler returns and the copied preset and configuration stay as they
			// are.
			if (isReadOnly)
			{
				_videoComboBox.Items.Add(encoder.VideoType);
				_videoComboBox.SelectedIndex = 0;
				_audioComboBox.Items.Add(encoder.AudioType);
				_audioComboBox.SelectedIndex = 0;

				_okButton.Visibility = Visibility.Collapsed;
				_cancelButton.Visibility = Visibility.Collapsed;
			}
			else
			{
				// Encoder types known to the server are sorted into the two combos by their
				// DataType string. A type whose DataType is neither "Video" nor "Audio" is left
				// out.
				IEnumerator<SLGEncoderType> typesEnumenator = encoder.Graph.Server.GetEncodersTypesEnumenator();
				typesEnumenator.Reset();
				while (typesEnumenator.MoveNext())
				{
					if (typesEnumenator.Current.DataType == "Video")
					{
						_videoComboBox.Items.Add(typesEnumenator.Current);
					}
					else if (typesEnumenator.Current.DataType == "Audio")
					{
						_audioComboBox.Items.Add(typesEnumenator.Current);
					}
				}

				// OK is disabled only when both lists are empty. A single non-empty list is enough
				// to apply.
				if (_videoComboBox.Items.Count < 1 && _audioComboBox.Items.Count < 1)
				{
					_okButton.IsEnabled = false;
				}

				if (_videoComboBox.Items.Count > 0)
				{
					// Selecting the encoder's current type fires SelectionChanged, which returns
					// early because it equals _videoType. This keeps the copied preset and
					// configuration.
					_videoComboBox.SelectedItem = encoder.VideoType;
				}
				if (_audioComboBox.Items.Count > 0)
				{
					_audioComboBox.SelectedItem = encoder.AudioType;
				}
			}
			
			// Each properties button is enabled only when a type is set and its HasConfiguration()
			// returns 0.
			_videoPropertiesButton.IsEnabled = encoder.VideoType != null && encoder.VideoType.HasConfiguration() == 0;
			_audioPropertiesButton.IsEnabled = encoder.AudioType != null && encoder.AudioType.HasConfiguration() == 0;
		}
		
		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			// In read-only mode the apply step is skipped and the dialog closes with true. A
			// nonzero SetConfiguration result shows the encoder's error and keeps the dialog open.
			if (!_isReadOnly && _encoder.SetConfiguration(
				_videoComboBox.SelectedItem as SLGEncoderType, 
				_videoPreset, 
				_videoConfig,
				_audioComboBox.SelectedItem as SLGEncoderType,
				_audioPreset,
				_audioConfig) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.ApplyCfgError, _encoder);
				return;
			}
			DialogResult = true;
			Close();
		}

		private void _videoPropertiesButton_Click(object sender, RoutedEventArgs e)
		{
			// The properties dialog gets the current working copies. Its preset and configuration
			// are taken back only when it returns true and this window is editable.
			EncoderPropertiesWindow window = new EncoderPropertiesWindow(_videoType, _videoPreset, _videoConfig, _isReadOnly);
			window.Owner = this;
			if (window.ShowDialog() == true && !_isReadOnly)
			{
				_videoPreset = window.Preset;
				_videoConfig = window.Configuration;
			}
		}

		private void _audioPropertiesButton_Click(object sender, RoutedEventArgs e)
		{
			EncoderPropertiesWindow window = new EncoderPropertiesWindow(_audioType, _audioPreset, _audioConfig, _isReadOnly);
			window.Owner = this;
			if (window.ShowDialog() == true && !_isReadOnly)
			{
				_audioPreset = window.Preset;
				_audioConfig = window.Configuration;
			}
		}

		private void _videoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SLGEncoderType selectedEncoderType = _videoComboBox.SelectedItem as SLGEncoderType;
			if (selectedEncoderType == null)
			{
				return;
			}
			// Choosing the same type again keeps any preset or configuration already edited for
			// it.
			if (_videoType == selectedEncoderType)
			{
				return;
			}

			// Switching type drops the preset and loads the new type's own configuration, so edits
			// made for the previous type are lost.
			_videoType = selectedEncoderType;
			_videoPreset = null;
			_videoConfig = _videoType.Configuration;
			_videoPropertiesButton.IsEnabled = _videoType.HasConfiguration() == 0;
		}

		private void _audioComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SLGEncoderType selectedEncoderType = _audioComboBox.SelectedItem as SLGEncoderType;
			if (selectedEncoderType == null)
			{
				return;
			}
			if (_audioType == selectedEncoderType)
			{
				return;
			}

			_audioType = selectedEncoderType;
			_audioPreset = null;
			_audioConfig = _audioType.Configuration;
			_audioPropertiesButton.IsEnabled = _audioType.HasConfiguration() == 0;
		}
		/// <summary>
		/// The window is moved so that its left and top edges are not at negative screen
		/// coordinates.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (Left < 0) {
				Left = 0;
			}
			
			if (Top < 0) {
				Top = 0;
			}
		}
	}
}
