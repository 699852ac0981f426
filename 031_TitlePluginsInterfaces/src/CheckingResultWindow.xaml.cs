/*
 * Dialog that shows the result of a template check. The constructor passes the file name and the
 * element list to the embedded `AbsentElementControl`.
 */
using System.Collections.Generic;
using System.Windows;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Interaction logic for CheckingResultWindow.xaml
    /// </summary>
    public partial class CheckingResultWindow : Window
    {
        #region Constructors
        public CheckingResultWindow(List<AbsentElementDesc> absentElements, string fileName)
        {
            InitializeComponent();
            absentElementCtrl.FileName = fileName;
            absentElementCtrl.Elements = absentElements;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The window's only button just closes the window; the window returns no result.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
