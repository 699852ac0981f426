/*
 * Shows and optionally edits a graph's process priority and CPU affinity. The constructor reads
 * the current settings through GetCPUUsage, selects the matching priority entry and builds one
 * checkbox for each CPU bit set in the system mask. The OK handler rebuilds both values from those
 * controls and writes them back through SetCPUUsage. The read-only flag, fixed by the constructor,
 * disables every input and makes OK simply close the window.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SLGraphClient;

namespace SLStreamerLite
{
    public partial class CPUUsageWindow : Window
    {
        /// <summary>
        /// Index-aligned with the entries of priorityCombo: the selected index picks the value sent
        /// back, and the value read is mapped to an index by searching this array.
        /// </summary>
        readonly uint[] PriorityClass = { 0x20, 0x8000, 0x80, 0x100 };

        SLGGraph graph;
        bool isReadOnly = true;
        List<CheckBox> checkBoxes = new List<CheckBox>();

        public CPUUsageWindow(SLGGraph graph, bool isReadOnly)
        {
            InitializeComponent();
            this.graph = graph;
            this.isReadOnly = isReadOnly;
            uint priorityClass;
            ulong threadsAffinityMask, systemAffinityMask;

            graph.GetCPUUsage(out priorityClass, out threadsAffinityMask, out systemAffinityMask);
            // Stays 0, the first entry, when the reported class matches none of the four values.
            int priorityInd = 0;
            for (int i = 0; i < this.PriorityClass.Length; i++)
            {
                if (this.PriorityClass[i] == priorityClass)
                {
                    priorityInd = i;
                }
            }
            priorityCombo.SelectedIndex = priorityInd;
            priorityCombo.IsEnabled = !isReadOnly;

            ulong systemAffinityMaskBit = 0x1;
            // Walks all 64 bits of the mask; e.g. a system mask of 0b1011 yields boxes labelled
            // CPU 1, 2 and 4 with Tags 1, 2 and 8.
            for (int i = 0; i < 64; i++)
            {
                if ((systemAffinityMask & systemAffinityMaskBit) != 0)
                {
                    RowDefinition rd = new RowDefinition();
                    rd.Height = new GridLength(0, GridUnitType.Auto);
                    cpuGrid.RowDefinitions.Add(rd);
                    var checkBox =  new CheckBox();
                    cpuGrid.Children.Add(checkBox);                    
                    checkBox.SetValue(Grid.RowProperty, i);                    
                    checkBox.Content = string.Format(StringResources.CPU, i + 1);
                    checkBox.IsChecked = (threadsAffinityMask & systemAffinityMaskBit) != 0;
                    checkBox.IsEnabled = !isReadOnly;
                    // The Tag keeps the single bit this box stands for, so the OK handler can
                    // rebuild the mask without recomputing bit positions.
                    checkBox.Tag = systemAffinityMaskBit;
                    checkBoxes.Add(checkBox);
                }
                systemAffinityMaskBit <<= 1;
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (!isReadOnly)
            {
                int priorityInd = 0;
                // A cleared selection (-1) falls back to the first priority value.
                if (priorityCombo.SelectedIndex > -1)
                {
                    priorityInd = priorityCombo.SelectedIndex;
                }
                // E.g. with boxes tagged 1, 2 and 8, checking CPU 1 and CPU 4 gives 9;
                // indeterminate boxes fail the == true test and add nothing.
                ulong threadsAffinityMask = 0;
                // Each checked box sets the CPU bit it was created for.
                for (int i = 0; i < checkBoxes.Count; i++)
                {
                    if (checkBoxes[i].IsChecked == true)
                    {
                        threadsAffinityMask |= (ulong)checkBoxes[i].Tag;
                    }
                }
                // A nonzero result counts as failure: the error is shown and the window stays open
                // with DialogResult unset.
                if (graph.SetCPUUsage(PriorityClass[priorityInd], threadsAffinityMask) != 0)
                {
                    ErrorMessageBox.Show(this, StringResources.ApplyCfgError, graph);
                    return;
                }
            }
            DialogResult = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Pulls a window that opened past the left or top edge back to 0; the right and bottom
            // edges are not checked.
            if (Left < 0)
            {
                Left = 0;
            }
            if (Top < 0)
            {
                Top = 0;
            }
        }
    }
}
