/*
 * User control that forwards key presses in the assignment text box to the KeyDownCommand of its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorriTix.ViewModels;

namespace LorriTix.Views
{
    /// <summary>
    /// Interaction logic for ShortCutConfigView.xaml
    /// </summary>
    public partial class ShortCutConfigView : UserControl
    {
        private ShortCutConfigViewModel ViewModel
        {
            get { return DataContext as ShortCutConfigViewModel; }
        }

        public ShortCutConfigView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Preview event reaches the command before the text box handles the key. Nothing
        /// happens when DataContext is null or not a ShortCutConfigViewModel.
        /// </summary>
        private void txtBoxAssign_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ShortCutConfigViewModel viewModel = ViewModel;
            if (viewModel != null && viewModel.KeyDownCommand.CanExecute(e))
                viewModel.KeyDownCommand.Execute(e);
        }
    }
}
