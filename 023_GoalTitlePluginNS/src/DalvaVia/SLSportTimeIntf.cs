/*
 * Declares two COM interfaces, imported by GUID with IUnknown-based layouts, through which managed
 * code reads per-player scores, total and per-period fouls, change-version counters and text info
 * from an unmanaged component. ISLSportPlayerInfo2 derives from ISLSportPlayerInfo and adds one
 * string query.
 */
using System.Runtime.InteropServices;

namespace DalvaVia
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B87D5201-B61D-4DEE-8F79-1102FEB272CA")]
    public interface ISLSportPlayerInfo
    {
        /// <summary>
        /// Every method returns void, so a failing HRESULT from the component is raised as a COM
        /// exception, and results arrive only through out parameters.
        /// </summary>
        void GetMaxNumPlayers([Out] out int pnMaxPlayers);

        void GetPlayerScore
            (
                [In] int bGuest,
                [In] int nPlayer,
                [Out] out int pnScore
            );

        void GetPlayerFoulsTotal
            (
                [In] int bGuest, 
                [In] int nPlayer, 
                [Out] out int pnFouls
            );

        void GetPlayerFoulsPeriod
            (
                [In] int bGuest,
                [In] int nPlayer,
                [Out] out int pnFouls
            );

        void GetScoreInfoVersion
            (
                [In] int bGuest,
                [Out] out uint pnScoreInfoVersion
            );

        void GetFoulsInfoVersion
            (
                [In] int bGuest,
                [Out] out uint pnFoulsInfoVersion
            );

        /// <summary>
        /// Player index, value and version counter come back together from one call.
        /// </summary>
        void GetLastPlayerScore
            (
                [In] int bGuest,
                [Out] out int pnPlayer,
                [Out] out int pnScore,
                [Out] out uint pnScoreInfoVersion
           );

        void GetLastPlayerFoulsPeriod
            (
                [In] int bGuest,
                [Out] out int pnPlayer,
                [Out] out int pnFouls,
                [Out] out uint pnFoulsInfoVersion
            );

   }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("C5877786-F9B9-4636-B7B8-715DDB9285C9")]
    public interface ISLSportPlayerInfo2 : ISLSportPlayerInfo
    {
        /// <summary>
        /// The BSTR is converted to a managed string by the interop marshaller.
        /// </summary>
        void GetPlayerInfo
            (
                [In] int bGuest,
                [In] int nPlayerIndex,
                [In] int nInfoType,
                [MarshalAs(UnmanagedType.BStr)][Out] out string pstrInfo
            );
    }
}
