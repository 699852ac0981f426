/*
 * Shows one period's row in the score-correction dialog: a name plus two team scores. These are
 * held as dependency properties, which WPF bindings can target. The owner sets them before display
 * and reads the scores back on OK.
 */
using System.Windows;
using System.Windows.Controls;

namespace LandeDex
{
    /// <summary>
    /// Interaction logic for PeriodScoreControl.xaml
    /// </summary>
    public partial class PeriodScoreControl : UserControl
    {
        public string PeriodName
        {
            get { return (string)GetValue(PeriodNameProperty); }
            set { SetValue(PeriodNameProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty PeriodNameProperty =
            DependencyProperty.Register("PeriodName", typeof(string), typeof(PeriodScoreControl), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Unsigned, so a negative score cannot be held; the dialog casts the stored int scores to
        /// and from uint.
        /// </summary>
        public uint Team1Score
        {
            get { return (uint)GetValue(Team1ScoreProperty); }
            set { SetValue(Team1ScoreProperty, value); }
        }

        /// <summary>
        /// The default must be boxed as uint: a plain 0 literal is an int, and Register rejects a
        /// default whose type does not match the property.
        /// </summary>
        public static readonly DependencyProperty Team1ScoreProperty =
            DependencyProperty.Register("Team1Score", typeof(uint), typeof(PeriodScoreControl), new PropertyMetadata((uint)0));

        public uint Team2Score
        {
            get { return (uint)GetValue(Team2ScoreProperty); }
            set { SetValue(Team2ScoreProperty, value); }
        }

        public static readonly DependencyProperty Team2ScoreProperty =
            DependencyProperty.Register("Team2Score", typeof(uint), typeof(PeriodScoreControl), new PropertyMetadata((uint)0));

        public PeriodScoreControl()
        {
            InitializeComponent();
        }
    }
}
