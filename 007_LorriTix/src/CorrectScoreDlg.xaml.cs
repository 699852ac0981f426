using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LorriTix
{
    /// <summary>
    /// Edits the scores of the finished periods, and of the current one too when its score was worked
    /// out from the board rather than read; they are written back through CorrectTeamsPeriodsScores.
    /// </summary>
    public partial class CorrectScoreDlg : Window
    {
        private readonly VhlInfoInternal _vhlInfoInternal;
        private readonly bool _someIntelectWasUsed;
        private readonly List<PeriodScoreControl> _periodScoreCtrls = new List<PeriodScoreControl>();

        public CorrectScoreDlg(VhlInfoInternal vhlInfoInternal, bool someIntelectWasUsed)
        {
            _vhlInfoInternal = vhlInfoInternal;
            _someIntelectWasUsed = someIntelectWasUsed;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lock (_vhlInfoInternal)
            {
                int count = _vhlInfoInternal.Period - (_someIntelectWasUsed ? 0 : 1);
                for (int i = 0; i < count && i < _vhlInfoInternal.Team1PeriodsScore.Count && i < _vhlInfoInternal.Team2PeriodsScore.Count; i++)
                {
                    mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    var periodScoreControl = new PeriodScoreControl
                    {
                        PeriodName = string.Format(Helper.ResolveString("SLBasketballFIBAReferee:Strings:Text_GroupBox_Period"), i + 1),
                        Team1Score = (uint)_vhlInfoInternal.Team1PeriodsScore[i],
                        Team2Score = (uint)_vhlInfoInternal.Team2PeriodsScore[i]
                    };
                    Grid.SetRow(periodScoreControl, i);
                    mainGrid.Children.Add(periodScoreControl);
                    _periodScoreCtrls.Add(periodScoreControl);
                }
            }
            Grid.SetRow(buttonsPanel, mainGrid.RowDefinitions.Count - 1);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            lock (_vhlInfoInternal)
            {
                var team1Scores = new List<int>(_vhlInfoInternal.Team1PeriodsScore);
                var team2Scores = new List<int>(_vhlInfoInternal.Team2PeriodsScore);
                // The period may have been lowered while the dialog was open, which drops the later
                // periods' scores; their edits are dropped with them.
                for (int i = 0; i < _periodScoreCtrls.Count && i < team1Scores.Count && i < team2Scores.Count; i++)
                {
                    team1Scores[i] = (int)_periodScoreCtrls[i].Team1Score;
                    team2Scores[i] = (int)_periodScoreCtrls[i].Team2Score;
                }
                _vhlInfoInternal.CorrectTeamsPeriodsScores(team1Scores, team2Scores);
            }
            DialogResult = true;
        }
    }
}
