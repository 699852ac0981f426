/*
 * Holds a WPF key and modifier combination that compares by value, prints as a readable shortcut
 * and persists to XML attributes as enum numbers. Equality, the == and != operators and the hash
 * code all rest on the key and modifier pair, so two instances with the same pair compare equal
 * and hash alike. Clone returns a new instance with that same pair.
 */
using System;
using System.Windows.Input;
using System.Xml;       // for XmlElement class

namespace TitlePluginsInterfaces
{
    public class ShortCutKey : System.ICloneable
    {
        private static readonly string s_xmlFieldShortcutKey = "Key";
        private static readonly string s_xmlFieldShortcutModifiers = "Modifiers";

        private Key m_key;
        private ModifierKeys m_modifier;

        public Key Key
        {
            get { return m_key; }
            set { m_key = value; }
        }
        public ModifierKeys Modifier
        {
            get { return m_modifier; }
            set { m_modifier = value; }
        }

        public ShortCutKey() { }

        public ShortCutKey(Key key, ModifierKeys modKey)
        {
            m_key = key;
            m_modifier = modKey;
        }

        /// <summary>
        /// Null or any object that is not a ShortCutKey gives false; otherwise the two are equal
        /// when both key and modifier match, with reference identity checked first as a shortcut.
        /// </summary>
        public override bool Equals(object obj)
        {
            ShortCutKey key = obj as ShortCutKey;
            if ((object)key == null)
            {
                return false;
            }
            else if (Object.ReferenceEquals(this, key))    //check for same object
            {
                return true;
            }
            else if(   m_key == key.m_key 
                    && m_modifier == key.m_modifier)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Hashes the ToString text, so equal key and modifier pairs always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.ToString().GetHashCode();
        }
        public override string ToString()
        {
            // Control with S gives 'Ctrl+S' and S alone gives 'S'; a modifier with no key, or
            // nothing set at all, gives an empty string.
            if (m_modifier != ModifierKeys.None && m_key != Key.None)
            {
                return m_modifier.ToString().Replace("Control","Ctrl").Replace(",","+") + "+" + m_key.ToString();
            }
            else if (m_modifier == ModifierKeys.None && m_key != Key.None)
            {
                return m_key.ToString();
            }
            return String.Empty;
        }

        // static equal operator
        public static bool operator== (ShortCutKey key1, ShortCutKey key2)
        {
            // null exceptions
            if (object.ReferenceEquals(key1,key2)) //check for same object
            {
                return true;
            }
            // Both null was caught above, so a null key1 here means exactly one side is null; a
            // null key2 is handled inside Equals.
            if ((object)key1 == null)   //because if key1 if not valid
            {
                return false;
            }

            return key1.Equals(key2);
        }
        // static not equal operator
        public static bool operator!=(ShortCutKey key1, ShortCutKey key2)
        {
            return !(key1 == key2);
        }

        public void Save(XmlElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Enum values are written as integers, and Load casts them back the same way.
            int keyNum = (int)this.Key;
            int modNum = (int)this.Modifier;
            element.SetAttribute(s_xmlFieldShortcutKey, keyNum.ToString());
            element.SetAttribute(s_xmlFieldShortcutModifiers, modNum.ToString());
        }
        public void Load(XmlElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // A missing or non-numeric attribute makes TryParse yield 0, which casts to Key.None
            // or ModifierKeys.None, so a bad attribute clears that field rather than keeping its
            // old value.
            int value = 0;
            int.TryParse(element.GetAttribute(s_xmlFieldShortcutKey), out value);
            this.Key = (Key)value;
            int.TryParse(element.GetAttribute(s_xmlFieldShortcutModifiers), out value);
            this.Modifier = (ModifierKeys)value;
        }

        public object Clone()
        {
            return new ShortCutKey(this.m_key, this.m_modifier);
        }
    }
}
