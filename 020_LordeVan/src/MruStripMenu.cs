/*
 * Keeps recent files as MruMenuItem entries in the given menu item's drop-down, so the drop-down
 * itself holds the order. AddFile, RemoveFile and SetFirstFile reorder the entries and call
 * FixupTexts to renumber the captions. A click reports the entry's current position and file to
 * the handler. LoadFromRegistry rebuilds the list from the registry key and SaveToRegistry writes
 * it back; the list outlives the session only through these two calls.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;

namespace LordeVan
{
    /// <summary>
    /// The recent-files list under a menu item: newest first, at most MaxEntries files, kept in the
    /// registry key as values File1..FileN. Entries are numbered from 0 in the order shown.
    /// </summary>
    class MruStripMenu : IDisposable
    {
        public delegate void ClickedHandler(int number, string filename);

        private readonly ToolStripMenuItem _recentFileMenuItem;
        private readonly ClickedHandler _clickedHandler;
        private readonly string _registryKeyName;

        public MruStripMenu(ToolStripMenuItem recentFileMenuItem, ClickedHandler clickedHandler, string registryKeyName, bool loadFromRegistry, int maxEntries)
        {
            _recentFileMenuItem = recentFileMenuItem;
            _clickedHandler = clickedHandler;
            _registryKeyName = registryKeyName;
            MaxEntries = maxEntries;
            if (loadFromRegistry)
                LoadFromRegistry();
        }

        public int MaxEntries { get; private set; }

        public ToolStripItemCollection MenuItems
        {
            get { return _recentFileMenuItem.DropDownItems; }
        }

        /// <summary>
        /// Puts the file first; an entry already listed for the same path moves up instead of
        /// repeating, and the oldest entries past MaxEntries drop off.
        /// </summary>
        public void AddFile(string filename)
        {
            // Paths are made full and compared ignoring case, so a relative name and the same
            // file's full path, or names differing only in case, match one entry.
            string path = Path.GetFullPath(filename);
            for (int i = 0; i < MenuItems.Count; i++)
            {
                if (string.Compare(((MruMenuItem)MenuItems[i]).Filename, path, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // An entry already at index 0 stays put, since SetFirstFile moves only indices
                    // above 0.
                    SetFirstFile(i);
                    return;
                }
            }
            MenuItems.Insert(0, new MruMenuItem(path, "", OnClick));
            // Example: with MaxEntries 4 and four entries, the new file goes to 0 and the old
            // fourth, now at 4, is removed.
            while (MenuItems.Count > MaxEntries)
                MenuItems.RemoveAt(MenuItems.Count - 1);
            FixupTexts();
        }

        public void RemoveFile(int number)
        {
            if (number >= 0 && number < MenuItems.Count)
            {
                MenuItems.RemoveAt(number);
                FixupTexts();
            }
        }

        public void SetFirstFile(int number)
        {
            if (number > 0 && number < MenuItems.Count)
            {
                ToolStripItem item = MenuItems[number];
                MenuItems.RemoveAt(number);
                MenuItems.Insert(0, item);
                FixupTexts();
            }
        }

        public string GetFileAt(int number)
        {
            return ((MruMenuItem)MenuItems[number]).Filename;
        }

        public void LoadFromRegistry()
        {
            MenuItems.Clear();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(_registryKeyName))
            {
                if (key == null)
                    return;
                for (int i = 1; i <= MaxEntries; i++)
                {
                    // A missing or empty value is skipped, so gaps among File1..FileN close up in
                    // the list.
                    string filename = key.GetValue("File" + i) as string;
                    if (!string.IsNullOrEmpty(filename))
                        MenuItems.Add(new MruMenuItem(filename, "", OnClick));
                }
            }
            FixupTexts();
        }

        public void SaveToRegistry()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_registryKeyName))
            {
                for (int i = 1; i <= MaxEntries; i++)
                {
                    // Values past the current count are deleted so a shorter list leaves no stale
                    // files to reappear on the next load. Passing false keeps DeleteValue from
                    // throwing when the value is absent.
                    if (i <= MenuItems.Count)
                        key.SetValue("File" + i, GetFileAt(i - 1));
                    else
                        key.DeleteValue("File" + i, false);
                }
            }
        }

        private void FixupTexts()
        {
            for (int i = 0; i < MenuItems.Count; i++)
            {
                MruMenuItem item = (MruMenuItem)MenuItems[i];
                // Captions become "&1 path", "&2 path" and so on; the ampersand makes the
                // following digit the item's access key.
                item.Text = string.Format("&{0} {1}", i + 1, item.Filename);
            }
        }

        private void OnClick(object sender, EventArgs e)
        {
            MruMenuItem item = (MruMenuItem)sender;
            // The index is looked up at click time, so it matches the entry's position after any
            // reordering.
            _clickedHandler(MenuItems.IndexOf(item), item.Filename);
        }

        public void Dispose()
        {
            MenuItems.Clear();
        }
    }
}
