/*
 * Lets the user pick a language, tournament and game from the archive whose address, login and
 * password LoadFile.Decode returns. On OK it downloads that game's JSON and copies its scalar
 * fields into the game, team and roster grids passed in. Changing the tournament or the language
 * makes ListGames refill the game list. Import builds the URI, parses the JSON, and calls Fill for
 * the one-row grids and FillPlayers for the rosters. A failed import turns the dialog result into
 * Cancel.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace BriviTor
{
    /// <summary>
    /// Imports a game from the archive's JSON folder (&lt;address&gt;/&lt;tournament&gt;/json[_en]/&lt;game&gt;.json):
    /// "game" fills the game info, "teams.A/B" the teams and "players.A/B.&lt;number&gt;" the rosters, into the
    /// columns named after the grid plus "_" plus the field, as the live JSON statistics do. Players not in a
    /// roster yet are added to it.
    /// </summary>
    public class ImportJson : SettingDialog
    {
        private readonly ComboBox tournament, game, lang;
        private readonly string[] archive;
        private readonly DataGridView gi, fti, sti, ftp, stp;

        public ImportJson(string DbJsonFN, string PathToTitleDB, string PathToLog, string PhotoFolder, string Tournament, string Game,
            DataGridView GameInfo, DataGridView FTeamInfo, DataGridView STeamInfo, DataGridView FTeamPlayers, DataGridView STeamPlayers)
            : base("Import JSON")
        {
            archive = LoadFile.Decode();
            gi = GameInfo; fti = FTeamInfo; sti = STeamInfo; ftp = FTeamPlayers; stp = STeamPlayers;
            lang = Add("Language:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            lang.Items.AddRange(new object[] { "Русский", "English" });
            // Set before the SelectedIndexChanged handlers are attached, so this choice does not
            // list games yet; ListGames reads it later to choose the json or json_en folder.
            lang.SelectedIndex = Application.CurrentCulture.LCID == 1049 ? 0 : 1;
            tournament = Add("Tournament:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            game = Add("Game:", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            tournament.Items.AddRange(LoadFile.GetTournaments(archive[0], archive[1], archive[2]));
            tournament.SelectedIndexChanged += (s, e) => ListGames();
            lang.SelectedIndexChanged += (s, e) => ListGames();
            // The tournament handler is already attached, so selecting the given tournament fills
            // the game list, and the given game can then be found in it.
            if (tournament.Items.Contains(Tournament)) tournament.SelectedItem = Tournament;
            if (game.Items.Contains(Game)) game.SelectedItem = Game;
            FormClosing += (s, e) =>
            {
                // The dialog still closes; only the result the caller sees becomes Cancel when no
                // game is picked or Import fails.
                if (DialogResult == DialogResult.OK && !Import())
                    DialogResult = DialogResult.Cancel;
            };
        }

        private void ListGames()
        {
            game.Items.Clear();
            if (tournament.SelectedItem != null)
                game.Items.AddRange(LoadFile.GetGames(archive[0], archive[1], archive[2], tournament.SelectedItem.ToString(), lang.SelectedIndex));
        }

        private bool Import()
        {
            if (game.SelectedItem == null) return false;
            // Example: archive[0] "a/", tournament "T", English, game "G" gives
            // "a/T/json_en/G.json"; the first language uses "/json/" instead.
            string uri = archive[0].TrimEnd('/') + "/" + tournament.SelectedItem + "/json" + (lang.SelectedIndex == 1 ? "_en/" : "/") + game.SelectedItem + ".json";
            try
            {
                JToken root = JToken.Parse(LoadFile.GetString(uri, archive[1], archive[2]));
                // Team grids are filled before the rosters because new players copy cell [0,0] of
                // fti or sti; an exception partway leaves the grids filled up to that point.
                Fill(gi, 0, root["game"]);
                Fill(fti, 0, root["teams"]?["A"]);
                Fill(sti, 0, root["teams"]?["B"]);
                FillPlayers(ftp, fti, root["players"]?["A"]);
                FillPlayers(stp, sti, root["players"]?["B"]);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private static void Fill(DataGridView dgv, int row, JToken values)
        {
            if (values == null || dgv.RowCount <= row) return;
            foreach (DataGridViewColumn clm in dgv.Columns)
            {
                // Example: in a grid named G, column "G_Date" takes values["Date"]; only scalar
                // JSON values are written, so missing keys, objects and arrays leave the cell
                // unchanged.
                if (clm.Name.StartsWith(dgv.Name + "_", StringComparison.CurrentCulture) && values[clm.Name.Substring(dgv.Name.Length + 1)] is JValue v)
                    dgv[clm.Index, row].Value = v.Value<string>();
            }
        }

        private static void FillPlayers(DataGridView dgv, DataGridView team, JToken players)
        {
            // The number column has no underscore, so Fill never writes it; rosters without that
            // column are skipped.
            if (players == null || !dgv.Columns.Contains(dgv.Name + "Number")) return;
            foreach (JProperty p in players.Children<JProperty>())
            {
                int row = -1;
                foreach (DataGridViewRow r in dgv.Rows)
                {
                    // There is no break, so with duplicate numbers the last matching row wins; an
                    // empty cell converts to an empty string.
                    if (Convert.ToString(r.Cells[dgv.Name + "Number"].Value) == p.Name) row = r.Index;
                }
                if (row < 0)
                {
                    row = dgv.Rows.Add();
                    // The form's next free ID of both rosters, as Add player takes it.
                    dgv[0, row].Value = ((Form1)dgv.FindForm()).MaxNum++;
                    dgv[1, row].Value = team[0, 0].Value;
                    // The count after the add, so a grid that had three rows gives 4 to the new
                    // one.
                    dgv[2, row].Value = (long)dgv.RowCount;
                    dgv[dgv.Name + "Number", row].Value = p.Name;
                }
                Fill(dgv, row, p.Value);
            }
        }
    }
}
