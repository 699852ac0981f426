/*
 * Drives the graph manager through one SLGScheduler connection. Connect clears the window,
 * connects to the saved or chosen address and adds one tree item per server; UpdateAll then fills
 * in graphs, other graphs, tasks, their graphs and the schedule, and a one-second timer repeats it
 * while connected. Each server graph owns a GraphControl in _graphsPanel, and selecting its item
 * makes that control visible. One graph at a time can be configured, tracked in _cfgGraphControl,
 * and ProcessButtons derives the controls' states from it and the selection. Handlers treat a
 * nonzero result as failure and show an error box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Win32;
using SLGraphClient;

namespace DradaTia
{
	/// <summary>
	/// The graph manager's main window: the servers with their graphs, the tasks with their graphs,
	/// the graph editor of the selected graph and the schedule. The tree items create their menu
	/// items; the handlers here carry them out on the scheduler and its servers.
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Per-user registry key holding the scheduler address and the AutoConnect flag between
		/// runs; read in Window_Loaded, written after the user picks a scheduler.
		/// </summary>
		private const string SettingsKey = "Software\\PrivaDor-NSK\\DradaTia";

		private SLGScheduler _scheduler = new SLGScheduler();
		/// <summary>
		/// Client-side mirror of the server schedule shown in the list view; UpdateSchedule keeps
		/// it in step by task Id.
		/// </summary>
		private Schedule _schedule = new Schedule();
		private DispatcherTimer _timer = new DispatcherTimer();
		/// <summary>
		/// Defaults that stay in force when the registry has no saved settings.
		/// </summary>
		private string _address = "localhost";
		private bool _autoConnect = true;
		/// <summary>
		/// The graph control in configuration, or null; while it is set the tree is disabled, so
		/// the selection cannot move away from it.
		/// </summary>
		private GraphControl _cfgGraphControl;

		public MainWindow()
		{
			InitializeComponent();

			Title = StringResources.MainWindowTitle;
			// The scheduler gets the UI culture's LCID before any connection is made.
			_scheduler.Initialize(Thread.CurrentThread.CurrentUICulture.LCID);
			_scheduleListView.ItemsSource = _schedule;
			_timer.Interval = TimeSpan.FromSeconds(1);
			_timer.Tick += _timer_Tick;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// When the key does not exist OpenSubKey returns null and the reads below throw,
				// so the empty catch keeps the defaults. AutoConnect is stored as text such as
				// "True", which Convert.ToBoolean turns back into a bool.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
				{
					_address = key.GetValue("SchedulerAddress", _address) as string;
					_autoConnect = Convert.ToBoolean(key.GetValue("AutoConnect", _autoConnect));
				}
			}
			catch
			{
			}
			// Without auto-connect the tree stays empty until the user connects from the menu.
			if (_autoConnect)
			{
				Connect();
			}
			ProcessButtons();
			_timer.Start();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closing is refused while the user chooses to stay in an open configuration; false is
			// passed here, whereas the checkbox passes true.
			if (!EndConfiguration(false))
			{
				e.Cancel = true;
				return;
			}
			_timer.Stop();
			_scheduler.Disconnect();
		}

		#region Connection

		private void Connect()
		{
			// Everything is cleared before connecting, so a failed connection leaves an empty tree
			// and the plain title rather than data from the previous scheduler.
			_treeView.Items.Clear();
			_graphsPanel.Children.Clear();
			_schedule.Clear();
			Title = StringResources.MainWindowTitle;

			if (_scheduler.Connect(_address) != 0)
			{
				ErrorMessageBox.Show(this, string.Format(StringResources.UnableToConnect, _address), _scheduler);
				return;
			}
			Title = string.Format(StringResources.ConnectedMainWindowTitle, _address);

			IEnumerator servers;
			// Only server items are built here, their lists refreshed once per connection; graphs,
			// tasks and the schedule are filled in by UpdateAll below.
			if (_scheduler.GetServersEnumerator(out servers) == 0)
			{
				servers.Reset();
				while (servers.MoveNext())
				{
					SLGServer server = servers.Current as SLGServer;
					server.UpdateLicences();
					server.UpdateInputDevices();
					server.UpdateOutputDevices();
					server.UpdateTitleEngines();
					server.UpdateEncodersTypes();
					server.UpdateSplicers();

					ServerTreeViewItem serverItem = new ServerTreeViewItem(server, _graphsPanel);
					serverItem.CreateMenuItem.Click += _createGraphMenuItem_Click;
					serverItem.CreateFromTemplateMenuItem.Click += _createGraphFromTemplateMenuItem_Click;
					serverItem.LoadMenuItem.Click += _loadGraphMenuItem_Click;
					// server is declared inside the loop body, so each lambda captures its own
					// server and opens that server's licences.
					serverItem.LicencesMenuItem.Click += (s, a) => new LicencesWindow(server) { Owner = this }.ShowDialog();
					serverItem.IsExpanded = true;
					_treeView.Items.Add(serverItem);
				}
			}
			UpdateAll();
		}

		private void _connectMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SelectSchedulerWindow window = new SelectSchedulerWindow(_address, _autoConnect);
			window.Owner = this;
			// Because of the short-circuit, configuration is ended only after the dialog is
			// confirmed; if the user stays in it, the old address and connection are kept.
			if (window.ShowDialog() != true || !EndConfiguration(false))
			{
				return;
			}
			_address = window.ServerAddress;
			_autoConnect = window.AutoConnect;
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
				{
					key.SetValue("SchedulerAddress", _address);
					// Saved as the text of the bool, which Convert.ToBoolean reads back on the
					// next start.
					key.SetValue("AutoConnect", _autoConnect.ToString());
				}
			}
			catch
			{
			}
			Connect();
			ProcessButtons();
		}

		#endregion

		#region Periodic update

		private void _timer_Tick(object sender, EventArgs e)
		{
			// Ticks while disconnected, for example after a failed Connect, do nothing.
			if (_scheduler.IsConnected)
			{
				UpdateAll();
			}
		}

		/// <summary>
		/// Reads graphs, tasks and the schedule from the scheduler and brings the tree and the
		/// schedule list in line: items are marked, the ones still there are updated or added,
		/// and the marked rest are removed.
		/// </summary>
		private void UpdateAll()
		{
			// Every top-level item, server or task, is marked first; the cast assumes each tree
			// item derives from UpdatableTreeViewItem.
			foreach (object obj in _treeView.Items)
			{
				(obj as UpdatableTreeViewItem).MarkForDeleting();
			}

			foreach (object obj in _treeView.Items)
			{
				ServerTreeViewItem serverItem = obj as ServerTreeViewItem;
				if (serverItem != null)
				{
					UpdateServer(serverItem);
				}
			}

			_scheduler.UpdateTaskList();
			IEnumerator<SLGTask> tasks = _scheduler.GetTasksEnumerator();
			tasks.Reset();
			while (tasks.MoveNext())
			{
				// A task without an item gets one with its menu handlers attached once; every task
				// found, new or old, then has Update called.
				TaskTreeViewItem taskItem = FindItem<TaskTreeViewItem>(_treeView.Items, item => item.Task == tasks.Current);
				if (taskItem == null)
				{
					taskItem = new TaskTreeViewItem(tasks.Current);
					taskItem.CreateMenuItem.Click += _createTaskMenuItem_Click;
					taskItem.RenameMenuItem.Click += _renameTaskMenuItem_Click;
					taskItem.DeleteMenuItem.Click += _deleteTaskMenuItem_Click;
					_treeView.Items.Add(taskItem);
				}
				taskItem.Update();

				tasks.Current.UpdateGraphsList();
				IEnumerator<SLGGraph> graphs = tasks.Current.GetGraphsEnumerator();
				graphs.Reset();
				while (graphs.MoveNext())
				{
					// A task's graphs are looked up only among that task's children, so one graph
					// can appear under several tasks.
					TaskGraphTreeViewItem graphItem = FindItem<TaskGraphTreeViewItem>(taskItem.Items, item => item.Graph == graphs.Current);
					if (graphItem == null)
					{
						graphItem = new TaskGraphTreeViewItem(graphs.Current);
						graphItem.DependenciesMenuItem.Click += _graphDependenciesMenuItem_Click;
						graphItem.ShowMenuItem.Click += _showGraphMenuItem_Click;
						graphItem.RemoveMenuItem.Click += _removeGraphFromTaskMenuItem_Click;
						taskItem.Items.Add(graphItem);
					}
					graphItem.Update();
				}
			}

			foreach (object obj in _treeView.Items)
			{
				(obj as UpdatableTreeViewItem).DeleteItems();
			}
			// Flagged items are gathered first and removed afterwards, because removing from Items
			// inside the foreach over it would break the enumeration.
			List<UpdatableTreeViewItem> removed = new List<UpdatableTreeViewItem>();
			foreach (object obj in _treeView.Items)
			{
				UpdatableTreeViewItem item = obj as UpdatableTreeViewItem;
				if (item.DeleteFlag)
				{
					removed.Add(item);
				}
			}
			foreach (UpdatableTreeViewItem item in removed)
			{
				_treeView.Items.Remove(item);
			}

			// The schedule and button states are refreshed last, after the tree has its final
			// items.
			UpdateSchedule();
			ProcessButtons();
		}

		private void UpdateServer(ServerTreeViewItem serverItem)
		{
			SLGServer server = serverItem.Server;
			serverItem.Update();
			server.UpdateGraphs();
			IEnumerator<SLGGraph> graphs = server.GetGraphsEnumerator();
			graphs.Reset();
			while (graphs.MoveNext())
			{
				// As long as an item for the graph is found, the GraphControl built when the item
				// was created is reused instead of a new one.
				GraphTreeViewItem graphItem = FindItem<GraphTreeViewItem>(serverItem.Items, item => item.Graph == graphs.Current);
				if (graphItem == null)
				{
					GraphControl graphControl = new GraphControl(_scheduler, graphs.Current);
					// A new control stays hidden until its tree item is selected.
					graphControl.Visibility = Visibility.Collapsed;
					_graphsPanel.Children.Add(graphControl);
					graphItem = new GraphTreeViewItem(graphs.Current, graphControl);
					graphItem.RenameMenuItem.Click += _renameGraphMenuItem_Click;
					graphItem.DeleteMenuItem.Click += _deleteGraphMenuItem_Click;
					graphItem.CPUUsageMenuItem.Click += _cpuUsageMenuItem_Click;
					// The lambda captures the server parameter, so the licences shown belong to
					// the graph's server.
					graphItem.LicencesMenuItem.Click += (s, a) => new LicencesWindow(server) { Owner = this }.ShowDialog();
					graphItem.SaveMenuItem.Click += _saveGraphMenuItem_Click;
					serverItem.Items.Add(graphItem);
				}
				graphItem.Update();
			}

			// Graphs on the server that this client does not hold are listed under "Others".
			server.UpdateOthersGraphs();
			// The predicate accepts any OthersTreeViewItem, so each server holds a single Others
			// node, created on its first update.
			TreeViewItem othersItem = FindItem<OthersTreeViewItem>(serverItem.Items, item => true);
			if (othersItem == null)
			{
				othersItem = new OthersTreeViewItem();
				serverItem.Items.Add(othersItem);
			}
			(othersItem as UpdatableTreeViewItem).Update();
			IEnumerator<string> others = server.GetOthersGraphsEnumerator();
			others.Reset();
			while (others.MoveNext())
			{
				// Other graphs are known only by name, so their items are matched by the string.
				OtherGraphTreeViewItem otherItem = FindItem<OtherGraphTreeViewItem>(othersItem.Items, item => item.GraphName == others.Current);
				if (otherItem == null)
				{
					otherItem = new OtherGraphTreeViewItem(others.Current);
					otherItem.DeleteMenuItem.Click += _deleteOtherGraphMenuItem_Click;
					othersItem.Items.Add(otherItem);
				}
				otherItem.Update();
			}
		}

		private void UpdateSchedule()
		{
			// The server schedule is read first; entries are then marked, those whose task Id is
			// found again receive the fresh SLGScheduleTask, new ones are added, and
			// DeleteNonExistentTasks runs last.
			_scheduler.Schedule.Update();
			_schedule.MarkItemsForDeleting();
			IEnumerator<SLGScheduleTask> tasks = _scheduler.Schedule.GetTaskEnumerator();
			tasks.Reset();
			while (tasks.MoveNext())
			{
				ScheduleTask found = null;
				foreach (ScheduleTask task in _schedule)
				{
					if (task.Task.Id == tasks.Current.Id)
					{
						found = task;
						break;
					}
				}
				if (found == null)
				{
					_schedule.Add(new ScheduleTask(tasks.Current));
				}
				else
				{
					found.Task = tasks.Current;
				}
			}
			_schedule.DeleteNonExistentTasks();

			// The cast assumes _graphsPanel holds only GraphControl children.
			foreach (UIElement child in _graphsPanel.Children)
			{
				(child as GraphControl).UpdateTasks();
			}
		}

		/// <summary>
		/// Returns the first item of type T that match accepts, skipping items of other types; null
		/// when none matches.
		/// </summary>
		private static T FindItem<T>(ItemCollection items, Predicate<T> match) where T : class
		{
			foreach (object obj in items)
			{
				T item = obj as T;
				if (item != null && match(item))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// The "Others" node of a server; it stays while the server does.
		/// </summary>
		private class OthersTreeViewItem : UpdatableTreeViewItem
		{
			public override void Update()
			{
				Header = StringResources.Others;
				base.Update();
			}
		}

		#endregion

		#region Tree selection and graph editor

		/// <summary>
		/// Non-null only when the selected tree item is a GraphTreeViewItem.
		/// </summary>
		private GraphControl SelectedGraphControl
		{
			get
			{
				GraphTreeViewItem graphItem = _treeView.SelectedItem as GraphTreeViewItem;
				return graphItem != null ? graphItem.GraphControl : null;
			}
		}

		private void _treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			GraphControl selected = SelectedGraphControl;
			// When the selection is not a server graph, the panel keeps showing whichever graph
			// was visible last.
			if (selected != null)
			{
				foreach (UIElement child in _graphsPanel.Children)
				{
					child.Visibility = child == selected ? Visibility.Visible : Visibility.Collapsed;
				}
			}

			// A graph chosen under a task shows which graphs of that task it depends on.
			TaskGraphTreeViewItem taskGraphItem = e.NewValue as TaskGraphTreeViewItem;
			// Every task's dependency flags are cleared except in the task holding the newly
			// selected graph, which recomputes them for it.
			foreach (object obj in _treeView.Items)
			{
				TaskTreeViewItem taskItem = obj as TaskTreeViewItem;
				if (taskItem != null)
				{
					if (taskGraphItem != null && taskItem.Items.Contains(taskGraphItem))
					{
						taskItem.UpdateGraphDependecyFlag(taskGraphItem);
					}
					else
					{
						taskItem.ClearGrapsDependecyFlag();
					}
				}
			}
			ProcessButtons();
		}

		private void ProcessButtons()
		{
			GraphControl control = SelectedGraphControl;
			bool configuring = _cfgGraphControl != null;
			// The checkbox can start configuration only on a selected stopped graph, or finish the
			// one in progress. Example: a stopped graph selected and nothing configuring enables
			// the checkbox and Refresh but not the three editing buttons; once configuring, those
			// buttons enable, Refresh disables and the tree locks.
			_configureCheckBox.IsEnabled = configuring || (control != null && control.Graph.State == SLGGraphState.Stopped);
			_configureCheckBox.ToolTip = configuring ? StringResources.FinishGraphCfg : StringResources.ConfigureGraph;
			_addInputDeviceButton.IsEnabled = configuring;
			_addOutputDeviceButton.IsEnabled = configuring;
			_parseButton.IsEnabled = configuring;
			_refreshButton.IsEnabled = control != null && !configuring;
			_treeView.IsEnabled = !configuring;
		}

		private void _configureCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			GraphControl control = SelectedGraphControl;
			// The guard also stops a second start when the Unchecked handler sets IsChecked back
			// to true, which raises Checked again for the control already in configuration.
			if (control == null || control == _cfgGraphControl)
			{
				return;
			}
			if (control.GraphPanel.BeginConfiguration())
			{
				_cfgGraphControl = control;
			}
			else
			{
				// The panel refused; unchecking raises Unchecked, where EndConfiguration finds no
				// configured control and returns true.
				_configureCheckBox.IsChecked = false;
			}
			ProcessButtons();
		}

		private void _configureCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			if (!EndConfiguration(true))
			{
				// The user stayed in configuration, so the box is re-checked; the Checked event
				// this raises returns at its guard.
				_configureCheckBox.IsChecked = true;
			}
			ProcessButtons();
		}

		/// <summary>
		/// Ends the configuration in progress; false when the user stays in it.
		/// </summary>
		private bool EndConfiguration(bool bUpdate)
		{
			// Nothing to end counts as success, which lets closing and reconnecting go ahead.
			if (_cfgGraphControl == null)
			{
				return true;
			}
			if (!_cfgGraphControl.GraphPanel.EndConfiguration(bUpdate))
			{
				return false;
			}
			// The field is cleared before the box is unchecked: the Unchecked event this may raise
			// calls back here and must find nothing left to end.
			_cfgGraphControl = null;
			_configureCheckBox.IsChecked = false;
			return true;
		}

		/// <summary>
		/// These three buttons are enabled only while configuring, so _cfgGraphControl is set
		/// whenever they are clicked.
		/// </summary>
		private void _addInputDeviceButton_Click(object sender, RoutedEventArgs e)
		{
			_cfgGraphControl.GraphPanel.AddInputDevice();
		}

		private void _addOutputDeviceButton_Click(object sender, RoutedEventArgs e)
		{
			_cfgGraphControl.GraphPanel.AddOutputDevice();
		}

		private void _parseButton_Click(object sender, RoutedEventArgs e)
		{
			_cfgGraphControl.GraphPanel.ParseProgram();
		}

		private void _refreshButton_Click(object sender, RoutedEventArgs e)
		{
			// Refresh is enabled only with a graph selected and no configuration running.
			SelectedGraphControl.GraphPanel.UpdateGraph(true);
		}

		#endregion

		#region Server menu

		private SLGServer SelectedServer
		{
			get
			{
				// Climbs from the selected container through its parent ItemsControls until a
				// server item is reached; an other graph, for example, goes to its Others node and
				// then to the server. A selection under a task, or none, gives null.
				for (DependencyObject item = _treeView.SelectedItem as DependencyObject; item != null; item = ItemsControl.ItemsControlFromItemContainer(item))
				{
					ServerTreeViewItem serverItem = item as ServerTreeViewItem;
					if (serverItem != null)
					{
						return serverItem.Server;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// A new graph gets a task of the same name when the user agrees, so it can be scheduled.
		/// </summary>
		private void AddGraph(SLGServer server, string name, SLGGraphTemplate template)
		{
			SLGGraph graph;
			// GetGraphByName returns 0 when the name is taken, and then nothing is created.
			if (server.GetGraphByName(name, out graph) == 0)
			{
				MessageBox.Show(this, StringResources.GraphExistsError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			int result = template == null ? server.CreateGraph(name, out graph) : server.CreateGraph(name, template, out graph);
			if (result != 0)
			{
				ErrorMessageBox.Show(this, StringResources.CreateGraphError, server);
				return;
			}
			// Only a successfully created graph gets the task offer and the refresh.
			AddTaskForGraph(graph);
			UpdateAll();
		}

		private void AddTaskForGraph(SLGGraph graph)
		{
			SLGTask task;
			// The short-circuit skips the question when a task with the graph's name already
			// exists.
			if (_scheduler.GetTask(graph.Name, out task) == 0 ||
				MessageBox.Show(this, StringResources.CreateTaskMsg, StringResources.CreateTaskCap, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
			{
				return;
			}
			if (_scheduler.CreateTask(graph.Name, out task) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.CreateTaskError, _scheduler);
				return;
			}
			task.AddGraph(graph);
		}

		private void _createGraphMenuItem_Click(object sender, RoutedEventArgs e)
		{
			RenameWindow window = new RenameWindow(StringResources.CreateGraphCap, StringResources.GraphName, "");
			window.Owner = this;
			if (window.ShowDialog() == true)
			{
				AddGraph(SelectedServer, window.ObjectName, null);
			}
		}

		private void _createGraphFromTemplateMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Templates are read from disk on every click, so files added to the folder are picked
			// up without restarting.
			CreateGraphWindow window = new CreateGraphWindow(LoadTemplates());
			window.Owner = this;
			if (window.ShowDialog() == true)
			{
				AddGraph(SelectedServer, window.GraphName, window.GraphTemplate);
			}
		}

		/// <summary>
		/// The graph templates are the *.xml files of the Templates folder beside the program;
		/// files that do not load are skipped.
		/// </summary>
		private static SLGGraphTemplate[] LoadTemplates()
		{
			List<SLGGraphTemplate> templates = new List<SLGGraphTemplate>();
			// The folder is resolved from the assembly's location, not the current directory; when
			// it is missing the list is empty.
			string folder = Path.Combine(Path.GetDirectoryName(typeof(MainWindow).Assembly.Location), "Templates");
			if (Directory.Exists(folder))
			{
				foreach (string file in Directory.GetFiles(folder, "*.xml"))
				{
					SLGGraphTemplate template = new SLGGraphTemplate();
					if (template.Load(file) == 0)
					{
						templates.Add(template);
					}
				}
			}
			return templates.ToArray();
		}

		private void _loadGraphMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SLGServer server = SelectedServer;
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = StringResources.XmlFilter;
			dialog.Title = StringResources.SelectFileCap;
			if (dialog.ShowDialog(this) != true)
			{
				return;
			}
			SLGGraph graph;
			if (server.LoadGraphFromFile(dialog.FileName, out graph) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.LoadGraphError, server);
				return;
			}
			// A loaded graph gets the same task offer as a created one.
			AddTaskForGraph(graph);
			UpdateAll();
		}

		#endregion

		#region Graph menu

		private SLGGraph SelectedGraph
		{
			get
			{
				GraphTreeViewItem graphItem = _treeView.SelectedItem as GraphTreeViewItem;
				return graphItem != null ? graphItem.Graph : null;
			}
		}

		private void _renameGraphMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SLGGraph graph = SelectedGraph;
			RenameWindow window = new RenameWindow(StringResources.RenameGraph, StringResources.GraphName, graph.Name);
			window.Owner = this;
			// Cancelling or keeping the same name does nothing.
			if (window.ShowDialog() != true || window.ObjectName == graph.Name)
			{
				return;
			}
			SLGGraph existing;
			if (graph.Server.GetGraphByName(window.ObjectName, out existing) == 0)
			{
				MessageBox.Show(this, StringResources.GraphExistsError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// The new name goes through SetConfiguration; the tree is refreshed even when it
			// fails.
			if (graph.SetConfiguration(window.ObjectName) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.ApplyCfgError, graph);
			}
			UpdateAll();
		}

		private void _deleteGraphMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SLGGraph graph = SelectedGraph;
			if (MessageBox.Show(this, StringResources.DeleteGraphMsg, StringResources.DeleteGraphCap, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
			{
				return;
			}
			if (graph.Server.DeleteGraph(graph.Name) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.DeleteGraphError, graph.Server);
				return;
			}
			UpdateAll();
		}

		private void _cpuUsageMenuItem_Click(object sender, RoutedEventArgs e)
		{
			GraphControl control = SelectedGraphControl;
			// The second argument is true unless this graph is the one in configuration.
			new CPUUsageWindow(control.Graph, control != _cfgGraphControl) { Owner = this }.ShowDialog();
		}

		private void _saveGraphMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SLGGraph graph = SelectedGraph;
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.AddExtension = true;
			dialog.DefaultExt = "xml";
			dialog.FileName = graph.Name;
			dialog.Filter = StringResources.XmlFilter;
			dialog.Title = StringResources.SelectFileCap;
			// Save runs only after the dialog is confirmed, and an error shows only when it
			// returns nonzero.
			if (dialog.ShowDialog(this) == true && graph.Save(dialog.FileName) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.SaveGraphError, graph);
			}
		}

		private void _deleteOtherGraphMenuItem_Click(object sender, RoutedEventArgs e)
		{
			OtherGraphTreeViewItem otherItem = _treeView.SelectedItem as OtherGraphTreeViewItem;
			SLGServer server = SelectedServer;
			// SelectedServer walks up from the other graph's item to its server, which then
			// deletes the graph by name.
			if (otherItem == null || MessageBox.Show(this, StringResources.DeleteGraphMsg, StringResources.DeleteGraphCap, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
			{
				return;
			}
			if (server.DeleteOthersGraph(otherItem.GraphName) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.DeleteGraphError, server);
			}
			UpdateAll();
		}

		#endregion

		#region Task menu

		private TaskTreeViewItem SelectedTaskItem
		{
			get
			{
				// Same upward walk as SelectedServer, so a task graph item yields its task;
				// anything under a server gives null.
				for (DependencyObject item = _treeView.SelectedItem as DependencyObject; item != null; item = ItemsControl.ItemsControlFromItemContainer(item))
				{
					TaskTreeViewItem taskItem = item as TaskTreeViewItem;
					if (taskItem != null)
					{
						return taskItem;
					}
				}
				return null;
			}
		}

		private void _createTaskMenuItem_Click(object sender, RoutedEventArgs e)
		{
			RenameWindow window = new RenameWindow(StringResources.CreateTaskCap, StringResources.TaskName, "");
			window.Owner = this;
			if (window.ShowDialog() != true)
			{
				return;
			}
			SLGTask task;
			// GetTask returning 0 means the task name is already taken on the scheduler.
			if (_scheduler.GetTask(window.ObjectName, out task) == 0)
			{
				MessageBox.Show(this, StringResources.TaskExistsError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if (_scheduler.CreateTask(window.ObjectName, out task) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.CreateTaskError, _scheduler);
			}
			UpdateAll();
		}

		private void _renameTaskMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SLGTask task = SelectedTaskItem.Task;
			RenameWindow window = new RenameWindow(StringResources.RenameTaskCap, StringResources.TaskName, task.Name);
			window.Owner = this;
			if (window.ShowDialog() != true || window.ObjectName == task.Name)
			{
				return;
			}
			SLGTask existing;
			if (_scheduler.GetTask(window.ObjectName, out existing) == 0)
			{
				MessageBox.Show(this, StringResources.TaskExistsError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if (task.SetConfiguration(window.ObjectName) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.ApplyCfgError, task);
			}
			UpdateAll();
		}

		/// <summary>
		/// A scheduled task is taken off the schedule first, after the user agrees.
		/// </summary>
		private void _deleteTaskMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SLGTask task = SelectedTaskItem.Task;
			List<SLGScheduleTask> scheduled = new List<SLGScheduleTask>();
			// This task's schedule entries are collected to choose the warning text and are
			// removed from the schedule before DeleteTask.
			foreach (ScheduleTask item in _schedule)
			{
				if (item.Task.Task == task)
				{
					scheduled.Add(item.Task);
				}
			}
			string message = scheduled.Count > 0 ? StringResources.DeleteScheduledTaskMsg : StringResources.DeleteTaskMsg;
			if (MessageBox.Show(this, message, StringResources.DeleteTaskCap, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
			{
				return;
			}
			foreach (SLGScheduleTask scheduleTask in scheduled)
			{
				_scheduler.Schedule.RemoveTask(scheduleTask);
			}
			if (_scheduler.DeleteTask(task.Name) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.DeleteTaskCap, _scheduler);
			}
			UpdateAll();
		}

		private void _graphDependenciesMenuItem_Click(object sender, RoutedEventArgs e)
		{
			TaskGraphTreeViewItem graphItem = _treeView.SelectedItem as TaskGraphTreeViewItem;
			new GraphDependenciesWindow(SelectedTaskItem.Task, graphItem.Graph) { Owner = this }.ShowDialog();
			// The flags are recomputed after the dialog closes, so the tree reflects whatever it
			// changed.
			SelectedTaskItem.UpdateGraphDependecyFlag(graphItem);
		}

		private void _showGraphMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SLGGraph graph = (_treeView.SelectedItem as TaskGraphTreeViewItem).Graph;
			foreach (object obj in _treeView.Items)
			{
				ServerTreeViewItem serverItem = obj as ServerTreeViewItem;
				// The first server item holding the same graph is expanded and its graph item
				// selected, which raises SelectedItemChanged and shows that graph's control.
				GraphTreeViewItem graphItem = serverItem != null ? FindItem<GraphTreeViewItem>(serverItem.Items, item => item.Graph == graph) : null;
				if (graphItem != null)
				{
					serverItem.IsExpanded = true;
					graphItem.IsSelected = true;
					return;
				}
			}
		}

		private void _removeGraphFromTaskMenuItem_Click(object sender, RoutedEventArgs e)
		{
			SLGTask task = SelectedTaskItem.Task;
			if (task.RemoveGraph((_treeView.SelectedItem as TaskGraphTreeViewItem).Graph) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.ApplyCfgError, task);
			}
			UpdateAll();
		}

		#endregion

		#region Schedule

		/// <summary>
		/// Schedules the task chosen in the tree: once or every day between two times, or on
		/// chosen days of the week.
		/// </summary>
		private void _addToScheduleMenuItem_Click(object sender, RoutedEventArgs e)
		{
			TaskTreeViewItem taskItem = SelectedTaskItem;
			if (taskItem == null)
			{
				return;
			}
			// A task may be on the schedule only once.
			foreach (ScheduleTask item in _schedule)
			{
				if (item.Task.Task == taskItem.Task)
				{
					MessageBox.Show(this, StringResources.TaskAlreadyInScheduleMsg, StringResources.AddTaskToScheduleCap, MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}
			}
			AddTaskToScheduleExtWindow window = new AddTaskToScheduleExtWindow();
			window.Owner = this;
			if (window.ShowDialog() != true)
			{
				return;
			}
			SLGScheduleTask scheduleTask;
			int result;
			// Once must end after it starts and is checked here; EveryDay calls the same AddTask
			// with the last flag true and no check; any other type goes to AddTask2 with the
			// chosen weekdays and their start and stop times.
			switch (window.TaskTimeType)
			{
				case TaskTimeHelper.TaskTimeType.Once:
					if (window.StopDateTime <= window.StartDateTime)
					{
						MessageBox.Show(this, StringResources.StopEarlyStartError, StringResources.ErrorCap, MessageBoxButton.OK, MessageBoxImage.Error);
						return;
					}
					result = _scheduler.Schedule.AddTask(taskItem.Task, window.StartDateTime, window.StopDateTime, false, out scheduleTask);
					break;
				case TaskTimeHelper.TaskTimeType.EveryDay:
					result = _scheduler.Schedule.AddTask(taskItem.Task, window.StartDateTime, window.StopDateTime, true, out scheduleTask);
					break;
				default:
					result = _scheduler.Schedule.AddTask2(taskItem.Task, window.DayOfWeeks, window.StartTimes, window.StopTimes, out scheduleTask);
					break;
			}
			if (result != 0)
			{
				ErrorMessageBox.Show(this, StringResources.AddTaskToScheduleCap, _scheduler.Schedule);
			}
			// Only the schedule is refreshed; scheduling does not change the tree.
			UpdateSchedule();
		}

		private void _removeFromScheduleMenuItem_Click(object sender, RoutedEventArgs e)
		{
			ScheduleTask item = _scheduleListView.SelectedItem as ScheduleTask;
			if (item == null ||
				MessageBox.Show(this, StringResources.RemoveTaskFromScheduleMsg, StringResources.RemoveTaskFromScheduleCap, MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
			{
				return;
			}
			if (_scheduler.Schedule.RemoveTask(item.Task) != 0)
			{
				ErrorMessageBox.Show(this, StringResources.RemoveTaskFromScheduleCap, _scheduler.Schedule);
			}
			UpdateSchedule();
		}

		#endregion

		private void _exitMenuItem_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The about box of the BeltaDex server, or the program's own AboutWindow when it fails.
		/// </summary>
		private void _aboutMenuItem_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Any exception while creating or showing the external about dialog falls back to
				// the program's AboutWindow; the window handle, module instance and UI culture
				// LCID are passed as 64-bit integers.
				BeltaDexDialogLib.IShowAboutDlgDispatch aboutDialog = new BeltaDexDialogLib.ShowAboutDlg();
				BeltaDexDialogLib.IBeltaDexSetString stringSetter = aboutDialog as BeltaDexDialogLib.IBeltaDexSetString;
				if (stringSetter != null)
				{
					stringSetter.SetString(3, StringResources.ProgramDescription);
				}
				aboutDialog.ShowAboutDlg2(new WindowInteropHelper(this).Handle.ToInt64(), Marshal.GetHINSTANCE(GetType().Module).ToInt64(), 32512, 1, Thread.CurrentThread.CurrentUICulture.TextInfo.LCID);
			}
			catch
			{
				new AboutWindow { Owner = this }.ShowDialog();
			}
		}
	}
}
