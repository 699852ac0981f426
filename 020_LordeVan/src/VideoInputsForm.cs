/*
 * Dialog holding six input controls, one per live video line, each with its matching audio type.
 * Each control is initialised after the designer code builds it. OK applies all six in order and
 * closes only if none throws; Cancel closes without applying.
 */
using System;
using System.Windows.Forms;
namespace LordeVan
{
	class VideoInputsForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private InputControl inputControl1;
		private InputControl inputControl2;
		private InputControl inputControl3;
		private InputControl inputControl6;
		private InputControl inputControl5;
		private InputControl inputControl4;
		private Button _okButton;
		private Button _cancelButton;
		
		public VideoInputsForm()
		{
			InitializeComponent();
			
			// Init must follow InitializeComponent, which sets each control's line number and its
			// audio and video types.
			inputControl1.Init();
			inputControl2.Init();
			inputControl3.Init();
			inputControl4.Init();
			inputControl5.Init();
			inputControl6.Init();
		}
		
		private void _okButtonClicked(object sender, EventArgs e)
		{
			// Inputs apply in order. If one throws, the earlier ones stay applied and the dialog
			// stays open.
			try {
				inputControl1.Apply();
				inputControl2.Apply();
				inputControl3.Apply();
				inputControl4.Apply();
				inputControl5.Apply();
				inputControl6.Apply();
				// Setting DialogResult on a modal form closes it.
				DialogResult = DialogResult.OK;
			} catch ( Exception ) {
				DialogResult = DialogResult.None;
			}
		}
		
		protected override void Dispose( bool disposing )
		{
			if ( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VideoInputsForm));
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this.inputControl6 = new LordeVan.InputControl();
			this.inputControl5 = new LordeVan.InputControl();
			this.inputControl4 = new LordeVan.InputControl();
			this.inputControl3 = new LordeVan.InputControl();
			this.inputControl2 = new LordeVan.InputControl();
			this.inputControl1 = new LordeVan.InputControl();
			this.SuspendLayout();
			// 
			// _okButton
			// 
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButtonClicked);
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			// 
			// inputControl6
			// 
			this.inputControl6.AudioType = SLTMPlaybackLib.SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo6;
			this.inputControl6.InputLine = 6;
			resources.ApplyResources(this.inputControl6, "inputControl6");
			this.inputControl6.Name = "inputControl6";
			this.inputControl6.VideoType = SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live6;
			// 
			// inputControl5
			// 
			this.inputControl5.AudioType = SLTMPlaybackLib.SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo5;
			this.inputControl5.InputLine = 5;
			resources.ApplyResources(this.inputControl5, "inputControl5");
			this.inputControl5.Name = "inputControl5";
			this.inputControl5.VideoType = SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live5;
			// 
			// inputControl4
			// 
			this.inputControl4.AudioType = SLTMPlaybackLib.SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo4;
			this.inputControl4.InputLine = 4;
			resources.ApplyResources(this.inputControl4, "inputControl4");
			this.inputControl4.Name = "inputControl4";
			this.inputControl4.VideoType = SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live4;
			// 
			// inputControl3
			// 
			this.inputControl3.AudioType = SLTMPlaybackLib.SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo3;
			this.inputControl3.InputLine = 3;
			resources.ApplyResources(this.inputControl3, "inputControl3");
			this.inputControl3.Name = "inputControl3";
			this.inputControl3.VideoType = SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live3;
			// 
			// inputControl2
			// 
			this.inputControl2.AudioType = SLTMPlaybackLib.SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo2;
			this.inputControl2.InputLine = 2;
			resources.ApplyResources(this.inputControl2, "inputControl2");
			this.inputControl2.Name = "inputControl2";
			this.inputControl2.VideoType = SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live2;
			// 
			// inputControl1
			// 
			this.inputControl1.AudioType = SLTMPlaybackLib.SLTMVPAudioVolumeType.SLTMVPAudio_LiveVideo1;
			this.inputControl1.InputLine = 1;
			resources.ApplyResources(this.inputControl1, "inputControl1");
			this.inputControl1.Name = "inputControl1";
			this.inputControl1.VideoType = SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live1;
			// 
			// VideoInputsForm
			// 
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this.inputControl6);
			this.Controls.Add(this.inputControl5);
			this.Controls.Add(this.inputControl4);
			this.Controls.Add(this.inputControl3);
			this.Controls.Add(this.inputControl2);
			this.Controls.Add(this.inputControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "VideoInputsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
