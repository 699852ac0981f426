/*
 * Tests the title plugin helpers by running each one on small inputs and checking its results:
 * parameter sources that fill a dictionary of named XAML values from a database service or a CSV
 * file, the frame FIFO pool, the dynamic info manager, the regex dependency loader, group
 * descriptors, XML round trips of shortcut keys and GPI events, and CSV separator detection. The
 * parameter tests share Elements, which says whether each name is an image or a text block, and
 * WithDatabase, which hosts a database service over a fresh temporary file for the length of one
 * test. The database assertions rely on the sample rows that service starts with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using TablesManagerNS;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.DynamicInfoSources;
using TitlePluginsInterfaces.Helpers;
using TitlePluginsInterfaces.Interfaces;
using Xunit;

namespace TitlePluginsInterfaces.Tests
{
    /// <summary>A title window's element lookups: every name is a text block except those given as images.</summary>
    internal class Elements : IUIElementsContainer, IPathManager
    {
        /// <summary>
        /// Names listed here are reported as images and every other name as a text block, so the
        /// two checks are exact complements. Brushes and colors are never reported.
        /// </summary>
        private readonly string[] _images;
        public Elements(params string[] images) { _images = images; }
        public bool ContainsImage(string name) => _images.Contains(name);
        public bool ContainsImageBrush(string name) => false;
        public bool ContainsTextBlock(string name) => !_images.Contains(name);
        public bool ContainsColor(string name) => false;
        /// <summary>
        /// The logo assertion expects a path built with this prefix.
        /// </summary>
        public string GetFullPath(string relativePath) => "/project/" + relativePath;
        public string GetProjectPath() => "/project";
    }

    public class ParamsSourceTests
    {
        /// <summary>The standard source over the database stand-in's sample tables.</summary>
        private static void WithDatabase(Action<StandartXamlParamsSource, Elements> test)
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped straight
            // away so the service can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // A new file name per run means no two tests share database contents. The file is
            // deleted in the finally block.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");
            ServiceHost host = DataBaseService.Program.Start(port, file);
            try
            {
                // The address uses the port that was passed to Start.
                var manager = new TablesManager { DataBaseAddress = $"net.tcp://127.0.0.1:{port}/CallaLin/" };
                manager.CreateDatabaseMgr();
                // Only Team_1_Logo is declared as an image, so the source resolves it as a file
                // path and treats every other name as text.
                var elements = new Elements("Team_1_Logo");
                test(new StandartXamlParamsSource(manager, elements), elements);
                manager.FreeDatabaseMgr();
            }
            finally
            {
                // The host is closed and the file removed even when the test throws, although
                // FreeDatabaseMgr is then skipped.
                host.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void StandartSourceMakesTeamAndGameParamsFromTheDatabase()
        {
            WithDatabase((source, elements) =>
            {
                // Team_2_Name is filled in beforehand, and the test checks that the source leaves
                // a key that is already present unchanged.
                var xamlParams = new Dictionary<string, string> { ["Team_2_Name"] = "Given" };
                source.LoadAndPrepareParams(elements, "1", xamlParams);
                Assert.Equal("/project/home.png", xamlParams["Team_1_Logo"]);
                Assert.Equal("Given", xamlParams["Team_2_Name"]);
                Assert.Equal("Southtown", xamlParams["Team_N_City"]);
                Assert.Equal("Central Arena", xamlParams["Game_Arena"]);
            });
        }

        /// <summary>
        /// Groups put the players they pick into numbered slots per team: sorted, wholly matched
        /// ("1" doesn't take number 10), and narrowed to a player selection when one is given.
        /// </summary>
        [Fact]
        public void StandartSourceProjectsGroupPlayersIntoSlots()
        {
            // The first group fills slots 1 to 2 with players ordered by Pos. The second fills
            // slot 3 only from a player whose Number is exactly "1".
            List<GroupDesc> groups = new[] { "<Group Min='1' Max='2' ColumnName='Pos' Sorted='-1' SortedStartPos='0' />", "<Group Min='3' Max='3' ColumnName='Number' ColumnValue='1' />" }
                .Select(x => { var group = new GroupDesc(); group.Load(XElement.Parse(x)); return group; }).ToList();
            WithDatabase((source, elements) =>
            {
                var xamlParams = new Dictionary<string, string>();
                source.LoadAndPrepareSelectedPlayerParams(groups, elements, "1", xamlParams);
                Assert.Equal(("Second Home", "First Home", "First Away", "First Away"),
                    (xamlParams["Team_1_Player_1_Name"], xamlParams["Team_1_Player_2_Name"], xamlParams["Team_2_Player_1_Name"], xamlParams["Team_N_Player_1_Name"]));
                // No player has Number "1", so slot 3 stays empty instead of picking up number 10.
                Assert.DoesNotContain("Team_1_Player_3_Name", xamlParams.Keys);

                xamlParams.Clear();
                // With a null id and a selection of only team 0 player 7, only Team_1 slot 1 is
                // filled. No second Team_1 slot and no Team_2 key appear, which shows that TeamId
                // 0 maps to Team_1.
                source.LoadAndPrepareSelectedPlayerParams(groups, elements, null, xamlParams, new List<PlayerDesc> { new PlayerDesc { TeamId = 0, PlayerNumber = 7 } });
                Assert.Equal("First Home", xamlParams["Team_1_Player_1_Name"]);
                Assert.DoesNotContain(xamlParams.Keys, key => key.StartsWith("Team_1_Player_2_") || key.StartsWith("Team_2_"));
            });
        }

        [Fact]
        public void CsvSourceMakesRowParamsAndSkipsRaggedRows()
        {
            string file = Path.GetTempFileName();
            // The header gives typed columns whose type prefixes are dropped from the key names.
            // The row "bad" has one field instead of two and is skipped, and the quote character
            // keeps "Bob;x" as a single field.
            File.WriteAllText(file, "s:Name;i:Score\n'Ann';3\nbad\n'Bob;x';5\n");
            var xamlParams = new Dictionary<string, string>();
            var elements = new Elements();
            new CSVXamlParamsSource(elements).LoadAndPrepareParams(file, ";", '\'', elements, xamlParams);
            File.Delete(file);
            // Keys are numbered by data row, so the skipped row still uses up number 2 and Bob
            // becomes CSV_3.
            Assert.Equal(new Dictionary<string, string> { ["CSV_1_Name"] = "Ann", ["CSV_1_Score"] = "3", ["CSV_3_Name"] = "Bob;x", ["CSV_3_Score"] = "5" }, xamlParams);
        }
    }

    public class HelperTests
    {
        [Fact]
        public void FifoHandsOutFramesInShotOrder()
        {
            var pool = new FifoPool();
            pool.Initialize(2, 25);
            pool.GetFifo(2, 2, out Fifo fifo);
            pool.GetFifo(2, 2, out Fifo other);
            Assert.NotSame(fifo, other);
            // A released FIFO goes back to the pool, and the next request returns that same
            // object.
            pool.ReleaseFifo(other);
            pool.GetFifo(2, 2, out Fifo again);
            Assert.Same(other, again);

            // After Reset(0) the FIFO gives out two free buffers, and a third request gets null.
            fifo.Reset(0);
            fifo.GetFreeBuffer(out byte[] first);
            fifo.GetFreeBuffer(out byte[] second);
            fifo.GetFreeBuffer(out byte[] none);
            Assert.Null(none);
            // Ready buffers come out in shot order. Frame 2 is held back while frame 1 is missing,
            // then both come out as 1 and then 2.
            fifo.AddReadyBuffer(second, 2);
            Assert.Null(fifo.GetReadyBuffer());
            fifo.AddReadyBuffer(first, 1);
            Assert.Same(first, fifo.GetReadyBuffer());
            Assert.Same(second, fifo.GetReadyBuffer());
        }

        private class Source : IDynamicInfoSource<DynamicInfo>
        {
            /// <summary>
            /// Records whether the manager has called Start or Stop.
            /// </summary>
            public bool Started;
            public IReadOnlyList<DynamicInfo> Infos { get; } = new[] { new DynamicInfo("Score", "2:1") };
            public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;
            public event EventHandler InfoLoaded;
            public void Start() => Started = true;
            public void Stop() => Started = false;
            /// <summary>
            /// Raises a change for the only info, so the test can check that the manager passes the
            /// event on.
            /// </summary>
            public void Reload() => InfoChanged?.Invoke(this, new DynamicInfoChangedEventArgs<DynamicInfo>(Infos[0]));
        }

        [Fact]
        public void DynamicInfoManagerJoinsSourcesAndPassesChangesOn()
        {
            var manager = new DynamicInfoSourceManager();
            var source = new Source();
            DynamicInfo changed = null;
            manager.InfoChanged += (s, e) => changed = e.Info;
            manager.RegisterSource(source);
            // A second registration of the same source adds no duplicate info, as the Single
            // assertion shows.
            manager.RegisterSource(source);
            Assert.True(source.Started);
            Assert.Single(manager.Infos);
            manager.Reload();
            Assert.Equal("2:1", changed.Value);
            // UnregisterAll stops every registered source.
            manager.UnregisterAll();
            Assert.False(source.Started);
        }

        private class PairUser : IDependencyPairUser
        {
            public readonly List<TextBlockDependencyPair> Pairs = new List<TextBlockDependencyPair>();
            public void AddTxtBlockDependencyPair(TextBlockDependencyPair pair) => Pairs.Add(pair);
        }

        [Fact]
        public void RegexLoaderParsesDependencyPairs()
        {
            var user = new PairUser();
            // The null user in the array must be tolerated. In the key, the part after "regex+" up
            // to the next plus sign is the dependent (Flag) and the rest is the main name
            // (Team+Name). The value splits on ";;" into pattern;file pairs, and a last part with
            // no pattern is the default. "Other" has no regex prefix and is ignored.
            new RegexDepndencyLoader().LoadDependencies(new IDependencyPairUser[] { user, null },
                new Dictionary<string, string> { ["regex+Flag+Team+Name"] = "^A;a.png;;^B;b.png;;none.png", ["Other"] = "x" });
            TextBlockDependencyPair pair = user.Pairs.Single();
            Assert.Equal(("Flag", "Team+Name", "none.png"), (pair.Dependent, pair.Main, pair.DefaultValue));
            Assert.Equal("b.png", pair.Dependencies["^B"]);
        }

        [Fact]
        public void GroupDescLoadsAndRejectsMissingAttributes()
        {
            var group = new GroupDesc();
            // The negative SortedStartPos of -2 comes back as 0, as the assertion below shows.
            group.Load(XElement.Parse("<Group Min='1' Max='3' ColumnName='Pos' Sorted='1' SortedStartPos='-2' />"));
            Assert.Equal((1, 3, "Pos", 1, 0), (group.Min, group.Max, group.ColumnName, group.Sorted, group.SortedStartPos));
            // Loading again into the same object reads ColumnValue.
            group.Load(XElement.Parse("<Group Min='0' Max='1' ColumnName='Pos' ColumnValue='2' />"));
            Assert.Equal("2", group.ColumnValue);
            // A non-numeric Min raises TitlePluginException, and its message names the attribute.
            var error = Assert.Throws<TitlePluginException>(() => group.Load(XElement.Parse("<Group Min='x' Max='1' ColumnName='Pos' />")));
            Assert.Contains("Min", error.Message);
        }

        [Fact]
        public void ShortCutKeyAndGpiEventRoundTripThroughXml()
        {
            XmlElement element = new XmlDocument().CreateElement("Item");
            // Both objects save into the same element, and each Load reads back only its own
            // values.
            new ShortCutKey(Key.F5, ModifierKeys.Control | ModifierKeys.Shift).Save(element);
            new GPIEventID("Goal").Save(element);
            var key = new ShortCutKey();
            key.Load(element);
            var gpi = new GPIEventID();
            gpi.Load(element);
            Assert.True(key == new ShortCutKey(Key.F5, ModifierKeys.Control | ModifierKeys.Shift));
            // The text format is checked exactly, including the space after the first plus sign.
            Assert.Equal("Ctrl+ Shift+F5", key.ToString());
            Assert.True(gpi == new GPIEventID("Goal"));
        }

        [Fact]
        public void CsvReadHelperDetectsTheSeparator()
        {
            string file = Path.GetTempFileName();
            // Each line has one comma and one semicolon, and ';' is the separator detected.
            File.WriteAllText(file, "a,b;c\nd,e;f\n");
            Assert.NotNull(CSVReadHelper.ReadFile(file, out char separator));
            Assert.Equal(';', separator);
            // With a different number of commas on each line, ReadFile returns null.
            File.WriteAllText(file, "a,b,c\nd,e\n");
            Assert.Null(CSVReadHelper.ReadFile(file, out separator));
            File.Delete(file);
        }
    }
}
