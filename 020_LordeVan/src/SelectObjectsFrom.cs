/*
 * Runs a dialog whose three dockable panes (an object list, an element list and a preview) let the
 * user choose title objects for a template. The panes share selection through the
 * SelectedTitleObject and SelectedTitleElement properties and their change events. The list pane
 * reports check changes so that OK is enabled only while at least one object is checked. Window
 * and dock layout are restored from the registry on construction and saved on closing, and OK
 * replaces the template's title objects with the checked ones.
 */
using LordeVan.Resources;
using SLTMTitleCommon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace LordeVan
{
	internal partial class SelectObjectsFrom : Form
	{
		public event EventHandler SelectedTitleObjectChanged;

		public event EventHandler SelectedTitleElementChanged;

		/// <summary>
		/// Set by each constructor to the newest instance; the static GetDockContent callback reads
		/// the panes from it, so it must be set before the dock layout is loaded.
		/// </summary>
		private static SelectObjectsFrom Current;

		private IContainer components = null;
		private TitlesTemplate _titleTemplate;

		private SelectObjectsListFrom _selectObjectsListFrom;

		private SelectObjectsElementsFrom _selectObjectsElementsFrom;

		private SelectObjectsPreviewFrom _selectObjectsPreviewFrom;

		private TableLayoutPanel _tableLayoutPanel1;

		private Button _okButton;

		private Button _cancelButton;

		private DockPanel _dockPanel;

		private SLTMTitleCommon.TitleObjectBase _selectedTitleObject;

		private TitleRegionBase _selectedTitleElement;

		private TableLayoutPanel tableLayoutPanel2;

		/// <summary>
		/// Maps a saved pane identifier, the pane's full type name, back to one of the current
		/// dialog's three panes; an unknown name yields null.
		/// </summary>
		private static IDockContent GetDockContent(string persistString)
		{
			if (Current._selectObjectsListFrom.GetType().ToString() == persistString)
				return Current._selectObjectsListFrom;
			if (Current._selectObjectsElementsFrom.GetType().ToString() == persistString)
				return Current._selectObjectsElementsFrom;
			if (Current._selectObjectsPreviewFrom.GetType().ToString() == persistString)
				return Current._selectObjectsPreviewFrom;
			return null;
		}

		public SelectObjectsFrom(TitlesTemplate titleTemplate)
		{
			this.InitializeComponent();
			Current = this;
			this._titleTemplate = titleTemplate;
			this._selectObjectsPreviewFrom = new SelectObjectsPreviewFrom(this, titleTemplate);
			this._selectObjectsListFrom = new SelectObjectsListFrom(this, titleTemplate);
			this._selectObjectsElementsFrom = new SelectObjectsElementsFrom(this);
			FormSerializer.LoadForm(Program.SLRegistryKey + "\\SelectObjectsFrom", this);
			// When no saved layout can be loaded, a new dock panel takes the old one's cell in the
			// table, and the panes are shown in default places: the preview as the document, the
			// object list docked left and the elements docked right.
			if (!FormSerializer.LoadDockPanel(Program.SLRegistryKey + "\\SelectObjectsFrom\\DockPanel", this._dockPanel, new DeserializeDockContent(GetDockContent)))
			{
				this._tableLayoutPanel1.Controls.Remove(this._dockPanel);
				this._dockPanel = new DockPanel();
				this._dockPanel.Theme = new PlainTheme();
				this._tableLayoutPanel1.Controls.Add(this._dockPanel, 0, 0);
				this._dockPanel.ActiveAutoHideContent = null;
				this._dockPanel.Dock = DockStyle.Fill;
				this._dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
				this._dockPanel.Location = new Point(3, 3);
				this._dockPanel.Name = "_dockPanel";
				this._dockPanel.Size = new Size(761, 375);
				this._dockPanel.TabIndex = 3;
				this._selectObjectsPreviewFrom.Show(this._dockPanel, DockState.Document);
				this._selectObjectsListFrom.Show(this._dockPanel, DockState.DockLeft);
				this._selectObjectsElementsFrom.Show(this._dockPanel, DockState.DockRight);
			}
			// From here on each change in the checked objects updates whether OK is enabled.
			this._selectObjectsListFrom.CheckedObjectsChanged += new EventHandler(this._selectObjectsListFrom_CheckedObjectsChanged);
		}

		private void SelectObjectsFrom_FormClosing(object sender, FormClosingEventArgs e)
		{
			FormSerializer.SaveForm(Program.SLRegistryKey + "\\SelectObjectsFrom", this);
			FormSerializer.SaveDockPanel(Program.SLRegistryKey + "\\SelectObjectsFrom\\DockPanel", this._dockPanel);
			// Besides the form and the dock panel, each pane saves its own layout.
			this._selectObjectsListFrom.SaveLayout();
			this._selectObjectsElementsFrom.SaveLayout();
		}

		/// <summary>
		/// The panes are shown in the constructor, before ShowDialog. Mono's ShowDialog disables
		/// every open form, these panes too, so they are enabled again here.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			foreach (IDockContent content in this._dockPanel.Contents)
				content.DockHandler.Form.Enabled = true;
		}

		public TitleObjectBase SelectedTitleObject
		{
			get
			{
				return this._selectedTitleObject;
			}
			set
			{
				if (this._selectedTitleObject == value)
					return;
				this._selectedTitleObject = value;
				// A new object drops the element selection without raising
				// SelectedTitleElementChanged; only SelectedTitleObjectChanged fires, with null
				// event arguments.
				this._selectedTitleElement = null;
				if (this.SelectedTitleObjectChanged == null)
					return;
				this.SelectedTitleObjectChanged(this, null);
			}
		}

		public TitleRegionBase SelectedTitleElement
		{
			get
			{
				return this._selectedTitleElement;
			}
			set
			{
				// Setting the same element again is ignored, so listeners fire only on a real
				// change.
				if (this._selectedTitleElement == value)
					return;
				this._selectedTitleElement = value;
				if (this.SelectedTitleElementChanged == null)
					return;
				this.SelectedTitleElementChanged(this, null);
			}
		}

		private void onOK(object sender, EventArgs e)
		{
			this._titleTemplate.SetTitleObjects(this._selectObjectsListFrom.GetCheckedTitleObjects());
			this.Close();
		}

		private void _selectObjectsListFrom_CheckedObjectsChanged(object sender, EventArgs e)
		{
			this._okButton.Enabled = 0 < this._selectObjectsListFrom.CheckedObjectsCount;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectObjectsFrom));
			DockPanelSkin dockPanelSkin = new DockPanelSkin();
			AutoHideStripSkin autoHideStripSkin = new AutoHideStripSkin();
			DockPanelGradient dockPanelGradient = new DockPanelGradient();
			TabGradient tabGradient = new TabGradient();
			DockPaneStripSkin dockPaneStripSkin = new DockPaneStripSkin();
			DockPaneStripGradient paneStripGradient = new DockPaneStripGradient();
			TabGradient tabGradient1 = new TabGradient();
			DockPanelGradient gradient2 = new DockPanelGradient();
			TabGradient tabGradient2 = new TabGradient();
			DockPaneStripToolWindowGradient windowGradient = new DockPaneStripToolWindowGradient();
			TabGradient tabGradient3 = new TabGradient();
			TabGradient gradient = new TabGradient();
			DockPanelGradient dockPanelGradient2 = new DockPanelGradient();
			TabGradient tabGradient4 = new TabGradient();
			TabGradient tabGradient5 = new TabGradient();
			this._tableLayoutPanel1 = new TableLayoutPanel();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this._okButton = new Button();
			this._cancelButton = new Button();
			this._dockPanel = new DockPanel();
			this._tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this._tableLayoutPanel1, "_tableLayoutPanel1");
			this._tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
			this._tableLayoutPanel1.Controls.Add(this._dockPanel, 0, 0);
			this._tableLayoutPanel1.Name = "_tableLayoutPanel1";
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this._okButton, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this._cancelButton, 2, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.DialogResult = DialogResult.OK;
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new EventHandler(this.onOK);
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._dockPanel.ActiveAutoHideContent = null;
			resources.ApplyResources(this._dockPanel, "_dockPanel");
			this._dockPanel.DockBackColor = SystemColors.Control;
			this._dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
			this._dockPanel.Name = "_dockPanel";
			dockPanelGradient.EndColor = SystemColors.ControlLight;
			dockPanelGradient.StartColor = SystemColors.ControlLight;
			autoHideStripSkin.DockStripGradient = dockPanelGradient;
			tabGradient.EndColor = SystemColors.Control;
			tabGradient.StartColor = SystemColors.Control;
			tabGradient.TextColor = SystemColors.ControlDarkDark;
			autoHideStripSkin.TabGradient = tabGradient;
			autoHideStripSkin.TextFont = new Font("Segoe UI", 9f);
			dockPanelSkin.AutoHideStripSkin = autoHideStripSkin;
			tabGradient1.EndColor = SystemColors.ControlLightLight;
			tabGradient1.StartColor = SystemColors.ControlLightLight;
			tabGradient1.TextColor = SystemColors.ControlText;
			paneStripGradient.ActiveTabGradient = tabGradient1;
			gradient2.EndColor = SystemColors.Control;
			gradient2.StartColor = SystemColors.Control;
			paneStripGradient.DockStripGradient = gradient2;
			tabGradient2.EndColor = SystemColors.ControlLight;
			tabGradient2.StartColor = SystemColors.ControlLight;
			tabGradient2.TextColor = SystemColors.ControlText;
			paneStripGradient.InactiveTabGradient = tabGradient2;
			dockPaneStripSkin.DocumentGradient = paneStripGradient;
			dockPaneStripSkin.TextFont = new Font("Segoe UI", 9f);
			tabGradient3.EndColor = SystemColors.ActiveCaption;
			tabGradient3.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			tabGradient3.StartColor = SystemColors.GradientActiveCaption;
			tabGradient3.TextColor = SystemColors.ActiveCaptionText;
			windowGradient.ActiveCaptionGradient = tabGradient3;
			gradient.EndColor = SystemColors.Control;
			gradient.StartColor = SystemColors.Control;
			gradient.TextColor = SystemColors.ControlText;
			windowGradient.ActiveTabGradient = gradient;
			dockPanelGradient2.EndColor = SystemColors.ControlLight;
			dockPanelGradient2.StartColor = SystemColors.ControlLight;
			windowGradient.DockStripGradient = dockPanelGradient2;
			tabGradient4.EndColor = SystemColors.InactiveCaption;
			tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			tabGradient4.StartColor = SystemColors.GradientInactiveCaption;
			tabGradient4.TextColor = SystemColors.InactiveCaptionText;
			windowGradient.InactiveCaptionGradient = tabGradient4;
			tabGradient5.EndColor = Color.Transparent;
			tabGradient5.StartColor = Color.Transparent;
			tabGradient5.TextColor = SystemColors.ControlDarkDark;
			windowGradient.InactiveTabGradient = tabGradient5;
			dockPaneStripSkin.ToolWindowGradient = windowGradient;
			dockPanelSkin.DockPaneStripSkin = dockPaneStripSkin;
			this._dockPanel.Theme = new PlainTheme();
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._tableLayoutPanel1);
			this.Name = "SelectObjectsFrom";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new FormClosingEventHandler(this.SelectObjectsFrom_FormClosing);
			this._tableLayoutPanel1.ResumeLayout(false);
			this._tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
