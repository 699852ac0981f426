/*
 * A WPF window that copies a XAML file to a second path after removing the root element's x:Class
 * attribute and a UserControl.Triggers child, then parses the copy with XamlReader so that any
 * error shows in a message box. Two dependency properties hold the input and output paths. The
 * browse buttons fill them in, and the Copy button is enabled only while both are non-empty. The
 * paths are restored from a current-user registry key when the window loads and written back when
 * it closes.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Xml;

namespace XAMLChecker
{
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      InitializeComponent();
    }

    public string InputFileName
    {
      get { return (string)GetValue(InputFileNameProperty); }
      set { SetValue(InputFileNameProperty, value); }
    }
    /// <summary>
    /// The default is "" rather than null, so the getters return an empty string until a path is
    /// chosen or loaded.
    /// </summary>
    public static readonly DependencyProperty InputFileNameProperty =
      DependencyProperty.Register("InputFileName", typeof(string), typeof(MainWindow), new PropertyMetadata(""));

    public string OutputFileName
    {
      get { return (string)GetValue(OutputFileNameProperty); }
      set { SetValue(OutputFileNameProperty, value); }
    }
    public static readonly DependencyProperty OutputFileNameProperty =
      DependencyProperty.Register("OutputFileName", typeof(string), typeof(MainWindow), new PropertyMetadata(""));

    private void btnInputBrowse_Click(object sender, RoutedEventArgs e)
    {
      OpenFileDialog dialog = new OpenFileDialog();
      dialog.Filter = "XAML file|*.xaml";
      dialog.FileName = OutputFileName;
      if (!string.IsNullOrEmpty(OutputFileName))
        dialog.InitialDirectory = Path.GetDirectoryName(OutputFileName);

      if (dialog.ShowDialog() == true)
      {
        InputFileName = dialog.FileName;
        OutputFileName = Path.Combine(Path.GetDirectoryName(dialog.FileName), string.Format("{0}_p.xaml", Path.GetFileNameWithoutExtension(dialog.FileName)));
      }

      // This runs even when the dialog is cancelled, because both paths may already have come from
      // the registry.
      btnCopy.IsEnabled = !string.IsNullOrEmpty(OutputFileName) && !string.IsNullOrEmpty(InputFileName);
    }

    private void btnOutputBrowse_Click(object sender, RoutedEventArgs e)
    {
      SaveFileDialog dialog = new SaveFileDialog();
      dialog.Filter = "XAML file|*.xaml";
      dialog.FileName = OutputFileName;
      if (!string.IsNullOrEmpty(OutputFileName))
        dialog.InitialDirectory = Path.GetDirectoryName(OutputFileName);

      if (dialog.ShowDialog() == true)
      {
        // Only the output path changes here; the input path is left as it was.
        OutputFileName = dialog.FileName;
      }

      btnCopy.IsEnabled = !string.IsNullOrEmpty(OutputFileName) && !string.IsNullOrEmpty(InputFileName);

    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void btnCopy_Click(object sender, RoutedEventArgs e)
    {
      // TryLoadXAML reads OutputFileName, so it must run after the copy has written that file, and
      // it is skipped when the copy failed.
      if (CopyXAML(InputFileName, OutputFileName))
        TryLoadXAML();
    }

    /// <summary>
    /// Errors are shown in a message box rather than thrown, and nothing is written if loading or
    /// parsing fails; returns whether the copy was written.
    /// </summary>
    public static bool CopyXAML(string inputFileName, string outputFileName)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        // With no resolver, external resources such as DTDs are not fetched while loading.
        doc.XmlResolver = null;
        doc.Load(inputFileName);
        XmlAttribute classAttribute = null;
        foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
        {
          // This matches the qualified name exactly, so the attribute is found only when its
          // prefix is written as "x".
          if (attr.Name == "x:Class")
          {
            classAttribute = attr;
            break;
          }
        }

        XmlNode triggersNode = null;
        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
        {
          // The comparison ignores case and looks only at direct children of the root, and only
          // the first match is kept.
          if (string.Compare(node.Name, "UserControl.Triggers", true) == 0)
          {
            triggersNode = node;
            break;
          }
        }

        // Removal waits until both loops end, so no collection is changed while it is being
        // enumerated.
        if (triggersNode != null)
          doc.DocumentElement.RemoveChild(triggersNode);
        
        if (classAttribute != null)
          doc.DocumentElement.Attributes.Remove(classAttribute);

        // This overwrites any existing file at the output path, including the source itself if
        // both paths are the same.
        doc.Save(outputFileName);
        MessageBox.Show("Source file is copied!", "XAML checker", MessageBoxButton.OK, MessageBoxImage.Information);
        return true;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "XAML checker", MessageBoxButton.OK, MessageBoxImage.Error);
        return false;
      }
    }

    /// <summary>
    /// TryLoadXAML uses this for its LoadCompleted subscription and for CancelAsync on failure.
    /// </summary>
    private XamlReader reader = new XamlReader();

    private void this_Loaded(object sender, RoutedEventArgs e)
    {
      Load();
    }

    private void this_Closing(object sender, CancelEventArgs e)
    {
      Save();
    }

    private void TryLoadXAML()
    {
      try
      {
        using (StreamReader stream = new StreamReader(OutputFileName))
        {
          reader.LoadCompleted += reader_LoadCompleted;
          // The object tree built here is discarded; only whether parsing throws matters.
          XamlReader.Load(stream.BaseStream);
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        reader.CancelAsync();
      }
    }

    void reader_LoadCompleted(object sender, AsyncCompletedEventArgs e)
    {
    }

    private void Save()
    {
      try
      {
        // CreateSubKey opens the key or creates it, so saving also works on the first run.
        using (Microsoft.Win32.RegistryKey keyApp = Registry.CurrentUser.CreateSubKey("Software\\\\PrivaDor-NSK\\\\XAMLChecker"))
        {
          if (keyApp != null)
          {
            keyApp.SetValue("InputFileName", InputFileName);
            keyApp.SetValue("OutputFileName", OutputFileName);
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void Load()
    {
      try
      {
        // OpenSubKey returns null when the key does not exist yet, as on a first run, and the
        // properties then keep their "" defaults.
        using (Microsoft.Win32.RegistryKey keyApp = Registry.CurrentUser.OpenSubKey("Software\\\\PrivaDor-NSK\\\\XAMLChecker"))
        {
          if (keyApp != null)
          {
            // The "" default covers a value that is missing from an existing key.
            InputFileName = keyApp.GetValue("InputFileName", "").ToString();
            OutputFileName = keyApp.GetValue("OutputFileName", "").ToString();
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
      }
      // This runs even after a registry error, so the button matches whatever paths are currently
      // set.
      btnCopy.IsEnabled = !string.IsNullOrEmpty(OutputFileName) && !string.IsNullOrEmpty(InputFileName);
    }

    private void this_Closed(object sender, EventArgs e)
    {
    }
  }
}
