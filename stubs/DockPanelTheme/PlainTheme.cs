// Stand-in for DockPanelSuite's theme packages (ThemeVS2005 and the others are not served):
// DockPanelSuite 3.x refuses to show content until DockPanel.Theme is set, and its only built-in
// theme is internal. This plain theme takes that built-in theme's parts (panes, captions,
// splitters, indicators) as they are; the built-in pane strip draws no tabs, so it has its own.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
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
            Extender.DockPaneStripFactory = new TabStripFactory();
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
        // makes it the active one, as that hook does. The press also brings the keyboard focus back
        // into the window when a dialog took it (no window manager hands it back under Xvfb, and
        // Mono's own press skips a control that its form still names as active): else no key,
        // and so no shortcut of the window, would reach it.
        class ActivateOnClick : IMessageFilter
        {
            private static readonly MethodInfo s_setActivated =
                typeof(DockContentHandler).GetProperty("IsActivated").GetSetMethod(true);

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != 0x201 && m.Msg != 0x204) // WM_LBUTTONDOWN, WM_RBUTTONDOWN
                    return false;
                Control pressed = Control.FromChildHandle(m.HWnd);
                for (Control c = pressed; c != null; c = c.Parent)
                {
                    DockContent content = c as DockContent;
                    if (content == null || content.DockPanel == null)
                        continue;
                    foreach (IDockContent other in content.DockPanel.Contents)
                        s_setActivated.Invoke(other.DockHandler, new object[] { other == content });
                    for (Control focus = pressed; focus != content && !content.ContainsFocus; focus = focus.Parent)
                        if (focus.CanSelect)
                            focus.Focus();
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

        class TabStripFactory : DockPanelExtender.IDockPaneStripFactory
        {
            public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
            {
                return new TabStrip(pane);
            }
        }

        // One tab a window of the pane, side by side, the pane's active window's tab drawn light. The
        // library places the strip (at the bottom of a tool window pane holding more than one
        // window, at the top of a document pane) and shows the window whose tab is clicked.
        class TabStrip : DockPaneStripBase
        {
            public TabStrip(DockPane pane)
                : base(pane)
            {
            }

            protected override int MeasureHeight()
            {
                return Font.Height + 8;
            }

            protected override void EnsureTabVisible(IDockContent content)
            {
            }

            protected override int HitTest(Point point)
            {
                for (int i = 0; i < Tabs.Count; i++)
                    if (TabBounds(i).Contains(point))
                        return i;
                return -1;
            }

            public override GraphicsPath GetOutline(int index)
            {
                GraphicsPath path = new GraphicsPath();
                path.AddRectangle(RectangleToScreen(TabBounds(index)));
                return path;
            }

            protected override Rectangle GetTabBounds(Tab tab)
            {
                return TabBounds(Tabs.IndexOf(tab));
            }

            protected override void OnRefreshChanges()
            {
                Invalidate();
            }

            private Rectangle TabBounds(int index)
            {
                int width = Math.Min(160, ClientSize.Width / Math.Max(1, Tabs.Count));
                return new Rectangle(index * width, 0, width, ClientSize.Height);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                e.Graphics.Clear(SystemColors.Control);
                for (int i = 0; i < Tabs.Count; i++)
                {
                    IDockContent content = Tabs[i].Content;
                    Rectangle bounds = TabBounds(i);
                    if (content == DockPane.ActiveContent)
                        e.Graphics.FillRectangle(SystemBrushes.Window, bounds);
                    e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                    TextRenderer.DrawText(e.Graphics, content.DockHandler.TabText, Font, bounds, SystemColors.ControlText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
        }
    }
}
