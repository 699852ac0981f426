/*
 * Collects a name and a template for a new graph. On load, the template combo is filled, or OK and
 * the combo are disabled when there are no templates, and the layout is restored from the
 * registry; closing saves it. OK rejects a name that is blank or that contains an invalid path
 * character or any path, directory, volume or path-list separator. Each check stops at the first
 * offending character and shows an error. On success, GraphName and GraphTemplate expose the
 * trimmed name and the selected template, and DialogResult is set to true. Choosing a template
 * shows its description for the current UI culture.
 */
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DradaTia {
	public partial class CreateGraphWindow : Window {
		/// <summary>
		/// May be null or empty; Window_Loaded handles both cases.
		/// </summary>
		SLGraphClient.SLGGraphTemplate[] _templates;

		public CreateGraphWindow(SLGraphClient.SLGGraphTemplate[] templates) {
			InitializeComponent();
			_templates = templates;
		}

		string _graphName;
		/// <summary>Graph name from the text box.</summary>
		public string GraphName {
			get { return _graphName; }
		}

		SLGraphClient.SLGGraphTemplate _template;
		/// <summary>Graph template from the templates combo box.</summary>
		public SLGraphClient.SLGGraphTemplate GraphTemplate {
			get { return _template; }
		}

		void Window_Loaded(object sender, RoutedEventArgs e) {
			this.SizeToContent = SizeToContent.Manual;
			if(this.Left < 0) {
				this.Left = 0;
			}
			if(this.Top < 0) {
				this.Top = 0;
			}
			_nameTextBox.Focus();

			// With no templates the dialog cannot be confirmed, so GraphName and GraphTemplate
			// stay null.
			if(_templates == null || _templates.Length < 1) {
				_okButton.IsEnabled = _templateComboBox.IsEnabled = false;
			} else {
				_templateComboBox.DataContext = _templates;
				// Preselects the first template so that OK always has one to return.
				_templateComboBox.SelectedIndex = 0;
			}

			try {
				using(RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\BelnoTia\\DradaTia\\CreateGraphWindow")) {
					ControlSerializer.LoadForm(this, key, false);
				}
			} catch { }
		}

		/// <summary>
		/// Layout save errors are swallowed so the window still closes.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e) {
			base.OnClosing(e);
			try {
				using(RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\BelnoTia\\DradaTia\\CreateGraphWindow")) {
					ControlSerializer.SaveForm(this, key, false);
				}
			} catch { }
		}

		void _okButton_Click(object sender, RoutedEventArgs e) {
			// An empty or whitespace-only name is rejected.
			if(string.IsNullOrWhiteSpace(_nameTextBox.Text)) {
				MessageBox.Show(this, StringResources.EmptyNameError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Warning);
				_nameTextBox.Focus();
				return;
			}

			// The name must also be free of path, directory, volume and path-list separators.
			foreach(char ch in System.IO.Path.GetInvalidPathChars()) {
				if(ContainsInvalidSymbol(ch)) {
					return;
				}
			}
			if(ContainsInvalidSymbol(System.IO.Path.DirectorySeparatorChar) || ContainsInvalidSymbol(System.IO.Path.AltDirectorySeparatorChar) ||
				ContainsInvalidSymbol(System.IO.Path.PathSeparator) || ContainsInvalidSymbol(System.IO.Path.VolumeSeparatorChar)) {
				return;
			}

			// Validation runs on the untrimmed text, but the stored name is trimmed; for example,
			// "  abc " becomes "abc".
			_graphName = _nameTextBox.Text.Trim();
			// Null if the combo has no selected item.
			_template = _templateComboBox.SelectedItem as SLGraphClient.SLGGraphTemplate;
			this.DialogResult = true;
			this.Close();
		}

		/// <summary>
		/// Shows an error and focuses the name box when ch is present; callers stop at the first hit.
		/// </summary>
		bool ContainsInvalidSymbol(char ch) {
			// Any occurrence of ch in the name, in any position, counts as a hit.
			if(_nameTextBox.Text.IndexOf(ch) >= 0) {
				MessageBox.Show(this, string.Format(StringResources.Err_InvalidChar, ch), StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
				_nameTextBox.Focus();
				return true;
			}
			return false;
		}

		void _templateComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			SLGraphClient.SLGGraphTemplate template = _templateComboBox.SelectedItem as SLGraphClient.SLGGraphTemplate;
			if(template == null) {
				_descriptionTextBox.Text = "";
			} else {
				// The description is requested by the LCID of the thread's current UI culture.
				_descriptionTextBox.Text = template.GetDescription(System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);
			}
		}
	}
}
