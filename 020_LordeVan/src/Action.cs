/*
 * Models one named, rebindable keyboard shortcut. Its Keys value is edited in a property grid and
 * saved in a registry key as a decimal string named by Id. Invoking it raises Performed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;

namespace LordeVan
{
    /// <summary>
    /// ActionConverter makes the grid show the action by Name and expand it to its only browsable
    /// property, Keys.
    /// </summary>
    [TypeConverter(typeof(ActionConverter))]
    internal class Action : ICloneable
    {
        public Action(string id, string name, Keys keys)
        {
            Id = id;
            Name = name;
            Keys = keys;
        }

        [Browsable(false)]
        public string Id
        {
            get;
            private set;
        }

        [Browsable(false)]
        public string Name
        {
            get;
            private set;
        }

        [Browsable(true)]
        [DefaultValue(Keys.None)]
        [SRDescription("SHORTCUTACTION")]
        public Keys Keys
        {
            get;
            set;
        }

        public event EventHandler Performed;
        /// <summary>
        /// Returns false when nothing subscribes to Performed, so a caller can tell an unhandled
        /// shortcut from a handled one.
        /// </summary>
        public bool perform()
        {
            if (Performed != null)
            {
                Performed(this, null);
                return true;
            }
            else return false;
        }

        public void save(RegistryKey regKey)
        {
            // Writes the invariant decimal of the flag value; for example Ctrl+F2 is 131072 | 113,
            // stored as "131185".
            regKey.SetValue(Id, ((int)Keys).ToString(CultureInfo.InvariantCulture));
        }

        public void load(RegistryKey regKey)
        {
            object val = regKey.GetValue(Id);
            // A missing value keeps the binding the action already has, so first runs keep the
            // built-in defaults.
            if (val != null)
                Keys = (Keys)Convert.ToInt32(val, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Name;
        }
        #region ICloneable Members

        public object Clone()
        {
            // The copy keeps Id, Name and Keys but has no Performed subscribers, so perform on it
            // returns false.
            return new Action(Id, Name, Keys.None) { Keys = Keys };
        }

        #endregion
    }
}
