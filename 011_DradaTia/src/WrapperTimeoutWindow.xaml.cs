/*
 * A WPF dialog that shows a timeout in a text box and returns the edited number. Typing is
 * filtered so that only text parsing as an Int32 gets through. Clicking OK parses the box into
 * WrapperTimeout and closes with DialogResult true. Until OK is clicked, WrapperTimeout stays 100;
 * the constructor argument only fills the text box.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace DradaTia
{
    public partial class WrapperTimeoutWindow : Window
    {
        public WrapperTimeoutWindow(int timeuot)
        {
            InitializeComponent();
            txtBoxTimeout.Text = timeuot.ToString();
        }

        /// <summary>
        /// A bool dependency property defaulting to true, exposed through a CLR wrapper.
        /// </summary>
        public static readonly DependencyProperty UseOldLookTaskDialogProperty = DependencyProperty.Register("UseOldLookTaskDialog", typeof(bool), typeof(WrapperTimeoutWindow),
            new PropertyMetadata(true));

        public bool UseOldLookTaskDialog
        {
            get { return (bool)this.GetValue(UseOldLookTaskDialogProperty); }
            set { this.SetValue(UseOldLookTaskDialogProperty, value); }
        }

        int _wrapperTimeout = 100;

        public int WrapperTimeout
        {
            get { return _wrapperTimeout; }
        }

        private void RowDefinition_Loaded(object sender, RoutedEventArgs e)
        {
            // Pulls the window back so its left and top edges are not off-screen at negative
            // coordinates.
            if (Left < 0)
                Left = 0;
            if (Top < 0)
                Top = 0;
        }

        private void _okButton_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(txtBoxTimeout.Text))
            {
                // An empty box, or text that fails to parse, such as an overflowing "99999999999",
                // stores 0.
                _wrapperTimeout = 0;
            }
            else if (!Int32.TryParse(txtBoxTimeout.Text, out _wrapperTimeout))
            {
                _wrapperTimeout = 0;
            }

            DialogResult = true;
            Close();
        }

        private void txtBoxTimeout_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int val;
            // Each input chunk must parse as an Int32, so "7" is accepted while "a" and a lone "-"
            // are blocked.
            e.Handled = !String.IsNullOrEmpty(e.Text) && !Int32.TryParse(e.Text, out val);
        }
    }
}
