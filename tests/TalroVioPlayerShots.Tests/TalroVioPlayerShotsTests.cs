using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using CoordinatesTranslator = PlayerShotsPlugin.CoordinatesTranslator;
using StatsSuitLoader = PlayerShotsPlugin.StatsSuitLoader;
using TitleWindowStoryboardTypes = SOLVOVEXWindow.TitleWindowStoryboardTypes;
using TalroVio;
using TitlePluginsInterfaces.Helpers;
using Xunit;

namespace TalroVioPlayerShots.Tests
{
    public class TalroVioPlayerShotsTests
    {
        [Theory]
        [InlineData("TalroVio.dll", "TalroVio.ObvaRio")]
        [InlineData("PlayerShotsPlugin.dll", "PlayerShotsPlugin.PlayerShotsPlugin")]
        public void TitlerStartFindsPlugin(string assembly, string pluginClass)
        {
            var program = Assembly.Load("SLSportTitler").GetType("SLSportTitler.Program");
            var find = program.GetMethod("FindTitlePlugins", BindingFlags.Static | BindingFlags.NonPublic);
            var path = Path.Combine(Path.GetDirectoryName(typeof(TalroVioPlayerShotsTests).Assembly.Location), assembly);
            var types = (IList<Type>)find.Invoke(null, new object[] { path });
            Assert.Equal(new[] { pluginClass }, types.Select(t => t.FullName));
        }

        [Fact]
        public void GameStateOverlaysAreQueued()
        {
            // ObvaRio.SetState hands its overlay queue and animation lock to its GameState.
            var game = new GameState();
            var overlays = new Queue<QueuedStoryboard<TitleWindowStoryboardTypes>>();
            var nextLock = new object();
            Func<TitleWindowStoryboardTypes[]> queued = () => overlays.Select(q => q.SbType).ToArray();

            // Before the data updating starts no state change is taken.
            game.SetState(enumGameState.Team1SetPoint, true, overlays, nextLock);
            Assert.Empty(overlays);
            game.CanChangeState = true;

            game.SetState(enumGameState.Team1SetPoint, true, overlays, nextLock);
            game.SetState(enumGameState.Team1SetPoint, true, overlays, nextLock);
            Assert.Equal(new[] { TitleWindowStoryboardTypes.Team1SetPoint }, queued());

            // A pending overlay that has not started is dropped; the old one disappears first.
            game.SetState(enumGameState.Team2Timeout, true, overlays, nextLock);
            Assert.Equal(new[] { TitleWindowStoryboardTypes.Team1SetPointDisappearance, TitleWindowStoryboardTypes.Team2Timeout }, queued());

            // Back to normal as on stop: a waiting disappearance stays, and later changes are locked out.
            game.SetState(enumGameState.Normal, false, overlays, nextLock);
            Assert.Equal(new[] { TitleWindowStoryboardTypes.Team1SetPointDisappearance, TitleWindowStoryboardTypes.Team2TimeoutDisappearance }, queued());
            game.SetState(enumGameState.ChallengeSystem, true, overlays, nextLock);
            Assert.Equal(enumGameState.Normal, game.State);
        }

        [Fact]
        public void StatsLogShotsAreFilteredByTeamAndPlayer()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file,
                    "<ROOT><ACTIONS>" +
                    Shot("1", "7", "10+20", "0") + Shot("1", "7", "30+5", "1") + Shot("1", "9", "1+2", "0") + Shot("2", "7", "3+4", "0") +
                    "<ACTION ShortName='foul'><PARAM Name='Team' Data='1'/></ACTION>" +
                    "<ACTION ShortName='shot'><PARAM Name='Team' Data='1'/><PARAM Name='Player' Data='7'/><PARAM Name='Coordinates' Data='5'/><PARAM Name='Made' Data='0'/></ACTION>" +
                    "</ACTIONS></ROOT>");
                var loader = new StatsSuitLoader();
                loader.LoadStatistic(file);

                var shots = loader.GetPlayerShots("1", "7");
                Assert.Equal(new[] { (10, 20, true), (30, 5, false) }, shots.Select(s => (s.X, s.Y, s.IsMade)));
                Assert.Equal(3, loader.GetTeamShots("1").Count);
                Assert.Single(loader.GetTeamShots("2"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        static string Shot(string team, string player, string coords, string made) =>
            $"<ACTION ShortName='shot'><PARAM Name='Team' Data='{team}'/><PARAM Name='Player' Data='{player}'/>" +
            $"<PARAM Name='Coordinates' Data='{coords}'/><PARAM Name='Made' Data='{made}'/></ACTION>";

        [Fact]
        public void CourtCoordinatesMapIntoTheDrawnCourt()
        {
            var translator = new CoordinatesTranslator();
            // A court drawn in perspective: the far (upper) edge is shorter than the near one.
            translator.Initialize(100, 50, new Vector(200, 100), new Vector(400, 100), new Vector(100, 300), new Vector(500, 300), 5, 5);

            translator.TranslateCoordinates(0, 0, out var x, out var y);
            Assert.Equal((195.0, 95.0), (Math.Round(x, 6), Math.Round(y, 6)));
            translator.TranslateCoordinates(100, 50, out x, out y);
            Assert.Equal((495.0, 295.0), (Math.Round(x, 6), Math.Round(y, 6)));
            translator.TranslateCoordinates(50, 25, out x, out y);
            Assert.Equal((295.0, 195.0), (Math.Round(x, 6), Math.Round(y, 6)));
        }
    }
}
