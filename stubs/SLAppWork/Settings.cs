// Stand-in for SLAppWork's settings model (in-house library, not in the repository, not served): items
// whose [AutoInit] fields are made by the item itself, a module (AppModule) loaded from and saved to
// <application data>/<program>/<module type>.xml by AppWork.Save(). Every item keeps its text in Str;
// Item<T> stores its value there in the invariant culture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace SLAppWork
{
    [AttributeUsage(AttributeTargets.Field)]
    public class AutoInitAttribute : Attribute
    {
    }

    public class HashString
    {
        public string Str { get; set; }
    }

    public class Item : HashString
    {
        public Item()
        {
            foreach (FieldInfo field in AutoFields())
                field.SetValue(this, Activator.CreateInstance(field.FieldType));
        }

        private IEnumerable<FieldInfo> AutoFields()
        {
            return GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(f => f.IsDefined(typeof(AutoInitAttribute), true));
        }

        internal virtual void Write(XElement element)
        {
            if (Str != null)
                element.SetAttributeValue("Str", Str);
            foreach (FieldInfo field in AutoFields())
            {
                XElement child = new XElement(field.Name);
                ((Item)field.GetValue(this)).Write(child);
                element.Add(child);
            }
        }

        internal virtual void Read(XElement element)
        {
            XAttribute str = element.Attribute("Str");
            if (str != null)
                Str = str.Value;
            foreach (FieldInfo field in AutoFields())
            {
                XElement child = element.Element(field.Name);
                if (child != null)
                    ((Item)field.GetValue(this)).Read(child);
            }
        }
    }

    public class Item<T> : Item
    {
        protected T Default;

        public T Val
        {
            get
            {
                if (Str == null)
                    return Check(Default);
                try
                {
                    return Check((T)Convert.ChangeType(Str, typeof(T), CultureInfo.InvariantCulture));
                }
                catch (Exception)
                {
                    return Check(Default);
                }
            }
            set { Str = Convert.ToString(Check(value), CultureInfo.InvariantCulture); }
        }

        protected virtual T Check(T value)
        {
            return value;
        }
    }

    public class ItemRange<T> : Item<T> where T : IComparable<T>
    {
        private T _min, _max;
        private bool _ranged;

        public void SetRange(T def, T min, T max)
        {
            Default = def;
            _min = min;
            _max = max;
            _ranged = true;
        }

        protected override T Check(T value)
        {
            if (!_ranged)
                return value;
            return value.CompareTo(_min) < 0 ? _min : value.CompareTo(_max) > 0 ? _max : value;
        }
    }

    /// <summary>How FreeName makes the next name: None counts the trailing number up (Process1, Process2...).</summary>
    public enum Incrementor
    {
        None,
    }

    public class ItemList<T> : Item, IEnumerable<T> where T : Item, new()
    {
        private readonly List<T> _items = new List<T>();

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(T item)
        {
            _items.Add(item);
        }

        public bool Remove(T item)
        {
            return _items.Remove(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        public T FindOrCreate(string str)
        {
            T item = _items.FirstOrDefault(i => i.Str == str);
            if (item == null)
            {
                item = new T { Str = str };
                _items.Add(item);
            }
            return item;
        }

        /// <summary>The first of name, name+1, ... (counting on from name's own trailing number) that no item has.</summary>
        public string FreeName(string name, Incrementor incrementor)
        {
            string stem = name.TrimEnd("0123456789".ToCharArray());
            int n = name.Length > stem.Length ? int.Parse(name.Substring(stem.Length), CultureInfo.InvariantCulture) : 1;
            while (_items.Any(i => i.Str.EqualsNoCase(name)))
                name = stem + (++n).ToString(CultureInfo.InvariantCulture);
            return name;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void Write(XElement element)
        {
            base.Write(element);
            foreach (T item in _items)
            {
                XElement child = new XElement("Item");
                item.Write(child);
                element.Add(child);
            }
        }

        internal override void Read(XElement element)
        {
            base.Read(element);
            _items.Clear();
            foreach (XElement child in element.Elements("Item"))
            {
                T item = new T();
                item.Read(child);
                _items.Add(item);
            }
        }
    }

    /// <summary>A settings module: loaded from its file when made, saved by AppWork.Save.</summary>
    public class AppModule : Item
    {
        public AppModule()
        {
            AppWork.Modules.Add(this);
            try
            {
                if (File.Exists(FileName))
                    Read(XDocument.Load(FileName).Root);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Settings " + FileName + " not read: " + e.Message);
            }
        }

        internal string FileName
        {
            get { return Path.Combine(AppInfo.DataFolder, GetType().Name + ".xml"); }
        }

        internal void Save()
        {
            XElement root = new XElement(GetType().Name);
            Write(root);
            Directory.CreateDirectory(AppInfo.DataFolder);
            new XDocument(root).Save(FileName);
        }
    }

    public static class AppWork
    {
        internal static readonly List<AppModule> Modules = new List<AppModule>();

        public static void Save()
        {
            foreach (AppModule module in Modules)
                module.Save();
        }
    }
}
