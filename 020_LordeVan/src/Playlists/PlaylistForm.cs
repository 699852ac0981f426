/*
 * Shows one playlist as a dockable panel: a single-column list view mirrors the playlist's linked
 * list of items, and toolbar buttons add video files or live inputs, remove items, reorder them,
 * and ask the project to play an item or show its first frame. Each row's Tag holds the playlist's
 * LinkedListNode, and that node's item holds the row back, so model and view change together in
 * every handler. The form listens to each item's StateOfPlayChanged to update the row's icon and
 * selection, and to the playlist's NameChanged to update the tab caption. The last folder used for
 * video files is kept in the current user's registry between sessions.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using SLTMPlaybackLib;

namespace LordeVan.Playlists
{
    internal partial class PlaylistForm : WeifenLuo.WinFormsUI.Docking.DockContent
    {
        Playlist _playlist;

        #region Constructors & Messaging

        public PlaylistForm(Playlist playlist)
        {
            InitializeComponent();

            _playlist = playlist;
            DockHandler.TabText = string.Format(Resources.Captions.Playlist, _playlist.Name);

            //copy column widths
            for (int i = 0; i < _playlistListView.Columns.Count; ++i)
            {
                // Copies each stored width into the column at the same index, so the playlist's
                // Columns must have at least as many entries as the list view has columns.
                _playlistListView.Columns[i].Width = _playlist.Columns[i];
            }

            //copy the items
            for (LinkedListNode<PlaylistItem> item = _playlist.Items.First;
                item != null; item = item.Next)
            {
                ListViewItem lvi = new ListViewItem(item.Value.Text);
                // The Tag holds the linked-list node itself, so later handlers can hand the node
                // straight to the playlist and project without searching.
                lvi.Tag = item;
                item.Value.ListViewItem = lvi;
                // The subscription lets state changes made elsewhere, such as by the project
                // during playback, update this row; _removeButton_Click unsubscribes it again.
                item.Value.StateOfPlayChanged += new PlaylistItem.StateOfPlayHandle(Value_StateOfPlayChanged);

                _playlistListView.Items.Add(lvi);
            }

            //set the 'add live' menu item tags
            _input1MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live1;
            // All six menu items share _input1MenuItem_Click, which reads the live line from this
            // Tag.
            _input2MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live2;
            _input3MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live3;
            _input4MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live4;
            _input5MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live5;
            _input6MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live6;

            UpdateButtons();
        }

        void Value_StateOfPlayChanged(object sender, StateOfPlayEventArg e)
        {
            // Select highlights and focuses the row, play clears the highlight; for other states
            // the selection is left as it is.
            if (e.State == PlayStatus.select)
            {
                e.Item.Selected = true;
                e.Item.Focused = true;
            }
            else if (e.State == PlayStatus.play)
            {
                e.Item.Selected = false;
                e.Item.Focused = false;
            }

            // The numeric value of the state is used as the index into _imageList, whose images
            // are keyed none, play_status, error and first_frame_shown at indexes 0 to 3.
            e.Item.StateImageIndex = (int)e.State;
        }


        void PlaylistForm_Load(object sender, EventArgs e)
        {
            // Subscribed here and unsubscribed in PlaylistForm_FormClosing, so the playlist stops
            // updating this tab once the form closes.
            _playlist.NameChanged += new EventHandler(_playlist_NameChanged);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
            {
                // CreateSubKey opens the key or creates it if it is missing; when no directory has
                // been stored, the dialog starts in Program.SLDataPath.
                this.openVideoFileDialog.InitialDirectory = key.GetValue("VideoFileDirectory", Program.SLDataPath) as string;
            }
        }

        void PlaylistForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _playlist.NameChanged -= new EventHandler(_playlist_NameChanged);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
            {
                // save last directory used to get video files
                if (!String.IsNullOrEmpty(this.openVideoFileDialog.InitialDirectory))
                {
                    // An empty directory is not written, so the value stored before is kept.
                    key.SetValue("VideoFileDirectory", this.openVideoFileDialog.InitialDirectory);
                }
            }
        }

        protected override string GetPersistString()
        {
            // The docking library saves this string with the layout; the playlist Id lets the
            // layout be matched back to this playlist when it is restored.
            return GetType().ToString() + " " + _playlist.Id.ToString();
        }

        void _playlist_NameChanged(object sender, EventArgs e)
        {
            DockHandler.TabText = string.Format(Resources.Captions.Playlist, _playlist.Name);
        }

        # endregion Constructors & Messaging

        #region Private Methods

        public void UpdateButtons()
        {
            // Play, first-frame and add-live need a player that supports the live interface; if
            // the project's player does not, the cast yields null and those buttons are disabled.
            ISLTMLive4VideoPlayer videoPlayer = MainForm.Project.VideoPlayer as ISLTMLive4VideoPlayer;

            _playButton.Enabled =
                (videoPlayer != null) && (_playlistListView.SelectedItems.Count == 1);

            _showFirstFrameButton.Enabled =
                (videoPlayer != null) && (_playlistListView.SelectedItems.Count == 1) &&
                !((LinkedListNode<PlaylistItem>)_playlistListView.SelectedItems[0].Tag).Value.IsLive;

            _addLiveSplitButton.Enabled =
                (videoPlayer != null);

            if (videoPlayer != null)
            {
                foreach (ToolStripMenuItem menuItem in _addLiveSplitButton.DropDownItems)
                {
                    // Each live input is enabled only when the player reports that line as
                    // available, i.e. returns a nonzero value.
                    menuItem.Enabled = videoPlayer.get_EnableLive((SLTMVPVideoLineType)menuItem.Tag) != 0;
                }
            }
        }

        private void _addFileButton_Click(object sender, EventArgs e)
        {
            // Clearing FileName makes the dialog open with no file already chosen.
            this.openVideoFileDialog.FileName = "";
            if (this.openVideoFileDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                // The next browse starts in the folder of the chosen file (the first one when
                // several are picked), falling back to Program.SLDataPath when no folder can be
                // taken from it; FormClosing later stores this folder.
                this.openVideoFileDialog.InitialDirectory =
                    string.IsNullOrEmpty(openVideoFileDialog.FileName) 
                    ? Program.SLDataPath
                    : (string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(openVideoFileDialog.FileName))
                        ? Program.SLDataPath
                        : System.IO.Path.GetDirectoryName(openVideoFileDialog.FileName)
                    );

                List<string> fileNames = new List<string>();
                fileNames.AddRange(openVideoFileDialog.FileNames);
                // Sorting with the default string comparer adds the files in alphabetical order of
                // their full paths, whatever order the dialog gave them in.
                fileNames.Sort();
                var items = _playlist.AddFiles(fileNames.ToArray());

                foreach (LinkedListNode<PlaylistItem> item in items)
                {
                    ListViewItem lvi = new ListViewItem(Path.GetFileName(item.Value.FileName));
                    lvi.Tag = item;
                    item.Value.ListViewItem = lvi;
                    item.Value.StateOfPlayChanged += new PlaylistItem.StateOfPlayHandle(Value_StateOfPlayChanged);

                    _playlistListView.Items.Add(lvi);
                }

                UpdateButtons();
            }
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            // Always takes the first selected row; removing that row also drops it from
            // SelectedItems, so the loop ends once the selection is empty.
            while (_playlistListView.SelectedItems.Count > 0)
            {
                LinkedListNode<PlaylistItem> node =
                    (LinkedListNode<PlaylistItem>)_playlistListView.SelectedItems[0].Tag;
                // Unsubscribing before removal stops the detached item from raising events at this
                // form.
                node.Value.StateOfPlayChanged -= new PlaylistItem.StateOfPlayHandle(Value_StateOfPlayChanged);
                _playlist.RemoveItem(node);
                _playlistListView.Items.Remove(_playlistListView.SelectedItems[0]);
            }

            UpdateButtons();
        }

        private void _playButton_Click(object sender, EventArgs e)
        {
            ListViewItem item = null;
            if (_playlistListView.SelectedItems.Count > 0)
            {
                item = _playlistListView.SelectedItems[0];
            }
            else  // play from start of the list
            {
                // With no selection, playback starts at the first row.
                item = _playlistListView.Items[0];
            }
            LinkedListNode<PlaylistItem> listNode = (LinkedListNode<PlaylistItem>)item.Tag;
            if (listNode.Value.IsLive)
            {
                MainForm.Project.ShowLive(listNode);
            }
            else
            {
                MainForm.Project.PlayItem(listNode);
            }
        }


        private void _playlistListView_ItemActivate(object sender, EventArgs e)
        {
            // Going through the button means double-click or Enter on a row does nothing while the
            // play button is disabled.
            if (_playButton.Enabled)
            {
                _playButton.PerformClick();
            }
        }

        private void _playlistListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Removal and reordering are allowed only when rows are selected and none of them is
            // playing or selected for play.
            bool userCanModifyList = (_playlistListView.SelectedItems.Count > 0);

            //loop through the selected items (if any), if any one is playing, none can be
            //removed
            if (userCanModifyList)
            {
                foreach (ListViewItem item in _playlistListView.SelectedItems)
                {
                    LinkedListNode<PlaylistItem> node = item.Tag as LinkedListNode<PlaylistItem>;
                    if (node.Value.State == PlayStatus.play
                        || node.Value.State == PlayStatus.select)
                    {
                        userCanModifyList = false;
                        break;
                    }
                }
            }

            _removeButton.Enabled = userCanModifyList;
            // Unlike UpdateButtons, this checks the player only for null, not for the live
            // interface.
            _playButton.Enabled = (MainForm.Project.VideoPlayer != null) && (_playlistListView.SelectedItems.Count == 1);
            _showFirstFrameButton.Enabled =
                (MainForm.Project.VideoPlayer != null) && (_playlistListView.SelectedItems.Count == 1) &&
                !((LinkedListNode<PlaylistItem>)_playlistListView.SelectedItems[0].Tag).Value.IsLive;

            if (_playlistListView.SelectedItems.Count != 1)
            {
                _moveDownButton.Enabled = false;
                _moveUpButton.Enabled = false;
            }
            else
            {
                int index = _playlistListView.SelectedItems[0].Index;
                // Up needs a row above and down a row below; with 3 rows and index 2 selected, up
                // is enabled and down is not.
                _moveUpButton.Enabled = (index > 0) & userCanModifyList;
                _moveDownButton.Enabled = (index < (_playlistListView.Items.Count - 1))
                    & userCanModifyList;
            }
        }

        private void _moveUpButton_Click(object sender, EventArgs e)
        {
            ListViewItem item = _playlistListView.SelectedItems[0];
            // The playlist is moved first, then the row is taken out and put back one place
            // higher, e.g. from index 2 to 1; the button is enabled only when the index is above
            // 0.
            _playlist.MoveUp((LinkedListNode<PlaylistItem>)item.Tag);
            int index = _playlistListView.Items.IndexOf(item);
            _playlistListView.Items.Remove(item);
            _playlistListView.Items.Insert(index - 1, item);
        }

        private void _moveDownButton_Click(object sender, EventArgs e)
        {
            ListViewItem item = _playlistListView.SelectedItems[0];
            // Mirrors _moveUpButton_Click: the row goes to index + 1, and the button is enabled
            // only when the row is not the last.
            _playlist.MoveDown((LinkedListNode<PlaylistItem>)item.Tag);
            int index = _playlistListView.Items.IndexOf(item);
            _playlistListView.Items.Remove(item);
            _playlistListView.Items.Insert(index + 1, item);
        }

        private void _input1MenuItem_Click(object sender, EventArgs e)
        {
            // The sender is whichever of the six input menu items was clicked, and its Tag, set in
            // the constructor, picks the live line.
            ToolStripMenuItem tsmi = sender as ToolStripMenuItem;

            LinkedListNode<PlaylistItem> listNode =
                _playlist.AddLive((SLTMVPVideoLineType)tsmi.Tag);

            ListViewItem lvi = new ListViewItem(listNode.Value.Text);
            lvi.Tag = listNode;
            listNode.Value.ListViewItem = lvi;
            listNode.Value.StateOfPlayChanged += new PlaylistItem.StateOfPlayHandle(Value_StateOfPlayChanged);

            _playlistListView.Items.Add(lvi);
        }
        #endregion

        #region Resize Events
        private void _showFirstFrameButton_Click(object sender, EventArgs e)
        {
            // The button is enabled only with exactly one non-live row selected, so the first
            // selected row is the one meant.
            MainForm.Project.ShowItemFirstFrame((LinkedListNode<PlaylistItem>)_playlistListView.SelectedItems[0].Tag);
        }

        private void _playlistListView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // The project is marked modified only when the width really differs from the stored
            // one, so events that report an unchanged width do not flag it.
            if (_playlist.Columns[e.ColumnIndex] != _playlistListView.Columns[e.ColumnIndex].Width)
            {
                _playlist.Columns[e.ColumnIndex] = _playlistListView.Columns[e.ColumnIndex].Width;
                MainForm.Project.IsModified = true;
            }
        }
        #endregion
    }
}
