/*
 * Builds one program from its XML element. The constructor resolves the referenced input device
 * through the owning graph and parses the program number. It turns each Stream child into an
 * SLGStream whose Info text collects that stream's Param children. Nothing changes after
 * construction, and the streams are exposed through two enumerator forms.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Runtime.InteropServices;

namespace SLGraphClient
{
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("SLGraphClient.SLGScheduleTask")]
    [Guid("8B3C4EE8-78EA-4a34-8A13-25266DCD3C7D")]
    public class SLGProgram : ISLGProgram
    {
        private UInt32              _index;
        private SLGInputDevice      _inputDevice;
        private List<SLGStream>     _streams = new List<SLGStream>();

        #region ISLGProgram Members

        internal SLGProgram(SLGGraph graph, XmlNode xmlProgram)
        {
            // The device id is resolved by graph.GetInputDeviceById, so the graph must already
            // hold its input devices when programs are built.
            _inputDevice = graph.GetInputDeviceById(XmlHelper.GetAttributeByName(xmlProgram, XmlTags.InputDevice).Value);
            // Convert.ToUInt32 throws on text that is not a non-negative whole number in range,
            // and that aborts the whole constructor.
            _index = Convert.ToUInt32(XmlHelper.GetAttributeByName(xmlProgram, XmlTags.Number).Value);
            foreach(XmlNode xmlStream in xmlProgram.ChildNodes)
            {
                if(xmlStream.NodeType == XmlNodeType.Element && String.Compare(xmlStream.Name, XmlTags.Stream, true) == 0)
                {
                    SLGStream newStream = new SLGStream(xmlStream);

                    foreach(XmlNode xmlParam in xmlStream.ChildNodes)
                    {
                        if(xmlParam.NodeType == XmlNodeType.Element && String.Compare(xmlParam.Name, XmlTags.Param, true) == 0)
                        {
                            try
                            {
                                // Appends "name: value; " for each Param, so params a=1 and b=2
                                // add "a: 1; b: 2; " to Info. A Param whose attributes can't be
                                // read is skipped by the empty catch, and the rest are still
                                // added.
                                newStream.Info += XmlHelper.GetAttributeByName(xmlParam, XmlTags.Name).Value + ": " + 
                                                  XmlHelper.GetAttributeByName(xmlParam, XmlTags.Value).Value + "; ";
                            }
                            catch
                            {
                            }
                        }
                    }

                    _streams.Add(newStream);
                }
            }
        }

        public UInt32 Index
        {
            get { return _index; }
        }

        public SLGInputDevice InputDevice
        {
            get { return _inputDevice; }
        }

        public override string ToString()
        {
            return _index.ToString();
        }

        public IEnumerator<SLGStream> GetStreamsEnumerator()
        {
            return _streams.GetEnumerator();
        }

        /// <summary>
        /// The non-generic, out-parameter form always returns 0 and hands back an enumerator over
        /// the same stream list.
        /// </summary>
        public int GetStreamsEnumerator(out System.Collections.IEnumerator streamEnum)
        {
            streamEnum = _streams.GetEnumerator();
            return 0;
        }
        #endregion
    }
}
