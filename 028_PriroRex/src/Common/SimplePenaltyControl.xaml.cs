/*
 * Adds and removes penalties on the shared VhlInfo using three text inputs (player number,
 * duration, optional penalty ID) and a team checkbox, while lbPenalties lists VhlInfo.Penalties.
 * Adding goes through VhlInfo.AddPenalty. Removing edits VhlInfo.LocalPenalties and then calls
 * UpdateAllLocalPenalties. UseLocalPenalties and UsePenaltyID are public so MainWindow can change
 * them after construction, and both handlers read them on every click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PriroRex.Common
{
    /// <summary>
    /// Interaction logic for SimplePenaltyControl.xaml
    /// </summary>
    public partial class SimplePenaltyControl : UserControl
    {
        private TimeMgr _timeMgr;
        private DatabaseMgr _dataBaseMgr;
        private VhlInfo VhlInfo { get; set; }

        /// <summary>
        /// Passed to AddPenalty. MainWindow sets it true when the board is off or board penalties
        /// are disabled.
        /// </summary>
        public bool UseLocalPenalties { get; set; }
        /// <summary>
        /// Turns on the ID input when adding and the per-entry match when removing.
        /// </summary>
        public bool UsePenaltyID { get; set; }

        public SimplePenaltyControl(TimeMgr timeMgr, DatabaseMgr dataBaseMgr, bool bUseLocalPenalty, bool bUsePenaltyID)
		{
			InitializeComponent();
            _timeMgr = timeMgr;
            _dataBaseMgr = dataBaseMgr;
            UseLocalPenalties = bUseLocalPenalty;
            UsePenaltyID = bUsePenaltyID;

            if (_timeMgr != null)
            {
                VhlInfo = _timeMgr.VhlInfoInternal;
                DataContext = VhlInfo;
            }
		}

		public void Initialize()
		{			
		}

		public void Deinitialize()
		{            
		}

        private void bAddPenalty_Click(object sender, RoutedEventArgs e)
        {
            // No penalty is added while the current game section is Unknown.
            if (VhlInfo.GameCurSection == EnumGameDataSection.Unknown) return;

            int nPlayerPenalty;
            // The player number must parse as an int; otherwise the click is dropped and the
            // inputs keep their text.
            if (!int.TryParse(tbPlayerPenalty_Input.Text.Trim(), out nPlayerPenalty))
                return;

            uint nPenaltyDur;
            string strDur = tbPlayerPenaltyDuration_Input.Text.Trim();
            // An empty duration defaults to 2, and text that is not an unsigned integer, such as
            // -1, aborts the add. Example: "5" gives 5 and "" gives 2.
            if (strDur.Length == 0)
                nPenaltyDur = 2;
            else
            {
                uint ui = 0;
                if (!uint.TryParse(strDur, out ui))
                    return;

                nPenaltyDur = ui;
            }
            
            if (UsePenaltyID)
            {
                string strID = tbPenaltyID_Input.Text.Trim();
                // An empty ID is sent as 0. The last argument is "" for local penalties and null
                // otherwise.
                if (strID.Length == 0)
                    VhlInfo.AddPenalty(nPlayerPenalty, (bool)cbDH_AG_Pen.IsChecked, nPenaltyDur, UseLocalPenalties, 0, UseLocalPenalties ? "" : null);
                else
                {
                    uint ui;
                    if (!uint.TryParse(strID, out ui))
                        return;
                    VhlInfo.AddPenalty(nPlayerPenalty, (bool)cbDH_AG_Pen.IsChecked, nPenaltyDur, UseLocalPenalties, ui, UseLocalPenalties ? "" : null);
                }
             }
            else
                VhlInfo.AddPenalty(nPlayerPenalty, (bool)cbDH_AG_Pen.IsChecked, nPenaltyDur, UseLocalPenalties, 0,  null);

            // The inputs are cleared only on a completed add; every early return above leaves them
            // intact.
            tbPlayerPenalty_Input.Text = "";
            tbPlayerPenaltyDuration_Input.Text = "";
            if (UsePenaltyID)
                tbPenaltyID_Input.Text = "";
        }

        private void bRemovePenalty_Click(object sender, RoutedEventArgs e)
        {
            int selPenaltyIndex = lbPenalties.SelectedIndex;
            // With IDs, only the local entry that equals the selected penalty in ID, team, player
            // and time is removed. A selected row with ID 0, or no selection at all, matches
            // nothing.
            if (UsePenaltyID)
            {
                ui32PenaltyInfo selPenalty = null;
                if (selPenaltyIndex >= 0 && VhlInfo.Penalties.Count > selPenaltyIndex)
                {
                    selPenalty = VhlInfo.Penalties.ElementAt(selPenaltyIndex);
                    if (selPenalty.szPenNum==0)
                    {                        
                        selPenalty = null;
                    }
                }

                var pi = selPenalty != null ? VhlInfo.LocalPenalties.FirstOrDefault(p => p.szPenNum == selPenalty.szPenNum && p.bOwnTeam == selPenalty.bOwnTeam
                    && p.szNumPlayer == selPenalty.szNumPlayer && p.ui32PenTime == selPenalty.ui32PenTime) : null;
                // UpdateAllLocalPenalties runs only when an entry was actually removed.
                if (VhlInfo.LocalPenalties.Remove(pi))
                    VhlInfo.UpdateAllLocalPenalties();
            }
            else
            {
                // Without IDs, one click clears every local penalty, whatever is selected.
                VhlInfo.LocalPenalties.Clear();
                VhlInfo.UpdateAllLocalPenalties();
            }

            // Reads Penalties after the update, copies the entry now at the old index into the
            // inputs, then selects the first row.
            if (selPenaltyIndex >= 0 && VhlInfo.Penalties.Count > selPenaltyIndex)
            {
                if (UsePenaltyID)
                    tbPenaltyID_Input.Text = String.Format("{0}", VhlInfo.Penalties.ElementAt(selPenaltyIndex).szPenNum);
                tbPlayerPenalty_Input.Text = String.Format("{0}", VhlInfo.Penalties.ElementAt(selPenaltyIndex).szNumPlayer);
                tbPlayerPenaltyDuration_Input.Text = String.Format("{0}", VhlInfo.Penalties.ElementAt(selPenaltyIndex).ui32PenTime);
                cbDH_AG_Pen.IsChecked = VhlInfo.Penalties.ElementAt(selPenaltyIndex).bOwnTeam != 0;
                lbPenalties.SelectedIndex = 0;
            }
        }

        private void lbPenalties_MouseDoubleClick(object sender, SelectionChangedEventArgs e)
        {
            // Copies the selected penalty's fields into the inputs for editing. The ID box is
            // filled only when IDs are in use.
            int selPenaltyIndex = lbPenalties.SelectedIndex;
            if (selPenaltyIndex >= 0 && VhlInfo.Penalties.Count > selPenaltyIndex)
            {
                if (UsePenaltyID)
                    tbPenaltyID_Input.Text = String.Format("{0}", VhlInfo.Penalties.ElementAt(selPenaltyIndex).szPenNum);
                tbPlayerPenalty_Input.Text = String.Format("{0}", VhlInfo.Penalties.ElementAt(selPenaltyIndex).szNumPlayer);
                tbPlayerPenaltyDuration_Input.Text = String.Format("{0}", VhlInfo.Penalties.ElementAt(selPenaltyIndex).ui32PenTime);
                cbDH_AG_Pen.IsChecked = VhlInfo.Penalties.ElementAt(selPenaltyIndex).bOwnTeam != 0;
            }
        }
	}
}
