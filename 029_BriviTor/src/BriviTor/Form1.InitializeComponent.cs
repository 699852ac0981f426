/*
 * Builds the main window in code, with small factory helpers that create menu items, buttons,
 * strips, captions, columns, grids and sections and wire their handlers as they go. Several items
 * share one handler, such as every import entry using openToolStripButton_Click. Windows Forms
 * docks controls from the end of a Controls collection backwards, so the order in each AddRange
 * decides the stacking. Items later in a collection are placed first at the top, and the Fill
 * control, listed first, takes the rest.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriviTor
{
    public partial class Form1
    {
        /// <summary>
        /// The main window: menu and main tool strip on top; game info and translation grids above a
        /// splitter with the first team (info and roster) on the left and the second team on the right;
        /// status bar with the database path, the changed mark and the statistics LED. The DPI events are
        /// not wired: Mono's Windows Forms has none.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            menuStrip1 = new MenuStrip();
            statusStrip1 = new StatusStrip();
            toolStripContainer1 = new ToolStripContainer();
            toolStrip6 = new ToolStrip();
            splitContainer2 = new SplitContainer();
            panel1 = new Panel();
            panel2 = new Panel();
            panel3 = new Panel();
            panel4 = new Panel();
            ofd = new OpenFileDialog();
            sfd = new SaveFileDialog();
            ofp = new OpenFileDialog();
            SuspendLayout();

            // Menus
            fileToolStripMenuItem = Menu("fileToolStripMenuItem", "&File", null,
                newToolStripMenuItem = Menu("newToolStripMenuItem", "&New...", newToolStripMenuItem_Click),
                openToolStripMenuItem = Menu("openToolStripMenuItem", "&Open...", openToolStripMenuItem_Click),
                saveToolStripMenuItem = Menu("saveToolStripMenuItem", "&Save", saveToolStripMenuItem_Click),
                saveAsToolStripMenuItem = Menu("saveAsToolStripMenuItem", "Save &as...", saveAsToolStripMenuItem_Click),
                toolStripMenuItem6 = new ToolStripSeparator(),
                importFromCsvToolStripMenuItem = Menu("importFromCsvToolStripMenuItem", "&Import from CSV", null,
                    gameInfoToolStripMenuItem0 = Menu("gameInfoToolStripMenuItem0", "Game info...", openToolStripButton_Click),
                    translationToolStripMenuItem5 = Menu("translationToolStripMenuItem5", "Translation...", openToolStripButton_Click),
                    toolStripMenuItem4 = new ToolStripSeparator(),
                    firstTeamInfoToolStripMenuItem1 = Menu("firstTeamInfoToolStripMenuItem1", "First team info...", openToolStripButton_Click),
                    importPlayersOfTheFirstTeamToolStripMenuItem3 = Menu("importPlayersOfTheFirstTeamToolStripMenuItem3", "Players of the first team...", openToolStripButton_Click),
                    toolStripMenuItem5 = new ToolStripSeparator(),
                    importSecondTeamInfoToolStripMenuItem2 = Menu("importSecondTeamInfoToolStripMenuItem2", "Second team info...", openToolStripButton_Click),
                    importPlayersOfTheSecondTeamToolStripMenuItem4 = Menu("importPlayersOfTheSecondTeamToolStripMenuItem4", "Players of the second team...", openToolStripButton_Click)),
                toolStripMenuItem9 = Menu("toolStripMenuItem9", "&Export to CSV", null,
                    exportGameInfoToolStripMenuItem0 = Menu("exportGameInfoToolStripMenuItem0", "Game info...", saveToolStripButtonGame_Click),
                    exportTranslationToolStripMenuItem5 = Menu("exportTranslationToolStripMenuItem5", "Translation...", saveToolStripButtonGame_Click),
                    toolStripMenuItem10 = new ToolStripSeparator(),
                    exportFirstTeamInfoToolStripMenuItem1 = Menu("exportFirstTeamInfoToolStripMenuItem1", "First team info...", saveToolStripButtonGame_Click),
                    exportPlayersOfTheFirstTeamToolStripMenuItem3 = Menu("exportPlayersOfTheFirstTeamToolStripMenuItem3", "Players of the first team...", saveToolStripButtonGame_Click),
                    toolStripMenuItem11 = new ToolStripSeparator(),
                    exportSecondTeamInfoToolStripMenuItem2 = Menu("exportSecondTeamInfoToolStripMenuItem2", "Second team info...", saveToolStripButtonGame_Click),
                    exportPlayersOfTheSecondTeamToolStripMenuItem4 = Menu("exportPlayersOfTheSecondTeamToolStripMenuItem4", "Players of the second team...", saveToolStripButtonGame_Click)),
                importFromWELRIRIODatabaseToolStripMenuItem = Menu("importFromWELRIRIODatabaseToolStripMenuItem", "Import from the &archive", importFromOradToolStripMenuItem_Click,
                    firstTeamToolStripMenuItem = Menu("firstTeamToolStripMenuItem", "First team...", toolStripButton1_Click),
                    secondTeamToolStripMenuItem = Menu("secondTeamToolStripMenuItem", "Second team...", toolStripButton2_Click)),
                toolStripMenuItem1 = new ToolStripSeparator(),
                exitToolStripMenuItem = Menu("exitToolStripMenuItem", "E&xit", exitToolStripMenuItem_Click));
            editToolStripMenuItem = Menu("editToolStripMenuItem", "&Edit", null,
                clearToolStripMenuItem = Menu("clearToolStripMenuItem", "&Clear (from template)", null,
                    toolStripMenuItem0 = Menu("toolStripMenuItem0", "Game info", newToolStripButton_Click),
                    translationsToolStripMenuItem5 = Menu("translationsToolStripMenuItem5", "Translation", newToolStripButton_Click),
                    toolStripMenuItem2 = new ToolStripSeparator(),
                    firstTeamToolStripMenuItem1 = Menu("firstTeamToolStripMenuItem1", "First team info", newToolStripButton_Click),
                    playersOfTheFirstTeamToolStripMenuItem3 = Menu("playersOfTheFirstTeamToolStripMenuItem3", "Players of the first team", newToolStripButton_Click),
                    toolStripMenuItem3 = new ToolStripSeparator(),
                    secondTeamInfoToolStripMenuItem2 = Menu("secondTeamInfoToolStripMenuItem2", "Second team info", newToolStripButton_Click),
                    playersOfTheSecondTeamToolStripMenuItem4 = Menu("playersOfTheSecondTeamToolStripMenuItem4", "Players of the second team", newToolStripButton_Click)),
                toolStripMenuItem12 = new ToolStripSeparator(),
                resetTimeInfoToolStripMenuItem = Menu("resetTimeInfoToolStripMenuItem", "&Reset game events", resetTimeInfoToolStripMenuItem_Click),
                toolStripMenuItem13 = new ToolStripSeparator(),
                settingsToolStripMenuItem = Menu("settingsToolStripMenuItem", "&Settings...", settingsToolStripMenuItem_Click));
            helpToolStripMenuItem = Menu("helpToolStripMenuItem", "&Help", null,
                aboutToolStripMenuItem = Menu("aboutToolStripMenuItem", "&About...", aboutToolStripMenuItem_Click));
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem, editToolStripMenuItem, helpToolStripMenuItem });

            // Main tool strip
            русскийToolStripMenuItem = Menu("русскийToolStripMenuItem", "Русский", englishToolStripMenuItem_Click);
            русскийToolStripMenuItem.Tag = "ru-RU";
            englishToolStripMenuItem = Menu("englishToolStripMenuItem", "English", englishToolStripMenuItem_Click);
            englishToolStripMenuItem.Tag = "en-US";
            toolStripSplitButton1 = new ToolStripSplitButton { Name = "toolStripSplitButton1", Text = "EN", Alignment = ToolStripItemAlignment.Right };
            toolStripSplitButton1.DropDownItems.AddRange(new ToolStripItem[] { русскийToolStripMenuItem, englishToolStripMenuItem });
            toolStripSplitButton1.ButtonClick += (s, e) => toolStripSplitButton1.ShowDropDown();
            toolStrip6.Name = "toolStrip6";
            toolStrip6.Dock = DockStyle.None;
            toolStrip6.Items.AddRange(new ToolStripItem[] {
                newToolStripButton = Button("newToolStripButton", "New", newToolStripMenuItem_Click),
                openToolStripButton = Button("openToolStripButton", "Open", openToolStripMenuItem_Click),
                saveToolStripButton = Button("saveToolStripButton", "Save", saveToolStripMenuItem_Click),
                toolStripSeparator3 = new ToolStripSeparator(),
                toolStripButton3 = Button("toolStripButton3", "Live statistics", toolStripButton3_Click),
                toolStripButton4 = Button("toolStripButton4", "Statistics settings", toolStripButton4_Click),
                toolStripButton5 = Button("toolStripButton5", "Import JSON", toolStripButton5_Click),
                toolStripSeparator4 = new ToolStripSeparator(),
                toolStripButton6 = Button("toolStripButton6", "Reload database", toolStripButton6_Click),
                toolStripSplitButton1 });

            // Grids and their tool strips; the hidden GameEvent grid only holds the table's columns.
            dgvGameEvent.AllowUserToAddRows = false;
            dgvGameInfo = Grid("dgvGameInfo", Column1 = Col("Column1"), Column2 = Col("Column2"));
            dgvGameInfo.ColumnHeaderMouseDoubleClick += dgvGameInfo_ColumnHeaderMouseDoubleClick;
            dgvGameInfo.KeyUp += dgvGameInfo_KeyUp;
            dgvTrans = Grid("dgvTrans", Column9 = Col("Column9"), Column10 = Col("Column10"));
            dgvFTeamInfo = Grid("dgvFTeamInfo", Column7 = Col("Column7"), Column8 = Col("Column8"));
            dgvSTeamInfo = Grid("dgvSTeamInfo", Column3 = Col("Column3"), Column4 = Col("Column4"));
            dgvFTeamPlayers = Grid("dgvFTeamPlayers", Column5 = Col("Column5"), Column6 = Col("Column6"));
            dgvSTeamPlayers = Grid("dgvSTeamPlayers", Column11 = Col("Column11"), Column12 = Col("Column12"));
            foreach (DataGridView dgv in new[] { dgvFTeamPlayers, dgvSTeamPlayers })
            {
                dgv.CellValidating += dgvFTeamPlayers_CellValidating;
                dgv.KeyUp += dgvFTeamPlayers_KeyUp;
            }

            toolStrip1 = Strip("toolStrip1",
                newToolStripButton0 = Button("newToolStripButton0", "New", newToolStripButton_Click),
                openToolStripButton0 = Button("openToolStripButton0", "Open CSV", openToolStripButton_Click),
                saveToolStripButton0 = Button("saveToolStripButton0", "Export CSV", saveToolStripButtonGame_Click));
            toolStrip7 = Strip("toolStrip7",
                newToolStripButton5 = Button("newToolStripButton5", "New", newToolStripButton_Click),
                openToolStripButton5 = Button("openToolStripButton5", "Open CSV", openToolStripButton_Click),
                saveToolStripButton5 = Button("saveToolStripButton5", "Export CSV", saveToolStripButtonGame_Click));
            toolStrip4 = Strip("toolStrip4",
                newToolStripButton1 = Button("newToolStripButton1", "New", newToolStripButton_Click),
                openToolStripButton1 = Button("openToolStripButton1", "Open CSV", openToolStripButton_Click),
                SaveToolStripButton1 = Button("SaveToolStripButton1", "Export CSV", saveToolStripButtonGame_Click),
                toolStripButton1 = Button("toolStripButton1", "Import from archive", toolStripButton1_Click));
            toolStrip5 = Strip("toolStrip5",
                newToolStripButton2 = Button("newToolStripButton2", "New", newToolStripButton_Click),
                openToolStripButton2 = Button("openToolStripButton2", "Open CSV", openToolStripButton_Click),
                saveToolStripButton2 = Button("saveToolStripButton2", "Export CSV", saveToolStripButtonGame_Click),
                toolStripButton2 = Button("toolStripButton2", "Import from archive", toolStripButton2_Click));
            toolStrip3 = Strip("toolStrip3",
                newToolStripButton3 = Button("newToolStripButton3", "New", newToolStripButton_Click),
                openToolStripButton3 = Button("openToolStripButton3", "Open CSV", openToolStripButton_Click),
                saveToolStripButton3 = Button("saveToolStripButton3", "Export CSV", saveToolStripButtonGame_Click),
                toolStripSeparator1 = new ToolStripSeparator(),
                addToolStripButton3 = Button("addToolStripButton3", "Add player", addToolStripButton3_Click),
                removeToolStripButton3 = Button("removeToolStripButton3", "Remove player", removeToolStripButton3_Click));
            toolStrip2 = Strip("toolStrip2",
                newToolStripButton4 = Button("newToolStripButton4", "New", newToolStripButton_Click),
                openToolStripButton4 = Button("openToolStripButton4", "Open CSV", openToolStripButton_Click),
                saveToolStripButton4 = Button("saveToolStripButton4", "Export CSV", saveToolStripButtonGame_Click),
                toolStripSeparator2 = new ToolStripSeparator(),
                addToolStripButton4 = Button("addToolStripButton4", "Add player", addToolStripButton3_Click),
                removeToolStripButton4 = Button("removeToolStripButton4", "Remove player", removeToolStripButton3_Click));

            label1 = Caption("label1", "Game info");
            label6 = Caption("label6", "Translation");
            label4 = Caption("label4", "First team");
            label5 = Caption("label5", "Second team");
            label3 = Caption("label3", "Players of the first team");
            label2 = Caption("label2", "Players of the second team");

            Section(panel1, "panel1", 96, dgvGameInfo, toolStrip1, label1);
            Section(panel2, "panel2", 96, dgvTrans, toolStrip7, label6);
            Section(panel4, "panel4", 96, dgvFTeamInfo, toolStrip4, label4);
            Section(panel3, "panel3", 96, dgvSTeamInfo, toolStrip5, label5);

            splitContainer2.Name = "splitContainer2";
            splitContainer2.Dock = DockStyle.Fill;
            splitContainer2.Orientation = Orientation.Vertical;
            splitContainer2.Panel1.Controls.AddRange(new Control[] { dgvFTeamPlayers, toolStrip3, label3, panel4 });
            splitContainer2.Panel2.Controls.AddRange(new Control[] { dgvSTeamPlayers, toolStrip2, label2, panel3 });
            splitContainer2.SplitterMoved += splitContainer2_SplitterMoved;
            splitContainer2.SizeChanged += splitContainer2_SizeChanged;

            toolStripContainer1.Name = "toolStripContainer1";
            toolStripContainer1.Dock = DockStyle.Fill;
            toolStripContainer1.ContentPanel.Controls.AddRange(new Control[] { splitContainer2, panel2, panel1 });
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip6);

            // Status bar
            toolStripStatusLabel3 = new ToolStripStatusLabel { Name = "toolStripStatusLabel3", Image = Properties.Resources.ledoff, ImageScaling = ToolStripItemImageScaling.None };
            toolStripStatusLabel2 = new ToolStripStatusLabel { Name = "toolStripStatusLabel2", Text = " " };
            toolStripStatusLabel1 = new ToolStripStatusLabel { Name = "toolStripStatusLabel1", Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Items.AddRange(new ToolStripItem[] { toolStripStatusLabel3, toolStripStatusLabel2, toolStripStatusLabel1 });

            // Dialogs
            ofd.Filter = "File CSV (*.csv)|*.csv|All files (*.*)|*.*";
            sfd.Title = Properties.Resources.SaveTitleDatabase;
            sfd.Filter = Properties.Resources.SaveFilterDB;
            sfd.DefaultExt = ".TitleDB";
            ofp.Filter = "Pictures (*.png;*.jpg;*.bmp;*.tga)|*.png;*.jpg;*.bmp;*.tga|All files (*.*)|*.*";

            // Form
            Name = "Form1";
            Text = "ValdeTor";
            ClientSize = new Size(1200, 760);
            MainMenuStrip = menuStrip1;
            Controls.Add(toolStripContainer1);
            Controls.Add(statusStrip1);
            Controls.Add(menuStrip1);
            Load += Form1_Load;
            FormClosing += Form1_FormClosing;
            LocationChanged += Form1_LocationChanged;
            Resize += Form1_Resize;
            ResumeLayout(false);
            PerformLayout();
        }

        private static ToolStripMenuItem Menu(string name, string text, EventHandler click, params ToolStripItem[] items)
        {
            var item = new ToolStripMenuItem(text) { Name = name };
            // A null handler leaves a pure submenu; an empty items list leaves a plain command.
            if (click != null) item.Click += click;
            item.DropDownItems.AddRange(items);
            return item;
        }

        private static ToolStripButton Button(string name, string text, EventHandler click)
        {
            var button = new ToolStripButton(text) { Name = name, DisplayStyle = ToolStripItemDisplayStyle.Text };
            button.Click += click;
            return button;
        }

        private static ToolStrip Strip(string name, params ToolStripItem[] items)
        {
            // The hidden grip keeps the strip from being dragged out of its section.
            var strip = new ToolStrip { Name = name, GripStyle = ToolStripGripStyle.Hidden };
            strip.Items.AddRange(items);
            return strip;
        }

        private static Label Caption(string name, string text)
        {
            return new Label { Name = name, Text = text, Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        }

        private static DataGridViewTextBoxColumn Col(string name)
        {
            // The header starts out equal to the column name.
            return new DataGridViewTextBoxColumn { Name = name, HeaderText = name };
        }

        private DataGridView Grid(string name, params DataGridViewColumn[] columns)
        {
            // Users cannot add or delete rows directly in any grid built here.
            var dgv = new DataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize
            };
            dgv.Columns.AddRange(columns);
            // These three handlers are attached to every grid built here, before any handlers that
            // are added per grid afterwards.
            dgv.CellEndEdit += dgv_CellEndEdit;
            dgv.ColumnHeaderMouseClick += dgvFTeamInfo_ColumnHeaderMouseClick;
            dgv.CellMouseDoubleClick += dgvGameInfo_CellMouseDoubleClick;
            return dgv;
        }

        private static void Section(Panel panel, string name, int height, params Control[] controls)
        {
            panel.Name = name;
            panel.Dock = DockStyle.Top;
            // The panel is 45 pixels taller than the given height, so 96 gives 141. The grid,
            // listed first, docks last and fills the space left below the caption and the strip.
            panel.Height = height + 45;
            panel.Controls.AddRange(controls);
        }
    }
}
