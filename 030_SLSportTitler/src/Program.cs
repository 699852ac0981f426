using SLSportTitler.Models;
using SLSportTitler.Players;
using SLTitleHelperLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Interfaces;

[assembly: InternalsVisibleTo("SLSportTitler.Tests")]

namespace SLSportTitler
{
    /// <summary>
    /// The titler's start: hosts the first title plugin of the given assembly on the title target,
    /// with its settings and the grid kept in the project file.
    /// </summary>
    static class Program
    {
        static readonly int s_fadeTimeout = 10;
        static readonly int s_stopTimeout = 10000;
        static readonly string s_projectRoot = "SLSportTitler";
        static readonly string s_plugin = "Plugin";

        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: SLSportTitler <plugin assembly> <project.xml> [view plugin assembly ...]");
                return 2;
            }

            Type pluginType = FindTitlePlugins(args[0]).FirstOrDefault();
            if (pluginType == null)
            {
                Console.Error.WriteLine("No title plugin in {0}", args[0]);
                return 1;
            }

            ITitlePluginExt plugin = (ITitlePluginExt)Activator.CreateInstance(pluginType);
            IAnimator animator = (IAnimator)plugin;
            Console.WriteLine("Title plugin: {0} ({1})", plugin.Name, pluginType.FullName);
            // The scoreboard (sport-time server) is the timer object the titler hands its plugins.
            (plugin as ITimerUser)?.SetTimerObject(new DalvaVia.SLSportTime());
            // View plugins (the player selection) are handed to the title plugin as its data object.
            foreach (Type viewType in args.Skip(2).SelectMany(path => FindPlugins(path, typeof(IsTitleViewPluginAttribute))))
            {
                ITitleViewPlugin view = (ITitleViewPlugin)Activator.CreateInstance(viewType);
                view.SetCurrentProjectPath(Path.GetDirectoryName(Path.GetFullPath(args[1])));
                view.FillView();
                (plugin as ITitleDataObjectUser)?.SetDataObject(view as ITitleDataObject);
            }

            string projectFile = Path.GetFullPath(args[1]);
            GridModel grid = new GridModel();
            plugin.SetCurrentProjectPath(Path.GetDirectoryName(projectFile));
            if (File.Exists(projectFile))
            {
                XmlDocument project = new XmlDocument();
                project.Load(projectFile);
                grid.Load(project.DocumentElement);
                plugin.Load(project.DocumentElement.SelectSingleNode(s_plugin) as XmlElement);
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
                Console.WriteLine("On air. Press Enter to stop.");
                Console.ReadLine();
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
            saved.Save(projectFile);
            Console.WriteLine("Saved {0}", projectFile);
            return 0;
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
