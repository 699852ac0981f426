/*
 * Displays a list of checked element descriptions under a file name. `FileName` is a dependency
 * property with an empty-string default, so it can be bound from XAML. `Elements` has only a
 * setter and passes its list straight to `elementsList.ItemsSource`.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Interaction logic for AbsentElementControl.xaml
    /// </summary>
    public partial class AbsentElementControl : UserControl
    {
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), 
            typeof(AbsentElementControl), new PropertyMetadata(string.Empty));
        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }
        /// <summary>
        /// Write-only: the list is handed to the items control as it is, and a `List&lt;T&gt;`
        /// raises no change notifications. Items added to it afterwards will not show until a new
        /// list is assigned.
        /// </summary>
        public List<AbsentElementDesc> Elements
        {
            set 
            {
                elementsList.ItemsSource = value;
            }
        }
        public AbsentElementControl()
        {
            InitializeComponent();
        }
    }
}
