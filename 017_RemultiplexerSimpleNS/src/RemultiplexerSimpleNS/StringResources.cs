/*
 * Fixed English texts exposed as read-only static properties. One of them is a format string,
 * filled through string.Format.
 */
namespace RemultiplexerSimpleNS
{
    /// <summary>
    /// Texts of the messages and the about box.
    /// </summary>
    internal static class StringResources
    {
        public static string DeviceManager_NotConnected { get { return "Not connected to the graph scheduler."; } }
        /// <summary>
        /// The caller supplies the {0} value.
        /// </summary>
        public static string DeviceManager_Graph_UnableToCreateProcessing { get { return "Unable to create processing graph '{0}'."; } }
        public static string Scheduler_UnableToConnect { get { return "Unable to connect to the graph scheduler."; } }
        public static string ProgramDescription { get { return "Remultiplexes the programs of a transport stream, directly or through processing graphs."; } }
    }
}
