// Stand-in for the movie factory COM server (coclass MovieListLibraryLib.SLTMMovieCreator), which can't be
// had here: the file filters of its movie types, and image files opened as one-shot movies whose shot is a
// bottom-up BGRA buffer (read with System.Drawing). Films and sounds are not decoded.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace MovieListLibraryLib
{
    public class SLTMMovieCreator : ISLTMMovieCreator, ISLTMMovieTypes
    {
        private const string Images = "*.bmp;*.jpg;*.jpeg;*.png;*.gif;*.tif;*.tiff";
        private const string Films = "*.avi;*.mpg;*.mpeg;*.m2v;*.ts;*.wmv;*.asf;*.mov;*.mxf;*.mp4";
        private const string Sounds = "*.wav";

        public void Init(double frameRate, int defDuration, int defFadeIn, int defFadeOut, ushort langId = 0)
        {
        }

        public ISLTMMovie CreateMovie(SLTMMovieType type, string fileName, int duration, int fadeIn, int fadeOut)
        {
            if (type != SLTMMovieType.eMovieType_Image && type != SLTMMovieType.eMovieType_AllImages)
                throw new COMException("Only images can be opened", unchecked((int)0x80004001));
            return new ImageMovie(fileName);
        }

        /// <summary>"description|patterns", as a file dialog takes it.</summary>
        public string GetFilter(SLTMMovieType type)
        {
            switch (type)
            {
                case SLTMMovieType.eMovieType_Image:
                case SLTMMovieType.eMovieType_AllImages: return "Images|" + Images;
                case SLTMMovieType.eMovieType_Film: return "Films|" + Films;
                case SLTMMovieType.eMovieType_Wav:
                case SLTMMovieType.eMovieType_AllAudio: return "Sounds|" + Sounds;
                default: return "All|" + Images + ";" + Films + ";" + Sounds;
            }
        }

        private class ImageMovie : ISLTMMovie
        {
            private readonly string _file;
            private byte[] _shot;
            private GCHandle _pin;
            private int _cx, _cy;

            public ImageMovie(string file)
            {
                _file = file;
            }

            ~ImageMovie()
            {
                if (_pin.IsAllocated)
                    _pin.Free();
            }

            /// <summary>Reads the image; 0 when it is ready.</summary>
            public int Prepare(int targetUpperFieldFirst)
            {
                using (var image = new Bitmap(_file))
                using (var bgra = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb))
                {
                    using (var g = Graphics.FromImage(bgra))
                        g.DrawImage(image, 0, 0, image.Width, image.Height);
                    bgra.RotateFlip(RotateFlipType.RotateNoneFlipY);
                    BitmapData data = bgra.LockBits(new Rectangle(0, 0, bgra.Width, bgra.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    var shot = new byte[bgra.Width * bgra.Height * 4];
                    for (int y = 0; y < bgra.Height; y++)
                        Marshal.Copy(data.Scan0 + y * data.Stride, shot, y * bgra.Width * 4, bgra.Width * 4);
                    bgra.UnlockBits(data);
                    if (_pin.IsAllocated)
                        _pin.Free();
                    _shot = shot;
                    _pin = GCHandle.Alloc(_shot, GCHandleType.Pinned);
                    _cx = bgra.Width;
                    _cy = bgra.Height;
                }
                return 0;
            }

            /// <summary>The shot, bottom line first; valid while the movie lives.</summary>
            public IntPtr GetCurrShot(out int pCx, out int pCy)
            {
                if (_shot == null)
                    Prepare(1);
                pCx = _cx;
                pCy = _cy;
                return _pin.AddrOfPinnedObject();
            }
        }
    }
}
