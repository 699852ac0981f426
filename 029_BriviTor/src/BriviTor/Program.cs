/*
 * Entry point that upgrades stored settings, reads command-line switches and an optional file
 * name, and runs the main form. Because the loop repeats while the Language setting differs from
 * its value before the run, changing the language inside the form closes it and reopens a fresh
 * main form with the same arguments.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace BriviTor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(true);

            LoadFile.DoUpgrade(Properties.Settings.Default);

            int oldlang;

            do
            {
                oldlang = Properties.Settings.Default.Language;

                string file = "";
                bool isFIBA = false;
                bool isSaved = true;

                for (int i = 0; i < args.Length; i++)
                {
                    // Arguments starting with '/' or '-' are switches: "F" or "FIBA" in any case
                    // sets isFIBA, and "U" clears isSaved; other switches are ignored.
                    if ("/-".ToCharArray().Contains(args[i][0]))
                    {
                        string s = args[i].Substring(1);
                        if (string.Equals(s, "FIBA", StringComparison.InvariantCultureIgnoreCase) || string.Equals(s, "F", StringComparison.InvariantCultureIgnoreCase))
                        {
                            isFIBA = true;
                        }
                        if (string.Equals(s, "U", StringComparison.CurrentCultureIgnoreCase))
                        {
                            isSaved = false;
                        }
                    }
                    else if (!args[i].StartsWith("/", true, Application.CurrentCulture) && string.IsNullOrEmpty(file))
                    {
                        // Only the first non-switch argument is taken as the file; later ones are
                        // ignored.
                        file = args[i];
                    }
                }
                using (var form = new Form1(file, isFIBA, isSaved))
                {
                    // The form is disposed after each run, so the next pass creates a fresh one.
                    Application.Run(form);
                }
            } while (Properties.Settings.Default.Language != oldlang);
        }
    }
}
