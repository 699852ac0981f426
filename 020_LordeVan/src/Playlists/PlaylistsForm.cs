/*
 * Lists the project's playlists with each Playlist object in its row's Tag, so adding and removing
 * act on the rows rather than on the project's list. Adding creates a new Playlist for a named
 * row, and removing drops the selected rows after a Yes/No question. OK copies the rows, in order,
 * into Info; Cancel leaves Info null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LordeVan.Playlists
{
    /// <summary>
    /// Adds, renames and removes the project's playlists, as PagesGroupsForm does for page groups.
    /// Info is set only when OK is clicked; it holds the caller's own Playlist objects (renamed in
    /// place) in list order, new ones included.
    /// </summary>
    class PlaylistsForm : Form
    {
        private readonly ListView _playlistsListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, HeaderStyle = ColumnHeaderStyle.None };
        private readonly Button _renameButton;
        private readonly Button _removeButton;

        public PlaylistsForm()
        {
            Text = Resources.Captions.Playlist;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(400, 300);
            _playlistsListView.Columns.Add(string.Empty, 360);
            foreach (Playlist playlist in MainForm.Project.Playlists)
                _playlistsListView.Items.Add(new ListViewItem(playlist.Name) { Tag = playlist });
            _playlistsListView.SelectedIndexChanged += delegate { UpdateButtons(); };
            // ItemActivate also renames, and RenamePlaylist checks for a single selection itself
            // because activation can happen with several rows selected.
            _playlistsListView.ItemActivate += delegate { RenamePlaylist(); };

            FlowLayoutPanel side = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, AutoSize = true };
            side.Controls.Add(MakeButton(Resources.Captions.AddPlaylist, delegate { AddPlaylist(); }));
            // The buttons are stored in fields here for UpdateButtons, which first runs at the end
            // of the constructor once both fields are set.
            side.Controls.Add(_renameButton = MakeButton(Resources.Captions.RenamePlaylist, delegate { RenamePlaylist(); }));
            side.Controls.Add(_removeButton = MakeButton(Resources.Captions.RemovePlaylists, delegate { RemovePlaylists(); }));
            FlowLayoutPanel bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // OK closes the dialog through its DialogResult and also runs onOK, so Info is filled
            // before ShowDialog returns.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.Click += onOK;
            bottom.Controls.Add(cancel);
            bottom.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(_playlistsListView);
            Controls.Add(side);
            Controls.Add(bottom);
            UpdateButtons();
        }

        public Playlist[] Info { get; private set; }

        private static Button MakeButton(string text, EventHandler onClick)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += onClick;
            return button;
        }

        /// <summary>
        /// Remove needs at least one selected row, Rename exactly one.
        /// </summary>
        private void UpdateButtons()
        {
            _removeButton.Enabled = _playlistsListView.SelectedItems.Count > 0;
            _renameButton.Enabled = _playlistsListView.SelectedItems.Count == 1;
        }

        private void onOK(object sender, EventArgs e)
        {
            List<Playlist> info = new List<Playlist>();
            foreach (ListViewItem item in _playlistsListView.Items)
                info.Add((Playlist)item.Tag);
            Info = info.ToArray();
        }

        private void AddPlaylist()
        {
            // ObjectName starts empty for a new playlist, and a row is added at the end only when
            // the name dialog returns OK.
            using (SetNameForm form = new SetNameForm(Resources.Captions.AddPlaylist) { ObjectName = string.Empty, ObjectList = _playlistsListView })
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    _playlistsListView.Items.Add(new ListViewItem(form.ObjectName) { Tag = new Playlist(form.ObjectName) });
            }
        }

        private void RenamePlaylist()
        {
            if (_playlistsListView.SelectedItems.Count != 1)
                return;
            ListViewItem item = _playlistsListView.SelectedItems[0];
            using (SetNameForm form = new SetNameForm(Resources.Captions.RenamePlaylist) { ObjectName = item.Text, ObjectList = _playlistsListView })
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // Row text and Playlist.Name are set together, so the name shown and the name
                    // kept agree.
                    item.Text = form.ObjectName;
                    ((Playlist)item.Tag).Name = form.ObjectName;
                }
            }
        }

        private void RemovePlaylists()
        {
            if (_playlistsListView.SelectedItems.Count < 1)
                return;
            if (MessageBox.Show(this, Resources.Messages.RemovePlaylists, Resources.Captions.RemovePlaylists, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Each removal shrinks the selected collection, so taking SelectedItems[0]
                // repeatedly empties the selection without walking a collection while it changes.
                while (_playlistsListView.SelectedItems.Count > 0)
                    _playlistsListView.Items.Remove(_playlistsListView.SelectedItems[0]);
            }
        }
    }
}
