/*
 * Runs two paths against real objects. In the first, ObjectClass turns a settings XML string into
 * property-grid properties, which are edited through their descriptors, and GetXml is parsed again
 * to check the values that were written. In the second, the wrapper service and the scheduler are
 * hosted in-process on one loopback address. A template file is then loaded and a scheduler client
 * connects, fetches a server, creates a graph from the template and finds that graph again by
 * name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using DradaTia.PropertyGrid;
using SLGraphClient;
using Xunit;

namespace DradaTia.Tests
{
    public class GraphEditorTests
    {
        /// <summary>
        /// One Settings element with two Params. Mode has Enum children, so it is a list param
        /// whose stored Value "2" belongs to the name "HD". Bitrate has no Enum, so it is edited as
        /// plain text.
        /// </summary>
        const string Settings =
            "<Settings Id=\"1\" Name=\"Video\">" +
            "<Param ParamID=\"Mode\" Name=\"Mode\" Value=\"2\" Info=\"Output mode\"><Enum Name=\"SD\" Value=\"1\"/><Enum Name=\"HD\" Value=\"2\"/></Param>" +
            "<Param ParamID=\"Bitrate\" Name=\"Bitrate\" Value=\"4000\"/>" +
            "</Settings>";

        /// <summary>
        /// The property grid's path (PropertiesWindow, TitleEngineWindow, SplicerWindow): a list
        /// param shows its display names, an edit through the descriptor is written back as the
        /// stored value, and a read-only grid marks its properties read-only.
        /// </summary>
        [Fact]
        public void PropertyGridEditsSettingsXml()
        {
            // The third argument is false here, so the grid can be edited; the last assertion
            // passes true and checks read-only.
            ObjectClass settings = new ObjectClass(Settings, "Settings", false);
            PropertyDescriptorCollection properties = settings.GetProperties();
            Assert.Equal(2, properties.Count);
            PropertyDescriptor mode = properties["Mode"];
            // The category shown combines the Settings element's Id "1" and Name "Video".
            Assert.Equal("1 Video", mode.Category);
            // The grid shows the Enum name whose Value matches the stored "2", not the stored
            // number.
            Assert.Equal("HD", mode.GetValue(settings));
            // GetStandardValues returns a collection, so it is copied into an ArrayList to compare
            // it as an array in Enum order.
            Assert.Equal(new object[] { "SD", "HD" }, new System.Collections.ArrayList(mode.Converter.GetStandardValues(null)).ToArray());
            Assert.Equal("Mode", settings.GetDefaultProperty().DisplayName);

            // Setting the display name "SD" stores the matching Enum Value "1", as the XPath check
            // on Mode confirms.
            mode.SetValue(settings, "SD");
            properties["Bitrate"].SetValue(settings, "6000");
            XmlDocument xml = new XmlDocument();
            // GetXml gives back the edited document, which is parsed again so XPath can read each
            // Param's Value attribute.
            xml.LoadXml(settings.GetXml());
            Assert.Equal("1", xml.SelectSingleNode("/Settings/Param[@ParamID='Mode']/@Value").Value);
            Assert.Equal("6000", xml.SelectSingleNode("/Settings/Param[@ParamID='Bitrate']/@Value").Value);

            Assert.True(new ObjectClass(Settings, "Settings", true).GetProperties()["Bitrate"].IsReadOnly);
        }

        /// <summary>
        /// "Create graph from template": the template shipped beside the programs loads and the
        /// scheduler stand-in (with 026's service behind it) creates a graph from it.
        /// </summary>
        [Fact]
        public void TemplateCreatesGraph()
        {
            // Both service addresses are built from this one loopback address, and
            // SchedulerService is given the wrapper's net.tcp address so it can reach it.
            const string address = "127.0.0.21";
            // Using blocks dispose in reverse order, so the scheduler host closes before the
            // wrapper host it calls.
            using (var wrapper = new System.ServiceModel.ServiceHost(new SLGraphWrapper.GraphManager()))
            using (var host = SLGraphScheduler.Program.Start("http://" + address + ":8732/SLGraphScheduler",
                new SLGraphScheduler.SchedulerService(address, "net.tcp://" + address + ":8740/SLGraphWrapper")))
            {
                // The endpoint has to be added before Open, at the same net.tcp address that was
                // passed to SchedulerService.
                wrapper.AddServiceEndpoint(typeof(SLGraphWrapper.ISLGraphWrapper), new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None), "net.tcp://" + address + ":8740/SLGraphWrapper");
                wrapper.Open();
                SLGGraphTemplate template = new SLGGraphTemplate();
                // The template is read from Templates/Empty.xml under the test run's base
                // directory, so that file has to be copied next to the test binaries.
                Assert.Equal(HR.S_OK, template.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Empty.xml")));
                Assert.Equal("Empty", template.Name);

                SLGScheduler scheduler = new SLGScheduler();
                scheduler.Initialize(1033);
                // These client calls return 0 on success, so each step is asserted in turn.
                Assert.Equal(0, scheduler.ConnectWithException(address));
                SLGServer server;
                Assert.Equal(0, scheduler.GetServer("localhost", out server));
                SLGGraph graph;
                // CreateGraph already returns the graph, and GetGraphByName checks that the server
                // also registered it under the given name.
                Assert.Equal(0, server.CreateGraph("FromTemplate", template, out graph));
                Assert.Equal(0, server.GetGraphByName("FromTemplate", out graph));
                // The client disconnects before the using blocks close both hosts.
                scheduler.Disconnect();
            }
        }
    }
}
