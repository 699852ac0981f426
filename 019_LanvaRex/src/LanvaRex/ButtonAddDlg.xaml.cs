/*
 * RowCount and ColumnCount are dependency properties, so the dialog's XAML can bind inputs to
 * them. Both start at 1. OK only sets DialogResult, after which the caller reads the two counts.
 */
using System.Windows;

namespace LanvaRex
{
    /// <summary>
    /// Asks for the number of rows and columns of the button grid.
    /// </summary>
    public partial class ButtonAddDlg : Window
    {
        /// <summary>
        /// The metadata gives only the default value of 1.
        /// </summary>
        public static readonly DependencyProperty RowCountProperty =
            DependencyProperty.Register("RowCount", typeof(int), typeof(ButtonAddDlg), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnCountProperty =
            DependencyProperty.Register("ColumnCount", typeof(int), typeof(ButtonAddDlg), new PropertyMetadata(1));

        public int RowCount
        {
            get { return (int)GetValue(RowCountProperty); }
            set { SetValue(RowCountProperty, value); }
        }

        public int ColumnCount
        {
            get { return (int)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        public ButtonAddDlg()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a window shown with ShowDialog, which then
            // returns true.
            DialogResult = true;
        }
    }
}
