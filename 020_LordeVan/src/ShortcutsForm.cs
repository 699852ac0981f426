using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace LordeVan
{
	/// <summary>
	/// Edits the keyboard shortcuts of the action groups; OK stores them under the Shortcuts key
	/// and tells the windows that use them.
	/// </summary>
	class ShortcutsForm : Form
	{
		private readonly PropertyGrid _propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
		private readonly ActionsGroup[] _groups;

		public ShortcutsForm()
		{
			Text = Resources.Captions.ShortcutChanged;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(420, 420);
			ShowInTaskbar = false;
			ActionsGroupCollection groups = MainForm.Project.ActionsGroups;
			_groups = new ActionsGroup[groups.Count];
			for (int i = 0; i < groups.Count; i++)
				_groups[i] = (ActionsGroup)((ActionsGroup)((System.Collections.IList)groups)[i]).Clone();
			_propertyGrid.SelectedObjects = _groups;

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			ok.Click += onOK;
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(_propertyGrid);
			Controls.Add(buttons);
		}

		private void onOK(object sender, EventArgs e)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey + "\\Shortcuts"))
			{
				foreach (ActionsGroup group in _groups)
					group.save(key);
				foreach (ActionsGroup group in MainForm.Project.ActionsGroups)
					group.load(key);
			}
			MainForm.Project.OnShortcutsModified();
		}
	}
}
