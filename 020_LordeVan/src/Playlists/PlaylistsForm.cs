using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LordeVan.Playlists
{
	/// <summary>
	/// Adds, renames and removes the project's playlists; Info hands back the edited list, the
	/// playlists kept being the same objects.
	/// </summary>
	class PlaylistsForm : Form
	{
		private readonly ListBox _listBox = new ListBox { Dock = DockStyle.Fill };
		private readonly TextBox _nameTextBox = new TextBox { Dock = DockStyle.Top };

		public PlaylistsForm()
		{
			Text = Resources.Captions.Playlist;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(360, 300);
			ShowInTaskbar = false;
			_listBox.DisplayMember = "Name";
			foreach (Playlist playlist in MainForm.Project.Playlists)
				_listBox.Items.Add(playlist);

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
			buttons.Controls.Add(MakeButton(Resources.Captions.AddPlaylist, onAdd));
			buttons.Controls.Add(MakeButton(Resources.Captions.RenamePlaylist, onRename));
			buttons.Controls.Add(MakeButton(Resources.Captions.RemovePlaylists, onRemove));
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			buttons.Controls.Add(ok);
			buttons.Controls.Add(cancel);
			CancelButton = cancel;
			Controls.Add(_listBox);
			Controls.Add(_nameTextBox);
			Controls.Add(buttons);
		}

		public Playlist[] Info
		{
			get
			{
				List<Playlist> info = new List<Playlist>();
				foreach (Playlist playlist in _listBox.Items)
					info.Add(playlist);
				return info.ToArray();
			}
		}

		private static Button MakeButton(string text, EventHandler onClick)
		{
			Button button = new Button { Text = text, AutoSize = true };
			button.Click += onClick;
			return button;
		}

		private void onAdd(object sender, EventArgs e)
		{
			if (_nameTextBox.Text.Trim().Length == 0)
				return;
			_listBox.SelectedIndex = _listBox.Items.Add(new Playlist(_nameTextBox.Text.Trim()));
		}

		private void onRename(object sender, EventArgs e)
		{
			Playlist playlist = _listBox.SelectedItem as Playlist;
			if (playlist == null || _nameTextBox.Text.Trim().Length == 0)
				return;
			playlist.Name = _nameTextBox.Text.Trim();
			_listBox.Items[_listBox.SelectedIndex] = playlist;
		}

		private void onRemove(object sender, EventArgs e)
		{
			if (_listBox.SelectedIndex >= 0 && MessageBox.Show(this, Resources.Messages.RemovePlaylists, Resources.Captions.RemovePlaylists,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				_listBox.Items.RemoveAt(_listBox.SelectedIndex);
		}
	}
}
