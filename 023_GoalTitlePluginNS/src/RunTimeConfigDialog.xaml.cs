/*
 * Code-behind for a WPF settings window with two boolean dependency properties, ShowOnStart and
 * ShowFastDelete, both defaulting to false. The OK and Cancel handlers set DialogResult to true or
 * false and close the window, so a caller opening it with ShowDialog gets that value back and can
 * then read the two properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace GoalTitlePluginNS
{
    /// <summary>
    /// Логика взаимодействия для RunTimeConfigDialog.xaml
    /// </summary>
    public partial class RunTimeConfigDialog : Window
    {
        /// <summary>
        /// Registered as dependency properties so XAML bindings can target them; WPF sets such
        /// values through SetValue directly, so code added to the wrapper setters below would be
        /// bypassed.
        /// </summary>
        public static readonly DependencyProperty ShowOnStartProperty =
            DependencyProperty.Register
            (
                "ShowOnStart",
                typeof(bool),
                typeof(RunTimeConfigDialog),
                new PropertyMetadata(false)
            );

        public static readonly DependencyProperty ShowFastDeleteProperty = DependencyProperty.Register
            (
                "ShowFastDelete",
                typeof(bool),
                typeof(RunTimeConfigDialog),
                new PropertyMetadata(false)
            );

        //---------------------------------------------------------------------------------------------
        public RunTimeConfigDialog()
        {
            InitializeComponent();
        }

        public bool ShowOnStart
        {
            get{ return (bool)GetValue(RunTimeConfigDialog.ShowOnStartProperty); }
            set{ SetValue(RunTimeConfigDialog.ShowOnStartProperty, value); }
        }

        public bool ShowFastDelete
        {
            get{ return (bool)GetValue(RunTimeConfigDialog.ShowFastDeleteProperty); }
            set{ SetValue(RunTimeConfigDialog.ShowFastDeleteProperty, value); }
        }

        private void btnOk_Click( object sender, RoutedEventArgs e )
        {
            // Setting DialogResult is valid only for a window shown with ShowDialog, and it
            // already closes that window.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click( object sender, RoutedEventArgs e )
        {
            DialogResult = false;
            Close();
        }
    }
}
