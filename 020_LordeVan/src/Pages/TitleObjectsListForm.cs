/*
 * Lists every title object of a page in a document-docked list view, one row each with name, start
 * timing and stop timing. Picking a row writes the object to the parent's SelectedObject. The
 * timeline and task panes listen to that through SelectedObjectChanged. If the parent settles on a
 * different object, the matching row is re-selected. Column clicks re-sort the list, and column
 * layout is kept in the registry under a key shared by the constructor and SaveLayout.
 */
using System;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using LordeVan.Resources;
namespace LordeVan.Pages
{
    class TitleObjectsListForm : DockContent
    {
        PagePropertiesForm _parentForm;
        TitlesPage _page;

        public TitleObjectsListForm(PagePropertiesForm parentForm,
            TitlesPage page)
        {
            InitializeComponent();

            this.CloseButton = false;
            // Unlike the detail panes, this list docks only in the document area.
            this.DockAreas = DockAreas.Document;
            _parentForm = parentForm;
            _page = page;
            // The rows are built once here from the page passed in; nothing in this class rebuilds
            // them later.
            this.UpdateObjects();
            FormSerializer.LoadListView(Program.SLRegistryKey + "\\PagePropertiesForm\\TitleObjectsListForm\\TitleObjectsListView", _objectsListView);
        }

        public void SaveLayout()
        {
            FormSerializer.SaveListView(Program.SLRegistryKey + "\\PagePropertiesForm\\TitleObjectsListForm\\TitleObjectsListView", _objectsListView);
        }

        private void _objectsListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Each click replaces the sorter with a comparer for the clicked column index, and
            // assigning ListViewItemSorter re-sorts the items.
            _objectsListView.ListViewItemSorter = new ListViewItemComparer(e.Column);
        }

        private void _objectsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            PageTitleObject o;
            // With MultiSelect off, at most one row is selected, and an empty selection maps to
            // null.
            if (_objectsListView.SelectedItems.Count < 1)
            {
                o = null;
            }
            else
            {
                o = _objectsListView.SelectedItems[0].Tag as PageTitleObject;
            }

            // The parent's setter may keep a different object than the one passed. Reading the
            // property back shows what it actually accepted.
            _parentForm.SelectedObject = o;
            if (_parentForm.SelectedObject != o)
            {
                // The object has changed as a reply to our changing it
                bool clearSelectedItems = false;
                // Finds the row tagged with the parent's choice and selects it. Setting Selected
                // re-enters this handler, which then pushes that row's object.
                for (int i = 0; i < _objectsListView.Items.Count; i++)
                {
                    if (_objectsListView.Items[i].Tag == _parentForm.SelectedObject)
                    {
                        _objectsListView.Items[i].Selected = true;
                        break;
                    }
                }
                if (clearSelectedItems)
                {
                    _objectsListView.SelectedItems.Clear();
                }
            }
        }



        private void UpdateObjects()
        {
            // Existing rows are dropped first, so repeated calls never duplicate objects.
            _objectsListView.Items.Clear();
            // With no objects the list stays empty and the method returns early, so the closing
            // SelectedObject assignment is skipped.
            if (_page.TitleObjects == null)
            {
                return;
            }
            for (int i = 0; i < _page.TitleObjects.Length; i++)
            {
                PageTitleObject obj = _page.TitleObjects[i] as PageTitleObject;

                ListViewItem lvi = new ListViewItem(obj.Name);
                lvi.Tag = obj;
                // Two empty subitems create columns 1 and 2 up front. Start and stop text can then
                // be assigned by index, or stay blank.
                lvi.SubItems.Add("");
                lvi.SubItems.Add("");

                // A start event with no parent leaves the start cell blank.
                if (obj.StartEvent.ParentEvent != null)
                {
                    // Timing from the page start shows the bare offset, e.g. an Offset of 5 shows
                    // "5". Otherwise the anchor object's name and the offset are passed to the
                    // start or stop format string.
                    if (obj.StartEvent.ParentEvent == _page.StartEvent)
                    {
                        lvi.SubItems[1].Text = obj.StartEvent.Offset.ToString();
                    }
                    else
                    {
                        if (obj.StartEvent.ParentEvent.IsStartEvent)
                        {
                            lvi.SubItems[1].Text = string.Format(Strings.FromObjectStart, obj.StartEvent.ParentEvent.TitleObject.Name, obj.StartEvent.Offset.ToString());
                        }
                        else
                        {
                            lvi.SubItems[1].Text = string.Format(Strings.FromObjectStop, obj.StartEvent.ParentEvent.TitleObject.Name, obj.StartEvent.Offset.ToString());
                        }
                    }

                }
                // The stop column is filled only for looped objects. Endless loops show the
                // Endless text, and others follow the same rules as the start column.
                if (obj.IsLooped)
                {
                    if (obj.IsEndless)
                    {
                        lvi.SubItems[2].Text = Strings.Endless;
                    }
                    else if (obj.StopEvent.ParentEvent != null)
                    {
                        if (obj.StopEvent.ParentEvent == _page.StartEvent)
                        {
                            lvi.SubItems[2].Text = obj.StopEvent.Offset.ToString();
                        }
                        else
                        {
                            if (obj.StopEvent.ParentEvent.IsStartEvent)
                            {
                                lvi.SubItems[2].Text = string.Format(Strings.FromObjectStart, obj.StopEvent.ParentEvent.TitleObject.Name, obj.StopEvent.Offset.ToString());
                            }
                            else
                            {
                                lvi.SubItems[2].Text = string.Format(Strings.FromObjectStop, obj.StopEvent.ParentEvent.TitleObject.Name, obj.StopEvent.Offset.ToString());
                            }

                        }
                    }
                }

                _objectsListView.Items.Add(lvi);
            }

            // Every row here was just created with no row selected, so this passes null to the
            // parent.
            _parentForm.SelectedObject = _objectsListView.SelectedItems.Count < 1 ? null : _objectsListView.SelectedItems[0].Tag as PageTitleObject;
        }

        #region Private functions

        #region Designer
        private System.ComponentModel.IContainer components = null;
        private ListView _objectsListView;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader1;
        #endregion Designer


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

        /// <summary>
        /// Besides the layout, this wires the ColumnClick and SelectedIndexChanged handlers that
        /// drive sorting and selection.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleObjectsListForm));
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this._objectsListView = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // columnHeader5
            // 
            resources.ApplyResources(this.columnHeader5, "columnHeader5");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // _objectsListView
            // 
            this._objectsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader4,
            this.columnHeader5});
            resources.ApplyResources(this._objectsListView, "_objectsListView");
            this._objectsListView.FullRowSelect = true;
            this._objectsListView.HideSelection = false;
            this._objectsListView.MultiSelect = false;
            this._objectsListView.Name = "_objectsListView";
            this._objectsListView.UseCompatibleStateImageBehavior = false;
            this._objectsListView.View = System.Windows.Forms.View.Details;
            this._objectsListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._objectsListView_ColumnClick);
            this._objectsListView.SelectedIndexChanged += new System.EventHandler(this._objectsListView_SelectedIndexChanged);
            // 
            // TitleObjectsListForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._objectsListView);
            this.Name = "TitleObjectsListForm";
            this.ResumeLayout(false);

        }
        #endregion
    }//TitleObjectsListForm
}
