/*
 * Provides a modal dialog that asks for a computer name, either typed in or picked through the
 * shell's browse-for-computer dialog. Select creates the dialog and records the element it belongs
 * to, then shows it. It returns the typed text on OK or null on cancel. Once the window handle
 * exists, the window is placed just above that element and kept on screen.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SLAppWork;

namespace SLAdsRemover
{
    // SelectComputerDialog.xaml

    public partial class SelectComputerDialog : Window
    {
        public SelectComputerDialog()
        {
            InitializeComponent();
            // The owner is set to whatever window is active, so the dialog stays in front of it
            // while it is modal.
            Owner = Common.WindowHandle.ActiveWindow();
            new WPFTranslation(this);
            // This is called once here so that OK starts disabled while the box is empty, before
            // any TextChanged event fires.
            CheckOk();
            textName.Focus();
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            System.Windows.Point pt = Screen.Position(Target as UIElement);
            Left = pt.X;
            // Subtracting the window height puts the dialog's bottom edge at the target's
            // position, so the dialog opens above the element instead of covering it.
            Top = pt.Y - this.ActualHeight;
            Screen.MoveInScreen(this);
        }

        private void textName_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckOk();
        }

        void CheckOk()
        {
            // OK is enabled only when at least one character is typed; whitespace alone still
            // counts.
            buttonOk.IsEnabled = textName.Text.Length > 0;
        }

        private void buttonBrowse_Click(object sender, RoutedEventArgs e)
        {
            string name = FDOnAir2.Shell32.BrowseForComputer(this);
            // An empty result means the browse dialog was cancelled, so the typed text is kept.
            if (!name.IsEmpty())
                textName.Text = name;
        }

        /// <summary>
        /// Target is set by the object initializer in Select after the constructor has run. It is
        /// first read in Window_SourceInitialized, which happens during ShowDialog.
        /// </summary>
        FrameworkElement Target;

        public static string Select(FrameworkElement target, string name = null)
        {
            SelectComputerDialog wnd = new SelectComputerDialog { Target = target };
            wnd.textName.Text = name;
            bool? ok = wnd.ShowDialog();
            // A null result (the window closed without a button) is treated the same as Cancel.
            if (ok != true)
                return null;
            return wnd.textName.Text;
        }
    }
}
