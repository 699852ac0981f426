// Stand-in for SLAppWork's window helpers (in-house library, not in the repository, not served): the
// open-window register WindowSaveInfo/AppWindows, message boxes, the about box (through the shared
// BeltaDex.Dialog), the tools box, the "#text" translation of a window's captions, image content and
// screen placement; and Common.WindowHandle.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace SLAppWork
{
    /// <summary>The one open window of type T (Instance, null when none) and its title.</summary>
    public class WindowSaveInfo<T> where T : Window, new()
    {
        public TransString TitleVal;
        public T Instance { get; internal set; }

        public WindowSaveInfo(TransString title = null)
        {
            TitleVal = title;
        }

        /// <summary>Shows the window, or brings the open one forward.</summary>
        public void Create()
        {
            if (Instance != null)
            {
                Instance.Activate();
                return;
            }
            T window = new T();
            AppWindows.SetInfo(window, this);
            window.Show();
        }
    }

    public static class AppWindows
    {
        /// <summary>Registers the window as the info's Instance until it closes, and titles it: TitleVal,
        /// else the window type's static TypeTitle.</summary>
        public static void SetInfo<T>(T window, WindowSaveInfo<T> info) where T : Window, new()
        {
            info.Instance = window;
            window.Closed += (s, e) =>
            {
                if (info.Instance == window)
                    info.Instance = null;
            };
            FieldInfo typeTitle = typeof(T).GetField("TypeTitle", BindingFlags.Public | BindingFlags.Static);
            TransString title = info.TitleVal ?? (typeTitle == null ? null : typeTitle.GetValue(null) as TransString);
            if (title != null)
                window.Title = title;
        }
    }

    public static class MyBox
    {
        private static readonly TransString mClose = "#Close the program?";

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton buttons)
        {
            Window owner = Common.WindowHandle.ActiveWindow();
            caption = caption ?? AppInfo.DefaultTitle;
            return owner == null ? MessageBox.Show(text, caption, buttons) : MessageBox.Show(owner, text, caption, buttons);
        }

        public static bool Confirm(string text)
        {
            return Show(text, null, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public static bool ConfirmCloseProgram()
        {
            return Confirm(mClose);
        }
    }

    public static class BeltaDex
    {
        public static void Show()
        {
            using (var dialog = new global::BeltaDex.Dialog { ProgramName = AppInfo.DefaultTitle })
                dialog.Show(Common.WindowHandle.GetHandle(Application.Current.MainWindow), false);
        }
    }

    /// <summary>The program's tools: where its settings and logs are.</summary>
    public static class ToolBox
    {
        public static void ShowBox()
        {
            MyBox.Show(SM.New + "Settings: " + AppInfo.DataFolder + SM.NL + "Logs: "
                + System.IO.Path.Combine(AppInfo.DataFolder, "Logs"), null, MessageBoxButton.OK);
        }
    }

    /// <summary>Turns "#text" captions, contents and headers of the element's tree into their text.</summary>
    public class WPFTranslation
    {
        public WPFTranslation(DependencyObject root)
        {
            Translate(root);
        }

        private static void Translate(DependencyObject element)
        {
            if (element is Window window && window.Title != null && window.Title.StartsWith("#"))
                window.Title = new TransString(window.Title);
            if (element is ContentControl content && content.Content is string text && text.StartsWith("#"))
                content.Content = new TransString(text).Text;
            if (element is HeaderedItemsControl headered && headered.Header is string header && header.StartsWith("#"))
                headered.Header = new TransString(header).Text;
            foreach (object child in LogicalTreeHelper.GetChildren(element))
                if (child is DependencyObject d)
                    Translate(d);
        }
    }

    public static class Rich
    {
        public static void SetImageContent(ContentControl control, ImageSource image)
        {
            control.Content = image == null ? null : new Image { Source = image, Stretch = Stretch.None };
        }
    }

    public static class Screen
    {
        /// <summary>The element's top-left corner on the screen, in device-independent units.</summary>
        public static Point Position(UIElement element)
        {
            PresentationSource source = element == null ? null : PresentationSource.FromVisual(element);
            if (source == null)
                return new Point(SystemParameters.WorkArea.Left, SystemParameters.WorkArea.Bottom);
            Point device = element.PointToScreen(new Point(0, 0));
            return source.CompositionTarget.TransformFromDevice.Transform(device);
        }

        /// <summary>Moves the window back inside the work area.</summary>
        public static void MoveInScreen(Window window)
        {
            Rect area = SystemParameters.WorkArea;
            double width = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
            double height = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;
            window.Left = Math.Max(area.Left, Math.Min(window.Left, area.Right - width));
            window.Top = Math.Max(area.Top, Math.Min(window.Top, area.Bottom - height));
        }
    }

    public static class FreezableExtensions
    {
        public static T Freezed<T>(this T freezable) where T : Freezable
        {
            freezable.Freeze();
            return freezable;
        }
    }
}

namespace Common
{
    public static class WindowHandle
    {
        public static IntPtr GetHandle(Window window)
        {
            return window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
        }

        /// <summary>The program's active window, else its main window.</summary>
        public static Window ActiveWindow()
        {
            Application app = Application.Current;
            return app == null ? null : app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app.MainWindow;
        }
    }
}
