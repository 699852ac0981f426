/*
 * Dockable document panel that lists a template's title objects with their start and stop timing,
 * and keeps its selection in step with the parent properties form. UpdateObjects rebuilds the rows
 * from the template, _ObjectTimeLineChanged rewrites their timing text in place, and the objects
 * button opens a selection dialog and rebuilds the list after OK. Picking a row pushes the object
 * to the parent form. A WinForms timer, running from Load to FormClosing, pulls the parent's
 * selection back into the list. The _timerLock counter keeps that timer from acting while a
 * selection change or the dialog is in progress.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using System.ComponentModel;
using LordeVan.Resources;

namespace LordeVan
{
    internal class TitleObjectsListForm : DockContent
    {
        /// <summary>
        /// Form that receives the selected object and is polled by the timer.
        /// </summary>
        private TemplatePropertiesForm _parentForm;
        private TitlesTemplate _template;

        private IContainer components;
        private Button _objectsButton;
        private ListView _objectsListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Timer _timer;

        public TitleObjectsListForm(TemplatePropertiesForm parentForm, TitlesTemplate template)
        {
            InitializeComponent();
            _parentForm = parentForm;
            _template = template;
            UpdateObjects();
        }

        private void TitleObjectsListForm_Load(object sender, EventArgs e)
        {
            // Restores the list view's saved layout from a key under the program's registry path
            // before the sync timer starts; FormClosing stops the timer and saves the layout to
            // the same key.
            FormSerializer.LoadListView(Program.SLRegistryKey + "\\TemplatePropertiesForm\\TitleObjectsListForm\\TitleObjectsListView",
                _objectsListView);
            _timer.Start();
        }

        private void TitleObjectsListForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _timer.Stop();
            FormSerializer.SaveListView(Program.SLRegistryKey + "\\TemplatePropertiesForm\\TitleObjectsListForm\\TitleObjectsListView",
                _objectsListView);
        }

        /// <summary>
        /// Rewrites the Start and Stop cells of the existing rows without rebuilding them. Start
        /// text is the bare offset when the object starts from the template's start event.
        /// Otherwise it is a formatted string naming the anchoring object and whether its start or
        /// its stop is the anchor. Stop text follows the same rule but only for looped objects;
        /// endless ones show the Endless label.
        /// </summary>
        public void _ObjectTimeLineChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem item in _objectsListView.Items)
            {
                TemplateTitleObject templateTitleObject = item.Tag as TemplateTitleObject;
                if (templateTitleObject.StartEvent.ParentEvent != null)
                {
                    if (templateTitleObject.StartEvent.ParentEvent == _template.StartEvent)
                    {
                        item.SubItems[1].Text = templateTitleObject.StartEvent.Offset.ToString();
                    }
                    else if (templateTitleObject.StartEvent.ParentEvent.IsStartEvent)
                    {
                        item.SubItems[1].Text = string.Format(Strings.FromObjectStart,
                            templateTitleObject.StartEvent.ParentEvent.TitleObject.Name,
                            templateTitleObject.StartEvent.Offset.ToString());
                    }
                    else
                    {
                        item.SubItems[1].Text = string.Format(Strings.FromObjectStop,
                            templateTitleObject.StartEvent.ParentEvent.TitleObject.Name,
                            templateTitleObject.StartEvent.Offset.ToString());
                    }
                }
                else
                {
                    // An object with no start anchor gets an empty Start cell.
                    item.SubItems[1].Text = string.Empty;
                }
                if (templateTitleObject.IsLooped)
                {
                    if (templateTitleObject.IsEndless)
                    {
                        item.SubItems[2].Text = Strings.Endless;
                    }
                    else if (templateTitleObject.StopEvent.ParentEvent != null)
                    {
                        if (templateTitleObject.StopEvent.ParentEvent == _template.StartEvent)
                        {
                            item.SubItems[2].Text = templateTitleObject.StopEvent.Offset.ToString();
                        }
                        else if (templateTitleObject.StopEvent.ParentEvent.IsStartEvent)
                        {
                            item.SubItems[2].Text = string.Format(Strings.FromObjectStart,
                                templateTitleObject.StopEvent.ParentEvent.TitleObject.Name,
                                templateTitleObject.StopEvent.Offset.ToString());
                        }
                        else
                        {
                            item.SubItems[2].Text = string.Format(Strings.FromObjectStop,
                                templateTitleObject.StopEvent.ParentEvent.TitleObject.Name,
                                templateTitleObject.StopEvent.Offset.ToString());
                        }
                    }
                    else
                    {
                        item.SubItems[2].Text = string.Empty;
                    }
                }
                else
                {
                    // Objects that are not looped show no stop time.
                    item.SubItems[2].Text = string.Empty;
                }
            }
        }

        void _objectsListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Assigning a new comparer makes the ListView sort by the clicked column at once.
            _objectsListView.ListViewItemSorter = new ListViewItemComparer(e.Column);
        }

        /// <summary>
        /// Counts UI actions in progress; a timer tick acts only when its own increment brings the
        /// count to exactly 1.
        /// </summary>
        private long _timerLock;

        private void _objectsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                _timerLock++;
                // An empty selection leaves the parent's selected object as it was.
                if (_objectsListView.SelectedItems.Count < 1)
                    return;

                TemplateTitleObject templateObject = _objectsListView.SelectedItems[0].Tag as TemplateTitleObject;
                _parentForm.SelectedObject = templateObject;
            }
            finally
            {
                _timerLock--;
            }
        }

        private void _objectsButton_Click(object sender, EventArgs e)
        {
            try
            {
                _timerLock++;
                // When CheckChanges returns true the dialog is not opened.
                if (_parentForm.CheckChanges())
                {
                    return;
                }

                // The modal dialog pumps messages, so timer ticks can arrive while it is open.
                // Example: the lock is 1 during the dialog, a tick raises it to 2 and returns
                // without touching the selection.
                using (SelectObjectsFrom selectForm = new SelectObjectsFrom(_template))
                {
                    if (selectForm.ShowDialog(this) == DialogResult.OK)
                    {
                        UpdateObjects();
                    }
                }
            }
            finally
            {
                _timerLock--;
            }
        }

        /// <summary>
        /// Clears the parent's selection first, since the rows it could refer to are about to be
        /// recreated. A null TitleObjects array leaves the list empty.
        /// </summary>
        private void UpdateObjects()
        {
            _parentForm.SelectedObject = null;

            _objectsListView.Items.Clear();
            if (_template.TitleObjects == null)
                return;

            for (int i = 0; i < _template.TitleObjects.Length; i++)
            {
                TemplateTitleObject templateObject = _template.TitleObjects[i] as TemplateTitleObject;
                ListViewItem item = new ListViewItem(templateObject.Name);
                // The object kept in Tag is how the selection handler and the timer map rows back
                // to objects.
                item.Tag = templateObject;
                // Two empty sub-items make columns 1 and 2 exist before their text is set.
                item.SubItems.Add(string.Empty);
                item.SubItems.Add(string.Empty);

                if (templateObject.StartEvent.ParentEvent != null)
                {
                    if (templateObject.StartEvent.ParentEvent == _template.StartEvent)
                    {
                        item.SubItems[1].Text = templateObject.StartEvent.Offset.ToString();
                    }
                    else if (templateObject.StartEvent.ParentEvent.IsStartEvent)
                    {
                        item.SubItems[1].Text = string.Format(Strings.FromObjectStart,
                            templateObject.StartEvent.ParentEvent.TitleObject.Name,
                            templateObject.StartEvent.Offset.ToString());
                    }
                    else
                    {
                        item.SubItems[1].Text = string.Format(Strings.FromObjectStop,
                            templateObject.StartEvent.ParentEvent.TitleObject.Name,
                            templateObject.StartEvent.Offset.ToString());
                    }
                }
                // Same Stop rules as _ObjectTimeLineChanged; when no stop anchor exists the cell
                // keeps its empty text.
                if (templateObject.IsLooped)
                {
                    if (templateObject.IsEndless)
                    {
                        item.SubItems[2].Text = Strings.Endless;
                    }
                    else if (templateObject.StopEvent.ParentEvent != null)
                    {
                        if (templateObject.StopEvent.ParentEvent == _template.StartEvent)
                        {
                            item.SubItems[2].Text = templateObject.StopEvent.Offset.ToString();
                        }
                        else if (templateObject.StopEvent.ParentEvent.IsStartEvent)
                        {
                            item.SubItems[2].Text = string.Format(Strings.FromObjectStart,
                                templateObject.StopEvent.ParentEvent.TitleObject.Name,
                                templateObject.StopEvent.Offset.ToString());
                        }
                        else
                        {
                            item.SubItems[2].Text = string.Format(Strings.FromObjectStop,
                                templateObject.StopEvent.ParentEvent.TitleObject.Name,
                                templateObject.StopEvent.Offset.ToString());
                        }
                    }
                }
                _objectsListView.Items.Add(item);
            }
        }

        /// <summary>
        /// Selects the row whose Tag is the parent's selected object when the two differ; if no row
        /// matches, the list stays as it is. Setting Selected raises SelectedIndexChanged, which
        /// pushes the same object back to the parent while the lock is above 1.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                _timerLock++;
                if (_timerLock != 1)
                    return;

                TemplateTitleObject selObj = _objectsListView.SelectedItems.Count < 1 ? null :
                    _objectsListView.SelectedItems[0].Tag as TemplateTitleObject;
                if (_parentForm.SelectedObject == selObj)
                    return;

                for (int i = 0; i < _objectsListView.Items.Count; i++)
                {
                    if (_objectsListView.Items[i].Tag == _parentForm.SelectedObject)
                    {
                        _objectsListView.Items[i].Selected = true;
                        break;
                    }
                }
            }
            finally
            {
                _timerLock--;
            }
        }

        /// <summary>
        /// components owns the timer, so disposing it here also disposes the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, sizes and layout come from the form's resources. The list is a single-selection,
        /// full-row details view, and the form docks only in the document area without a close
        /// button. The timer's Interval is not set here, so it ticks at the WinForms default.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TitleObjectsListForm));
            _objectsButton = new Button();
            _objectsListView = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader4 = new ColumnHeader();
            columnHeader5 = new ColumnHeader();
            tableLayoutPanel1 = new TableLayoutPanel();
            _timer = new System.Windows.Forms.Timer(components);
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            resources.ApplyResources(_objectsButton, "_objectsButton");
            _objectsButton.Name = "_objectsButton";
            _objectsButton.UseVisualStyleBackColor = true;
            _objectsButton.Click += new EventHandler(_objectsButton_Click);

            _objectsListView.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader4, columnHeader5 });
            resources.ApplyResources(_objectsListView, "_objectsListView");
            _objectsListView.FullRowSelect = true;
            _objectsListView.HideSelection = false;
            _objectsListView.MultiSelect = false;
            _objectsListView.Name = "_objectsListView";
            _objectsListView.UseCompatibleStateImageBehavior = false;
            _objectsListView.View = View.Details;
            _objectsListView.ColumnClick += new ColumnClickEventHandler(_objectsListView_ColumnClick);
            _objectsListView.SelectedIndexChanged += new EventHandler(_objectsListView_SelectedIndexChanged);

            resources.ApplyResources(columnHeader1, "columnHeader1");
            resources.ApplyResources(columnHeader4, "columnHeader4");
            resources.ApplyResources(columnHeader5, "columnHeader5");

            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_objectsListView, 0, 0);
            tableLayoutPanel1.Controls.Add(_objectsButton, 0, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            _timer.Tick += new EventHandler(_timer_Tick);

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CloseButtonVisible = false;
            Controls.Add(tableLayoutPanel1);
            DockAreas = DockAreas.Document;
            Name = "TitleObjectsListForm";
            FormClosing += new FormClosingEventHandler(TitleObjectsListForm_FormClosing);
            Load += new EventHandler(TitleObjectsListForm_Load);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
