/*
 * Extends the Xceed integer spinner so that typed text can be rejected by a pattern and so that
 * the inner text box honours MaxLength.
 */
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace DRANEZA.Common.Controls
{
    public class IntegerUpDown : Xceed.Wpf.Toolkit.IntegerUpDown
    {
        public static readonly DependencyProperty RegExStringProperty = DependencyProperty.Register("RegExString", typeof(string),
                                                                typeof(IntegerUpDown), new PropertyMetadata(string.Empty));

        public string RegExString
        {
            get { return (string)GetValue(RegExStringProperty); }
            set { SetValue(RegExStringProperty, value); }
        }

        public IntegerUpDown()
        {
            this.PreviewTextInput += IntegerUpDown_PreviewTextInput;
        }

        void IntegerUpDown_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The template's TextBox may not exist yet, so MaxLength is copied onto it on each
            // keystroke rather than once in the constructor.
            if (this.TextBox != null)
            {
                this.TextBox.MaxLength = this.MaxLength;
            }

            // Typed text that matches RegExString is marked handled and so rejected; the pattern
            // lists what to block, and an empty one blocks nothing.
            if (!string.IsNullOrEmpty(RegExString))
            {
                // The pattern is compiled on every input and is unanchored, so "[^0-9]" blocks any
                // typed text that contains a non-digit; an invalid pattern throws from this
                // handler.
                Regex r = new Regex(RegExString);
                e.Handled = r.IsMatch(e.Text);
            }
        }
    }
}
