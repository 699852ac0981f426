/*
 * Contract for a player that is given a Fifo, can pause, unpause or stop at a frame number, and
 * raises paused and unpaused events.
 */
using System;
using TitlePluginsInterfaces.Events;

namespace TitlePluginsInterfaces.Interfaces
{
    public interface IFifoPlayer
    {
        event EventHandler<TitleAnimationPausedEventArgs> Paused;
        event EventHandler Unpaused;

        void PauseAtFrame(int frameNumber);
        void UnpausedAtFrame(int frameNumber);

        void StopAtFrame(int frameNumber);

        void SetFifo(Fifo fifo);
    }
}
