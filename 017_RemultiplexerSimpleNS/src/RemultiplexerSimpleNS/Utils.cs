/*
 * Provides two WPF value converters and a registry-based store for window layout.
 * Bool2BoolNegCnvrt negates a bool in both directions, and Bool2VisibilityCnvrt maps a bool to
 * Visible or Hidden and back. ControlSerializer writes a window's bounds and state, a Grid's
 * column and row sizes, and a ListView's GridView column widths as strings under a RegistryKey.
 * Its Load methods read back the same value names. Numbers use the invariant culture in both
 * directions, so a stored value such as "1024.5" round-trips whatever the user's decimal separator
 * is.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RemultiplexerSimpleNS
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class Bool2BoolNegCnvrt : IValueConverter
    {
        /// <summary>
        /// Null becomes false. Any other value is unboxed as bool, so a non-bool value throws
        /// InvalidCastException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            return !((bool)value);
        }

        /// <summary>
        /// Negation is its own inverse, so ConvertBack mirrors Convert exactly.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            return !((bool)value); 
        }
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class Bool2VisibilityCnvrt : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            // False maps to Hidden, which keeps the element's layout space, rather than to
            // Collapsed.
            return ((bool)value) ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            // Only Visible maps back to true; both Hidden and Collapsed give false.
            return ((Visibility)value) == Visibility.Visible; 
        }
    }

    class ControlSerializer
    {
        public static void SaveForm(Window window, RegistryKey key, bool bSavePos)
        {
            try
            {
                // A minimized window writes nothing, so the values from the last non-minimized
                // save stay in the key.
                if (window.WindowState == WindowState.Minimized)
                {
                    return;
                }

                if (bSavePos)
                {
                    key.SetValue("Left", (window.Left).ToString(CultureInfo.InvariantCulture));
                    key.SetValue("Top", (window.Top).ToString(CultureInfo.InvariantCulture));
                }

                key.SetValue("Width", (window.Width).ToString(CultureInfo.InvariantCulture));
                key.SetValue("Height", (window.Height).ToString(CultureInfo.InvariantCulture));

                // The state is stored by enum name, such as "Maximized", which LoadForm turns back
                // into a WindowState with Enum.Parse.
                key.SetValue("WindowState", window.WindowState.ToString());
            }
            catch
            {

            }
        }

        public static void SaveGrid(Grid grid, RegistryKey key, string subKey)
        {
            using (RegistryKey commonKey = key.CreateSubKey(subKey))
            {
                // The stored counts are written for reference only, because LoadGrid iterates the
                // grid's current definitions instead of reading these counts.
                commonKey.SetValue("Columns", grid.ColumnDefinitions.Count.ToString());
                for (int ind = 0; ind < grid.ColumnDefinitions.Count; ind++)
                {
                    ColumnDefinition colDef = grid.ColumnDefinitions[ind];
                    // Each index gets a type and a size value; for example, column 1 at 2* is
                    // stored as ColumnType1 = "Star" and ColumnWidth1 = "2".
                    commonKey.SetValue("ColumnType" + ind.ToString(), colDef.Width.GridUnitType.ToString());
                    commonKey.SetValue("ColumnWidth" + ind.ToString(), colDef.Width.Value.ToString(CultureInfo.InvariantCulture));
                }

                commonKey.SetValue("Rows", grid.RowDefinitions.Count.ToString());
                for (int ind = 0; ind < grid.RowDefinitions.Count; ind++)
                {
                    RowDefinition rowDef = grid.RowDefinitions[ind];
                    commonKey.SetValue("RowType" + ind.ToString(), rowDef.Height.GridUnitType.ToString());
                    commonKey.SetValue("RowWidth" + ind.ToString(), rowDef.Height.Value.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public static void SaveListView(ListView listView, RegistryKey key, string subKey)
        {
            using (RegistryKey commonKey = key.CreateSubKey(subKey))
            {

                // The subkey has already been created at this point, so a non-GridView view leaves
                // an empty subkey behind.
                GridView gView = listView.View as GridView;
                if (gView == null)
                {
                    return;
                }

                for (int ind = 0; ind < gView.Columns.Count; ind++)
                {
                    commonKey.SetValue("Column" + ind.ToString(), gView.Columns[ind].Width.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        public static void LoadForm(Window window, RegistryKey key, bool bLoadPos)
        {
            try
            {
                if (bLoadPos)
                {
                    // Each read defaults to the window's current value, so a missing entry keeps
                    // it. Left and Top are clamped at 0, so a saved -8 loads as 0.
                    window.Left = Math.Max(0.0, Convert.ToDouble(key.GetValue("Left", window.Left.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));
                    window.Top = Math.Max(0.0, Convert.ToDouble(key.GetValue("Top", window.Top.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));
                }

                // Size is capped at the primary screen, so a saved width of 2500 loads as 1920 on
                // a 1920-pixel-wide screen.
                window.Width = Math.Min(SystemParameters.PrimaryScreenWidth, Convert.ToDouble(key.GetValue("Width", window.Width.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));
                window.Height = Math.Min(SystemParameters.PrimaryScreenHeight, Convert.ToDouble(key.GetValue("Height", window.Height.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture));

                // Any parse failure stops the remaining assignments, but the assignments already
                // made stay in effect.
                window.WindowState = (WindowState)Enum.Parse(typeof(WindowState), key.GetValue("WindowState", window.WindowState.ToString()) as string);
            }
            catch
            {

            }
        }

        public static void LoadGrid(Grid grid, RegistryKey key, string subKey)
        {
            // OpenSubKey gives null for a missing subkey. Every GetValue then throws inside the
            // per-index try, so the grid is left unchanged.
            using (RegistryKey commonKey = key.OpenSubKey(subKey))
            {
                for (int ind = 0; ind < grid.ColumnDefinitions.Count; ind++)
                {
                    // Each column is restored independently, so one bad or missing entry skips
                    // only that index.
                    try
                    {
                        GridUnitType uType = (GridUnitType)Enum.Parse(typeof(GridUnitType), commonKey.GetValue("ColumnType" + ind.ToString()) as string);
                        double width = Convert.ToDouble(commonKey.GetValue("ColumnWidth" + ind.ToString()) as string, CultureInfo.InvariantCulture);
                        grid.ColumnDefinitions[ind].Width= new GridLength(width, uType);
                    }
                    catch
                    {

                    }
                }

                for (int ind = 0; ind < grid.RowDefinitions.Count; ind++)
                {
                    try
                    {
                        GridUnitType uType = (GridUnitType)Enum.Parse(typeof(GridUnitType), commonKey.GetValue("RowType" + ind.ToString()) as string);
                        double width = Convert.ToDouble(commonKey.GetValue("RowWidth" + ind.ToString()) as string, CultureInfo.InvariantCulture);
                        grid.RowDefinitions[ind].Height = new GridLength(width, uType);
                    }
                    catch
                    {

                    }
                }
            }
        }

        public static void LoadListView(ListView listView, RegistryKey key, string subKey)
        {
            using (RegistryKey commonKey = key.OpenSubKey(subKey))
            {   
                GridView gView = listView.View as GridView;
                // Unlike LoadGrid, a missing subkey returns early. There is no try here, so an
                // unparsable width throws to the caller.
                if (gView == null || commonKey == null)
                {
                    return;
                }

                for (int ind = 0; ind < gView.Columns.Count; ind++)
                {
                    // Each column falls back to its current width when its value is absent.
                    gView.Columns[ind].Width = Convert.ToDouble(commonKey.GetValue("Column" + ind.ToString(), gView.Columns[ind].Width.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
                }
            }
        }
    }
}
