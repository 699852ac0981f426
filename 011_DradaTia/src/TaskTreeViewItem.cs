/*
 * A tree node for one SLGTask whose header shows the task name and whether the task is running or
 * stopped. The header is rebuilt by Update whenever the Task property is set. Its context menu
 * holds create, rename and delete items, which are exposed as properties; no click handlers are
 * attached here. The two flag methods walk the child items and set each TaskGraphTreeViewItem's
 * Role relative to a selected graph.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

using SLGraphClient;

namespace DradaTia
{
	internal class TaskTreeViewItem : UpdatableTreeViewItem
	{
		private SLGTask _task;

		private MenuItem _createMenuItem;
		private MenuItem _renameMenuItem;
		private MenuItem _deleteMenuItem;

		//--------------------------------------------------
		public TaskTreeViewItem(SLGTask task)
		{
			_task = task;
			// Update reads _task.State, so the task must not be null; base Update also clears the
			// delete mark.
			Update();

			// Selecting the node on right-button down means it is already selected when its
			// context menu opens.
			this.PreviewMouseRightButtonDown += TaskTreeViewItem_PreviewMouseRightButtonDown;

			_createMenuItem = new MenuItem();
			_createMenuItem.Header = StringResources.CreateTaskMenu;

			_renameMenuItem = new MenuItem();
			_renameMenuItem.Header = StringResources.RenameTaskMenu;

			_deleteMenuItem = new MenuItem();
			_deleteMenuItem.Header = StringResources.DeleteTaskMenu;

			ContextMenu = new ContextMenu();
			ContextMenu.Items.Add(_createMenuItem);
			ContextMenu.Items.Add(_renameMenuItem);
			ContextMenu.Items.Add(_deleteMenuItem);
		}

		//--------------------------------------------------
		public SLGTask Task 
		{
			get
			{
				return _task;
			}

			set
			{
				_task = value;
				Update();
			}
		}

		//--------------------------------------------------
		public MenuItem CreateMenuItem
		{
			get { return _createMenuItem; }
		}

		//--------------------------------------------------
		public MenuItem RenameMenuItem
		{
			get { return _renameMenuItem; }
		}

		//--------------------------------------------------
		public MenuItem DeleteMenuItem 
		{
			get { return _deleteMenuItem; }
		}

		//--------------------------------------------------
		public override void Update()
		{
			// Any state other than Running is shown as stopped.
			if (_task.State == SLGTaskState.Running)
			{
				Header = String.Format(StringResources.TaskNodeFormat, _task.Name, StringResources.Running);
			}
			else
			{
				Header = String.Format(StringResources.TaskNodeFormat, _task.Name, StringResources.Stopped);
			}

			base.Update();
		}

		//--------------------------------------------------
		public void ClearGrapsDependecyFlag()
		{
			foreach (Object obj in Items)
			{
				TaskGraphTreeViewItem graphItem = obj as TaskGraphTreeViewItem;

				if (graphItem != null)
				{
					graphItem.Role = GraphRole.None;
				}
			}
		}

		//--------------------------------------------------
		public void UpdateGraphDependecyFlag(TaskGraphTreeViewItem selectedGraph)
		{
			foreach (Object obj in Items)
			{
				TaskGraphTreeViewItem taskItem = obj as TaskGraphTreeViewItem;

				if (taskItem != null)
				{
					// The selected graph becomes Slave, and a sibling for which
					// IsDependant(sibling, false) returns 0 becomes Master. Every other sibling
					// becomes None. With a null selection every item gets None, the same as
					// ClearGrapsDependecyFlag.
					if (taskItem == selectedGraph)
					{
						taskItem.Role = GraphRole.Slave;
					}
					else if (selectedGraph != null && selectedGraph.Graph.IsDependant(taskItem.Graph, false) == 0)
					{
						taskItem.Role = GraphRole.Master;
					}
					else
					{
						taskItem.Role = GraphRole.None;
					}
				}
			}
		}

		//--------------------------------------------------
		private void TaskTreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			this.IsSelected = true;
		}
	}
}
