namespace DradaTia
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for ChangeLanguageWindow.xaml
  /// </summary>
  public partial class ChangeLanguageWindow : Window
  {
    /// <summary>
    /// Stays null until OK is pressed, so LanguageString is null after Cancel.
    /// </summary>
    private string language;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChangeLanguageWindow"/> class.
    /// </summary>
    /// <param name="language">The language that window will be initiated with.</param>
    public ChangeLanguageWindow(string language)
    {
      InitializeComponent();

      // The argument only seeds the text box; it is not copied into the field.
      this._languageTextBox.Text = language;
    }

    /// <summary>
    /// Gets a string of currrent language
    /// </summary>
    public string LanguageString
    {
      get 
      {
        return this.language;
      }
    }

    /// <summary>
    /// Handles ok button click; closes dialog window.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void _okButton_Click(object sender, RoutedEventArgs e)
    {
      // The text is taken as typed, with no validation, so it may be empty.
      this.language = this._languageTextBox.Text;
      this.DialogResult = true;
      this.Close();
    }

    /// <summary>
    /// Clamped so a dialog centered on an owner near the screen edge does not open off screen.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      if (0 > this.Left)
      {
        this.Left = 0;
      }

      if (0 > this.Top)
      {
        this.Top = 0;
      }
    }
  }
}
