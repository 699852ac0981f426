/*
 * A user control for one video input line. A check box turns live input on or off in the project's
 * video player, a button opens the player's configuration for that input and shows its name, and a
 * combo box lists the player's audio lines so one can be chosen for this input. Init reads the
 * current state from MainForm.Project.VideoPlayer, cast with as to a live interface and an audio
 * interface. The check box handler writes the enable flag to the player at once, while Apply
 * commits the enables and the audio choice and records the line in the project. With a video
 * processor device the audio list stays empty and disabled, and Apply does nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using LordeVan.Resources;
using SLTMPlaybackLib;

namespace LordeVan {
    internal class InputControl : System.Windows.Forms.UserControl {
        /// <summary>
        /// Input numbering starts at 1; Init uses InputLine - 1 as the zero-based slot when reading
        /// the project's stored audio line.
        /// </summary>
        private int _inputLine = 1;
        private ISLTMLive4VideoPlayer _sltmLive4VideoPlayer;
        private ISLTMAudio4VideoPlayer _sltmAudio4VideoPlayer;

        internal InputControl() {
            InitializeComponent();
            // An empty string removes the error icon; every handler starts the same way, so an old
            // error disappears before a new attempt.
            errorProvider1.SetError(_audioComboBox, string.Empty);
        }

        /// <summary>
        /// Chooses which live input of the player this control reads, toggles and configures, so it
        /// must be set before Init.
        /// </summary>
        [Category("Input properties"), Description("Get/Set video type."), Browsable(true)]
        public SLTMVPVideoLineType VideoType { get; set; }

        /// <summary>
        /// Passed to AssignLine in Apply, and its integer value minus one is the project slot given
        /// to SetAudioLine, so value 1 maps to slot 0.
        /// </summary>
        [Category("Input properties"), Description("Get/Set audio type."), Browsable(true)]
        public SLTMVPAudioVolumeType AudioType { get; set; }

        [Category("Input properties"), Description("Get/Set input line number."), Browsable(true)]
        public int InputLine {
            get {
                return _inputLine;
            }
            // The setter also relabels the check box, so 2 gives "Input 2".
            set {
                _inputLine = value;
                _inputCheckBox.Text = string.Format("Input {0}", value);
            }
        }

        /// <summary>
        /// Reads the player's state into the controls and can be called again to refresh them.
        /// Errors are shown on the combo box instead of thrown.
        /// </summary>
        internal void Init() {
            // Проверим - возможно, нам придется менять формат видео
            _sltmLive4VideoPlayer = MainForm.Project.VideoPlayer as ISLTMLive4VideoPlayer;
            _sltmAudio4VideoPlayer = MainForm.Project.VideoPlayer as ISLTMAudio4VideoPlayer;
            try {
                // A nonzero value from get_EnableLive means the input is enabled. Assigning
                // Checked here fires CheckedChanged when the value differs, which writes the same
                // flag back and fills the audio list.
                _inputCheckBox.Checked = _sltmLive4VideoPlayer.get_EnableLive(VideoType) != 0;
                // Имя выбранного входа
                if (_inputCheckBox.Checked) {
                    if (MainForm.Project.VideoDevice == VideoDeviceType.VideoProcessor) {
                        _inputButton.Text = _sltmLive4VideoPlayer[VideoType];
                        _inputButton.Enabled = true;
                        _audioComboBox.Enabled = false;
                        _audioComboBox.Items.Clear();
                    } else {
                        // Имя выбранного входа
                        _inputButton.Text = _sltmLive4VideoPlayer[VideoType];
                        _inputButton.Enabled = true;
                        // заполним список
                        _audioComboBox.Items.Clear();
                        // Player line i becomes item i, so the combo box SelectedIndex is the
                        // player's line number.
                        int lineCount = _sltmAudio4VideoPlayer.LineCount;
                        for (int i = 0; i < lineCount; i++) {
                            _audioComboBox.Items.Add(_sltmAudio4VideoPlayer[i]);
                        }
                        _audioComboBox.Enabled = true;
                        // выделим текущий аудиовход
                        if (_audioComboBox.Items.Count > 0) {
                            int audioIndex = MainForm.Project.GetAudioLine(InputLine - 1);
                            // A stored index outside the list, such as -1 or a value equal to the
                            // item count, falls back to the first line.
                            if (audioIndex < 0 || audioIndex >= _audioComboBox.Items.Count) {
                                _audioComboBox.SelectedIndex = 0;
                            } else {
                                _audioComboBox.SelectedIndex = audioIndex;
                            }
                        }
                    }
                } else {
                    _inputButton.Text = string.Empty;
                    _inputButton.Enabled = false;
                    _audioComboBox.Items.Clear();
                    _audioComboBox.Enabled = false;
                }
            } catch (Exception ex) {
                // The controls stay as far as the update got before the failure, and the formatted
                // message appears beside the audio combo box.
                string errorMessage = string.Format(Messages.ApplyChangesFailed, ex.Message);
                errorProvider1.SetError(_audioComboBox, errorMessage);
            }
        }

        /// <summary>
        /// Commits this input's settings only when it is enabled and the device is not a video
        /// processor. Unlike the other handlers, it shows the error and then rethrows, so the
        /// caller learns that applying failed.
        /// </summary>
        internal void Apply() {
            errorProvider1.SetError(_audioComboBox, string.Empty);
            if (_inputCheckBox.Checked && MainForm.Project.VideoDevice != VideoDeviceType.VideoProcessor) {
                try {
                    // Commits the enable flags that the check box handler already passed to the
                    // player.
                    _sltmLive4VideoPlayer.ApplyEnables();
                    _sltmAudio4VideoPlayer.AssignLine(AudioType, _audioComboBox.SelectedIndex);
                    // поставим на запись в проекте
                    MainForm.Project.SetAudioLine(((int)AudioType - 1), _audioComboBox.SelectedIndex);
                } catch (Exception ex) {
                    string errorMessage = string.Format(Messages.ApplyChangesFailed, ex.Message);
                    errorProvider1.SetError(_audioComboBox, errorMessage);
                    throw;
                }
            }
        }

        /// <summary>
        /// Pushes the new enable flag to the player immediately, then refreshes the button and
        /// audio list in the same way as Init. In the enabled, non-processor branch items are
        /// appended to the existing list without clearing it first.
        /// </summary>
        private void _inputCheckBox_CheckedChanged(object sender, EventArgs e) {
            errorProvider1.SetError(_audioComboBox, string.Empty);
            try {
                _sltmLive4VideoPlayer.set_EnableLive(VideoType, _inputCheckBox.Checked ? 1 : 0);
                if (_inputCheckBox.Checked) {
                    if (MainForm.Project.VideoDevice == VideoDeviceType.VideoProcessor) {
                        _inputButton.Text = _sltmLive4VideoPlayer[VideoType];
                        _inputButton.Enabled = true;
                        _audioComboBox.Enabled = false;
                        _audioComboBox.Items.Clear();
                    } else {
                        // Имя выбранного входа
                        _inputButton.Text = _sltmLive4VideoPlayer[VideoType];
                        _inputButton.Enabled = true;
                        // заполним список
                        int lineCount = _sltmAudio4VideoPlayer.LineCount;
                        for (int i = 0; i < lineCount; i++) {
                            _audioComboBox.Items.Add(_sltmAudio4VideoPlayer[i]);
                        }
                        _audioComboBox.Enabled = true;
                        // выделим текущий аудиовход
                        if (_audioComboBox.Items.Count > 0) {
                            int audioIndex = MainForm.Project.GetAudioLine(InputLine - 1);
                            if (audioIndex < 0 || audioIndex >= _audioComboBox.Items.Count) {
                                _audioComboBox.SelectedIndex = 0;
                            } else {
                                _audioComboBox.SelectedIndex = audioIndex;
                            }
                        }
                    }
                } else {
                    _inputButton.Text = string.Empty;
                    _inputButton.Enabled = false;
                    _audioComboBox.Items.Clear();
                    _audioComboBox.Enabled = false;
                }
            } catch (Exception ex) {
                string errorMessage = string.Format(Messages.ApplyChangesFailed, ex.Message);
                errorProvider1.SetError(_audioComboBox, errorMessage);
            }
        }

        private void _inputButton_Click(object sender, EventArgs e) {
            errorProvider1.SetError(_audioComboBox, string.Empty);
            try {
                // Opens the player's configuration for this input, passing this control's window
                // handle as a 32-bit int. The button is then relabelled with the possibly changed
                // input name.
                _sltmLive4VideoPlayer.ConfigureLive(VideoType, Handle.ToInt32());
                _inputButton.Text = _sltmLive4VideoPlayer[VideoType];
            } catch (Exception ex) {
                string errorMessage = string.Format(Messages.ApplyChangesFailed, ex.Message);
                errorProvider1.SetError(_audioComboBox, errorMessage);
            }
        }

        private void _audioComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // Picking another audio line clears any earlier error.
            errorProvider1.SetError(_audioComboBox, string.Empty);
        }

        #region Component Designer generated code
        
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputControl));
			this._inputCheckBox = new System.Windows.Forms.CheckBox();
			this._inputButton = new System.Windows.Forms.Button();
			this._audioComboBox = new System.Windows.Forms.ComboBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// _inputCheckBox
			// 
			resources.ApplyResources(this._inputCheckBox, "_inputCheckBox");
			this._inputCheckBox.Name = "_inputCheckBox";
			this._inputCheckBox.UseVisualStyleBackColor = true;
			this._inputCheckBox.CheckedChanged += new System.EventHandler(this._inputCheckBox_CheckedChanged);
			// 
			// _inputButton
			// 
			resources.ApplyResources(this._inputButton, "_inputButton");
			this._inputButton.Name = "_inputButton";
			this._inputButton.UseVisualStyleBackColor = true;
			this._inputButton.Click += new System.EventHandler(this._inputButton_Click);
			// 
			// _audioComboBox
			// 
			this._audioComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.errorProvider1.SetError(this._audioComboBox, resources.GetString("_audioComboBox.Error"));
			this._audioComboBox.FormattingEnabled = true;
			this.errorProvider1.SetIconPadding(this._audioComboBox, ((int)(resources.GetObject("_audioComboBox.IconPadding"))));
			resources.ApplyResources(this._audioComboBox, "_audioComboBox");
			this._audioComboBox.Name = "_audioComboBox";
			this._audioComboBox.SelectedIndexChanged += new System.EventHandler(this._audioComboBox_SelectedIndexChanged);
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// InputControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._audioComboBox);
			this.Controls.Add(this._inputButton);
			this.Controls.Add(this._inputCheckBox);
			this.Name = "InputControl";
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.CheckBox _inputCheckBox;
        private System.Windows.Forms.Button _inputButton;
        private System.Windows.Forms.ComboBox _audioComboBox;
        /// <summary>
        /// Every error this control shows, whatever its source, is attached to the audio combo box.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
