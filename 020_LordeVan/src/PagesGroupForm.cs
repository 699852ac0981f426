/*
 * Shows one pages group as a dockable tab: a list of its title pages, drawn either as owner-drawn
 * thumbnails or as a three-column table of name, broadcast state and preview state. A toolbar
 * starts and stops broadcast or preview, and adds, removes, renames, reorders and inspects pages.
 * The constructor copies the group's saved view mode and column widths into the controls, and Load
 * subscribes to project, group and page events, most of which FormClosing detaches. Toolbar clicks
 * and project shortcut actions reach the same handlers, which act only while this tab is
 * activated. Each edit changes PagesGroup first, then UpdatePages rebuilds the rows and the
 * handler restores the selection by index.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using LordeVan.Resources;
using LordeVan.Pages;

namespace LordeVan
{
	/// <summary>
	/// A dock panel tab bound to one PagesGroup for its whole life; the group is set once in the
	/// constructor and never replaced.
	/// </summary>
	internal class PagesGroupForm : DockContent
	{
		public PagesGroupForm(PagesGroup pagesGroup)
		{
			InitializeComponent();
			PagesGroup = pagesGroup;
			// Setting the index runs _viewModeComboBox_SelectedIndexChanged, which applies the
			// matching list view; the index already equals PagesGroup.ViewMode, so the project is
			// not marked modified.
			_viewModeComboBox.SelectedIndex = (int)PagesGroup.ViewMode;
			// PagesGroup.Columns must hold at least one width per list column (three here); the
			// resize events this raises find equal widths and leave the project unmodified.
			for (int i = 0; i < _pagesListView.Columns.Count; ++i)
			{
				_pagesListView.Columns[i].Width = PagesGroup.Columns[i];
			}
			// Slot 1 is broadcast only, 2 preview only and 3 both, matching the bit sum built in
			// _page_RunningStateChanged; slot 0 is not assigned here.
			_icons[1] = Icon.FromHandle(Properties.Resources.page_in_broadcast.GetHicon());
			_icons[2] = Icon.FromHandle(Properties.Resources.page_in_preview.GetHicon());
			_icons[3] = Icon.FromHandle(Properties.Resources.page_in_prevbroad.GetHicon());
			DockHandler.TabText = string.Format(Captions.PagesGroup, PagesGroup.Name);
			UpdateIconsSize();
			UpdatePages();
		}

		#region Private data

        /// <summary>
        /// The padding and thickness values below drive every rectangle UpdateIconsSize computes,
        /// and changing them changes the thumbnail cell size.
        /// </summary>
        private static int _padding = 2;
        private static int _borderThickness = 4;
        private static Color _previewBorderColor = Color.Blue;
        private static Color _tvBorderColor = Color.Red;
        /// <summary>
        /// These rectangles are static, so every PagesGroupForm draws with the values last computed
        /// by any instance's UpdateIconsSize.
        /// </summary>
        private static Rectangle _previewBorderRect = new Rectangle(0, 0, 0, 0);
        private static Rectangle _tvBorderRect = new Rectangle(0, 0, 0, 0);
        private static Rectangle _snapshotRect = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// Size of the snapshot area inside each thumbnail cell, not of the whole cell.
        /// </summary>
        private Size _iconsSize = new Size(180, 144);
        /// <summary>
        /// Static and shared by all instances; each constructor reloads slots 1 to 3.
        /// </summary>
        private static Icon[] _icons = new Icon[4];

		private IContainer components;
		private ImageList _largeImageList;
		private ToolStrip _toolStrip;
		private ListView _pagesListView;
		private ToolStripButton _addPageButton;
		private ToolStripButton _removePageButton;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton _broadcastButton;
		private ToolStripButton _stopBrocastButton;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton _previewButton;
		private ToolStripButton _stopPreviewButton;
		private ToolStripButton _renamePageButton;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripComboBox _viewModeComboBox;
		private ToolStripButton _propertiesButton;
		private ToolStripButton _movePageDown;
		private ToolStripButton _movePageUp;

		#endregion

		#region Form handles

        /// <summary>
        /// Enables Add only when a template is selected, since a new page is built from it, then
        /// hooks project, group and page events and binds shortcut actions with bSetPerformed true.
        /// </summary>
        private void PagesGroupForm_Load(object sender, EventArgs e)
		{
			_addPageButton.Enabled = MainForm.Project.SelectedTemplate != null;
			MainForm.Project.SelectedTemplateChanged += Project_SelectedTemplateChanged;
            MainForm.Project.ShortcutsModified += new EventHandler(_project_ShortcutsModified);
			PagesGroup.NameChanged += _pagesGroup_NameChanged;
			DockHandler.TabText = string.Format(Captions.PagesGroup, PagesGroup.Name);
			foreach (TitlesPage page in PagesGroup)
			{
				page.RunningStateChanged += _page_RunningStateChanged;
			}
            ShortcutsModified(true);
		}

		/// <summary>
		/// Detaches the group, project and per-page handlers that Load attached, so the project and
		/// its pages stop calling into this form.
		/// </summary>
		private void PagesGroupForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			PagesGroup.NameChanged -= _pagesGroup_NameChanged;
            MainForm.Project.ShortcutsModified -= new EventHandler(_project_ShortcutsModified);
			MainForm.Project.SelectedTemplateChanged -= Project_SelectedTemplateChanged;
			foreach (TitlesPage page in PagesGroup)
			{
				page.RunningStateChanged -= _page_RunningStateChanged;
			}
		}

		/// <summary>
		/// The project's "PagesGroup" actions get the first chance at every key; only a key none of
		/// them handles falls through to normal WinForms processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
            bool bPerformed = MainForm.Project.ActionsGroups["PagesGroup"].PerformClick(new KeyEventArgs(keyData));
            if (bPerformed)
            {
                return bPerformed;
            }
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		private void Project_SelectedTemplateChanged(object sender, EventArgs e)
		{
			_addPageButton.Enabled = MainForm.Project.SelectedTemplate != null;
		}

		#region Properties

		/// <summary>
		/// The group shown here; its order, view mode and column widths are what the handlers read
		/// and write.
		/// </summary>
		public PagesGroup PagesGroup { get; private set; }

		/// <summary>
		/// Assigning a new size recomputes the drawing rectangles and the image list cell size,
		/// then repaints.
		/// </summary>
		public Size IconsSize
		{
			get
			{
				return _iconsSize;
			}
			set
			{
				_iconsSize = value;
				UpdateIconsSize();
			}
		}

		#endregion
		/// <summary>
		/// Cycles the view mode combo to the next entry and wraps to 0 after the last; with two
		/// entries it toggles thumbnails and details. Inactive tabs ignore the shared shortcut.
		/// </summary>
		private void SwitchViewMode_Performed(object sender, EventArgs e)
		{
			if (!IsActivated)
			{
				return;
			}
			if (_viewModeComboBox.SelectedIndex + 1 < _viewModeComboBox.Items.Count)
			{
				++_viewModeComboBox.SelectedIndex;
			}
			else
			{
				_viewModeComboBox.SelectedIndex = 0;
			}
		}

        /// <summary>
        /// The dock panel saves this string with its layout; the group Id after the type name tells
        /// which group a restored tab belongs to.
        /// </summary>
        protected override string GetPersistString()
        {
            return GetType().ToString() + " " + PagesGroup.Id;
        }

		/// <summary>
		/// With the defaults (thickness 4, padding 2, icons 180x144): preview border (2,2,200,164),
		/// broadcast border (8,8,188,152), snapshot (12,12,180,144), cell 204x168. The 4-wide pens
		/// are centred on their rectangles, so the blue frame spans 0 to 204 wide, the red one 6 to
		/// 198, and the snapshot 12 to 192, nesting all three inside the cell.
		/// </summary>
		private void UpdateIconsSize()
		{
			int sizePadding = _borderThickness / 2;
			int padding = 3 * _borderThickness + 4 * _padding;
			_previewBorderRect = new Rectangle(sizePadding, sizePadding, _iconsSize.Width + padding, _iconsSize.Height + padding);
			padding = _borderThickness + 2 * _padding;
			sizePadding = 3 * _borderThickness / 2 + _padding;
			_tvBorderRect = new Rectangle(sizePadding, sizePadding, _iconsSize.Width + padding, _iconsSize.Height + padding);
			sizePadding = 2 * (_borderThickness + _padding);
			_snapshotRect = new Rectangle(sizePadding, sizePadding, _iconsSize.Width, _iconsSize.Height);
			
			_largeImageList.ImageSize = new Size(
				_iconsSize.Width + 4 * (_borderThickness + _padding),
				_iconsSize.Height + 4 * (_borderThickness + _padding));

			// Repaint so the owner-drawn items use the new rectangles.
			_pagesListView.Invalidate();
		}

		/// <summary>
		/// Rebuilds every row from PagesGroup in its current order, so row index equals group
		/// index; each row keeps its page in Tag, which the other handlers rely on. Clearing drops
		/// the selection, and callers reselect afterwards.
		/// </summary>
		public void UpdatePages()
		{
			_pagesListView.BeginUpdate();
			_pagesListView.Items.Clear();
			foreach (TitlesPage page in PagesGroup)
			{
				ListViewItem item = new ListViewItem(
					new string[]
					{
						page.Name,
						page.IsRunning(ViewMode.Broadcast) ? Strings.Running : Strings.Stopped,
						page.IsRunning(ViewMode.Preview) ? Strings.Running : Strings.Stopped
					}) { Tag = page };
				_pagesListView.Items.Add(item);
			}
			_pagesListView.EndUpdate();
		}

		#region _pagesListView events

        /// <summary>
        /// Used only in thumbnail mode, where OwnerDraw is on: fills the background, then draws a
        /// red frame if broadcasting, a blue one if previewing, and the snapshot on top.
        /// </summary>
        private void _pagesListView_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			if (e.Item.Selected)
			{
				e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
			}
			else
			{
				e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
			}
			e.DrawFocusRectangle();

			TitlesPage page = e.Item.Tag as TitlesPage;

			// Centres the outer, blue rectangle horizontally in the item bounds; e.g. bounds 300
			// wide at left 0 with a 200-wide rectangle gives x = 50, and the other two rectangles
			// are offset from the same x.
			int x = (e.Bounds.Width - _previewBorderRect.Width) / 2 + e.Bounds.Left;
			int y = e.Bounds.Top;

			if (page.IsRunning(ViewMode.Broadcast))
			{
				Pen pen = new Pen(_tvBorderColor, _borderThickness);
				e.Graphics.DrawRectangle(pen, x + _tvBorderRect.Left, y + _tvBorderRect.Top, _tvBorderRect.Width, _tvBorderRect.Height);
			}
			if (page.IsRunning(ViewMode.Preview))
			{
				Pen pen = new Pen(_previewBorderColor, _borderThickness);
				e.Graphics.DrawRectangle(pen, x + _previewBorderRect.Left, y + _previewBorderRect.Top, _previewBorderRect.Width, _previewBorderRect.Height);
			}
			if (page.SnapShot != null)
			{
				e.Graphics.DrawImage(page.SnapShot, new Rectangle(x + _snapshotRect.Left, y + _snapshotRect.Top, _snapshotRect.Width, _snapshotRect.Height));
			}
			// Draws the page name under the thumbnail.
			e.DrawText(TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter);
		}

		/// <summary>
		/// Raised by a page when its broadcast or preview state changes: updates the row's two
		/// state cells and colours, the stop buttons and the tab icon.
		/// </summary>
		private void _page_RunningStateChanged(object sender, EventArgs e)
		{
			TitlesPage page = sender as TitlesPage;
			// The row is found by its Tag, so rows whose names share a prefix are not confused.
			ListViewItem item = null;
			foreach (ListViewItem candidate in _pagesListView.Items)
			{
				if (candidate.Tag == page)
				{
					item = candidate;
					break;
				}
			}
			// Bit sum of the running states: broadcast adds 1 and preview adds 2, so both running
			// gives 3, the index into _icons.
			int iconIndex = 0;
			if (page.IsRunning(ViewMode.Broadcast))
			{
				item.SubItems[1].Text = Strings.Running;
				item.SubItems[1].BackColor = Color.Red;
				item.SubItems[1].ForeColor = Color.Green;
				// These stop buttons follow only the page that raised the event, not the whole
				// selection.
				_stopBrocastButton.Enabled = true;
				++iconIndex;
			}
			else
			{
				item.SubItems[1].Text = Strings.Stopped;
				item.SubItems[1].BackColor = SystemColors.Window;
				item.SubItems[1].ForeColor = SystemColors.WindowText;
				_stopBrocastButton.Enabled = false;
			}
			if (page.IsRunning(ViewMode.Preview))
			{
				item.SubItems[2].Text = Strings.Running;
				item.SubItems[2].BackColor = Color.Blue;
				item.SubItems[2].ForeColor = Color.Green;
				_stopPreviewButton.Enabled = true;
				iconIndex += 2;
			}
			else
			{
				item.SubItems[2].Text = Strings.Stopped;
				item.SubItems[2].BackColor = SystemColors.Window;
				item.SubItems[2].ForeColor = SystemColors.WindowText;
				_stopPreviewButton.Enabled = false;
			}
			Icon = _icons[iconIndex];
			// Invalidates the parent and its children so thumbnail frames repaint with the new
			// state.
			Parent.Invalidate(true);
			// Sub-item colours only show when item style is off, so coloured cells appear only
			// while at least one mode is running.
			item.UseItemStyleForSubItems = iconIndex == 0;
		}
		#endregion

		private void _pagesGroup_NameChanged(object sender, EventArgs e)
		{
			DockHandler.TabText = string.Format(Captions.PagesGroup, PagesGroup.Name);
		}

        private void _project_ShortcutsModified(object sender, EventArgs e)
        {
            ShortcutsModified(false);
        }

        /// <summary>
        /// Called with true once from Load to hook action Performed events to the button handlers,
        /// and with false whenever the project's shortcuts change, to refresh only the tooltips.
        /// Each button's resources are applied before the current key text is appended to its
        /// tooltip.
        /// </summary>
        private void ShortcutsModified(bool bSetPerformed)
        {
            ActionsGroup actionsGroup = MainForm.Project.ActionsGroups["PagesGroup"];
            if (actionsGroup != null)
            {
                // Resources are read from the LayerForm type and looked up by each button's name.
                ComponentResourceManager resources = new ComponentResourceManager(typeof(LayerForm));
                Action action;
                // StartPagesBroadcast
                action = actionsGroup["StartPagesBroadcast"];
                if (bSetPerformed)
                {
                    action.Performed += _broadcastButton_Click;
                }
                resources.ApplyResources(_broadcastButton, "_broadcastButton");
                if (action.Keys != Keys.None)
                {
                    _broadcastButton.ToolTipText += " (" + action.Keys + ")";
                }
                // StopPagesBroadcast
                action = actionsGroup["StopPagesBroadcast"];
                if (bSetPerformed)
                {
                    action.Performed += _stopBrocastButton_Click;
                }
                resources.ApplyResources(_stopBrocastButton, "_stopBrocastButton");
                if (action.Keys != Keys.None)
                {
                    _stopBrocastButton.ToolTipText += " (" + action.Keys + ")";
                }
                // StartPagesPreview
                action = actionsGroup["StartPagesPreview"];
                if (bSetPerformed)
                {
                    action.Performed += _previewButton_Click;
                }
                resources.ApplyResources(_previewButton, "_previewButton");
                if (action.Keys != Keys.None)
                {
                    _previewButton.ToolTipText += " (" + action.Keys + ")";
                }
                // StopPagesPreview
                action = actionsGroup["StopPagesPreview"];
                if (bSetPerformed)
                {
                    action.Performed += _stopPreviewButton_Click;
                }
                resources.ApplyResources(_stopPreviewButton, "_stopPreviewButton");
                if (action.Keys != Keys.None)
                {
                    _stopPreviewButton.ToolTipText += " (" + action.Keys + ")";
                }
                // AddPage
                action = actionsGroup["AddPage"];
                if (bSetPerformed)
                {
                    action.Performed += _addPageButton_Click;
                }
                resources.ApplyResources(_addPageButton, "_addPageButton");
                if (action.Keys != Keys.None)
                {
                    _addPageButton.ToolTipText += " (" + action.Keys + ")";
                }
                // RemovePages
                action = actionsGroup["RemovePages"];
                if (bSetPerformed)
                {
                    action.Performed += _removePageButton_Click;
                }
                resources.ApplyResources(_removePageButton, "_removePageButton");
                if (action.Keys != Keys.None)
                {
                    _removePageButton.ToolTipText += " (" + action.Keys + ")";
                }
                action = actionsGroup["RenamePage"];
                if (bSetPerformed)
                {
                    action.Performed += _renamePageButton_Click;
                }
                resources.ApplyResources(_renamePageButton, "_renamePageButton");
                if (action.Keys != Keys.None)
                {
                    _renamePageButton.ToolTipText += " (" + action.Keys + ")";
                }
                // PageProperties
                action = actionsGroup["PageProperties"];
                if (bSetPerformed)
                {
                    action.Performed += _propertiesButton_Click;
                }
                resources.ApplyResources(_propertiesButton, "_propertiesButton");
                if (action.Keys != Keys.None)
                {
                    _propertiesButton.ToolTipText += " (" + action.Keys + ")";
                }
                // PageMoveDown
                action = actionsGroup["PageMoveDown"];
                if (bSetPerformed)
                {
                    action.Performed += _movePageDown_Click;
                }
                resources.ApplyResources(_movePageDown, "_movePageDown");
                if (action.Keys != Keys.None)
                {
                    _movePageDown.ToolTipText += " (" + action.Keys + ")";
                }
                // PageMoveUp
                action = actionsGroup["PageMoveUp"];
                if (bSetPerformed)
                {
                    action.Performed += _movePageUp_Click;
                }
                resources.ApplyResources(_movePageUp, "_movePageUp");
                if (action.Keys != Keys.None)
                {
                    _movePageUp.ToolTipText += " (" + action.Keys + ")";
                }
                // SwitchViewMode has no toolbar button, so only its handler is hooked here.
                action = actionsGroup["SwitchViewMode"];
                if (bSetPerformed)
                {
                    action.Performed += SwitchViewMode_Performed;
                }
            }
        }

		# region Action events
		/// <summary>
		/// Builds a page from the selected template and the preview provider's current snapshot,
		/// registers it with the template's titles layer and with this group, and inserts it after
		/// the selected row.
		/// </summary>
		private void _addPageButton_Click(object sender, EventArgs e)
		{
			if (!IsActivated || MainForm.Project.SelectedTemplate == null)
			{
				return;
			}
			// The dialog receives the list view, presumably to check the typed name against
			// existing rows.
			using (SetNameForm form = new SetNameForm(Captions.AddPage) { ObjectName = string.Empty, ObjectList = _pagesListView })
			{
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					TitlesPage newPage = new TitlesPage(MainForm.Project.SelectedTemplate, form.ObjectName, MainForm.Project.PreviewProvider.SnapShot, PagesGroup);
					newPage.RunningStateChanged += _page_RunningStateChanged;
					MainForm.Project.SelectedTemplate.TitlesLayer.Pages.Add(newPage);
					int index = -1;
					if (_pagesListView.SelectedIndices != null && _pagesListView.SelectedIndices.Count != 0)
					{
						index = _pagesListView.SelectedIndices[0];
					}
					// No selection or the last row selected appends at the end; otherwise the page
					// goes right after the selection. With five rows and row 1 selected, it is
					// inserted at 2 and row 2 is selected.
					if (index == -1 || index + 1 >= _pagesListView.Items.Count)
					{
						PagesGroup.Add(newPage);
						index = PagesGroup.Count - 1;
					}
					else
					{
						PagesGroup.Insert(index + 1, newPage);
						++index;
					}
					UpdatePages();
					// UpdatePages cleared the selection, so the new row is selected and focused
					// again by index.
					_pagesListView.Items[index].Selected = true;
					_pagesListView.Items[index].Focused = true;
					MainForm.Project.SetProjectModified();
				}
			}
		}

		/// <summary>
		/// After confirmation, removes every selected page from the list, from this group and from
		/// its titles layer.
		/// </summary>
		private void _removePageButton_Click(object sender, EventArgs e)
		{
			if (!IsActivated)
			{
				return;
			}
			if (_pagesListView.SelectedItems.Count < 1)
			{
				return;
			}
			if (MessageBox.Show(
				this,
				Messages.RemovePages,
				Captions.RemovePages, 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Question) == DialogResult.Yes)
			{
				// Always takes item 0 of the selection, because removing a row shrinks the
				// selection collection and would upset indexed or enumerated access.
				while (_pagesListView.SelectedItems.Count > 0)
				{
					TitlesPage page = _pagesListView.SelectedItems[0].Tag as TitlesPage;
					_pagesListView.Items.Remove(_pagesListView.SelectedItems[0]);
					PagesGroup.Remove(page);
					page.TitlesLayer.Pages.Remove(page);
				}
				MainForm.Project.SetProjectModified();
			}
		}

		/// <summary>
		/// Starts broadcast for all selected pages; Remove is disabled because running pages are
		/// not to be removed.
		/// </summary>
		private void _broadcastButton_Click(object sender, EventArgs e)
		{
			if (!IsActivated || _pagesListView.SelectedItems.Count == 0)
			{
				return;
			}
			foreach (ListViewItem item in _pagesListView.SelectedItems)
			{
				(item.Tag as TitlesPage).Start(ViewMode.Broadcast);
			}
			_removePageButton.Enabled = false;
		}

		/// <summary>
		/// Re-enables Remove and then disables it again if any page just stopped is still
		/// previewing.
		/// </summary>
		private void _stopBrocastButton_Click(object sender, EventArgs e)
		{
			if (!IsActivated || _pagesListView.SelectedItems.Count == 0)
			{
				return;
			}
			_removePageButton.Enabled = true;
			foreach (ListViewItem item in _pagesListView.SelectedItems)
			{
				TitlesPage page = item.Tag as TitlesPage;
				page.Stop(ViewMode.Broadcast);
				if (page.IsRunning(ViewMode.Preview))
				{
					_removePageButton.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Clears the project's selected template before previewing; Add then stays blocked by its
		/// null check until a template is selected again.
		/// </summary>
		private void _previewButton_Click(object sender, EventArgs e)
		{
			if (!IsActivated || _pagesListView.SelectedItems.Count == 0)
			{
				return;
			}
			MainForm.Project.SelectedTemplate = null;
			foreach (ListViewItem item in _pagesListView.SelectedItems)
			{
				(item.Tag as TitlesPage).Start(ViewMode.Preview);
			}
			_removePageButton.Enabled = false;
		}

		/// <summary>
		/// Same pattern as stopping broadcast: Remove stays disabled if a stopped page still
		/// broadcasts.
		/// </summary>
		private void _stopPreviewButton_Click(object sender, EventArgs e)
		{
			if (!IsActivated || _pagesListView.SelectedItems.Count == 0)
			{
				return;
			}
			_removePageButton.Enabled = true;
			foreach (ListViewItem item in _pagesListView.SelectedItems)
			{
				TitlesPage page = item.Tag as TitlesPage;
				page.Stop(ViewMode.Preview);
				if (page.IsRunning(ViewMode.Broadcast))
				{
					_removePageButton.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Works only with exactly one row selected.
		/// </summary>
		private void _renamePageButton_Click(object sender, EventArgs e)
		{
			if (!IsActivated)
			{
				return;
			}
			if (_pagesListView.SelectedItems.Count != 1)
			{
				return;
			}
			
			TitlesPage page = _pagesListView.SelectedItems[0].Tag as TitlesPage;
			using (SetNameForm form = new SetNameForm(Captions.RenamePage) { ObjectName = page.Name, ObjectList = _pagesListView })
			{
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					// The chained assignment stores the new name on the page first, then shows the
					// same string as the row text.
					_pagesListView.SelectedItems[0].Text = page.Name = form.ObjectName;
					MainForm.Project.SetProjectModified();
				}
			}
		}

		/// <summary>
		/// Does nothing for no selection, several rows or the last row; otherwise swaps the page
		/// with the next one in the group, rebuilds, and reselects it at index + 1.
		/// </summary>
		private void _movePageDown_Click(object sender, EventArgs e)
		{
			if (!IsActivated)
			{
				return;
			}
			if (_pagesListView.SelectedItems.Count != 1 || _pagesListView.SelectedIndices[0] >= _pagesListView.Items.Count - 1)
			{
				return;
			}
			int index = _pagesListView.SelectedIndices[0];
			PagesGroup.MoveDown(index);
			UpdatePages();
			_pagesListView.Items[index + 1].Selected = true;
			_pagesListView.Items[index + 1].Focused = true;
			MainForm.Project.SetProjectModified();
		}

		/// <summary>
		/// Mirror of move down: the first row cannot move up, and the page is reselected at index -
		/// 1.
		/// </summary>
		private void _movePageUp_Click(object sender, EventArgs e)
		{
			if (!IsActivated)
			{
				return;
			}
			if (_pagesListView.SelectedItems.Count != 1 || _pagesListView.SelectedIndices[0] <= 0)
			{
				return;
			}
			int index = _pagesListView.SelectedIndices[0];
			PagesGroup.MoveUp(index);
			UpdatePages();
			_pagesListView.Items[index - 1].Selected = true;
			_pagesListView.Items[index - 1].Focused = true;
			MainForm.Project.SetProjectModified();
		}

		/// <summary>
		/// Index 0 is the owner-drawn thumbnail view and any other index the details table; the
		/// index is stored as ListViewMode and marks the project modified only when it differs from
		/// the saved value.
		/// </summary>
		private void _viewModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			_pagesListView.OwnerDraw = _viewModeComboBox.SelectedIndex == 0;
			_pagesListView.View = _viewModeComboBox.SelectedIndex == 0 ? View.LargeIcon : View.Details;
			if ((int)PagesGroup.ViewMode != _viewModeComboBox.SelectedIndex)
			{
				PagesGroup.ViewMode = (ListViewMode)_viewModeComboBox.SelectedIndex;
				MainForm.Project.IsModified = true;
			}
		}

		/// <summary>
		/// Opens the properties dialog modally for the single selected page.
		/// </summary>
		private void _propertiesButton_Click(object sender, EventArgs e)
		{
			if (!IsActivated || _pagesListView.SelectedItems.Count != 1)
			{
				return;
			}
			TitlesPage page = _pagesListView.SelectedItems[0].Tag as TitlesPage;
			using (PagePropertiesForm form = new PagePropertiesForm(page))
			{
				form.ShowDialog(this);
			}
		}

		/// <summary>
		/// Recomputes every toolbar button's enabled state from the whole selection: Remove stays
		/// enabled only if no selected page runs in either mode, and each stop button enables if
		/// any selected page runs in that mode.
		/// </summary>
		private void _pagesListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			_movePageDown.Enabled = _pagesListView.SelectedItems.Count > 0 && _pagesListView.SelectedIndices[0] < _pagesListView.Items.Count - 1;
			_movePageUp.Enabled = _pagesListView.SelectedItems.Count > 0 && _pagesListView.SelectedIndices[0] > 0;
			_previewButton.Enabled = _pagesListView.SelectedItems.Count > 0;
			_broadcastButton.Enabled = _pagesListView.SelectedItems.Count > 0;
			bool removeFlag = true;
			if (_pagesListView.SelectedItems.Count > 0)
			{
				foreach (ListViewItem item in _pagesListView.SelectedItems)
				{
					TitlesPage page = item.Tag as TitlesPage;
					if (page.IsRunning(ViewMode.Preview) || page.IsRunning(ViewMode.Broadcast))
					{
						removeFlag = false;
						break;
					}
				}
			}
			_removePageButton.Enabled = removeFlag;
			_propertiesButton.Enabled = _renamePageButton.Enabled = _pagesListView.SelectedItems.Count == 1;
			bool stopPreview = false;
			bool stopBroadcast = false;
			foreach (ListViewItem item in _pagesListView.SelectedItems)
			{
				TitlesPage page = item.Tag as TitlesPage;
				// Once a flag becomes true it stays true, so the later pages cannot clear it.
				if (!stopPreview)
				{
					stopPreview = page.IsRunning(ViewMode.Preview);
				}
				if (!stopBroadcast)
				{
					stopBroadcast = page.IsRunning(ViewMode.Broadcast);
				}
			}
			_stopBrocastButton.Enabled = stopBroadcast;
			_stopPreviewButton.Enabled = stopPreview;
		}

		/// <summary>
		/// Activating a row (e.g. double-click or Enter) starts its broadcast through the button's
		/// click path.
		/// </summary>
		private void _pagesListView_ItemActivate(object sender, EventArgs e)
		{
			_broadcastButton.PerformClick();
		}

		/// <summary>
		/// Writes a resized column width back to the group and marks the project modified only when
		/// the width actually changed.
		/// </summary>
		private void _pagesListView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			if (PagesGroup.Columns[e.ColumnIndex] != _pagesListView.Columns[e.ColumnIndex].Width)
			{
				PagesGroup.Columns[e.ColumnIndex] = _pagesListView.Columns[e.ColumnIndex].Width;
				MainForm.Project.IsModified = true;
			}
		}
		#endregion

		#region Component Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the toolbar and list view; the combo gets two entries, matching the thumbnail and
		/// details modes, KeyPreview routes keys to the form, and HideOnClose hides the tab instead
		/// of destroying it.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(PagesGroupForm));
			_largeImageList = new ImageList(components);
			_toolStrip = new ToolStrip();
			_broadcastButton = new ToolStripButton();
			_stopBrocastButton = new ToolStripButton();
			toolStripSeparator2 = new ToolStripSeparator();
			_previewButton = new ToolStripButton();
			_stopPreviewButton = new ToolStripButton();
			toolStripSeparator3 = new ToolStripSeparator();
			_addPageButton = new ToolStripButton();
			_removePageButton = new ToolStripButton();
			_renamePageButton = new ToolStripButton();
			_movePageDown = new ToolStripButton();
			_movePageUp = new ToolStripButton();
			_propertiesButton = new ToolStripButton();
			toolStripSeparator1 = new ToolStripSeparator();
			_viewModeComboBox = new ToolStripComboBox();
			_pagesListView = new ListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			columnHeader3 = new ColumnHeader();
			_toolStrip.SuspendLayout();
			SuspendLayout();
			// 
			// _largeImageList
			// 
			_largeImageList.ColorDepth = ColorDepth.Depth32Bit;
			resources.ApplyResources(_largeImageList, "_largeImageList");
			_largeImageList.TransparentColor = Color.Transparent;
			// 
			// _toolStrip
			// 
			_toolStrip.ImageScalingSize = new Size(32, 32);
			_toolStrip.Items.AddRange(new ToolStripItem[]
			{
				_broadcastButton,
				_stopBrocastButton,
				toolStripSeparator2,
				_previewButton,
				_stopPreviewButton,
				toolStripSeparator3,
				_addPageButton,
				_removePageButton,
				_renamePageButton,
				_movePageDown,
				_movePageUp,
				_propertiesButton,
				toolStripSeparator1,
				_viewModeComboBox
			});
			resources.ApplyResources(_toolStrip, "_toolStrip");
			_toolStrip.Name = "_toolStrip";
			// 
			// _broadcastButton
			// 
			_broadcastButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_broadcastButton, "_broadcastButton");
			_broadcastButton.Image = Properties.Resources.start_broadcast;
			_broadcastButton.Name = "_broadcastButton";
			_broadcastButton.Click += new EventHandler(_broadcastButton_Click);
			// 
			// _stopBrocastButton
			// 
			_stopBrocastButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_stopBrocastButton, "_stopBrocastButton");
			_stopBrocastButton.Image = Properties.Resources.stop_broadcast;
			_stopBrocastButton.Name = "_stopBrocastButton";
			_stopBrocastButton.Click += new EventHandler(_stopBrocastButton_Click);
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(toolStripSeparator2, "toolStripSeparator2");
			// 
			// _previewButton
			// 
			_previewButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_previewButton, "_previewButton");
			_previewButton.Image = Properties.Resources.start_preview;
			_previewButton.Name = "_previewButton";
			_previewButton.Click += new EventHandler(_previewButton_Click);
			// 
			// _stopPreviewButton
			// 
			_stopPreviewButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_stopPreviewButton, "_stopPreviewButton");
			_stopPreviewButton.Image = Properties.Resources.stop_preview;
			_stopPreviewButton.Name = "_stopPreviewButton";
			_stopPreviewButton.Click += new EventHandler(_stopPreviewButton_Click);
			// 
			// toolStripSeparator3
			// 
			toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(toolStripSeparator3, "toolStripSeparator3");
			// 
			// _addPageButton
			// 
			_addPageButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			_addPageButton.Image = Properties.Resources.add_32;
			resources.ApplyResources(_addPageButton, "_addPageButton");
			_addPageButton.Name = "_addPageButton";
			_addPageButton.Click += new EventHandler(_addPageButton_Click);
			// 
			// _removePageButton
			// 
			_removePageButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_removePageButton, "_removePageButton");
			_removePageButton.Image = Properties.Resources.minus;
			_removePageButton.Name = "_removePageButton";
			_removePageButton.Click += new EventHandler(_removePageButton_Click);
			// 
			// _renamePageButton
			// 
			_renamePageButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_renamePageButton, "_renamePageButton");
			_renamePageButton.Image = Properties.Resources.rename_32;
			_renamePageButton.Name = "_renamePageButton";
			_renamePageButton.Click += new EventHandler(_renamePageButton_Click);
			// 
			// _movePageDown
			// 
			_movePageDown.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_movePageDown, "_movePageDown");
			_movePageDown.Image = Properties.Resources.arrow_down;
			_movePageDown.Name = "_movePageDown";
			_movePageDown.Click += new EventHandler(_movePageDown_Click);
			// 
			// _movePageUp
			// 
			_movePageUp.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_movePageUp, "_movePageUp");
			_movePageUp.Image = Properties.Resources.arrow_up;
			_movePageUp.Name = "_movePageUp";
			_movePageUp.Click += new EventHandler(_movePageUp_Click);
			// 
			// _propertiesButton
			// 
			_propertiesButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(_propertiesButton, "_propertiesButton");
			_propertiesButton.Image = Properties.Resources.configure_32;
			_propertiesButton.Name = "_propertiesButton";
			_propertiesButton.Click += new EventHandler(_propertiesButton_Click);
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(toolStripSeparator1, "toolStripSeparator1");
			// 
			// _viewModeComboBox
			// 
			_viewModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			_viewModeComboBox.Items.AddRange(new object[]
			{
				resources.GetString("_viewModeComboBox.Items"),
				resources.GetString("_viewModeComboBox.Items1")
			});
			_viewModeComboBox.Name = "_viewModeComboBox";
			resources.ApplyResources(_viewModeComboBox, "_viewModeComboBox");
			_viewModeComboBox.SelectedIndexChanged += new EventHandler(_viewModeComboBox_SelectedIndexChanged);
			// 
			// _pagesListView
			// 
			_pagesListView.Columns.AddRange(new ColumnHeader[]
			{
				columnHeader1,
				columnHeader2,
				columnHeader3
			});
			resources.ApplyResources(_pagesListView, "_pagesListView");
			_pagesListView.FullRowSelect = true;
			_pagesListView.HideSelection = false;
			_pagesListView.LargeImageList = _largeImageList;
			_pagesListView.MultiSelect = false;
			_pagesListView.Name = "_pagesListView";
			_pagesListView.UseCompatibleStateImageBehavior = false;
			_pagesListView.View = View.Details;
			_pagesListView.ColumnWidthChanged += new ColumnWidthChangedEventHandler(_pagesListView_ColumnWidthChanged);
			_pagesListView.DrawItem += new DrawListViewItemEventHandler(_pagesListView_DrawItem);
			_pagesListView.ItemActivate += new EventHandler(_pagesListView_ItemActivate);
			_pagesListView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(_pagesListView_ItemSelectionChanged);
			// 
			// columnHeader1
			// 
			resources.ApplyResources(columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(columnHeader3, "columnHeader3");
			// 
			// PagesGroupForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_pagesListView);
			Controls.Add(_toolStrip);
			DoubleBuffered = true;
			HideOnClose = true;
			KeyPreview = true;
			Name = "PagesGroupForm";
			FormClosing += new FormClosingEventHandler(PagesGroupForm_FormClosing);
			Load += new EventHandler(PagesGroupForm_Load);
			_toolStrip.ResumeLayout(false);
			_toolStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
