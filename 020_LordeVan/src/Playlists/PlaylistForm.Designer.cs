namespace LordeVan.Playlists
{
    partial class PlaylistForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaylistForm));
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._playButton = new System.Windows.Forms.ToolStripButton();
            this._showFirstFrameButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._addFileButton = new System.Windows.Forms.ToolStripButton();
            this._addLiveSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this._input1MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input2MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input3MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input4MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input5MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input6MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._removeButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._moveUpButton = new System.Windows.Forms.ToolStripButton();
            this._moveDownButton = new System.Windows.Forms.ToolStripButton();
            this._playlistListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this.openVideoFileDialog = new System.Windows.Forms.OpenFileDialog();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStrip
            // 
            this._toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._playButton,
            this._showFirstFrameButton,
            this.toolStripSeparator1,
            this._addFileButton,
            this._addLiveSplitButton,
            this._removeButton,
            this.toolStripSeparator2,
            this._moveUpButton,
            this._moveDownButton});
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.Name = "_toolStrip";
            // 
            // _playButton
            // 
            this._playButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._playButton, "_playButton");
            this._playButton.Image = global::LordeVan.Properties.Resources.play_32;
            this._playButton.Name = "_playButton";
            this._playButton.Click += new System.EventHandler(this._playButton_Click);
            // 
            // _showFirstFrameButton
            // 
            this._showFirstFrameButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._showFirstFrameButton, "_showFirstFrameButton");
            this._showFirstFrameButton.Image = global::LordeVan.Properties.Resources.snapshot_32;
            this._showFirstFrameButton.Name = "_showFirstFrameButton";
            this._showFirstFrameButton.Click += new System.EventHandler(this._showFirstFrameButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _addFileButton
            // 
            this._addFileButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._addFileButton.Image = global::LordeVan.Properties.Resources.add_video_32;
            resources.ApplyResources(this._addFileButton, "_addFileButton");
            this._addFileButton.Name = "_addFileButton";
            this._addFileButton.Click += new System.EventHandler(this._addFileButton_Click);
            // 
            // _addLiveSplitButton
            // 
            this._addLiveSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._addLiveSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._input1MenuItem,
            this._input2MenuItem,
            this._input3MenuItem,
            this._input4MenuItem,
            this._input5MenuItem,
            this._input6MenuItem});
            this._addLiveSplitButton.Image = global::LordeVan.Properties.Resources.add_live_32;
            resources.ApplyResources(this._addLiveSplitButton, "_addLiveSplitButton");
            this._addLiveSplitButton.Name = "_addLiveSplitButton";
            // 
            // _input1MenuItem
            // 
            resources.ApplyResources(this._input1MenuItem, "_input1MenuItem");
            this._input1MenuItem.Name = "_input1MenuItem";
            this._input1MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input2MenuItem
            // 
            resources.ApplyResources(this._input2MenuItem, "_input2MenuItem");
            this._input2MenuItem.Name = "_input2MenuItem";
            this._input2MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input3MenuItem
            // 
            resources.ApplyResources(this._input3MenuItem, "_input3MenuItem");
            this._input3MenuItem.Name = "_input3MenuItem";
            this._input3MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input4MenuItem
            // 
            resources.ApplyResources(this._input4MenuItem, "_input4MenuItem");
            this._input4MenuItem.Name = "_input4MenuItem";
            this._input4MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input5MenuItem
            // 
            resources.ApplyResources(this._input5MenuItem, "_input5MenuItem");
            this._input5MenuItem.Name = "_input5MenuItem";
            this._input5MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input6MenuItem
            // 
            resources.ApplyResources(this._input6MenuItem, "_input6MenuItem");
            this._input6MenuItem.Name = "_input6MenuItem";
            this._input6MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _removeButton
            // 
            this._removeButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._removeButton, "_removeButton");
            this._removeButton.Image = global::LordeVan.Properties.Resources.minus;
            this._removeButton.Name = "_removeButton";
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // _moveUpButton
            // 
            this._moveUpButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._moveUpButton, "_moveUpButton");
            this._moveUpButton.Image = global::LordeVan.Properties.Resources.arrow_up;
            this._moveUpButton.Name = "_moveUpButton";
            this._moveUpButton.Click += new System.EventHandler(this._moveUpButton_Click);
            // 
            // _moveDownButton
            // 
            this._moveDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._moveDownButton, "_moveDownButton");
            this._moveDownButton.Image = global::LordeVan.Properties.Resources.arrow_down;
            this._moveDownButton.Name = "_moveDownButton";
            this._moveDownButton.Click += new System.EventHandler(this._moveDownButton_Click);
            // 
            // _playlistListView
            // 
            this._playlistListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            resources.ApplyResources(this._playlistListView, "_playlistListView");
            this._playlistListView.FullRowSelect = true;
            this._playlistListView.HideSelection = false;
            this._playlistListView.Name = "_playlistListView";
            this._playlistListView.StateImageList = this._imageList;
            this._playlistListView.UseCompatibleStateImageBehavior = false;
            this._playlistListView.View = System.Windows.Forms.View.Details;
            this._playlistListView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this._playlistListView_ColumnWidthChanged);
            this._playlistListView.ItemActivate += new System.EventHandler(this._playlistListView_ItemActivate);
            this._playlistListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this._playlistListView_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // _imageList
            // 
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            this._imageList.Images.SetKeyName(0, "none.png");
            this._imageList.Images.SetKeyName(1, "play_status.png");
            this._imageList.Images.SetKeyName(2, "error.png");
            this._imageList.Images.SetKeyName(3, "first_frame_shown.png");
            // 
            // openVideoFileDialog
            // 
            resources.ApplyResources(this.openVideoFileDialog, "openVideoFileDialog");
            this.openVideoFileDialog.Multiselect = true;
            // 
            // PlaylistForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._playlistListView);
            this.Controls.Add(this._toolStrip);
            this.HideOnClose = true;
            this.Name = "PlaylistForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlaylistForm_FormClosing);
            this.Load += new System.EventHandler(this.PlaylistForm_Load);
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip _toolStrip;
        private System.Windows.Forms.ListView _playlistListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _removeButton;
        private System.Windows.Forms.ToolStripButton _playButton;
        private System.Windows.Forms.ToolStripButton _addFileButton;
        private System.Windows.Forms.ImageList _imageList;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton _moveUpButton;
        private System.Windows.Forms.ToolStripButton _moveDownButton;
        private System.Windows.Forms.ToolStripSplitButton _addLiveSplitButton;
        private System.Windows.Forms.ToolStripMenuItem _input1MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input2MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input3MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input4MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input5MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input6MenuItem;
        private System.Windows.Forms.ToolStripButton _showFirstFrameButton;
        private System.Windows.Forms.OpenFileDialog openVideoFileDialog;
    }
}
