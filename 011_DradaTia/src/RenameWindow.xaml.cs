/*
 * Asks for a new object name. Empty text, and any character that is invalid in file names or paths
 * or is a path, volume or list separator, is rejected with a message and the focus goes back to
 * the text box. On success the trimmed text is stored in ObjectName and the dialog closes with a
 * true result; after a cancel ObjectName stays null.
 */
using System.IO;
using System.Linq;
using System.Windows;

namespace DradaTia
{
    /// <summary>
    /// Логика взаимодействия для RenameWindow.xaml
    /// </summary>
    public partial class RenameWindow : Window
    {
        private string _objectName;

        public RenameWindow(string title, string label, string objName)
        {
            InitializeComponent();

            Title = title;
            _nameTextBlock.Text = label;
            _nameTextBox.Text = objName;
        }

        public string ObjectName
        {
            get
            {
                return _objectName;
            }
        }

        /// <summary>
        /// Besides returning the result, this shows the error for the character and focuses the
        /// text box, so each caller returns at the first character found and only one message
        /// appears.
        /// </summary>
        private bool ContainsInvalidSymbol(char ch)
        {
            bool contains = _nameTextBox.Text.Contains(ch);

            if (contains == true)
            {
                MessageBox.Show(string.Format(StringResources.Err_InvalidChar, ch), StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
                _nameTextBox.Focus();
            }

            return contains;
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            // Tests the untrimmed text; only null or empty text is rejected here, and trimming
            // happens just before the name is stored.
            if (string.IsNullOrEmpty(_nameTextBox.Text))
            {
                MessageBox.Show(this, StringResources.EmptyNameError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
                _nameTextBox.Focus();
                return;                
            }

            // проверка на недопустимые символы
            
            char[] invalid_name_chars = Path.GetInvalidFileNameChars();

            foreach (char ch  in invalid_name_chars)
            {
                if (ContainsInvalidSymbol(ch) == true)
                {
                    return;
                }
            }

            char[] invalid_path_chars = Path.GetInvalidPathChars();

            foreach (char ch in invalid_path_chars)
            {
                if (ContainsInvalidSymbol(ch) == true)
                {
                    return;
                }
            }

            // These separators ('\\', '/', ';' and ':' on Windows) may also be in the lists above;
            // checking a character twice does no harm because the first match returns.
            if (ContainsInvalidSymbol(Path.DirectorySeparatorChar) == true)
            {
                return;
            }

            if (ContainsInvalidSymbol(Path.AltDirectorySeparatorChar) == true)
            {
                return;
            }

            if (ContainsInvalidSymbol(Path.PathSeparator) == true)
            {
                return;
            }

            if (ContainsInvalidSymbol(Path.VolumeSeparatorChar) == true)
            {
                return;
            }

            // Leading and trailing spaces are removed from the stored name, for example " Feed 1 "
            // becomes "Feed 1".
            _objectName = _nameTextBox.Text.Trim();

            DialogResult = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Left < 0.0)
            {
                this.Left = 0.0;
            }

            if (this.Top < 0.0)
            {
                this.Top = 0.0;
            }

            // Focuses the text box so the user can type at once.
            _nameTextBox.Focus();
        }
    }
}
