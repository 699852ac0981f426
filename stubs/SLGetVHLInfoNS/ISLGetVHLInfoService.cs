// Stand-in for the sport-time server's WCF contract (SLGetVHLInfoNS), which is not in the repository: the
// service the referee consoles send the game state to, with the data contracts they fill. Only the
// members the parts use.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace SLGetVHLInfoNS
{
    [ServiceContract]
    public interface ISLGetVHLInfoService
    {
        [OperationContract]
        void SetVHLParams(VhlInfo info);
    }

    public enum ShootoutState
    {
        NONE_ACTIVE_STATE,
        Initial,
        Hit,
        Miss
    }

    public enum enumGoalkeeperUsage
    {
        Regular,
        WithoutGoalkeeperTeam1,
        WithoutGoalkeeperTeam2,
        DelayedPenaltyTeam1,
        DelayedPenaltyTeam2,
        AUTOMATIC
    }

    public enum enumVolleyballGameState
    {
        BeforeMatch,
        TimeForGame,
        PeriodFinishedTeam1,
        PeriodFinishedTeam2,
        GameFinishedTeam1,
        GameFinishedTeam2
    }

    /// <summary>One clock of the game: times are in seconds.</summary>
    [DataContract]
    public class TimeInfo
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public bool IsReverse { get; set; }
        [DataMember] public bool IsRunning { get; set; }
        [DataMember] public bool IsShow { get; set; }
        [DataMember] public double Time { get; set; }
        [DataMember] public DateTime LastUpdateTime { get; set; }
        [DataMember] public double MaxTime { get; set; }
        [DataMember] public double MinTime { get; set; }
        [DataMember] public bool RangedTime { get; set; }
    }

    [DataContract]
    public class PenaltyInfo
    {
        [DataMember] public bool IsOwn { get; set; }
        [DataMember] public int PenaltyID { get; set; }
        [DataMember] public int PlayerNumber { get; set; }
        [DataMember] public double Time { get; set; }
    }

    [DataContract]
    public class VhlInfo
    {
        [DataMember] public TimeInfo[] Times { get; set; }
        [DataMember] public bool IsRunning { get; set; }
        [DataMember] public bool IsReverseTime { get; set; }
        [DataMember] public double Time { get; set; }
        [DataMember] public DateTime LastUpdateTime { get; set; }
        [DataMember] public DateTime NonStopPlayStartTime { get; set; }
        [DataMember] public double MinPeriodTime { get; set; }
        [DataMember] public double MaxPeriodTime { get; set; }
        [DataMember] public int Period { get; set; }
        [DataMember] public string PeriodName { get; set; }
        [DataMember] public string PeriodShortName { get; set; }
        [DataMember] public Dictionary<string, string> PeriodNames { get; set; }
        [DataMember] public double BackTimerTime { get; set; }
        [DataMember] public DateTime BackTimerLastUpdateTime { get; set; }
        [DataMember] public double MinBackTimerTime { get; set; }
        [DataMember] public bool HideZero { get; set; }
        [DataMember] public int PenaltyCount { get; set; }
        [DataMember] public PenaltyInfo[] Penalties { get; set; }
        [DataMember] public ShootoutState[] Team1Shootouts { get; set; }
        [DataMember] public ShootoutState[] Team2Shootouts { get; set; }
        [DataMember] public bool IsShootouts { get; set; }
        [DataMember] public int Team1FoulsCount { get; set; }
        [DataMember] public int Team2FoulsCount { get; set; }
        [DataMember] public int Team1TimeoutsCount { get; set; }
        [DataMember] public int Team2TimeoutsCount { get; set; }
        [DataMember] public int TeamTimoutsCountMax { get; set; }
        [DataMember] public int FeedingTeam { get; set; }
        [DataMember] public bool UseFeeding { get; set; }
        [DataMember] public enumVolleyballGameState VolleyballGameState { get; set; }
        [DataMember] public enumGoalkeeperUsage GoalkeeperUsage { get; set; }
    }
}
