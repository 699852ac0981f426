namespace LordeVan
{
    partial class TimelineForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LordeVan.TimelineForm));
            this._stopOffsetLabel = new System.Windows.Forms.Label();
            this._stopTypeComboBox = new System.Windows.Forms.ComboBox();
            this._tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._startGroupBox = new System.Windows.Forms.GroupBox();
            this._startTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._startTypeLabel = new System.Windows.Forms.Label();
            this._startOffsetLabel = new System.Windows.Forms.Label();
            this._startTypeComboBox = new System.Windows.Forms.ComboBox();
            this._startOffsetTextBox = new System.Windows.Forms.TextBox();
            this._startObjectLabel = new System.Windows.Forms.Label();
            this._startObjectComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this._stopGroupBox = new System.Windows.Forms.GroupBox();
            this._stopTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._stopTypeLabel = new System.Windows.Forms.Label();
            this._stopOffsetTextBox = new System.Windows.Forms.TextBox();
            this._stopObjectLabel = new System.Windows.Forms.Label();
            this._stopObjectComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this._applyButton = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this._tableLayoutPanel1.SuspendLayout();
            this._startGroupBox.SuspendLayout();
            this._startTableLayoutPanel.SuspendLayout();
            this._stopGroupBox.SuspendLayout();
            this._stopTableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // _stopOffsetLabel
            // 
            resources.ApplyResources(this._stopOffsetLabel, "_stopOffsetLabel");
            this._stopOffsetLabel.Name = "_stopOffsetLabel";
            // 
            // _stopTypeComboBox
            // 
            resources.ApplyResources(this._stopTypeComboBox, "_stopTypeComboBox");
            this._stopTableLayoutPanel.SetColumnSpan(this._stopTypeComboBox, 3);
            this._stopTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.errorProvider1.SetError(this._stopTypeComboBox, resources.GetString("_stopTypeComboBox.Error"));
            this._stopTypeComboBox.FormattingEnabled = true;
            this.errorProvider1.SetIconPadding(this._stopTypeComboBox, ((int)(resources.GetObject("_stopTypeComboBox.IconPadding"))));
            this._stopTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("_stopTypeComboBox.Items"),
            resources.GetString("_stopTypeComboBox.Items1"),
            resources.GetString("_stopTypeComboBox.Items2"),
            resources.GetString("_stopTypeComboBox.Items3")});
            this._stopTypeComboBox.Name = "_stopTypeComboBox";
            this._stopTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.onStopTypeChanged);
            this._stopTypeComboBox.Validated += new System.EventHandler(this._stopTypeComboBox_Validated);
            // 
            // _tableLayoutPanel1
            // 
            this._tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._tableLayoutPanel1, "_tableLayoutPanel1");
            this._tableLayoutPanel1.Controls.Add(this._startGroupBox, 0, 0);
            this._tableLayoutPanel1.Controls.Add(this._stopGroupBox, 0, 1);
            this._tableLayoutPanel1.Controls.Add(this._applyButton, 0, 2);
            this._tableLayoutPanel1.Name = "_tableLayoutPanel1";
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
            this._startTableLayoutPanel.Controls.Add(this._startTypeComboBox, 1, 0);
            this._startTableLayoutPanel.Controls.Add(this._startOffsetTextBox, 1, 2);
            this._startTableLayoutPanel.Controls.Add(this._startObjectLabel, 0, 1);
            this._startTableLayoutPanel.Controls.Add(this._startObjectComboBox, 1, 1);
            this._startTableLayoutPanel.Controls.Add(this.label1, 2, 2);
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
            // _startTypeComboBox
            // 
            resources.ApplyResources(this._startTypeComboBox, "_startTypeComboBox");
            this._startTableLayoutPanel.SetColumnSpan(this._startTypeComboBox, 3);
            this._startTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.errorProvider1.SetError(this._startTypeComboBox, resources.GetString("_startTypeComboBox.Error"));
            this._startTypeComboBox.FormattingEnabled = true;
            this.errorProvider1.SetIconPadding(this._startTypeComboBox, ((int)(resources.GetObject("_startTypeComboBox.IconPadding"))));
            this._startTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("_startTypeComboBox.Items"),
            resources.GetString("_startTypeComboBox.Items1"),
            resources.GetString("_startTypeComboBox.Items2")});
            this._startTypeComboBox.Name = "_startTypeComboBox";
            this._startTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.onStartTypeChanged);
            this._startTypeComboBox.Validated += new System.EventHandler(this._startTypeComboBox_Validated);
            // 
            // _startOffsetTextBox
            // 
            resources.ApplyResources(this._startOffsetTextBox, "_startOffsetTextBox");
            this.errorProvider1.SetError(this._startOffsetTextBox, resources.GetString("_startOffsetTextBox.Error"));
            this.errorProvider1.SetIconPadding(this._startOffsetTextBox, ((int)(resources.GetObject("_startOffsetTextBox.IconPadding"))));
            this._startOffsetTextBox.Name = "_startOffsetTextBox";
            this._startOffsetTextBox.TextChanged += new System.EventHandler(this._startOffsetTextBox_TextChanged);
            this._startOffsetTextBox.Leave += new System.EventHandler(this._startOffsetTextBox_Leave);
            this._startOffsetTextBox.Validated += new System.EventHandler(this._startOffsetTextBox_Validated);
            // 
            // _startObjectLabel
            // 
            resources.ApplyResources(this._startObjectLabel, "_startObjectLabel");
            this._startObjectLabel.Name = "_startObjectLabel";
            // 
            // _startObjectComboBox
            // 
            resources.ApplyResources(this._startObjectComboBox, "_startObjectComboBox");
            this._startTableLayoutPanel.SetColumnSpan(this._startObjectComboBox, 3);
            this._startObjectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._startObjectComboBox.FormattingEnabled = true;
            this._startObjectComboBox.Name = "_startObjectComboBox";
            this._startObjectComboBox.SelectedIndexChanged += new System.EventHandler(this._startObjectComboBox_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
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
            this._stopTableLayoutPanel.Controls.Add(this._stopTypeComboBox, 1, 0);
            this._stopTableLayoutPanel.Controls.Add(this._stopOffsetTextBox, 1, 2);
            this._stopTableLayoutPanel.Controls.Add(this._stopObjectLabel, 0, 1);
            this._stopTableLayoutPanel.Controls.Add(this._stopObjectComboBox, 1, 1);
            this._stopTableLayoutPanel.Controls.Add(this.label2, 2, 2);
            this._stopTableLayoutPanel.Name = "_stopTableLayoutPanel";
            // 
            // _stopTypeLabel
            // 
            resources.ApplyResources(this._stopTypeLabel, "_stopTypeLabel");
            this._stopTypeLabel.Name = "_stopTypeLabel";
            // 
            // _stopOffsetTextBox
            // 
            resources.ApplyResources(this._stopOffsetTextBox, "_stopOffsetTextBox");
            this.errorProvider1.SetError(this._stopOffsetTextBox, resources.GetString("_stopOffsetTextBox.Error"));
            this.errorProvider1.SetIconPadding(this._stopOffsetTextBox, ((int)(resources.GetObject("_stopOffsetTextBox.IconPadding"))));
            this._stopOffsetTextBox.Name = "_stopOffsetTextBox";
            this._stopOffsetTextBox.TextChanged += new System.EventHandler(this._stopOffsetTextBox_TextChanged);
            this._stopOffsetTextBox.Leave += new System.EventHandler(this._stopOffsetTextBox_Leave);
            this._stopOffsetTextBox.Validated += new System.EventHandler(this._stopOffsetTextBox_Validated);
            // 
            // _stopObjectLabel
            // 
            resources.ApplyResources(this._stopObjectLabel, "_stopObjectLabel");
            this._stopObjectLabel.Name = "_stopObjectLabel";
            // 
            // _stopObjectComboBox
            // 
            resources.ApplyResources(this._stopObjectComboBox, "_stopObjectComboBox");
            this._stopTableLayoutPanel.SetColumnSpan(this._stopObjectComboBox, 3);
            this._stopObjectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._stopObjectComboBox.FormattingEnabled = true;
            this._stopObjectComboBox.Name = "_stopObjectComboBox";
            this._stopObjectComboBox.SelectedIndexChanged += new System.EventHandler(this._stopObjectComboBox_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // _applyButton
            // 
            resources.ApplyResources(this._applyButton, "_applyButton");
            this._applyButton.Name = "_applyButton";
            this._applyButton.UseVisualStyleBackColor = true;
            this._applyButton.Click += new System.EventHandler(this._applyButton_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // TimelineForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.CloseButtonVisible = false;
            this.Controls.Add(this._tableLayoutPanel1);
            this.DockAreas = ((global::WeifenLuo.WinFormsUI.Docking.DockAreas)((((global::WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | global::WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
            | global::WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
            | global::WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Name = "TimelineForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TimelineForm_FormClosing);
            this.Load += new System.EventHandler(this.TimelineForm_Load);
            this._tableLayoutPanel1.ResumeLayout(false);
            this._tableLayoutPanel1.PerformLayout();
            this._startGroupBox.ResumeLayout(false);
            this._startGroupBox.PerformLayout();
            this._startTableLayoutPanel.ResumeLayout(false);
            this._startTableLayoutPanel.PerformLayout();
            this._stopGroupBox.ResumeLayout(false);
            this._stopGroupBox.PerformLayout();
            this._stopTableLayoutPanel.ResumeLayout(false);
            this._stopTableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label _stopOffsetLabel;
        private System.Windows.Forms.ComboBox _stopTypeComboBox;
        private System.Windows.Forms.TableLayoutPanel _stopTableLayoutPanel;
        private System.Windows.Forms.Label _stopTypeLabel;
        private System.Windows.Forms.TextBox _stopOffsetTextBox;
        private System.Windows.Forms.Label _stopObjectLabel;
        private System.Windows.Forms.ComboBox _stopObjectComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel1;
        private System.Windows.Forms.GroupBox _startGroupBox;
        private System.Windows.Forms.TableLayoutPanel _startTableLayoutPanel;
        private System.Windows.Forms.Label _startTypeLabel;
        private System.Windows.Forms.Label _startOffsetLabel;
        private System.Windows.Forms.ComboBox _startTypeComboBox;
        private System.Windows.Forms.TextBox _startOffsetTextBox;
        private System.Windows.Forms.Label _startObjectLabel;
        private System.Windows.Forms.ComboBox _startObjectComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox _stopGroupBox;
        private System.Windows.Forms.Button _applyButton;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
