/*
 * Checks the SLSportTitler host: plugin discovery, Main's exit code, AnimatorInitializer,
 * GridModel persistence and the two players. FakeAnimator acts as a plugin animator. Initialize
 * records what the host passes, and Start takes a FIFO from the pool and hands it to the
 * FifoPlayer. The FIFO test then fills that FIFO through AddFrame and signals ReadyToGoEvent, so
 * the player reads the shots in the order they were added.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using SLSportTitler;
using SLSportTitler.Models;
using SLSportTitler.Players;
using SLTitleHelperLib;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Events;
using TitlePluginsInterfaces.Helpers;
using TitlePluginsInterfaces.Interfaces;
using Xunit;

namespace SLSportTitler.Tests
{
    /// <summary>A plugin's animator as the host sees it: it hands the player a pool FIFO on Start.</summary>
    [IsTitlePlugin]
    public class FakeAnimator : IAnimator
    {
        /// <summary>
        /// Filled by Initialize and Start so tests can assert what the host passed in.
        /// </summary>
        public int ProcessorsNum, FifoSize;
        public FifoPool Pool;
        public Fifo Fifo;

        public bool SupportedMultithreading => false;
#pragma warning disable CS0067
        public event EventHandler<TitleAnimationErrorEventArgs> TitleAnimationError;
        public event EventHandler TitleAnimationStopped, TitleAnimationStopping, TitleAnimationRunning, TitleAnimationRun, TitleAnimationNeedTake;
        public event EventHandler<TitleAnimationFIFOStopEventArgs> TitleAnimationFIFOStop;
#pragma warning restore CS0067

        public void Initialize(int processorsNum, int fifoSize, FifoPool fifoPool)
        {
            ProcessorsNum = processorsNum;
            FifoSize = fifoSize;
            Pool = fifoPool;
        }

        public void Deinitialize() => Pool = null;

        /// <summary>
        /// Needs Initialize first, because Pool is set there. The FIFO is reset before the player
        /// receives it, and tests reach it afterwards through the Fifo field.
        /// </summary>
        public void Start(IFifoPlayer fifoPlayer)
        {
            Pool.GetFifo(4, 4, FifoSize, out Fifo);
            Fifo.Reset(0);
            fifoPlayer.SetFifo(Fifo);
        }

        public void Take() { }
        public bool Stop() => true;
        public void Abort() { }
        public void GetXamlFile(out string fileName) => fileName = null;
    }

    public class SLSportTitlerTests
    {
        /// <summary>
        /// Fills a free buffer row by row, with 16 bytes per row: four pixels of four bytes at the
        /// 4-pixel-wide target. For example, row =&gt; row == 2 ? 200 : 0 sets bytes 32 to 47 to
        /// 200.
        /// </summary>
        static void AddFrame(Fifo fifo, int globalShot, Func<int, byte> rowValue)
        {
            fifo.GetFreeBuffer(out byte[] buffer);
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = rowValue(i / 16);
            fifo.AddReadyBuffer(buffer, globalShot);
        }

        [Fact]
        public void PluginDiscoveryFindsOnlyMarkedClasses()
        {
            // Only FakeAnimator carries [IsTitlePlugin] in the test assembly, so it is the only
            // type found.
            Assert.Equal(new[] { typeof(FakeAnimator) }, Program.FindTitlePlugins(typeof(FakeAnimator).Assembly.Location));
        }

        [Fact]
        public void MissingOrNonAssemblyPluginFileExitsWithOne()
        {
            Assert.Equal(1, Program.Main(new[] { "NoSuchPlugin.dll", "project.xml" }));
            // Both a missing file and an empty temporary file, which is not an assembly, make Main
            // return 1.
            Assert.Equal(1, Program.Main(new[] { Path.GetTempFileName(), "project.xml" }));
        }

        [Fact]
        public void AnimatorInitializerHandsOnPoolAndFifoSize()
        {
            FifoPool pool = new FifoPool();
            FakeAnimator animator = new FakeAnimator();
            // FifoSize comes from the options and the processor count from the call. A null pool
            // is rejected in the constructor with the parameter name "fifoPool".
            AnimatorInitializer initializer = new AnimatorInitializer(pool, new OptionsModel { FifoSize = 7 });
            initializer.InitializeAnimator(animator, 3);
            Assert.Equal(3, animator.ProcessorsNum);
            Assert.Equal(7, animator.FifoSize);
            Assert.Same(pool, animator.Pool);
            initializer.DeinitializeAniamtor(animator);
            Assert.Null(animator.Pool);
            Assert.Equal("fifoPool", Assert.Throws<ArgumentNullException>(() => new AnimatorInitializer(null, new OptionsModel())).ParamName);
        }

        [Fact]
        public void GridModelRoundTripsThroughProjectXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("SLSportTitler");
            doc.AppendChild(root);
            // Save writes a child element under root and Load reads it back. A non-numeric
            // RowsCount loads as 0, while a new GridModel starts with 1.
            new GridModel { ColumnsCount = 3, RowsCount = 2 }.Save(root);
            GridModel loaded = new GridModel();
            loaded.Load(root);
            Assert.Equal(3, loaded.ColumnsCount);
            Assert.Equal(2, loaded.RowsCount);

            ((XmlElement)root.FirstChild).SetAttribute("RowsCount", "x");
            loaded.Load(root);
            Assert.Equal(0, loaded.RowsCount);
            Assert.Equal(1, new GridModel().RowsCount);
        }

        [Fact]
        public void RegionPlayerCopiesProgressiveShotsClipped()
        {
            // A 2x2 target fed 3x3 sources copies the top-left 2x2 pixels: bytes 0 to 7 of row 0
            // and 10 to 17 of row 1. Byte 15 of the second shot is therefore 17 + 100 = 117.
            SLTitleTarget target = new SLTitleTarget { Params = new CTargetParams { m_DX = 2, m_DY = 2, m_FrameRate = 50 } };
            SLRegionPlayer player = new SLRegionPlayer();
            player.Initialize(target, 1);
            player.Start();
            // 3x3 sources, 4 bytes a pixel: byte i of row y is 10*y + i.
            byte[] first = Enumerable.Range(0, 36).Select(i => (byte)(10 * (i / 12) + i % 12)).ToArray();
            byte[] second = first.Select(b => (byte)(b + 100)).ToArray();
            player.PlayFrame(3, 3, 4, first, second, CancellationToken.None);

            var frames = target.Regions.Single().Frames;
            Assert.Equal(new[] { 0, 1 }, frames.Select(f => f.Key.ShotNumber));
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 10, 11, 12, 13, 14, 15, 16, 17 }, frames[0].Value);
            Assert.Equal(117, frames[1].Value[15]);
            player.Close();
        }

        [Fact]
        public void FifoPlayerPlaysFieldsPausesAndStopsWithFade()
        {
            FifoPool pool = new FifoPool();
            pool.Initialize(4, 50);
            FakeAnimator animator = new FakeAnimator();
            new AnimatorInitializer(pool, new OptionsModel { FifoSize = 4 }).InitializeAnimator(animator, 1);
            // Interlaced, lower field first.
            SLTitleTarget target = new SLTitleTarget { Params = new CTargetParams { m_DX = 4, m_DY = 4, m_FrameRate = 25, m_UpperFieldTimerShift = 20 } };
            SLRegionPlayer regionPlayer = new SLRegionPlayer();
            regionPlayer.Initialize(target, 2);
            FifoPlayer player = new FifoPlayer();
            player.SetAnimator(animator);
            player.AddPlayer(regionPlayer);
            ManualResetEvent paused = new ManualResetEvent(false);
            player.Paused += (s, e) => paused.Set();

            player.Start();
            // The player pauses once shot 2 is reached and raises Paused.
            player.PauseAtFrame(2);
            // In shot 1 only row 2 is bright (200), while shot 2 is 100 everywhere; shots 3 and 4
            // only feed the stop.
            AddFrame(animator.Fifo, 1, row => (byte)(row == 2 ? 200 : 0));
            AddFrame(animator.Fifo, 2, row => 100);
            AddFrame(animator.Fifo, 3, row => 1);
            AddFrame(animator.Fifo, 4, row => 1);
            animator.Fifo.ReadyToGoEvent.Set();

            Assert.True(paused.WaitOne(5000));
            TitleRegion region = target.Regions.Single();
            Assert.False(region.Playing);
            // The first field (shot 1) goes to the lower rows, filtered 1-2-1; shot 2 to the upper rows.
            Assert.Equal(new byte[] { 100, 50, 100, 50 }, region.Frames.Single().Value.Where((b, i) => i % 16 == 0));

            // Stopping at shot 4 fades the region out: ToAlfa becomes 0 and the fade ends two
            // shots after it starts, leaving two frames and an inactive region.
            player.StopAtFrame(4);
            player.UnpausedAtFrame(0);
            Assert.True(player.StoppedEvent.WaitOne(5000));
            Assert.Equal(2, region.Frames.Count);
            Assert.False(region.Active);
            region.GetParameters(out CRegionInfo info);
            Assert.Equal(0, info.ToAlfa);
            Assert.Equal(info.FromAlfaShot + 2, info.ToAlfaShot);

            // Abort sets the region's z to 0 and returns all four buffers to the FIFO.
            player.Abort();
            region.GetParameters(out info);
            Assert.Equal(0, info.z);
            Assert.Equal(4, animator.Fifo.FreeBufferCount);
        }
    }
}
