/*
 * Runs xUnit tests of TablesManager and BiathlonTableManager against a local database service that
 * a class fixture hosts over net.tcp. DataBaseServer picks a free loopback port and a new temp
 * SQLite path, starts the service on them, and on dispose closes the host and deletes the file.
 * Each test class gets the server through its constructor, calls CreateDatabaseMgr before any load
 * and FreeDatabaseMgr at the end. The fewer-teams test hosts its own service over an edited file,
 * so the shared database stays as seeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using TablesManagerNS;
using Xunit;

// Mono's configuration reading (ServiceHost, ChannelFactory) is not safe across threads.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TablesManagerNS.Tests
{
    /// <summary>The database stand-in on 127.0.0.1 over a fresh SQLite file made from its schema.sql.</summary>
    public sealed class DataBaseServer : IDisposable
    {
        public static string Address(int port) => $"net.tcp://127.0.0.1:{port}/CallaLin/";
        /// <summary>
        /// Only builds the path; a new GUID name keeps every server and test on its own database
        /// file.
        /// </summary>
        public static string NewFile() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sqlite");

        /// <summary>A port of this run's own (a fixed one may still be held in TIME_WAIT by an earlier run).</summary>
        public static int FreePort()
        {
            // Port 0 lets the OS choose a free port, read back from LocalEndpoint after Start;
            // Stop releases it so the service host can bind the same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so Port and _file are already set
        /// when Start receives them.
        /// </summary>
        public readonly int Port = FreePort();
        private readonly string _file = NewFile();
        private readonly ServiceHost _host;
        public DataBaseServer() { _host = DataBaseService.Program.Start(Port, _file); }
        /// <summary>
        /// The host is closed before its database file is deleted.
        /// </summary>
        public void Dispose() { _host.Close(); File.Delete(_file); }
    }

    /// <summary>
    /// xUnit builds one DataBaseServer for all tests of this class and disposes it after the last
    /// one.
    /// </summary>
    public class TablesManagerTests : IClassFixture<DataBaseServer>
    {
        private readonly DataBaseServer _server;
        public TablesManagerTests(DataBaseServer server) { _server = server; }

        private static TablesManager Connect(int port)
        {
            var manager = new TablesManager { DataBaseAddress = DataBaseServer.Address(port) };
            manager.CreateDatabaseMgr();
            return manager;
        }

        [Fact]
        public void LoadsTeamsPlayersGameInfoAndGoals()
        {
            TablesManager manager = Connect(_server.Port);
            Assert.True(manager.Created);
            manager.LoadDataBase();
            // Expected values come from the seeded data: the home team has ID "0".
            Assert.Equal(new[] { "Home Club", "0", "home.png" }, new[] { manager.TeamName, manager.TeamID, manager.TeamLogo });
            var players = new List<TablesManager.PlayerDesc>();
            manager.GetPlayers(players);
            // Players come back in this order, 7 then 10.
            Assert.Equal(new[] { "7", "10" }, players.Select(p => p.Number));
            Assert.Equal("Central Arena", manager.GameInfoDict["Arena"]);

            // Loads players of every team, which GetPlayersWithTeamIds then groups under team ID
            // strings; team "1" has one player.
            manager.LoadPlayersInfo();
            var byTeam = new Dictionary<string, List<TablesManager.PlayerDesc>>();
            manager.GetPlayersWithTeamIds(byTeam);
            Assert.Equal("First Away", byTeam["1"].Single().KeyValueDict["Name"]);
            // The same list is reused, so Single only passes if this call replaces the earlier two
            // entries rather than appending.
            manager.GetPlayersByPos(2, players);
            Assert.Equal("10", players.Single().Number);
            manager.LoadPlayersInfoByTeamId("1");
            // Finds player 9 among the players of team "1", loaded just above.
            manager.GetPlayerByNumber("9", out TablesManager.PlayerDesc player);
            Assert.Equal("First Away", player.KeyValueDict["Name"]);

            var teams = new Dictionary<string, Dictionary<string, string>>();
            manager.GetTeamsInfoWithIDs(teams);
            Assert.Equal("Southtown", teams["1"]["City"]);
            // The two discarded outs and the extra dictionary are not checked; only the short name
            // and ID are.
            Assert.True(manager.GetTeamInfoByName("Away Club", out string shortName, out string id, out _, out _, new Dictionary<string, string>()));
            Assert.Equal(("AWY", "1"), (shortName, id));

            // The seeded game scores 2 for the first team and 1 for the second.
            manager.GetTeamsGoals(out string goals1, out string goals2);
            Assert.Equal(("2", "1"), (goals1, goals2));
            manager.FreeDatabaseMgr();
        }

        [Fact]
        public void MissingServiceFailsLoadsAndGivesNoGoals()
        {
            // A port just freed with nothing bound to it, so no service answers at this address.
            var manager = new TablesManager { DataBaseAddress = DataBaseServer.Address(DataBaseServer.FreePort()) };
            // Mono's channel connects in CreateDatabaseMgr, .NET's on the first call.
            Exception error = Record.Exception(() => { manager.CreateDatabaseMgr(); manager.LoadTeamInfo(); });
            // Either exception type is accepted; the message passes the exception text so a
            // failure shows what was actually thrown.
            Assert.True(error is SocketException || error is CommunicationException, error?.ToString());
            manager.GetTeamsGoals(out string goals1, out string goals2);
            // After the failed connection, goals still come back as "0" for both teams rather than
            // throwing.
            Assert.Equal(("0", "0"), (goals1, goals2));
        }

        [Fact]
        public void FewerThanTwoTeamsIsRejected()
        {
            string file = DataBaseServer.NewFile();
            // Deletes team 1 from a fresh file, leaving one team, before any service is hosted on
            // it.
            new DataBaseService.DataBaseManager(file).executeInsertCommand("DELETE FROM Teams WHERE ID = 1");
            int port = DataBaseServer.FreePort();
            // A separate host on its own port, so the fixture's database keeps both teams for the
            // other tests.
            ServiceHost host = DataBaseService.Program.Start(port, file);
            try
            {
                var error = Assert.Throws<InvalidDataException>(() => Connect(port).LoadTeamInfo());
                // LoadTeamInfo rejects the single-team data with an InvalidDataException whose
                // message contains this text.
                Assert.Contains("must have columns", error.Message);
            }
            finally
            {
                // Runs even when the assertions fail, so the extra host and file never outlive the
                // test.
                host.Close();
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// A separate class fixture, so these tests get their own DataBaseServer with its own port and
    /// file.
    /// </summary>
    public class BiathlonTableManagerTests : IClassFixture<DataBaseServer>
    {
        private readonly DataBaseServer _server;
        public BiathlonTableManagerTests(DataBaseServer server) { _server = server; }

        [Fact]
        public void LoadsRenameInfoAndTablesWithTitleFallback()
        {
            var manager = new BiathlonTableManager { DataBaseAddress = DataBaseServer.Address(_server.Port) };
            manager.CreateDatabaseMgr();
            manager.LoadRenameInfo();
            manager.LoadRenameInfo();   // a reload replaces the table
            Assert.Equal("Country", manager.RenameDict["Nation"]);
            manager.LoadDataBase();

            // The race ID is given as "r1" here and "R1" below, and both resolve to the same race.
            manager.GetRaceParam("r1", "Name_Title", out string race);
            Assert.Equal("Sprint", race);
            manager.GetRaceParam("R1", "Date", out string date);
            Assert.Equal("2024-01-20", date);
            manager.GetRankingParam("R1", 1, "Name", out string ranking);
            Assert.Equal("Intermediate 1", ranking);
            // Surname and first name are given in upper and lower case, and the lookup still
            // returns participant P1.
            string id = manager.GetParticipantIdByNames("SMITH", "anna");
            manager.GetParticipantParam(id, "Nation_Title", out string nation);
            Assert.Equal(("P1", "NOR"), (id, nation));
            // Patrol 11 of race R1 resolves to its team name.
            manager.GetPatrolParticipantParam("R1", "11", "Name", out string patrol);
            Assert.Equal("Team North", patrol);
            manager.FreeDatabaseMgr();
        }
    }
}
