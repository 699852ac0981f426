/*
 * Declares a COM interface, bound by its GUID and derived from IUnknown, for reading per-player
 * scores and fouls for one of two sides, chosen by the int passed as bGuest. Every result comes
 * back through out parameters. Version counters let a caller spot a change and then ask only for
 * the player touched last.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DalvaVia
{
    [ComImport]
    [Guid("B87D5201-B61D-4DEE-8F79-1102FEB272CA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface ISLSportPlayerInfo
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetMaxNumPlayers(out int pnMaxPlayers);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPlayerScore([In] int bGuest, [In] int nPlayer, out int pnScore);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPlayerFoulsTotal([In] int bGuest, [In] int nPlayer, out int pnFouls);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetPlayerFoulsPeriod([In] int bGuest, [In] int nPlayer, out int pnFouls);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetScoreInfoVersion([In] int bGuest, out uint pnScoreInfoVersion);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetFoulsInfoVersion([In] int bGuest, out uint pnFoulsInfoVersion);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLastPlayerScore([In] int bGuest, out int pnPlayer, out int pnScore, out uint pnScoreInfoVersion);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetLastPlayerFoulsPeriod([In] int bGuest, out int pnPlayer, out int pnFouls, out uint pnFoulsInfoVersion);
    }
}
