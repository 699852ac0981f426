using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Interfaces;

namespace SLSportTitler
{
    /// <summary>
    /// The titler's WPF windows: the plugin's dialogs and the views before start and, while on air,
    /// its GUI control, its preview and the view plugins' views. Kept apart from Program, whose
    /// other paths load where WPF does not.
    /// </summary>
    static class PluginWindows
    {
        static readonly int s_previewWidth = 360;
        static readonly int s_previewHeight = 288;

        /// <summary>
        /// The configuration dialog when the project has no settings for the plugin yet, the XAML
        /// check (its result shown unless it is Ok) and the run-time configuration on start. False
        /// when a dialog is cancelled.
        /// </summary>
        public static bool Prepare(ITitlePluginExt plugin, bool configure)
        {
            Window owner = new Window { Title = plugin.Name, SizeToContent = SizeToContent.WidthAndHeight };
            owner.Show();
            try
            {
                bool bOk = true;
                if (configure)
                {
                    plugin.ShowConfigDialog(owner, out bOk);
                }
                if (bOk && plugin is IXamlChecker checker)
                {
                    List<AbsentElementDesc> absentElements = new List<AbsentElementDesc>();
                    checker.CheckXAML(absentElements, out PluginState state);
                    if (state != PluginState.Ok)
                    {
                        plugin.GetXamlFile(out string xamlFile);
                        new CheckingResultWindow(absentElements, xamlFile) { Owner = owner }.ShowDialog();
                    }
                }
                if (bOk && plugin.SupportedRunTimeConfig)
                {
                    plugin.ShowRunTimeConfigDialog(owner, true, out bOk);
                }
                return bOk;
            }
            finally
            {
                owner.Close();
            }
        }

        /// <summary>
        /// Shows the views, where the players the title starts with are picked, until the window is
        /// closed; they are then free for the on-air window.
        /// </summary>
        public static void PickPlayers(string title, IEnumerable<ITitleViewPlugin> views)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            AddViews(panel, views);
            new Window { Title = title, Content = panel, SizeToContent = SizeToContent.WidthAndHeight }.ShowDialog();
            panel.Children.Clear();
        }

        /// <summary>
        /// Shows the plugin's GUI control, its preview and the views (where players are selected)
        /// while readConsole runs on another thread, until it ends or the window is closed.
        /// </summary>
        public static void ShowOnAir(ITitlePluginExt plugin, IEnumerable<ITitleViewPlugin> views, Action readConsole)
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            Window window = new Window { Title = plugin.Name, Content = panel, SizeToContent = SizeToContent.WidthAndHeight };
            UserControl guiControl = null;
            (plugin as ITitlePluginWithGUI)?.GetGUIControl(out guiControl);
            if (guiControl != null)
            {
                panel.Children.Add(guiControl);
            }
            ITitlePluginWithPreview preview = plugin as ITitlePluginWithPreview;
            if (preview != null && preview.IsShowPreview())
            {
                // The plugins put their preview into the first Viewbox on the Canvas of the parent.
                Canvas canvas = new Canvas { Width = s_previewWidth, Height = s_previewHeight };
                canvas.Children.Add(new Viewbox { Width = s_previewWidth, Height = s_previewHeight });
                UserControl previewParent = new UserControl { Content = canvas };
                panel.Children.Add(previewParent);
                preview.ShowPreview(previewParent);
            }
            AddViews(panel, views);

            new Thread(() =>
            {
                readConsole();
                window.Dispatcher.Invoke(new Action(window.Close));
            }) { IsBackground = true }.Start();
            window.ShowDialog();
            preview?.HidePreview();
        }

        /// <summary>
        /// Puts each view plugin's view into the panel, in the order of the views.
        /// </summary>
        static void AddViews(Panel panel, IEnumerable<ITitleViewPlugin> views)
        {
            foreach (ITitleViewPlugin view in views)
            {
                view.GetView(out UserControl viewControl);
                panel.Children.Add(viewControl);
            }
        }
    }
}
