/*
 * Reads a CSV file with CsvHelper and turns each data cell into a named XAML parameter. The first
 * row is the header; its "i:" or "s:" prefixes are stripped in place. Each later row with as many
 * fields as the header gives one parameter per column. The parameter id is built from the row
 * number and the header, and the pair is passed to `TitleWindowHelper.AddXamlParam` with the path
 * manager and window. Argument checks throw, but parsing and reading errors are only logged, and
 * only if a logger has been set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using CsvHelper;
using CsvHelper.Configuration;

namespace TitlePluginsInterfaces
{
    public class CSVXamlParamsSource
    {
        #region Private members
        /// <summary>
        /// Optional; null until `SetLogger` is called, which is why every use goes through `?.`.
        /// </summary>
        private ILogger _logger;
        #endregion
        #region Public properties
        public IPathManager PathMgr { get; private set; }
        #endregion
        #region Constructors
        public CSVXamlParamsSource(IPathManager pathMgr)
        {
            if (pathMgr == null)
                throw new ArgumentNullException("pathMgr");
            PathMgr = pathMgr;
        }
        #endregion
        #region Public methods
        public void SetLogger(ILogger logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Parses CSV file and fills structure with params values
        /// </summary>
        public void LoadAndPrepareParams(string csvFileName, string delimiter, char quote,
            IUIElementsContainer wnd, Dictionary<string, string> xamlParams)
        {
            // These checks sit outside the try block, so bad arguments still throw instead of
            // being logged.
            if (string.IsNullOrEmpty(csvFileName))
                throw new ArgumentException("CSV file name is empty");
            if (wnd == null)
                throw new ArgumentNullException("wnd");
            if(xamlParams == null)
                throw new ArgumentNullException("xamlParams");
            Configuration configuration = new Configuration
            {
                Delimiter = delimiter, Quote = quote
            };
            // Rows processed before an error keep the parameters they have already added; the
            // catch blocks only log and return.
            try
            {
                string[] csvHeaders = null;
                using (StreamReader reader = File.OpenText(csvFileName))
                {
                    using (CsvReader csvReader = new CsvReader(reader, configuration))
                    {
                        // read one csv record (row) at a time
                        int recordNum = 0;
                        // A null record means end of data. An empty file therefore ends the loop
                        // at once and adds nothing.
                        while (true)
                        {
                            string[] csvRecord = csvReader.Parser.Read();
                            if (csvRecord == null) break; // End of data
                            // Record 0 is the header, so data rows are numbered from 1 in the
                            // parameter ids.
                            if(recordNum == 0)
                            { // header
                                csvHeaders = csvRecord;
                                ProcessCSVHeader(csvHeaders);
                            }
                            else
                            { // record
                                ProcessCSVRecord(recordNum, csvRecord, csvHeaders, wnd, xamlParams);
                            }
                            recordNum++;
                        }
                    }
                }
            }
            catch(ParserException pex)
            {
                _logger?.LogText("Error during csv parsing. " + pex.Message + ".");
            }
            catch (ReaderException rex)
            {
                _logger?.LogText("Error during csv reading. " + rex.Message + ".");
            }
            catch(Exception ex)
            {
                _logger?.LogText("Error during csv preparation. " + ex.Message + ".");
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Strips one leading "i:" or "s:" from each header, e.g. "s:Team" becomes "Team". The
        /// array is changed in place, so the caller's `csvHeaders` holds the stripped names.
        /// </summary>
        private void ProcessCSVHeader(string[] headers)
        {
            for (int i = 0; i < headers.Length; i++)
            {
                if (headers[i].StartsWith("i:") || headers[i].StartsWith("s:"))
                    headers[i] = headers[i].Substring(2);
            }
        }
        /// <summary>
        /// Processes data line of the CSV table
        /// </summary>
        /// <param name="recordNum">Record number</param>
        private void ProcessCSVRecord(int recordNum, string[] csvRecord, string[] csvHeaders, 
            IUIElementsContainer wnd, Dictionary<string, string> xamlParams)
        {
            // A row whose field count differs from the header is skipped as a whole, not padded or
            // truncated.
            if (csvHeaders.Length != csvRecord.Length)
                return; // row is different than header

            for (int i = 0; i < csvHeaders.Length; i++)
            {
                // Header "Team" in data row 2 gives the id "CSV_2_Team".
                string paramId = string.Format(s_csvParamTemplate, recordNum, csvHeaders[i]);
                TitleWindowHelper.AddXamlParam(PathMgr, wnd, xamlParams, paramId, csvRecord[i]);
            }
        }
        #endregion

        #region Private data
        private static readonly string s_csvParamTemplate = "CSV_{0}_{1}";
        #endregion
    }
}
