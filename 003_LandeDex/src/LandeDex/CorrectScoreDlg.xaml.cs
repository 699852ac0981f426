using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LandeDex
{
    /// <summary>
    /// Interaction logic for CorrectScoreDlg.xaml
    /// </summary>
    public partial class CorrectScoreDlg : Window
    {
        private VhlInfoInternal _vhlInfoInternal;
        private List<PeriodScoreControl> _periodScoreCtrls = new List<PeriodScoreControl>();

        public CorrectScoreDlg(VhlInfoInternal vhlInfoInternal)
        {
            _vhlInfoInternal = vhlInfoInternal;
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the grid on every load. It shows one editable row per period except the last,
        /// plus a final row for the buttons.
        /// </summary>
        private void CreateLayout()
        {
            if (_vhlInfoInternal == null)
                return;
            
            mainGrid.RowDefinitions.Clear();
            mainGrid.Children.Clear();
            // Children.Clear also removed the buttons grid, so it must be re-added before rows are
            // laid out.
            mainGrid.Children.Add(buttonsGrid);
            _periodScoreCtrls.Clear();

            // add the period score rows
            RowDefinition rowDefIf = new RowDefinition();
            // This row and one row per loop pass give as many rows as there are periods. Period i
            // sits in row i, and the buttons take the last row.
            rowDefIf.Height = GridLength.Auto;
            mainGrid.RowDefinitions.Add(rowDefIf);

            // skip last element to be added
            for (int i = 0; _vhlInfoInternal.Team1PeriodsScore.Count > 0 && i < _vhlInfoInternal.Team1PeriodsScore.Count - 1; i++)
            {
                // Team2PeriodsScore is indexed with the same i, so it needs at least as many
                // entries as Team1PeriodsScore.
                rowDefIf = new RowDefinition();
                rowDefIf.Height = GridLength.Auto;
                mainGrid.RowDefinitions.Add(rowDefIf);

                PeriodScoreControl periodScoreCtrl = new PeriodScoreControl();
                periodScoreCtrl.SetValue(Grid.ColumnSpanProperty, 2);
                periodScoreCtrl.SetValue(Grid.RowProperty, i);
                periodScoreCtrl.Team1Score = (uint)_vhlInfoInternal.Team1PeriodsScore[i];
                periodScoreCtrl.Team2Score = (uint)_vhlInfoInternal.Team2PeriodsScore[i];
                periodScoreCtrl.PeriodName = string.Format(Helper.ResolveString("RenbeNix:Strings:Text_GroupBox_Period"), i + 1);

                mainGrid.Children.Add(periodScoreCtrl);
                _periodScoreCtrls.Add(periodScoreCtrl);
            }

            // Example: 3 periods give rows 0 to 2. Periods 1 and 2 use rows 0 and 1, and the
            // buttons use row 2.
            buttonsGrid.SetValue(Grid.RowProperty, mainGrid.RowDefinitions.Count - 1);
        }

        /// <summary>
        /// Controls were added in period order, so index n writes back period n. The last period is
        /// never edited and keeps its stored score. The scores are written under the info's lock,
        /// which the clock thread takes too.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            int cPeriod = 0;

            lock (_vhlInfoInternal)
            {
                foreach (PeriodScoreControl periodScoreCtrl in _periodScoreCtrls)
                {
                    if (cPeriod >= _vhlInfoInternal.Team1PeriodsScore.Count)
                        break;

                    _vhlInfoInternal.Team1PeriodsScore[cPeriod] = (int)periodScoreCtrl.Team1Score;
                    _vhlInfoInternal.Team2PeriodsScore[cPeriod] = (int)periodScoreCtrl.Team2Score;

                    cPeriod++;
                }
            }

            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The scores are read under the info's lock, which the clock thread takes too.
            lock (_vhlInfoInternal)
                CreateLayout();
        }
    }
}
