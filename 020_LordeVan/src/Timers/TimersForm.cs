/*
 * Hosts the dockable timer list: a checkbox ListView of the project's SLTimer objects beside a
 * PropertyGrid that edits the selected one through a ViewTimer wrapper. Checking an item sets the
 * timer Active and keeps nAvailableTimers in step. Play starts the titles of active timers and
 * runs a BackgroundWorker whose loop advances every started timer by 40 ms per tick. The loop
 * reports progress every 25 ticks, and the UI thread then refreshes the Started and Current
 * columns. Pause only requests cancellation, and RunWorkerCompleted stops the timers and restores
 * the buttons. Titles are driven in Preview mode, and also in Broadcast mode while the preview
 * form reports broadcasting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.Threading;

namespace LordeVan.Timers
{
	/// <summary>
	/// Dockable window that lists and runs the project timers.
	/// </summary>
	internal class TimersForm : DockContent
	{
        /// <summary>
        /// Count of checked (Active) timers. It rises and falls in ItemCheck, falls when an active
        /// timer is removed, and is reset to zero in Load. Play is offered only while it is above
        /// zero.
        /// </summary>
        Int32 nAvailableTimers = 0;
        /// <summary>
        /// True only while RefreshTimers rebuilds the list. ItemCheck then neither marks the
        /// project modified nor copies the check to slaves.
        /// </summary>
        bool _refresh = false;
        /// <summary>
        /// The most recently constructed form. The static IsRunning reads its worker.
        /// </summary>
        private static TimersForm _This = null;
        /// <summary>
        /// Copied from the preview form's broadcasting event. While it is true, every title call is
        /// repeated for ViewMode.Broadcast. The background loop also reads it on its own thread.
        /// </summary>
        bool bBroadcastRunning = false;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip _mainToolStrip;
        private System.Windows.Forms.ImageList _largeImageList;
        private System.Windows.Forms.ToolStripButton _removeToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ListView _timersListView;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid _timersPropertyGrid;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ToolStripButton _playToolStripButton;
        private System.Windows.Forms.ToolStripButton _pauseToolStripButton;
        private System.Windows.Forms.ToolStripButton _addToolStripButton;
        private BackgroundWorker _backgroundWorker;

		public TimersForm()
		{
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must be set before IsRunning is read, or that property dereferences null.
			_This = this;
		}

		private void TimersForm_Load( object sender, System.EventArgs e )
		{
            // Broadcast state changes arrive through this handler. It is detached again in
            // FormClosing.
            MainForm.PreviewForm.BroadcastingStateChange += new PreviewForm.BroadcastingHandle(PreviewForm_BroadcastingStateChange);

            _backgroundWorker.DoWork += new DoWorkEventHandler(_backgroundWorker_DoWork);
            _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_backgroundWorker_RunWorkerCompleted);
            _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(_backgroundWorker_ProgressChanged);

            nAvailableTimers = 0;
            _addToolStripButton.Enabled = true;
            // At load, Remove depends on the current selection, and Play stays off until a timer
            // is checked.
            _removeToolStripButton.Enabled = _timersListView.SelectedItems.Count > 0;
            _playToolStripButton.Enabled = nAvailableTimers > 0;
            _pauseToolStripButton.Enabled = false;
        }

        private void TimersForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // CancelAsync only raises the flag that the loop in Playlists polls. The loop can
            // still finish one more tick after this.
            if (_backgroundWorker.IsBusy)
                _backgroundWorker.CancelAsync();

            // A new delegate instance removes the earlier one because delegates compare equal when
            // their target and method match.
            MainForm.PreviewForm.BroadcastingStateChange -= new PreviewForm.BroadcastingHandle(PreviewForm_BroadcastingStateChange);

            _backgroundWorker.DoWork -= new DoWorkEventHandler(_backgroundWorker_DoWork);
            _backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(_backgroundWorker_RunWorkerCompleted);
            _backgroundWorker.ProgressChanged -= new ProgressChangedEventHandler(_backgroundWorker_ProgressChanged);
        }

        private void PreviewForm_BroadcastingStateChange(object sender, BroadcastingEventArgs e)
        {
            bBroadcastRunning = e.IsStart;
        }

        public static bool IsRunning
        {
            get
            {
                // True from RunWorkerAsync until RunWorkerCompleted has run.
                return _This._backgroundWorker.IsBusy;
            }
        }

        /// <summary>
        /// Raised on the UI thread by ReportProgress, so it may touch the list. Column 2 shows
        /// Started and column 3 shows Current.
        /// </summary>
        private void _backgroundWorker_ProgressChanged( object sender, ProgressChangedEventArgs e )
        {
            _timersListView.BeginUpdate();
            foreach (ListViewItem item in _timersListView.Items)
            {
                SLTimer timer = item.Tag as SLTimer;

                item.SubItems[2].Text = timer.Started.ToString();
                // Each part is padded to at least two digits, so 1 h 2 min 3 s 45 ms shows as
                // "01:02:03.45", and 450 ms gives ".450".
                item.SubItems[3].Text = String.Format("{0:D2}:{1:D2}:{2:D2}.{3:D2}", new object[] { timer.Current.Hours, timer.Current.Minutes, timer.Current.Seconds, timer.Current.Milliseconds } );
            }
            _timersListView.EndUpdate();
        }

        /// <summary>
        /// Runs once the loop has ended, after Pause or close. Every active timer is stopped so
        /// that its title shows its final state, and Add, Remove and Play are offered again.
        /// </summary>
        private void _backgroundWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {
            _timersListView.BeginUpdate();
            foreach (ListViewItem item in _timersListView.Items)
            {
                SLTimer timer = item.Tag as SLTimer;

                if (timer.Active)
                {
                    StopTimer(item);
                }
            }
            _timersListView.EndUpdate();

            _addToolStripButton.Enabled = true;
            _removeToolStripButton.Enabled = _timersListView.SelectedItems.Count > 0;
            _playToolStripButton.Enabled = nAvailableTimers > 0;
        }

        /// <summary>
        /// Runs on a worker thread. Setting e.Cancel after a requested cancel makes
        /// RunWorkerCompleted report Cancelled.
        /// </summary>
        private void _backgroundWorker_DoWork( object sender, DoWorkEventArgs e )
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            e.Result = Playlists( worker, e );

            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }

        }


        /// <summary>
        /// Ticks until cancellation is requested. Each tick sleeps 40 ms and then passes a fixed 40
        /// ms step to every started timer. The real tick is 40 ms plus the loop's own run time.
        /// Always returns TimeSpan.Zero.
        /// </summary>
        TimeSpan Playlists(BackgroundWorker worker, DoWorkEventArgs e)
        {
            // time between timer steps
            int nMilisec = 40;
            TimeSpan tm = new TimeSpan( 0, 0, 0, 0, nMilisec );
            int shift = 0;

            while (!worker.CancellationPending)
            {

                System.Threading.Thread.Sleep(nMilisec);

                // Timers that are not Started are skipped, so unchecked and stopped timers keep
                // their Current value.
                if (MainForm.Project._Timers.Count != 0)
                {
                    foreach (SLTimer timer in MainForm.Project._Timers)
                    {
                        if (timer.Started)
                        {
                            timer.NextStepOrStop(tm, bBroadcastRunning);
                        }
                    }
                }

                // Progress is reported once every 25 ticks, which is 25 × 40 ms = 1000 ms of timer
                // time. The list therefore refreshes about once per second.
                if (++shift >= 25)
                {
                    shift = 0;

                    worker.ReportProgress(0);
                }
            }
            // One last report after the loop ends, so the list shows the values reached at the
            // moment of cancellation.
            worker.ReportProgress( 0 );
            return TimeSpan.Zero;
        }

        //----------- view

        private void _addToolStripButton_Click( object sender, EventArgs e )
        {
            SLTimer timer = new SLTimer();
            timer.Name = "TimerXX";

            // With exactly one item selected and that timer having Master 0, the new timer becomes
            // its slave. Its name is the index AddSlave returns, padded to two digits, so 3 gives
            // "03". In every other case the next free "TimerNN" name is used.
            if (_timersListView.SelectedItems.Count == 1)
            {
                SLTimer xx = _timersListView.SelectedItems[0].Tag as SLTimer;
                if (xx.Master == 0)
                {
                    timer.Parent = xx;
                    int i = xx.AddSlave( timer );
                    timer.Name = i.ToString( "D2" );
                }
                else
                    timer.Name = newName();
            }
            else
                timer.Name = newName();

            // Column order is name, Master, Started, Current. Other handlers write columns 2 and 3
            // by index, so this order must be kept.
            timer.Item = _timersListView.Items.Add( new ListViewItem( new string[] { timer.FullName, timer.Master.ToString(), timer.Started.ToString(), SLTimer.Format(timer.Current) } ) );
            // The item just added is the last one. Its Tag links back to the timer for every
            // handler.
            _timersListView.Items[_timersListView.Items.Count - 1].Tag = timer;

            MainForm.Project._Timers.Add( timer );
            MainForm.Project.SetProjectModified();

        }


        /// <summary>
        /// Probes Timer01 through Timer99 with a throwaway timer and returns the first name not
        /// found by _Timers.Contains, using whatever equality SLTimer defines. Once all 99 are
        /// taken it returns "Invalid Index".
        /// </summary>
        private string newName()
        {
            SLTimer timer = new SLTimer();

            for (int i = 1; i < 100; ++i)
            {
                timer.Name = "Timer" + i.ToString("D2");
                if (!MainForm.Project._Timers.Contains(timer))
                    return timer.Name;
            }
            return "Invalid Index";
        }
        /// <summary>
        /// Rebuilds the list from the project's timers in their stored order, linking each item to
        /// its timer both ways.
        /// </summary>
        public void RefreshTimers()
        {
            _timersListView.Items.Clear();
            _timersListView.BeginUpdate();
            // Setting Checked below raises ItemCheck for each checked item. The flag keeps those
            // calls from marking the project modified or cascading to slaves, but they still raise
            // nAvailableTimers.
            _refresh = true;
            foreach (SLTimer timer in MainForm.Project._Timers)
            {
                timer.Item = _timersListView.Items.Add( new ListViewItem( new string[] { timer.FullName, timer.Master.ToString(), timer.Started.ToString(), SLTimer.Format(timer.Current) } ) );
                _timersListView.Items[_timersListView.Items.Count - 1].Tag = timer;

                timer.Item.Checked = timer.Active;
            }
            _refresh = false;
            _timersListView.EndUpdate();


        }


        private void _playToolStripButton_Click( object sender, EventArgs e )
        {
            // The grid stays locked while timers run. Pause unlocks it again.
            _timersPropertyGrid.Enabled = false;
            _timersListView.BeginUpdate();
            foreach (ListViewItem item in _timersListView.Items)
            {
                SLTimer timer = item.Tag as SLTimer;
                // Checked timers are started. For unchecked ones, the title is aborted in Preview,
                // and in Broadcast when broadcasting, so it is not left on screen.
                if (timer.Active)
                {
                    StartTimer(item);
                }
                else
                {
                    TitleElement title = MainForm.Project.GetTitleElement(timer);
                    if (title != null)
                    {
                        title.Abort( ViewMode.Preview );
                        if (bBroadcastRunning)
                            title.Abort( ViewMode.Broadcast );
                    }
                }
             }

            _timersListView.EndUpdate();

            // The worker starts only when at least one timer is checked. Add, Remove and Play are
            // switched off first, and Pause is switched on.
            if (nAvailableTimers != 0)
            {
                _addToolStripButton.Enabled = false;
                _removeToolStripButton.Enabled = false;
                _playToolStripButton.Enabled = false;
                _pauseToolStripButton.Enabled = true;

                _backgroundWorker.RunWorkerAsync(0);
            }
        }

        private void _pauseToolStripButton_Click( object sender, EventArgs e )
        {
            // Only requests cancellation. Timers are actually stopped, and Add, Remove and Play
            // offered again, in RunWorkerCompleted once the loop exits.
            _backgroundWorker.CancelAsync();

            // Right after CancelAsync the worker is normally still busy, so these lines leave Add,
            // Remove and Play off. RunWorkerCompleted turns them back on once the loop exits.
            _addToolStripButton.Enabled = !_backgroundWorker.IsBusy;
            _removeToolStripButton.Enabled = _timersListView.SelectedItems.Count > 0 && !_backgroundWorker.IsBusy;
            _playToolStripButton.Enabled = nAvailableTimers > 0 && !_backgroundWorker.IsBusy;
            _pauseToolStripButton.Enabled = false;
            _timersPropertyGrid.Enabled = true;
        }


        private void _removeToolStripButton_Click( object sender, EventArgs e )
        {

            _timersListView.BeginUpdate();
            foreach (ListViewItem item in _timersListView.SelectedItems)
            {
                SLTimer timer = item.Tag as SLTimer;

                if (timer == _timersPropertyGrid.SelectedObject)
                {
                    _timersPropertyGrid.SelectedObject = null;
                }

                // A master detaches all its slaves through RemoveSlaves. A slave is removed from
                // its parent's list.
                if (timer.Master == 0)
                    timer.RemoveSlaves();
                else
                    timer.Parent.RemoveSlave(timer);


                // Keeps nAvailableTimers equal to the number of checked timers still in the list.
                if (timer.Active)
                    nAvailableTimers--;

                // The Tag is cleared before the item leaves the list, and the timer is then
                // removed from the project too.
                item.Tag = null;
                _timersListView.Items.Remove( item );

                MainForm.Project._Timers.Remove( timer );
                MainForm.Project.SetProjectModified();
            }
            _timersListView.EndUpdate();

            _addToolStripButton.Enabled = true;
            _removeToolStripButton.Enabled = _timersListView.SelectedItems.Count > 0;
            _playToolStripButton.Enabled = nAvailableTimers > 0;
            _pauseToolStripButton.Enabled = false;

        }

        private void _timersListView_SelectedIndexChanged( object sender, EventArgs e )
        {

            // The grid is cleared first. It is refilled only when exactly one item is selected, so
            // a multiple selection leaves it empty.
            _timersPropertyGrid.SelectedObject = null;

            _removeToolStripButton.Enabled = _timersListView.SelectedItems.Count > 0 && !_backgroundWorker.IsBusy;
            _playToolStripButton.Enabled = nAvailableTimers > 0 && !_backgroundWorker.IsBusy;
            // Pause is offered exactly while the worker is busy.
            _pauseToolStripButton.Enabled = _backgroundWorker.IsBusy;

            if (_timersListView.SelectedItems.Count == 1)
            {
                // A new ViewTimer wrapper is made on each selection. Grid edits pass straight
                // through it to the SLTimer in the item's Tag.
                _timersPropertyGrid.SelectedObject = new ViewTimer(_timersListView.SelectedItems[0].Tag as SLTimer);
            }
        }

        private void _timersListView_ItemCheck( object sender, ItemCheckEventArgs e )
        {
            // Holding Shift or Ctrl restores the current value, so the check change is dropped.
            if (ModifierKeys != Keys.None && (ModifierKeys & (Keys.Shift | Keys.Control)) != 0)           // стоп
            {
                e.NewValue = e.CurrentValue;
                return;
            }
            ListViewItem item = _timersListView.Items[e.Index];

            SLTimer timer = item.Tag as SLTimer;

            // ItemCheck fires before the box changes, so NewValue is the state that is about to
            // apply.
            bool nwChecked = (e.NewValue == CheckState.Checked);

            timer.Active = nwChecked;
            if (!_refresh)
                MainForm.Project.SetProjectModified();

            // While the worker is busy, checking starts the timer at once and unchecking stops it.
            // Otherwise only the count changes.
            if (nwChecked)
            {
                nAvailableTimers++;
                if (_backgroundWorker.IsBusy)         // если фоновый процесс запущен, то, запускаем таймер
                {
                    StartTimer(item);
                }
            }
            else
            {
                nAvailableTimers--;

                if (_backgroundWorker.IsBusy)
                {
                    StopTimer(item);
                }
            }

            // Checking or unchecking a master copies the state to each of its slaves. Setting
            // Checked raises this handler again for each slave, and that call does the slave's own
            // counting. During a refresh no cascade happens, because each item is set from its own
            // Active value.
            if (timer.Master == 0 && !_refresh )            // мастер
            {
                foreach (SLTimer slave in timer.Slaves)
                {
                    slave.Item.Checked = nwChecked;
                    // Item holds the ListViewItem that Items.Add returned in the add and refresh
                    // paths.
                    ListViewItem timerItem = slave.Item as ListViewItem;

                    if (nwChecked)
                    {
                        if (_backgroundWorker.IsBusy)         // если фоновый процесс запущен, то, запускаем таймер
                        {
                            StartTimer(timerItem);
                        }
                    }
                    else
                    {
                        if (_backgroundWorker.IsBusy)
                        {
                            StopTimer(timerItem);
                        }
                    }
                }
            }

            // Play is offered only when some timer is checked and no run is active or pending.
            _playToolStripButton.Enabled = nAvailableTimers > 0 && !_pauseToolStripButton.Enabled && !_backgroundWorker.IsBusy;

            // Started is true only for an active timer that has not reached its stop, while a run
            // is in progress.
            timer.Started = timer.Active && _pauseToolStripButton.Enabled && !timer.IsStopped;
            // Column 2 is refreshed at once, without waiting for the next progress report.
            _timersListView.Items[e.Index].SubItems[2].Text = timer.Started.ToString();
        }

        /// <summary>
        /// Loads the timer's title task. If the timer is not started and HideOnStop is set, the
        /// title is aborted; otherwise it is started. This runs in Preview, and also in Broadcast
        /// while broadcasting. Neither the timer nor the list changes.
        /// </summary>
        public void StartTimer( SLTimer timer )
        {
            TitleElement title = MainForm.Project.GetTitleElement( timer );

            if (title != null)
            {
                title.LoadTask( ViewMode.Preview );
                if (bBroadcastRunning)
                    title.LoadTask( ViewMode.Broadcast );

                if (!timer.Started && timer.HideOnStop)
                {
                    title.Abort( ViewMode.Preview );
                    if (bBroadcastRunning)
                        title.Abort( ViewMode.Broadcast );
                }
                else
                {
                    title.Start( ViewMode.Preview );
                    if (bBroadcastRunning)
                        title.Start( ViewMode.Broadcast );
                }
            }
        }

        /// <summary>
        /// A timer whose IsStopped is true is not marked started, so it does not resume counting.
        /// Its title is then hidden or shown by the same rule as the public overload, and column 2
        /// is updated.
        /// </summary>
        private void StartTimer( ListViewItem item )
        {
            SLTimer timer = item.Tag as SLTimer;

            // check this flag to not start reset timer
            if (!timer.IsStopped)
                timer.Started = true;

            TitleElement title = MainForm.Project.GetTitleElement( timer );

            if (title != null)
            {
                title.LoadTask( ViewMode.Preview );
                if (bBroadcastRunning)
                    title.LoadTask( ViewMode.Broadcast );

                if (!timer.Started && timer.HideOnStop)
                {
                    title.Abort( ViewMode.Preview );
                    if (bBroadcastRunning)
                        title.Abort( ViewMode.Broadcast );
                }
                else
                {
                    title.Start( ViewMode.Preview );
                    if (bBroadcastRunning)
                        title.Start( ViewMode.Broadcast );
                }
            }

            item.SubItems[2].Text = timer.Started.ToString();
        }

        /// <summary>
        /// Loads the title task, and restarts the title only when HideOnStop is off, so the final
        /// value stays visible. With HideOnStop set, nothing runs after the load. Started is not
        /// changed.
        /// </summary>
        public void StopTimer( SLTimer timer )
        {
            TitleElement title = MainForm.Project.GetTitleElement( timer );

            if (title != null)
            {
                title.LoadTask( ViewMode.Preview );
                if (bBroadcastRunning)
                    title.LoadTask( ViewMode.Broadcast );

                if (!timer.HideOnStop)
                {
                    title.Start( ViewMode.Preview );
                    if (bBroadcastRunning)
                        title.Start( ViewMode.Broadcast );
                }
            }
        }

        /// <summary>
        /// Acts only on a started timer, so a timer that is already stopped keeps its title state
        /// untouched. It clears Started, shows the title again unless HideOnStop is set, and
        /// refreshes the Started and Current columns.
        /// </summary>
        private void StopTimer( ListViewItem item )
        {
            SLTimer timer = item.Tag as SLTimer;

            if (timer.Started)
            {
                timer.Started = false;
                TitleElement title = MainForm.Project.GetTitleElement( timer );

                if (title != null)
                {
                    title.LoadTask( ViewMode.Preview );
                    if (bBroadcastRunning)
                        title.LoadTask( ViewMode.Broadcast );

                    if (!timer.HideOnStop)
                    {
                        title.Start( ViewMode.Preview );
                        if (bBroadcastRunning)
                            title.Start( ViewMode.Broadcast );
                    }
                }

                item.SubItems[2].Text = timer.Started.ToString();
                item.SubItems[3].Text = SLTimer.Format(timer.Current);
            }

        }

        private void _timersPropertyGrid_PropertyValueChanged( object s, PropertyValueChangedEventArgs e )
        {
            SLTimer timer = ((s as PropertyGrid).SelectedObject as ViewTimer).Timer;
            // Grid labels carry the leading tabs added by OrderedDisplayName, so only the text
            // after the last tab is kept. "Name" at position 1 of 7 has six tabs. "HideOnStop" at
            // position 7 has none, where LastIndexOf gives -1 and the whole label is kept.
            string nwLabel = e.ChangedItem.Label.Substring(e.ChangedItem.Label.LastIndexOf("\t") + 1);
            // Each property is matched by its English label or its Russian one, which are the
            // display texts the resources return for the two languages.
            if (nwLabel == "Name" || nwLabel == "Имя")
            {
                MainForm.Project.SetProjectModified();
            }
            else if (nwLabel == "Parent" || nwLabel == "Родитель")
            {
                MainForm.Project.SetProjectModified();
            }
            else if (nwLabel == "Current" || nwLabel == "Текущее время" ||
                     nwLabel == "Start" || nwLabel == "Старт")
            {
                // Editing Start or Current redraws column 3 from Current. Only the Start edit
                // marks the project modified.
                timer.Item.SubItems[3].Text = SLTimer.Format(timer.Current);
                
                if (nwLabel == "Start" || nwLabel == "Старт")
                    MainForm.Project.SetProjectModified();
            }

            else if (nwLabel == "Stop" || nwLabel == "Стоп" ||
                     nwLabel == "AutoReset" || nwLabel == "Автосброс" ||
                     nwLabel == "HideOnStop" || nwLabel == "Скрыть")
            {
                MainForm.Project.SetProjectModified();
            }
        }

        protected override void Dispose(bool disposing)
		{
			// Disposes the designer's component container, and with it the image list.
			if(disposing && components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimersForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._timersListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader4 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._timersPropertyGrid = new System.Windows.Forms.PropertyGrid();
            this._mainToolStrip = new System.Windows.Forms.ToolStrip();
            this._addToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._removeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._playToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._pauseToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._largeImageList = new System.Windows.Forms.ImageList(this.components);
            this._backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this._mainToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._timersListView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._timersPropertyGrid);
            // 
            // _timersListView
            // 
            this._timersListView.CheckBoxes = true;
            this._timersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            resources.ApplyResources(this._timersListView, "_timersListView");
            this._timersListView.FullRowSelect = true;
            this._timersListView.GridLines = true;
            this._timersListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._timersListView.HideSelection = false;
            this._timersListView.Name = "_timersListView";
            this._timersListView.UseCompatibleStateImageBehavior = false;
            this._timersListView.View = System.Windows.Forms.View.Details;
            this._timersListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this._timersListView_ItemCheck);
            this._timersListView.SelectedIndexChanged += new System.EventHandler(this._timersListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // _timersPropertyGrid
            // 
            resources.ApplyResources(this._timersPropertyGrid, "_timersPropertyGrid");
            this._timersPropertyGrid.Name = "_timersPropertyGrid";
            this._timersPropertyGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this._timersPropertyGrid_PropertyValueChanged);
            // 
            // _mainToolStrip
            // 
            this._mainToolStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this._mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addToolStripButton,
            this._removeToolStripButton,
            this.toolStripSeparator1,
            this._playToolStripButton,
            this._pauseToolStripButton});
            resources.ApplyResources(this._mainToolStrip, "_mainToolStrip");
            this._mainToolStrip.Name = "_mainToolStrip";
            // 
            // _addToolStripButton
            // 
            this._addToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._addToolStripButton.Image = global::LordeVan.Properties.Resources.add_32;
            resources.ApplyResources(this._addToolStripButton, "_addToolStripButton");
            this._addToolStripButton.Name = "_addToolStripButton";
            this._addToolStripButton.Click += new System.EventHandler(this._addToolStripButton_Click);
            // 
            // _removeToolStripButton
            // 
            this._removeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._removeToolStripButton, "_removeToolStripButton");
            this._removeToolStripButton.Image = global::LordeVan.Properties.Resources.minus;
            this._removeToolStripButton.Name = "_removeToolStripButton";
            this._removeToolStripButton.Click += new System.EventHandler(this._removeToolStripButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _playToolStripButton
            // 
            this._playToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._playToolStripButton, "_playToolStripButton");
            this._playToolStripButton.Image = global::LordeVan.Properties.Resources.play_32;
            this._playToolStripButton.Name = "_playToolStripButton";
            this._playToolStripButton.Click += new System.EventHandler(this._playToolStripButton_Click);
            // 
            // _pauseToolStripButton
            // 
            this._pauseToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._pauseToolStripButton, "_pauseToolStripButton");
            this._pauseToolStripButton.Image = global::LordeVan.Properties.Resources.Pause;
            this._pauseToolStripButton.Name = "_pauseToolStripButton";
            this._pauseToolStripButton.Click += new System.EventHandler(this._pauseToolStripButton_Click);
            // 
            // _largeImageList
            // 
            this._largeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this._largeImageList, "_largeImageList");
            this._largeImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _backgroundWorker
            // 
            this._backgroundWorker.WorkerReportsProgress = true;
            this._backgroundWorker.WorkerSupportsCancellation = true;
            // 
            // TimersForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this._mainToolStrip);
            this.HideOnClose = true;
            this.Name = "TimersForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TimersForm_FormClosing);
            this.Load += new System.EventHandler(this.TimersForm_Load);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this._mainToolStrip.ResumeLayout(false);
            this._mainToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

    }
}
