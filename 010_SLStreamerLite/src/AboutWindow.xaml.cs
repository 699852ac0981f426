namespace SLStreamerLite
{
  using System.Windows;

  /// <summary>
  /// Interaction logic for AboutWindow.xaml
  /// </summary>
  public partial class AboutWindow : Window
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AboutWindow"/> class.
	/// </summary>
    public AboutWindow()
    {
      this.InitializeComponent();
      // The window title combines the localized "About" text with the assembly title.
      this.Title = string.Format(StringResources.About + " {0}", this.AssemblyTitle);
      this.versionTextBlock.Text = string.Format("{0} {1} {2}", this.AssemblyTitle, StringResources.Version, this.AssemblyVersion);
      this.copyrightTextBlock.Text = string.Format("Copyright © {0} 2008-2009", StringResources.Company);
    }

    private void okButton_Click(object sender, RoutedEventArgs e)
    {
      // WPF allows DialogResult to be set only on a window opened with ShowDialog; otherwise it
      // throws InvalidOperationException.
      this.DialogResult = true;
      this.Close();
    }

    #region Assembly Attribute Accessors

    /// <summary>
    /// Uses the first AssemblyTitleAttribute. If there is none, or its title is empty, falls back
    /// to the file name of the assembly's CodeBase without its extension.
    /// </summary>
    public string AssemblyTitle
    {
      get
      {
        // Get all Title attributes on this assembly
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
        // If there is at least one Title attribute
        if (attributes.Length > 0)
        {
          // Select the first one
          System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)attributes[0];

          // If it is not an empty string, return it
          if (titleAttribute.Title != string.Empty)
          {
            return titleAttribute.Title;
          }
        }

        // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
        return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
      }
    }

    public string AssemblyVersion
    {
      get
      {
        return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
      }
    }

    public string AssemblyDescription
    {
      get
      {
        // Get all Description attributes on this assembly
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
        // If there aren't any Description attributes, return an empty string
        if (attributes.Length == 0)
        {
          return string.Empty;
        }

        // If there is a Description attribute, return its value
        return ((System.Reflection.AssemblyDescriptionAttribute)attributes[0]).Description;
      }
    }

    public string AssemblyProduct
    {
      get
      {
        // Get all Product attributes on this assembly
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
        // If there aren't any Product attributes, return an empty string
        if (attributes.Length == 0)
        {
          return string.Empty;
        }

        // If there is a Product attribute, return its value
        return ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
      }
    }

    public string AssemblyCopyright
    {
      get
      {
        // Get all Copyright attributes on this assembly
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
        // If there aren't any Copyright attributes, return an empty string
        if (attributes.Length == 0)
        {
          return string.Empty;
        }

        // If there is a Copyright attribute, return its value
        return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
      }
    }

    public string AssemblyCompany
    {
      get
      {
        // Get all Company attributes on this assembly
        object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
        // If there aren't any Company attributes, return an empty string
        if (attributes.Length == 0)
        {
          return string.Empty;
        }

        // If there is a Company attribute, return its value
        return ((System.Reflection.AssemblyCompanyAttribute)attributes[0]).Company;
      }
    }
    #endregion

    /// <summary>
    /// WindowStartupLocation="CenterOwner" can give a negative position when the owner sits near
    /// the top or left screen edge. Clamping both to 0 keeps the title bar reachable.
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
