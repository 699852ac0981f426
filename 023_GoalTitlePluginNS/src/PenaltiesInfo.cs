/*
 * Defines the penalty display modes, the side-information modes, and a container for per-team
 * penalty counts, extra-player counts, goalkeeper usage and fixed-size arrays of penalty times and
 * numbers.
 */
namespace GoalTitlePluginNS
{
    enum ShowPenaltyType
    {
        NoPenalty,
        AllPenalty_NxN,
        OnePenalty_4Own,
        OnePenalty_4Gst
    }

    enum ShowSideInfoType
    {
        NoSideInfo,
        EmptyNet_4Own,
        EmptyNet_4Gst,
        DelayedPenalty_4Own,
        DelayedPenalty_4Gst,
        NonStopPlay
    }

    internal class PenaltiesInfo
    {
        /// <summary>
        /// Capacity of each per-team array, so valid indexes run 0 to 8; the arrays are created
        /// with the object and stay non-null unless replaced through their setters.
        /// </summary>
        const int _maxPenCount = 9;

        //=======================================================================================================================
        public ShowPenaltyType ShowType { get; set; }

        public ShowSideInfoType SideInfoType { get; set; }

        public uint OwnPenCount { get; set; }
        public uint GstPenCount { get; set; }

        public uint OwnPlusPlayer { get; set; }
        public uint GstPlusPlayer { get; set; }

        public SLGetVHLInfoNS.enumGoalkeeperUsage GoalkeeperUsage { get; set; } // GetVHLInfo support it!

        public double[] OwnTeamTimes { get; set; } = new double[_maxPenCount];
        public double[] GstTeamTimes { get; set; } = new double[_maxPenCount];

        public int[] OwnTeamNumber { get; set; } = new int[_maxPenCount];
        public int[] GstTeamNumber { get; set; } = new int[_maxPenCount];
    }
}
