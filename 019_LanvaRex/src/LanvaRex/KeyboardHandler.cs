global using ShortCutKey = TitlePluginsInterfaces.ShortCutKey;
using System;
using System.Windows;
using System.Windows.Input;

namespace LanvaRex
{
    /// <summary>
    /// Hands the main window's key presses to its buttons while the hot keys are registered, and
    /// tells the window when it gains or loses activation (keys reach it only while it is active).
    /// </summary>
    public class KeyboardHandler : IDisposable
    {
        private MainWindow _window;
        private bool _registered;

        public KeyboardHandler(MainWindow window)
        {
            _window = window;
            _window.Activated += window_Activated;
            _window.Deactivated += window_Deactivated;
        }

        public void RegisteyHotKeys()
        {
            if (_registered)
                return;
            _window.PreviewKeyDown += window_PreviewKeyDown;
            _registered = true;
        }

        public void UnregisterHotKeys()
        {
            if (!_registered)
                return;
            _window.PreviewKeyDown -= window_PreviewKeyDown;
            _registered = false;
        }

        public void Dispose()
        {
            UnregisterHotKeys();
            _window.Activated -= window_Activated;
            _window.Deactivated -= window_Deactivated;
        }

        private void window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports Key.System and puts the real key in SystemKey.
            _window.OnKeyDownInternal(e.Key == Key.System ? e.SystemKey : e.Key);
        }

        private void window_Activated(object sender, EventArgs e)
        {
            _window.ActivateWindow();
        }

        private void window_Deactivated(object sender, EventArgs e)
        {
            _window.DeactivateWindow();
        }
    }
}
