/*
 * Dialog that builds one ShootoutControl per grid row for each team and resets them all to Initial
 * when it opens. The number of rows in each grid sets how many shootout slots it writes.
 */
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using WPFLocalizeExtension.Extensions;
using System.Windows.Threading;

namespace PriroRex
{
    /// <summary>
    /// Interaction logic for ShootoutsDlg.xaml
    /// </summary>
    public partial class ShootoutsDlg : Window
    {
        public static readonly DependencyProperty Team1NameProperty = DependencyProperty.Register("Team1Name", typeof(string),
            typeof(ShootoutsDlg),
            new PropertyMetadata(string.Empty));

        public string Team1Name
        {
            get
            {
                return (string)GetValue(Team1NameProperty);
            }
            set
            {
                SetValue(Team1NameProperty, value);
            }
        }
        public static readonly DependencyProperty Team2NameProperty = DependencyProperty.Register("Team2Name", typeof(string),
            typeof(ShootoutsDlg),
            new PropertyMetadata(string.Empty));

        public string Team2Name
        {
            get
            {
                return (string)GetValue(Team2NameProperty);
            }
            set
            {
                SetValue(Team2NameProperty, value);
            }
        }

        private TimeMgr _timeMgr;

        /// <summary>
        /// InitializeComponent must run first because it creates the grids. Reset then runs after
        /// the controls exist, so opening the dialog sets every slot it covers back to Initial.
        /// </summary>
        public ShootoutsDlg(TimeMgr timeMgr)
        {
            _timeMgr = timeMgr;
            InitializeComponent();

            InitializeCtrls();
            Reset();
        }

        /// <summary>
        /// Team 1 rows use team index 0 and team 2 rows use index 1, and each row index doubles as
        /// the state index. Each title fills the localized format with a 1-based number, e.g. row 0
        /// gives 1. Clearing first keeps the grids holding only ShootoutControls, which Reset
        /// relies on.
        /// </summary>
        private void InitializeCtrls()
        {
            team1Grid.Children.Clear();
            for (int i = 0; i < team1Grid.RowDefinitions.Count; i++)
            {
                ShootoutControl ctrl = new ShootoutControl(_timeMgr, 0, i);
                ctrl.Title = string.Format(Helper.ResolveString("RenraLio:Strings:Title_Shootout"), (i + 1));
                Grid.SetRow(ctrl, i);
                team1Grid.Children.Add(ctrl);
            }

            team2Grid.Children.Clear();
            for (int i = 0; i < team2Grid.RowDefinitions.Count; i++)
            {
                ShootoutControl ctrl = new ShootoutControl(_timeMgr, 1, i);
                ctrl.Title = string.Format(Helper.ResolveString("RenraLio:Strings:Title_Shootout"), (i + 1));
                Grid.SetRow(ctrl, i);
                team2Grid.Children.Add(ctrl);
            }
        }

        /// <summary>
        /// Each child is cast with as and used without a null check, so any other element in either
        /// grid would throw here.
        /// </summary>
        private void Reset()
        {
            foreach (System.Windows.UIElement child in team1Grid.Children)
            {
                ShootoutControl ctrl = child as ShootoutControl;
                ctrl.Reset();
            }
            foreach (System.Windows.UIElement child in team2Grid.Children)
            {
                ShootoutControl ctrl = child as ShootoutControl;
                ctrl.Reset();
            }
        }
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Setting DialogResult is only valid for a window opened with ShowDialog; otherwise WPF
        /// throws InvalidOperationException.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
