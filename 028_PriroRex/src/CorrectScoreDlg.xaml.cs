/*
 * Dialog that corrects the per-period scores of both teams. When the window loads, it builds one
 * PeriodScoreControl per period while holding the info's lock, then moves the existing buttons
 * grid into the last row. On OK it copies the controls' values back into the two score lists. The
 * _periodScoreCtrls list links the two steps, because the position of each control in it matches
 * the period index it edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PriroRex {
    /// <summary>
    /// Interaction logic for CorrectScoreDlg.xaml
    /// </summary>
    public partial class CorrectScoreDlg : Window {

        private VhlInfoInternal _vhlInfoInternal;
        private List<PeriodScoreControl> _periodScoreCtrls = new List<PeriodScoreControl>();

        public CorrectScoreDlg(VhlInfoInternal vhlInfoInternal) {
            _vhlInfoInternal = vhlInfoInternal;
            InitializeComponent();
        }

        private void CreateLayout() {
            if (_vhlInfoInternal == null) return;
            mainGrid.RowDefinitions.Clear();
            // Clearing Children also removes buttonsGrid, so it is added again right away. Rows
            // and controls are rebuilt from scratch on every call.
            mainGrid.Children.Clear();
            mainGrid.Children.Add(buttonsGrid);
            _periodScoreCtrls.Clear();
            RowDefinition currRow = new RowDefinition();
            currRow.Height = GridLength.Auto;
            mainGrid.RowDefinitions.Add(currRow);

            // The last entry of Team1PeriodsScore gets no row: with a count of 4, rows are made
            // for periods 1 to 3. Team2PeriodsScore is read at the same indexes, so it needs at
            // least as many entries.
            for (int i = 0; i < _vhlInfoInternal.Team1PeriodsScore.Count - 1 && _vhlInfoInternal.Team1PeriodsScore.Count > 0; i++) {
                currRow = new RowDefinition();
                currRow.Height = GridLength.Auto;
                mainGrid.RowDefinitions.Add(currRow);
                PeriodScoreControl periodScoreControl = new PeriodScoreControl();
                Grid.SetColumnSpan(periodScoreControl, 2);
                // Control i goes in row i, and the extra row added before the loop ends up last.
                Grid.SetRow(periodScoreControl, i);
                periodScoreControl.Team1Score = (uint)_vhlInfoInternal.Team1PeriodsScore[i];
                periodScoreControl.Team2Score = (uint)_vhlInfoInternal.Team2PeriodsScore[i];
                periodScoreControl.PeriodName = string.Format(Helper.ResolveString("RenraLio:Strings:Text_GroupBox_Period"), i + 1);
                mainGrid.Children.Add(periodScoreControl);
                _periodScoreCtrls.Add(periodScoreControl);
            }

            // With three period controls there are four rows, so the buttons land in row 3, below
            // rows 0 to 2.
            Grid.SetRow(buttonsGrid, mainGrid.RowDefinitions.Count - 1);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            int i = 0;
            // The scores are written under the info's lock, which the clock thread takes too.
            lock (_vhlInfoInternal) {
                foreach (PeriodScoreControl periodScoreCtrl in _periodScoreCtrls) {
                    // Stops if the score list has shrunk since the layout was built, which keeps
                    // the index in range.
                    if (i >= _vhlInfoInternal.Team1PeriodsScore.Count) break;
                    _vhlInfoInternal.Team1PeriodsScore[i] = (int)periodScoreCtrl.Team1Score;
                    _vhlInfoInternal.Team2PeriodsScore[i] = (int)periodScoreCtrl.Team2Score;
                    i++;
                }
            }

            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        private void Window_Closed(object sender, EventArgs e) {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // The scores are read under the info's lock, which the clock thread takes too.
            lock (_vhlInfoInternal)
                CreateLayout();
        }
    }
}
