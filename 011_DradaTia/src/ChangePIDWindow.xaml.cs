namespace DradaTia
{
  using System;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for ChangePIDWindow.xaml
  /// </summary>
  public partial class ChangePIDWindow : Window
  {
    /// <summary>
    /// PID is meaningful only when DialogResult is true.
    /// </summary>
    private uint pid;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChangePIDWindow"/> class.
    /// </summary>
    public ChangePIDWindow(uint pid)
    {
      InitializeComponent();

      this._pidTextBox.Text = pid.ToString();
    }

    /// <summary>
    /// Gets the new pid.
    /// </summary>
    public uint PID
    {
      get
      {
        return this.pid;
      }
    }

    /// <summary>
    /// Handles ok button click; validate the input; closes dialog window.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void _okButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Throws FormatException on empty or non-numeric text. Throws OverflowException on
        // negative values or values above 4294967295.
        this.pid = Convert.ToUInt32(this._pidTextBox.Text);

        // Only PIDs >= 2 are valid.
        if (1 < this.pid)
        {
          // Reached only for values of 2 or more; 0 and 1 fall through to the error.
          this.DialogResult = true;
          this.Close();
          return;
        }
      }
      catch 
      {
      }
      
      // Parse failures and values below 2 both end here. The dialog stays open and focus returns
      // to the text box for another try.
      MessageBox.Show(this, StringResources.InvalidPIDError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
      this._pidTextBox.Focus();
    }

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
