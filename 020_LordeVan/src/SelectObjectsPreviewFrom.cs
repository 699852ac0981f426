/*
 * Draws the frame of the parent form's selected title object at half scale and outlines each of
 * its regions. The region selected in the elements pane is drawn in dark blue and the rest in
 * light blue. The outlines are rebuilt whenever the parent reports a change of selected object or
 * element.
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
    /// Форма предварительного просмотра титра
    /// </summary>
    class SelectObjectsPreviewFrom : DockContent
    {
        //------------------------------------------------ Модификаторы класса ------------------------------------------------

        SelectObjectsFrom _parentForm;

        private System.ComponentModel.IContainer components;
        private PreviewControl _previewControl;

        public SelectObjectsPreviewFrom(SelectObjectsFrom parentForm, TitlesTemplate titleTemplate)
        {
            InitializeComponent();

            CloseButton = false;
            DockAreas = DockAreas.Document;
            _parentForm = parentForm;
            
            // The frame size comes from the project open in MainForm. AutoScrollMinSize takes the
            // control's size after these settings, so the form scrolls when the control is larger
            // than the pane.
            _previewControl.PreviewScale = 0.5;
            _previewControl.ScreenSize = new Size(MainForm.Project.FrameWidth, MainForm.Project.FrameHeight);

            AutoScrollMinSize = _previewControl.Size;

            // Draws the current selection first, then follows both parent events through one
            // handler.
            UpdateObjectInfo();
            _parentForm.SelectedTitleObjectChanged += new EventHandler(_SelectedObjectChanged);
            _parentForm.SelectedTitleElementChanged += new EventHandler(_SelectedObjectChanged);
        }

        private void _SelectedObjectChanged(object sender, EventArgs e)
        {
            UpdateObjectInfo();
        }

        /// <summary>
        /// Функция отображает информацию о выбранном объекте титрования
        /// </summary>
        private void UpdateObjectInfo()
        {
            List<KeyValuePair<Rectangle, Brush>> Rectangles = new List<KeyValuePair<Rectangle, Brush>>();
            if (_parentForm.SelectedTitleObject != null)
                foreach (SLTMTitleCommon.TitleRegionCommon region in (SLTMTitleCommon.TitleRegionsCollection)_parentForm.SelectedTitleObject)
                {
                    // Compared by reference against the element the elements pane stored on the
                    // parent.
                    if (_parentForm.SelectedTitleElement == region)
                    {
                        Rectangles.Add(new KeyValuePair<Rectangle, Brush>(region.Rect, Brushes.DarkBlue));
                    }
                    else
                    {
                        Rectangles.Add(new KeyValuePair<Rectangle, Brush>(region.Rect, Brushes.LightBlue));
                    }
                }
           
            // Always replaces the array, so with no object selected it is empty, and the old
            // outlines disappear once Invalidate repaints.
            _previewControl.Rectangles = Rectangles.ToArray();
            
            _previewControl.Invalidate();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectObjectsPreviewFrom));
            this._previewControl = new PreviewControl();
            this.SuspendLayout();
            // 
            // _previewControl
            // 
            resources.ApplyResources(this._previewControl, "_previewControl");
            this._previewControl.BackColor = System.Drawing.SystemColors.Control;
            this._previewControl.Name = "_previewControl";
            this._previewControl.PreviewScale = 1D;
            this._previewControl.Rectangles = null;
            this._previewControl.ScreenSize = new System.Drawing.Size(0, 0);
            // 
            // SelectObjectsPreviewFrom
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Controls.Add(this._previewControl);
            this.Name = "SelectObjectsPreviewFrom";
            this.ResumeLayout(false);
        }
    }
}
