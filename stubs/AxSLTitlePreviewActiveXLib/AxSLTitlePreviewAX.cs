// Stand-in for the title-preview ActiveX control and its AxHost wrapper (001,
// AxSLTitlePreviewActiveXLib.AxSLTitlePreviewAX): Mono's AxHost cannot create an ActiveX window, so
// this managed Control with the same members takes its place when LordeVan runs here. Its title
// engine is the stand-in renderer; the control paints the engine's frame at its render rate.
using System;
using System.Drawing;
using System.Windows.Forms;
using SLTitlePreviewActiveXLib;
using SLTMTitleRunTime;

namespace AxSLTitlePreviewActiveXLib
{
    public class AxSLTitlePreviewAX : Control, System.ComponentModel.ISupportInitialize
    {
        readonly TitleRenderTarget _engine = new TitleRenderTarget(0, 0);
        readonly Timer _timer = new Timer();
        AXState _state = AXState.AXState_NoRender;

        public AxSLTitlePreviewAX()
        {
            DoubleBuffered = true;
            BackColor = Color.Black;
            _timer.Tick += delegate { Invalidate(); };
        }

        /// <summary>The ActiveX's saved state; kept as given, nothing reads it here.</summary>
        public AxHost.State OcxState { get; set; }

        public void BeginInit() { }
        public void EndInit() { }

        public virtual void InitTarget(int lWidth, int lHeight, double dFps, AXFieldOrder lFieldOrder)
        {
            _engine.FrameSize = new Size(lWidth, lHeight);
        }

        public virtual void UninitTarget()
        {
            _engine.FrameSize = Size.Empty;
        }

        public virtual object GetTitleEngine()
        {
            return _engine;
        }

        public virtual void SetBkColor(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
        {
            BackColor = Color.FromArgb(r1, g1, b1);
        }

        public virtual void SetState(AXState eState)
        {
            _state = eState;
            _timer.Enabled = eState == AXState.AXState_RenderOn;
            Invalidate();
        }

        public virtual AXState GetState()
        {
            return _state;
        }

        public virtual void SetRenderRate(ushort usRenderRate)
        {
            _timer.Interval = Math.Max(1, 1000 / Math.Max((ushort)1, usRenderRate));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_state == AXState.AXState_RenderOn && Width > 0 && Height > 0)
                _engine.Render(e.Graphics, Width, Height);
            else
                e.Graphics.Clear(BackColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
