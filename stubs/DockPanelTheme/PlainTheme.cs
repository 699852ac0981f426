// Stand-in for DockPanelSuite's theme packages (ThemeVS2005 and the others are not served):
// DockPanelSuite 3.x refuses to show content until DockPanel.Theme is set, and its only built-in
// theme is internal. This plain theme takes that built-in theme's parts (panes, captions, strips,
// splitters, indicators) as they are.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class PlainTheme : ThemeBase
    {
        public PlainTheme()
        {
            Type defaultType = typeof(ThemeBase).Assembly.GetType("WeifenLuo.WinFormsUI.Docking.DefaultTheme", true);
            ThemeBase builtIn = (ThemeBase)Activator.CreateInstance(defaultType, true);
            foreach (PropertyInfo factory in typeof(DockPanelExtender).GetProperties())
                if (factory.CanWrite && factory.GetValue(Extender, null) == null)
                    factory.SetValue(Extender, factory.GetValue(builtIn.Extender, null), null);
            // The auto-hide strip covers the whole panel and relies on a window region to let the
            // docked windows show through; Mono paints it over them, so it is kept hidden (the
            // plain theme has no captions to auto-hide a window with).
            Extender.AutoHideStripFactory = new BackAutoHideStripFactory(Extender.AutoHideStripFactory);
            Skin = builtIn.Skin;
            ColorPalette = builtIn.ColorPalette;
            ImageService = builtIn.ImageService;
            PaintingService = builtIn.PaintingService;
            if (!s_activateOnClickAdded)
            {
                s_activateOnClickAdded = true;
                Application.AddMessageFilter(new ActivateOnClick());
            }
        }

        private static bool s_activateOnClickAdded;

        // DockPanelSuite marks the active window from a Windows focus hook that it does not install
        // under Mono, so no docked window would ever be activated: a mouse press in a docked window
        // makes it the active one, as that hook does.
        class ActivateOnClick : IMessageFilter
        {
            private static readonly MethodInfo s_setActivated =
                typeof(DockContentHandler).GetProperty("IsActivated").GetSetMethod(true);

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != 0x201 && m.Msg != 0x204) // WM_LBUTTONDOWN, WM_RBUTTONDOWN
                    return false;
                for (Control c = Control.FromChildHandle(m.HWnd); c != null; c = c.Parent)
                {
                    DockContent content = c as DockContent;
                    if (content == null || content.DockPanel == null)
                        continue;
                    foreach (IDockContent other in content.DockPanel.Contents)
                        s_setActivated.Invoke(other.DockHandler, new object[] { other == content });
                    break;
                }
                return false;
            }
        }

        class BackAutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
        {
            private readonly DockPanelExtender.IAutoHideStripFactory _inner;

            public BackAutoHideStripFactory(DockPanelExtender.IAutoHideStripFactory inner)
            {
                _inner = inner;
            }

            public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
            {
                AutoHideStripBase strip = _inner.CreateAutoHideStrip(panel);
                strip.VisibleChanged += delegate { if (strip.Visible) strip.Visible = false; };
                strip.Visible = false;
                return strip;
            }
        }
    }
}
