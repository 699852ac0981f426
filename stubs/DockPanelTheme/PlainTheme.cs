// Stand-in for DockPanelSuite's theme packages (ThemeVS2005 and the others are not served):
// DockPanelSuite 3.x refuses to show content until DockPanel.Theme is set, and its only built-in
// theme is internal. This plain theme takes that built-in theme's parts (panes, captions, strips,
// splitters, indicators) as they are.
using System;
using System.Reflection;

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
