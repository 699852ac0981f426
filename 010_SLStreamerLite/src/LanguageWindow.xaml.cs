namespace SLStreamerLite
{
  using System;
  using System.Globalization;
  using System.Linq;
  using System.Windows;

  /// <summary>
  /// Lets the user pick the interface language; the caller saves it and restarts the program.
  /// </summary>
  public partial class LanguageWindow : Window
  {
    private CultureInfo cultureInfo;

    public LanguageWindow(CultureInfo culture)
    {
      InitializeComponent();

      this.cultureInfo = culture;
      this._languageComboBox.ItemsSource = CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(c => c.DisplayName).ToList();
      this._languageComboBox.SelectedItem = culture;
    }

    /// <summary>
    /// The chosen culture; the one the window was opened with until OK is pressed.
    /// </summary>
    public CultureInfo CultureInfo
    {
      get { return this.cultureInfo; }
    }

    private void _okButton_Click(object sender, RoutedEventArgs e)
    {
      if (this._languageComboBox.SelectedItem != null)
      {
        this.cultureInfo = (CultureInfo)this._languageComboBox.SelectedItem;
      }
      this.DialogResult = true;
      this.Close();
    }
  }
}
