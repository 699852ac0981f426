/*
 * Draws a green field the size of a screen scaled by a preview factor, with a list of filled
 * rectangles given in screen coordinates and scaled the same way. Setting ScreenSize or
 * PreviewScale resizes the control and repaints it, while setting Rectangles only stores the
 * array.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LordeVan
{
    internal class PreviewControl : UserControl
    {
        public PreviewControl()
        {
            InitializeComponent();
            // These fields are set directly rather than through the properties, so the constructor
            // never resizes the control.
            _screenSize = new Size(0, 0);
            _previewScale = 1.0;
        }

        public Size ScreenSize
        {
            get { return _screenSize; }
            set { _screenSize = value; UpdateView(); }
        }

        public double PreviewScale
        {
            get { return _previewScale; }
            set { _previewScale = value; UpdateView(); }
        }

        public void UpdateView()
        {
            // Each side is screen size times scale, truncated: a 1920x1080 screen at scale 0.25
            // gives a 480x270 control.
            this.Size = new Size(
                (int)(_screenSize.Width * _previewScale), 
                (int)(_screenSize.Height * _previewScale));

            // Invalidate makes onPaint redraw the rectangles at the new scale.
            Invalidate();
        }

        public KeyValuePair<Rectangle, Brush>[] Rectangles
        {
            get { return _rectangles; }
            // Assigning here does not call Invalidate, so new rectangles appear only at the next
            // repaint.
            set { _rectangles = value; }
        }

        private void onPaint(object sender, PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.FillRectangle(Brushes.Green, new Rectangle(0, 0, this.Width, this.Height));

            if (_rectangles != null)
            {
                for (int i = 0; i < _rectangles.Length; ++i)
                {
                    // Each coordinate is scaled and truncated separately: (100, 50, 200, 100) at
                    // scale 0.5 becomes (50, 25, 100, 50).
                    graphics.FillRectangle(
                        _rectangles[i].Value,
                        new Rectangle(
                        (int)(_rectangles[i].Key.X * _previewScale),
                        (int)(_rectangles[i].Key.Y * _previewScale),
                        (int)(_rectangles[i].Key.Width * _previewScale),
                        (int)(_rectangles[i].Key.Height * _previewScale)));
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PreviewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.DoubleBuffered = true;
            this.Name = "PreviewControl";
            this.Paint += new System.Windows.Forms.PaintEventHandler(onPaint);
            this.ResumeLayout(false);

        }

        #endregion

        private Size _screenSize;
        private double _previewScale;
        private KeyValuePair<Rectangle, Brush>[] _rectangles;
        private System.ComponentModel.IContainer components;
    }
}
