using System.Collections.Generic;
using TitlePluginsInterfaces.Helpers;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Class implements Fifo pool
    /// </summary>
    public class FifoPool
    {
        #region Private members
        /// <summary>
        /// The fifo size used by the GetFifo overload without a size argument until Initialize
        /// replaces it. Each pair is (fifo, in use).
        /// </summary>
        private int _fifoSize = 15;
        private readonly List<Pair<Fifo, bool>> _fifos = 
            new List<Pair<Fifo, bool>>();   // list of FIFO buffers
        private double _frameDurationMS = Constants.s_frameDuration;  // frame duration
        private bool _bInitialized;                                     // initialized flag
        #endregion
        #region Public members
        /// <summary>
        /// Gets frame duration in msec
        /// </summary>
        public double FrameDurationMS
        {
            get { return _frameDurationMS; }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Initializes the fifo pool
        /// </summary>
        /// <param name="fifoSize">Fifo buffer size</param>
        /// <param name="frameRate">Project framerate</param>
        public void Initialize(int fifoSize, double frameRate)
        {
            lock (_fifos)
            {
                if (_bInitialized)
                    throw new System.InvalidOperationException(
                        "Fifo pool has been initialized already.");
                _fifoSize = fifoSize;
                // A frame rate of 25 gives 40 ms. A frame rate of 0 gives infinity, not an
                // exception, because the division is done in double.
                _frameDurationMS = 1000/frameRate;
                _bInitialized = true;
            }
        }

        /// <summary>
        /// Deinitializes Fifo pool
        /// </summary>
        public void Deinitialize()
        {
            lock (_fifos)
            {
                // Fifos still held by players are deinitialized as well. Their later calls then
                // see empty queues, or Reset throws.
                _fifos.ForEach(plugin => { if(plugin != null) plugin.First.Deinitialize(); });
                _fifos.Clear();
                _bInitialized = false;
            }
        }
        /// <summary>
        /// Provides Fifo object matching given width and height. Uses standard fifo size.
        /// </summary>
        /// <param name="width">Required frame width</param>
        /// <param name="height">Required frame height</param>
        /// <param name="fifo">Resulting Fifo</param>
        public void GetFifo(uint width, uint height, out Fifo fifo)
        {
            GetFifo(width, height, _fifoSize, out fifo);
        }
        /// <summary>
        /// Provides Fifo object matching given width, height and Fifo buffer size. 
        /// </summary>
        /// <param name="width">Required frame width</param>
        /// <param name="height">Required frame height</param>
        /// <param name="fifoSize">Required fifo buffer size</param>
        /// <param name="fifo">Resulting Fifo</param>
        public void GetFifo(uint width, uint height, int fifoSize, out Fifo fifo)
        {
            // The flag is read outside the lock, so a concurrent Deinitialize can still slip in
            // between the check and the lock.
            if (!_bInitialized)
                throw new System.InvalidOperationException(
                    "Fifo pool must be initialized first");
            fifo = null;
            lock (_fifos)
            {
                // Reuses the first idle fifo with the same size and buffer count. Otherwise a new
                // one is created, and the pool only grows until Deinitialize.
                var pair = _fifos.Find(
                    pr => (pr.First != null && pr.First.IsMatch(width, height, fifoSize) &&
                           !pr.Second));
                if (pair != null)
                {
                    fifo = pair.First;
                    pair.Second = true;
                    return;
                }
                fifo = new Fifo();
                // Pool fifos are always 4 bytes per pixel, whatever the source format is.
                fifo.Initialize(fifoSize, width, height, FifoBpp);
                pair = new Pair<Fifo, bool> {First = fifo, Second = true};
                _fifos.Add(pair);
            }
        }
        /// <summary>
        /// Releases fifo so it can be used by other players.
        /// </summary>
        /// <param name="fifo">Fifo to release</param>
        public void ReleaseFifo(Fifo fifo)
        {
            if (fifo == null)
                return;
            lock (_fifos)
            {
                // A fifo that is not from this pool is ignored. The fifo is not Reset here, so
                // leftover frames stay in it until the next user calls Reset.
                var pair = _fifos.Find(pr => ReferenceEquals(pr.First, fifo));
                if (pair != null)
                {
                    pair.Second = false;
                }
            }
        }
        #endregion

        #region Private fields
        private static readonly uint FifoBpp = 4;
        #endregion
    }
}
