/*
 * Saves and restores UI layout under HKCU: a form's size and maximized state, a DockPanel layout
 * as XML, and ListView column widths. Each Load reads what the matching Save wrote under the same
 * key and value names. Numbers are stored as strings.
 */
using System;
using System.Windows.Forms;
using System.Text;
using Microsoft.Win32;
using System.IO;
using WeifenLuo.WinFormsUI.Docking;

namespace LordeVan
{
    internal class FormSerializer
    {
        public static bool LoadForm(string registryKey, Form form)
        {
            // CreateSubKey also creates the key when it is missing, so loading when nothing was
            // saved just leaves the form unchanged.
            using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(registryKey))
            {
                // Only "Maximized" changes the state. The saved size is applied in either case and
                // becomes the form's Size.
                if ((subKey.GetValue("WindowState") as string) == "Maximized")
                    form.WindowState = FormWindowState.Maximized;
                string width = subKey.GetValue("Width") as string;
                string height = subKey.GetValue("Height") as string;
                if (width != null && height != null)
                    form.Size = new System.Drawing.Size(Convert.ToInt32(width), Convert.ToInt32(height));
            }
            return true;
        }

        public static bool SaveForm(string registryKey, Form form)
        {
            using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(registryKey))
            {
                // A minimized form writes nothing, so the values from the last normal or maximized
                // close remain.
                if (form.WindowState != FormWindowState.Minimized)
                {
                    if (form.WindowState == FormWindowState.Maximized)
                        subKey.SetValue("WindowState", "Maximized");
                    else if (form.WindowState == FormWindowState.Normal)
                        subKey.SetValue("WindowState", "Normal");
                    subKey.SetValue("Width", form.Size.Width.ToString());
                    subKey.SetValue("Height", form.Size.Height.ToString());
                }
            }
            return true;
        }

        public static bool LoadDockPanel(string registryKey, DockPanel dockPanel, DeserializeDockContent deserializeContent)
        {
            using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(registryKey))
            {
                string config = subKey.GetValue("Configuration") as string;
                // Returns false when no layout was saved, so the caller can tell that nothing was
                // loaded.
                if (config == null)
                    return false;
                // Re-encodes the stored string with the same UTF-16 encoding SaveDockPanel used to
                // decode it, which rebuilds the same XML bytes.
                byte[] bytes1 = UnicodeEncoding.Unicode.GetBytes(config);
                dockPanel.LoadFromXml(new MemoryStream(bytes1), deserializeContent);
            }
            return true;
        }

        public static bool SaveDockPanel(string registryKey, DockPanel dockPanel)
        {
            using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(registryKey))
            {
                using (MemoryStream me = new MemoryStream())
                {
                    // The XML is written as UTF-16 and decoded back to a string, so the layout
                    // fits in one registry string value.
                    dockPanel.SaveAsXml(me, UnicodeEncoding.Unicode);
                    subKey.SetValue("Configuration", UnicodeEncoding.Unicode.GetString(me.ToArray()));
                }
            }
            return true;
        }

        public static bool LoadListView(string registryKey, ListView listView)
        {
            using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(registryKey))
            {
                for (int i = 0; i < listView.Columns.Count; i++)
                {
                    // Widths are matched to columns by index ("Column0", "Column1", ...). A
                    // missing value keeps the current width, and saved values beyond the current
                    // column count are never read.
                    string colWidth = subKey.GetValue("Column" + i.ToString()) as string;
                    if (colWidth != null)
                        listView.Columns[i].Width = Convert.ToInt32(colWidth);
                }
           }
            return true;
        }

        public static bool SaveListView(string registryKey, ListView listView)
        {
            using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(registryKey))
            {
                for (int i = 0; i < listView.Columns.Count; i++)
                    subKey.SetValue("Column" + i.ToString(), listView.Columns[i].Width.ToString());
            }
            return true;
        }
    }
}
