/*
 * Shows a graph's process priority class and CPU affinity, and lets the user change them unless
 * the window is read-only. The constructor reads the current values with GetCPUUsage, selects the
 * matching priority entry and builds one checkbox for each CPU bit in the available mask. OK
 * rebuilds an affinity mask from the checked boxes and sends it, with the chosen priority value,
 * to SetCPUUsage. In read-only mode every control is disabled and OK and Cancel are hidden. The
 * window layout is restored from and saved to a per-user registry key.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DradaTia {
	/// <summary>
	/// Interaction logic for CPUUsageWindow.xaml
	/// </summary>
	public partial class CPUUsageWindow : Window {
		/// <summary>
		/// The combo's selected index is used as an index into this array in both directions, so
		/// the combo entries follow this order.
		/// </summary>
		uint[] PriorityClass = new uint[] {
			32, 32768,
			128, 256
		};

		SLGraphClient.SLGGraph _graph;
		bool _isReadOnly = true;
		List<CheckBox> _checkBoxes = new List<CheckBox>();

		/// <summary>
		/// Initializes a new instance of the CPUUsageWindow class.
		/// </summary>
		public CPUUsageWindow(SLGraphClient.SLGGraph graph, bool isReadOnly) {
			InitializeComponent();

			_graph = graph;
			_isReadOnly = isReadOnly;
			uint priorityClass;
			UInt64 cpuAffinity, availableCPUMask;
			_graph.GetCPUUsage(out priorityClass, out cpuAffinity, out availableCPUMask);

			// If no entry matches the current value, the first entry stays selected.
			int classIdx = 0;
			for(int i = 0; i < PriorityClass.Length; i++) {
				if(PriorityClass[i] == priorityClass) {
					classIdx = i;
				}
			}
			_priorityCombo.SelectedIndex = classIdx;
			_priorityCombo.IsEnabled = !isReadOnly;

			UInt64 cpuMask = 1;
			// Walks all 64 bits of the mask; for example, an available mask of 0b101 yields boxes
			// labelled CPU 1 and CPU 3.
			for(int i = 0; i < sizeof(UInt64) * 8; i++) {
				if((availableCPUMask & cpuMask) != 0) {
					RowDefinition row = new RowDefinition();
					row.Height = new GridLength(0, GridUnitType.Auto);
					_cpuGrid.RowDefinitions.Add(row);

					CheckBox p = new CheckBox();
					_cpuGrid.Children.Add(p);
					p.SetValue(Grid.RowProperty, i);
					p.Content = string.Format(StringResources.CPU, i + 1);
					p.IsChecked = (cpuAffinity & cpuMask) != 0;
					p.IsEnabled = !isReadOnly;
					p.Margin = new Thickness(2);
					// The tag keeps this box's single bit, so OK can OR it back into the mask
					// without recomputing its position.
					p.Tag = cpuMask;
					_checkBoxes.Add(p);
				}
				cpuMask <<= 1;
			}

			if(_isReadOnly) {
				_okButton.Visibility = Visibility.Collapsed;
				_cancelButton.Visibility = Visibility.Collapsed;
			}

			// A missing key or a failed load is ignored, and the defaults stay.
			try {
				using(RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\BelnoTia\\DradaTia\\CPUUsageWindow")) {
					ControlSerializer.LoadForm(this, key, false);
				}
			} catch { }
		}

		void Window_Closing(object sender, CancelEventArgs e) {
			try {
				using(RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\BelnoTia\\DradaTia\\CPUUsageWindow")) {
					ControlSerializer.SaveForm(this, key, false);
				}
			} catch { }
		}

		void _okButton_Click(object sender, RoutedEventArgs e) {
			if(!_isReadOnly) {
				int idx = 0;
				// With no selection, the first priority entry is used.
				if(_priorityCombo.SelectedIndex > -1) {
					idx = _priorityCombo.SelectedIndex;
				}

				UInt64 cpuMask = 0;
				// Each checked box sets the CPU bit it was created for.
				for(int i = 0; i < _checkBoxes.Count; i++) {
					if(_checkBoxes[i].IsChecked == true) {
						cpuMask |= (UInt64)_checkBoxes[i].Tag;
					}
				}

				// A nonzero result shows an error and keeps the dialog open.
				int error = _graph.SetCPUUsage(PriorityClass[idx], cpuMask);
				if(error != 0) {
					ErrorMessageBox.Show(this, StringResources.ApplyCfgError, _graph);
					return;
				}
			}

			this.DialogResult = true;
			this.Close();
		}

		/// <summary>Correct window position when loaded.</summary>
		void Window_Loaded(object sender, RoutedEventArgs e) {
			// Moves a window restored to a negative position back to the screen origin.
			if(this.Left < 0) {
				this.Left = 0;
			}
			if(this.Top < 0) {
				this.Top = 0;
			}
		}
	}
}
