/*
 * Contract for the animation engine behind a title plugin. It is initialized with a processor
 * count, a FIFO size and a shared FifoPool, started against an IFifoPlayer, and then taken,
 * stopped or aborted. Its lifecycle and error events match those of ITitlePlugin, with a take
 * request and a FIFO stop notice added.
 */
using System;
using TitlePluginsInterfaces.Events;

namespace TitlePluginsInterfaces.Interfaces
{
    public interface IAnimator
    {
        bool SupportedMultithreading { get; }


        event EventHandler<TitleAnimationErrorEventArgs> TitleAnimationError;

        event EventHandler TitleAnimationStopped;
        event EventHandler TitleAnimationStopping;

        event EventHandler TitleAnimationRunning;
        event EventHandler TitleAnimationRun;

        event EventHandler TitleAnimationNeedTake;


        event EventHandler<TitleAnimationFIFOStopEventArgs> TitleAnimationFIFOStop;


        void Initialize(int processorsNum, int fifoSize, FifoPool fifoPool);

        void Deinitialize();


        void Start(IFifoPlayer fifoPlayer);

        void Take();

        bool Stop();

        void Abort();


        void GetXamlFile(out string fileName);
    }
}
