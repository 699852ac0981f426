// Stand-in for the WPFLocalizeExtension library (not served by the package registry): the culture the
// lookups use, and the resx provider with its XAML defaults and the cultures the program ships.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        /// <summary>
        /// Setting Culture here only stores the value. In the library, setting Culture raises a
        /// change that updates every localized value already bound in the UI.
        /// </summary>
        public CultureInfo Culture { get; set; } = Thread.CurrentThread.CurrentUICulture;

        public ResxLocalizationProvider DefaultProvider
        {
            get { return ResxLocalizationProvider.Instance; }
        }
    }
}

namespace WPFLocalizeExtension.Providers
{
    public class ResxLocalizationProvider
    {
        public static ResxLocalizationProvider Instance { get; } = new ResxLocalizationProvider();

        public string DefaultAssembly { get; set; }
        public string DefaultDictionary { get; set; }

        private ObservableCollection<CultureInfo> _availableCultures;

        /// <summary>The invariant culture and each culture with a satellite resource folder beside the program.</summary>
        public ObservableCollection<CultureInfo> AvailableCultures
        {
            get
            {
                if (_availableCultures == null)
                {
                    var names = Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory)
                        .Where(d => Directory.GetFiles(d, "*.resources.dll").Length > 0)
                        .Select(Path.GetFileName);
                    var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures).Where(c => names.Contains(c.Name, StringComparer.OrdinalIgnoreCase));
                    _availableCultures = new ObservableCollection<CultureInfo>(new[] { CultureInfo.InvariantCulture }.Concat(cultures));
                }
                return _availableCultures;
            }
        }

        public static readonly DependencyProperty DefaultAssemblyProperty = DependencyProperty.RegisterAttached("DefaultAssembly",
            typeof(string), typeof(ResxLocalizationProvider), new PropertyMetadata(null, (d, e) => Instance.DefaultAssembly = (string)e.NewValue));

        public static readonly DependencyProperty DefaultDictionaryProperty = DependencyProperty.RegisterAttached("DefaultDictionary",
            typeof(string), typeof(ResxLocalizationProvider), new PropertyMetadata(null, (d, e) => Instance.DefaultDictionary = (string)e.NewValue));

        public static string GetDefaultAssembly(DependencyObject obj) { return (string)obj.GetValue(DefaultAssemblyProperty); }
        public static void SetDefaultAssembly(DependencyObject obj, string value) { obj.SetValue(DefaultAssemblyProperty, value); }
        public static string GetDefaultDictionary(DependencyObject obj) { return (string)obj.GetValue(DefaultDictionaryProperty); }
        public static void SetDefaultDictionary(DependencyObject obj, string value) { obj.SetValue(DefaultDictionaryProperty, value); }
    }
}
