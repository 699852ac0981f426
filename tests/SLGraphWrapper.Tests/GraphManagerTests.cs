/*
 * Exercises GraphManager end to end by sending XML object and request pairs within one session.
 * The constructor opens a fresh session, and xUnit builds a new instance for each test, so no
 * session is shared between tests. Call forwards a request through ProcessRequest and parses the
 * reply even when it fails, so tests can read attributes such as MessageCode and Details. Ok adds
 * an assertion of success on top of Call. CreateGraph builds a graph from the Input and Output
 * templates and returns its random name, which GraphObj then turns into the object element for
 * later requests.
 */
using System;
using System.Xml;
using SLGraphWrapper;
using Xunit;

public class GraphManagerTests
{
    /// <summary>
    /// A format string: {0} sits inside Program and receives per-test content, such as an
    /// OutputDevice mapping or an Encoder element. It must stay free of other braces or
    /// string.Format throws.
    /// </summary>
    const string Input = "<InputDevice Id='in1' FilterName='SLNetSource' TypeDevice='4' SubtypeDevice='0'><Settings Address='239.0.0.1' />" +
                         "<Program Id='p1' Number='1'><Stream PID='256' Type='AVC Video' Use='1' />{0}</Program></InputDevice>";
    const string Output = "<OutputDevice Id='out1' FilterName='SLNetRender' TypeDevice='4' />";

    /// <summary>
    /// Each test gets its own manager and a GUID session id, so graphs and sessions from different
    /// tests cannot collide by name.
    /// </summary>
    readonly GraphManager _manager = new GraphManager();
    readonly string _session = Guid.NewGuid().ToString();

    public GraphManagerTests()
    {
        // Every test starts with an open session; RequestsNeedAnOpenSession closes it to check the
        // failure path.
        Assert.True(_manager.OpenSession(_session, 60));
    }

    /// <summary>
    /// Returns ProcessRequest's success flag, but still loads the reply text as XML so failed
    /// replies can be inspected; a reply that is not XML makes LoadXml throw.
    /// </summary>
    bool Call(string obj, string request, out XmlElement result)
    {
        string text;
        bool ok = _manager.ProcessRequest(_session, obj, request, out text);
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(text);
        result = doc.DocumentElement;
        return ok;
    }

    XmlElement Ok(string obj, string request)
    {
        XmlElement result;
        // The reply's OuterXml is the assertion message, so a failing request shows what the
        // server answered.
        Assert.True(Call(obj, request, out result), result.OuterXml);
        return result;
    }

    static string GraphObj(string name) { return "<Graph Graph='" + name + "' />"; }

    /// <summary>
    /// Random graph names keep graphs apart. For example, with programContent "" the Program holds
    /// only the PID 256 stream from Input.
    /// </summary>
    string CreateGraph(string purpose, string programContent)
    {
        string name = Guid.NewGuid().ToString();
        Ok(GraphObj(name), "<Request Request='CreateGraph' CreationPurpose='" + purpose + "'><Graph>" + string.Format(Input, programContent) + Output + "</Graph></Request>");
        return name;
    }

    [Fact]
    public void RunningGraphStartsReportsStateAndStops()
    {
        // With purpose Running the graph is already running after creation; Stop then moves
        // GetState to Stopped.
        string name = CreateGraph("Running", "<OutputDevice Id='out1' Number='1' Name='One' PID='100'><Stream Id='256' PID='4000' /></OutputDevice>");
        Assert.Equal("Running", Ok(GraphObj(name), "<Request Request='GetState' />").GetAttribute("State"));
        Ok(GraphObj(name), "<Request Request='Stop' />");
        Assert.Equal("Stopped", Ok(GraphObj(name), "<Request Request='GetState' />").GetAttribute("State"));
    }

    [Fact]
    public void RunningGraphWithoutLicenceForItsEncoderIsDeletedWithCode4()
    {
        string name = Guid.NewGuid().ToString();
        string encoder = "<Encoder Id='e1'><Video Type='AVC' /><Audio Type='MPEG1_L2' /></Encoder>";
        XmlElement result;
        // Creating a Running graph whose program holds an encoder fails with MessageCode 4. The
        // graph is then gone from the service's own manager, and a later request on its name fails
        // with code 7.
        Assert.False(Call(GraphObj(name), "<Request Request='CreateGraph' CreationPurpose='Running'><Graph>" + string.Format(Input, encoder) + "</Graph></Request>", out result));
        Assert.Equal("4", result.GetAttribute("MessageCode"));
        Assert.Null(new SLGraphServiceLib.SLGraphMgr().GetGraphByName(name));
        Assert.False(Call(GraphObj(name), "<Request Request='GetState' />", out result));
        Assert.Equal("7", result.GetAttribute("MessageCode"));
    }

    [Fact]
    public void RequestsNeedAnOpenSession()
    {
        // After the session closes, even a server-level request fails, with the same code 7 that
        // an unknown graph gives.
        Assert.True(_manager.CloseSession(_session));
        XmlElement result;
        Assert.False(Call("<Server Server='local' />", "<Request Request='ListLicences' />", out result));
        Assert.Equal("7", result.GetAttribute("MessageCode"));
    }

    [Fact]
    public void ParseProgramListsProgramsStreamsAndTheirFormats()
    {
        string name = CreateGraph("Configuration", "");
        XmlElement result = Ok(GraphObj(name), "<Request Request='ParseProgram' />");
        // Stream PID 257 is not in the Input XML, so its entry and params come from parsing the
        // source, not from the request.
        XmlNode stream = result.SelectSingleNode("Program[@Number='1' and @InputDevice='in1']/Stream[@PID='256']");
        Assert.Equal("AVC Video", stream.Attributes["Type"].Value);
        Assert.Equal("Program 1", stream.Attributes["Name"].Value);
        Assert.Equal("1920", stream.SelectSingleNode("Param[@Name='Width']/@Value").Value);
        Assert.Equal("25.00 fps", stream.SelectSingleNode("Param[@Name='Frame rate']/@Value").Value);
        Assert.Equal(2, stream.SelectNodes("Substream").Count);
        XmlNode audio = result.SelectSingleNode("Program/Stream[@PID='257']");
        Assert.Equal("Mpeg1 audio - Layer 2", audio.SelectSingleNode("Param[@Name='Type']/@Value").Value);
        Assert.Equal("192.00 Kbit/sec", audio.SelectSingleNode("Param[@Name='Bitrate']/@Value").Value);
    }

    [Fact]
    public void GraphDevicesCpuUsageTransactionsAndChanges()
    {
        // A graph loaded from the configuration another one reports has no changes.
        string saved = Ok(GraphObj(CreateGraph("Configuration", "")), "<Request Request='GetConfiguration' />").InnerXml;
        // saved is the inner XML of another graph's GetConfiguration reply and becomes the body of
        // a Check creation request.
        string name = Guid.NewGuid().ToString();
        string graph = GraphObj(name);
        Ok(graph, "<Request Request='CreateGraph' CreationPurpose='Check'>" + saved + "</Request>");
        Assert.Equal("False", Ok(graph, "<Request Request='CheckChanges' />").GetAttribute("Changed"));

        // The priority set here is read back unchanged.
        Ok(graph, "<Request Request='SetCPUUsage' ProcessPriority='128' ProcessAffinityMask='1' />");
        Assert.Equal("128", Ok(graph, "<Request Request='GetCPUUsage' />").GetAttribute("ProcessPriority"));

        // Inside the transaction the added devices are visible at once and CheckChanges reports
        // True. CancelTransaction rolls both back, leaving one input device.
        Ok(graph, "<Request Request='BeginTransaction' />");
        Ok(graph, "<Request Request='AddOutputDevice'><OutputDevice Id='out2' FilterName='SLWMEWriter' TypeDevice='0' /></Request>");
        Ok(graph, "<Request Request='AddInputDevice'><InputDevice Id='in2' FilterName='SLCapture' TypeDevice='2' /></Request>");
        Assert.Equal(2, Ok(graph, "<Request Request='ListOutputDevices' />").SelectNodes("OutputDevice").Count);
        Assert.Equal("True", Ok(graph, "<Request Request='CheckChanges' />").GetAttribute("Changed"));
        Ok(graph, "<Request Request='CancelTransaction' />");
        Assert.Equal(1, Ok(graph, "<Request Request='ListInputDevices' />").SelectNodes("InputDevice").Count);

        // Outside any transaction the removal is kept, so no output device remains; Cast turns the
        // XmlNodeList into an enumerable for Assert.Empty.
        Ok(graph, "<Request Request='RemoveOutputDevice'><OutputDevice Id='out1' /></Request>");
        Assert.Empty(Ok(graph, "<Request Request='ListOutputDevices' />").SelectNodes("OutputDevice").Cast());
    }

    [Fact]
    public void InputDeviceProgramAndEncoderRequests()
    {
        string name = CreateGraph("Configuration", "");
        // Devices are addressed by their Id together with the owning graph's name.
        string device = "<InputDevice Id='in1' Graph='" + name + "' />";
        Assert.Contains("239.0.0.1", Ok(device, "<Request Request='GetConfiguration' />").GetAttribute("Configuration"));
        Assert.Contains("Component=\"InputDevice\"", Ok(device, "<Request Request='GetStatistics' />").GetAttribute("Statistics"));
        // After SetClocks, the graph configuration marks the device with HasClocks='True'.
        Ok(device, "<Request Request='SetClocks' />");
        Assert.NotNull(Ok(GraphObj(name), "<Request Request='GetConfiguration' />").SelectSingleNode("Graph/InputDevice[@HasClocks='True']"));
        Ok(GraphObj(name), "<Request Request='ParseProgram' />");
        // AddProgram runs after ParseProgram and takes the program Number. The Id it returns is
        // what addresses the program in the following requests.
        string programId = Ok(device, "<Request Request='AddProgram' Number='1' />").SelectSingleNode("Program/@Id").Value;

        string program = "<Program Id='" + programId + "' InputDevice='in1' Graph='" + name + "' />";
        // The two streams are the declared PID 256 and the parsed PID 257.
        Assert.Equal(2, Ok(program, "<Request Request='GetStreamsInfo' />").SelectNodes("Stream").Count);
        string encoderId = Ok(program, "<Request Request='AddEncoder'><Video Type='AVC' Preset='HD' /><Audio Type='MPEG1_L2' /></Request>")
            .SelectSingleNode("Encoder/@Id").Value;

        string encoder = "<Encoder Id='" + encoderId + "' Graph='" + name + "' />";
        Assert.Equal("HD", Ok(encoder, "<Request Request='GetConfiguration' />").SelectSingleNode("Video/@Preset").Value);
        XmlElement result;
        // Putting an audio type in Video makes SetConfiguration fail, and the reason comes back in
        // Details.
        Assert.False(Call(encoder, "<Request Request='SetConfiguration'><Video Type='MPEG1_L2' /><Audio Type='MPEG1_L2' /></Request>", out result));
        Assert.Equal("Unknown video encoder type.", result.GetAttribute("Details"));
    }

    [Fact]
    public void DeviceLicenceAndEncoderListsAndPresets()
    {
        string server = "<Server Server='local' />";
        // The local server lists SLNetSource first and offers seven output devices, no licences
        // and an AVC encoder with an HD preset.
        Assert.Equal("SLNetSource", Ok(server, "<Request Request='ListInputDevices' />").SelectSingleNode("InputDevice/@FilterName").Value);
        Assert.Equal(7, Ok(server, "<Request Request='ListOutputDevices' />").SelectNodes("OutputDevice").Count);
        Assert.Empty(Ok(server, "<Request Request='ListLicences' />").ChildNodes.Cast());
        Assert.NotNull(Ok(server, "<Request Request='ListEncoders' />").SelectSingleNode("Encoder[@Id='AVC' and @Type='Video']/Preset[@Id='HD']"));
        // With Language de-DE the preset reports its display name as "HD 1080i".
        XmlElement preset = Ok(server, "<Request Request='GetEncoderPresetConfig' Encoder='AVC' Preset='HD' Language='de-DE' />");
        Assert.Equal("HD 1080i", preset.GetAttribute("Name"));
        Assert.NotNull(preset.SelectSingleNode("Transformation/Settings[@Result='Simple']"));
    }
}

/// <summary>
/// Yields each node lazily, so XmlNodeList can be passed where an IEnumerable&lt;XmlNode&gt; is
/// expected, as in Assert.Empty.
/// </summary>
static class XmlNodeListExtensions
{
    public static System.Collections.Generic.IEnumerable<XmlNode> Cast(this XmlNodeList list)
    {
        foreach (XmlNode node in list)
            yield return node;
    }
}
