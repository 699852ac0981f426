using System.Windows;
using System.Windows.Controls;

namespace LorriTix
{
    /// <summary>
    /// Interaction logic for PeriodScoreControl.xaml
    /// </summary>
    public partial class PeriodScoreControl : UserControl
    {
        /// <summary>
        /// The dependency properties
        /// </summary>
        public static readonly DependencyProperty PeriodNameProperty = DependencyProperty.Register("PeriodName", typeof(string), typeof(PeriodScoreControl), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Defaults are boxed as uint because Register throws when the default's type differs from
        /// the registered type. The (uint) casts in the getters rely on that same type.
        /// </summary>
        public static readonly DependencyProperty Team1ScoreProperty = DependencyProperty.Register("Team1Score", typeof(uint), typeof(PeriodScoreControl), new PropertyMetadata((uint)0));
        public static readonly DependencyProperty Team2ScoreProperty = DependencyProperty.Register("Team2Score", typeof(uint), typeof(PeriodScoreControl), new PropertyMetadata((uint)0));

        /// <summary>
        /// The Name of the period property for Binding to this
        /// </summary>
        public string PeriodName 
        {
            get { return (string)GetValue(PeriodNameProperty); }
            set { SetValue(PeriodNameProperty, value); }
        }

        /// <summary>
        /// Team1 score value for Binding
        /// </summary>
        public uint Team1Score 
        {
            get { return (uint)GetValue(Team1ScoreProperty); }
            set { SetValue(Team1ScoreProperty, value); }
        }

        /// <summary>
        /// Team2 score value for Binding
        /// </summary>
        public uint Team2Score 
        {
            get { return (uint)GetValue(Team2ScoreProperty); }
            set { SetValue(Team2ScoreProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PeriodScoreControl()
        {
            // The XAML binds to these properties through ElementName=this, so the control needs no
            // DataContext and leaves the inherited one alone.
            InitializeComponent();
        }
    }
}
