/*
 * Adds an input program to a given input device. One SLGInputProgramSettings object bound to the
 * device is kept current as the user types a name and picks a program number, and each pick
 * reloads the shown streams. OK submits the settings and closes only on success. Layout is loaded
 * from the current user's registry on open and saved on close.
 */
namespace DradaTia
{
	using System;
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Controls;
	using System.Net.NetworkInformation;
	using System.Net.Configuration;
	using System.Security.Principal;
	using System.ServiceModel;
	using System.Collections;
	using SLGraphClient;
	using Microsoft.Win32;
	
	/// <summary>
	/// Interaction logic for AddInputProgramWindow.xaml
	/// </summary>
	public partial class AddInputProgramWindow : Window
	{
		private SLGInputDevice _device;
		private SLGInputProgramSettings _settings;
		private ProgramStreams _streams;

		public AddInputProgramWindow(SLGInputDevice device)
		{
			InitializeComponent();

			_device = device;
			_settings = new SLGInputProgramSettings();
			_settings.InputDevice = _device;

			// Must be assigned before SelectedIndex is set below, since that fires the selection
			// handler, which fills this collection.
			_streams = (ProgramStreams)FindResource("_streams");

			IEnumerator<SLGProgram> enumerator = device.Graph.GetProgramsEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.InputDevice == device)
					_numberComboBox.Items.Add(enumerator.Current);
			}
			if (_numberComboBox.Items.Count > 0)
			{
				_numberComboBox.SelectedIndex = 0;
			}

			// Any failure reading saved layout, such as a missing key, is ignored so the dialog
			// still opens.
			try
			{
				using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\PrivaDor-NSK\DradaTia\AddInputProgramWindow"))
				{
					ControlSerializer.LoadForm(this, regKey, false);
					ControlSerializer.LoadListView(_streamsListView, regKey, "StreamsListView");
				}
			}
			catch
			{
			}
		}

		private void _numberComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			SLGProgram program = _numberComboBox.SelectedItem as SLGProgram;

			_settings.Index = program.Index;

			// Rebuilt from the settings after Index changes, so the list shows the streams for the
			// newly chosen program.
			_streams.Clear();
			IEnumerator<SLGStream> enumerator = _settings.GetStreamsEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				_streams.Add(new ProgramStream(enumerator.Current));
			}
		}

		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			SLGInputProgram inputProgram;
			int result = _device.AddInputProgram(_settings, out inputProgram);
			// A nonzero result means failure: an error is shown and the dialog stays open for
			// another try.
			if (result != 0)
			{
				ErrorMessageBox.Show(this, StringResources.AddInputProgramError, _device);
				return;
			}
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

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"Software\PrivaDor-NSK\DradaTia\AddInputProgramWindow"))
				{
					ControlSerializer.SaveListView(_streamsListView, regKey, "StreamsListView");
					ControlSerializer.SaveForm(this, regKey, false);
				}
			}
			catch
			{
			}
		}

		private void _nameTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			_okButton.IsEnabled = !string.IsNullOrEmpty(_nameTextBox.Text);
			// Writing the name straight into the settings means OK always submits the text
			// currently shown.
			_settings.Name = _nameTextBox.Text;
		}

		private void _streamsListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Walks up from the clicked element to its ListViewItem; double-clicks outside any row
			// find none and do nothing.
			ListViewItem item = ControlsUtils.FindVisualParent<ListViewItem, ListViewItem>(e.OriginalSource as DependencyObject);
			if (item != null)
			{
				ProgramStream stream = item.Content as ProgramStream;
				ChangeLanguageWindow wnd = new ChangeLanguageWindow(stream.Language);
				wnd.Owner = this;
				if (wnd.ShowDialog() == true)
				{
					stream.Language = wnd.LanguageString;
				}
			}
		}
	}
}
