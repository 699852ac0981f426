using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Class implements movie frames FIFO
    /// </summary>
    public class Fifo
    {
        #region Private members
        /// <summary>
        /// The lock for Initialize, Deinitialize and Reset. The per-buffer methods lock the queues
        /// themselves instead. Reset also takes the queue locks; Initialize and Deinitialize do
        /// not.
        /// </summary>
        private readonly object _frameBuffLock = new object();
        /// <summary>
        /// These defaults only matter before Initialize. Initialize replaces all four values, and
        /// each buffer is width*height*bytesPerPixel bytes; for example, 720*576*4 = 1,658,880.
        /// </summary>
        private int _buffSize = 24;                                     // fifo buffer size
        private uint _width = 720;                                      // frame width
        private uint _height = 576;                                     // frame height
        private uint _bytesPerPixel = 4;                                // bytes per pixel
        private bool _bInitialized;                                     // flag shows that fifo were initialized
        private readonly AutoResetEvent _initializedEvent =
            new AutoResetEvent(false);                                  // fifo initialized event
        private readonly AutoResetEvent _readyToGoEvent =
            new AutoResetEvent(false);                                  // indication abount there are some put frames
        private readonly AutoResetEvent _fullEvent =
            new AutoResetEvent(false);                                  // fifo gets full event
        /// <summary>
        /// Starts signalled because every buffer is free after Initialize. _fullEvent and
        /// _hasFreeEvent are only signals; the free queue is the actual source of truth.
        /// </summary>
        private readonly AutoResetEvent _hasFreeEvent =
            new AutoResetEvent(true);                                   // fifo has free buffers event
        private readonly AutoResetEvent _hasReadyEvent =
            new AutoResetEvent(false);                                  // fifo has ready buffers event
        private readonly Queue<byte[]> _freeBuffersQueue =              // queue of free buffers
            new Queue<byte[]>();
        private readonly Queue<byte[]> _readyBuffersQueue =             // queue of ready buffers
            new Queue<byte[]>();

        /// <summary>
        /// _lastReadyFrame is the number of the newest frame that is in order, and
        /// _lastReadyTakenFrame is the number of the newest frame handed out. Reset sets both,
        /// together with the base, to the same global frame.
        /// </summary>
        private int _baseReadyFrame;                                    // base (first) frame where _lastReadyFrame counts from
        private int _lastReadyTakenFrame;                               // index of last frame taken from fifo
        private int _lastReadyFrame;                                    // index of last frame put into fifo
        /// <summary>
        /// Frames that arrive ahead of their turn wait here until the gap before them is filled.
        /// </summary>
        private readonly List<ShotInfo> _pendingBuffersList = new List<ShotInfo>(); // list of buffers waiting to be synchronized

        private byte[][] _ppFramesBuff;                                 // frame buffers
        #endregion
        #region Public members
        /// <summary>
        /// Is Fifo initialized
        /// </summary>
        public bool Initialized
        {
            get { return _bInitialized; }
        }

        /// <summary>
        /// Gets total fifo buffer size
        /// </summary>
        public int BufferSize
        {
            get { return _buffSize; }
        }

        /// <summary>
        /// Gets fifo frame width
        /// </summary>
        public uint Width
        {
            get { return _width; }
        }

        /// <summary>
        /// Gets fifo frame height
        /// </summary>
        public uint Height
        {
            get { return _height; }
        }

        /// <summary>
        /// Gets fifo initialized event
        /// </summary>
        public AutoResetEvent InitializedEvent
        {
            get { return _initializedEvent; }
        }

        /// <summary>
        /// Gets fifo ready to start event
        /// </summary>
        public AutoResetEvent ReadyToGoEvent
        {
            get { return _readyToGoEvent; }
        }

        /// <summary>
        /// Gets fifo full event
        /// </summary>
        public AutoResetEvent FullEvent
        {
            get { return _fullEvent; }
        }

        /// <summary>
        /// Gets fifo has free buffers event
        /// </summary>
        public AutoResetEvent HasFreeEvent
        {
            get { return _hasFreeEvent; }
        }

        /// <summary>
        /// Gets fifo has ready buffers event
        /// </summary>
        public AutoResetEvent HasReadyEvent
        {
            get { return _hasReadyEvent; }
        }

        /// <summary>
        /// Gets last ready taken sframe
        /// </summary>
        public int LastReadyTakenFrame
        {
            get { return _lastReadyTakenFrame; }
        }

        /// <summary>
        /// Gets number of buffers in ready queue
        /// </summary>
        public int ReadyBufferCount
        {
            get { return _readyBuffersQueue.Count; }
        }

        /// <summary>
        /// Gets number of buffers in free queue
        /// </summary>
        public int FreeBufferCount
        {
            get { return _freeBuffersQueue.Count; }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Gets if the fifo matches data given
        /// </summary>
        /// <param name="width">Frame width</param>
        /// <param name="height">Frame height</param>
        /// <param name="fifoSize">Fifo buffer size</param>
        /// <returns>true if matches</returns>
        public bool IsMatch(uint width, uint height, int fifoSize)
        {
            // A Fifo is reusable only if the size and buffer count match exactly. Bytes per pixel
            // is not compared.
            return (Width == width && Height == height && BufferSize == fifoSize);
        }

        /// <summary>
        /// Initializes ready buffers
        /// </summary>
        public void Initialize(int bufferSize, uint width, uint height, uint bytesPerPixel)
        {
            // Initialize may be called only once before Deinitialize; a second call throws,
            // because it would add the new buffers on top of the free queue that is already full.
            if (_bInitialized)
                throw new System.InvalidOperationException();
            lock (_frameBuffLock)
            {
                _width = width;
                _height = height;
                _bytesPerPixel = bytesPerPixel;
                _buffSize = bufferSize;
                _ppFramesBuff = new byte[_buffSize][];
                for (int i = 0; i < _buffSize; i++)
                {
                    // alocate memory for frames
                    _ppFramesBuff[i] = new byte[_width * _height * _bytesPerPixel];
                    // Every buffer starts in the free queue. The same arrays then move between the
                    // free and ready queues and are never reallocated.
                    _freeBuffersQueue.Enqueue(_ppFramesBuff[i]);
                }
                _bInitialized = true;
                _initializedEvent.Set();
            }
        }

        /// <summary>
        /// Deinitializes ready buffers
        /// </summary>
        public void Deinitialize()
        {
            lock (_frameBuffLock)
            {
                _freeBuffersQueue.Clear();
                _readyBuffersQueue.Clear();
                _pendingBuffersList.Clear();
                if (_ppFramesBuff != null)
                {
                    for (int i = 0; i < _buffSize; i++)
                    {
                        _ppFramesBuff[i] = null;
                    }
                    _ppFramesBuff = null;
                }
                _bInitialized = false;
                // Deinitialize drops every buffer. Reset called after this throws, because
                // _ppFramesBuff is null.
                _initializedEvent.Reset();
            }
        }

        /// <summary>
        /// Moves all buffers back to free and restarts frame counting at globalFrame. The next
        /// frame accepted as ready is globalFrame+1, and any buffer still held by a consumer is put
        /// back as free.
        /// </summary>
        public void Reset(int globalFrame)
        {
            lock (_frameBuffLock)
            lock (_pendingBuffersList)
            lock (_readyBuffersQueue)
            lock (_freeBuffersQueue)
            {
                _readyBuffersQueue.Clear();
                _pendingBuffersList.Clear();
                _freeBuffersQueue.Clear();
                
                for (int i = 0; i < _buffSize; i++)
                {
                    _freeBuffersQueue.Enqueue(_ppFramesBuff[i]);
                }
                _lastReadyFrame = globalFrame;
                _lastReadyTakenFrame = globalFrame;
                _baseReadyFrame = globalFrame;
                HasReadyEvent.Reset();
            }
        }
        
        /// <summary>
        /// Gets free buffer
        /// </summary>
        /// <param name="freeBuffer">Free buffer or null if there is none</param>
        public void GetFreeBuffer(out byte[] freeBuffer)
        {
            // When no buffer is free, null is returned and _fullEvent is signalled. The caller has
            // to retry or wait on HasFreeEvent.
            lock (_freeBuffersQueue)
            {
                if(_freeBuffersQueue.Count == 0)
                {
                    freeBuffer = null;
                    _fullEvent.Set();
                    return;
                }
                freeBuffer = _freeBuffersQueue.Dequeue();
            }
        }

        /// <summary>
        /// Adds buffer to queue of ready buffers
        /// </summary>
        public void AddReadyBuffer(byte[] buffer, int globalShot)
        {
            // Locks are taken in the order pending list, then ready queue. Any other code that
            // takes both must use the same order to avoid a deadlock.
            lock (_pendingBuffersList)
            {
                lock (_readyBuffersQueue)
                {

                    // the synchronization problem here:
                    // the input thread works using this function and sets _lastReadyFrame variable,
                    // out thread takes the frames using the GetReadyBuffer function checking if the
                    // _lastReadyFrame is equal that last taken frame
                    // because the input thread always inserts frames in ascending order, we can compare
                    // input shot number:
                    if (globalShot == _lastReadyFrame + 1)
                    { // has _next frame
                        _readyBuffersQueue.Enqueue(buffer);
                        _hasReadyEvent.Set();
                        _lastReadyFrame++;
                        SyncReadyWithPending();
                    }
                    else
                    {
                        _pendingBuffersList.Add(new ShotInfo(buffer, globalShot));
                    }
                }
            }
        }

        /// <summary>
        /// frameNumber is read before the dequeue, so it is the number of the previous frame taken,
        /// not the one returned. It is also advanced when the queue is empty and null is returned.
        /// </summary>
        public byte[] GetReadyBuffer(out int frameNumber)
        {
            lock (_readyBuffersQueue)
            {
                frameNumber = _lastReadyTakenFrame;
                return GetReadyBuffer();
            }
        }
        /// <summary>
        /// Gets buffer from ready queue
        /// </summary>
        /// <returns>Buffer or null if the queue is empty</returns>
        public byte[] GetReadyBuffer()
        {
            lock (_readyBuffersQueue)
            {
                if (_readyBuffersQueue.Count == 0)
                {
                    return null;
                }
                // Counts handed-out frames. After Reset(g), the first buffer taken here is frame
                // g+1.
                _lastReadyTakenFrame++;
                return _readyBuffersQueue.Dequeue();
            }
        }

        /// <summary>
        /// Adds buffer to free queue
        /// </summary>
        public void AddFreeBuffer(byte[] pFreeBuffer)
        {
            // There is no check for duplicates or foreign arrays. Returning a buffer twice puts it
            // in the free queue twice.
            lock (_freeBuffersQueue)
            {
                _freeBuffersQueue.Enqueue(pFreeBuffer);
                _hasFreeEvent.Set();
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Called with both queue locks held. It repeatedly moves the pending shot numbered
        /// _lastReadyFrame+1, stopping at the first gap, and is linear in the pending count per
        /// step.
        /// </summary>
        private void SyncReadyWithPending()
        {
            while (_pendingBuffersList.Count != 0)
            {
                // search for next frame
                bool bCookedNext = false;
                for (int i = 0; i < _pendingBuffersList.Count; i++)
                {
                    if (_pendingBuffersList[i].GlobalShotNumber ==
                        _lastReadyFrame + 1)
                    {
                        _readyBuffersQueue.Enqueue(_pendingBuffersList[i].Buffer);
                        _hasReadyEvent.Set();
                        _pendingBuffersList.RemoveAt(i);
                        bCookedNext = true;
                        _lastReadyFrame++;
                        break;
                    }

                }
                if (!bCookedNext)
                    break; // there are no buffers
            }
        }
        #endregion
    }
}
