/*
 * Decodes a movie file through the MovieListLibraryLib COM objects on a background thread and
 * copies each frame into a `MovieReaderFifo`. `Initialize` must come first. It opens the movie,
 * picks the pixel format, and sizes the fifo from the movie's own dimensions. `StartDecoding` then
 * runs the loop until `StopDecoding` signals the shared stop event. When the movie reports end of
 * file, the loop re-prepares it and carries on, so playback wraps around instead of ending.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows;

namespace TitlePluginsInterfaces
{
    public class MovieReader
    {
        #region Private fields
        private MovieReaderFifo _fifo = new MovieReaderFifo();
        private Thread _decodingThread;
        /// <summary>
        /// Manual-reset, so once set it stays signalled: every wait in the decoding loop sees it
        /// until `StartDecoding` resets it.
        /// </summary>
        private ManualResetEvent _decodingThreadStopEvent = new ManualResetEvent(false);

        private MovieListLibraryLib.SLTMMovieCreator _movieCreator;
        private MovieListLibraryLib.ISLTMMovie4 _movie;
        private string _fileName;

        private int _width = 720;
        private int _height = 576;
        private PixelFormat _format = PixelFormats.Bgr32;
        private double _frameRate = 25;
        private int _upperFieldFirst = 1;
        /// <summary>
        /// True when `Prepare2` returned 1; the copy then starts one line later to swap the field
        /// order.
        /// </summary>
        private bool _bChangeFields = false;
        private bool _bInitialized = false;
        private uint _bytesPerPixel = 4;
        #endregion
        #region public properties
        public MovieReaderFifo Fifo
        {
            get { return _fifo; }
        }

        /// <summary>
        /// Is movie reader initialized
        /// </summary>
        public bool Initialized
        {
            get { return _bInitialized; }
        }
        #endregion

        #region Public methods

        public void Initialize(string fileName, int width, int height,
            double frameRate, int upperFieldFirst, int bufferSize)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("File name is null or empty");
            try
            {
                _fileName = fileName; 
                _width = width; 
                _height = height; 
                _frameRate = frameRate; 
                _upperFieldFirst = upperFieldFirst;

                _movieCreator = new MovieListLibraryLib.SLTMMovieCreator();
                _movieCreator.Init(frameRate, 1, 0, 0, 0x0409);
                _movie = _movieCreator.CreateMovie(MovieListLibraryLib.SLTMMovieType.eMovieType_Film, 
                    fileName, 100, 0, 0) as MovieListLibraryLib.ISLTMMovie4;
                if (_movie == null)
                    throw new InvalidOperationException("Unable to create movie");
                // Checked in this order: a 24-bit movie uses 3 bytes per pixel, and otherwise the
                // alpha flag selects a 4-byte format. If `WithAlpha` is neither 0 nor 1, the
                // previous format and size stay in place.
                if (_movie.Is24Bits == 1)
                {
                    _format = PixelFormats.Bgr24;
                    _bytesPerPixel = 3;
                }
                else if (_movie.WithAlpha == 1)
                {
                    _format = PixelFormats.Bgr32;
                    _bytesPerPixel = 4;
                }
                else if(_movie.WithAlpha == 0)
                {
                    _format = PixelFormats.Bgra32;
                    _bytesPerPixel = 4;
                }

                _bChangeFields = (_movie.Prepare2(_upperFieldFirst) == 1);

                // The fifo is sized from the movie's `cx` and `cy`, not from the width and height
                // parameters, which are only stored.
                _fifo.Initialize(bufferSize, (uint) _movie.cx, 
                    (uint) _movie.cy, _bytesPerPixel);
                _bInitialized = true;
            }
            catch (Exception)
            {
                // Clears the partly built state and the fifo before rethrowing, so a failed call
                // leaves `Initialized` false.
                Deinitialize();
                throw;
            }
        }

        public void Deinitialize()
        {
            // Errors from `Unprepare` are swallowed so the references and the fifo are still
            // released.
            try
            {
                if (_movie != null)
                    _movie.Unprepare();
            }
            catch 
            { }
            _movie = null; 
            _movieCreator = null; 
            _fileName = null;
            _bInitialized = false;
            _fifo.Deinitialize();
        }

        public void StartDecoding()
        {
            if(_decodingThread != null)
                throw new System.InvalidOperationException(
                    "Decoding thread has been already started");
            if(!_bInitialized)
                throw new System.InvalidOperationException(
                    "Need to be initialized before decoding");
            // Clears a stop signal left over from an earlier `StopDecoding`; otherwise the new
            // thread would exit on its first check.
            _decodingThreadStopEvent.Reset();
            if (_decodingThread == null)
            {
                _decodingThread = new Thread(DecodingThreadStart);
                _decodingThread.Start(this);
            }
        }

        /// <summary>
        /// Signals the stop event, then waits up to 1000 ms for the thread before aborting it.
        /// Clearing `_decodingThread` afterwards lets `StartDecoding` be called again.
        /// </summary>
        public void StopDecoding()
        {
            _decodingThreadStopEvent.Set();
            if (_decodingThread != null)
                if (!_decodingThread.Join(1000))
                {
                    try
                    {
                        _decodingThread.Abort();
                    }
                    catch
                    { }
                }
            _decodingThread = null;
        }

        #endregion


        #region Private methods
        #region Decoding working methods
        /// <summary>
        /// Thread entry point; the `MovieReader` comes in as the start argument. An exception
        /// escaping the loop makes the thread call `StopDecoding` on its own reader.
        /// </summary>
        private static void DecodingThreadStart(object obj)
        {
            MovieReader reader = obj as MovieReader;
            try
            {
                if (reader != null) 
                    reader.DecodingThread();
            }
            catch (Exception)
            {
                // ask to stop decoding
                reader.StopDecoding();
            }
        }

        private unsafe void DecodingThread()
        {
            while (true)
            {
                try // to prevent exception throwing
                {
                    if (_movie == null || _movieCreator == null)
                        throw new InvalidOperationException();
                    // decode frame
                    int hr;
                    {
                        int numShot = 1;
                        // Advances one shot. End of file and in-progress results are handled
                        // before any frame is fetched.
                        hr = _movie.IncrementShotNumberHr(1, ref numShot);
                        if (hr == (int) MovieListLibraryLib.SLTMMovieListHRESULT.MV_E_ENDOFFILE)
                        {
                            // Re-preparing restarts the movie and recomputes the field swap, so
                            // the same file loops indefinitely.
                            _movie.Unprepare();
                            _bChangeFields = (_movie.Prepare2(_upperFieldFirst) == 1);
                            continue; // repeat the loop
                        }
                        if (hr == (int) MovieListLibraryLib.SLTMMovieListHRESULT.MV_E_INPROGRESS)
                        {
                            // Busy decoder: wait up to 10 ms for the stop event and retry unless
                            // it was signalled.
                            if (!_decodingThreadStopEvent.WaitOne(10))
                                continue;
                            break;
                        }
                    }
                    int width;
                    int height;
                    int lineCount;
                    IntPtr pPixel = IntPtr.Zero;
                    // `pPixel` is filled through its address, which is why the method is unsafe;
                    // it points at the library's frame memory.
                    hr = _movie.GetCurrShotHr(out width, out height, out lineCount, new IntPtr(&pPixel));
                    if (hr == (int) MovieListLibraryLib.SLTMMovieListHRESULT.MV_E_INPROGRESS)
                    {
                        if (!_decodingThreadStopEvent.WaitOne(10))
                            continue;
                        break;
                    }

                    // Bytes to copy, e.g. 720 × 576 × 4 = 1,658,880 for a 32-bit PAL frame.
                    int pixelSize = (_movie.Is24Bits == 1) ? 3 : 4;
                    int allocatedDataSize = width*height*pixelSize;
                    int frameNum;
                    byte[] freeBuffer;
                    // Requests the next frame number and a free buffer, handing the stop event
                    // along. A null buffer means no frame is copied and `EndDecodingNextFrame` is
                    // not called for this pass.
                    _fifo.BeginDecodingNextFrame(_decodingThreadStopEvent, 
                        out frameNum, out freeBuffer);
                    if (freeBuffer != null)
                    {
                        if (_bChangeFields)
                        {
                            // Starts one line later, width*pixelSize bytes further on, to shift
                            // the field order. The source must therefore hold one line more than
                            // width*height.
                            Marshal.Copy(new IntPtr(pPixel.ToInt64() + width*pixelSize),
                                freeBuffer, 0, allocatedDataSize);
                            // add one line - swap fields
                        }
                        else
                        {
                            Marshal.Copy(pPixel, freeBuffer, 0, allocatedDataSize);
                        }
                        _fifo.EndDecodingNextFrame();
                    }
                }
                catch (Exception)
                {
                }
                // Checked after every pass, including ones that swallowed an exception, so a stop
                // request always ends the loop.
                if (_decodingThreadStopEvent.WaitOne(0))
                {
                    break;
                }
            }
        }
        #endregion
        #endregion
    }
}
