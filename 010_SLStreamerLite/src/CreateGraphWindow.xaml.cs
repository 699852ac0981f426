/*
 * Dialog that asks for a new graph name and a preset template. The caller passes the templates in,
 * shows the window and, once DialogResult is true, reads GraphName and Preset; both are set only
 * by a successful OK. The window size is restored from a per-user registry key on load and saved
 * there on close, and any failure in either step is ignored.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SLGraphClient;
using System.Threading;

namespace SLStreamerLite
{
    public partial class CreateGraphWindow : Window
    {
        string graphName;
        /// <summary>
        /// Stays null until OK succeeds.
        /// </summary>
        SLGGraphTemplate preset = null;
        SLGGraphTemplate[] presets = null;

        public CreateGraphWindow(SLGGraphTemplate[] presets)
        {
            InitializeComponent();
            this.presets = presets;
        }

        public string GraphName
        {
            get
            {
                return graphName;
            }
        }

        public SLGGraphTemplate Preset
        {
            get
            {
                return preset;
            }
        }

        /// <summary>
        /// Returns true and shows an error naming the character when the current name text contains
        /// ch. Callers check one forbidden character at a time, so the user sees the first offender
        /// found.
        /// </summary>
        private bool ContainsInvalidSymbol(char ch)
        {
            if (nameTextBox.Text.Contains(ch))
            {
                MessageBox.Show(string.Format(StringResources.Err_InvalidChar, ch), StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
                nameTextBox.Focus();
                return true;
            }
            return false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Stops sizing to content so the window keeps its current size and any size applied
            // afterwards.
            SizeToContent = SizeToContent.Manual;
            if (Left < 0)
            {
                Left = 0;
            }
            if (Top < 0)
            {
                Top = 0;
            }
            nameTextBox.Focus();

            // Without presets there is nothing to create from, so OK and the list are disabled.
            // Otherwise the first preset is preselected, which also fills in the description.
            if ((presets == null) || (presets.Length < 1))
            {
                okButton.IsEnabled = presetComboBox.IsEnabled = false;
            }
            else
            {
                presetComboBox.DataContext = presets;
                presetComboBox.SelectedIndex = 0;
            }

            try
            {
                // Only size and state are restored (the position flag is false); any exception
                // while reading is swallowed by the empty catch, leaving the size from the XAML.
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\PrivaDor-NSK\SLStreamerLite\CreateGraphWindow"))
                {
                    ControlSerializer.LoadForm(this, key, false);
                }
            }
            catch
            { }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Saves on every close, including Cancel, and also when a handler has set e.Cancel.
            base.OnClosing(e);

            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\PrivaDor-NSK\SLStreamerLite\CreateGraphWindow"))
                {
                    ControlSerializer.SaveForm(this, key, false);
                }
            }
            catch
            { }
        }

        private void presetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedPreset = presetComboBox.SelectedItem as SLGGraphTemplate;
            if (selectedPreset == null)
            {
                _descriptionTextBox.Text = "";
            }
            else
            {
                // The description is localized by the LCID of the current UI culture.
                _descriptionTextBox.Text = selectedPreset.GetDescription(Thread.CurrentThread.CurrentUICulture.LCID);
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only names are rejected here; spaces around an otherwise valid name are
            // trimmed only when it is stored.
            if (string.IsNullOrWhiteSpace(nameTextBox.Text))
            {
                MessageBox.Show(this, StringResources.EmptyGraphNameError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
                nameTextBox.Focus();
                return;
            }
            // Rejects invalid path characters plus both directory separators, the path-list
            // separator and the volume separator, so the name holds no path structure.
            foreach (var ch in Path.GetInvalidPathChars())
            {
                if (ContainsInvalidSymbol(ch))
                {
                    nameTextBox.Focus();
                    return;
                }
            }
            if (ContainsInvalidSymbol(Path.DirectorySeparatorChar))
            {
                nameTextBox.Focus();
                return;
            }
            if (ContainsInvalidSymbol(Path.AltDirectorySeparatorChar))
            {
                nameTextBox.Focus();
                return;
            }
            if (ContainsInvalidSymbol(Path.PathSeparator))
            {
                nameTextBox.Focus();
                return;
            }
            if (ContainsInvalidSymbol(Path.VolumeSeparatorChar))
            {
                nameTextBox.Focus();
                return;
            }
            // E.g. "  demo " is stored as "demo".
            graphName = nameTextBox.Text.Trim();
            preset = presetComboBox.SelectedItem as SLGGraphTemplate;
            DialogResult = true;
            Close();
        }
    }
}
