namespace TelvaVo
{
    using System.Linq;
    using System.Windows.Forms;
    using SLGraphClient;

    /// <summary>
    /// Work on a base graph and the recording sub-graphs made from it ("&lt;base&gt;_&lt;n&gt;"): the
    /// configure session of the base graph, and copying its setup into the sub-graphs afterwards.
    /// </summary>
    public class GraphOperationHelper
    {
        /// <summary>
        /// Separates the base graph name from a sub-graph's number.
        /// </summary>
        public static string SpecSymbol { get; } = "_";

        /// <summary>
        /// Output filters that record to files.
        /// </summary>
        public static string[] ValidOutputFilters { get; } = { Properties.Resources.FilterName };

        private readonly SLGScheduler m_scheduler;
        private readonly SLGServer m_server;
        private readonly SLGGraph m_baseGraph;
        private readonly IWin32Window m_owner;

        public GraphOperationHelper(SLGScheduler scheduler, SLGServer server, SLGGraph baseGraph, IWin32Window owner)
        {
            m_scheduler = scheduler;
            m_server = server;
            m_baseGraph = baseGraph;
            m_owner = owner;
        }

        /// <summary>
        /// FilterName of the graph's first output device that records to files, else of its first
        /// output device; null when the graph has none or is null.
        /// </summary>
        public static string FindOutputFilterName(SLGGraph graph)
        {
            if (graph == null)
                return null;
            string xmlConfig;
            graph.GetXmlConfiguration(out xmlConfig);
            var filters = XmlFilterNames(xmlConfig);
            return filters.FirstOrDefault(f => ValidOutputFilters.Any(v => string.Compare(v, f, true) == 0)) ?? filters.FirstOrDefault();
        }

        private static string[] XmlFilterNames(string xmlConfig)
        {
            try
            {
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml(xmlConfig);
                return doc.DocumentElement.SelectNodes(XmlTags.OutputDevice).Cast<System.Xml.XmlNode>()
                    .Select(n => XmlHelper.GetAttributeByName(n, XmlTags.FilterName)?.Value).Where(n => n != null).ToArray();
            }
            catch
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Id of the graph's output device, which its sub-graphs share; null when there is none.
        /// </summary>
        public static string GetOutputDeviceId(SLGGraph graph)
        {
            if (graph == null)
                return null;
            string xmlConfig;
            graph.GetXmlConfiguration(out xmlConfig);
            return XmlGraphConfigParser.GetOutputDeviceId(xmlConfig);
        }

        /// <summary>
        /// Opens the configure session of the base graph; false (after a message) when the server
        /// refuses, for example while the graph runs.
        /// </summary>
        public bool beginBaseGraphConfigure2()
        {
            if (m_baseGraph == null || m_baseGraph.BeginConfigure() != HR.S_OK)
            {
                showLastError();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ends the session, keeping the changes only when bSave is true.
        /// </summary>
        public bool endBaseGraphConfigure2(bool bSave)
        {
            return m_baseGraph != null && m_baseGraph.EndConfigure(bSave) == HR.S_OK;
        }

        /// <summary>
        /// Gives every sub-graph of the base graph the base graph's configuration, keeping the
        /// sub-graph's own name and output file. Returns the number of sub-graphs that refused.
        /// </summary>
        public int updateSubgraphsConfiguration()
        {
            if (m_baseGraph == null || m_server == null)
                return 0;
            int failed = 0;
            lock (m_scheduler)
            {
                m_server.UpdateGraphs();
                string baseXml;
                m_baseGraph.GetXmlConfiguration(out baseXml);
                string filterName = FindOutputFilterName(m_baseGraph);
                string prefix = m_baseGraph.Name + SpecSymbol;
                foreach (SLGGraph graph in m_server.EnumerateGraphs().Where(g => g != null && g.Name != m_baseGraph.Name && g.Name.StartsWith(prefix)).ToList())
                {
                    string xml;
                    graph.GetXmlConfiguration(out xml);
                    string fileName = XmlGraphConfigParser.getDeviceFileName(xml, FindOutputFilterName(graph));
                    string newXml = XmlGraphConfigParser.setGraphName(baseXml, graph.Name);
                    if (!string.IsNullOrEmpty(fileName))
                        newXml = XmlGraphConfigParser.setDeviceFileName(newXml, filterName, fileName);
                    if (graph.SetXmlConfiguration(newXml) != HR.S_OK)
                        failed++;
                }
            }
            return failed;
        }

        private void showLastError()
        {
            int code;
            string description, details;
            if (m_baseGraph != null)
            {
                m_baseGraph.GetLastErrorInfo(out code, out description, out details);
                MessageBox.Show(m_owner, details ?? description, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
