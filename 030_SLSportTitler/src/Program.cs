using SLSportTitler.Models;
using SLSportTitler.Players;
using SLTitleHelperLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Xml;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Helpers;
using TitlePluginsInterfaces.Interfaces;

[assembly: InternalsVisibleTo("SLSportTitler.Tests")]

namespace SLSportTitler
{
    /// <summary>
    /// The titler's start: hosts the first title plugin of the given assembly on the title target,
    /// with its settings, the view plugins' and the grid kept in the project file, and is the
    /// sport-time server that the referee consoles send to.
    /// </summary>
    static class Program
    {
        static readonly int s_fadeTimeout = 10;
        static readonly int s_stopTimeout = 10000;
        static readonly string s_projectRoot = "SLSportTitler";
        static readonly string s_plugin = "Plugin";
        static readonly string s_sportTimeAddress = "net.tcp://127.0.0.1:41041/";

        [STAThread]
        internal static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: SLSportTitler <plugin assembly> <project.xml> [view plugin assembly ...]");
                return 2;
            }

            if (!File.Exists(args[0]))
            {
                Console.Error.WriteLine("No plugin file {0}", args[0]);
                return 1;
            }

            Type pluginType;
            try
            {
                pluginType = FindTitlePlugins(args[0]).FirstOrDefault();
            }
            catch (BadImageFormatException)
            {
                Console.Error.WriteLine("{0} is not an assembly", args[0]);
                return 1;
            }
            if (pluginType == null)
            {
                Console.Error.WriteLine("No title plugin in {0}", args[0]);
                return 1;
            }

            LogWriter logWriter = LogWriter.Create(s_projectRoot);
            Logger logger = new Logger(logWriter);
            ServiceHost sportTime = null;
            try
            {
                sportTime = OpenSportTime();
                ITitlePluginExt plugin = (ITitlePluginExt)Activator.CreateInstance(pluginType);
                IAnimator animator = (IAnimator)plugin;
                Console.WriteLine("Title plugin: {0} ({1})", plugin.Name, pluginType.FullName);
                (plugin as ITitlePluginWithLogger)?.SetLogger(logger);
                SubscribeEvents(animator, logger);
                // The scoreboard (sport-time server) is the timer object the titler hands its plugins.
                (plugin as ITimerUser)?.SetTimerObject(new DalvaVia.SLSportTime());

                string projectFile = Path.GetFullPath(args[1]);
                string projectPath = Path.GetDirectoryName(projectFile);
                GridModel grid = new GridModel();
                XmlElement projectRoot = null;
                plugin.SetCurrentProjectPath(projectPath);
                if (File.Exists(projectFile))
                {
                    XmlDocument project = new XmlDocument();
                    project.Load(projectFile);
                    projectRoot = project.DocumentElement;
                    grid.Load(projectRoot);
                }
                XmlElement pluginSettings = projectRoot?.SelectSingleNode(s_plugin) as XmlElement;
                if (pluginSettings != null)
                {
                    plugin.Load(pluginSettings);
                }

                // View plugins (the player selection), each with its settings in its own element of the
                // project.
                List<ITitleViewPlugin> views = new List<ITitleViewPlugin>();
                foreach (Type viewType in args.Skip(2).SelectMany(path => FindPlugins(path, typeof(IsTitleViewPluginAttribute))))
                {
                    ITitleViewPlugin view = (ITitleViewPlugin)Activator.CreateInstance(viewType);
                    view.SetCurrentProjectPath(projectPath);
                    XmlElement viewSettings = projectRoot?.SelectSingleNode(viewType.Name) as XmlElement;
                    if (viewSettings != null)
                    {
                        view.Load(viewSettings);
                    }
                    view.FillView();
                    views.Add(view);
                }

                if (!PluginWindows.Prepare(plugin, pluginSettings == null))
                {
                    Console.WriteLine("Not started.");
                    return 1;
                }

                // The views are the title plugin's data object, handed over after the configuration dialog
                // (which may turn on the plugin's own player selection); the plugin reads the players
                // picked there when it starts.
                foreach (ITitleViewPlugin view in views)
                {
                    (plugin as ITitleDataObjectUser)?.SetDataObject(view as ITitleDataObject);
                }
                if (views.Count > 0)
                {
                    Console.WriteLine("Pick the players in the views; closing their window starts the title.");
                    PluginWindows.PickPlayers(plugin.Name, views);
                }

                OptionsModel options = new OptionsModel();
                FifoPool fifoPool = new FifoPool();
                fifoPool.Initialize(options.FifoSize, 1000.0 / Constants.s_frameDuration);
                AnimatorInitializer animatorInitializer = new AnimatorInitializer(fifoPool, options);
                animatorInitializer.InitializeAnimator(animator, Environment.ProcessorCount);

                SLRegionPlayer regionPlayer = new SLRegionPlayer();
                regionPlayer.Initialize(new SLTitleTarget(), s_fadeTimeout);
                FifoPlayer fifoPlayer = new FifoPlayer();
                fifoPlayer.SetAnimator(animator);
                fifoPlayer.AddPlayer(regionPlayer);
                try
                {
                    fifoPlayer.Start();
                    animator.Take();
                    List<Tuple<string, ShortCutKey>> shortCuts = new List<Tuple<string, ShortCutKey>>();
                    (plugin as ITitlePluginWithShortCut)?.GetSupportedShortCuts(shortCuts);
                    for (int i = 0; i < shortCuts.Count; i++)
                    {
                        Console.WriteLine("{0}: {1} ({2})", i + 1, shortCuts[i].Item1, shortCuts[i].Item2);
                    }
                    Console.WriteLine("On air. Type a shortcut's number, or press Enter to stop.");
                    PluginWindows.ShowOnAir(plugin, views, () => ReadShortCuts(plugin, shortCuts));
                    fifoPlayer.Stop();
                    fifoPlayer.StoppedEvent.WaitOne(s_stopTimeout);
                }
                finally
                {
                    fifoPlayer.Abort();
                    animatorInitializer.DeinitializeAniamtor(animator);
                    fifoPool.Deinitialize();
                }

                XmlDocument saved = new XmlDocument();
                XmlElement root = saved.CreateElement(s_projectRoot);
                saved.AppendChild(root);
                grid.Save(root);
                XmlElement pluginElement = saved.CreateElement(s_plugin);
                root.AppendChild(pluginElement);
                plugin.Save(pluginElement);
                foreach (ITitleViewPlugin view in views)
                {
                    XmlElement viewElement = saved.CreateElement(view.GetType().Name);
                    root.AppendChild(viewElement);
                    view.Save(viewElement);
                }
                saved.Save(projectFile);
                Console.WriteLine("Saved {0}", projectFile);
                return 0;
            }
            catch (Exception e)
            {
                // A plugin that fails (or can't be created), or a sport-time port in use, is reported, not a crash.
                logger.LogException(e, "SLSportTitler ({0})", pluginType.FullName);
                return 1;
            }
            finally
            {
                sportTime?.Close();
                logWriter.Close();
            }
        }

        /// <summary>
        /// The titler's process is the sport-time server that the referee consoles send to, so the
        /// scoreboard it hands its plugins shows what they sent.
        /// </summary>
        internal static ServiceHost OpenSportTime()
        {
            return SLSportTimeServer.Program.Open(s_sportTimeAddress);
        }

        /// <summary>
        /// The animator asks for the next take (as a table goes on to its next page); its errors and
        /// FIFO stops are reported.
        /// </summary>
        internal static void SubscribeEvents(IAnimator animator, ILogger logger)
        {
            animator.TitleAnimationNeedTake += (sender, e) => animator.Take();
            animator.TitleAnimationError += (sender, e) => logger.LogText("Title animation error: " + e.Tag);
            animator.TitleAnimationFIFOStop += (sender, e) => logger.LogText(string.Format("Title FIFO stopped (reset: {0}, frames left: {1})", e.Reset, e.RestFrames));
        }

        /// <summary>
        /// Reads the console while on air: the number of a listed shortcut hands it to the plugin; an
        /// empty line ends.
        /// </summary>
        static void ReadShortCuts(ITitlePluginExt plugin, List<Tuple<string, ShortCutKey>> shortCuts)
        {
            string line;
            while (!string.IsNullOrEmpty(line = Console.ReadLine()))
            {
                if (int.TryParse(line, out int number) && number >= 1 && number <= shortCuts.Count)
                {
                    ((ITitlePluginWithShortCut)plugin).ProcessShortCut(shortCuts[number - 1].Item2);
                }
                else
                {
                    Console.WriteLine("No shortcut {0}", line);
                }
            }
        }

        /// <summary>
        /// The classes of the assembly that are marked [IsTitlePlugin].
        /// </summary>
        internal static IList<Type> FindTitlePlugins(string assemblyPath)
        {
            return FindPlugins(assemblyPath, typeof(IsTitlePluginAttribute));
        }

        /// <summary>
        /// The classes of the assembly that are marked with the given attribute. Types that fail to
        /// load (such as those that need an assembly that is not there) are passed over.
        /// </summary>
        static IList<Type> FindPlugins(string assemblyPath, Type marker)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            IEnumerable<Type> types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null);
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && t.IsDefined(marker, false)).ToList();
        }
    }
}
