/*
 * Writes vote counts to an XML file and puts it in place through a temporary file, retrying the
 * swap when it fails. GenerateFile turns each variant into a line element holding its number and
 * call count. It saves the document without an XML declaration into tmp.xml beside the target,
 * then moves or replaces that file into the target, keeping the previous content as backup.xml.
 * Failures that remain after the retries are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System.Threading;

using DRANEZA.Common.Log;
using ZalviRa.Models;

namespace ZalviRa.Helpers
{
    class StatisticFileGenerator
    {
        #region implementation

        private Logger _logger = LogManager.Logger;

        public Logger Logger { get { return _logger; } }

        public void GenerateFile(string fileName, List<VariantModelBase> variants)
        {
            XDocument doc = new XDocument();

            XElement root = new XElement("SLTelephoneStatistics", variants.Select(v => new XElement("line",
                    new XAttribute("number", v.Number),
                    new XAttribute("calls", v.VoteCount))));

            doc.Add(root);

            string tmpFileName = Path.Combine(Path.GetDirectoryName(fileName), "tmp.xml");
            string backupFileName = Path.Combine(Path.GetDirectoryName(fileName), "backup.xml");

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;

            using (FileStream fs = File.Create(tmpFileName))
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(fs, settings))
                {
                    doc.Save(xmlWriter);
                }
            }

            Exception exception = null;

            int TryCount = 0;

            do
            {
                exception = null;

                try
                {
                    // Move is used when there is no target yet, because File.Replace needs an
                    // existing destination file.
                    if (!File.Exists(fileName))
                    {
                        File.Move(tmpFileName, fileName);
                    }
                    else
                    {
                        File.Replace(tmpFileName, fileName, backupFileName, true);
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                    ++TryCount;

                    // With ReplaceTryCount at 10, the loop makes at most ten attempts and waits
                    // 100 ms after each failure, about one second in all.
                    Thread.Sleep(100);
                }
            }
            while (exception != null && TryCount < ReplaceTryCount);

            if (exception != null)
            {
                Logger.LogException(exception, true, "Unable to generate SLTelephone file. " + fileName);
            }
        }

        #endregion

        #region data

        private static readonly int ReplaceTryCount = 10;

        #endregion
    }
}
