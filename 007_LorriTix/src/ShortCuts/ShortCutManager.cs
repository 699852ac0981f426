/*
 * Registers each special button's shortcut with Windows as a hot key of the given window, under a
 * numeric id. A message hook on the window maps WM_HOTKEY back to the button by that id and runs
 * it. InitializeGlobal adds the hook once per manager; Deinitialize unregisters the ids and
 * empties the map.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using SLBasketballFIBAReferee.Models;

namespace ShortCutsHelper.Implementations
{
    /// <summary>
    /// Registers the special buttons' shortcuts as system-wide hot keys of the window and runs a
    /// button when its hot key is pressed.
    /// </summary>
    public class ShortCutManager
    {
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// Holding the key down does not send repeated WM_HOTKEY messages, so a button runs once
        /// per press.
        /// </summary>
        private const uint MOD_NOREPEAT = 0x4000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private readonly Window _window;
        private readonly Dictionary<int, SpecialButtonModel> _hotKeys = new Dictionary<int, SpecialButtonModel>();
        private HwndSource _source;

        public ShortCutManager(Window window)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
        }

        /// <summary>
        /// Buttons without a shortcut, and keys another program holds, are skipped.
        /// </summary>
        public void InitializeGlobal(IEnumerable<SpecialButtonModel> buttons)
        {
            // EnsureHandle creates the window handle even if the window has not been shown yet.
            IntPtr handle = new WindowInteropHelper(_window).EnsureHandle();
            // The hook is added only on the first call, so calling InitializeGlobal again does not
            // run a button twice per press.
            if (_source == null)
            {
                _source = HwndSource.FromHwnd(handle);
                _source.AddHook(WndProc);
            }
            foreach (SpecialButtonModel button in buttons)
            {
                if (button?.ShortCut == null || button.ShortCut.Key == Key.None)
                    continue;
                // Ids follow the count of successful registrations. If the first button fails to
                // register, the next button also gets id 1.
                int id = _hotKeys.Count + 1;
                // ModifierKeys Alt/Control/Shift/Windows have the values of MOD_ALT/CONTROL/SHIFT/WIN.
                if (RegisterHotKey(handle, id, (uint)button.ShortCut.Modifier | MOD_NOREPEAT, (uint)KeyInterop.VirtualKeyFromKey(button.ShortCut.Key)))
                    _hotKeys.Add(id, button);
            }
        }

        public void Deinitialize()
        {
            if (_source == null)
                return;
            // The hook stays installed; with the map empty, later WM_HOTKEY messages match
            // nothing.
            foreach (int id in _hotKeys.Keys)
                UnregisterHotKey(_source.Handle, id);
            _hotKeys.Clear();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            SpecialButtonModel button;
            // For WM_HOTKEY, wParam holds the id that was passed to RegisterHotKey.
            if (msg == WM_HOTKEY && _hotKeys.TryGetValue(wParam.ToInt32(), out button))
            {
                button.Execute();
                handled = true;
            }
            // Zero is returned in every case; whether the message was consumed is reported through
            // handled.
            return IntPtr.Zero;
        }
    }
}
