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
		/// Static and in memory, so the imported dump outlives this dialog and is shared by every
		/// instance. Closing the connection discards the tables, which is how a reload starts from
		/// nothing.
		/// </summary>
		private static SqliteConnection SC = new SqliteConnection("Uri=file::memory:, Version=3");

		private static string dbOradFN = "";

		/// <summary>
		/// -1 means no language chosen yet. Once set, the choice is static and carries over to
		/// later dialogs.
		/// </summary>
		private static int langselect = -1;

		private DataGridView tm;

		private DataGridView pl;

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

		private string pathToTitleDB = "";

		private string pathToLogo = "";

		private string teamName = "";

		private string photoNet = "";

		private string ps = "";

		private string lg = "";

		public string PathToPhoto { get; set; }

		public string PathToTeamFolder
		{
			get
			{
				var teamFolder = Path.Combine(pathToTitleDB, "BASE\\" + teamName);
				// A team name that resolves outside BASE, such as one containing "..", falls back
				// to BASE itself.
				return IsInsideFolder(Path.Combine(pathToTitleDB, "BASE"), teamFolder) ? teamFolder : Path.Combine(pathToTitleDB, "BASE");
			}
		}

		private static bool IsInsideFolder(string baseFolder, string path)
		{
			try
			{
				// The trailing separator stops a sibling such as "BASE2" from matching "BASE". An
				// empty base means the current directory. Any path error counts as outside.
				var root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public ImportOrad(string DbOradFN, string PathToTitleDB, string PathToLogo, DataGridView SelectTeam, DataGridView SelectPlayers)
		{
			InitializeComponent();
			// This tests the static field, not the argument, so the first file name supplied is
			// kept until toolStripButton1_Click clears it.
			if (string.IsNullOrEmpty(dbOradFN))
			{
				dbOradFN = DbOradFN;
			}
			// PathToTitleDB names a file; only its directory is used as the root for BASE, logos
			// and the roster CSV.
			pathToTitleDB = Path.GetDirectoryName(PathToTitleDB);
			pathToLogo = PathToLogo;
			tm = SelectTeam;
			pl = SelectPlayers;
		}

		private void ImportOrad_Load(object sender, EventArgs e)
		{
			if (langselect == -1)
			{
				// Index 0 is chosen only when the current culture's LCID is 1049; any other
				// culture gets index 1.
				langselect = Application.CurrentCulture.LCID == 1049 ? 0 : 1;
			}
			Lng.SelectedIndex = langselect;
		}

		private void OpenOrad()
		{
			var flag = false;
			var num = 0;
			var array = new string[0];
			var array2 = LoadFile.Decode();
			var flag2 = true;
			if (array2[0].EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
			{
				array = LoadFile.GetDump(array2[0], array2[1], array2[2]);
			}
			else
			{
				// A location not ending in ".sql" gets "orad.sql" appended, adding "/" if needed:
				// "dir" becomes "dir/orad.sql".
				array = LoadFile.GetDump(array2[0] + (array2[0].EndsWith(".sql", StringComparison.CurrentCultureIgnoreCase) ? "" : (array2[0].EndsWith("/") ? "" : "/") + "orad.sql"),
					array2[1],
					array2[2]);
				flag2 = false;
			}

			if (!array2[0].StartsWith("file://"))
			{
				photoNet = array2[0] + "/" + array2[3] + "/";
				lg = array2[1];
				ps = array2[2];
			}

			if (flag2)
			{
				var stringBuilder = new StringBuilder();
				foreach (var text in array)
				{
					stringBuilder.AppendLine(text);
				}

				var xmlDocument = new System.Xml.XmlDocument();
				xmlDocument.LoadXml(stringBuilder.ToString());
			}
			else
			{
				var text2 = "";
				var array3 = array;
				foreach (var text3 in array3)
				{
					// Nothing is imported until a comment line containing "Database: orad" (at an
					// index above 0) opens the connection. Without that marker SC stays closed.
					if (text3.StartsWith("--"))
					{
						if (text3.IndexOf("Database: orad") > 0)
						{
							SC.Open();
							flag = true;
						}
					}
					else if (!text3.StartsWith("/*") && flag)
					{
						// 0 means idle, 1 an open CREATE TABLE and 2 an open INSERT INTO. The kind
						// is only set while idle, so continuation lines keep the statement's kind.
						num = num == 0 ? text3.StartsWith("CREATE TABLE") ? 1 : text3.StartsWith("INSERT INTO") ? 2 : num : num;
						if (num == 0)
						{
							continue;
						}

						// Lines are joined with no separator until the statement's end marker
						// appears.
						text2 += text3;
						// A CREATE ends at ") ENGINE" and an INSERT at ");". Substring(0, num2 +
						// 2) keeps ") " for a CREATE, dropping the table options that follow, and
						// keeps ");" for an INSERT.
						var num2 = text2.StartsWith("CREATE") ? text2.IndexOf(") ENGINE") : text2.IndexOf(");");
						if (num2 <= -1)
						{
							continue;
						}

						// Statements for the `schedule` table are dropped entirely.
						if (text2.IndexOf(" `schedule`") > 0)
						{
							text2 = "";
							num = 0;
							continue;
						}

						text2 = text2.Substring(0, num2 + 2);
						if (num == 1)
						{
							using (var sqliteCommand = (SqliteCommand)SC.CreateCommand())
							{
								sqliteCommand.CommandText = text2;
								sqliteCommand.ExecuteNonQuery();
							}
						}

						if (num == 2)
						{
							// The +7 skips "VALUES " including its space. For "INSERT INTO `t`
							// VALUES (1,'a'),(2,'b');" the head is "INSERT INTO `t` VALUES " and
							// the rows are "1,'a'" and "2,'b'".
							var num3 = text2.IndexOf("VALUES") + 7;
							var text4 = text2.Substring(0, num3);
							text2 = text2.Substring(num3).Trim(" ();".ToCharArray());
							var array4 = text2.Split(new[]
							{
								"),("
							}, StringSplitOptions.RemoveEmptyEntries);
							using (var sqliteCommand2 = (SqliteCommand)SC.CreateCommand())
							{
								var text5 = text4 + "(";
								// The parameter count comes from the values of the first row, and
								// every later row is bound by splitting it the same way.
								var num4 = SplitValues(array4[0]).Length;
								for (var j = 0; j < num4; j++)
								{
									text5 += $"@p{j}" + (j < num4 - 1 ? ", " : ")");
									sqliteCommand2.Parameters.Add(new SqliteParameter($"@p{j}", DbType.AnsiString));
								}

								sqliteCommand2.CommandText = text5;
								foreach (var text6 in array4)
								{
									var num5 = 0;
									var array5 = SplitValues(text6);
									foreach (var text7 in array5)
									{
										// Quotes are trimmed from both ends and every value is
										// bound as AnsiString text.
										sqliteCommand2.Parameters[$"@p{num5++}"].Value = text7.Trim('\'');
									}

									// A failing row is reported and the loop goes on with the next
									// row.
									try
									{
										sqliteCommand2.ExecuteNonQuery();
									}
									catch (Exception ex)
									{
										MessageBox.Show(this, ex.Message + "\r\n" + sqliteCommand2.CommandText);
									}
								}
							}
						}

						text2 = "";
						num = 0;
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
			parts.Add(row.Substring(start));
			return parts.ToArray();
		}

		private void FillDB()
		{
			using (var sqliteCommand = (SqliteCommand)SC.CreateCommand())
			{
				// LIMIT 1 is used only to read column names. Columns are named "fldP" plus the
				// field name, which button1_Click looks up, for example "fldPid".
				sqliteCommand.CommandText = "SELECT * FROM players LIMIT 1";
				try
				{
					var sqliteDataReader = sqliteCommand.ExecuteReader();
					for (var i = 0; i < sqliteDataReader.FieldCount; i++)
					{
						var dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn();
						dataGridViewTextBoxColumn.Name = "fldP" + sqliteDataReader.GetName(i);
						dataGridViewTextBoxColumn.HeaderText = sqliteDataReader.GetName(i);
						dataGridViewTextBoxColumn.ReadOnly = true;
						dataGridViewTextBoxColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
						dgvPlayers.Columns.Add(dataGridViewTextBoxColumn);
					}

					sqliteDataReader.Close();
					// Distinct team ids from both tables. The leading "" entry at index 0 stands
					// for all players.
					sqliteCommand.CommandText = "SELECT team_id FROM (SELECT team_id FROM Players UNION ALL SELECT id as team_id FROM Teams) as t GROUP BY team_id ORDER BY team_id";
					sqliteDataReader = sqliteCommand.ExecuteReader();
					iDTeamSelect.Items.Add("");
					if (sqliteDataReader.HasRows)
					{
						while (sqliteDataReader.Read())
						{
							iDTeamSelect.Items.Add(sqliteDataReader["team_id"]);
						}
					}

					// Team columns are created only when rows exist. They are named "fldT" plus
					// the field name, which dgvTeams_RowEnter relies on ("fldTid").
					sqliteCommand.CommandText = "SELECT * FROM teams ORDER BY name";
					sqliteDataReader = sqliteCommand.ExecuteReader();
					if (sqliteDataReader.HasRows)
					{
						for (var j = 0; j < sqliteDataReader.FieldCount; j++)
						{
							var dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
							dataGridViewTextBoxColumn2.Name = "fldT" + sqliteDataReader.GetName(j);
							dataGridViewTextBoxColumn2.HeaderText = sqliteDataReader.GetName(j);
							dataGridViewTextBoxColumn2.ReadOnly = true;
							dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
							dgvTeams.Columns.Add(dataGridViewTextBoxColumn2);
						}

						while (sqliteDataReader.Read())
						{
							var array = new object[sqliteDataReader.FieldCount];
							sqliteDataReader.GetValues(array);
							dgvTeams.Rows.Add(array);
						}
					}

					sqliteDataReader.Close();
				}
				catch (Exception ex)
				{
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
				var num = id == null ? -1 : iDTeamSelect.Items.IndexOf(id);
				iDTeamSelect.SelectedIndex = num < 0 ? 0 : num;
			}
		}

		/// <summary>
		/// Maps team id to a logo file name from logo.csv. On any read error the built-in table
		/// below is added.
		/// </summary>
		private Dictionary<long, string> GetImgById()
		{
			var dictionary = new Dictionary<long, string>();
			try
			{
				using (var csvReader = new CsvReader(Path.Combine(pathToTitleDB, "BASE\\Logo\\logo.csv")))
				{
					while (csvReader.ReadNextRecord())
					{
						dictionary.Add(Convert.ToInt64(csvReader.Fields[0]), csvReader.Fields[1]);
					}
				}
			}
			catch
			{
				dictionary.Add(1L, "14.png");
				dictionary.Add(2L, "08.png");
				dictionary.Add(7L, "24.png");
				dictionary.Add(19L, "27.png");
				dictionary.Add(24L, "22.png");
				dictionary.Add(25L, "26.png");
				dictionary.Add(26L, "25.png");
				dictionary.Add(29L, "21.png");
				dictionary.Add(31L, "17.png");
				dictionary.Add(34L, "05.png");
				dictionary.Add(37L, "16.png");
				dictionary.Add(38L, "19.png");
				dictionary.Add(53L, "02.png");
				dictionary.Add(54L, "03.png");
				dictionary.Add(56L, "20.png");
				dictionary.Add(71L, "18.png");
				dictionary.Add(190L, "06.png");
				dictionary.Add(198L, "07.png");
				dictionary.Add(206L, "04.png");
				dictionary.Add(207L, "10.png");
				dictionary.Add(208L, "12.png");
				dictionary.Add(213L, "28.png");
				dictionary.Add(246L, "23.png");
				dictionary.Add(279L, "11.png");
				dictionary.Add(317L, "09.png");
				dictionary.Add(359L, "13.png");
				dictionary.Add(418L, "01.png");
				dictionary.Add(419L, "15.png");
			}

			return dictionary;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			var imgById = GetImgById();
			if (tm != null && pl != null && dgvTeams.SelectedRows.Count != 0)
			{
				var empty = pathToTitleDB;
				pl.Rows.Clear();
				for (var i = 0; i < tm.ColumnCount; i++)
				{
					tm[i, 0].Value = DBNull.Value;
				}

				tm[0, 0].Value = !tm.Name.StartsWith("dgvFTeam", StringComparison.InvariantCulture) ? 1 : 0;
				try
				{
					// The cell must hold a boxed int for this cast. An unknown id records the id
					// with an empty file name and rewrites logo.csv, so the id is listed there.
					tm[tm.Name + "Logo", 0].Value = "BASE\\Logo\\LogosSmall\\" + imgById[(long)(int)dgvTeams.SelectedRows[0].Cells["fldtID"].Value];
				}
				catch
				{
					tm[tm.Name + "Logo", 0].Value = "";
					imgById.Add((long)(int)dgvTeams.SelectedRows[0].Cells["fldtID"].Value, "");
					var csvFile = new CsvFile();
					foreach (var num in imgById.Keys)
					{
						var csvRecord = new CsvRecord();
						csvRecord.Fields.Add(num.ToString());
						csvRecord.Fields.Add(imgById[num]);
						csvFile.Records.Add(csvRecord);
					}

					using (var csvWriter = new CsvWriter())
					{
						csvWriter.WriteCsv(csvFile, Path.Combine(pathToTitleDB, "BASE\\Logo\\logo.csv"));
					}
				}

				// Always the Russian short name, whatever the language. It names the team folder
				// and the roster CSV.
				teamName = dgvTeams.SelectedRows[0].Cells["fldTshort_name"].Value.ToString();
				tm[tm.Name + "Name", 0].Value = dgvTeams.SelectedRows[0].Cells[Lng.SelectedIndex == 0 ? "fldTshort_name" : "fldTshort_name_en"].Value.ToString().ToUpper();
				tm[tm.Name + "City", 0].Value = dgvTeams.SelectedRows[0].Cells[Lng.SelectedIndex == 0 ? "fldTCity" : "fldTCity_en"].Value.ToString().ToUpper();
				// Falls back from the language's prefix column to "fldTprefix", then to empty
				// text.
				try
				{
					tm[tm.Name + "ShortName", 0].Value = dgvTeams.SelectedRows[0].Cells[Lng.SelectedIndex == 0 ? "fldTprefix_ru" : "fldTprefix"].Value.ToString().ToUpper();
				}
				catch
				{
					try
					{
						tm[tm.Name + "ShortName", 0].Value = dgvTeams.SelectedRows[0].Cells["fldTprefix"].Value.ToString().ToUpper();
					}
					catch
					{
						tm[tm.Name + "ShortName", 0].Value = "";
					}
				}

				var text = "BASE\\PhotoPLAYERS";
				PathToPhoto = Path.Combine(empty, text);
				if (!Directory.Exists(PathToPhoto))
				{
					Directory.CreateDirectory(PathToPhoto);
				}

				progressBar1.Minimum = 0;
				progressBar1.Value = 0;
				progressBar1.Maximum = dgvPlayers.RowCount;
				progressBar1.Visible = true;
				var array = LoadFile.Decode();
				array[0] += "/players/";
				var num2 = 1;
				var csvFile2 = new CsvFile();
				foreach (DataGridViewRow dataGridViewRow in dgvPlayers.Rows)
				{
					progressBar1.Value++;
					Refresh();
					pl.Rows.Add();
					var dataGridViewRow2 = pl.Rows[pl.RowCount - 1];
					// Each field has its own try, so a column missing in either grid skips only
					// that field.
					try
					{
						dataGridViewRow2.Cells[pl.Name + "ROrd"].Value = num2++;
					}
					catch
					{
					}

					try
					{
						dataGridViewRow2.Cells[pl.Name + "Id"].Value = dataGridViewRow.Cells["fldPid"].Value;
					}
					catch
					{
					}

					try
					{
						dataGridViewRow2.Cells[pl.Name + "Number"].Value = dataGridViewRow.Cells["fldPjn"].Value;
					}
					catch
					{
					}

					try
					{
						dataGridViewRow2.Cells[pl.Name + "Name"].Value = dataGridViewRow.Cells[Lng.SelectedIndex == 0 ? "fldPname" : "fldPname_en"].Value.ToString().ToUpper();
					}
					catch
					{
					}

					// Splits at the first space into at most two parts: "AAA BBB CCC" gives
					// surname "AAA", first name "BBB CCC" and short name "AAA B.".
					var array2 = dataGridViewRow2.Cells[pl.Name + "Name"].Value.ToString().Split(new[]
					{
						' '
					}, 2, StringSplitOptions.RemoveEmptyEntries);
					try
					{
						dataGridViewRow2.Cells[pl.Name + "ShortName"].Value = array2[0] + (array2.Length > 1 ? " " + array2[1].Substring(0, 1) + "." : "");
					}
					catch
					{
					}

					try
					{
						dataGridViewRow2.Cells[pl.Name + "FirstName"].Value = array2.Length > 1 ? array2[1] : "";
					}
					catch
					{
					}

					try
					{
						dataGridViewRow2.Cells[pl.Name + "Surname"].Value = array2[0];
					}
					catch
					{
					}

					try
					{
						dataGridViewRow2.Cells[pl.Name + "PlayerHeight"].Value = dataGridViewRow.Cells["fldPheight"].Value;
					}
					catch
					{
					}

					try
					{
						dataGridViewRow2.Cells[pl.Name + "PlayerWeight"].Value = dataGridViewRow.Cells["fldPweight"].Value;
					}
					catch
					{
					}

					try
					{
						dataGridViewRow2.Cells[pl.Name + "PlayerShoots"].Value = dataGridViewRow.Cells["fldPstick"].Value.ToString().ToUpper() == "L" ? Lng.SelectedIndex == 0 ? "Л" : "L" : Lng.SelectedIndex == 0 ? "П" : "R";
					}
					catch
					{
					}

					// Year difference minus one if this year's birthday is still ahead. Born month
					// 6, day 15, checked on month 6, day 14: difference minus 1.
					var date = Convert.ToDateTime(dataGridViewRow.Cells["fldPbirthdate"].Value).Date;
					var num3 = DateTime.Now.Year - date.Year;
					if (date.Month > DateTime.Now.Month || date.Month == DateTime.Now.Month && date.Day > DateTime.Now.Day)
					{
						num3--;
					}

					dataGridViewRow2.Cells[pl.Name + "PlayerAge"].Value = num3;
					// Codes "в", "з" and "н" map to 1, 2 and 3. Any other code gives 0 and empty
					// roles.
					dataGridViewRow2.Cells[pl.Name + "Pos"].Value = dataGridViewRow.Cells["fldPpos"].Value.ToString() == "в" ? 1 : dataGridViewRow.Cells["fldPpos"].Value.ToString() == "з" ? 2 : dataGridViewRow.Cells["fldPpos"].Value.ToString() == "н" ? 3 : 0;
					dataGridViewRow2.Cells[pl.Name + "Role"].Value = dataGridViewRow.Cells["fldPpos"].Value.ToString() == "в" ? Lng.SelectedIndex == 0 ? "ВРАТАРЬ" : "GOALTENDER" : dataGridViewRow.Cells["fldPpos"].Value.ToString() == "з" ? Lng.SelectedIndex == 0 ? "ЗАЩИТНИК" : "DEFENSEMEN" : dataGridViewRow.Cells["fldPpos"].Value.ToString() == "н" ? Lng.SelectedIndex == 0 ? "НАПАДАЮЩИЙ" : "FORWARD" : "";
					dataGridViewRow2.Cells[pl.Name + "ShortRole"].Value = dataGridViewRow.Cells["fldPpos"].Value.ToString() == "в" ? Lng.SelectedIndex == 0 ? "В" : "G" : dataGridViewRow.Cells["fldPpos"].Value.ToString() == "з" ? Lng.SelectedIndex == 0 ? "З" : "D" : dataGridViewRow.Cells["fldPpos"].Value.ToString() == "н" ? Lng.SelectedIndex == 0 ? "Н" : "F" : "";
					dataGridViewRow2.Cells[pl.Name + "Flag"].Value = "BASE\\Flags\\" + dataGridViewRow.Cells["fldPcountry_id"].Value.ToString() + ".png";
					var text2 = "";
					var text3 = "";
					var value = dataGridViewRow.Cells["fldPid"].Value.ToString();
					var array3 = new[]
					{
						".png",
						".jpg",
						".bmp",
						".tga"
					};
					// An id that would resolve outside the photo folder is neither looked up nor
					// downloaded, so it gets the placeholder photo.
					var photoInFolder = IsInsideFolder(PathToPhoto, Path.Combine(PathToPhoto, value + array3[0]));
					// Extensions are tried in order png, jpg, bmp, tga; the first existing file
					// wins. The stored path is relative: BASE\PhotoPLAYERS\<id>.<ext>.
					for (var j = 0; photoInFolder && j < array3.Length; j++)
					{
						if (File.Exists(Path.Combine(PathToPhoto, value + array3[j])))
						{
							text2 = Path.Combine(text, value + array3[j]);
							break;
						}
					}

					if (photoInFolder && string.IsNullOrEmpty(text2) && !string.IsNullOrEmpty(photoNet))
					{
						// The first extension that downloads successfully wins.
						for (var k = 0; k < array3.Length; k++)
						{
							text3 = Path.Combine(PathToPhoto, value + array3[k]);
							var msgerr = "";
							if (LoadFile.GetFile(photoNet + value + array3[k], text3, lg, ps, out msgerr))
							{
								text2 = Path.Combine(text, value + array3[k]);
								break;
							}
						}
					}

					// The roster record always carries both the Russian and English names,
					// uppercased, plus the team short name.
					var csvRecord2 = new CsvRecord();
					csvRecord2.Fields.Add(value);
					csvRecord2.Fields.Add(dataGridViewRow.Cells["fldPjn"].Value.ToString());
					csvRecord2.Fields.Add(dataGridViewRow.Cells["fldPname"].Value.ToString().ToUpper());
					csvRecord2.Fields.Add(dataGridViewRow.Cells["fldPname_en"].Value.ToString().ToUpper());
					csvRecord2.Fields.Add(teamName);
					csvFile2.Records.Add(csvRecord2);
					dataGridViewRow2.Cells[pl.Name + "Photo"].Value = string.IsNullOrEmpty(text2) ? "BASE\\PlayerNoPhoto.png" : text2;
					dataGridViewRow2.Cells[pl.Name + "PlayerGames"].Value = dataGridViewRow.Cells["fldPgp"].Value;
					// For goaltenders ("в") these columns take sv_pct, gaa, gaa and so instead of
					// g, a, pts and pm.
					dataGridViewRow2.Cells[pl.Name + "PlayerGoals"].Value = dataGridViewRow.Cells[dataGridViewRow.Cells["fldPpos"].Value.ToString() == "в" ? "fldPsv_pct" : "fldPg"].Value;
					dataGridViewRow2.Cells[pl.Name + "PlayerAssists"].Value = dataGridViewRow.Cells[dataGridViewRow.Cells["fldPpos"].Value.ToString() == "в" ? "fldPgaa" : "fldPa"].Value;
					dataGridViewRow2.Cells[pl.Name + "PlayerPoints"].Value = dataGridViewRow.Cells[dataGridViewRow.Cells["fldPpos"].Value.ToString() == "в" ? "fldPgaa" : "fldPpts"].Value;
					dataGridViewRow2.Cells[pl.Name + "PlayerPlus"].Value = dataGridViewRow.Cells[dataGridViewRow.Cells["fldPpos"].Value.ToString() == "в" ? "fldPso" : "fldPpm"].Value;
				}

				// The roster is written only if the team name keeps the path inside the title
				// database folder.
				var rosterPath = Path.Combine(pathToTitleDB, teamName + ".csv");
				if (IsInsideFolder(pathToTitleDB, rosterPath))
				{
					using (var csvWriter2 = new CsvWriter())
					{
						csvWriter2.WriteCsv(csvFile2, rosterPath, Encoding.UTF8);
					}
				}

				// OK only when both target grids exist and a team row is selected.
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
			SC.Close();
			OpenOrad();
			FillDB();
		}

		private void ImportOrad_Shown(object sender, EventArgs e)
		{
			UseWaitCursor = true;
			Application.DoEvents();
			// An open connection that produced no team rows is closed so the dump is loaded again.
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
			using (var sqliteCommand = (SqliteCommand)SC.CreateCommand())
			{
				// Index 0, the "" entry, lists all players. Otherwise the team id is bound as
				// text.
				sqliteCommand.CommandText = $"SELECT * FROM players {(iDTeamSelect.SelectedIndex == 0 ? "" : "WHERE team_id=@team_id ")}ORDER BY name";
				if (iDTeamSelect.SelectedIndex != 0)
				{
					var teamParameter = new SqliteParameter("@team_id", DbType.AnsiString);
					teamParameter.Value = Convert.ToString(iDTeamSelect.SelectedItem);
					sqliteCommand.Parameters.Add(teamParameter);
				}
				dgvPlayers.Rows.Clear();
				var sqliteDataReader = sqliteCommand.ExecuteReader();
				while (sqliteDataReader.Read())
				{
					var array = new object[sqliteDataReader.FieldCount];
					sqliteDataReader.GetValues(array);
					dgvPlayers.Rows.Add(array);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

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
