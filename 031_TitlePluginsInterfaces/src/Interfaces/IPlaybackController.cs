/*
 * Coordinates one animator and a changeable set of players, with start, stop and abort controls.
 */
namespace TitlePluginsInterfaces.Interfaces
{
    public interface IPlaybackController
    {
        void Start();

        bool Stop();

        void Abort();

        void SetAnimator(IAnimator animator);

        void AddPlayer(IPlayer player);

        void RemovePlayer(IPlayer player);

        void RemoveAllPlayers();
    }
}
