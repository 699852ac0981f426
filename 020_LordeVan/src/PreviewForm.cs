/*
 * Hosts an ActiveX title preview control in a dockable window and keeps it in step with the
 * project. When the selected template or data rows change, it replays the preview titles, updates
 * the broadcast buttons and starts a 500 ms timer whose single tick grabs a quarter-size snapshot.
 * Broadcasting can be started and stopped from the toolbar or from the "TemplateBroadcast" action
 * group's shortcuts. _broadcastingTemplate tracks the one template on air, and every change raises
 * BroadcastingStateChange. SetPreviewParams must run first, because preview sizing and snapshots
 * read the screen size it stores. The form also offers live-input selection and a time and
 * progress display.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;

using SLTitlePreviewActiveXLib;
using SLTMPlaybackLib;
using SLTitleRunTimeInterfaces;

using WeifenLuo.WinFormsUI.Docking;
using LordeVan.Resources;
using SLTitleHelperLib;


namespace LordeVan
{
    /// <summary>
    /// Carries true when broadcasting has started and false when it has stopped.
    /// </summary>
    class BroadcastingEventArgs
    {
        public BroadcastingEventArgs(bool bStart)
        {
            IsStart = bStart;
        }

        public bool IsStart
        {
            get;
            private set;
        }
    }

    internal class PreviewForm : DockContent, IPreviewProvider
    {
        /// <summary>
        /// Pixels taken from the panel's width and height before the preview is fitted into it.
        /// </summary>
        private int _previewMargin = 5;

        /// <summary>
        /// Set by SetPreviewParams and used both for the fit ratio and for the snapshot dimensions.
        /// </summary>
        private Size _screenSize;

        /// <summary>
        /// The template currently started in Broadcast mode, or null when none is. The start button
        /// is enabled only while this is null.
        /// </summary>
        private TitlesTemplate _broadcastingTemplate;
        /// <summary>
        /// Replaced by each GetSnapShot call and null until the first one.
        /// </summary>
        private Bitmap _snapShot;

        private static PreviewForm thisForm;
        /// <summary>
        /// The input menu item clicked last. It is unchecked when another input is chosen or when
        /// its input becomes unavailable.
        /// </summary>
        private ToolStripMenuItem _lastInput;

        public delegate void BroadcastingHandle(object sender, BroadcastingEventArgs e);
        public event BroadcastingHandle BroadcastingStateChange;

        public PreviewForm()
        {
            InitializeComponent();

            thisForm = this;

            // Each Tag maps a menu item to a live video line, which the click handler and
            // UpdateLiveButtons read. These assignments overwrite the empty strings set in
            // InitializeComponent, so they must come after it.
            _input1MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live1;
            _input2MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live2;
            _input3MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live3;
            _input4MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live4;
            _input5MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live5;
            _input6MenuItem.Tag = SLTMVPVideoLineType.SLTMVPVideo_Live6;
        }

        private void PreviewForm_Load(object sender, EventArgs e)
        {
            // The same three handlers are removed again in PreviewForm_FormClosing.
            MainForm.Project.SelectedTemplateChanged += _project_SelectedTemplateChanged;
            MainForm.Project.DataSources.SelectedRowsChanged += DataSources_SelectedRowsChanged;
            MainForm.Project.ShortcutsModified += Project_ShortcutsModified;

            // Passing true attaches the Performed handlers here only once. Later shortcut changes
            // pass false and just refresh the tooltips.
            ShortcutsModified(true);
        }

        private void PreviewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            ActionsGroup group = MainForm.Project.ActionsGroups["TemplateBroadcast"];
            if (group != null)
            {
                group["StartTemplateBroadcast"].Performed -= _startBroadcastButton_Click;
                group["StopTemplateBroadcast"].Performed -= _stopBroadcastButton_Click;
            }

            MainForm.Project.SelectedTemplateChanged -= _project_SelectedTemplateChanged;
            MainForm.Project.DataSources.SelectedRowsChanged -= DataSources_SelectedRowsChanged;
            MainForm.Project.ShortcutsModified -= Project_ShortcutsModified;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Lets the broadcast shortcuts work while this form has focus. A key the group handles
            // returns true, so it is not processed any further.
            if (MainForm.Project.ActionsGroups["TemplateBroadcast"].PerformClick(new KeyEventArgs(keyData)))
            {
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void DataSources_SelectedRowsChanged(object sender, EventArgs e)
        {
            _startBroadcastButton.Enabled = ((MainForm.Project.SelectedTemplate != null) && (_broadcastingTemplate == null));

            // Passing false keeps the selected template's layer reset to just that template.
            ReplayTitles(false);

            if (_broadcastingTemplate != null)
            {
                // Stop runs first because it re-enables the start button. Start then puts the
                // currently selected template back on air.
                _stopBroadcastButton.PerformClick();
                _startBroadcastButton.PerformClick();
            }

            // The snapshot is taken once, 500 ms later, because the tick handler stops the timer.
            _timer.Start();
        }

        private void _project_SelectedTemplateChanged(object sender, EventArgs e)
        {
            _startBroadcastButton.Enabled = ((MainForm.Project.SelectedTemplate != null) && (_broadcastingTemplate == null));

            ReplayTitles(false);

            _timer.Start();
        }

        private void Project_ShortcutsModified(object sender, EventArgs e)
        {
            ShortcutsModified(false);
        }

        private void ShortcutsModified(bool bSetPerformed)
        {
            ActionsGroup group = MainForm.Project.ActionsGroups["TemplateBroadcast"];
            if (group != null)
            {
                // Reapplying the resources resets each tooltip to its stored text before the
                // shortcut is appended. Without this, repeated calls would keep appending.
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewForm));

                Action action = group["StartTemplateBroadcast"];

                if (bSetPerformed)
                {
                    action.Performed += _startBroadcastButton_Click;
                }

                resources.ApplyResources(_startBroadcastButton, "_startBroadcastButton");
                if (action.Keys != Keys.None)
                {
                    // With shortcut F5, for example, " (F5)" is appended.
                    _startBroadcastButton.ToolTipText += " (" + action.Keys.ToString() + ")";
                }

                action = group["StopTemplateBroadcast"];

                if (bSetPerformed)
                {
                    action.Performed += _stopBroadcastButton_Click;
                }

                resources.ApplyResources(_stopBroadcastButton, "_stopBroadcastButton");
                if (action.Keys != Keys.None)
                {
                    _stopBroadcastButton.ToolTipText += " (" + action.Keys.ToString() + ")";
                }
            }
        }

        public Bitmap SnapShot
        {
            get
            {
                return _snapShot;
            }
        }

        // -- buttons
        public void UpdateLiveButtons()
        {
            // Live buttons are enabled only when the project's player implements
            // ISLTMLive4VideoPlayer. Otherwise every item is disabled.
            if (MainForm.Project.VideoPlayer != null)
            {
                ISLTMLive4VideoPlayer live4 = MainForm.Project.VideoPlayer as ISLTMLive4VideoPlayer;
                if (live4 != null)
                {
                    _showLiveButton.Enabled = true;

                    foreach (ToolStripMenuItem item in _showLiveButton.DropDownItems)
                    {
                        item.Enabled = (live4.get_EnableLive((SLTMVPVideoLineType)item.Tag) != 0);
                        // In this branch, _lastInput stays set even when its item is unchecked.
                        if ((_lastInput != null) && (_lastInput == item) && !item.Enabled)
                        {
                            item.Checked = false;
                        }
                    }

                    return;
                }
            }

            _showLiveButton.Enabled = false;

            foreach (ToolStripMenuItem item in _showLiveButton.DropDownItems)
            {
                item.Enabled = false;
                // Here _lastInput is cleared only if its item was checked.
                if ((_lastInput != null) && (_lastInput == item))
                {
                    if (item.Checked)
                    {
                        item.Checked = false;
                        _lastInput = null;
                    }
                }
            }
        }

        private void onPreviewSizeChanged(object sender, EventArgs e)
        {
            UpdatePreviewSize();
        }


        private void UpdatePreviewSize()
        {
            Size newSize;

            // The preview keeps the screen's aspect ratio and fits the tighter side. With a
            // 805x545 panel, a margin of 5 and a 1920x1080 screen, wScale is 800/1920 ≈ 0.417 and
            // hScale is 540/1080 = 0.5, so the size is 800x450. Math.Max stops a panel smaller
            // than the margin from giving a negative scale.
            double wScale = (double)Math.Max(_previewTableLayoutPanel.Size.Width - _previewMargin, 0) / (double)_screenSize.Width;
            double hScale = (double)Math.Max(_previewTableLayoutPanel.Size.Height - _previewMargin, 0) / (double)_screenSize.Height;

            double scale = Math.Min(wScale, hScale);
            newSize = new Size((int)(_screenSize.Width * scale), (int)(_screenSize.Height * scale));
            _previewControl.Size = newSize;
        }

        private void _replayButton_Click(object sender, EventArgs e)
        {
            ReplayTitles(true);
        }

        /// <summary>
        /// Collects the pages running in Preview, stops every layer, starts the selected template
        /// and then restarts the collected pages. With false, the selected template's layer is
        /// skipped during collection, so that layer ends up running only the selected template.
        /// With true, every layer's running pages are collected. If any of them is on the selected
        /// template's layer, the template is not started separately.
        /// </summary>
        private void ReplayTitles(bool bStopTemplate)
        {
            bool bStopSelectedTemplate = true;
            List<TitlesPage> runningPages = new List<TitlesPage>();

            // Paste all "played" pages to the runningPages list and stop pages.
            foreach (TitlesLayer layer in MainForm.Project.TitlesLayers)
            {
                if (bStopTemplate || (MainForm.Project.SelectedTemplate == null) || (MainForm.Project.SelectedTemplate.TitlesLayer != layer))
                {
                    foreach (TitlesPage page in layer.Pages)
                    {
                        if (page.IsRunning(ViewMode.Preview))
                        {
                            runningPages.Add(page);
                            if (bStopTemplate && (MainForm.Project.SelectedTemplate != null) && (MainForm.Project.SelectedTemplate.TitlesLayer == layer))
                            {
                                bStopSelectedTemplate = false;
                            }
                        }
                    }
                }

                // Every layer is stopped, whether or not its pages were collected.
                layer.Stop(ViewMode.Preview);
            }

            // Start selected template if not stopped.
            if (bStopSelectedTemplate && (MainForm.Project.SelectedTemplate != null))
            {
                MainForm.Project.SelectedTemplate.Start(ViewMode.Preview);
            }

            // Restart "played" pages.
            foreach (TitlesPage runningPage in runningPages)
            {
                runningPage.Start(ViewMode.Preview);
            }
        }

        private void GetSnapShot()
        {
            ISLTitleServerPreview previewServer = _previewControl.GetTitleEngine() as ISLTitleServerPreview;

            // The snapshot is a quarter of the screen at 4 bytes per BGRA pixel: 1920x1080 gives
            // 480x270 and 518400 bytes.
            int width = _screenSize.Width / 4;
            int height = _screenSize.Height / 4;
            int size = width * height * 4;

            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb);

            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            BitmapData data = bitmap.LockBits(rect, ImageLockMode.WriteOnly, bitmap.PixelFormat);
            try
            {
                // The engine writes pixels straight into the locked bitmap memory. The finally
                // block unlocks it even if this call throws.
                previewServer.GetPreviewShot(width, height, CTitleShotDataType.TitleShotDataType_BGRA, size, data.Scan0);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            _snapShot = bitmap;
        }

        private void _snapShotButton_Click(object sender, EventArgs e)
        {
            GetSnapShot();
        }

        public void SetPreviewParams(int width, int height, double frameRate)
        {
            // The size is stored first because UpdatePreviewSize reads it.
            _screenSize = new Size(width, height);

            // Rendering is off while the target is re-initialised and turned back on only after
            // the control has been resized.
            _previewControl.SetState(AXState.AXState_NoRender);
            _previewControl.InitTarget(width, height, frameRate, AXFieldOrder.AXFieldOrder_None);
            _previewControl.SetBkColor(0, 0, 0, 0, 0, 0);
            // The cast truncates, so 29.97 becomes 29.
            _previewControl.SetRenderRate((ushort)frameRate);

            UpdatePreviewSize();

            _previewControl.SetState(AXState.AXState_RenderOn);
        }

        public object GetTitleEngine()
        {
            return _previewControl.GetTitleEngine();
        }

        #region StopTemplate
        private void _timer_Tick(object sender, EventArgs e)
        {
            _timer.Stop();
            GetSnapShot();
        }
        #endregion

        #region Input menues
        /// <summary>
        /// Shared by all six input items. Because CheckOnClick toggles the clicked item, unchecking
        /// the previous one leaves at most one checked. Clicking the same item again unchecks it
        /// but still calls ShowLive for its line.
        /// </summary>
        private void _input1MenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;

            if ((_lastInput != null) && (_lastInput != menuItem))
            {
                _lastInput.Checked = false;
            }

            _lastInput = menuItem;

            MainForm.Project.ShowLive((SLTMVPVideoLineType)menuItem.Tag);
        }

        /// <summary>
        /// Shared by all six items: a checked item shows the check mark image, and an unchecked one
        /// shows none.
        /// </summary>
        private void _input1MenuItem_CheckedChanged(object sender, EventArgs e)
        {
            (sender as ToolStripMenuItem).Image = (((sender as ToolStripMenuItem).Checked == true) ? Properties.Resources.CheckMark : null);
        }
        #endregion

        #region Broadcasting
        private void _startBroadcastButton_Click(object sender, EventArgs e)
        {
            // Only one template is on air at a time: any current one is stopped before the
            // selected one starts. If nothing is selected, the template on air keeps playing and
            // the buttons keep their state.
            if (MainForm.Project.SelectedTemplate == null)
            {
                return;
            }

            if (_broadcastingTemplate != null)
            {
                _broadcastingTemplate.Stop(ViewMode.Broadcast);
                _broadcastingTemplate = null;
            }

            _broadcastingTemplate = MainForm.Project.SelectedTemplate;

            if (_broadcastingTemplate != null)
            {
                _broadcastingTemplate.Start(ViewMode.Broadcast);

                // The event gets the original sender, either the button or the shortcut action.
                if (BroadcastingStateChange != null)
                {
                    BroadcastingStateChange(sender, new BroadcastingEventArgs(true));
                }

                _startBroadcastButton.Enabled = false;
                _stopBroadcastButton.Enabled = true;
            }
        }

        private void _stopBroadcastButton_Click(object sender, EventArgs e)
        {
            // Has no effect when nothing is on air.
            if (_broadcastingTemplate != null)
            {
                _broadcastingTemplate.Stop(ViewMode.Broadcast);

                if (BroadcastingStateChange != null)
                {
                    BroadcastingStateChange(sender, new BroadcastingEventArgs(false));
                }

                _broadcastingTemplate = null;

                _startBroadcastButton.Enabled = true;
                _stopBroadcastButton.Enabled = false;
            }
        }
        #endregion

        #region IPreviewProvider Members
        /// <summary>
        /// Shows the item name and resets the time label to all zeros and the progress bar to 0.
        /// </summary>
        internal void SetText(string text)
        {
            playingItemTextBox.Text = text;

            timerLabel.Text = String.Format(Strings.RestTime, 0, 0, 0, 0, 0, 0);
            progressBar1.Value = 0;
        }

        private double _videoDuration;

        /// <summary>
        /// Stores the duration for SetStepTime. The first time in the label is fixed at zero, so 90
        /// seconds shows zeros followed by 0, 1, 30, with the bar at 0. A negative duration fills
        /// the bar.
        /// </summary>
        internal void SetTime(double videoDuration)
        {
            _videoDuration = videoDuration;

            double restDuration = 0.0;

            TimeSpan restTimeSpan = TimeSpan.FromSeconds(restDuration);
            TimeSpan videoTimeSpan = TimeSpan.FromSeconds(videoDuration);

            int min = progressBar1.Minimum;
            int max = progressBar1.Maximum;

            int value = 0;
            if (videoDuration < 0.0)
            {
                value = max;
            }
            else
            {
                value = Math.Max(min, Math.Min(max, (int)((restDuration) / videoDuration * max)));
            }

            string time = String.Format(Strings.RestTime,
                restTimeSpan.Hours, restTimeSpan.Minutes, restTimeSpan.Seconds,
                videoTimeSpan.Hours, videoTimeSpan.Minutes, videoTimeSpan.Seconds);

            timerLabel.Text = time;

            progressBar1.Value = value;

            Trace.WriteLine(String.Format("SetTime({0} == {1})", videoDuration, time));
        }

        internal void SetStepTime(double restDuration)
        {
            // The argument is the remaining time. With a 120 s duration and 30 s remaining,
            // elapsed is 90, so the bar shows (90/120)*1000 = 750, clamped to the bar's range.
            double elapsedDuration = _videoDuration - restDuration;

            TimeSpan restTimeSpan = TimeSpan.FromSeconds(elapsedDuration);
            TimeSpan videoTimeSpan = TimeSpan.FromSeconds(_videoDuration);

            int min = progressBar1.Minimum;
            int max = progressBar1.Maximum;

            int value = 0;
            // A stored duration of zero or less fills the bar instead of dividing.
            if (_videoDuration <= 0.0)
            {
                value = max;
            }
            else
            {
                value = Math.Max(min, Math.Min(max, (int)((elapsedDuration) / _videoDuration * max)));
            }

            string time = String.Format(Strings.RestTime,
                restTimeSpan.Hours, restTimeSpan.Minutes, restTimeSpan.Seconds,
                videoTimeSpan.Hours, videoTimeSpan.Minutes, videoTimeSpan.Seconds);

            timerLabel.Text = time;
            progressBar1.Value = value;

            Trace.WriteLine(String.Format("SetStepTime({0} == {1})", restDuration, time));
        }
        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewForm));
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._replayButton = new System.Windows.Forms.ToolStripButton();
            this._snapShotButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._startBroadcastButton = new System.Windows.Forms.ToolStripButton();
            this._stopBroadcastButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._showLiveButton = new System.Windows.Forms.ToolStripSplitButton();
            this._input1MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input2MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input3MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input4MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input5MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._input6MenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._previewTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._previewControl = new AxSLTitlePreviewActiveXLib.AxSLTitlePreviewAX();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.playingItemTextBox = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timerLabel = new System.Windows.Forms.Label();
            this._timer = new System.Windows.Forms.Timer(this.components);
            this._toolStrip.SuspendLayout();
            this._previewTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._previewControl)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStrip
            // 
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._startBroadcastButton,
            this._stopBroadcastButton,
            this.toolStripSeparator2,
            this._showLiveButton,
            this._snapShotButton,
            this.toolStripSeparator1,
            this._replayButton});
            this._toolStrip.Name = "_toolStrip";
            // 
            // _replayButton
            // 
            resources.ApplyResources(this._replayButton, "_replayButton");
            this._replayButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._replayButton.Image = Properties.Resources.start_preview;
            this._replayButton.Name = "_replayButton";
            this._replayButton.Click += new System.EventHandler(this._replayButton_Click);
            // 
            // _snapShotButton
            // 
            resources.ApplyResources(this._snapShotButton, "_snapShotButton");
            this._snapShotButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._snapShotButton.Image = Properties.Resources.snapshot_32;
            this._snapShotButton.Name = "_snapShotButton";
            this._snapShotButton.Click += new System.EventHandler(this._snapShotButton_Click);
            // 
            // toolStripSeparator1
            // 
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // _startBroadcastButton
            // 
            resources.ApplyResources(this._startBroadcastButton, "_startBroadcastButton");
            this._startBroadcastButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._startBroadcastButton.Image = Properties.Resources.start_broadcast;
            this._startBroadcastButton.Name = "_startBroadcastButton";
            this._startBroadcastButton.Click += new System.EventHandler(this._startBroadcastButton_Click);
            // 
            // _stopBroadcastButton
            // 
            resources.ApplyResources(this._stopBroadcastButton, "_stopBroadcastButton");
            this._stopBroadcastButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._stopBroadcastButton.Image = Properties.Resources.stop_broadcast;
            this._stopBroadcastButton.Name = "_stopBroadcastButton";
            this._stopBroadcastButton.Click += new System.EventHandler(this._stopBroadcastButton_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // _showLiveButton
            // 
            resources.ApplyResources(this._showLiveButton, "_showLiveButton");
            this._showLiveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._showLiveButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._input1MenuItem,
            this._input2MenuItem,
            this._input3MenuItem,
            this._input4MenuItem,
            this._input5MenuItem,
            this._input6MenuItem});
            this._showLiveButton.Image = Properties.Resources.show_live_32;
            this._showLiveButton.Name = "_showLiveButton";
            // 
            // _input1MenuItem
            // 
            resources.ApplyResources(this._input1MenuItem, "_input1MenuItem");
            this._input1MenuItem.CheckOnClick = true;
            this._input1MenuItem.Name = "_input1MenuItem";
            this._input1MenuItem.Tag = "";
            this._input1MenuItem.CheckedChanged += new System.EventHandler(this._input1MenuItem_CheckedChanged);
            this._input1MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input2MenuItem
            // 
            resources.ApplyResources(this._input2MenuItem, "_input2MenuItem");
            this._input2MenuItem.CheckOnClick = true;
            this._input2MenuItem.Name = "_input2MenuItem";
            this._input2MenuItem.Tag = "";
            this._input2MenuItem.CheckedChanged += new System.EventHandler(this._input1MenuItem_CheckedChanged);
            this._input2MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input3MenuItem
            // 
            resources.ApplyResources(this._input3MenuItem, "_input3MenuItem");
            this._input3MenuItem.CheckOnClick = true;
            this._input3MenuItem.Name = "_input3MenuItem";
            this._input3MenuItem.Tag = "";
            this._input3MenuItem.CheckedChanged += new System.EventHandler(this._input1MenuItem_CheckedChanged);
            this._input3MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input4MenuItem
            // 
            resources.ApplyResources(this._input4MenuItem, "_input4MenuItem");
            this._input4MenuItem.CheckOnClick = true;
            this._input4MenuItem.Name = "_input4MenuItem";
            this._input4MenuItem.Tag = "";
            this._input4MenuItem.CheckedChanged += new System.EventHandler(this._input1MenuItem_CheckedChanged);
            this._input4MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input5MenuItem
            // 
            resources.ApplyResources(this._input5MenuItem, "_input5MenuItem");
            this._input5MenuItem.CheckOnClick = true;
            this._input5MenuItem.Name = "_input5MenuItem";
            this._input5MenuItem.Tag = "";
            this._input5MenuItem.CheckedChanged += new System.EventHandler(this._input1MenuItem_CheckedChanged);
            this._input5MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _input6MenuItem
            // 
            resources.ApplyResources(this._input6MenuItem, "_input6MenuItem");
            this._input6MenuItem.CheckOnClick = true;
            this._input6MenuItem.Name = "_input6MenuItem";
            this._input6MenuItem.Tag = "";
            this._input6MenuItem.CheckedChanged += new System.EventHandler(this._input1MenuItem_CheckedChanged);
            this._input6MenuItem.Click += new System.EventHandler(this._input1MenuItem_Click);
            // 
            // _previewTableLayoutPanel
            // 
            resources.ApplyResources(this._previewTableLayoutPanel, "_previewTableLayoutPanel");
            this._previewTableLayoutPanel.Controls.Add(this._previewControl, 0, 0);
            this._previewTableLayoutPanel.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this._previewTableLayoutPanel.Name = "_previewTableLayoutPanel";
            this._previewTableLayoutPanel.SizeChanged += new System.EventHandler(this.onPreviewSizeChanged);
            // 
            // _previewControl
            // 
            resources.ApplyResources(this._previewControl, "_previewControl");
            this._previewControl.Name = "_previewControl";
            this._previewControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("_previewControl.OcxState")));
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.playingItemTextBox, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.progressBar1, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.timerLabel, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // playingItemTextBox
            // 
            resources.ApplyResources(this.playingItemTextBox, "playingItemTextBox");
            this.playingItemTextBox.Name = "playingItemTextBox";
            // 
            // progressBar1
            // 
            resources.ApplyResources(this.progressBar1, "progressBar1");
            this.progressBar1.Maximum = 1000;
            this.progressBar1.Name = "progressBar1";
            // 
            // timerLabel
            // 
            resources.ApplyResources(this.timerLabel, "timerLabel");
            this.timerLabel.Name = "timerLabel";
            // 
            // _timer
            // 
            this._timer.Interval = 500;
            this._timer.Tick += new System.EventHandler(this._timer_Tick);
            // 
            // PreviewForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._previewTableLayoutPanel);
            this.Controls.Add(this._toolStrip);
            this.HideOnClose = true;
            this.Name = "PreviewForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PreviewForm_FormClosing);
            this.Load += new System.EventHandler(this.PreviewForm_Load);
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this._previewTableLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._previewControl)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip _toolStrip;
        private System.Windows.Forms.ToolStripButton _replayButton;
        private System.Windows.Forms.TableLayoutPanel _previewTableLayoutPanel;
        /// <summary>
        /// The ActiveX preview surface whose title engine drives rendering and snapshots.
        /// </summary>
        private AxSLTitlePreviewActiveXLib.AxSLTitlePreviewAX _previewControl;
        private System.Windows.Forms.ToolStripButton _snapShotButton;
        private System.Windows.Forms.Timer _timer;
        private System.Windows.Forms.ToolStripSplitButton _showLiveButton;
        private System.Windows.Forms.ToolStripMenuItem _input1MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input6MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input2MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input3MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input4MenuItem;
        private System.Windows.Forms.ToolStripMenuItem _input5MenuItem;
        private System.Windows.Forms.ToolStripButton _startBroadcastButton;
        private System.Windows.Forms.ToolStripButton _stopBroadcastButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox playingItemTextBox;
        /// <summary>
        /// Maximum is 1000, so SetTime and SetStepTime scale progress to 0–1000.
        /// </summary>
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label timerLabel;
    }
}
