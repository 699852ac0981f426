/*
 * Maps a point in court units onto a four-cornered court outline on screen. Initialize must run
 * first: it stores the corners and each edge's pixels-per-unit scale and direction, which
 * TranslateCoordinates reads. It places the point on all four edges and intersects the two lines
 * this gives.
 */
using System;
using System.Windows;

namespace PlayerShotsPlugin
{
    class CoordinatesTranslator
    {
        private Vector _ul;
        private Vector _ur;
        private Vector _dl;
        private Vector _dr;

        private Vector _uxNorm;
        private Vector _dxNorm;

        private Vector _lyNorm;
        private Vector _ryNorm;

        private double _cw; // court width
        private double _ch;
        private double _ballDx;
        private double _ballDy;

        private double _k0, _k1, _k2, _k3;


        public void Initialize(int courtWidth, int courtHeight,
                               Vector ul, Vector ur, Vector dl, Vector dr,
                               double ballDx, double ballDy)
        {
            _cw = courtWidth;
            _ch = courtHeight;

            _ul = ul;
            _ur = ur;
            _dl = dl;
            _dr = dr;

            _ballDx = ballDx;
            _ballDy = ballDy;

            // Pixels per court unit along each edge. The top and bottom edges divide by width, and
            // the left and right edges by height, so edges of unequal length (perspective) scale
            // on their own.
            _k0 = (_ur - _ul).Length / _cw;
            _k1 = (_dr - _ur).Length / _ch;
            _k2 = (_dr - _dl).Length / _cw;
            _k3 = (_dl - _ul).Length / _ch;

            _uxNorm = _ur - _ul;
            _uxNorm.Normalize();
            _dxNorm = _dr - _dl;
            _dxNorm.Normalize();

            _lyNorm = _dl - _ul;
            _lyNorm.Normalize();
            _ryNorm = _dr - _ur;
            _ryNorm.Normalize();
        }

        public void TranslateCoordinates(
            double x, double y,
            out double screenX, out double screenY)
        {
            // The left and right points share fraction y of their edges, and the top and bottom
            // points share fraction x.
            Vector leftMidPoint = _ul + _lyNorm * _k3 * y;
            Vector rightMidPoint = _ur + _ryNorm * _k1 * y;

            Vector horzUpPoint = _ul + _uxNorm * _k0 * x;
            Vector horzDownPoint = _dl + _dxNorm * _k2 * x;

            Vector horzVect = rightMidPoint - leftMidPoint;
            Vector horzRightPointVect = horzUpPoint - leftMidPoint;
            Vector horzLeftPointVect = horzDownPoint - leftMidPoint;

            // These are the distances of the top and bottom points from the left-right line,
            // scaled by the same factor. The ratio v1/(v1+v2) places the crossing on the
            // top-bottom segment. Example: corners (0,0), (100,0), (0,50), (100,50) on a 10x5
            // court, with x=5 and y=2, give v1=2000, v2=3000 and a ratio of 0.4, so the point is
            // (50,20).
            double v1 = Math.Abs(Vector.CrossProduct(horzVect, horzRightPointVect));
            double v2 = Math.Abs(Vector.CrossProduct(horzVect, horzLeftPointVect));

            Vector posPoint = horzUpPoint + (horzDownPoint - horzUpPoint) * (v1 / (v1 + v2));

            // The ball offsets are subtracted from the crossing point.
            screenX = posPoint.X - _ballDx;
            screenY = posPoint.Y - _ballDy;
        }
    }
}
