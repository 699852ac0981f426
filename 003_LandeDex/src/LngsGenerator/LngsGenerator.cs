/*
 * A console tool asks in turn for the localization XML file, the localization number and the
 * output file path, then passes all three to LanguagesAndStringsGenerator. It stops as soon as any
 * answer is empty or "exit". Each question repeats until its answer passes a check: an existing
 * file, a number of at least 1, or a path whose folder exists. Typed paths go through FixPath,
 * which matches separators to the platform and strips quotes.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using Microsoft.Win32;

namespace LngsGenerator
{
    class LngsGenerator
    {
        static void Main(string[] args)
        {
            string localizationXmlPath = null;

            if (!GetLocalizationXmlPath(
                out localizationXmlPath
                ))
                return;

            int localizationNumber;
            if (!GetLocalizationNumber(out localizationNumber))
                return;

            string localizationStringsPath;
            if (!GetLocalizationStringsPath(out localizationStringsPath))
                return;

            LanguagesAndStringsGenerator languagesAndStringsGenerator = new LanguagesAndStringsGenerator();
            languagesAndStringsGenerator.GenerateLanguagesAndStrings(localizationXmlPath, localizationNumber, localizationStringsPath);
        }

        static bool GetLocalizationXmlPath(out string localizationXmlPath)
        {
            localizationXmlPath = null;
            // Repeats until the path names an existing file; a wrong path asks again.
            while (!FileExists(localizationXmlPath))
            {
                if (File.Exists("..\\..\\RenbeNix\\Localization_Lngs.xml"))
                    localizationXmlPath = "..\\..\\RenbeNix\\Localization_Lngs.xml";
                else if(File.Exists("..\\..\\..\\RenbeNix\\Localization_Lngs.xml"))
                    localizationXmlPath = "..\\..\\..\\RenbeNix\\Localization_Lngs.xml";

                DisplayMessage("Введите полный путь xml-файла локализации (для выхода введите exit):");
                localizationXmlPath = Console.ReadLine();
                // Empty input or "exit" in any case cancels, and Main then returns without
                // generating.
                if(String.IsNullOrEmpty(localizationXmlPath) || "exit".Equals(localizationXmlPath, StringComparison.OrdinalIgnoreCase))
                    return false;

                localizationXmlPath = FixPath(localizationXmlPath);
            }
            return true;
        }

        static bool GetLocalizationNumber(out int localizationNumber)
        {
            localizationNumber = 0;
            // Each pass first reads the number from a file at the relative location; only if that
            // yields less than 1 is the user asked.
            while (localizationNumber < 1)
            {
                if (File.Exists("..\\..\\RenbeNix\\AssemblyInfo.cs"))
                    localizationNumber = ReadLocalizationNumber(
                        "..\\..\\RenbeNix\\AssemblyInfo.cs");
                else if (File.Exists("..\\..\\..\\RenbeNix\\AssemblyInfo.cs"))
                    localizationNumber = ReadLocalizationNumber(
                        "..\\..\\..\\RenbeNix\\AssemblyInfo.cs");

                if (localizationNumber < 1)
                {
                    System.Console.WriteLine("Введите номер локализации Number кода Russian (m_number) (для выхода введите exit):");
                    string localizationNumberString = Console.ReadLine();
                    if (String.IsNullOrEmpty(localizationNumberString) || "exit".Equals(localizationNumberString, StringComparison.OrdinalIgnoreCase))
                        return false;

                    // Non-numeric input becomes 0 and so asks again; so does 0 or a negative
                    // number.
                    if (!Int32.TryParse(localizationNumberString, out localizationNumber))
                        localizationNumber = 0;
                }
            }
            return true;
        }

        private static int ReadLocalizationNumber(string path)
        {
            // A missing file gives 0, which makes the caller prompt; otherwise the number comes
            // from AssemblyInfo/Version/m_number.
            XDocument assemblyInfo = ReadXml(path);
            if (assemblyInfo == null)
                return 0;
            return Convert.ToInt32(assemblyInfo.Element("AssemblyInfo").Element("Version").Element("m_number").Value);
        }

        static bool GetLocalizationStringsPath(out string localizationStringsPath)
        {
            localizationStringsPath = null;
            // Only the folder of the typed path must exist; e.g. C:\out\strings.cs is accepted if
            // C:\out exists, even when the file does not.
            while (localizationStringsPath == null ||
                   localizationStringsPath.Length == 0 ||
                   !Directory.Exists(new FileInfo(localizationStringsPath).DirectoryName))
            {
                if (Directory.Exists("..\\..\\RenbeNix"))
                    localizationStringsPath = "..\\..\\RenbeNix";
                else if (Directory.Exists("..\\..\\..\\RenbeNix"))
                    localizationStringsPath = "..\\..\\..\\RenbeNix";

                System.Console.WriteLine("Введите полный путь выходного файла (включая имя файла) (для выхода введите exit):");
                localizationStringsPath = Console.ReadLine();
                if (String.IsNullOrEmpty(localizationStringsPath) || "exit".Equals(localizationStringsPath, StringComparison.OrdinalIgnoreCase))
                    return false;
                localizationStringsPath = FixPath(localizationStringsPath);
            }
            return true;
        }
        

        private static XDocument ReadXml(string path)
        {
            if (!File.Exists(path))
                return null;
            return XDocument.Load(path);
        }

        private static string FixPath(string path)
        {
            // Separators are made to fit the platform, and quotes are removed so a pasted quoted
            // path works: "C:/a/b.xml" with quotes becomes C:\a\b.xml on Windows.
            if (Environment.OSVersion.ToString().Contains("Unix"))
                path = path.Replace("\\", "/");
            else
                path = path.Replace("/", "\\");
            return path.Replace("\"", null);
        }

        private static void DisplayMessage(string message)
        {
            Console.ForegroundColor = ConsoleColor.Blue;
            Console.WriteLine(message);
            // Leaves the console text green for what follows.
            Console.ForegroundColor = ConsoleColor.Green;
        }

        private static bool FileExists(string filePath)
        {
            // Null and empty paths are rejected before File.Exists is called.
            return filePath != null &&
                   filePath.Length > 0 &&
                   File.Exists(filePath);
        }
    }
}
