/*
 * Shows the regions of the title object currently selected on the parent SelectObjectsFrom form as
 * a two-column list, plus a read-only text box with the selected region's file-mask descriptions.
 * Whenever the parent reports a new title object, the list is rebuilt from it. Choosing a row
 * writes the region back to the parent's SelectedTitleElement, which the preview pane uses to
 * highlight it. Column layout is loaded from and saved to a registry key under
 * Program.SLRegistryKey.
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
    /// Форма списка элементов выбранного объекта титрования
    /// </summary>
    class SelectObjectsElementsFrom : DockContent
    {
        //------------------------------------------------ Модификаторы класса ------------------------------------------------

        SelectObjectsFrom _parentForm;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListView _elementsListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.TextBox _descriptionTextBox;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ColumnHeader columnHeader2;

        public SelectObjectsElementsFrom(SelectObjectsFrom parentForm)
        {
            InitializeComponent();

            CloseButton = false;
            DockAreas = DockAreas.DockLeft | DockAreas.DockRight | DockAreas.DockTop | DockAreas.DockBottom;
            _parentForm = parentForm;
            
            // Fills the list from whatever object the parent already has selected before
            // subscribing, so the pane is not empty when it opens after a selection was made.
            UpdateObjectInfo();

            _parentForm.SelectedTitleObjectChanged += new EventHandler(_SelectedTitleObjectChanged);

            // Restores the column layout after the columns exist; the key matches the one used in
            // SaveLayout.
            FormSerializer.LoadListView(Program.SLRegistryKey + "\\SelectObjectsElementsFrom\\TitleElementsListView", _elementsListView);
        }

        //------------------------------------------------ Закрытые методы ссобытиями ------------------------------------------------

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //------------------------------------------------ Пользовательские закрытые методы ------------------------------------------------

        /// <summary>
        /// Функция сохраняет настройки списка элементов
        /// </summary>
        public void SaveLayout()
        {
            FormSerializer.SaveListView(Program.SLRegistryKey + "\\SelectObjectsElementsFrom\\TitleElementsListView", _elementsListView);
        }

        private void _elementsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selected row, both the description and the parent's element selection are
            // cleared, so the preview highlights no region.
            if (_elementsListView.SelectedItems.Count < 1)
            {
                _descriptionTextBox.Text = "";
                _parentForm.SelectedTitleElement = null;
            }
            else
            {
                // Tags hold the regions added in UpdateObjectInfo; the as-cast gives null for a
                // region that is not a run-time region.
                SLTMTitleRunTime.TitleRegionRunTime titleElement = _elementsListView.SelectedItems[0].Tag as SLTMTitleRunTime.TitleRegionRunTime;
                string description = "";
                // Any exception here, such as one from a null mask, leaves the description empty
                // rather than stopping the selection update.
                try
                {
                    // The mask alternates descriptions and patterns, so only the even indexes are
                    // kept: "Images|*.png|Text|*.txt" gives "Images" and "Text" on separate lines.
                    string[] filters = titleElement.FileMask.Split(new char[] { '|' });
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
                _parentForm.SelectedTitleElement = titleElement;
            }
        }

        private void _SelectedTitleObjectChanged(object sender, EventArgs e)
        {
            UpdateObjectInfo();
        }
        
        /// <summary>
        /// Функция отображает информацию о выбранном объекте титрования
        /// </summary>
        private void UpdateObjectInfo()
        {
            _elementsListView.Items.Clear();
            _descriptionTextBox.Text = "";
            // The selected object is enumerated as a region collection; with no selection, the
            // list and description stay empty.
            if (_parentForm.SelectedTitleObject != null)
                foreach (SLTMTitleCommon.TitleRegionCommon region in (SLTMTitleCommon.TitleRegionsCollection)_parentForm.SelectedTitleObject)
                {
                    ListViewItem item = new ListViewItem(region.Name);
                    item.Tag = region;
                    // A region with no Type design value gets no text in the second column.
                    object val = region.Design["Type"];
                    if (val != null)
                        item.SubItems.Add(val.ToString());

                    _elementsListView.Items.Add(item);
                }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectObjectsElementsFrom));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._elementsListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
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
            this.splitContainer1.Panel1.Controls.Add(this._elementsListView);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this._descriptionTextBox);
            // 
            // _elementsListView
            // 
            resources.ApplyResources(this._elementsListView, "_elementsListView");
            this._elementsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2});
            this._elementsListView.FullRowSelect = true;
            this._elementsListView.HideSelection = false;
            this._elementsListView.Name = "_elementsListView";
            this._elementsListView.UseCompatibleStateImageBehavior = false;
            this._elementsListView.View = System.Windows.Forms.View.Details;
            this._elementsListView.SelectedIndexChanged += new System.EventHandler(this._elementsListView_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // _descriptionTextBox
            // 
            resources.ApplyResources(this._descriptionTextBox, "_descriptionTextBox");
            this._descriptionTextBox.Name = "_descriptionTextBox";
            this._descriptionTextBox.ReadOnly = true;
            // 
            // SelectObjectsElementsFrom
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "SelectObjectsElementsFrom";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
