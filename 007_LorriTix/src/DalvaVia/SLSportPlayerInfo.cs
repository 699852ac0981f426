using System.Runtime.InteropServices;

namespace DalvaVia
{
    /// <summary>
    /// COM interface of the scoreboard player data; bGuest selects the team, 0 for home and 1 for
    /// guest. The GUID and method order must match the native vtable exactly.
    /// </summary>
    [ComImport]
    [Guid("B87D5201-B61D-4DEE-8F79-1102FEB272CA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLSportPlayerInfo
    {
        void GetMaxNumPlayers(out int pnMaxPlayers);
        void GetPlayerScore([In] int bGuest, [In] int nPlayer, out int pnScore);
        void GetPlayerFoulsTotal([In] int bGuest, [In] int nPlayer, out int pnFouls);
        void GetPlayerFoulsPeriod([In] int bGuest, [In] int nPlayer, out int pnFouls);
        /// <summary>
        /// The version counters change whenever the corresponding data changes; the caller only
        /// compares them for inequality.
        /// </summary>
        void GetScoreInfoVersion([In] int bGuest, out uint pnScoreInfoVersion);
        void GetFoulsInfoVersion([In] int bGuest, out uint pnFoulsInfoVersion);
        /// <summary>
        /// Returns the player whose value changed last together with the version that change
        /// belongs to.
        /// </summary>
        void GetLastPlayerScore([In] int bGuest, out int pnPlayer, out int pnScore, out uint pnScoreInfoVersion);
        void GetLastPlayerFoulsPeriod([In] int bGuest, out int pnPlayer, out int pnFouls, out uint pnFoulsInfoVersion);
    }

    /// <summary>
    /// Extended interface; derived members come after every base method in the vtable, so new
    /// methods belong only at the end.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("C5877786-F9B9-4636-B7B8-715DDB9285C9")]
    public interface ISLSportPlayerInfo2 : ISLSportPlayerInfo
    {
        void GetPlayerInfo([In] int bGuest, [In] int nPlayerIndex, [In] int nInfoType,
            [MarshalAs(UnmanagedType.BStr)][Out] out string pstrInfo);
    }
}
