// Stand-in for the WPFLocalizeExtension library (not served by the package registry): the {lex:Loc} markup
// extension and LocExtension.ResolveLocalizedValue, which look a key "Assembly:Dictionary:Key" up in the
// named assembly's .resx resources in the culture of LocalizeDictionary. A key without assembly or
// dictionary takes the ResxLocalizationProvider defaults. Only the members the parts use.
using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Extensions")]
[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Providers")]
[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Engine")]
[assembly: XmlnsPrefix("http://wpflocalizeextension.codeplex.com", "lex")]

namespace WPFLocalizeExtension.Extensions
{
    public class LocExtension : MarkupExtension
    {
        public LocExtension()
        {
        }

        public LocExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public bool ResolveLocalizedValue(out string resolvedValue)
        {
            resolvedValue = null;
            string[] parts = (Key ?? string.Empty).Split(':');
            string key = parts[parts.Length - 1];
            string dictionary = parts.Length > 1 ? parts[parts.Length - 2] : ResxLocalizationProvider.Instance.DefaultDictionary;
            string assemblyName = parts.Length > 2 ? parts[parts.Length - 3] : ResxLocalizationProvider.Instance.DefaultAssembly;
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(dictionary) || string.IsNullOrEmpty(assemblyName))
                return false;

            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                ?? Assembly.Load(assemblyName);
            string resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n == dictionary + ".resources" || n.EndsWith("." + dictionary + ".resources"));
            if (resourceName == null)
                return false;

            var resourceManager = new ResourceManager(resourceName.Substring(0, resourceName.Length - ".resources".Length), assembly);
            resolvedValue = resourceManager.GetString(key, LocalizeDictionary.Instance.Culture);
            return resolvedValue != null;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string value;
            // This stub resolves the string once, at the moment the markup is read, and falls back
            // to the key text itself; the library's extension instead keeps the target property
            // updated whenever LocalizeDictionary's culture changes.
            return ResolveLocalizedValue(out value) ? value : Key;
        }
    }
}
