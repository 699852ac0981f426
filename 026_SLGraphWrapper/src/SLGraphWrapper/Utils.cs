/*
 * Interop helpers that free native resources. One empties an AMMediaType's format block and
 * interface pointer. The other looks up an object in a named engine graph and writes its
 * statistics into a result node, releasing every COM reference it took.
 */
using SLGraphServiceLib;
using System;
using System.Runtime.InteropServices;

namespace SLGraphWrapper
{
    internal class Utils
    {
        /// <summary>
        /// Ignores null. Each freed field is reset, so a second call on the same instance frees
        /// nothing twice. The format block is freed only when formatSize is nonzero, so a pointer
        /// with a zero size is left untouched.
        /// </summary>
        public static void FreeAMMediaType(AMMediaType mediaType)
        {
            if (mediaType != null)
            {
                if (mediaType.formatSize != 0)
                {
                    Marshal.FreeCoTaskMem(mediaType.formatPtr);
                    mediaType.formatSize = 0;
                    mediaType.formatPtr = IntPtr.Zero;
                }
                if (mediaType.unkPtr != IntPtr.Zero)
                {
                    Marshal.Release(mediaType.unkPtr);
                    mediaType.unkPtr = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// The engine's statistics of one object of the named graph, which find looks up there (a new
        /// reference, released here, when owned); an object the engine graph does not hold
        /// (not built: a configuration graph) is refused.
        /// </summary>
        public static bool GetStatistics(string graphName, Func<SLGraphInstanceLib.ISLGraph, object> find, bool owned, string name, System.Xml.XmlNode xmlResult)
        {
            ISLGraphMgr slGraphMgr = new SLGraphMgr();
            SLGraphInstanceLib.ISLGraph slGraph = null;
            object slObject = null;
            try
            {
                slGraph = slGraphMgr.GetGraphByName(graphName) as SLGraphInstanceLib.ISLGraph;
                // find is called only when the graph exists. A missing graph and a missing object
                // both produce error code 7 and false.
                slObject = (slGraph != null) ? find(slGraph) : null;
                if (slObject == null)
                {
                    XmlHelper.AddErrorDescription(xmlResult, 7, name + " is not running in the engine.");
                    return false;
                }
                // Statistics come from the graph through its ISLDeviceStatistics interface, with
                // the found object passed in.
                XmlHelper.AppendAttribute(xmlResult, "Statistics", (slGraph as SLGraphInstanceLib.ISLDeviceStatistics).GetStatistics(slObject));
                return true;
            }
            finally
            {
                // Released in the order object, graph, manager. The object is released only when
                // owned is true.
                if (owned && slObject != null && Marshal.IsComObject(slObject)) Marshal.ReleaseComObject(slObject);
                if (slGraph != null && Marshal.IsComObject(slGraph)) Marshal.ReleaseComObject(slGraph);
                if (Marshal.IsComObject(slGraphMgr)) Marshal.ReleaseComObject(slGraphMgr);
            }
        }
    }
}
