/*
 * Modal prompt for a player number: the constructor seeds the value, loading shows it selected in
 * the text box, OK stores a parsed integer and closes with a true result, and Cancel closes with
 * false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex
{
    /// <summary>
    /// Interaction logic for PenaltyNumberDlg.xaml
    /// </summary>
    public partial class PenaltyNumberDlg : Window
    {
        public int PlayerNumber { get { return _playerNumber; } }

        private int _playerNumber = -1;

        public PenaltyNumberDlg(int number = -1)
        {
            _playerNumber = number;

            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A negative seed, such as the default -1, means no number and shows an empty box.
            txtBoxNumber.Text = _playerNumber < 0 ? "" : _playerNumber.ToString();
            txtBoxNumber.Focus();
            txtBoxNumber.SelectAll();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            int number;
            // Any integer text is accepted, negatives included; invalid text keeps the dialog
            // open.
            if (Int32.TryParse(txtBoxNumber.Text, out number) == true)
            {
                _playerNumber = number;
                DialogResult = true;
                Close();
            }
            else
            {
                MessageBox.Show(Helper.ResolveString("RenraLio:Strings:Msg_Err_InvalidNumberFormat"), Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // PlayerNumber still returns the constructor's seed after cancelling.
            DialogResult = false;
            Close();
        }
    }
}
