// Stand-in for SLAppWork (in-house library, not in the repository, not served): translated strings,
// the string builder SM and the string/list helpers. A TransString "#key#text" or "#text" shows its text
// (no translation tables here); anything else shows as it is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SLAppWork
{
    public class TransString
    {
        public readonly string Text;

        public TransString(string value)
        {
            Text = value;
            if (value != null && value.StartsWith("#"))
            {
                int end = value.IndexOf('#', 1);
                Text = end < 0 ? value.Substring(1) : value.Substring(end + 1);
            }
        }

        private TransString(string text, bool untranslatable)
        {
            Text = text;
        }

        public static TransString Untranslatable(string text)
        {
            return new TransString(text, true);
        }

        public string Format(params object[] args)
        {
            return string.Format(Text, args);
        }

        public override string ToString()
        {
            return Text;
        }

        public static implicit operator TransString(string value)
        {
            return new TransString(value);
        }

        public static implicit operator string(TransString value)
        {
            return value == null ? null : value.Text;
        }
    }

    /// <summary>String builder: SM.New + a + b ... gives a string.</summary>
    public class SM
    {
        private readonly StringBuilder _text = new StringBuilder();

        public static readonly string NL = Environment.NewLine;

        public static SM New
        {
            get { return new SM(); }
        }

        /// <summary>Starts a new line unless nothing is written yet.</summary>
        public SM SepLine()
        {
            if (_text.Length > 0)
                _text.Append('\n');
            return this;
        }

        public static SM operator +(SM sm, object value)
        {
            sm._text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            return sm;
        }

        public static implicit operator string(SM sm)
        {
            return sm == null ? null : sm._text.ToString();
        }

        public override string ToString()
        {
            return _text.ToString();
        }
    }

    public static class StringExtensions
    {
        public static bool IsEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static string NullEmpty(this string s)
        {
            return string.IsNullOrEmpty(s) ? null : s;
        }

        public static string NotNull(this string s)
        {
            return s ?? "";
        }

        public static bool EqualsNoCase(this string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>"name=value" split at the first '='; false when there is none.</summary>
        public static bool NameValueSplit(this string s, out string name, out string value)
        {
            int i = s == null ? -1 : s.IndexOf('=');
            name = i < 0 ? null : s.Substring(0, i).Trim();
            value = i < 0 ? null : s.Substring(i + 1);
            return i >= 0;
        }

        /// <summary>Two parts split at the first separator; without one, both parts are the whole string.</summary>
        public static string[] PairSplit(this string s, char separator)
        {
            int i = s.IndexOf(separator);
            return i < 0 ? new[] { s, s } : new[] { s.Substring(0, i), s.Substring(i + 1) };
        }

        public static string[] SplitLines(this string s)
        {
            return s == null ? new string[0] : s.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
        }

        public static T ToEnum<T>(this string s, T def) where T : struct
        {
            T value;
            return Enum.TryParse(s, true, out value) && Enum.IsDefined(typeof(T), value) ? value : def;
        }

        /// <summary>Invariant-culture int, or def.</summary>
        public static int ToIInt(this string s, int def)
        {
            int value;
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : def;
        }

        public static string ToIString(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static int Limit(this int value, int min, int max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        public static int Minv(this int value, int max)
        {
            return Math.Min(value, max);
        }

        /// <summary>Adds the item unless the list holds it already.</summary>
        public static void Include<T>(this List<T> list, T item)
        {
            if (!list.Contains(item))
                list.Add(item);
        }

        /// <summary>Stable in-place sort by key.</summary>
        public static void InsertionSortBy<T>(this List<T> list, Func<T, int> key)
        {
            for (int i = 1; i < list.Count; i++)
            {
                T item = list[i];
                int k = key(item), j = i - 1;
                for (; j >= 0 && key(list[j]) > k; j--)
                    list[j + 1] = list[j];
                list[j + 1] = item;
            }
        }
    }
}
