using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Xml.Linq;

namespace LngsGenerator
{
    /// <summary>
    /// Turns the localization XML into the program's string resources:
    /// &lt;Languages&gt;&lt;Language Number="1" Culture="ru" Name="Russian"&gt;&lt;String Key="Btn_Ok"&gt;OK&lt;/String&gt;...&lt;/Language&gt;...&lt;/Languages&gt;.
    /// The language whose Number is the localization number is written to the output file itself (the
    /// neutral resources, e.g. Strings.resx); every other language goes beside it as a satellite file named
    /// after its Culture (Strings.en.resx).
    /// </summary>
    public class LanguagesAndStringsGenerator
    {
        public void GenerateLanguagesAndStrings(string localizationXmlPath, int localizationNumber, string localizationStringsPath)
        {
            XElement[] languages = XDocument.Load(localizationXmlPath).Root.Elements("Language").ToArray();
            if (!languages.Any(l => (int?)l.Attribute("Number") == localizationNumber))
                throw new ArgumentException(String.Format("{0} has no language number {1}.", localizationXmlPath, localizationNumber));

            string folder = Path.GetDirectoryName(Path.GetFullPath(localizationStringsPath));
            foreach (XElement language in languages)
            {
                string path = localizationStringsPath;
                if ((int?)language.Attribute("Number") != localizationNumber)
                    path = Path.Combine(folder, Path.GetFileNameWithoutExtension(localizationStringsPath) + "." +
                        (string)language.Attribute("Culture") + Path.GetExtension(localizationStringsPath));

                using (ResXResourceWriter writer = new ResXResourceWriter(path))
                {
                    foreach (XElement str in language.Elements("String"))
                        writer.AddResource((string)str.Attribute("Key"), str.Value);
                }
                Console.WriteLine("{0} ({1}): {2}", (string)language.Attribute("Name"), (string)language.Attribute("Number"), path);
            }
        }
    }
}
