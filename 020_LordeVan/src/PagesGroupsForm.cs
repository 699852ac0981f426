/*
 * Lets the user add, rename and remove page groups in a dialog, using ListView items whose Tag
 * holds each PagesGroup. The constructor fills the list from the given collection, sets a minimum
 * size and restores window and list layout from the registry; FormClosing saves them back. Adding
 * and removing only change the list items, but renaming sets Name on the shared PagesGroup object
 * right away, even if the dialog is later cancelled. Info is set only when OK is clicked, and then
 * holds the tagged groups in list order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace LordeVan
{
    internal partial class PagesGroupsForm : Form
    {
        public PagesGroupsForm(PagesGroupCollection groups)
        {
            InitializeComponent();
            foreach (PagesGroup group in groups)
            {
                ListViewItem item = new ListViewItem(group.Name);
                item.Tag = group;
                _groupsListView.Items.Add(item);
            }
            // The layout's smallest preferred size plus its margin and the form padding becomes
            // the minimum size, so the form can't be shrunk below what the controls need.
            Size prefferedSize = tableLayoutPanel1.GetPreferredSize(new Size(0, 0));
            MinimumSize = new Size(prefferedSize.Width + tableLayoutPanel1.Margin.Horizontal + Padding.Horizontal, prefferedSize.Height + tableLayoutPanel1.Margin.Vertical + Padding.Vertical);
            // MinimumSize is set before the saved size is restored, so a stored size smaller than
            // the minimum is raised to it.
            FormSerializer.LoadForm(Program.SLRegistryKey + @"\PagesGroupsForm", this);
            FormSerializer.LoadListView(Program.SLRegistryKey + @"\PagesGroupsForm\PagesGroupsListView", this._groupsListView);
        }

        public PagesGroup[] Info
        {
            get;
            private set;
        }


        private void PagesGroupsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            FormSerializer.SaveForm(Program.SLRegistryKey + @"\PagesGroupsForm", this);
            FormSerializer.SaveListView(Program.SLRegistryKey + @"\PagesGroupsForm\PagesGroupsListView", this._groupsListView);
        }

        private void _addButton_Click(object sender, EventArgs e)
        {
            AddGroup();
        }

        private void _renameButton_Click(object sender, EventArgs e)
        {
            RenameGroup();
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            RemoveGroups();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            List<PagesGroup> info = new List<PagesGroup>();
            foreach (ListViewItem item in _groupsListView.Items)
            {
                // Every item added by this form carries a PagesGroup tag, so the cast yields a
                // group for each item.
                info.Add(item.Tag as PagesGroup);
            }
            Info = info.ToArray();
        }

        private void _groupsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Remove works on any multi-selection, while rename needs exactly one selected item.
            _removeButton.Enabled = _groupsListView.SelectedItems.Count > 0;
            _renameButton.Enabled = _groupsListView.SelectedItems.Count == 1;
        }

        private void _groupsListView_ItemActivate(object sender, EventArgs e)
        {
            RenameGroup();
        }

        private void _groupsListView_KeyDown(object sender, KeyEventArgs e)
        {
            // The modifier checks make only the bare Delete or Insert key act, and only Ctrl+A
            // select all.
            if ((e.KeyCode == Keys.Delete) && (!e.Control) && (!e.Shift) && (!e.Alt))
            {
                RemoveGroups();
            }
            else if ((e.KeyCode == Keys.Insert) && (!e.Control) && (!e.Shift) && (!e.Alt))
            {
                AddGroup();
            }
            else if ((e.KeyCode == Keys.A) && (e.Control) && (!e.Shift) && (!e.Alt))
            {
                foreach (ListViewItem item in _groupsListView.Items)
                {
                    item.Selected = true;
                }
            }
        }

        private void AddGroup()
        {
            using (SetNameForm form = new SetNameForm(LordeVan.Resources.Captions.AddGroup) { ObjectName = string.Empty, ObjectList = _groupsListView })
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    ListViewItem item = new ListViewItem(form.ObjectName);
                    // The name constructor gives the new group a fresh Guid and graphics view
                    // mode.
                    item.Tag = new PagesGroup(form.ObjectName);
                    _groupsListView.Items.Add(item);
                }
            }
        }

        private void RenameGroup()
        {
            // Rename acts on the focused item, not the selection; item text and group name are
            // both updated, and the Name setter raises NameChanged only when the value differs.
            if (_groupsListView.FocusedItem != null)
            {
                PagesGroup group = _groupsListView.FocusedItem.Tag as PagesGroup;
                if (group != null)
                {
                    using (SetNameForm form = new SetNameForm(LordeVan.Resources.Captions.RenameGroup) { ObjectName = group.Name, ObjectList = _groupsListView })
                    {
                        if (form.ShowDialog(this) == DialogResult.OK)
                        {
                            _groupsListView.FocusedItem.Text = form.ObjectName;
                            group.Name = form.ObjectName;
                        }
                    }
                }
            }
        }

        private void RemoveGroups()
        {
            if (_groupsListView.SelectedItems.Count < 1)
                return;
            if (MessageBox.Show(this, LordeVan.Resources.Messages.RemoveGroups, LordeVan.Resources.Captions.RemoveGroups, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The first selected item is removed each pass because SelectedItems shrinks as
                // items leave the list.
                while (_groupsListView.SelectedItems.Count > 0)
                {
                    _groupsListView.Items.Remove(_groupsListView.SelectedItems[0]);
                }
            }
        }
    }
}
