using System;
using System.Collections.Generic;
using System.Threading;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Fixed-size ring of frame buffers shared by one decoding thread and one reader. Frame
    /// counters grow without bound and are reduced modulo the buffer size only when indexing a
    /// slot.
    /// </summary>
    public class MovieReaderFifo
    {
        private AutoResetEvent _hasFreeEvent = new AutoResetEvent(false);
        private AutoResetEvent _initializedEvent= new AutoResetEvent(false);
        private int _buffSize = 24;

        const int c_BoundaryFrameDelta = 5;
        uint _width = 720; // if the variables are changed we should reinit it
        uint _height = 576; // if the variables are changed we should reinit it
        uint _bytesPerPixel = 4; // if the variables are changed we should reinit it

        List<MovieReaderShotInfo> _circularBuffer = new List<MovieReaderShotInfo>();

        int _lastValidFrame = -1;
        int _boundaryFrame = -1;
        int _lastDecodedFrame = -1;

        bool _bInitialized = false;

        public AutoResetEvent HasFreeEvent
        {
            get { return _hasFreeEvent; }
        }


        public AutoResetEvent InitializedEvent
        {
            get { return _initializedEvent; }
        }

        public bool Initialized
        {
            get { return _bInitialized; }
        }

        const int c_DecodingThreadWaitTimeOut = 100;

        public uint Width
        {
            get
            {
                return _width;
            }
        }
        public uint Height

        {
            get
            {
                return _height;
            }

        }


        public void Initialize(int bufferSize, uint width, uint height, uint bytesPerPixel)
        {
            _width = width;
            _height = height;
            _bytesPerPixel = bytesPerPixel;
            _buffSize = bufferSize;
            _lastValidFrame = 0;
            // The boundary starts halfway through the ring: frames are released only once the
            // reader asks for a frame past it. For example, with 24 slots the boundary is frame
            // 12.
            _boundaryFrame = bufferSize / 2;
            _lastDecodedFrame = 0;

            // initializing the buffers for all frames in the circular buffer
            for (int i = 0; i < _buffSize; i++)
            {
                // Each slot is allocated once at full frame size. For example, 720 x 576 x 4 gives
                // 1,658,880 bytes per slot.
                MovieReaderShotInfo mr = new MovieReaderShotInfo(new Byte[_width * _height * _bytesPerPixel]);
                _circularBuffer.Add(mr);
            }

            _bInitialized = true;
            _initializedEvent.Set();
        }

        public void Deinitialize()
        {
            // Clearing the slots means Initialize must run again before any decode or read, or
            // indexing a slot throws.
            _circularBuffer.Clear();
            _bInitialized = false;
            Reset();
        }

        // Clear all counters
        public void Reset()
        {
            _lastValidFrame = 0;
            // After a reset the boundary is half the buffer size, as in Initialize.
            _boundaryFrame = _buffSize / 2;
            _lastDecodedFrame = 0;
        }


        public void BeginDecodingNextFrame(ManualResetEvent stopDecodingEvent, out int frameNum, out Byte[] frameBuff)
        {
            frameBuff = null;
            frameNum = 0;

            // These locals are taken without the lock, so they can be stale against a concurrent
            // GetFrame.
            int localLastDecodedFrame = _lastDecodedFrame % _buffSize; // range 0 - 23
            int localLastValidFrame = _lastValidFrame % _buffSize; // range 0 - 23
            int localDecodedFrameNum = (localLastDecodedFrame + 1) % _buffSize; // range 0 - 23

            // the buffer is full
            while ((localLastDecodedFrame == _buffSize - 1 && localLastValidFrame == 0) || // circled buffer
                (localLastDecodedFrame == localLastValidFrame - 1)) // almost all frames are decoded
            {
                WaitHandle[] waitHandles = new WaitHandle[] { HasFreeEvent, stopDecodingEvent };
                int waitResult;
                // With a stop event the wait has no timeout. Without one it gives up after 100 ms
                // and returns with a null buffer and frame number 0, so callers must check for
                // null.
                if (stopDecodingEvent != null)
                {
                    waitResult = WaitHandle.WaitAny(waitHandles);
                }
                else
                {
                    waitResult = HasFreeEvent.WaitOne(c_DecodingThreadWaitTimeOut) ? 0 : 1;
                }
                if (waitResult != 0)
                    return;
                localLastValidFrame = _lastValidFrame % _buffSize;
                
            }

            // Calculate next free place in the buffer
            frameNum = _lastDecodedFrame + 1;

            // The caller fills this buffer and must call EndDecodingNextFrame afterwards to
            // publish the frame.
            frameBuff = _circularBuffer[localDecodedFrameNum].Buffer;
        }

        public void EndDecodingNextFrame()
        {
            // Advancing the counter here is what makes the frame visible to GetFrame's range
            // check.
            _lastDecodedFrame++;
            _circularBuffer[_lastDecodedFrame % _buffSize].Valid = true;
            _circularBuffer[_lastDecodedFrame % _buffSize].FrameNumber = _lastDecodedFrame;
        }


        public void GetFrame(int frameNum, out Byte[] frameBuff)
        {
            lock (_circularBuffer)
            {
                frameBuff = null;
                // the frame is not in the buffer
                if (frameNum < _lastValidFrame || frameNum > _lastDecodedFrame)
                {
                    return;
                }

                // we reached the boundary frame - release the earliest used frame
                if (frameNum > _boundaryFrame)
                {
                    // this is the earliest one (relating to circular buffer as well)
                    int ValidCounter = _lastValidFrame % _buffSize; // some number in the range 0 - 23

                    // normally shiftingCount = c_BoundaryFrameDelta, but if we not playing all frames and 
                    // jumping, it may contain bigger values
                    int shiftingCount = (frameNum - _boundaryFrame > c_BoundaryFrameDelta) ?
                                        frameNum - _boundaryFrame : c_BoundaryFrameDelta;

                    _lastValidFrame += shiftingCount; // we use the global counters of all decoded frames so far.
                                                    // counters can be bigger than _buffSize, because we decode all the stream.
                                                    // the modulus operation will be done here and sooner in the context of the
                                                    // function calls.

                    _boundaryFrame += shiftingCount;

                    // this is the earliest one shifted by shiftingCount (relating to circular buffer as well)
                    int ShiftedValidCounter = _lastValidFrame % _buffSize;
                    // If the shifted start has not wrapped past the end of the ring, the freed
                    // slots form one contiguous run. Otherwise the loop walks past the end and
                    // wraps through the modulo.
                    if (ShiftedValidCounter > ValidCounter)
                    {
                        for (int i = ValidCounter; i < ShiftedValidCounter; i++)
                        {
                            _circularBuffer[i].Valid = false;
                            _circularBuffer[i].FrameNumber = -1;
                        }


                    }
                    else
                    {
                        // we compare counters modulo _buffSize because counters can be bigger than _buffSize
                        for (int i = ValidCounter; i < _buffSize + ShiftedValidCounter; i++)
                        {
                            _circularBuffer[i % _buffSize].Valid = false;
                            _circularBuffer[i % _buffSize].FrameNumber = -1;
                        }
                    }
                    // Wakes a decoder blocked on a full ring.
                    HasFreeEvent.Set(); // we have at least one free place for the next frame
                } // end frames release procedure

                // The returned array is the live slot itself; the decoder may overwrite it once
                // the slot is released.
                frameBuff = _circularBuffer[frameNum % _buffSize].Buffer;
            } // lock(_circularBuffer)

        } // end GetFrame() function

        // no need for this function
        public void ReleaseFrame(int frameNum)
        {
            lock (_circularBuffer)
            {

            }

        } // end ReleaseFrame() function

    }
}
