namespace LordeVan
{
	partial class MainForm
	{
		private System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this._mainMenu = new System.Windows.Forms.MenuStrip();
			this._fileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._newMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this._closeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this._saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._saveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this._recentFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this._exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._editMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._propertiesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._pagesGroupsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._dataSourcesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._enableVideoPlaybackMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._playlistsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._videoInputsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._viewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._previewWindowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._timersWindowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._layersWindowsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._pagesGroupsWindowsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._templateDataSourcesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._playlistsWindowsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._videoDeviceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
			this._keyboardShortcutsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._languageMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.englishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.russianToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._openProjectDialog = new System.Windows.Forms.OpenFileDialog();
			this._saveProjectDialog = new System.Windows.Forms.SaveFileDialog();
			this._mainPanel = new System.Windows.Forms.Panel();
			this.titlerProjectComponent = new TitlerProjectComponent(this.components);
			this._mainMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// _mainMenu
			// 
			resources.ApplyResources(this._mainMenu, "_mainMenu");
			this._mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._fileMenuItem,
			this._editMenuItem,
			this._viewMenuItem,
			this.toolsToolStripMenuItem,
			this._helpMenuItem});
			this._mainMenu.Name = "_mainMenu";
			// 
			// _fileMenuItem
			// 
			resources.ApplyResources(this._fileMenuItem, "_fileMenuItem");
			this._fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._newMenuItem,
			this._openMenuItem,
			this.toolStripSeparator2,
			this._closeMenuItem,
			this.toolStripSeparator3,
			this._saveMenuItem,
			this._saveAsMenuItem,
			this.toolStripSeparator5,
			this._recentFilesMenuItem,
			this.toolStripSeparator1,
			this._exitMenuItem});
			this._fileMenuItem.Name = "_fileMenuItem";
			// 
			// _newMenuItem
			// 
			resources.ApplyResources(this._newMenuItem, "_newMenuItem");
			this._newMenuItem.Name = "_newMenuItem";
			this._newMenuItem.Click += new System.EventHandler(this.onNewProject);
			// 
			// _openMenuItem
			// 
			resources.ApplyResources(this._openMenuItem, "_openMenuItem");
			this._openMenuItem.Name = "_openMenuItem";
			this._openMenuItem.Click += new System.EventHandler(this.onOpenProject);
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// _closeMenuItem
			// 
			resources.ApplyResources(this._closeMenuItem, "_closeMenuItem");
			this._closeMenuItem.Name = "_closeMenuItem";
			this._closeMenuItem.Click += new System.EventHandler(this.onCloseProject);
			// 
			// toolStripSeparator3
			// 
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			// 
			// _saveMenuItem
			// 
			resources.ApplyResources(this._saveMenuItem, "_saveMenuItem");
			this._saveMenuItem.Name = "_saveMenuItem";
			this._saveMenuItem.Click += new System.EventHandler(this.onSaveProject);
			// 
			// _saveAsMenuItem
			// 
			resources.ApplyResources(this._saveAsMenuItem, "_saveAsMenuItem");
			this._saveAsMenuItem.Name = "_saveAsMenuItem";
			this._saveAsMenuItem.Click += new System.EventHandler(this.onSaveAsProject);
			// 
			// toolStripSeparator5
			// 
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			// 
			// _recentFilesMenuItem
			// 
			resources.ApplyResources(this._recentFilesMenuItem, "_recentFilesMenuItem");
			this._recentFilesMenuItem.Name = "_recentFilesMenuItem";
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// _exitMenuItem
			// 
			resources.ApplyResources(this._exitMenuItem, "_exitMenuItem");
			this._exitMenuItem.Name = "_exitMenuItem";
			this._exitMenuItem.Click += new System.EventHandler(this.onExit);
			// 
			// _editMenuItem
			// 
			resources.ApplyResources(this._editMenuItem, "_editMenuItem");
			this._editMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._propertiesMenuItem,
			this._pagesGroupsMenuItem,
			this._dataSourcesMenuItem,
			this._enableVideoPlaybackMenuItem,
			this._playlistsMenuItem,
			this._videoInputsMenuItem});
			this._editMenuItem.Name = "_editMenuItem";
			// 
			// _propertiesMenuItem
			// 
			resources.ApplyResources(this._propertiesMenuItem, "_propertiesMenuItem");
			this._propertiesMenuItem.Name = "_propertiesMenuItem";
			this._propertiesMenuItem.Click += new System.EventHandler(this.onProperties);
			// 
			// _pagesGroupsMenuItem
			// 
			resources.ApplyResources(this._pagesGroupsMenuItem, "_pagesGroupsMenuItem");
			this._pagesGroupsMenuItem.Name = "_pagesGroupsMenuItem";
			this._pagesGroupsMenuItem.Click += new System.EventHandler(this._pagesGroupsMenuItem_Click);
			// 
			// _dataSourcesMenuItem
			// 
			resources.ApplyResources(this._dataSourcesMenuItem, "_dataSourcesMenuItem");
			this._dataSourcesMenuItem.Name = "_dataSourcesMenuItem";
			this._dataSourcesMenuItem.Click += new System.EventHandler(this._dataSourcesMenuItem_Click);
			// 
			// _enableVideoPlaybackMenuItem
			// 
			resources.ApplyResources(this._enableVideoPlaybackMenuItem, "_enableVideoPlaybackMenuItem");
			this._enableVideoPlaybackMenuItem.CheckOnClick = true;
			this._enableVideoPlaybackMenuItem.Name = "_enableVideoPlaybackMenuItem";
			this._enableVideoPlaybackMenuItem.CheckedChanged += new System.EventHandler(this._enableVideoPlaybackMenuItem_CheckedChanged);
			// 
			// _playlistsMenuItem
			// 
			resources.ApplyResources(this._playlistsMenuItem, "_playlistsMenuItem");
			this._playlistsMenuItem.Name = "_playlistsMenuItem";
			this._playlistsMenuItem.Click += new System.EventHandler(this._playlistsMenuItem_Click);
			// 
			// _videoInputsMenuItem
			// 
			resources.ApplyResources(this._videoInputsMenuItem, "_videoInputsMenuItem");
			this._videoInputsMenuItem.Name = "_videoInputsMenuItem";
			this._videoInputsMenuItem.Click += new System.EventHandler(this._videoInputsMenuItem_Click);
			// 
			// _viewMenuItem
			// 
			resources.ApplyResources(this._viewMenuItem, "_viewMenuItem");
			this._viewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._previewWindowMenuItem,
			this._timersWindowMenuItem,
			this._layersWindowsMenuItem,
			this._pagesGroupsWindowsMenuItem,
			this._templateDataSourcesMenuItem,
			this._playlistsWindowsMenuItem});
			this._viewMenuItem.Name = "_viewMenuItem";
			// 
			// _previewWindowMenuItem
			// 
			resources.ApplyResources(this._previewWindowMenuItem, "_previewWindowMenuItem");
			this._previewWindowMenuItem.Name = "_previewWindowMenuItem";
			this._previewWindowMenuItem.Click += new System.EventHandler(this.onShowPreview);
			// 
			// _timersWindowMenuItem
			// 
			resources.ApplyResources(this._timersWindowMenuItem, "_timersWindowMenuItem");
			this._timersWindowMenuItem.Name = "_timersWindowMenuItem";
			this._timersWindowMenuItem.Click += new System.EventHandler(this.onShowTimersWindow);
			// 
			// _layersWindowsMenuItem
			// 
			resources.ApplyResources(this._layersWindowsMenuItem, "_layersWindowsMenuItem");
			this._layersWindowsMenuItem.Name = "_layersWindowsMenuItem";
			// 
			// _pagesGroupsWindowsMenuItem
			// 
			resources.ApplyResources(this._pagesGroupsWindowsMenuItem, "_pagesGroupsWindowsMenuItem");
			this._pagesGroupsWindowsMenuItem.Name = "_pagesGroupsWindowsMenuItem";
			// 
			// _templateDataSourcesMenuItem
			// 
			resources.ApplyResources(this._templateDataSourcesMenuItem, "_templateDataSourcesMenuItem");
			this._templateDataSourcesMenuItem.Name = "_templateDataSourcesMenuItem";
			this._templateDataSourcesMenuItem.Click += new System.EventHandler(this.onShowTemplateDataSources);
			// 
			// _playlistsWindowsMenuItem
			// 
			resources.ApplyResources(this._playlistsWindowsMenuItem, "_playlistsWindowsMenuItem");
			this._playlistsWindowsMenuItem.Name = "_playlistsWindowsMenuItem";
			// 
			// toolsToolStripMenuItem
			// 
			resources.ApplyResources(this.toolsToolStripMenuItem, "toolsToolStripMenuItem");
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._videoDeviceMenuItem,
			this.toolStripSeparator6,
			this._keyboardShortcutsMenuItem});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			// 
			// _videoDeviceMenuItem
			// 
			resources.ApplyResources(this._videoDeviceMenuItem, "_videoDeviceMenuItem");
			this._videoDeviceMenuItem.Name = "_videoDeviceMenuItem";
			this._videoDeviceMenuItem.Click += new System.EventHandler(this._videoDeviceMenuItem_Click);
			// 
			// toolStripSeparator6
			// 
			resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
			this.toolStripSeparator6.Name = "toolStripSeparator6";
			// 
			// _keyboardShortcutsMenuItem
			// 
			resources.ApplyResources(this._keyboardShortcutsMenuItem, "_keyboardShortcutsMenuItem");
			this._keyboardShortcutsMenuItem.Name = "_keyboardShortcutsMenuItem";
			this._keyboardShortcutsMenuItem.Click += new System.EventHandler(this._keyboardShortcutsMenuItem_Click);
			// 
			// _helpMenuItem
			// 
			resources.ApplyResources(this._helpMenuItem, "_helpMenuItem");
			this._helpMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this._aboutMenuItem,
			this._languageMenuItem});
			this._helpMenuItem.Name = "_helpMenuItem";
			// 
			// _aboutMenuItem
			// 
			resources.ApplyResources(this._aboutMenuItem, "_aboutMenuItem");
			this._aboutMenuItem.Name = "_aboutMenuItem";
			this._aboutMenuItem.Click += new System.EventHandler(this.onAbout);
			// 
			// _languageMenuItem
			// 
			resources.ApplyResources(this._languageMenuItem, "_languageMenuItem");
			this._languageMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.englishToolStripMenuItem,
			this.russianToolStripMenuItem});
			this._languageMenuItem.Name = "_languageMenuItem";
			// 
			// englishToolStripMenuItem
			// 
			resources.ApplyResources(this.englishToolStripMenuItem, "englishToolStripMenuItem");
			this.englishToolStripMenuItem.Image = global::LordeVan.Properties.Resources.USA;
			this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
			this.englishToolStripMenuItem.Click += new System.EventHandler(this.englishToolStripMenuItem_Click);
			// 
			// russianToolStripMenuItem
			// 
			resources.ApplyResources(this.russianToolStripMenuItem, "russianToolStripMenuItem");
			this.russianToolStripMenuItem.Image = global::LordeVan.Properties.Resources.Rus;
			this.russianToolStripMenuItem.Name = "russianToolStripMenuItem";
			this.russianToolStripMenuItem.Click += new System.EventHandler(this.russianToolStripMenuItem_Click);
			// 
			// _openProjectDialog
			// 
			this._openProjectDialog.DefaultExt = "LordeVanProj";
			resources.ApplyResources(this._openProjectDialog, "_openProjectDialog");
			// 
			// _saveProjectDialog
			// 
			this._saveProjectDialog.DefaultExt = "LordeVanProj";
			resources.ApplyResources(this._saveProjectDialog, "_saveProjectDialog");
			// 
			// _mainPanel
			// 
			resources.ApplyResources(this._mainPanel, "_mainPanel");
			this._mainPanel.Name = "_mainPanel";
			// 
			// titlerProjectComponent
			// 
			this.titlerProjectComponent.IsModified = false;
			this.titlerProjectComponent.LastErrorString = null;
			this.titlerProjectComponent.PreviewProvider = null;
			this.titlerProjectComponent.SelectedTemplate = null;
			this.titlerProjectComponent.ProjectModified += new System.EventHandler(this._project_ProjectModified);
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this._mainPanel);
			this.Controls.Add(this._mainMenu);
			this.MainMenuStrip = this._mainMenu;
			this.Name = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.onFormClosing);
			this.Load += new System.EventHandler(this.onFormLoad);
			this._mainMenu.ResumeLayout(false);
			this._mainMenu.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.MenuStrip _mainMenu;
		private System.Windows.Forms.ToolStripMenuItem _fileMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _newMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _openMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _saveMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem _exitMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _saveAsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _viewMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem _previewWindowMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _helpMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _aboutMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _editMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _propertiesMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _templateDataSourcesMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _closeMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.OpenFileDialog _openProjectDialog;
		private System.Windows.Forms.SaveFileDialog _saveProjectDialog;
		private System.Windows.Forms.ToolStripMenuItem _pagesGroupsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _pagesGroupsWindowsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _layersWindowsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _dataSourcesMenuItem;
		private System.Windows.Forms.Panel _mainPanel;
		private System.Windows.Forms.ToolStripMenuItem _playlistsWindowsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _playlistsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _videoInputsMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _enableVideoPlaybackMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _languageMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem _recentFilesMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem _videoDeviceMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
		private System.Windows.Forms.ToolStripMenuItem _keyboardShortcutsMenuItem;
		private TitlerProjectComponent titlerProjectComponent;
		private System.Windows.Forms.ToolStripMenuItem _timersWindowMenuItem;
		private System.Windows.Forms.ToolStripMenuItem englishToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem russianToolStripMenuItem;
	}
}
