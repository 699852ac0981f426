using System.Windows;
using System.Windows.Media;

namespace LanvaRex
{
    /// <summary>
    /// Edits the colours of the given options in place; the caller hands in a clone and takes
    /// Options back on OK.
    /// </summary>
    public partial class GeneralOptionsDlg : Window
    {
        private GeneralOptions _options;

        public GeneralOptions Options
        {
            get { return _options; }
        }

        public GeneralOptionsDlg(GeneralOptions options)
        {
            _options = options ?? new GeneralOptions();
            InitializeComponent();
            SetButtonColors();
        }

        private void SetButtonColors()
        {
            btnDefaultClr.Background = _options.BtnDefaultBrush;
            btnDeactiveClr.Background = _options.BtnDeactiveBrush;
            btnErrorClr.Background = _options.BtnErrorBrush;
        }

        /// <summary>
        /// Asks for a colour in the Windows Forms colour dialog; the brush is kept when cancelled.
        /// </summary>
        private static SolidColorBrush ChooseColor(SolidColorBrush brush)
        {
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
            dlg.Color = System.Drawing.Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
            if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return brush;
            return new SolidColorBrush(Color.FromArgb(dlg.Color.A, dlg.Color.R, dlg.Color.G, dlg.Color.B));
        }

        private void btnDefault_Click(object sender, RoutedEventArgs e)
        {
            _options.BtnDefaultBrush = ChooseColor(_options.BtnDefaultBrush);
            SetButtonColors();
        }

        private void btnDeactive_Click(object sender, RoutedEventArgs e)
        {
            _options.BtnDeactiveBrush = ChooseColor(_options.BtnDeactiveBrush);
            SetButtonColors();
        }

        private void btnError_Click(object sender, RoutedEventArgs e)
        {
            _options.BtnErrorBrush = ChooseColor(_options.BtnErrorBrush);
            SetButtonColors();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
