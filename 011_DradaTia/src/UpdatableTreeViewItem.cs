/*
 * A tree item with a delete mark for mark-and-sweep refreshing. MarkForDeleting flags a node and
 * all its updatable descendants, Update clears the mark on nodes that are still current, and
 * DeleteItems then removes the children that remain flagged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DradaTia
{
	public class UpdatableTreeViewItem : TreeViewItem
	{
		private bool _deleteFlag;

		//--------------------------------------------------
		public bool DeleteFlag
		{
			get { return _deleteFlag; }
		}

		//--------------------------------------------------
		public virtual void Update()
		{
			_deleteFlag = false;
		}

		//--------------------------------------------------
		public void MarkForDeleting()
		{
			_deleteFlag = true;

			foreach (Object obj in Items)
			{
				UpdatableTreeViewItem updatableItem = obj as UpdatableTreeViewItem;

				if (updatableItem != null)
				{
					updatableItem.MarkForDeleting();
				}
			}
		}

		//--------------------------------------------------
		public virtual void DeleteItems()
		{
			List<UpdatableTreeViewItem> delItems = new List<UpdatableTreeViewItem>();

			// Не действует условие из-за "общности" типа TreeViewItem как контейнера, проверяем на NULL
			foreach (Object obj in Items)
			{
				UpdatableTreeViewItem item = obj as UpdatableTreeViewItem;
				if (item != null)
				{
					// A flagged child is removed with its whole subtree; an unflagged child is
					// recursed into.
					if (item._deleteFlag)
					{
						delItems.Add(item);
					}
					else
					{
						item.DeleteItems();
					}
				}
			}

			// Removal waits until the enumeration ends, because changing Items inside the foreach
			// would throw.
			foreach (UpdatableTreeViewItem item in delItems)
			{
				Items.Remove(item);
			}
		}
	}
}
