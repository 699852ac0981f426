/*
 * User control that shows one period's name and both teams' scores. Each value is a dependency
 * property, so it can be bound or styled from XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex
{
    /// <summary>
    /// Interaction logic for PeriodScoreControl.xaml
    /// </summary>
    public partial class PeriodScoreControl : UserControl
    {
        public static readonly DependencyProperty PeriodNameProperty = DependencyProperty.Register("PeriodName", typeof(string),
            typeof(PeriodScoreControl),
            new PropertyMetadata(string.Empty));

        public string PeriodName
        {
            get { return (string)GetValue(PeriodNameProperty); }
            set { SetValue(PeriodNameProperty, value); }
        }

        /// <summary>
        /// The default must be a boxed UInt32, as the (UInt32)0 cast gives. A plain 0 would box as
        /// int, and Register rejects a default whose type differs from the property type. Being
        /// unsigned, the score cannot hold negative values.
        /// </summary>
        public static readonly DependencyProperty Team1ScoreProperty = DependencyProperty.Register("Team1Score", typeof(UInt32),
            typeof(PeriodScoreControl),
            new PropertyMetadata((UInt32)0));

        public UInt32 Team1Score
        {
            get { return (UInt32)GetValue(Team1ScoreProperty); }
            set { SetValue(Team1ScoreProperty, value); }
        }

        public static readonly DependencyProperty Team2ScoreProperty = DependencyProperty.Register("Team2Score", typeof(UInt32),
            typeof(PeriodScoreControl),
            new PropertyMetadata((UInt32)0));

        public UInt32 Team2Score
        {
            get { return (UInt32)GetValue(Team2ScoreProperty); }
            set { SetValue(Team2ScoreProperty, value); }
        }

        public PeriodScoreControl()
        {
            InitializeComponent();
        }
    }
}
