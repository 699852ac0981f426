/*
 * A dialog for picking which other graphs of a task the given graph depends on. The constructor
 * lists each other graph in the task, pre-selects some, and restores the window and list layout
 * from the registry. OK hands the checked graphs to SetGraphDependencies. Closing saves the
 * layout, whether or not OK was pressed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;
using Microsoft.Win32;
using SLGraphClient;

namespace DradaTia
{
	/// <summary>
	/// Логика взаимодействия для GraphDependenciesWindow.xaml
	/// </summary>
	public partial class GraphDependenciesWindow : Window
	{
		private SLGTask _task;
		private SLGGraph _graph;
		private SelectableNamedObjects _graphs;

		public GraphDependenciesWindow(SLGTask task, SLGGraph graph)
		{
			InitializeComponent();
			_task = task;
			_graph = graph;

			_graphs = (SelectableNamedObjects)FindResource("_graphs");
			IEnumerator<SLGGraph> graphsEnumenator = task.GetGraphsEnumerator();
			graphsEnumenator.Reset();
			while (graphsEnumenator.MoveNext())
			{
				// The graph itself is skipped. Any other graph is listed only when its
				// IsDependant(graph, true) returns nonzero.
				if (graphsEnumenator.Current != graph && graphsEnumenator.Current.IsDependant(graph, true) != 0)
				{
					// The check box starts selected when graph.IsDependant(other, false) returns
					// 0.
					_graphs.Add(new SelectableNamedObject(graphsEnumenator.Current.Name, graph.IsDependant(graphsEnumenator.Current, false) == 0, graphsEnumenator.Current));
				}
			}

            try
            {
                // Layout loading is wrapped in try. Any exception, such as a missing key, is
                // ignored and the XAML defaults stay.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\PrivaDor-NSK\DradaTia\GraphDependenciesWindow"))
                {
                    ControlSerializer.LoadForm(this, key, false);
                    ControlSerializer.LoadListView(_graphsListView, key, "GraphsListView");
                }
            }
            catch
            {
            }
		}

        /// <summary>
        /// Runs on every close, including Cancel, so the layout is saved even when no change is
        /// applied.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\PrivaDor-NSK\DradaTia\GraphDependenciesWindow"))
                {
                    ControlSerializer.SaveForm(this, key, false);
                    ControlSerializer.SaveListView(_graphsListView, key, "GraphsListView");
                }
            }
            catch
            {
            }
        }

		private void _okButton_Click(object sender, RoutedEventArgs e)
		{
			List<SLGGraph> selectedGraphs = new List<SLGGraph>();
			foreach (SelectableNamedObject item in _graphs)
			{
				if (item.IsSelected)
				{
					selectedGraphs.Add(item.Obj as SLGGraph);
				}
			}
			// The checked list replaces the graph's dependencies, and it is empty when nothing is
			// checked. The call's result is not examined.
			_task.SetGraphDependencies(_graph, selectedGraphs.ToArray());
			DialogResult = true;
			Close();
		}

		/// <summary>
		/// The window is moved so that its left and top edges are not at negative screen
		/// coordinates.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (Left < 0) {
				Left = 0;
			}
			
			if (Top < 0) {
				Top = 0;
			}
		}
	}
}
