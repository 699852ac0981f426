/*
 * Reads a timer object only through the interfaces it turns out to implement, and turns what it
 * reads into storyboards for a goal title. Each read compares fresh values with state kept from
 * the previous read. The constructor records the current player version counters, so ReadPlayers
 * reacts only to later changes. ReadPenalties keeps the last PenaltiesInfo in Penalties and diffs
 * it through GetTransitions. ReadClock keeps the time the clock was first seen running, which
 * yields a non-stop duration of the kind ReadPenalties compares with its limit.
 */
using System;
using System.Collections.Generic;
using DalvaVia;
using SLGetVHLInfoNS;

namespace GoalTitlePluginNS
{
    /// <summary>
    /// What the goal title reads from the timer object the host hands in: the clock, the penalties
    /// with the goalkeeper usage, and the players' scores and fouls. It turns each change into the
    /// storyboards the title plays. Interfaces the timer object lacks are skipped.
    /// </summary>
    internal class GoalTitleTimerReader
    {
        /// <summary>
        /// Used as the penalty count when the timer has no ISLVHLSportPenaltyTime, and as the
        /// number of slots per team that GetTransitions compares.
        /// </summary>
        const int s_penaltySlots = 2;

        /// <summary>
        /// Held as a plain object; each read tests for the interface it needs, and a missing one
        /// gives an empty or default result.
        /// </summary>
        readonly object _timer;
        /// <summary>
        /// Set when a read first sees the clock running and cleared by any read that sees it
        /// stopped; null means stopped.
        /// </summary>
        DateTime? _runningSince;

        /// <summary>
        /// The state from the last ReadPenalties, starting from a fresh PenaltiesInfo;
        /// GetTransitions diffs the next read against it.
        /// </summary>
        public PenaltiesInfo Penalties { get; private set; } = new PenaltiesInfo();
        public GameRuntimeInfo Players { get; } = new GameRuntimeInfo();

        public GoalTitleTimerReader(object timerObj)
        {
            _timer = timerObj;
            // Only sizes the arrays and stores the current versions; no values are read, so
            // changes made before this reader existed produce no storyboards.
            if (_timer is ISLSportPlayerInfo playerInfo)
            {
                playerInfo.GetMaxNumPlayers(out int maxPlayers);
                Players.SetPlayersNumber(maxPlayers);
                playerInfo.GetScoreInfoVersion(0, out uint v1);
                playerInfo.GetScoreInfoVersion(1, out uint v2);
                playerInfo.GetFoulsInfoVersion(0, out uint f1);
                playerInfo.GetFoulsInfoVersion(1, out uint f2);
                Players.Team1ScoresInfoVersion = v1;
                Players.Team2ScoresInfoVersion = v2;
                Players.Team1FoulsInfoVersion = f1;
                Players.Team2FoulsInfoVersion = f2;
            }
        }

        /// <summary>
        /// The play clock as the window shows it: period, "MM:SS", minutes and seconds. timeShift
        /// (ms) reads the clock that much later; alignAnother reads the other running clock.
        /// nonStopSeconds is how long the clock has run without a stop (0 while stopped).
        /// </summary>
        public bool ReadClock(int timeShift, bool alignAnother, out uint period, out string timer, out string mm, out string ss, out double nonStopSeconds)
        {
            // The outputs are reset before the interface test, so a false return leaves period 0,
            // null strings and 0 non-stop seconds.
            period = 0;
            timer = mm = ss = null;
            nonStopSeconds = 0;
            if (!(_timer is ISLSportTime sportTime))
                return false;

            double seconds;
            int running;
            // Always called first, because it supplies the period and running flag that the
            // branches below may keep.
            sportTime.GetPlayTime(out period, out seconds, out running);
            // alignAnother wins over timeShift; it replaces seconds and running but keeps the
            // period from GetPlayTime. The shift branch replaces period and seconds with an
            // estimate for now plus timeShift, given as a file time.
            if (alignAnother)
                sportTime.GetAnyTime(out int playing, out seconds, out running);
            else if (timeShift != 0 && _timer is ISLSportTime2 sportTime2)
                sportTime2.GetEstPlayTime((ulong)DateTime.Now.AddMilliseconds(timeShift).ToFileTime(), out period, out seconds);

            // Measured only at reads, so a stop that falls between two reads does not reset the
            // count; e.g. first seen running at one read, 30 seconds later the count is 30.
            if (running == 0)
                _runningSince = null;
            else if (_runningSince == null)
                _runningSince = DateTime.Now;
            if (_runningSince != null)
                nonStopSeconds = (DateTime.Now - _runningSince.Value).TotalSeconds;

            // Negative seconds clamp to 0 and fractions are dropped: 125.7 gives 125, so mm "02",
            // ss "05", timer "02:05"; 6000 gives minutes "100".
            int total = (int)Math.Max(0, seconds);
            mm = (total / 60).ToString("00");
            ss = (total % 60).ToString("00");
            timer = mm + ":" + ss;
            return true;
        }

        /// <summary>
        /// Reads the penalties and goalkeeper usage into a new PenaltiesInfo and gives the
        /// storyboards that lead from the previous state to it.
        /// </summary>
        public List<TitleWindowStoryboardTypes> ReadPenalties(bool showNonStop, double nonStopSeconds, int nonStopLimitInMinutes)
        {
            // A new object each call, so assigning it to Penalties replaces the old state instead
            // of changing it.
            PenaltiesInfo info = new PenaltiesInfo();
            if (_timer is ISLSportPenaltyTime penaltyTime)
            {
                // The count the timer reports is capped at the array length, so slots past it are
                // never indexed; a reported 0 reads no slots.
                uint count = s_penaltySlots;
                (_timer as ISLVHLSportPenaltyTime)?.GetPenaltyCount(out count);
                count = Math.Min(count, (uint)info.OwnTeamTimes.Length);
                for (uint i = 0; i < count; i++)
                {
                    // Argument 1 reads the own team and 0 the guest team.
                    penaltyTime.GetPenaltyTimeInfo(i, 1, out int ownNumber, out double ownTime);
                    penaltyTime.GetPenaltyTimeInfo(i, 0, out int gstNumber, out double gstTime);
                    info.OwnTeamTimes[i] = ownTime;
                    info.OwnTeamNumber[i] = ownNumber;
                    info.GstTeamTimes[i] = gstTime;
                    info.GstTeamNumber[i] = gstNumber;
                    // A slot counts as an active penalty only when its time is positive; its
                    // number is stored either way.
                    if (ownTime > 0)
                        info.OwnPenCount++;
                    if (gstTime > 0)
                        info.GstPenCount++;
                }
            }

            // Both teams penalised gives the NxN layout, otherwise the team that has one; with
            // none, ShowType keeps its initial value.
            if (info.OwnPenCount > 0 && info.GstPenCount > 0)
                info.ShowType = ShowPenaltyType.AllPenalty_NxN;
            else if (info.OwnPenCount > 0)
                info.ShowType = ShowPenaltyType.OnePenalty_4Own;
            else if (info.GstPenCount > 0)
                info.ShowType = ShowPenaltyType.OnePenalty_4Gst;

            if (_timer is ISLVHLSportGoalkeeperUsage goalkeeper)
            {
                goalkeeper.GetGoalkeeperUsage(out enumGoalkeeperUsage usage);
                info.GoalkeeperUsage = usage;
            }
            switch (info.GoalkeeperUsage)
            {
                case enumGoalkeeperUsage.WithoutGoalkeeperTeam1: info.SideInfoType = ShowSideInfoType.EmptyNet_4Own; break;
                case enumGoalkeeperUsage.WithoutGoalkeeperTeam2: info.SideInfoType = ShowSideInfoType.EmptyNet_4Gst; break;
                case enumGoalkeeperUsage.DelayedPenaltyTeam1: info.SideInfoType = ShowSideInfoType.DelayedPenalty_4Own; break;
                case enumGoalkeeperUsage.DelayedPenaltyTeam2: info.SideInfoType = ShowSideInfoType.DelayedPenalty_4Gst; break;
                default:
                    // Reached only when no goalkeeper notice applies; with a limit of 2 minutes,
                    // 125 seconds passes the 120-second threshold. A limit of 0 passes even at 0
                    // seconds.
                    if (showNonStop && nonStopSeconds >= nonStopLimitInMinutes * 60)
                        info.SideInfoType = ShowSideInfoType.NonStopPlay;
                    break;
            }

            // Must run before Penalties is replaced, since it compares the old state with the new
            // one.
            List<TitleWindowStoryboardTypes> transitions = GetTransitions(Penalties, info);
            Penalties = info;
            return transitions;
        }

        /// <summary>
        /// A penalty that starts shows its slot, one that ends hides it, and a team that is back
        /// to full strength plays its full-strength storyboard; a side notice that changes hides
        /// the old one and shows the new one.
        /// </summary>
        internal static List<TitleWindowStoryboardTypes> GetTransitions(PenaltiesInfo prev, PenaltiesInfo curr)
        {
            var result = new List<TitleWindowStoryboardTypes>();
            // Indexed [team, slot]: team 0 is the own team (Team1), team 1 the guest team (Team2).
            // Each times array must hold at least s_penaltySlots entries.
            TitleWindowStoryboardTypes[,] show = { { TitleWindowStoryboardTypes.Delete1Team1, TitleWindowStoryboardTypes.Delete2Team1 }, { TitleWindowStoryboardTypes.Delete1Team2, TitleWindowStoryboardTypes.Delete2Team2 } };
            TitleWindowStoryboardTypes[,] hide = { { TitleWindowStoryboardTypes.DisappearanceDelete1Team1, TitleWindowStoryboardTypes.DisappearanceDelete2Team1 }, { TitleWindowStoryboardTypes.DisappearanceDelete1Team2, TitleWindowStoryboardTypes.DisappearanceDelete2Team2 } };
            for (int team = 0; team < 2; team++)
            {
                double[] before = team == 0 ? prev.OwnTeamTimes : prev.GstTeamTimes;
                double[] after = team == 0 ? curr.OwnTeamTimes : curr.GstTeamTimes;
                for (int slot = 0; slot < s_penaltySlots; slot++)
                {
                    // Only crossing zero counts; a time that falls but stays positive adds
                    // nothing. Before {0, 45} and after {30, 0} give Delete1Team1, then
                    // DisappearanceDelete2Team1.
                    if (before[slot] <= 0 && after[slot] > 0)
                        result.Add(show[team, slot]);
                    else if (before[slot] > 0 && after[slot] <= 0)
                        result.Add(hide[team, slot]);
                }
                uint countBefore = team == 0 ? prev.OwnPenCount : prev.GstPenCount;
                uint countAfter = team == 0 ? curr.OwnPenCount : curr.GstPenCount;
                // Added after that team's slot storyboards, only when its count drops from
                // positive to zero.
                if (countBefore > 0 && countAfter == 0)
                    result.Add(team == 0 ? TitleWindowStoryboardTypes.FullStrengthTeam1 : TitleWindowStoryboardTypes.FullStrengthTeam2);
            }

            if (prev.SideInfoType != curr.SideInfoType)
            {
                // The old notice is hidden before the new one is shown; a value with no case here
                // adds nothing, so a change to or from it yields a single storyboard.
                switch (prev.SideInfoType)
                {
                    case ShowSideInfoType.EmptyNet_4Own: result.Add(TitleWindowStoryboardTypes.Team1EmptyNetDisappearance); break;
                    case ShowSideInfoType.EmptyNet_4Gst: result.Add(TitleWindowStoryboardTypes.Team2EmptyNetDisappearance); break;
                    case ShowSideInfoType.DelayedPenalty_4Own: result.Add(TitleWindowStoryboardTypes.Team1DelayedPenaltyDisappearance); break;
                    case ShowSideInfoType.DelayedPenalty_4Gst: result.Add(TitleWindowStoryboardTypes.Team2DelayedPenaltyDisappearance); break;
                    case ShowSideInfoType.NonStopPlay: result.Add(TitleWindowStoryboardTypes.NonStopPlayDisappearance); break;
                }
                switch (curr.SideInfoType)
                {
                    case ShowSideInfoType.EmptyNet_4Own: result.Add(TitleWindowStoryboardTypes.Team1EmptyNetAppearance); break;
                    case ShowSideInfoType.EmptyNet_4Gst: result.Add(TitleWindowStoryboardTypes.Team2EmptyNetAppearance); break;
                    case ShowSideInfoType.DelayedPenalty_4Own: result.Add(TitleWindowStoryboardTypes.Team1DelayedPenaltyAppearance); break;
                    case ShowSideInfoType.DelayedPenalty_4Gst: result.Add(TitleWindowStoryboardTypes.Team2DelayedPenaltyAppearance); break;
                    case ShowSideInfoType.NonStopPlay: result.Add(TitleWindowStoryboardTypes.NonStopPlayAppearance); break;
                }
            }
            return result;
        }

        /// <summary>
        /// Compares the score and foul versions of each team with the last seen ones and reads the
        /// last player on a change (as 021 does). A score or foul total that rose queues that
        /// player for the last-player corner.
        /// </summary>
        public List<QueuedStoryboard4LP> ReadPlayers()
        {
            // Returned empty when the timer has no player interface.
            var queued = new List<QueuedStoryboard4LP>();
            if (!(_timer is ISLSportPlayerInfo playerInfo))
                return queued;

            for (int team = 0; team < 2; team++)
            {
                playerInfo.GetScoreInfoVersion(team, out uint scoreVersion);
                // The loop index is passed straight as the guest flag: 0 for team 1, 1 for team 2.
                // Queue order is team 1 score, team 1 fouls, team 2 score, team 2 fouls.
                if (scoreVersion != (team == 0 ? Players.Team1ScoresInfoVersion : Players.Team2ScoresInfoVersion))
                {
                    // Reads only the most recently changed player. Its version replaces the one
                    // just read, so the next poll compares against the version this value belongs
                    // to.
                    playerInfo.GetLastPlayerScore(team, out int player, out int score, out scoreVersion);
                    bool increased = team == 0 ? Players.SetTeam1PlayerScore(player, score) : Players.SetTeam2PlayerScore(player, score);
                    if (team == 0) Players.Team1ScoresInfoVersion = scoreVersion; else Players.Team2ScoresInfoVersion = scoreVersion;
                    if (increased)
                        queued.Add(new QueuedStoryboard4LP(TitleWindowStoryboardTypes4LP.LastPlayerScore, team, player));
                }

                playerInfo.GetFoulsInfoVersion(team, out uint foulsVersion);
                if (foulsVersion != (team == 0 ? Players.Team1FoulsInfoVersion : Players.Team2FoulsInfoVersion))
                {
                    playerInfo.GetLastPlayerFoulsPeriod(team, out int player, out int fouls, out foulsVersion);
                    // The period call returns only the period count, so the total is fetched
                    // separately for the same player.
                    playerInfo.GetPlayerFoulsTotal(team, player, out int foulsTotal);
                    bool increased = team == 0 ? Players.SetTeam1PlayerFoul(player, fouls, foulsTotal) : Players.SetTeam2PlayerFoul(player, fouls, foulsTotal);
                    if (team == 0) Players.Team1FoulsInfoVersion = foulsVersion; else Players.Team2FoulsInfoVersion = foulsVersion;
                    // The setter's bool result alone decides whether the player is queued; the
                    // version is stored either way.
                    if (increased)
                        queued.Add(new QueuedStoryboard4LP(TitleWindowStoryboardTypes4LP.LastPlayerFouls, team, player));
                }
            }
            return queued;
        }

        /// <summary>
        /// Adds up the integer parts of an underscore-separated goals string, as the database keeps
        /// the goals per period ("2_1" gives "3"); parts that don't parse are skipped.
        /// </summary>
        internal static string GetTotalScore(string scoreStr)
        {
            int total = 0;
            // A null string is treated as empty and gives "0"; "2_x_1" gives "3", since "x" does
            // not parse.
            foreach (string part in (scoreStr ?? string.Empty).Split('_'))
            {
                if (int.TryParse(part, out int score))
                    total += score;
            }
            return total.ToString();
        }
    }
}
