/*
 * A dialog that loads a sports database dump into an in-memory SQLite connection, shows its teams
 * and players, and on OK copies the chosen team and its players into two grids owned by the
 * caller. When the form is shown, OpenOrad turns the dump into tables, and FillDB builds the grid
 * columns, the team-id filter and the team rows. Entering a team row selects its id in the filter,
 * and that filter reloads the player grid. button1_Click then fills the caller's grids, finds or
 * downloads player photos, and writes a roster CSV and possibly logo.csv. The connection, the dump
 * file name and the language choice are static, so every instance of the dialog shares them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Community.CsharpSqlite;
using Community.CsharpSqlite.SQLiteClient;
using Newtonsoft.Json;

namespace BriviTor
{
	public class ImportOrad : Form
	{
		/// <summary>
		/// One connection is shared by all instances; closing it discards the in-memory tables,
		/// which is why the reload paths close it before calling OpenOrad.
		/// </summary>
		private static SqliteConnection SC = new SqliteConnection("Uri=file::memory:, Version=3");

		/// <summary>
		/// Set by the constructor only while empty, so the first name given is kept until the
		/// toolbar reload clears it.
		/// </summary>
		private static string dbOradFN = "";

		/// <summary>
		/// -1 means no language has been chosen yet; the first Load picks one from the current
		/// culture, and later instances reuse it.
		/// </summary>
		private static int langselect = -1;

		private DataGridView teamGrid;

		private DataGridView playersGrid;

		private IContainer components;

		private ToolStripContainer toolStripContainer1;

		private SplitContainer splitContainer1;

		private DataGridView dgvTeams;

		private DataGridView dgvPlayers;

		private ToolStrip toolStrip1;

		private ToolStripComboBox Lng;

		private Panel panel1;

		private ToolStripButton toolStripButton1;

		private Button button2;

		private Button button1;

		private ToolStripSeparator toolStripSeparator1;

		private ProgressBar progressBar1;

		private ToolStripSeparator toolStripSeparator2;

		private ToolStripLabel toolStripLabel1;

		private ToolStripComboBox iDTeamSelect;

		/// <summary>
		/// Directory of the title database; it is the root for the BASE folders, logo.csv and the
		/// roster CSV.
		/// </summary>
		private string pathToTitleDB = "";

		private string pathToLogo = "";

		/// <summary>
		/// Short name of the last imported team; it names the team folder and the roster file.
		/// </summary>
		private string teamName = "";

		/// <summary>
		/// Base URL for downloading player photos; it is set only for non-file sources, and while
		/// it is empty no download is tried.
		/// </summary>
		private string photoNet = "";

		private string password = "";

		private string login = "";

		/// <summary>
		/// Absolute photo folder, set by button1_Click; the grid cells get paths relative to the
		/// title directory instead.
		/// </summary>
		public string PathToPhoto { get; set; }

		public string PathToTeamFolder
		{
			get
			{
				var teamFolder = Path.Combine(pathToTitleDB, "BASE\\" + teamName);
				// A team name that would leave BASE, for example one containing "..\", falls back
				// to BASE itself.
				return IsInsideFolder(Path.Combine(pathToTitleDB, "BASE"), teamFolder) ? teamFolder : Path.Combine(pathToTitleDB, "BASE");
			}
		}

		/// <summary>
		/// Both paths are made absolute and a separator is added to the base, so "C:\T\BASE" does
		/// not match "C:\T\BASE2\x". An empty base means the current directory, and the match
		/// ignores case.
		/// </summary>
		private static bool IsInsideFolder(string baseFolder, string path)
		{
			try
			{
				var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				// Paths that GetFullPath rejects, such as ones with invalid characters, count as
				// outside.
				return false;
			}
		}

		/// <summary>
		/// PathToTitleDB is a file path, and only its directory is kept; SelectTeam and
		/// SelectPlayers are the caller's grids that button1_Click fills.
		/// </summary>
		public ImportOrad(string DbOradFN, string PathToTitleDB, string PathToLogo, DataGridView SelectTeam, DataGridView SelectPlayers)
		{
			InitializeComponent();
			if (string.IsNullOrEmpty(dbOradFN))
			{
				dbOradFN = DbOradFN;
			}
			pathToTitleDB = Path.GetDirectoryName(PathToTitleDB);
			pathToLogo = PathToLogo;
			teamGrid = SelectTeam;
			playersGrid = SelectPlayers;
		}

		private void ImportOrad_Load(object sender, EventArgs e)
		{
			if (langselect == -1)
			{
				// LCID 1049 selects the first language entry, and any other culture selects the
				// second.
				langselect = Application.CurrentCulture.LCID == 1049 ? 0 : 1;
			}
			Lng.SelectedIndex = langselect;
		}

		private void OpenOrad()
		{
			var inOradDatabase = false;
			var statementKind = 0;
			var dumpLines = new string[0];
			// Index 0 holds the dump location, 1 and 2 the login and password passed to every
			// download, and 3 the sub-path of the photo folder.
			var source = LoadFile.Decode();
			var isXml = true;
			if (source[0].EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
			{
				dumpLines = LoadFile.GetDump(source[0], source[1], source[2]);
			}
			else
			{
				dumpLines = LoadFile.GetDump(source[0] + (source[0].EndsWith(".sql", StringComparison.CurrentCultureIgnoreCase) ? "" : (source[0].EndsWith("/") ? "" : "/") + "orad.sql"),
					source[1],
					source[2]);
				isXml = false;
			}

			if (!source[0].StartsWith("file://"))
			{
				photoNet = source[0] + "/" + source[3] + "/";
				login = source[1];
				password = source[2];
			}

			if (isXml)
			{
				var stringBuilder = new StringBuilder();
				foreach (var line in dumpLines)
				{
					stringBuilder.AppendLine(line);
				}

				var xmlDocument = new System.Xml.XmlDocument();
				xmlDocument.LoadXml(stringBuilder.ToString());
			}
			else
			{
				var statement = "";
				foreach (var line in dumpLines)
				{
					if (line.StartsWith("--"))
					{
						// Statements are ignored until a comment line naming the orad database
						// appears; the connection opens there.
						if (line.IndexOf("Database: orad") > 0)
						{
							SC.Open();
							inOradDatabase = true;
						}
					}
					else if (!line.StartsWith("/*") && inOradDatabase)
					{
						// A kind is chosen only when no statement is pending: 1 for CREATE TABLE,
						// 2 for INSERT INTO. Other lines outside a statement are skipped, and
						// continuation lines keep the current kind.
						statementKind = statementKind == 0 ? line.StartsWith("CREATE TABLE") ? 1 : line.StartsWith("INSERT INTO") ? 2 : statementKind : statementKind;
						if (statementKind == 0)
						{
							continue;
						}

						// Lines are joined with no separator, so a statement split across lines is
						// rebuilt as one string.
						statement += line;
						// A CREATE ends at ") ENGINE" and an INSERT at ");". Substring(0, endIndex +
						// 2) keeps ") " for a CREATE, dropping the table options that follow, and
						// keeps ");" for an INSERT.
						var endIndex = statement.StartsWith("CREATE") ? statement.IndexOf(") ENGINE") : statement.IndexOf(");");
						if (endIndex <= -1)
						{
							// The terminator has not arrived yet, so the text is kept and later
							// lines are added to it.
							continue;
						}

						// Any statement mentioning the `schedule` table is dropped whole.
						if (statement.IndexOf(" `schedule`") > 0)
						{
							statement = "";
							statementKind = 0;
							continue;
						}

						statement = statement.Substring(0, endIndex + 2);
						if (statementKind == 1)
						{
							using (var createCommand = SC.CreateCommand())
							{
								createCommand.CommandText = statement;
								// The CREATE text runs unchanged apart from the trimmed options,
								// backtick-quoted names included.
								createCommand.ExecuteNonQuery();
							}
						}

						if (statementKind == 2)
						{
							// Adding 7 skips "VALUES" and the space after it. For "INSERT INTO `t`
							// VALUES (1,'a'),(2,'b');" the head is "INSERT INTO `t` VALUES ", and
							// the trim leaves "1,'a'),(2,'b'", which splits into "1,'a'" and
							// "2,'b'".
							var valuesStart = statement.IndexOf("VALUES") + 7;
							var insertHead = statement.Substring(0, valuesStart);
							statement = statement.Substring(valuesStart).Trim(" ();".ToCharArray());
							var rows = statement.Split(new[]
							{
								"),("
							}, StringSplitOptions.RemoveEmptyEntries);
							using (var insertCommand = SC.CreateCommand())
							{
								// The command becomes, for two values, "INSERT INTO `t` VALUES
								// (@p0, @p1)", and every parameter is bound as text.
								var commandText = insertHead + "(";
								// The parameter count comes from the values of the first row, and
								// every later row is bound by splitting it the same way.
								var valueCount = SplitValues(rows[0]).Length;
								for (var j = 0; j < valueCount; j++)
								{
									commandText += $"@p{j}" + (j < valueCount - 1 ? ", " : ")");
									insertCommand.Parameters.Add(new SqliteParameter($"@p{j}", DbType.AnsiString));
								}

								insertCommand.CommandText = commandText;
								foreach (var row in rows)
								{
									var valueIndex = 0;
									foreach (var value in SplitValues(row))
									{
										// Only the enclosing quotes are removed; backslash escapes
										// stay in the stored text.
										insertCommand.Parameters[$"@p{valueIndex++}"].Value = value.Trim('\'');
									}

									try
									{
										insertCommand.ExecuteNonQuery();
									}
									catch (Exception ex)
									{
										// A failing row is reported with the command text, and the
										// loop goes on with the next row.
										MessageBox.Show(this, ex.Message + "\r\n" + insertCommand.CommandText);
									}
								}
							}
						}

						// The buffer and kind are reset after each complete statement, so the next
						// line may start a new one.
						statement = "";
						statementKind = 0;
					}
				}
			}
		}

		private static string[] SplitValues(string row)
		{
			// Commas inside single-quoted text do not separate values; there a backslash
			// escapes the next character.
			var parts = new List<string>();
			var start = 0;
			var quoted = false;
			for (var i = 0; i < row.Length; i++)
			{
				if (quoted && row[i] == '\\')
				{
					// The escaped character is skipped, so \' inside text does not end the quote:
					// "1,'a,b','c\'d'" splits into "1", "'a,b'" and "'c\'d'".
					i++;
				}
				else if (row[i] == '\'')
				{
					quoted = !quoted;
				}
				else if (!quoted && row[i] == ',')
				{
					parts.Add(row.Substring(start, i - start));
					start = i + 1;
				}
			}
			// The text after the last comma is the final value; an empty row gives one empty
			// value.
			parts.Add(row.Substring(start));
			return parts.ToArray();
		}

		private void FillDB()
		{
			using (var command = SC.CreateCommand())
			{
				// Only the column names are needed here; the "fldP" prefix is what button1_Click
				// and the photo code use to find player cells.
				command.CommandText = "SELECT * FROM players LIMIT 1";
				try
				{
					var reader = command.ExecuteReader();
					for (var i = 0; i < reader.FieldCount; i++)
					{
						var playerColumn = new DataGridViewTextBoxColumn();
						playerColumn.Name = "fldP" + reader.GetName(i);
						playerColumn.HeaderText = reader.GetName(i);
						playerColumn.ReadOnly = true;
						playerColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
						dgvPlayers.Columns.Add(playerColumn);
					}

					reader.Close();
					// Team ids from both tables are merged, made unique by GROUP BY and sorted.
					// The leading empty item sits at index 0 and stands for all players.
					command.CommandText = "SELECT team_id FROM (SELECT team_id FROM Players UNION ALL SELECT id as team_id FROM Teams) as t GROUP BY team_id ORDER BY team_id";
					reader = command.ExecuteReader();
					iDTeamSelect.Items.Add("");
					if (reader.HasRows)
					{
						while (reader.Read())
						{
							iDTeamSelect.Items.Add(reader["team_id"]);
						}
					}

					command.CommandText = "SELECT * FROM teams ORDER BY name";
					// Team columns are created only when the teams table has rows, and each row's
					// values are added in column order.
					reader = command.ExecuteReader();
					if (reader.HasRows)
					{
						for (var j = 0; j < reader.FieldCount; j++)
						{
							var teamColumn = new DataGridViewTextBoxColumn();
							teamColumn.Name = "fldT" + reader.GetName(j);
							teamColumn.HeaderText = reader.GetName(j);
							teamColumn.ReadOnly = true;
							teamColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
							dgvTeams.Columns.Add(teamColumn);
						}

						while (reader.Read())
						{
							var values = new object[reader.FieldCount];
							reader.GetValues(values);
							dgvTeams.Rows.Add(values);
						}
					}

					reader.Close();
				}
				catch (Exception ex)
				{
					// Any failure is shown with the "Import" caption, and whatever columns or
					// items were already added stay.
					MessageBox.Show(this, ex.Message, "Import");
				}
			}
		}

		private void dgvTeams_RowEnter(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex >= 0 && e.RowIndex < dgvTeams.RowCount)
			{
				// IndexOf compares with Equals, so the cell value and the combo item must have the
				// same boxed type. No match selects index 0, meaning all players.
				// Mono raises RowEnter while Rows.Add has not filled the row yet, and its IndexOf
				// throws on null: such a row counts as no match.
				var id = dgvTeams["fldTid", e.RowIndex].Value;
				var index = id == null ? -1 : iDTeamSelect.Items.IndexOf(id);
				// Setting SelectedIndex raises iDTeamSelect_SelectedIndexChanged, which reloads
				// the player grid for that team.
				iDTeamSelect.SelectedIndex = index < 0 ? 0 : index;
			}
		}

		/// <summary>
		/// Builds a map from team id to logo file name out of logo.csv; any exception while reading
		/// switches to the built-in table, and entries read before the failure stay in the map.
		/// </summary>
		private Dictionary<long, string> GetImgById()
		{
			var imgById = new Dictionary<long, string>();
			try
			{
				using (var csvReader = new CsvReader(Path.Combine(pathToTitleDB, "BASE\\Logo\\logo.csv")))
				{
					while (csvReader.ReadNextRecord())
					{
						imgById.Add(Convert.ToInt64(csvReader.Fields[0]), csvReader.Fields[1]);
					}
				}
			}
			catch
			{
				imgById.Add(1L, "14.png");
				imgById.Add(2L, "08.png");
				imgById.Add(7L, "24.png");
				imgById.Add(19L, "27.png");
				imgById.Add(24L, "22.png");
				imgById.Add(25L, "26.png");
				imgById.Add(26L, "25.png");
				imgById.Add(29L, "21.png");
				imgById.Add(31L, "17.png");
				imgById.Add(34L, "05.png");
				imgById.Add(37L, "16.png");
				imgById.Add(38L, "19.png");
				imgById.Add(53L, "02.png");
				imgById.Add(54L, "03.png");
				imgById.Add(56L, "20.png");
				imgById.Add(71L, "18.png");
				imgById.Add(190L, "06.png");
				imgById.Add(198L, "07.png");
				imgById.Add(206L, "04.png");
				imgById.Add(207L, "10.png");
				imgById.Add(208L, "12.png");
				imgById.Add(213L, "28.png");
				imgById.Add(246L, "23.png");
				imgById.Add(279L, "11.png");
				imgById.Add(317L, "09.png");
				imgById.Add(359L, "13.png");
				imgById.Add(418L, "01.png");
				imgById.Add(419L, "15.png");
			}

			return imgById;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			var imgById = GetImgById();
			// Works only when both caller grids were given and a team row is selected; otherwise
			// the dialog returns Cancel.
			if (teamGrid != null && playersGrid != null && dgvTeams.SelectedRows.Count != 0)
			{
				playersGrid.Rows.Clear();
				for (var i = 0; i < teamGrid.ColumnCount; i++)
				{
					teamGrid[i, 0].Value = DBNull.Value;
				}

				// The first cell is 0 for a grid whose name starts with "dgvFTeam" and 1 for any
				// other.
				teamGrid[0, 0].Value = !teamGrid.Name.StartsWith("dgvFTeam", StringComparison.InvariantCulture) ? 1 : 0;
				try
				{
					// The cell is unboxed as int and widened to long to match the map keys. An id
					// with no logo leads to the catch, which clears the cell, adds the id with an
					// empty name and rewrites logo.csv with the whole map.
					teamGrid[teamGrid.Name + "Logo", 0].Value = "BASE\\Logo\\LogosSmall\\" + imgById[(long)(int)dgvTeams.SelectedRows[0].Cells["fldtID"].Value];
				}
				catch
				{
					teamGrid[teamGrid.Name + "Logo", 0].Value = "";
					imgById.Add((long)(int)dgvTeams.SelectedRows[0].Cells["fldtID"].Value, "");
					var logoFile = new CsvFile();
					foreach (var id in imgById.Keys)
					{
						var logoRecord = new CsvRecord();
						logoRecord.Fields.Add(id.ToString());
						logoRecord.Fields.Add(imgById[id]);
						logoFile.Records.Add(logoRecord);
					}

					using (var csvWriter = new CsvWriter())
					{
						csvWriter.WriteCsv(logoFile, Path.Combine(pathToTitleDB, "BASE\\Logo\\logo.csv"));
					}
				}

				teamName = dgvTeams.SelectedRows[0].Cells["fldTshort_name"].Value.ToString();
				// Lng index 0 selects the local-language columns, and index 1 the "_en" ones.
				teamGrid[teamGrid.Name + "Name", 0].Value = dgvTeams.SelectedRows[0].Cells[Lng.SelectedIndex == 0 ? "fldTshort_name" : "fldTshort_name_en"].Value.ToString().ToUpper();
				teamGrid[teamGrid.Name + "City", 0].Value = dgvTeams.SelectedRows[0].Cells[Lng.SelectedIndex == 0 ? "fldTCity" : "fldTCity_en"].Value.ToString().ToUpper();
				try
				{
					// If the local prefix column is missing or empty, the plain prefix is tried,
					// and failing that the cell is left empty.
					teamGrid[teamGrid.Name + "ShortName", 0].Value = dgvTeams.SelectedRows[0].Cells[Lng.SelectedIndex == 0 ? "fldTprefix_ru" : "fldTprefix"].Value.ToString().ToUpper();
				}
				catch
				{
					try
					{
						teamGrid[teamGrid.Name + "ShortName", 0].Value = dgvTeams.SelectedRows[0].Cells["fldTprefix"].Value.ToString().ToUpper();
					}
					catch
					{
						teamGrid[teamGrid.Name + "ShortName", 0].Value = "";
					}
				}

				var photoFolder = "BASE\\PhotoPLAYERS";
				// The relative folder goes into grid cells, and the absolute one is used for file
				// checks and downloads.
				PathToPhoto = Path.Combine(pathToTitleDB, photoFolder);
				if (!Directory.Exists(PathToPhoto))
				{
					Directory.CreateDirectory(PathToPhoto);
				}

				progressBar1.Minimum = 0;
				progressBar1.Value = 0;
				// One step per player row; Refresh repaints the bar, since the loop runs on the UI
				// thread.
				progressBar1.Maximum = dgvPlayers.RowCount;
				progressBar1.Visible = true;
				var source = LoadFile.Decode();
				source[0] += "/players/";
				var order = 1;
				var rosterFile = new CsvFile();
				foreach (DataGridViewRow playerRow in dgvPlayers.Rows)
				{
					progressBar1.Value++;
					Refresh();
					playersGrid.Rows.Add();
					var rosterRow = playersGrid.Rows[playersGrid.RowCount - 1];
					// Each copy into a caller column is guarded, so a column the caller's grid
					// lacks is skipped without stopping the row.
					try
					{
						rosterRow.Cells[playersGrid.Name + "ROrd"].Value = order++;
					}
					catch
					{
					}

					try
					{
						rosterRow.Cells[playersGrid.Name + "Id"].Value = playerRow.Cells["fldPid"].Value;
					}
					catch
					{
					}

					try
					{
						rosterRow.Cells[playersGrid.Name + "Number"].Value = playerRow.Cells["fldPjn"].Value;
					}
					catch
					{
					}

					try
					{
						rosterRow.Cells[playersGrid.Name + "Name"].Value = playerRow.Cells[Lng.SelectedIndex == 0 ? "fldPname" : "fldPname_en"].Value.ToString().ToUpper();
					}
					catch
					{
					}

					// The upper-cased name splits at its first space into at most two parts: "ABC
					// DEF GHI" gives Surname "ABC", FirstName "DEF GHI" and ShortName "ABC D.".
					var nameParts = rosterRow.Cells[playersGrid.Name + "Name"].Value.ToString().Split(new[]
					{
						' '
					}, 2, StringSplitOptions.RemoveEmptyEntries);
					try
					{
						rosterRow.Cells[playersGrid.Name + "ShortName"].Value = nameParts[0] + (nameParts.Length > 1 ? " " + nameParts[1].Substring(0, 1) + "." : "");
					}
					catch
					{
					}

					try
					{
						rosterRow.Cells[playersGrid.Name + "FirstName"].Value = nameParts.Length > 1 ? nameParts[1] : "";
					}
					catch
					{
					}

					try
					{
						rosterRow.Cells[playersGrid.Name + "Surname"].Value = nameParts[0];
					}
					catch
					{
					}

					try
					{
						rosterRow.Cells[playersGrid.Name + "PlayerHeight"].Value = playerRow.Cells["fldPheight"].Value;
					}
					catch
					{
					}

					try
					{
						rosterRow.Cells[playersGrid.Name + "PlayerWeight"].Value = playerRow.Cells["fldPweight"].Value;
					}
					catch
					{
					}

					try
					{
						// "L", in any case, gives the left-hand marker, and any other value the
						// right-hand one, both in the chosen language.
						rosterRow.Cells[playersGrid.Name + "PlayerShoots"].Value = playerRow.Cells["fldPstick"].Value.ToString().ToUpper() == "L" ? Lng.SelectedIndex == 0 ? "Л" : "L" : Lng.SelectedIndex == 0 ? "П" : "R";
					}
					catch
					{
					}

					var date = Convert.ToDateTime(playerRow.Cells["fldPbirthdate"].Value).Date;
					var age = DateTime.Now.Year - date.Year;
					// A birthday not yet reached this year lowers the year difference by one; a
					// difference of 24 with a later birth month gives 23.
					if (date.Month > DateTime.Now.Month || date.Month == DateTime.Now.Month && date.Day > DateTime.Now.Day)
					{
						age--;
					}

					rosterRow.Cells[playersGrid.Name + "PlayerAge"].Value = age;
					// The three position codes map to 1, 2 and 3, and any other code to 0; Role
					// and ShortRole use the same codes for their text.
					rosterRow.Cells[playersGrid.Name + "Pos"].Value = playerRow.Cells["fldPpos"].Value.ToString() == "в" ? 1 : playerRow.Cells["fldPpos"].Value.ToString() == "з" ? 2 : playerRow.Cells["fldPpos"].Value.ToString() == "н" ? 3 : 0;
					rosterRow.Cells[playersGrid.Name + "Role"].Value = playerRow.Cells["fldPpos"].Value.ToString() == "в" ? Lng.SelectedIndex == 0 ? "ВРАТАРЬ" : "GOALTENDER" : playerRow.Cells["fldPpos"].Value.ToString() == "з" ? Lng.SelectedIndex == 0 ? "ЗАЩИТНИК" : "DEFENSEMEN" : playerRow.Cells["fldPpos"].Value.ToString() == "н" ? Lng.SelectedIndex == 0 ? "НАПАДАЮЩИЙ" : "FORWARD" : "";
					rosterRow.Cells[playersGrid.Name + "ShortRole"].Value = playerRow.Cells["fldPpos"].Value.ToString() == "в" ? Lng.SelectedIndex == 0 ? "В" : "G" : playerRow.Cells["fldPpos"].Value.ToString() == "з" ? Lng.SelectedIndex == 0 ? "З" : "D" : playerRow.Cells["fldPpos"].Value.ToString() == "н" ? Lng.SelectedIndex == 0 ? "Н" : "F" : "";
					rosterRow.Cells[playersGrid.Name + "Flag"].Value = "BASE\\Flags\\" + playerRow.Cells["fldPcountry_id"].Value.ToString() + ".png";
					var photoPath = "";
					var photoFile = "";
					var playerId = playerRow.Cells["fldPid"].Value.ToString();
					var photoExtensions = new[]
					{
						".png",
						".jpg",
						".bmp",
						".tga"
					};
					// Photos are looked up only when the player id keeps the file inside the photo
					// folder. The extensions are tried in order, and the first existing file wins.
					var photoInFolder = IsInsideFolder(PathToPhoto, Path.Combine(PathToPhoto, playerId + photoExtensions[0]));
					for (var j = 0; photoInFolder && j < photoExtensions.Length; j++)
					{
						if (File.Exists(Path.Combine(PathToPhoto, playerId + photoExtensions[j])))
						{
							photoPath = Path.Combine(photoFolder, playerId + photoExtensions[j]);
							break;
						}
					}

					// A download is tried only when no local file was found and a network base is
					// known; the first extension that downloads is kept and saved into
					// PathToPhoto.
					if (photoInFolder && string.IsNullOrEmpty(photoPath) && !string.IsNullOrEmpty(photoNet))
					{
						for (var k = 0; k < photoExtensions.Length; k++)
						{
							photoFile = Path.Combine(PathToPhoto, playerId + photoExtensions[k]);
							var msgerr = "";
							if (LoadFile.GetFile(photoNet + playerId + photoExtensions[k], photoFile, login, password, out msgerr))
							{
								photoPath = Path.Combine(photoFolder, playerId + photoExtensions[k]);
								break;
							}
						}
					}

					// Roster fields are id, jersey number, local name, English name and team short
					// name.
					var rosterRecord = new CsvRecord();
					rosterRecord.Fields.Add(playerId);
					rosterRecord.Fields.Add(playerRow.Cells["fldPjn"].Value.ToString());
					rosterRecord.Fields.Add(playerRow.Cells["fldPname"].Value.ToString().ToUpper());
					rosterRecord.Fields.Add(playerRow.Cells["fldPname_en"].Value.ToString().ToUpper());
					rosterRecord.Fields.Add(teamName);
					rosterFile.Records.Add(rosterRecord);
					rosterRow.Cells[playersGrid.Name + "Photo"].Value = string.IsNullOrEmpty(photoPath) ? "BASE\\PlayerNoPhoto.png" : photoPath;
					rosterRow.Cells[playersGrid.Name + "PlayerGames"].Value = playerRow.Cells["fldPgp"].Value;
					// For goalkeepers the stat columns are remapped: Goals takes sv_pct, Assists
					// and Points both take gaa, and Plus takes so.
					rosterRow.Cells[playersGrid.Name + "PlayerGoals"].Value = playerRow.Cells[playerRow.Cells["fldPpos"].Value.ToString() == "в" ? "fldPsv_pct" : "fldPg"].Value;
					rosterRow.Cells[playersGrid.Name + "PlayerAssists"].Value = playerRow.Cells[playerRow.Cells["fldPpos"].Value.ToString() == "в" ? "fldPgaa" : "fldPa"].Value;
					rosterRow.Cells[playersGrid.Name + "PlayerPoints"].Value = playerRow.Cells[playerRow.Cells["fldPpos"].Value.ToString() == "в" ? "fldPgaa" : "fldPpts"].Value;
					rosterRow.Cells[playersGrid.Name + "PlayerPlus"].Value = playerRow.Cells[playerRow.Cells["fldPpos"].Value.ToString() == "в" ? "fldPso" : "fldPpm"].Value;
				}

				var rosterPath = Path.Combine(pathToTitleDB, teamName + ".csv");
				// The roster is written as "<team short name>.csv" only when that name stays
				// inside the title directory.
				if (IsInsideFolder(pathToTitleDB, rosterPath))
				{
					using (var rosterWriter = new CsvWriter())
					{
						rosterWriter.WriteCsv(rosterFile, rosterPath, Encoding.UTF8);
					}
				}

				// Setting DialogResult closes the dialog when it is shown modally and reports the
				// outcome.
				DialogResult = DialogResult.OK;
			}
			else
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			// The stored file name is cleared and the in-memory database discarded before
			// reloading; the team list and the grids are then filled again.
			dbOradFN = "";
			iDTeamSelect.Items.Clear();
			dgvTeams.Columns.Clear();
			dgvPlayers.Columns.Clear();
			// Closing discards the in-memory tables; OpenOrad opens the connection again when it
			// meets the database header.
			SC.Close();
			OpenOrad();
			FillDB();
		}

		private void ImportOrad_Shown(object sender, EventArgs e)
		{
			UseWaitCursor = true;
			// Lets the form paint with the wait cursor before the slow load starts.
			Application.DoEvents();
			// On a fresh dialog the team grid is still empty, so a connection left open by an
			// earlier dialog is closed and the dump is loaded again.
			if (dgvTeams.RowCount == 0 && SC.State == ConnectionState.Open)
			{
				SC.Close();
			}

			if (SC.State != ConnectionState.Open)
			{
				OpenOrad();
			}
			FillDB();
			UseWaitCursor = false;
		}

		private void iDTeamSelect_SelectedIndexChanged(object sender, EventArgs e)
		{
			using (var command = SC.CreateCommand())
			{
				// Index 0, the empty item, lists all players; any other index filters by that team
				// id, bound as text.
				command.CommandText = $"SELECT * FROM players {(iDTeamSelect.SelectedIndex == 0 ? "" : "WHERE team_id=@team_id ")}ORDER BY name";
				if (iDTeamSelect.SelectedIndex != 0)
				{
					var teamParameter = new SqliteParameter("@team_id", DbType.AnsiString);
					teamParameter.Value = Convert.ToString(iDTeamSelect.SelectedItem);
					command.Parameters.Add(teamParameter);
				}
				// Rows are replaced, not added to, while the columns built by FillDB stay.
				dgvPlayers.Rows.Clear();
				var reader = command.ExecuteReader();
				while (reader.Read())
				{
					var values = new object[reader.FieldCount];
					reader.GetValues(values);
					dgvPlayers.Rows.Add(values);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, then the form.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout from resources and wires the event handlers. Lng gets exactly two
		/// items, so its index is 0 or 1 everywhere else.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(ImportOrad));
			toolStripContainer1 = new ToolStripContainer();
			splitContainer1 = new SplitContainer();
			dgvTeams = new DataGridView();
			dgvPlayers = new DataGridView();
			toolStrip1 = new ToolStrip();
			toolStripButton1 = new ToolStripButton();
			toolStripSeparator1 = new ToolStripSeparator();
			Lng = new ToolStripComboBox();
			toolStripSeparator2 = new ToolStripSeparator();
			toolStripLabel1 = new ToolStripLabel();
			iDTeamSelect = new ToolStripComboBox();
			panel1 = new Panel();
			progressBar1 = new ProgressBar();
			button2 = new Button();
			button1 = new Button();
			toolStripContainer1.ContentPanel.SuspendLayout();
			toolStripContainer1.TopToolStripPanel.SuspendLayout();
			toolStripContainer1.SuspendLayout();
			((ISupportInitialize)splitContainer1).BeginInit();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			((ISupportInitialize)dgvTeams).BeginInit();
			((ISupportInitialize)dgvPlayers).BeginInit();
			toolStrip1.SuspendLayout();
			panel1.SuspendLayout();
			SuspendLayout();

			toolStripContainer1.ContentPanel.Controls.Add(splitContainer1);
			resources.ApplyResources(toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			resources.ApplyResources(toolStripContainer1, "toolStripContainer1");
			toolStripContainer1.Name = "toolStripContainer1";
			toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);

			resources.ApplyResources(splitContainer1, "splitContainer1");
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Panel1.Controls.Add(dgvTeams);
			splitContainer1.Panel2.Controls.Add(dgvPlayers);

			dgvTeams.AllowUserToAddRows = false;
			dgvTeams.AllowUserToDeleteRows = false;
			dgvTeams.AllowUserToResizeRows = false;
			dgvTeams.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(dgvTeams, "dgvTeams");
			dgvTeams.MultiSelect = false;
			dgvTeams.Name = "dgvTeams";
			dgvTeams.RowHeadersVisible = false;
			dgvTeams.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dgvTeams.RowEnter += dgvTeams_RowEnter;

			dgvPlayers.AllowUserToAddRows = false;
			dgvPlayers.AllowUserToDeleteRows = false;
			dgvPlayers.AllowUserToResizeRows = false;
			dgvPlayers.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			resources.ApplyResources(dgvPlayers, "dgvPlayers");
			dgvPlayers.MultiSelect = false;
			dgvPlayers.Name = "dgvPlayers";
			dgvPlayers.RowHeadersVisible = false;
			dgvPlayers.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			resources.ApplyResources(toolStrip1, "toolStrip1");
			toolStrip1.Items.AddRange(new ToolStripItem[]
			{
				toolStripButton1,
				toolStripSeparator1,
				Lng,
				toolStripSeparator2,
				toolStripLabel1,
				iDTeamSelect
			});
			toolStrip1.Name = "toolStrip1";

			toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(toolStripButton1, "toolStripButton1");
			toolStripButton1.Name = "toolStripButton1";
			toolStripButton1.Click += toolStripButton1_Click;

			toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");

			Lng.DropDownStyle = ComboBoxStyle.DropDownList;
			Lng.Items.AddRange(new object[]
			{
				resources.GetString("Lng.Items"),
				resources.GetString("Lng.Items1")
			});
			Lng.Name = "Lng";
			resources.ApplyResources(Lng, "Lng");

			toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");

			toolStripLabel1.Name = "toolStripLabel1";
			resources.ApplyResources(toolStripLabel1, "toolStripLabel1");

			resources.ApplyResources(iDTeamSelect, "iDTeamSelect");
			iDTeamSelect.DropDownStyle = ComboBoxStyle.DropDownList;
			iDTeamSelect.Name = "iDTeamSelect";
			iDTeamSelect.SelectedIndexChanged += iDTeamSelect_SelectedIndexChanged;

			panel1.Controls.Add(progressBar1);
			panel1.Controls.Add(button2);
			panel1.Controls.Add(button1);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";

			resources.ApplyResources(progressBar1, "progressBar1");
			progressBar1.Name = "progressBar1";

			resources.ApplyResources(button2, "button2");
			button2.Name = "button2";
			button2.UseVisualStyleBackColor = true;
			button2.Click += button2_Click;

			resources.ApplyResources(button1, "button1");
			button1.Name = "button1";
			button1.UseVisualStyleBackColor = true;
			button1.Click += button1_Click;

			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(toolStripContainer1);
			Controls.Add(panel1);
			Name = "ImportOrad";
			Load += ImportOrad_Load;
			Shown += ImportOrad_Shown;

			toolStripContainer1.ContentPanel.ResumeLayout(false);
			toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			toolStripContainer1.TopToolStripPanel.PerformLayout();
			toolStripContainer1.ResumeLayout(false);
			toolStripContainer1.PerformLayout();
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel2.ResumeLayout(false);
			((ISupportInitialize)splitContainer1).EndInit();
			splitContainer1.ResumeLayout(false);
			((ISupportInitialize)dgvTeams).EndInit();
			((ISupportInitialize)dgvPlayers).EndInit();
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
