/*
 * Hosts a COM ActiveX control in Windows Forms and exposes its preview interface through
 * forwarding methods. AxHost calls AttachInterfaces once the control exists, which stores the
 * interface pointer. Each public method first checks that pointer, throws
 * InvalidActiveXStateException if it is missing, and otherwise passes its arguments straight to
 * the control. This means callers must wait until the control has been created before calling any
 * method.
 */
namespace AxSLTitlePreviewActiveXLib
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;


    /// <summary>
    /// An Interop AxHost class for the AxSLTitlePreviewAX ActiveX control.
    /// </summary>
    [ClsidAttribute("{d3eb6871-fbcb-4196-b9e4-1a684a4c64f8}")]
    [DesignTimeVisible(true)]
    public class AxSLTitlePreviewAX : AxHost
    {
        
        /// <summary>
        /// Stays null until AttachInterfaces obtains the interface. Every wrapper method checks
        /// this field before forwarding.
        /// </summary>
        private SLTitlePreviewActiveXLib.ISLTitlePreviewAX ocx;
        
        /// <summary>
        /// AxHost uses this CLSID string to create the ActiveX control. It matches the
        /// ClsidAttribute GUID on the class.
        /// </summary>
        public AxSLTitlePreviewAX() : 
                base("d3eb6871-fbcb-4196-b9e4-1a684a4c64f8")
        {
        }
        
        public virtual void InitTarget(int lWidth, int lHeight, double dFps, SLTitlePreviewActiveXLib.AXFieldOrder lFieldOrder)
        {
            // The same guard appears in every wrapper. Calling before the control is created fails
            // with a state exception naming the method, instead of a NullReferenceException.
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("InitTarget", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.InitTarget(lWidth, lHeight, dFps, lFieldOrder);
        }
        
        public virtual void UninitTarget()
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("UninitTarget", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.UninitTarget();
        }
        
        public virtual object GetTitleEngine()
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("GetTitleEngine", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetTitleEngine();
        }
        
        /// <summary>
        /// Takes two RGB triples as six separate bytes and passes them to the control in the same
        /// order.
        /// </summary>
        public virtual void SetBkColor(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("SetBkColor", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetBkColor(r1, g1, b1, r2, g2, b2);
        }
        
        public virtual void SetState(SLTitlePreviewActiveXLib.AXState eState)
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("SetState", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetState(eState);
        }
        
        public virtual SLTitlePreviewActiveXLib.AXState GetState()
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("GetState", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetState();
        }
        
        public virtual void SetRenderRate(ushort usRenderRate)
        {
            if ((ocx == null))
            {
                throw new AxHost.InvalidActiveXStateException("SetRenderRate", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.SetRenderRate(usRenderRate);
        }

        /// <summary>
        /// AxHost invokes this override after the underlying control has been created.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                // If GetOcx or the cast throws, the catch block discards the exception and ocx
                // stays null. Every later wrapper call then throws InvalidActiveXStateException.
                this.ocx = ((SLTitlePreviewActiveXLib.ISLTitlePreviewAX)(this.GetOcx()));
            }
            catch (Exception)
            {
            }
        }
    }
}
