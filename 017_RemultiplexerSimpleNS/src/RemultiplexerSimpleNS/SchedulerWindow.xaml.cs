/*
 * Dialog that shows a SchedulerDesc: the descriptor becomes the grid's data context, so bound
 * controls work on that same object, and OK closes with DialogResult true.
 */
using System.Windows;
using System.Windows.Controls;
using SLGraphClient;

namespace RemultiplexerSimpleNS
{
    /// <summary>
    /// Interaction logic for SchedulerWindow.xaml
    /// </summary>
    public partial class SchedulerWindow : Window
    {
        private SchedulerDesc _schedulerDesc;
        public SchedulerDesc SchedulerDesc { get { return _schedulerDesc; } }

        public SchedulerWindow(SchedulerDesc schedulerDesc)
        {
            InitializeComponent();
            _schedulerDesc = schedulerDesc;
            mainGrid.DataContext = _schedulerDesc;

        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }


    }
}
