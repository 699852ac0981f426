/*
 * Stores window, grid and list-view layout as registry values and restores it. Each Save method
 * has a matching Load method that reads the same value names. Numbers are written as
 * invariant-culture strings so they parse the same under any locale. The grid and list-view
 * methods work in a named subkey of the key given, while the form methods use the key itself.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace DradaTia
{
    class ControlSerializer
    {
        public static void SaveForm(Window window, RegistryKey key, bool bSavePos)
        {
            try
            {

                // While the window is minimized nothing is written, so the last saved size and
                // state are kept and Minimized is never stored.
                if (window.WindowState == WindowState.Minimized)
                {
                    return;
                }
                // Position is optional; the load side must pass the same flag to read it back.
                if (bSavePos)
                {
                    key.SetValue("Left", window.Left.ToString(CultureInfo.InvariantCulture));
                    key.SetValue("Top", window.Top.ToString(CultureInfo.InvariantCulture));
                }
                key.SetValue("Width", window.Width.ToString(CultureInfo.InvariantCulture));
                key.SetValue("Height", window.Height.ToString(CultureInfo.InvariantCulture));
                // Stored as the enum name, e.g. "Maximized", so LoadForm can read it back with
                // Enum.Parse.
                key.SetValue("WindowState", window.WindowState.ToString());
            }
            catch { }
        }

        public static void SaveGrid(Grid grid, RegistryKey key, string subKey)
        {
            using (RegistryKey subKey1 = key.CreateSubKey(subKey))
            {
                // For each column the unit type and the value are stored separately; e.g. a "2*"
                // column becomes ColumnType0 = "Star" and ColumnWidth0 = "2". The counts are
                // written, but LoadGrid never reads them.
                subKey1.SetValue("Columns", grid.ColumnDefinitions.Count.ToString());
                for (int i = 0; i < grid.ColumnDefinitions.Count; i++)
                {
                    var cd = grid.ColumnDefinitions[i];
                    subKey1.SetValue("ColumnType" + i.ToString(), cd.Width.GridUnitType.ToString());
                    subKey1.SetValue("ColumnWidth" + i.ToString(), cd.Width.Value.ToString(CultureInfo.InvariantCulture));
                }
                subKey1.SetValue("Rows", grid.RowDefinitions.Count.ToString());
                for (int i = 0; i < grid.RowDefinitions.Count; i++)
                {
                    var rd = grid.RowDefinitions[i];
                    subKey1.SetValue("RowType" + i.ToString(), rd.Height.GridUnitType.ToString());
                    // Row heights are stored under the "RowWidth" names, which LoadGrid reads
                    // back.
                    subKey1.SetValue("RowWidth" + i.ToString(), rd.Height.Value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public static void SaveListView(ListView listView, RegistryKey key, string subKey)
        {
            // The subkey is created before the view check, so a list whose view is not a GridView
            // leaves an empty subkey.
            using (RegistryKey subKey1 = key.CreateSubKey(subKey))
            {
                GridView gridView = listView.View as GridView;
                if (gridView == null)
                {
                    return;
                }
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    subKey1.SetValue("Column" + i.ToString(), gridView.Columns[i].Width.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
        public static void LoadForm(Window window, RegistryKey key, bool bLoadPos)
        {
            try
            {
                if (bLoadPos)
                {
                    // Each value defaults to the window's current one, so a missing entry leaves
                    // it unchanged; Left and Top are clamped to at least 0.
                    window.Left = Math.Max(0, Convert.ToDouble(key.GetValue("Left", window.Left.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));
                    window.Top = Math.Max(0, Convert.ToDouble(key.GetValue("Top", window.Top.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));
                }
                // The size is capped at the primary screen; e.g. a stored width of 2500 on a
                // screen 1920 pixels wide gives 1920.
                window.Width = Math.Min(SystemParameters.PrimaryScreenWidth, Convert.ToDouble(key.GetValue("Width", window.Width.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));
                window.Height = Math.Min(SystemParameters.PrimaryScreenHeight, Convert.ToDouble(key.GetValue("Height", window.Height.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));
                // All steps share one try, so the first bad value stops the rest: an unparsable
                // Width leaves Height and WindowState as they were.
                window.WindowState = (WindowState)Enum.Parse(typeof(WindowState), key.GetValue("WindowState", window.WindowState.ToString()) as string);
            }
            catch { }
        }

        public static void LoadGrid(Grid grid, RegistryKey key, string subKey)
        {
            using (RegistryKey subKey1 = key.OpenSubKey(subKey))
            {
                // Iterates over the grid's current definitions, not the stored count. Each entry
                // has its own try, so a missing or invalid value keeps that definition's size
                // while the others still load.
                for (int i = 0; i < grid.ColumnDefinitions.Count; i++)
                {
                    try
                    {
                        var gridUnitType = (GridUnitType)Enum.Parse(typeof(GridUnitType), subKey1.GetValue("ColumnType" + i.ToString()) as string);
                        var val = Convert.ToDouble(subKey1.GetValue("ColumnWidth" + i.ToString()) as string, CultureInfo.InvariantCulture);
                        grid.ColumnDefinitions[i].Width = new GridLength(val, gridUnitType);
                    }
                    catch { }
                }
                for (int i = 0; i < grid.RowDefinitions.Count; i++)
                {
                    try
                    {
                        var gridUnitType = (GridUnitType)Enum.Parse(typeof(GridUnitType), subKey1.GetValue("RowType" + i.ToString()) as string);
                        var val = Convert.ToDouble(subKey1.GetValue("RowWidth" + i.ToString()) as string, CultureInfo.InvariantCulture);
                        grid.RowDefinitions[i].Height = new GridLength(val, gridUnitType);
                    }
                    catch { }
                }
            }
        }

        public static void LoadListView(ListView listView, RegistryKey key, string subKey)
        {
            using (RegistryKey subKey1 = key.OpenSubKey(subKey))
            {
                GridView gridView = listView.View as GridView;
                if (gridView == null)
                {
                    return;
                }
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    // A missing column value defaults to the column's current width.
                    gridView.Columns[i].Width = Convert.ToDouble(subKey1.GetValue("Column" + i.ToString(), gridView.Columns[i].Width.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
