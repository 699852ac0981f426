/*
 * Holds one ball image's file name and the on-screen position where it is drawn, with the name
 * required at construction.
 */
using System;

namespace PlayerShotsPlugin
{
    public class BallDesc
    {
        public string ImageFileName { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }

        public BallDesc(string imgFileName, double x, double y)
        {
            // A null or empty image name throws ArgumentException, so every instance has a file
            // name.
            if (string.IsNullOrEmpty(imgFileName))
                throw new ArgumentException("imgFileName");

            ImageFileName = imgFileName;
            Left = x;
            Top = y;
        }
    }
}
