// Stand-in for the sport-time / scoreboard COM server (coclass SLSportTime, CLSID 4084B7CB-...), which
// can't be had here: the object the referee consoles read in board mode and the titler hands its plugins
// as their timer object. Every instance reports one shared state: what the referee consoles last sent
// through ISLGetVHLInfoService.SetVHLParams (this class is also that WCF service, see Program), plus the
// per-player scores and fouls of the board, which a test enters through SetPlayerScore/SetPlayerFouls.
using System;
using System.Linq;
using System.ServiceModel;
using SLGetVHLInfoNS;

namespace DalvaVia
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SLSportTime : ISLGetVHLInfoService,
        ISLSportTime, ISLSportTimeDirection, ISLSportAttackTime, ISLSportTimeReset, ISLSportTimeEx, ISLSportTime2,
        ISLSportPlayerInfo2, ISLSportPenaltyTime, ISLSportPenaltyReset,
        ISLVHLSportTime, ISLVHLSportTime5, ISLVHLSportVolleyball, ISLVHLSportGoalkeeperUsage, ISLVHLSportShootouts,
        ISLVHLSportPenaltyTime
    {
        public const int MaxPlayers = 12;
        public const uint PenaltySlots = 2;

        private class Team
        {
            public int[] Score = new int[MaxPlayers], FoulsPeriod = new int[MaxPlayers], FoulsTotal = new int[MaxPlayers];
            public uint ScoreVersion, FoulsVersion;
            public int LastScorePlayer, LastFoulsPlayer;
        }

        private static readonly object s_lock = new object();
        private static VhlInfo s_info = new VhlInfo();
        private static Team[] s_teams = { new Team(), new Team() };

        #region ISLGetVHLInfoService

        public void SetVHLParams(VhlInfo info)
        {
            lock (s_lock)
                s_info = info ?? new VhlInfo();
        }

        #endregion

        #region Board input

        public static void SetPlayerScore(int bGuest, int nPlayer, int nScore)
        {
            lock (s_lock)
            {
                Team team = s_teams[bGuest];
                team.Score[nPlayer] = nScore;
                team.LastScorePlayer = nPlayer;
                team.ScoreVersion++;
            }
        }

        public static void SetPlayerFouls(int bGuest, int nPlayer, int nFoulsPeriod, int nFoulsTotal)
        {
            lock (s_lock)
            {
                Team team = s_teams[bGuest];
                team.FoulsPeriod[nPlayer] = nFoulsPeriod;
                team.FoulsTotal[nPlayer] = nFoulsTotal;
                team.LastFoulsPlayer = nPlayer;
                team.FoulsVersion++;
            }
        }

        #endregion

        /// <summary>The clock at a moment: a running clock moves on from its last update, within its range; a
        /// reverse clock counts the time left, so it stays within 0 to the range's length.</summary>
        private static double ClockAt(TimeInfo clock, DateTime at)
        {
            if (clock == null)
                return 0;
            double time = clock.Time;
            if (clock.IsRunning)
            {
                double elapsed = (at - clock.LastUpdateTime).TotalSeconds;
                time += clock.IsReverse ? -elapsed : elapsed;
                double min = clock.IsReverse ? 0 : clock.MinTime;
                if (clock.RangedTime && clock.MaxTime > clock.MinTime)
                    time = Math.Max(min, Math.Min(min + clock.MaxTime - clock.MinTime, time));
            }
            return time;
        }

        private static TimeInfo Clock(int index)
        {
            return (s_info.Times != null && s_info.Times.Length > index) ? s_info.Times[index] : null;
        }

        #region Clock

        public void GetPlayTime(out uint pnPeriod, out double pfPlayTimeInSec, out int pbIsRunning)
        {
            GetEstPlayTime((ulong)DateTime.Now.ToFileTime(), out pnPeriod, out pfPlayTimeInSec);
            lock (s_lock)
                pbIsRunning = (Clock(0)?.IsRunning ?? false) ? 1 : 0;
        }

        public void GetAnyTime(out int pbPlaying, out double pfCurrentTimeInSec, out int pbIsRunning)
        {
            GetPlayTime(out uint period, out pfCurrentTimeInSec, out pbIsRunning);
            pbPlaying = pbIsRunning;
        }

        public void GetEstPlayTime(ulong st, out uint pnPeriod, out double pdTime)
        {
            lock (s_lock)
            {
                pnPeriod = (uint)Math.Max(0, s_info.Period);
                pdTime = ClockAt(Clock(0), DateTime.FromFileTime((long)st));
            }
        }

        public void GetTimeDirection(out int pbPlayTimeForward)
        {
            lock (s_lock)
                pbPlayTimeForward = (Clock(0)?.IsReverse ?? false) ? 0 : 1;
        }

        public void GetAttackTimeInfo(out int pbIsRunning, out int pbIsShown, out int pbOwnTeam, out double pfAttackTime)
        {
            lock (s_lock)
            {
                TimeInfo backTimer = Clock(1);
                pbIsRunning = (backTimer?.IsRunning ?? false) ? 1 : 0;
                pbIsShown = (backTimer?.IsShow ?? false) ? 1 : 0;
                pbOwnTeam = 0;
                pfAttackTime = s_info.BackTimerTime;
            }
        }

        public void Reset(uint dwTypeMask)
        {
            lock (s_lock)
            {
                s_info = new VhlInfo();
                s_teams = new[] { new Team(), new Team() };
            }
        }

        /// <summary>5/6: team scores (the sum of their players'), 9/10: team fouls, 13: status letter and period.</summary>
        public void GetInfo(int nInfoType, out string pstrInfo)
        {
            lock (s_lock)
            {
                switch (nInfoType)
                {
                    case 5: pstrInfo = s_teams[0].Score.Sum().ToString(); break;
                    case 6: pstrInfo = s_teams[1].Score.Sum().ToString(); break;
                    case 9: pstrInfo = s_info.Team1FoulsCount.ToString(); break;
                    case 10: pstrInfo = s_info.Team2FoulsCount.ToString(); break;
                    case 13: pstrInfo = s_info.Period > 0 ? "P" + s_info.Period : "X"; break;
                    default: pstrInfo = string.Empty; break;
                }
            }
        }

        public void GetTeamTimeoutsMax(out int pnTimeoutsMax)
        {
            lock (s_lock)
                pnTimeoutsMax = s_info.TeamTimoutsCountMax;
        }

        public void GetTeamFouls(out int pnTeam1Fouls, out int pnTeam2Fouls)
        {
            lock (s_lock)
            {
                pnTeam1Fouls = s_info.Team1FoulsCount;
                pnTeam2Fouls = s_info.Team2FoulsCount;
            }
        }

        public void GetTeamTimeouts(out int pnTeam1Timeouts, out int pnTeam2Timeouts)
        {
            lock (s_lock)
            {
                pnTeam1Timeouts = s_info.Team1TimeoutsCount;
                pnTeam2Timeouts = s_info.Team2TimeoutsCount;
            }
        }

        public void GetFeedingTeam(out bool pbUseFeeding, out int pnTeam)
        {
            lock (s_lock)
            {
                pbUseFeeding = s_info.UseFeeding;
                pnTeam = s_info.FeedingTeam;
            }
        }

        public void GetGameState(ref enumVolleyballGameState state)
        {
            lock (s_lock)
                state = s_info.VolleyballGameState;
        }

        public void GetGoalkeeperUsage(out enumGoalkeeperUsage usage)
        {
            lock (s_lock)
                usage = s_info.GoalkeeperUsage;
        }

        #endregion

        #region Shootouts and penalties

        public void GetMaxShootoutsCount(ref uint pnCount)
        {
            lock (s_lock)
                pnCount = Math.Min(pnCount, (uint)(s_info.Team1Shootouts?.Length ?? 0));
        }

        public void GetShootoutState(uint nTeam, uint nShot, ref ShootoutState state)
        {
            lock (s_lock)
            {
                ShootoutState[] shots = (nTeam == 0) ? s_info.Team1Shootouts : s_info.Team2Shootouts;
                state = (shots != null && nShot < shots.Length) ? shots[nShot] : ShootoutState.NONE_ACTIVE_STATE;
            }
        }

        public void GetPenaltyCount(out uint pnCount)
        {
            pnCount = PenaltySlots;
        }

        private static PenaltyInfo Penalty(uint nIndex, int bIsOwn)
        {
            return (s_info.Penalties ?? new PenaltyInfo[0]).Where(p => p.IsOwn == (bIsOwn != 0)).Skip((int)nIndex).FirstOrDefault();
        }

        public void GetPenaltyTimeInfo(uint nIndex, int bIsOwn, out int pnPlayerNumber, out double pfTime)
        {
            lock (s_lock)
            {
                PenaltyInfo penalty = Penalty(nIndex, bIsOwn);
                pnPlayerNumber = penalty?.PlayerNumber ?? 0;
                pfTime = penalty?.Time ?? 0;
            }
        }

        public void ResetPenalty(uint nIndex, int bIsOwn)
        {
            lock (s_lock)
            {
                PenaltyInfo penalty = Penalty(nIndex, bIsOwn);
                if (penalty != null)
                {
                    s_info.Penalties = s_info.Penalties.Where(p => p != penalty).ToArray();
                    s_info.PenaltyCount = s_info.Penalties.Length;
                }
            }
        }

        #endregion

        #region Players

        public void GetMaxNumPlayers(out int pnMaxPlayers)
        {
            pnMaxPlayers = MaxPlayers;
        }

        public void GetPlayerScore(int bGuest, int nPlayer, out int pnScore)
        {
            lock (s_lock)
                pnScore = s_teams[bGuest].Score[nPlayer];
        }

        public void GetPlayerFoulsTotal(int bGuest, int nPlayer, out int pnFouls)
        {
            lock (s_lock)
                pnFouls = s_teams[bGuest].FoulsTotal[nPlayer];
        }

        public void GetPlayerFoulsPeriod(int bGuest, int nPlayer, out int pnFouls)
        {
            lock (s_lock)
                pnFouls = s_teams[bGuest].FoulsPeriod[nPlayer];
        }

        public void GetScoreInfoVersion(int bGuest, out uint pnScoreInfoVersion)
        {
            lock (s_lock)
                pnScoreInfoVersion = s_teams[bGuest].ScoreVersion;
        }

        public void GetFoulsInfoVersion(int bGuest, out uint pnFoulsInfoVersion)
        {
            lock (s_lock)
                pnFoulsInfoVersion = s_teams[bGuest].FoulsVersion;
        }

        public void GetLastPlayerScore(int bGuest, out int pnPlayer, out int pnScore, out uint pnScoreInfoVersion)
        {
            lock (s_lock)
            {
                Team team = s_teams[bGuest];
                pnPlayer = team.LastScorePlayer;
                pnScore = team.Score[pnPlayer];
                pnScoreInfoVersion = team.ScoreVersion;
            }
        }

        public void GetLastPlayerFoulsPeriod(int bGuest, out int pnPlayer, out int pnFouls, out uint pnFoulsInfoVersion)
        {
            lock (s_lock)
            {
                Team team = s_teams[bGuest];
                pnPlayer = team.LastFoulsPlayer;
                pnFouls = team.FoulsPeriod[pnPlayer];
                pnFoulsInfoVersion = team.FoulsVersion;
            }
        }

        public void GetPlayerInfo(int bGuest, int nPlayerIndex, int nInfoType, out string pstrInfo)
        {
            pstrInfo = string.Empty;
        }

        #endregion
    }
}
