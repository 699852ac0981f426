/*
 * Tests three parts of a title plugin: DynamiInfoUpdater turning volleyball game-state, timeout
 * and score infos into controller states, StatsSuitLoader reading shots out of a stats XML log,
 * and CoordinatesTranslator mapping court coordinates into a court drawn in perspective. The
 * game-state test pushes infos one at a time through AcceptVisitor and checks the exact sequence a
 * recording controller received. The shots test writes a temporary XML file, loads it, filters by
 * team and player, and deletes the file in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using CoordinatesTranslator = PlayerShotsPlugin.CoordinatesTranslator;
using StatsSuitLoader = PlayerShotsPlugin.StatsSuitLoader;
using SLGetVHLInfoNS;
using TalroVio;
using TitlePluginsInterfaces.DynamicInfoSources;
using Xunit;

namespace TalroVioPlayerShots.Tests
{
    public class TalroVioPlayerShotsTests
    {
        /// <summary>A controller of the title as ObvaRio is one, recording the states it is set to.</summary>
        class StateRecorder : IGameStateController
        {
            /// <summary>
            /// States are kept in the order they were set, and the final assertion compares against
            /// that order.
            /// </summary>
            public readonly List<enumGameState> States = new List<enumGameState>();
            public void SetState(enumGameState state, bool bCanChangeStateAfter = true) { States.Add(state); }
            /// <summary>
            /// Returns the most recent state, or the enum's default value before any state is set.
            /// </summary>
            public void GetState(out enumGameState state) { state = States.LastOrDefault(); }
            /// <summary>
            /// The score and feeding members do nothing, and IsUseFeeding reports false; the test
            /// only checks states.
            /// </summary>
            public void SetTeam1ScoreInPeriod(string score) { }
            public void SetTeam2ScoreInPeriod(string score) { }
            public void SetTeam1ScoreInGames(string score) { }
            public void SetTeam2ScoreInGames(string score) { }
            public void SetTeam1Feeding() { }
            public void SetTeam2Feeding() { }
            public void SetUseFeeding(bool bUseFeeding) { }
            public bool IsUseFeeding() { return false; }
        }

        [Fact]
        public void GameStateOverlaysFollowTheTimer()
        {
            // ObvaRio visits the infos of 009 (game state, timeouts) and 018 (scores) with its updater.
            var controller = new StateRecorder();
            var updater = new DynamiInfoUpdater(controller);
            // Each info calls back into the updater through AcceptVisitor, so the updater handles
            // it by the info's own type.
            Action<DynamicInfo> send = info => info.AcceptVisitor(updater);
            // Builds the state info with the enum member's name as its value, e.g. "TimeForGame".
            Func<enumVolleyballGameState, DynamicInfo> state = s => new DynamicInfo("VolleyballGameState", s.ToString());

            // The load: a timeout taken before it shows nothing.
            send(new TeamDynamicInfo("1", "Timeouts", "1"));
            send(state(enumVolleyballGameState.TimeForGame));
            send(state(enumVolleyballGameState.PeriodFinishedTeam2));
            send(new TeamDynamicInfo("1", "Timeouts", "2"));
            // The next point ends the timeout.
            send(new TeamDynamicInfo("2", "ScoreInPeriod", "24"));
            send(state(enumVolleyballGameState.GameFinishedTeam1));
            send(state(enumVolleyballGameState.BeforeMatch));
            // Traced: the first timeout records nothing, TimeForGame gives Normal,
            // PeriodFinishedTeam2 gives Team2SetPoint, the second timeout gives Team1Timeout,
            // score 24 restores Team2SetPoint, GameFinishedTeam1 gives Team1MatchPoint, and
            // BeforeMatch gives Normal, six states in all.
            Assert.Equal(new[] { enumGameState.Normal, enumGameState.Team2SetPoint, enumGameState.Team1Timeout, enumGameState.Team2SetPoint,
                enumGameState.Team1MatchPoint, enumGameState.Normal }, controller.States.ToArray());
        }

        [Fact]
        public void StatsLogShotsAreFilteredByTeamAndPlayer()
        {
            // GetTempFileName creates an empty file, which WriteAllText then overwrites.
            var file = Path.GetTempFileName();
            try
            {
                // Four well-formed shots (team 1 player 7 twice, team 1 player 9, team 2 player
                // 7), a foul, and a shot whose coordinates "5" have no "+" part.
                File.WriteAllText(file,
                    "<ROOT><ACTIONS>" +
                    Shot("1", "7", "10+20", "0") + Shot("1", "7", "30+5", "1") + Shot("1", "9", "1+2", "0") + Shot("2", "7", "3+4", "0") +
                    "<ACTION ShortName='foul'><PARAM Name='Team' Data='1'/></ACTION>" +
                    "<ACTION ShortName='shot'><PARAM Name='Team' Data='1'/><PARAM Name='Player' Data='7'/><PARAM Name='Coordinates' Data='5'/><PARAM Name='Made' Data='0'/></ACTION>" +
                    "</ACTIONS></ROOT>");
                var loader = new StatsSuitLoader();
                loader.LoadStatistic(file);

                var shots = loader.GetPlayerShots("1", "7");
                // "10+20" splits into X 10 and Y 20, and Made "1" reads as true; the shot with
                // coordinates "5" is not among player 7's shots.
                Assert.Equal(new[] { (10, 20, false), (30, 5, true) }, shots.Select(s => (s.X, s.Y, s.IsMade)));
                // Three, not five: the foul and the shot with coordinates "5" are not counted for
                // team 1.
                Assert.Equal(3, loader.GetTeamShots("1").Count);
                Assert.Single(loader.GetTeamShots("2"));
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Builds one shot ACTION in the log's layout, with team, player, "X+Y" coordinates and a
        /// 0/1 made flag.
        /// </summary>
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
            // Each result sits 5 left and 5 above the matching point of the drawn court: corner
            // (0,0) maps to far-left (200,100), giving (195,95).
            Assert.Equal((195.0, 95.0), (Math.Round(x, 6), Math.Round(y, 6)));
            translator.TranslateCoordinates(100, 50, out x, out y);
            // The opposite corner (100,50) maps to near-right (500,300), giving (495,295).
            Assert.Equal((495.0, 295.0), (Math.Round(x, 6), Math.Round(y, 6)));
            translator.TranslateCoordinates(50, 25, out x, out y);
            // The court's middle (50,25) maps to the centre of the drawn court (300,200), giving
            // (295,195); rounding to 6 decimals absorbs floating-point error.
            Assert.Equal((295.0, 195.0), (Math.Round(x, 6), Math.Round(y, 6)));
        }
    }
}
