/*
 * Shows, read-only, when the page object picked in the parent PagePropertiesForm starts and stops.
 * Each start or stop is described as a type, an anchor object and an offset. The constructor fills
 * the fields once. It then subscribes to the parent's SelectedObjectChanged, so UpdateObjectInfo
 * reruns on every change of selection. Every field is cleared when nothing is selected.
 */
using System;
using WeifenLuo.WinFormsUI.Docking;
using System.Windows.Forms;
using System.Drawing;
using LordeVan.Resources;
namespace LordeVan.Pages
{
    class TimelineForm : DockContent
    {
        #region Private Fields
        PagePropertiesForm _parentForm;
        PageTitleObject _titleObject;
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel _tableLayoutPanel1;
        private GroupBox _startGroupBox;
        private TableLayoutPanel _startTableLayoutPanel;
        private Label _startObjectLabel;
        private Label label1;
        private TextBox _startTypeTextBox;
        private TextBox _startObjectTextBox;
        private GroupBox _stopGroupBox;
        private TableLayoutPanel _stopTableLayoutPanel;
        private Label _stopObjectLabel;
        private Label label2;
        private TextBox _stopTypeTextBox;
        private TextBox _stopObjectTextBox;
        private TextBox _startOffsetTextBox;
        private TextBox _stopOffsetTextBox;
        private Label _stopTypeLabel;
        private Label _stopOffsetLabel;
        private Label _startTypeLabel;
        private Label _startOffsetLabel;
        #endregion Private Fields

        #region constr
        /// <summary>
        /// Constructor.
        /// This form shows detailed information on the timing of the object:
        /// when it is defined to start and stop.
        /// </summary>
        /// <param name="parentForm">The PagePropertiesForm this class belongs to.</param>
        public TimelineForm(PagePropertiesForm parentForm)
        {
            InitializeComponent();

            // Hides the dock close button, so the pane stays open inside the properties window.
            this.CloseButton = false;
            // The pane can dock to any edge, but the list is missing from these flags, so it
            // cannot be docked as a document tab.
            this.DockAreas = DockAreas.DockBottom | DockAreas.DockTop | DockAreas.DockLeft | DockAreas.DockRight;
            _parentForm = parentForm;

            // Runs after InitializeComponent, so the preferred size is measured with every control
            // in place. The panel then scrolls instead of clipping when the docked pane is smaller
            // than its content.
            _tableLayoutPanel1.AutoScrollMinSize = _tableLayoutPanel1.GetPreferredSize(new Size(0, 0));

            // Fills the fields for whatever is already selected before subscribing, so the first
            // view is not blank.
            this.UpdateObjectInfo();
            _parentForm.SelectedObjectChanged += _SelectedObjectChanged;
        }
        #endregion constr
        #region Private functions
        private void _SelectedObjectChanged(object sender, EventArgs e)
        {
            this.UpdateObjectInfo();
        }

        private void UpdateObjectInfo()
        {
            // Caches the selection. Every branch below reads it rather than asking the parent
            // again.
            _titleObject = _parentForm.SelectedObject;
            if (_titleObject == null)
            {
                _startTypeTextBox.Text = "";
                _startObjectTextBox.Text = "";
                _startOffsetTextBox.Text = "";
                _stopTypeTextBox.Text = "";
                _stopObjectTextBox.Text = "";
                _stopOffsetTextBox.Text = "";
                return;
            }

            // An event parented to the page's own start event is timed from the page start. It is
            // shown as Absolute with no anchor object.
            if (_titleObject.StartEvent.ParentEvent == _titleObject.TitlesPage.StartEvent)
            {
                this._startTypeTextBox.Text = Strings.Absolute;
                this._startObjectTextBox.Text = "";
            }
            else
            {
                // Otherwise the parent event belongs to another object. Whether it is that
                // object's start or stop event picks the label, and the object's name fills the
                // object field.
                if (_titleObject.StartEvent.ParentEvent.IsStartEvent)
                {
                    this._startTypeTextBox.Text = Strings.RelativeToStart;
                }
                else
                {
                    this._startTypeTextBox.Text = Strings.RelativeToStop;
                }

                this._startObjectTextBox.Text = _titleObject.StartEvent.ParentEvent.TitleObject.Name;
            }
            // The offset is shown for all three start types, measured from whichever event was
            // chosen above.
            this._startOffsetTextBox.Text = _titleObject.StartEvent.Offset.ToString();

            // Stop details only apply to looped objects, so a non-looped object leaves all three
            // stop fields blank.
            if (!_titleObject.IsLooped)
            {
                this._stopTypeTextBox.Text = "";
                this._stopObjectTextBox.Text = "";
                this._stopOffsetTextBox.Text = "";
            }
            else
            {
                // An endless loop has no stop event to describe. Only the type field is filled.
                if (_titleObject.IsEndless)
                {
                    this._stopTypeTextBox.Text = Strings.Endless;
                    this._stopObjectTextBox.Text = "";
                    this._stopOffsetTextBox.Text = "";
                }
                else
                {
                    // Same Absolute / relative-to-start / relative-to-stop rule as the start
                    // group, applied to StopEvent.
                    if (_titleObject.StopEvent.ParentEvent == _titleObject.TitlesPage.StartEvent)
                    {
                        this._stopTypeTextBox.Text = Strings.Absolute;
                        this._stopObjectTextBox.Text = "";
                    }
                    else
                    {
                        if (_titleObject.StopEvent.ParentEvent.IsStartEvent)
                        {
                            this._stopTypeTextBox.Text = Strings.RelativeToStart;
                        }
                        else
                        {
                            this._stopTypeTextBox.Text = Strings.RelativeToStop;
                        }

                        this._stopObjectTextBox.Text = _titleObject.StopEvent.ParentEvent.TitleObject.Name;
                    }
                    this._stopOffsetTextBox.Text = _titleObject.StopEvent.Offset.ToString();
                }
            }
        }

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
        /// Builds two group boxes, start above stop. Each holds a three-row grid of type, object
        /// and offset. The type and object boxes span three columns, and every value box is
        /// read-only. Texts and sizes come from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimelineForm));
            this._startGroupBox = new System.Windows.Forms.GroupBox();
            this._startTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._startTypeLabel = new System.Windows.Forms.Label();
            this._startOffsetLabel = new System.Windows.Forms.Label();
            this._startOffsetTextBox = new System.Windows.Forms.TextBox();
            this._startObjectLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this._startTypeTextBox = new System.Windows.Forms.TextBox();
            this._startObjectTextBox = new System.Windows.Forms.TextBox();
            this._stopGroupBox = new System.Windows.Forms.GroupBox();
            this._stopTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._stopTypeLabel = new System.Windows.Forms.Label();
            this._stopOffsetLabel = new System.Windows.Forms.Label();
            this._stopOffsetTextBox = new System.Windows.Forms.TextBox();
            this._stopObjectLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this._stopTypeTextBox = new System.Windows.Forms.TextBox();
            this._stopObjectTextBox = new System.Windows.Forms.TextBox();
            this._tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._startGroupBox.SuspendLayout();
            this._startTableLayoutPanel.SuspendLayout();
            this._stopGroupBox.SuspendLayout();
            this._stopTableLayoutPanel.SuspendLayout();
            this._tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _startGroupBox
            // 
            resources.ApplyResources(this._startGroupBox, "_startGroupBox");
            this._startGroupBox.Controls.Add(this._startTableLayoutPanel);
            this._startGroupBox.Name = "_startGroupBox";
            this._startGroupBox.TabStop = false;
            // 
            // _startTableLayoutPanel
            // 
            resources.ApplyResources(this._startTableLayoutPanel, "_startTableLayoutPanel");
            this._startTableLayoutPanel.Controls.Add(this._startTypeLabel, 0, 0);
            this._startTableLayoutPanel.Controls.Add(this._startOffsetLabel, 0, 2);
            this._startTableLayoutPanel.Controls.Add(this._startOffsetTextBox, 1, 2);
            this._startTableLayoutPanel.Controls.Add(this._startObjectLabel, 0, 1);
            this._startTableLayoutPanel.Controls.Add(this.label1, 2, 2);
            this._startTableLayoutPanel.Controls.Add(this._startTypeTextBox, 1, 0);
            this._startTableLayoutPanel.Controls.Add(this._startObjectTextBox, 1, 1);
            this._startTableLayoutPanel.Name = "_startTableLayoutPanel";
            // 
            // _startTypeLabel
            // 
            resources.ApplyResources(this._startTypeLabel, "_startTypeLabel");
            this._startTypeLabel.Name = "_startTypeLabel";
            // 
            // _startOffsetLabel
            // 
            resources.ApplyResources(this._startOffsetLabel, "_startOffsetLabel");
            this._startOffsetLabel.Name = "_startOffsetLabel";
            // 
            // _startOffsetTextBox
            // 
            resources.ApplyResources(this._startOffsetTextBox, "_startOffsetTextBox");
            this._startOffsetTextBox.Name = "_startOffsetTextBox";
            this._startOffsetTextBox.ReadOnly = true;
            // 
            // _startObjectLabel
            // 
            resources.ApplyResources(this._startObjectLabel, "_startObjectLabel");
            this._startObjectLabel.Name = "_startObjectLabel";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _startTypeTextBox
            // 
            this._startTableLayoutPanel.SetColumnSpan(this._startTypeTextBox, 3);
            resources.ApplyResources(this._startTypeTextBox, "_startTypeTextBox");
            this._startTypeTextBox.Name = "_startTypeTextBox";
            this._startTypeTextBox.ReadOnly = true;
            // 
            // _startObjectTextBox
            // 
            this._startTableLayoutPanel.SetColumnSpan(this._startObjectTextBox, 3);
            resources.ApplyResources(this._startObjectTextBox, "_startObjectTextBox");
            this._startObjectTextBox.Name = "_startObjectTextBox";
            this._startObjectTextBox.ReadOnly = true;
            // 
            // _stopGroupBox
            // 
            resources.ApplyResources(this._stopGroupBox, "_stopGroupBox");
            this._stopGroupBox.Controls.Add(this._stopTableLayoutPanel);
            this._stopGroupBox.Name = "_stopGroupBox";
            this._stopGroupBox.TabStop = false;
            // 
            // _stopTableLayoutPanel
            // 
            resources.ApplyResources(this._stopTableLayoutPanel, "_stopTableLayoutPanel");
            this._stopTableLayoutPanel.Controls.Add(this._stopTypeLabel, 0, 0);
            this._stopTableLayoutPanel.Controls.Add(this._stopOffsetLabel, 0, 2);
            this._stopTableLayoutPanel.Controls.Add(this._stopOffsetTextBox, 1, 2);
            this._stopTableLayoutPanel.Controls.Add(this._stopObjectLabel, 0, 1);
            this._stopTableLayoutPanel.Controls.Add(this.label2, 2, 2);
            this._stopTableLayoutPanel.Controls.Add(this._stopTypeTextBox, 1, 0);
            this._stopTableLayoutPanel.Controls.Add(this._stopObjectTextBox, 1, 1);
            this._stopTableLayoutPanel.Name = "_stopTableLayoutPanel";
            // 
            // _stopTypeLabel
            // 
            resources.ApplyResources(this._stopTypeLabel, "_stopTypeLabel");
            this._stopTypeLabel.Name = "_stopTypeLabel";
            // 
            // _stopOffsetLabel
            // 
            resources.ApplyResources(this._stopOffsetLabel, "_stopOffsetLabel");
            this._stopOffsetLabel.Name = "_stopOffsetLabel";
            // 
            // _stopOffsetTextBox
            // 
            resources.ApplyResources(this._stopOffsetTextBox, "_stopOffsetTextBox");
            this._stopOffsetTextBox.Name = "_stopOffsetTextBox";
            this._stopOffsetTextBox.ReadOnly = true;
            // 
            // _stopObjectLabel
            // 
            resources.ApplyResources(this._stopObjectLabel, "_stopObjectLabel");
            this._stopObjectLabel.Name = "_stopObjectLabel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _stopTypeTextBox
            // 
            this._stopTableLayoutPanel.SetColumnSpan(this._stopTypeTextBox, 3);
            resources.ApplyResources(this._stopTypeTextBox, "_stopTypeTextBox");
            this._stopTypeTextBox.Name = "_stopTypeTextBox";
            this._stopTypeTextBox.ReadOnly = true;
            // 
            // _stopObjectTextBox
            // 
            this._stopTableLayoutPanel.SetColumnSpan(this._stopObjectTextBox, 3);
            resources.ApplyResources(this._stopObjectTextBox, "_stopObjectTextBox");
            this._stopObjectTextBox.Name = "_stopObjectTextBox";
            this._stopObjectTextBox.ReadOnly = true;
            // 
            // _tableLayoutPanel1
            // 
            resources.ApplyResources(this._tableLayoutPanel1, "_tableLayoutPanel1");
            this._tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            this._tableLayoutPanel1.Controls.Add(this._startGroupBox, 0, 0);
            this._tableLayoutPanel1.Controls.Add(this._stopGroupBox, 0, 1);
            this._tableLayoutPanel1.Name = "_tableLayoutPanel1";
            // 
            // TimelineForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel1);
            this.Name = "TimelineForm";
            this._startGroupBox.ResumeLayout(false);
            this._startGroupBox.PerformLayout();
            this._startTableLayoutPanel.ResumeLayout(false);
            this._startTableLayoutPanel.PerformLayout();
            this._stopGroupBox.ResumeLayout(false);
            this._stopGroupBox.PerformLayout();
            this._stopTableLayoutPanel.ResumeLayout(false);
            this._stopTableLayoutPanel.PerformLayout();
            this._tableLayoutPanel1.ResumeLayout(false);
            this._tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion Private functions
    }
}
