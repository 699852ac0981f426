// Stand-in for the scoreboard server's penalty interfaces (DalvaVia), which no file of the repository
// declares; their real IIDs are unknown, so they are plain interfaces. Only the members the parts call.
namespace DalvaVia
{
    public interface ISLSportPenaltyTime
    {
        /// <summary>Slot nIndex of the team (bIsOwn 1 or 0); an empty slot gives time 0.</summary>
        void GetPenaltyTimeInfo(uint nIndex, int bIsOwn, out int pnPlayerNumber, out double pfTime);
    }

    public interface ISLSportPenaltyReset
    {
        void ResetPenalty(uint nIndex, int bIsOwn);
    }
}
