using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.Win32;

namespace LordeVan
{
    /// <summary>
    /// Edits the keyboard shortcuts of the action groups, one group at a time, on copies of the
    /// groups. A key that another action of the same group already uses is refused (keys are unique
    /// within a group only, as PerformClick searches one group). OK stores the groups under the
    /// Shortcuts key, loads them back into the project's groups and tells the windows that use them.
    /// </summary>
    class ShortcutsForm : Form
    {
        private readonly ComboBox _groupComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true };
        private readonly PropertyGrid _propertyGrid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = true };
        private readonly ActionsGroup[] _groups;
        // The keys each action had when last accepted: a refused key goes back to them (Mono's
        // grid hands the new value as PropertyValueChangedEventArgs.OldValue).
        private readonly Dictionary<Action, Keys> _acceptedKeys = new Dictionary<Action, Keys>();

        public ShortcutsForm()
        {
            Text = "Keyboard Shortcuts";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(420, 420);
            MinimizeBox = ShowInTaskbar = false;
            ActionsGroupCollection groups = MainForm.Project.ActionsGroups;
            _groups = new ActionsGroup[groups.Count];
            for (int i = 0; i < groups.Count; i++)
            {
                _groups[i] = (ActionsGroup)((ActionsGroup)((System.Collections.IList)groups)[i]).Clone();
                foreach (Action action in _groups[i])
                    _acceptedKeys[action] = action.Keys;
            }
            _groupComboBox.Items.AddRange(_groups);
            _groupComboBox.Format += delegate (object s, ListControlConvertEventArgs e) { e.Value = ((ActionsGroup)e.ListItem).Name; };
            _groupComboBox.SelectedIndexChanged += delegate { _propertyGrid.SelectedObject = _groupComboBox.SelectedItem; _propertyGrid.ExpandAllGridItems(); };
            _propertyGrid.PropertyValueChanged += onPropertyValueChanged;

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.Click += onOK;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(_propertyGrid);
            Controls.Add(_groupComboBox);
            Controls.Add(buttons);
            if (_groups.Length > 0)
                _groupComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The action of the edited one's group (the edited one left aside) that is bound to these
        /// keys; null when the keys are free there or none.
        /// </summary>
        internal Action FindShortcut(Action edited, Keys keys)
        {
            if (keys == Keys.None)
                return null;
            foreach (ActionsGroup group in _groups)
                if (((System.Collections.IList)group).Contains(edited))
                    foreach (Action action in group)
                        if (action != edited && action.Keys == keys)
                            return action;
            return null;
        }

        internal ActionsGroup[] Groups
        {
            get { return _groups; }
        }

        private void onPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            Action action = e.ChangedItem.Parent == null ? null : e.ChangedItem.Parent.Value as Action;
            if (action == null)
                return;
            if (FindShortcut(action, action.Keys) != null)
            {
                MessageBox.Show(this, Resources.Messages.ShortcutChanged, Resources.Captions.ShortcutChanged, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                action.Keys = _acceptedKeys[action];
                _propertyGrid.Refresh();
                _propertyGrid.ExpandAllGridItems();
            }
            else
                _acceptedKeys[action] = action.Keys;
        }

        internal void onOK(object sender, EventArgs e)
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
