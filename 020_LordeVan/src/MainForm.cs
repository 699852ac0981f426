/*
 * The main window of the titling program. It creates, opens, saves and closes the project held in
 * titlerProjectComponent and builds the docked windows around it. Opening a project fills three
 * dictionaries that pair each layer, pages group and playlist with its own dockable form, and
 * restores their layout from the dock XML stored with the project. RestoreWindows then places any
 * form the layout left out and rebuilds the View submenus, and DockStateChanged handlers keep
 * those menu checks in step with what is visible. Window placement, project folder and video
 * device are read from the registry on load and written back on closing.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

using Microsoft.Win32;

using SLTMTitleRunTime;

namespace LordeVan
{
	partial class MainForm : Form
	{
		/// <summary>
		/// Dock layout XML captured by RestoreWindows or by a successful save. TryCloseProject
		/// falls back to it when there is no dock panel to serialize, and it is reset to null once
		/// the project is closed.
		/// </summary>
		private string _lastLayout;
		/// <summary>
		/// Path of the project file that is open from disk, or empty for a project built by
		/// InternalNewProject and never saved. Save turns into Save As while it is empty, and a
		/// language restart passes it to the new process.
		/// </summary>
		private string _newsProject = string.Empty;

		/// <summary>
		/// Set by the language menu items just before Close, so that onFormClosing starts a new
		/// instance of the executable after saving the settings.
		/// </summary>
		private bool _bRestart;
		/// <summary>
		/// Recent-files list shown under the Recent Files menu item and persisted under the MRU
		/// subkey of the program's registry key.
		/// </summary>
		private MruStripMenu _mruStripMenu;		
		/// <summary>
		/// Each dictionary pairs a project object with its single docked form. The View submenu
		/// rebuilds index these by the project's collections, so every layer, group and playlist
		/// needs an entry before those rebuilds run.
		/// </summary>
		private Dictionary<TitlesLayer, LayerForm> _layersWindows = new Dictionary<TitlesLayer, LayerForm>();
		private Dictionary<PagesGroup, PagesGroupForm> _pagesGroupsWindows = new Dictionary<PagesGroup, PagesGroupForm>();
		private Dictionary<Playlists.Playlist, Playlists.PlaylistForm> _playlistsWindows = new Dictionary<Playlists.Playlist, Playlists.PlaylistForm>();		

		/// <summary>
		/// Created by OpenProject or InternalNewProject and disposed by CloseWindows, so it is null
		/// while no project windows exist.
		/// </summary>
		private WeifenLuo.WinFormsUI.Docking.DockPanel _dockPanel;
		private PreviewForm _previewForm;
		private TemplateDataSourcesForm _dataSourcesForm;
		private Timers.TimersForm _timersForm;
        /// <summary>
        /// Device type and index used when a project is created. They are loaded from and saved to
        /// the registry, and they change when the user picks another board.
        /// </summary>
        private VideoDeviceType _defaultVideoDevice = VideoDeviceType.FD300;
		private int _defaultDeviceIndex = 0;

		/// <summary>
		/// Set in the constructor. The static properties and the static GetDockContent callback
		/// reach the form through it, so they assume a single MainForm.
		/// </summary>
		private static MainForm mainForm;

		/// <summary>
		/// The project passed in is only remembered here. onFormLoad opens it after a video device
		/// has been set up, because project loading needs the device chosen first.
		/// </summary>
		public MainForm(string project)
		{
			InitializeComponent();			
			// Assigned right after InitializeComponent, before any code that uses the static
			// accessors can run.
			mainForm = this;

			_mruStripMenu = new MruStripMenu(_recentFilesMenuItem, new MruStripMenu.ClickedHandler(onMruFile), Program.SLRegistryKey + @"\MRU", true, 10);
			// Recent Files is greyed out when the stored list has no entries.
			_recentFilesMenuItem.Enabled = _mruStripMenu.MenuItems.Count > 0;

			// A missing or nonexistent path leaves _newsProject empty, so onFormLoad creates a new
			// project instead of opening one.
			if (!string.IsNullOrEmpty(project) && new FileInfo(project).Exists)
				_newsProject = project;			
		}

		/// <summary>
		/// Returns null between CloseWindows and the next open or new project, because the field is
		/// cleared there.
		/// </summary>
		public static PreviewForm PreviewForm
		{
			get { return mainForm._previewForm; }
		}

		public static Timers.TimersForm TimersForm
		{
			get { return mainForm._timersForm; }
		}

		public static TitlerProjectComponent Project
		{
			get { return mainForm.titlerProjectComponent; }
		}

		/// <summary>
		/// Subscribed in the designer. Every change the project reports refreshes the caption so
		/// that the modified form of the title is shown.
		/// </summary>
		void _project_ProjectModified(object sender, EventArgs e)
		{
			UpdateTitle();
		}

		/// <summary>
		/// Chooses one of three caption formats, each also given Program.Instance: no project file,
		/// modified, or unmodified. For a file "C:\Shows\News.LordeVanProj", the name put into the
		/// caption is "News".
		/// </summary>
		private void UpdateTitle()
		{
			if (string.IsNullOrEmpty(titlerProjectComponent.ProjectFile))
				Text = string.Format(Resources.Captions.NoProject, Program.Instance);
			else
			{
				string title = Path.GetFileNameWithoutExtension(titlerProjectComponent.ProjectFile);
				if (titlerProjectComponent.IsModified)
					Text = string.Format(Resources.Captions.ModifiedProject, title, Program.Instance);
				else
					Text = string.Format(Resources.Captions.Project, title, Program.Instance);
			}
		}

		/// <summary>
		/// Shows the Edit and View menus and enables Close, Save and Save As. It then places every
		/// form whose DockState is still Unknown and rebuilds the three View submenus, which needs
		/// every dictionary entry in place first. Finally it stores the resulting layout in
		/// _lastLayout.
		/// </summary>
		private void RestoreWindows()
		{
			_editMenuItem.Visible = true;
			_viewMenuItem.Visible = true;
			_closeMenuItem.Enabled = true;
			_saveMenuItem.Enabled = true;
			_saveAsMenuItem.Enabled = true;

			// Unknown means the form was never added to the panel. Forms that LoadFromXml already
			// placed keep their saved position; the others go to a fixed side: preview as a
			// document, layers on the left, groups and playlists on the right.
			if (_previewForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Unknown)
				_previewForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);

			foreach (LayerForm layerForm in _layersWindows.Values)
				if (layerForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Unknown)
					layerForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);

			foreach (PagesGroupForm groupForm in _pagesGroupsWindows.Values)
				if (groupForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Unknown)
					groupForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);

			foreach (Playlists.PlaylistForm playlistForm in _playlistsWindows.Values)
				if (playlistForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Unknown)
					playlistForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);

			UpdateTitle();
			UpdateLayersWindowsMenu();
			UpdatePagesGroupsWindowsMenu();
			UpdatePlaylistsWindowsMenu();			

			// This snapshot lets TryCloseProject still hand a layout to Save after the panel is
			// gone.
			using (MemoryStream stream = new MemoryStream())
			{
				_dockPanel.SaveAsXml(stream, Encoding.Unicode);
				_lastLayout = Encoding.Unicode.GetString(stream.GetBuffer());
			}
		}

		/// <summary>
		/// The reverse of RestoreWindows. It hides the project menus, detaches and closes every
		/// docked form, empties the three dictionaries, and disposes the dock panel. Each field is
		/// nulled so that the next open or new project builds fresh forms.
		/// </summary>
		private void CloseWindows()
		{
			_editMenuItem.Visible = false;
			_viewMenuItem.Visible = false;
			_closeMenuItem.Enabled = false;
			_saveMenuItem.Enabled = false;
			_saveAsMenuItem.Enabled = false;

			if (_dataSourcesForm != null)
			{
				// The handler is removed before Close, so this form no longer drives the menu
				// check once it is dropped.
				_dataSourcesForm.DockStateChanged -= new EventHandler(_dataSourcesForm_DockStateChanged);
				_dataSourcesForm.Close();
				_dataSourcesForm = null;

				_templateDataSourcesMenuItem.Checked = false;
			}

			if (_timersForm != null)
			{
				_timersForm.DockStateChanged -= new EventHandler(_timersForm_DockStateChanged);
				_timersForm.Close();
				_timersForm = null;

				_timersWindowMenuItem.Checked = false;
			}

			foreach (LayerForm layerForm in _layersWindows.Values)
			{
				layerForm.DockStateChanged -= new EventHandler(_layerForm_DockStateChanged);
				layerForm.Close();
			}
			_layersWindows.Clear();
			_layersWindowsMenuItem.Checked = false;

			foreach (PagesGroupForm groupForm in _pagesGroupsWindows.Values)
			{
				groupForm.DockStateChanged -= new EventHandler(_groupForm_DockStateChanged);
				groupForm.Close();
			}
			_pagesGroupsWindows.Clear();

			foreach (Playlists.PlaylistForm playlistForm in _playlistsWindows.Values)
			{
				playlistForm.DockStateChanged -= new EventHandler(_playlistForm_DockStateChanged);
				playlistForm.Close();
			}
			_playlistsWindows.Clear();
			_playlistsWindowsMenuItem.Checked = false;

			if (_previewForm != null)
			{
				_previewForm.DockStateChanged -= new EventHandler(_previewForm_DockStateChanged);
				_previewForm.Close();
				// The preview provider is cleared so the project holds no reference to the closed
				// preview form.
				titlerProjectComponent.PreviewProvider = null;
				_previewForm = null;
			}

			if (_dockPanel != null)
			{
				// Removing the panel from _mainPanel before disposing it leaves the main panel
				// empty for the next project's dock panel.
				_mainPanel.Controls.Remove(_dockPanel);
                _dockPanel.Dispose();
				_dockPanel = null;				
			}
		}

		/// <summary>
		/// Returns false for an empty path or a failed load, and true once all windows are built.
		/// On success the path becomes _newsProject, and callers then update the recent-files list
		/// or fall back to a new project.
		/// </summary>
		private bool OpenProject(string project)
		{
			if (string.IsNullOrEmpty(project))
				return false;

			using (new WaitCursorHelper(this))
			{
				// Preview, data sources and timers forms are created before Load. Load needs the
				// preview's title engine, and GetDockContent may hand these forms to the dock
				// panel while the layout loads.
				_previewForm = new PreviewForm();
				_previewForm.DockStateChanged += new EventHandler(_previewForm_DockStateChanged);
				titlerProjectComponent.PreviewProvider = _previewForm;

				_dataSourcesForm = new TemplateDataSourcesForm();
				_dataSourcesForm.DockStateChanged += new EventHandler(_dataSourcesForm_DockStateChanged);

				_timersForm = new Timers.TimersForm();
				_timersForm.DockStateChanged += new EventHandler(_timersForm_DockStateChanged);
			
				string dockProperties;
				// Load reports failure by returning false and setting LastErrorString. On success
				// it gives back the dock layout XML that was saved with the project.
				if (!titlerProjectComponent.Load(project, _previewForm.GetTitleEngine(), out dockProperties))
				{
					// The error box is skipped when there is no message or when the message equals
					// the CreateDeviceError text.
					if (!string.IsNullOrEmpty(titlerProjectComponent.LastErrorString) && titlerProjectComponent.LastErrorString != Resources.Messages.CreateDeviceError)
						MessageBox.Show(this, titlerProjectComponent.LastErrorString, Resources.Captions.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				// The layout string is turned back into UTF-16 bytes, the same encoding that
				// SaveAsXml uses everywhere in this form.
				using (MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes(dockProperties)))
				{
					try
					{
						_dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
						_dockPanel.Theme = new WeifenLuo.WinFormsUI.Docking.PlainTheme();
						_dockPanel.DockTopPortion = 0.1;
						_mainPanel.Controls.Add(_dockPanel);
						_dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
						_dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;

						// For each saved content, LoadFromXml calls GetDockContent with its
						// persist string. Contents for which that returns null are left out of the
						// restored layout.
						_dockPanel.LoadFromXml(stream, GetDockContent);
					}
					catch (Exception e)
					{
						// Any exception while the panel is built or the layout loads closes the
						// project and tears down every window. The error is then reported, and
						// _newsProject is cleared so that no stale path stays behind.
						titlerProjectComponent.Close();
						CloseWindows();

						string s = Resources.Messages.ProjectInvalid + "\n\n" + e.Message;
						MessageBox.Show(this, s, Resources.Captions.Error,
									MessageBoxButtons.OK, MessageBoxIcon.Error);
						_newsProject = string.Empty;
						return false;
					}
				}

				// GetDockContent has already created forms for objects named in the layout.
				// ContainsKey skips those, and the loop adds forms only for layers left out, which
				// RestoreWindows then docks at their default side. The group and playlist loops
				// below work the same way.
				foreach (TitlesLayer layer in titlerProjectComponent.TitlesLayers)
				{
					if (!_layersWindows.ContainsKey(layer))
					{
						LayerForm layerForm = new LayerForm(layer);
						layerForm.DockStateChanged += new EventHandler(_layerForm_DockStateChanged);
						_layersWindows.Add(layer, layerForm);
					}
				}

				foreach (PagesGroup group in titlerProjectComponent.PagesGroups)
				{
					if (!_pagesGroupsWindows.ContainsKey(group))
					{
						PagesGroupForm groupForm = new PagesGroupForm(group);
						groupForm.DockStateChanged += new EventHandler(_groupForm_DockStateChanged);
						_pagesGroupsWindows.Add(group, groupForm);
					}
				}

				foreach (Playlists.Playlist playlist in titlerProjectComponent.Playlists)
				{
					if (!_playlistsWindows.ContainsKey(playlist))
					{
						Playlists.PlaylistForm playlistForm = new Playlists.PlaylistForm(playlist);
						playlistForm.DockStateChanged += new EventHandler(_playlistForm_DockStateChanged);
						_playlistsWindows.Add(playlist, playlistForm);
					}
				}

				// The timers form is refreshed only after the project has loaded.
				_timersForm.RefreshTimers();

				RestoreWindows();

				// The checkbox mirrors whether the project has a video player. If this changes
				// Checked, the CheckedChanged handler sees that the state already matches, so it
				// only refreshes the dependent buttons.
				_enableVideoPlaybackMenuItem.Checked = titlerProjectComponent.VideoPlayer != null;
				_videoInputsMenuItem.Enabled = titlerProjectComponent.VideoPlayer != null;
				_previewForm.UpdateLiveButtons();
				foreach (Playlists.PlaylistForm playlistForm in _playlistsWindows.Values)
					playlistForm.UpdateButtons();

				_newsProject = project;

				return true;
			}
		}
		
		/// <summary>
		/// Returns true without doing anything when no project file is set. Otherwise it captures
		/// the layout, lets the data sources form save (a refusal aborts), and asks about unsaved
		/// changes. Cancel aborts, Yes saves, and No discards. It then closes the project and its
		/// windows. onFormClosing cancels the close, and the other callers stop, whenever this
		/// returns false.
		/// </summary>
		private bool TryCloseProject()
		{
			if (titlerProjectComponent == null || string.IsNullOrEmpty(titlerProjectComponent.ProjectFile))
				return true;

			// The layout is captured before anything closes, because CloseWindows below disposes
			// the panel.
			string lastLayout = null;
			using (MemoryStream stream = new MemoryStream())
			{
				// With no dock panel, the last stored layout is used instead.
				if (_dockPanel != null)
				{
					_dockPanel.SaveAsXml(stream, Encoding.Unicode);
					lastLayout = Encoding.Unicode.GetString(stream.GetBuffer());
				}
				else
					lastLayout = _lastLayout;
			}

			if (_dataSourcesForm != null && !_dataSourcesForm.Save())
				return false;

			if (titlerProjectComponent.IsModified)
			{
				DialogResult dlgRes = MessageBox.Show(this, Resources.Messages.SaveProject,
							Resources.Captions.SaveProject, MessageBoxButtons.YesNoCancel,
							MessageBoxIcon.Question);

				if (dlgRes == DialogResult.Cancel)
					return false;

				if (dlgRes == DialogResult.Yes)
				{
					// A project never saved to a file (empty _newsProject) goes through the Save
					// menu item, which leads to the Save As dialog. Otherwise it is saved in
					// place, and a failed save aborts the close.
					if (string.IsNullOrEmpty(_newsProject))
						_saveMenuItem.PerformClick();
					else if (!titlerProjectComponent.Save(titlerProjectComponent.ProjectFile, lastLayout))
						return false;
				}
			}

			titlerProjectComponent.Close();
			_lastLayout = null;
			CloseWindows(); 
			UpdateTitle();

			return true;
		}

		/// <summary>
		/// Restores window placement and the project folder from the registry, using defaults when
		/// values are missing. It then makes sure a video device is set before any project opens:
		/// an unusable stored device falls back, and if setting it still fails, the board dialog
		/// repeats until a device is accepted or the user cancels. Cancel closes the form.
		/// </summary>
		private void onFormLoad(object sender, EventArgs e)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
			{
				// Both file dialogs start in the stored project folder, or in Program.SLDataPath
				// when none is stored.
				_saveProjectDialog.InitialDirectory = _openProjectDialog.InitialDirectory = key.GetValue("ProjectDirectory", Program.SLDataPath) as string;
                if ((key.GetValue("WindowState", "Normal") as string) == "Maximized")
					WindowState = FormWindowState.Maximized;
				// onFormClosing writes these values as strings, so "as string" yields null for a
				// value of another kind. That case skips the assignment and keeps the designer's
				// placement.
				string left = key.GetValue("Left", "308") as string;
				string top = key.GetValue("Top", "127") as string;
				if (left != null && top != null)
					Location = new System.Drawing.Point(Convert.ToInt32(left), Convert.ToInt32(top));
				string width = key.GetValue("Width", "693") as string;
				string height = key.GetValue("Height", "702") as string;
				if (width != null && height != null)
					Size = new System.Drawing.Size(Convert.ToInt32(width), Convert.ToInt32(height));

				string defaultDevice = key.GetValue("VideoDevice", "FD300") as string;
				// A device name that Enum.Parse rejects, or an index that fails to convert, resets
				// both values to FD300 and index 0.
				object defaultIndex = key.GetValue("DeviceIndex", "0") as object;
				if (!string.IsNullOrEmpty(defaultDevice) && defaultIndex != null)
				{
					try
					{
                        _defaultVideoDevice = (VideoDeviceType)Enum.Parse(typeof(VideoDeviceType), defaultDevice, true);
						_defaultDeviceIndex = Convert.ToInt32(defaultIndex, CultureInfo.InvariantCulture);
					}
					catch
					{
                        _defaultVideoDevice = VideoDeviceType.FD300;
						_defaultDeviceIndex = 0;
					}

					// The device table is indexed by the enum value. If the chosen device is
					// absent or its index is not valid, any non-FD300 choice becomes FDExt index
					// 0, and FD300 stays FD300 with index 0.
					SLTitleDevice device = titlerProjectComponent._devices[(int)_defaultVideoDevice];
					if (!device.IsPresent || !device.IsValidIndex(device.ValidIndex2RealIndex(_defaultDeviceIndex)))
					{
                        if (_defaultVideoDevice != VideoDeviceType.FD300)
						{
                            _defaultVideoDevice = VideoDeviceType.FDExt;
							_defaultDeviceIndex = 0;
						}
						else
						{
                            _defaultVideoDevice = VideoDeviceType.FD300;
							_defaultDeviceIndex = 0;
						}
					}

					if (!titlerProjectComponent.SetVideoDevice(_defaultVideoDevice, _defaultDeviceIndex))
					{
						using (SelectBoardForm dlg = new SelectBoardForm())
						{
							// This loop exits only by break, after SetVideoDevice accepts the
							// dialog's choice, or by return, after Cancel. Any other dialog result
							// shows the dialog again with the same values.
							do
							{
								dlg.VideoDevice = _defaultVideoDevice;
								dlg.DeviceIndex = _defaultDeviceIndex;

								DialogResult dlgDevRes = dlg.ShowDialog(this);
								if (dlgDevRes == DialogResult.OK)
								{
									_defaultVideoDevice = dlg.VideoDevice;
									_defaultDeviceIndex = dlg.DeviceIndex;

									if (titlerProjectComponent.SetVideoDevice(_defaultVideoDevice, _defaultDeviceIndex))
										break;
								}
								else if (dlgDevRes == DialogResult.Cancel)
								{
									Close();
									return;
								}
							}
                            while (true);
						}
					}
				}
			}
			
			// A missing command-line project, or one that fails to open, falls back to a new
			// in-memory project.
			if (string.IsNullOrEmpty(_newsProject) || !OpenProject(_newsProject))
				InternalNewProject();
		}


		/// <summary>
		/// Stops the close when the user cancels the save prompt. Otherwise it writes the window
		/// placement, project folder and device to the registry. If a language change asked for it,
		/// it then launches the executable again.
		/// </summary>
		private void onFormClosing(object sender, FormClosingEventArgs e)
		{
			if (!TryCloseProject())
			{
				e.Cancel = true;
				return;
			}

			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
			{
				// Nothing is written while minimized, so the placement stored from an earlier
				// normal or maximized session is kept.
				if (WindowState != FormWindowState.Minimized)
				{
					if (WindowState == FormWindowState.Maximized)
						key.SetValue("WindowState", "Maximized");
					else if (WindowState == FormWindowState.Normal)
						key.SetValue("WindowState", "Normal");

					key.SetValue("Width", Size.Width.ToString());
					key.SetValue("Height", Size.Height.ToString());
					key.SetValue("Left", Location.X.ToString());
					key.SetValue("Top", Location.Y.ToString());
				}
				if (_openProjectDialog.InitialDirectory != null)
					key.SetValue("ProjectDirectory", _openProjectDialog.InitialDirectory);
                // The device is stored by enum name so that Enum.Parse in onFormLoad can read it
                // back; the index is stored as a decimal string.
                key.SetValue("VideoDevice", _defaultVideoDevice.ToString());
				key.SetValue("DeviceIndex", _defaultDeviceIndex.ToString());
			}

			if (_bRestart)
			{
				System.Diagnostics.Process restartProcess = new System.Diagnostics.Process();
				restartProcess.StartInfo.FileName = Application.ExecutablePath;

				// The arguments are "#", the instance value and, if a file is open, its quoted
				// path. For instance 1 with "C:\Shows\News.LordeVanProj" open, they read #1
				// "C:\Shows\News.LordeVanProj".
				if (!string.IsNullOrEmpty(_newsProject))
					restartProcess.StartInfo.Arguments = "#" + Program.Instance.ToString() + @" """ + _newsProject + @"""";
				else
					restartProcess.StartInfo.Arguments = "#" + Program.Instance.ToString();

				restartProcess.Start();
			}
		}

		/// <summary>
		/// A new project starts only after the current one closes, which may be cancelled at the
		/// save prompt.
		/// </summary>
		private void onNewProject(object sender, EventArgs e)
		{
			if (!TryCloseProject())
				return;
			InternalNewProject();
		}

		/// <summary>
		/// Checks the default device. If it is absent or its index is invalid, it reports this and
		/// offers the board dialog, where Cancel closes the main form. An exception from the check
		/// is shown and the method goes on. If SetVideoDevice fails, it returns with no windows
		/// built. Otherwise it builds the forms and a fresh dock panel and shows them through
		/// RestoreWindows.
		/// </summary>
		private void InternalNewProject()
		{			
			try
			{
				SLTitleDevice device = titlerProjectComponent._devices[(int)_defaultVideoDevice];
				if (!device.IsPresent || !device.IsValidIndex(device.ValidIndex2RealIndex(_defaultDeviceIndex)))
				{
					MessageBox.Show(Resources.Messages.InvalidVideoDevice, Resources.Captions.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					// The dialog starts from the project's current device and index, not from the
					// stored defaults.
					using (SelectBoardForm dlg = new SelectBoardForm() { VideoDevice = titlerProjectComponent.VideoDevice, DeviceIndex = titlerProjectComponent.DeviceIndex })
					{
						DialogResult dlgDevRes = dlg.ShowDialog(this);
						if (dlgDevRes == DialogResult.OK)
						{
							_defaultVideoDevice = dlg.VideoDevice;
							_defaultDeviceIndex = dlg.DeviceIndex;
						}
						else if (dlgDevRes == DialogResult.Cancel)
						{
							Close();
							return;
						}
					}
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, Resources.Captions.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			if (!titlerProjectComponent.SetVideoDevice(_defaultVideoDevice, _defaultDeviceIndex))
			{
				MessageBox.Show(this, titlerProjectComponent.LastErrorString, Resources.Captions.Error,  MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			_previewForm = new PreviewForm();
			_previewForm.DockStateChanged += new EventHandler(_previewForm_DockStateChanged);
             titlerProjectComponent.PreviewProvider = _previewForm;

			_dataSourcesForm = new TemplateDataSourcesForm();
			_dataSourcesForm.DockStateChanged += new EventHandler(_dataSourcesForm_DockStateChanged);

			_timersForm = new LordeVan.Timers.TimersForm();
			_timersForm.DockStateChanged += new EventHandler(_timersForm_DockStateChanged);

			// Only layer forms are created here, one for each layer the project reports after
			// SetVideoDevice.
			foreach (TitlesLayer layer in titlerProjectComponent.TitlesLayers)
			{
				LayerForm layerForm = new LayerForm(layer);				
				_layersWindows.Add(layer, layerForm);
				layerForm.DockStateChanged += new EventHandler(_layerForm_DockStateChanged);
			}

            // No saved layout is loaded for a new project, so RestoreWindows places every form at
            // its default side.
            _dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            _dockPanel.Theme = new WeifenLuo.WinFormsUI.Docking.PlainTheme();
			_dockPanel.DockTopPortion = 0.1;
			_mainPanel.Controls.Add(_dockPanel);
            _dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			_dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingWindow;			

			RestoreWindows();
			UpdateTitle();

			_enableVideoPlaybackMenuItem.Checked = titlerProjectComponent.VideoPlayer != null;
			_videoInputsMenuItem.Enabled = titlerProjectComponent.VideoPlayer != null;
			_previewForm.UpdateLiveButtons();
			foreach (Playlists.PlaylistForm playlistForm in _playlistsWindows.Values)
				playlistForm.UpdateButtons();

			_closeMenuItem.Enabled = true;
			// Marks the project as never saved, so the first Save shows the Save As dialog.
			_newsProject = string.Empty;
		}

		/// <summary>
		/// The file is chosen before the current project closes, so cancelling the file dialog
		/// leaves that project open. On success, the dialog's folder moves to the file's folder and
		/// the file goes into the recent list. On failure, a new project replaces the one just
		/// closed.
		/// </summary>
		private void onOpenProject(object sender, EventArgs e)
		{
			if (_openProjectDialog.ShowDialog(this) != DialogResult.OK)
				return;

			if (!TryCloseProject())
				return;

			Focus();
			if (OpenProject(_openProjectDialog.FileName))
			{
				// An empty file name, or one without a directory part, falls back to
				// Program.SLDataPath. Otherwise the file's folder is used:
				// "D:\Shows\a.LordeVanProj" gives "D:\Shows".
				_openProjectDialog.InitialDirectory = string.IsNullOrEmpty(_openProjectDialog.FileName) ?
							Program.SLDataPath : string.IsNullOrEmpty(Path.GetDirectoryName(_openProjectDialog.FileName)) ?
							Program.SLDataPath : Path.GetDirectoryName(_openProjectDialog.FileName);
				_mruStripMenu.AddFile(titlerProjectComponent.ProjectFile);
				_recentFilesMenuItem.Enabled = _mruStripMenu.MenuItems.Count > 0;
				_mruStripMenu.SaveToRegistry();
			}
			else
				InternalNewProject();
		}

		/// <summary>
		/// Closing is routed through the New item, so onNewProject runs and the form ends up with
		/// an empty new project rather than none.
		/// </summary>
		private void onCloseProject(object sender, EventArgs e)
		{
			_newMenuItem.PerformClick();
		}

		/// <summary>
		/// A project never saved to a file goes through Save As. Otherwise it is written back to
		/// its current ProjectFile.
		/// </summary>
		private void onSaveProject(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(_newsProject))
				onSaveAsProject(sender, e);
			else
				SaveProject(titlerProjectComponent.ProjectFile);
		}

		/// <summary>
		/// On OK, this remembers the folder, saves, adds the file to the recent list and sets
		/// _newsProject, so that later plain saves go straight to this file.
		/// </summary>
		private void onSaveAsProject(object sender, EventArgs e)
		{
			if (_saveProjectDialog.ShowDialog(this) == DialogResult.OK)
			{
				_saveProjectDialog.InitialDirectory = string.IsNullOrEmpty(_saveProjectDialog.FileName) ?
							Program.SLDataPath : string.IsNullOrEmpty(Path.GetDirectoryName(_saveProjectDialog.FileName)) ?
							Program.SLDataPath : Path.GetDirectoryName(_saveProjectDialog.FileName);
				SaveProject(_saveProjectDialog.FileName);
				_mruStripMenu.AddFile(_saveProjectDialog.FileName);
				_recentFilesMenuItem.Enabled = _mruStripMenu.MenuItems.Count > 0;
				_mruStripMenu.SaveToRegistry();

				_newsProject = _saveProjectDialog.FileName;
			}
		}

		/// <summary>
		/// Serializes the current dock layout to UTF-16 XML and passes it with the path to the
		/// project's Save. On failure it shows a message and leaves _lastLayout and the caption
		/// unchanged. On success it records the layout as the last one and refreshes the caption.
		/// </summary>
		private void SaveProject(string projectFile)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				_dockPanel.SaveAsXml(stream, Encoding.Unicode);
				string dockProperties = Encoding.Unicode.GetString(stream.GetBuffer());

				if (!titlerProjectComponent.Save(projectFile, dockProperties))
				{
					MessageBox.Show(this, Resources.Messages.ProjectSavingFailed, Resources.Captions.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				_lastLayout = dockProperties;
			}
			UpdateTitle();
		}

		/// <summary>
		/// number is the entry's position in the recent list. A file that opens moves to the top of
		/// the list. A failed open lets the user drop the entry, and then a new project is created
		/// in its place.
		/// </summary>
		private void onMruFile(int number, string fileName)
		{			
			if (!TryCloseProject())
				return;

			if (OpenProject(fileName))
			{
				_mruStripMenu.SetFirstFile(number);
				_mruStripMenu.SaveToRegistry();
			}
			else
			{
				string s = string.Format(Resources.Messages.RemoveProject, fileName);
				if (MessageBox.Show(this, s, Resources.Captions.Error, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					_mruStripMenu.RemoveFile(number);
					_mruStripMenu.SaveToRegistry();
				}
				InternalNewProject();
			}
		}

		private void onExit(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// After the layers dialog returns OK, the layer dictionary is rebuilt from the project's
		/// current layers. It then refreshes the group forms' pages, marks the project modified,
		/// and resyncs the playback checkbox and live buttons.
		/// </summary>
		private void onProperties(object sender, EventArgs e)
		{
			using (LayersForm dlg = new LayersForm())
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// Entries still in use are moved from the old dictionary to the new one, so
					// whatever is left belongs to removed layers. For old {A, B} and new {B, C}:
					// B's form is kept, C gets a new form docked left, and A's form is closed.
					Dictionary<TitlesLayer, LayerForm> oldLayersWindows = _layersWindows;					
					_layersWindows = new Dictionary<TitlesLayer, LayerForm>();

					foreach (TitlesLayer layer in titlerProjectComponent.TitlesLayers)
					{
						if (oldLayersWindows.ContainsKey(layer))
						{
							_layersWindows.Add(layer, oldLayersWindows[layer]);							
							oldLayersWindows.Remove(layer);
						}
						else
						{
							LayerForm layerForm = new LayerForm(layer);							
							_layersWindows.Add(layer, layerForm);
							layerForm.DockStateChanged += new EventHandler(_layerForm_DockStateChanged);
							layerForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);
						}
					}

					foreach (LayerForm layerForm in oldLayersWindows.Values)
						layerForm.Close();

					UpdateLayersWindowsMenu();

					foreach (PagesGroupForm groupForm in _pagesGroupsWindows.Values)
						groupForm.UpdatePages();

					titlerProjectComponent.SetProjectModified();

					_enableVideoPlaybackMenuItem.Checked = titlerProjectComponent.VideoPlayer != null;
					_videoInputsMenuItem.Enabled = titlerProjectComponent.VideoPlayer != null;
					_previewForm.UpdateLiveButtons();
					foreach (Playlists.PlaylistForm playlistForm in _playlistsWindows.Values)
						playlistForm.UpdateButtons();
				}
			}
		}

		/// <summary>
		/// Works the same way as the layer rebuild, except that the dialog's Info is applied with
		/// SetPagesGroups first and new group forms dock on the right.
		/// </summary>
		private void _pagesGroupsMenuItem_Click(object sender, EventArgs e)
		{
			using (PagesGroupsForm dlg = new PagesGroupsForm(titlerProjectComponent.PagesGroups))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					titlerProjectComponent.SetPagesGroups(dlg.Info);

					Dictionary<PagesGroup, PagesGroupForm> oldPagesGroupsWindows = _pagesGroupsWindows;
					_pagesGroupsWindows = new Dictionary<PagesGroup, PagesGroupForm>();

					foreach (PagesGroup group in titlerProjectComponent.PagesGroups)
					{
						if (oldPagesGroupsWindows.ContainsKey(group))
						{
							_pagesGroupsWindows.Add(group, oldPagesGroupsWindows[group]);							
							oldPagesGroupsWindows.Remove(group);
						}
						else
						{
							PagesGroupForm groupForm = new PagesGroupForm(group);
							groupForm.DockStateChanged += new EventHandler(_groupForm_DockStateChanged);
							groupForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);
							_pagesGroupsWindows.Add(group, groupForm);
						}
					}

					foreach (PagesGroupForm groupForm in oldPagesGroupsWindows.Values)
						groupForm.Close();

					UpdatePagesGroupsWindowsMenu();

					titlerProjectComponent.SetProjectModified();
				}
			}
		}

        /// <summary>
        /// The project is marked modified only when the data sources dialog returns OK.
        /// </summary>
        private void _dataSourcesMenuItem_Click(object sender, EventArgs e)
        {
                using (DataSourcesForm dlg = new DataSourcesForm())
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        titlerProjectComponent.SetProjectModified();
                    }
                }
        }

		private void onTimers(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Checking the item with no player calls InitPlayback. If that fails, a message appears
		/// and the item is unchecked; this re-enters the handler, which then finds nothing to undo.
		/// Unchecking while a player exists calls UninitPlayback. Each successful change marks the
		/// project modified. Either way, the Video Inputs item and the live buttons are then
		/// refreshed.
		/// </summary>
		private void _enableVideoPlaybackMenuItem_CheckedChanged(object sender, EventArgs e)
		{
			if (_enableVideoPlaybackMenuItem.Checked)
			{
				if (titlerProjectComponent.VideoPlayer == null)
				{
					if (titlerProjectComponent.InitPlayback())
						titlerProjectComponent.SetProjectModified();
					else
					{
						MessageBox.Show(this, Resources.Messages.InitPlaybackFailed, Resources.Captions.Error, MessageBoxButtons.OK,  MessageBoxIcon.Error);
						_enableVideoPlaybackMenuItem.Checked = false;
					}
				}
			}
			else
			{
				if (titlerProjectComponent.VideoPlayer != null)
				{
					titlerProjectComponent.UninitPlayback();					
					titlerProjectComponent.SetProjectModified();
				}
			}

			_videoInputsMenuItem.Enabled = titlerProjectComponent.VideoPlayer != null;
			_previewForm.UpdateLiveButtons();
			foreach (Playlists.PlaylistForm playlistForm in _playlistsWindows.Values)
				playlistForm.UpdateButtons();
		}

		/// <summary>
		/// Rebuilds the playlist forms in the same way: the dialog's Info is applied with
		/// SetPlaylists, existing forms are kept, new ones dock on the right, and forms of removed
		/// playlists are closed.
		/// </summary>
		private void _playlistsMenuItem_Click(object sender, EventArgs e)
		{
			using (Playlists.PlaylistsForm dlg = new Playlists.PlaylistsForm())
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					titlerProjectComponent.SetPlaylists(dlg.Info);

					Dictionary<Playlists.Playlist, Playlists.PlaylistForm> oldPlaylistsWindows = _playlistsWindows;
					_playlistsWindows = new Dictionary<Playlists.Playlist, Playlists.PlaylistForm>();

					foreach (Playlists.Playlist playlist in titlerProjectComponent.Playlists)
					{
						if (oldPlaylistsWindows.ContainsKey(playlist))
						{
							_playlistsWindows.Add(playlist, oldPlaylistsWindows[playlist]);							
							oldPlaylistsWindows.Remove(playlist);
						}
						else
						{
							Playlists.PlaylistForm playlistForm = new Playlists.PlaylistForm(playlist);
							_playlistsWindows.Add(playlist, playlistForm);
							playlistForm.DockStateChanged += new EventHandler(_playlistForm_DockStateChanged);
							playlistForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);
						}
					}

					foreach (Playlists.PlaylistForm playlistForm in oldPlaylistsWindows.Values)
						playlistForm.Close();

					UpdatePlaylistsWindowsMenu();

					titlerProjectComponent.SetProjectModified();
				}
			}
		}

		/// <summary>
		/// OK keeps the dialog's live inputs with SaveLiveSet, and any other result calls
		/// LoadLiveSet. Exceptions from the dialog or the refresh are caught and ignored.
		/// </summary>
		private void _videoInputsMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				using (VideoInputsForm dlg = new VideoInputsForm())
				{
					if (dlg.ShowDialog(this) == DialogResult.OK)
						titlerProjectComponent.SaveLiveSet();
					else
						titlerProjectComponent.LoadLiveSet();
				}
				_previewForm.UpdateLiveButtons();
				foreach (Playlists.PlaylistForm playlistForm in _playlistsWindows.Values)
					playlistForm.UpdateButtons();
			}
			catch { }
		}

		/// <summary>
		/// The View item never hides the preview; it only unhides and activates it.
		/// </summary>
		private void onShowPreview(object sender, EventArgs e)
		{
			_previewForm.IsHidden = false; 
			_previewForm.Activate();
		}

		/// <summary>
		/// Toggles visibility. The first show docks the window at the bottom, because DockState is
		/// Unknown; later shows reuse the position it had.
		/// </summary>
		private void onShowTemplateDataSources(object sender, EventArgs e)
		{
			_dataSourcesForm.IsHidden = !_dataSourcesForm.IsHidden;
			if (!_dataSourcesForm.IsHidden)
			{
				if (_dataSourcesForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Unknown)
					_dataSourcesForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockBottom);
				else
					_dataSourcesForm.Show();
			}
			else
				_dataSourcesForm.Hide();
		}

		/// <summary>
		/// Toggles visibility in the same way as the data sources window, but the first show docks
		/// the timers window on the right.
		/// </summary>
		private void onShowTimersWindow(object sender, EventArgs e)
		{
			_timersForm.IsHidden = !_timersForm.IsHidden;
			if (!_timersForm.IsHidden)
			{
				if (_timersForm.DockState == WeifenLuo.WinFormsUI.Docking.DockState.Unknown)
					_timersForm.Show(_dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);
				else
					_timersForm.Show();
			}
			else
				_timersForm.Hide();
		}

		private void _pagesGroupMenuItem_Click(object sender, EventArgs e)
		{
			// The Tag was set to the group's form when UpdatePagesGroupsWindowsMenu built the
			// item.
			PagesGroupForm groupForm = ((sender as ToolStripMenuItem).Tag as PagesGroupForm);
			groupForm.IsHidden = false;
			groupForm.Activate();
		}

		private void _playlistMenuItem_Click(object sender, EventArgs e)
		{
			Playlists.PlaylistForm playlistForm = ((sender as ToolStripMenuItem).Tag as Playlists.PlaylistForm);
			playlistForm.IsHidden = false;
			playlistForm.Activate();
		}

		private void _layerMenuItem_Click(object sender, EventArgs e)
		{
			LayerForm layerForm = ((sender as ToolStripMenuItem).Tag as LayerForm);
			layerForm.IsHidden = false;
			layerForm.Activate();
		}

		private void _keyboardShortcutsMenuItem_Click(object sender, EventArgs e)
		{
            using (ShortcutsForm dlg = new ShortcutsForm())
			{
				dlg.ShowDialog(this);
			}
		}

		/// <summary>
		/// The board dialog stays open until a device is accepted or the user cancels. If playback
		/// is on, the player is uninitialized first, and a failure shows the error and the dialog
		/// again. After SetVideoDevice succeeds, the defaults are updated and playback is restarted
		/// if the checkbox is on. An init failure uses continue to show the dialog again.
		/// </summary>
		private void _videoDeviceMenuItem_Click(object sender, EventArgs e)
		{
			using (SelectBoardForm dlg = new SelectBoardForm() { VideoDevice = titlerProjectComponent.VideoDevice, DeviceIndex = titlerProjectComponent.DeviceIndex })
			{
				while (dlg.ShowDialog(this) == DialogResult.OK)
				{					
					if (_enableVideoPlaybackMenuItem.Checked && titlerProjectComponent.VideoPlayer != null && !titlerProjectComponent.UninitPlayback())
					{
						MessageBox.Show(this, titlerProjectComponent.LastErrorString, Resources.Captions.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else if (titlerProjectComponent.SetVideoDevice(dlg.VideoDevice, dlg.DeviceIndex))
					{
						_defaultVideoDevice = dlg.VideoDevice;
						_defaultDeviceIndex = dlg.DeviceIndex;

						// If the player was uninitialized above, VideoPlayer is null here, so
						// playback is started again on the new device.
						if (_enableVideoPlaybackMenuItem.Checked && titlerProjectComponent.VideoPlayer == null)
						{
							if (titlerProjectComponent.InitPlayback())
								titlerProjectComponent.SetProjectModified();
							else
							{
								MessageBox.Show(this, titlerProjectComponent.LastErrorString, Resources.Captions.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
								continue;
							}
						}
						titlerProjectComponent.SetProjectModified();

						break;
					}
					else
						MessageBox.Show(this, titlerProjectComponent.LastErrorString, Resources.Captions.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void onAbout(object sender, EventArgs e)
		{
			// The form's Handle is passed to Show together with the title and description strings.
			using (BeltaDex.Dialog dlg = new BeltaDex.Dialog())
			{
				dlg.AboutDlgTitle = Resources.Strings.About + Application.ProductName;
				dlg.ProgramDescr = Resources.Strings.ProgramDescription;
				dlg.Show(Handle, true);
			}
		}

		private void englishToolStripMenuItem_Click(object sender, EventArgs e)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
				key.SetValue("Language", CultureInfo.GetCultureInfo("en").Name);
			_bRestart = true;
			Close();
		}

		private void russianToolStripMenuItem_Click(object sender, EventArgs e)
		{			
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
				key.SetValue("Language", CultureInfo.GetCultureInfo("ru").Name);
			_bRestart = true;			
			Close();
		}

		private void _previewForm_DockStateChanged(object sender, EventArgs e)
		{
			// The View item is checked whenever the preview's DockState is anything other than
			// Hidden.
			_previewWindowMenuItem.Checked = (_previewForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
		}

		private void _dataSourcesForm_DockStateChanged(object sender, EventArgs e)
		{
			// The data sources are reloaded each time the window leaves the Hidden state.
			_templateDataSourcesMenuItem.Checked = (_dataSourcesForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
			if (_templateDataSourcesMenuItem.Checked)
				_dataSourcesForm.UpdateDataSources();
		}

		private void _timersForm_DockStateChanged(object sender, EventArgs e)
		{
			_timersWindowMenuItem.Checked = (_timersForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
		}

		/// <summary>
		/// Finds the submenu item whose Tag refers to the sending form, compared by reference, and
		/// sets its check from the form's visibility. Nothing changes if no item matches.
		/// </summary>
		private void _layerForm_DockStateChanged(object sender, EventArgs e)
		{
			LayerForm layerForm = (sender as LayerForm);
			foreach (ToolStripMenuItem menuItem in _layersWindowsMenuItem.DropDownItems)
			{
				if (menuItem.Tag == layerForm)
				{
					menuItem.Checked = (layerForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
					break;
				}
			}
		}

		private void _groupForm_DockStateChanged(object sender, EventArgs e)
		{
			PagesGroupForm groupForm = (sender as PagesGroupForm);
			foreach (ToolStripMenuItem menuItem in _pagesGroupsWindowsMenuItem.DropDownItems)
			{
				if (menuItem.Tag == groupForm)
				{
					menuItem.Checked = (groupForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
					break;
				}
			}
		}

		private void _playlistForm_DockStateChanged(object sender, EventArgs e)
		{
			Playlists.PlaylistForm playlistForm = (sender as Playlists.PlaylistForm);
			foreach (ToolStripMenuItem menuItem in _playlistsWindowsMenuItem.DropDownItems)
			{
				if (menuItem.Tag == playlistForm)
				{
					menuItem.Checked = (playlistForm.DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
					break;
				}
			}
		}

		/// <summary>
		/// Rebuilds the submenu from scratch, one item per group in the project's order, with the
		/// group's form stored in Tag. A group with no dictionary entry makes the indexer throw
		/// KeyNotFoundException. The submenu is disabled when empty.
		/// </summary>
		private void UpdatePagesGroupsWindowsMenu()
		{
			_pagesGroupsWindowsMenuItem.DropDownItems.Clear();
			foreach (PagesGroup group in titlerProjectComponent.PagesGroups)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(group.Name);
				item.Tag = _pagesGroupsWindows[group];
				item.Checked = (_pagesGroupsWindows[group].DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
				item.Click += new EventHandler(_pagesGroupMenuItem_Click);
				_pagesGroupsWindowsMenuItem.DropDownItems.Add(item);
			}
			_pagesGroupsWindowsMenuItem.Enabled = _pagesGroupsWindowsMenuItem.DropDownItems.Count > 0;
		}

		/// <summary>
		/// Builds the same kind of menu for playlists. Each playlist in the project needs a form in
		/// _playlistsWindows before this runs.
		/// </summary>
		private void UpdatePlaylistsWindowsMenu()
		{
			_playlistsWindowsMenuItem.DropDownItems.Clear();
			foreach (Playlists.Playlist playlist in titlerProjectComponent.Playlists)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(playlist.Name);
				item.Tag = _playlistsWindows[playlist];
				item.Checked = (_playlistsWindows[playlist].DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
				item.Click += new EventHandler(_playlistMenuItem_Click);
				_playlistsWindowsMenuItem.DropDownItems.Add(item);
			}
			_playlistsWindowsMenuItem.Enabled = _playlistsWindowsMenuItem.DropDownItems.Count > 0;
		}

		/// <summary>
		/// Builds the same kind of menu for layers, with items in the order of the project's
		/// TitlesLayers.
		/// </summary>
		private void UpdateLayersWindowsMenu()
		{
			_layersWindowsMenuItem.DropDownItems.Clear();
			foreach (TitlesLayer layer in titlerProjectComponent.TitlesLayers)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(layer.Name);
				item.Tag = _layersWindows[layer];
				item.Checked = (_layersWindows[layer].DockState != WeifenLuo.WinFormsUI.Docking.DockState.Hidden);
				item.Click += new EventHandler(_layerMenuItem_Click);
				_layersWindowsMenuItem.DropDownItems.Add(item);
			}
			_layersWindowsMenuItem.Enabled = _layersWindowsMenuItem.DropDownItems.Count > 0;
		}

		/// <summary>
		/// Resolves each persist string that LoadFromXml reads from the saved layout. For layer,
		/// group and playlist forms it expects the form type's full name, a space, and a Guid, such
		/// as "LordeVan.LayerForm &lt;guid&gt;". The Guid picks the object from the project's
		/// collection. An existing form is reused, or a new one is created and registered. Other
		/// strings must equal the full type name of the preview, data sources or timers form. No
		/// match returns null.
		/// </summary>
		static WeifenLuo.WinFormsUI.Docking.IDockContent GetDockContent(string persistString)
		{				
			string name = typeof(LayerForm).ToString() + " ";
			// Only the first name.Length characters of persistString are compared with the
			// type-name prefix, including its trailing space.
			if (string.Compare(name, 0, persistString, 0, name.Length) == 0)
			{					
				// A malformed Guid makes the Guid constructor throw. The exception leaves
				// LoadFromXml and reaches OpenProject's catch, which reports the project as
				// invalid.
				TitlesLayer layer = mainForm.titlerProjectComponent.TitlesLayers[new Guid(persistString.Substring(name.Length))];
				if (layer == null)
					return null;
				if (mainForm._layersWindows.ContainsKey(layer))
					return mainForm._layersWindows[layer];
				else
				{
					LayerForm layerForm = new LayerForm(layer);
					// Registering the form here lets OpenProject's loops skip this layer, so only
					// one form exists per layer.
					mainForm._layersWindows.Add(layer, layerForm);
					layerForm.DockStateChanged += new EventHandler(mainForm._layerForm_DockStateChanged);
					return layerForm;
				}
			}
			else
			{
				name = typeof(PagesGroupForm).ToString() + " ";
				if (string.Compare(name, 0, persistString, 0, name.Length) == 0)
				{
					PagesGroup group = mainForm.titlerProjectComponent.PagesGroups[new Guid(persistString.Substring(name.Length))];
					if (group == null)
						return null;
					if (mainForm._pagesGroupsWindows.ContainsKey(group))
						return mainForm._pagesGroupsWindows[group];
					else
					{
						PagesGroupForm groupForm = new PagesGroupForm(group);
						mainForm._pagesGroupsWindows.Add(group, groupForm);
						groupForm.DockStateChanged += new EventHandler(mainForm._groupForm_DockStateChanged);
						return groupForm;
					}
				}
				else
				{
					name = typeof(Playlists.PlaylistForm).ToString() + " ";
					if (string.Compare(name, 0, persistString, 0, name.Length) == 0)
					{
						Playlists.Playlist playlist = mainForm.titlerProjectComponent.Playlists[new Guid(persistString.Substring(name.Length))];
						if (playlist == null)
							return null;
						if (mainForm._playlistsWindows.ContainsKey(playlist))
							return mainForm._playlistsWindows[playlist];
						else
						{
							Playlists.PlaylistForm playlistForm = new Playlists.PlaylistForm(playlist);
							mainForm._playlistsWindows.Add(playlist, playlistForm);
							playlistForm.DockStateChanged += new EventHandler(mainForm._playlistForm_DockStateChanged);
							return playlistForm;
						}
					}
					else
					{
						// These forms exist only after OpenProject has created them, which it does
						// before calling LoadFromXml.
						if (mainForm._previewForm != null && mainForm._previewForm.GetType().ToString() == persistString)
							return mainForm._previewForm;
						if (mainForm._dataSourcesForm != null && mainForm._dataSourcesForm.GetType().ToString() == persistString)
							return mainForm._dataSourcesForm;
						if (mainForm._timersForm != null && mainForm._timersForm.GetType().ToString() == persistString)
							return mainForm._timersForm;
					}
				}
			}
			return null;
		}

        protected override void Dispose(bool disposing)
        {
            // When disposing, the designer's components and the recent-files menu are released
            // before the base form is disposed.
            if (disposing && components != null)
            {
                components.Dispose();
                _mruStripMenu.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
