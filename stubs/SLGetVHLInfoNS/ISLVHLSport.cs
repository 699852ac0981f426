// Stand-in for the sport-time server's timer-object interfaces (SLGetVHLInfoNS), which are not in the
// repository: what the titler's plugins and info sources read from the timer object they are handed.
// Their real IIDs are unknown, so they are plain interfaces. Only the members the parts call.
namespace SLGetVHLInfoNS
{
    public interface ISLVHLSportTime
    {
        void GetPlayTime(out uint pnPeriod, out double pfPlayTimeInSec, out int pbIsRunning);
    }

    public interface ISLVHLSportTime5
    {
        void GetTeamTimeoutsMax(out int pnTimeoutsMax);
        void GetTeamFouls(out int pnTeam1Fouls, out int pnTeam2Fouls);
        void GetTeamTimeouts(out int pnTeam1Timeouts, out int pnTeam2Timeouts);
    }

    public interface ISLVHLSportVolleyball
    {
        /// <summary>The team is 1 or 2.</summary>
        void GetFeedingTeam(out bool pbUseFeeding, out int pnTeam);
        void GetGameState(ref enumVolleyballGameState state);
    }

    public interface ISLVHLSportGoalkeeperUsage
    {
        void GetGoalkeeperUsage(out enumGoalkeeperUsage usage);
    }

    public interface ISLVHLSportShootouts
    {
        /// <summary>Lowers the count passed in to the number of shots the server keeps.</summary>
        void GetMaxShootoutsCount(ref uint pnCount);
        /// <summary>The team is 0 or 1, the shot 0-based.</summary>
        void GetShootoutState(uint nTeam, uint nShot, ref ShootoutState state);
    }

    public interface ISLVHLSportPenaltyTime
    {
        /// <summary>The number of penalty slots per team.</summary>
        void GetPenaltyCount(out uint pnCount);
    }
}
