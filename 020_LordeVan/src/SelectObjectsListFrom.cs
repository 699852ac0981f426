/*
 * Lists every title object of the template's preview project with a check box, ticked when the
 * template already holds an object of that name. The selected object's task-filter descriptions
 * are shown below the list. Selecting a row sets the parent SelectObjectsFrom form's
 * SelectedTitleObject, which the elements and preview panes read, and ticking a box raises
 * CheckedObjectsChanged. GetCheckedTitleObjects turns the ticked rows into wrappers, reusing those
 * already in the template and creating TemplateTitleObject instances for the rest. Column layout
 * is persisted under Program.SLRegistryKey.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace LordeVan
{
    /// <summary>
    /// Форма списка объектов титрования шаблона
    /// </summary>
    class SelectObjectsListFrom : DockContent
    {
        //------------------------------------------------ Модификаторы класса ------------------------------------------------

        SelectObjectsFrom _parentForm;
        /// <summary>
        /// Source of the listed objects and of existing wrappers, which are looked up by object
        /// name.
        /// </summary>
        TitlesTemplate _titleTemplate;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView _objectsListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TextBox _descriptionTextBox;

        /// <summary>
        /// Событие изменения отмеченных объектов титрования
        /// </summary>
        public event EventHandler CheckedObjectsChanged;

        public SelectObjectsListFrom(SelectObjectsFrom parentForm, TitlesTemplate titleTemplate)
        {
            InitializeComponent();

            CloseButton = false;
            DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
            _parentForm = parentForm;
            _titleTemplate = titleTemplate;
            
            // Objects are listed in the order the preview project manager enumerates them; each
            // row's Tag keeps its object for later lookups.
            foreach (SLTMTitleCommon.TitleObjectBase titleObject in _titleTemplate.TitlesLayer.PreviewTitleProjectMgr)
            {
                ListViewItem item = new ListViewItem(titleObject.Name);
                item.Tag = titleObject;
                // Any ItemChecked raised while the constructor runs reaches no outside handler,
                // since CheckedObjectsChanged cannot have subscribers yet.
                item.Checked = _titleTemplate[titleObject.Name] != null;
                _objectsListView.Items.Add(item);
            }

            FormSerializer.LoadListView(Program.SLRegistryKey + "\\SelectObjectsListFrom\\TitleObjectsListView", _objectsListView);
        }

        //------------------------------------------------ Открытые свойства ------------------------------------------------

        /// <summary>
        /// Свойство возвращает количество отмеченных объектов титрования
        /// </summary>
        public int CheckedObjectsCount
        {
            // Reads the list's current ticks; each ticked row yields exactly one entry from
            // GetCheckedTitleObjects, so the two counts agree.
            get { return _objectsListView.CheckedItems.Count; }
        }

        /// <summary>
        /// Функция возвращает массив отмеченных объектов титрования
        /// </summary>
        /// <returns>Массив отмеченных объектов титрования</returns>
        public TitleObjectWrapper[] GetCheckedTitleObjects()
        {
            List<TitleObjectWrapper> _titleObject = new List<TitleObjectWrapper>();
            foreach (ListViewItem item in _objectsListView.CheckedItems)
            {
                SLTMTitleRunTime.TitleObject titleObject = item.Tag as SLTMTitleRunTime.TitleObject;
                // Reuses the template's wrapper for an object of this name, so an object already
                // in the template is not wrapped a second time.
                TitleObjectWrapper to = _titleTemplate[titleObject.Name];
                if (to != null)
                {
                    _titleObject.Add(to);
                }
                else
                {
                    SLTMTitleRunTime.TitleObject titleObjectRunTime = null;
                    // Finds the project object by name. With duplicate names, the first match is
                    // used, which may differ from this row's own Tag.
                    foreach (SLTMTitleCommon.TitleObjectBase tor in _titleTemplate.TitlesLayer.PreviewTitleProjectMgr)
                    {
                        if (tor.Name == titleObject.Name)
                        {
                            titleObjectRunTime = (SLTMTitleRunTime.TitleObject)tor;
                            break;
                        }
                    }
                    _titleObject.Add(new TemplateTitleObject(_titleTemplate, titleObject, titleObjectRunTime));
                }
            }
            // Results come back in the list's checked-item order.
            return _titleObject.ToArray();
        }


        public void SaveLayout()
        {
            FormSerializer.SaveListView(Program.SLRegistryKey + "\\SelectObjectsListFrom\\TitleObjectsListView", _objectsListView);
        }

        //------------------------------------------------ Закрытые методы ссобытиями ------------------------------------------------

        private void _objectsListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Raised with null event data on every tick or untick; subscribers call
            // CheckedObjectsCount or GetCheckedTitleObjects to read the new state.
            if (CheckedObjectsChanged != null)
                CheckedObjectsChanged.Invoke(this, null);
        }

        private void _objectsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // MultiSelect is off, so SelectedItems holds at most one row. With none, the
            // description and the parent's object selection are both cleared.
            if (_objectsListView.SelectedItems.Count < 1)
            {
                _descriptionTextBox.Text = "";
                _parentForm.SelectedTitleObject = null;
            }
            else
            {
                SLTMTitleCommon.TitleObjectBase titleElement = _objectsListView.SelectedItems[0].Tag as SLTMTitleCommon.TitleObjectBase;
                string description = "";
                try
                {
                    // Same pattern as in the elements pane: entries 0, 2, 4 and so on of the
                    // filter become description lines, and any exception leaves the text empty.
                    string[] filters = titleElement.GetTaskFilter().Split(new char[] { '|' });
                    if (filters.Length > 0)
                    {
                        description = filters[0];
                        for (int i = 2; i < filters.Length; i += 2)
                        {
                            description += "\r\n" + filters[i];
                        }
                    }
                }
                catch
                { }
                _descriptionTextBox.Text = description;
                _parentForm.SelectedTitleObject = titleElement;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectObjectsListFrom));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._objectsListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this._descriptionTextBox = new System.Windows.Forms.TextBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this._objectsListView);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this._descriptionTextBox);
            // 
            // _objectsListView
            // 
            resources.ApplyResources(this._objectsListView, "_objectsListView");
            this._objectsListView.CheckBoxes = true;
            this._objectsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnHeader1});
            this._objectsListView.FullRowSelect = true;
            this._objectsListView.HideSelection = false;
            this._objectsListView.MultiSelect = false;
            this._objectsListView.Name = "_objectsListView";
            this._objectsListView.UseCompatibleStateImageBehavior = false;
            this._objectsListView.View = System.Windows.Forms.View.Details;
            this._objectsListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this._objectsListView_ItemChecked);
            this._objectsListView.SelectedIndexChanged += new System.EventHandler(this._objectsListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // _descriptionTextBox
            // 
            resources.ApplyResources(this._descriptionTextBox, "_descriptionTextBox");
            this._descriptionTextBox.Name = "_descriptionTextBox";
            this._descriptionTextBox.ReadOnly = true;
            // 
            // SelectObjectsListFrom
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.splitContainer1);
            this.Name = "SelectObjectsListFrom";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
