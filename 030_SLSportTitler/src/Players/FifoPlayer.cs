using System;
using System.Collections.Generic;
using System.Threading;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Events;
using TitlePluginsInterfaces.Interfaces;

namespace SLSportTitler.Players
{
    /// <summary>
    /// Plays an animator's frames. Once the animator's FIFO is ready to go (or full), ready buffers
    /// are taken two at a time (the two fields, or two progressive shots, of one frame), played
    /// through every player and given back as free. The animator asks for pause, unpause and stop
    /// by frame number, the global shot it gave the frame when it put it into the FIFO.
    /// </summary>
    class FifoPlayer : IFifoPlayer, IPlaybackController
    {
        /// <summary>Pool FIFOs always hold 4 bytes per pixel.</summary>
        static readonly uint s_fifoBpp = 4;

        readonly List<IPlayer> _players = new List<IPlayer>();
        readonly ManualResetEvent _unpausedEvent = new ManualResetEvent(true);
        readonly ManualResetEvent _stoppedEvent = new ManualResetEvent(true);
        IAnimator _animator;
        volatile Fifo _fifo;
        int _pauseFrame = -1;
        int _stopFrame = -1;
        Thread _playThread;
        CancellationTokenSource _cts;

        public event EventHandler<TitleAnimationPausedEventArgs> Paused;
        public event EventHandler Unpaused;

        /// <summary>Set while nothing is played: before Start, and after the stop frame or Abort.</summary>
        public WaitHandle StoppedEvent
        {
            get { return _stoppedEvent; }
        }

        public void SetFifo(Fifo fifo)
        {
            _fifo = fifo;
        }

        public void SetAnimator(IAnimator animator)
        {
            _animator = animator;
        }

        public void AddPlayer(IPlayer player)
        {
            lock (_players) _players.Add(player);
        }

        public void RemovePlayer(IPlayer player)
        {
            lock (_players) _players.Remove(player);
        }

        public void RemoveAllPlayers()
        {
            lock (_players) _players.Clear();
        }

        public void PauseAtFrame(int frameNumber)
        {
            _pauseFrame = frameNumber;
        }

        /// <summary>
        /// Nothing is played while paused, so frame numbers do not move on: the players go on at once.
        /// </summary>
        public void UnpausedAtFrame(int frameNumber)
        {
            _pauseFrame = -1;
            if (!_unpausedEvent.WaitOne(0))
            {
                ForEachPlayer(p => p.Unpause());
                _unpausedEvent.Set();
                Unpaused?.Invoke(this, EventArgs.Empty);
            }
        }

        public void StopAtFrame(int frameNumber)
        {
            _stopFrame = frameNumber;
        }

        /// <summary>
        /// Starts the players, then the animator with this player, then the playing thread.
        /// </summary>
        public void Start()
        {
            _pauseFrame = -1;
            _stopFrame = -1;
            _unpausedEvent.Set();
            _stoppedEvent.Reset();
            ForEachPlayer(p => p.Start());
            _animator.Start(this);
            _cts = new CancellationTokenSource();
            CancellationToken ct = _cts.Token;
            _playThread = new Thread(() => PlayThread(ct)) { Name = "FifoPlayer", IsBackground = true };
            _playThread.Start();
        }

        /// <summary>
        /// Asks the animator to stop; it plays its way out and then names the frame to stop at.
        /// </summary>
        public bool Stop()
        {
            return _animator.Stop();
        }

        /// <summary>
        /// Ends playing at once, aborts the animator and closes the players.
        /// </summary>
        public void Abort()
        {
            _cts?.Cancel();
            _playThread?.Join();
            _playThread = null;
            _animator.Abort();
            ForEachPlayer(p => p.Close());
            _stoppedEvent.Set();
        }

        void PlayThread(CancellationToken ct)
        {
            try
            {
                Fifo fifo;
                while ((fifo = _fifo) == null)
                {
                    if (ct.WaitHandle.WaitOne(Constants.s_frameDuration))
                    {
                        return;
                    }
                }

                if (WaitHandle.WaitAny(new[] { fifo.ReadyToGoEvent, fifo.FullEvent, ct.WaitHandle }) == 2)
                {
                    return;
                }

                while (WaitHandle.WaitAny(new[] { _unpausedEvent, ct.WaitHandle }) == 0)
                {
                    byte[] first = TakeReadyBuffer(fifo, ct);
                    byte[] second = first != null ? TakeReadyBuffer(fifo, ct) : null;
                    if (second == null)
                    {
                        return;
                    }

                    int frame = fifo.LastReadyTakenFrame;
                    ForEachPlayer(p => p.PlayFrame(fifo.Width, fifo.Height, s_fifoBpp, first, second, ct));
                    fifo.AddFreeBuffer(first);
                    fifo.AddFreeBuffer(second);

                    if (_stopFrame >= 0 && frame >= _stopFrame)
                    {
                        ForEachPlayer(p => p.Stop());
                        return;
                    }

                    if (_pauseFrame >= 0 && frame >= _pauseFrame)
                    {
                        _pauseFrame = -1;
                        _unpausedEvent.Reset();
                        ForEachPlayer(p => p.Pause());
                        Paused?.Invoke(this, new TitleAnimationPausedEventArgs(true, frame));
                    }
                }
            }
            finally
            {
                _stoppedEvent.Set();
            }
        }

        static byte[] TakeReadyBuffer(Fifo fifo, CancellationToken ct)
        {
            byte[] buffer;
            while ((buffer = fifo.GetReadyBuffer()) == null)
            {
                if (WaitHandle.WaitAny(new[] { fifo.HasReadyEvent, ct.WaitHandle }) == 1)
                {
                    return null;
                }
            }
            return buffer;
        }

        void ForEachPlayer(Action<IPlayer> action)
        {
            IPlayer[] players;
            lock (_players) players = _players.ToArray();
            foreach (IPlayer player in players)
            {
                action(player);
            }
        }
    }
}
