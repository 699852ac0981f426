/*
 * Modal progress dialog that downloads a list of photo files one by one as soon as it is shown,
 * advancing the bar per file and collecting error messages. Closing the dialog, by Cancel, Esc or
 * the window frame, sets a flag that the loop checks after each file. The source settings array
 * has the same layout that LoadFile.Decode returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BriviTor

{
    public class LoadPhotos : Form
    {
        List<string> loadFotos;
        string phsrc = "";
        string login = "";
        string password = "";
        string PhFolder = "players";
        string phdst = "";
        string msg = "";
        bool cancel = false;

        private System.ComponentModel.IContainer components = null;
        private ProgressBar progressBar1;
        private Button button1;

        /// <summary>
        /// PhotoSourcer is [base, login, password, folder]; with base "base/ " and folder
        /// "players", phsrc becomes "base/players/". The bar's maximum is the number of files, so
        /// it ends full when every file has been tried.
        /// </summary>
        public LoadPhotos(List<string> LoadFiles, string[] PhotoSourcer, string PhotoDestination)
        {
            InitializeComponent();
            if (LoadFiles == null || LoadFiles.Count == 0)
            {
                Close();
            }
            loadFotos = new List<string>(LoadFiles);
            PhFolder = PhotoSourcer?[3] ?? "players";
            phsrc = PhotoSourcer?[0].TrimEnd("/ ".ToCharArray()) + "/" + PhFolder + "/";
            login = PhotoSourcer?[1] ?? "";
            password = PhotoSourcer?[2] ?? ""; 
            phdst = PhotoDestination;
            progressBar1.Minimum = 0;
            progressBar1.Value = 0;
            progressBar1.Maximum = loadFotos.Count;
        }

        private void LoadPhotos_Shown(object sender, EventArgs e)
        {
            foreach (string s in loadFotos)
            {
                string m;
                // Each name is fetched relative to the source folder and saved under the same name
                // in the destination folder; a failure adds a line to msg instead of stopping the
                // loop.
                if (!LoadFile.GetFile(phsrc + "/" + s, Path.Combine(phdst, s), login, password, out m))
                {
                    msg += s + ": " + m + "\r\n";
                }
                progressBar1.Value++;
                // Pumping messages here lets the bar repaint and a Cancel click or Esc be
                // processed between downloads; without it, cancel would not be seen until the loop
                // ends.
                Application.DoEvents();

                if (cancel)
                {
                    break;
                }

            }
            // After a cancel the collected errors are not shown.
            if (!string.IsNullOrEmpty(msg) && !cancel)
            {
                MessageBox.Show(this, msg, Text, MessageBoxButtons.OK);
            }
            Close();
        }

        /// <summary>
        /// Raised by Cancel, Esc or the close box, and also by the Close call after the loop, when
        /// setting the flag has no further effect.
        /// </summary>
        private void LoadPhotos_FormClosing(object sender, FormClosingEventArgs e)
        {
            cancel = true;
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
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(12, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(637, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(574, 41);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // LoadPhotos
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(661, 71);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadPhotos";
            this.Text = "LoadPhotos";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LoadPhotos_FormClosing);
            this.Shown += new System.EventHandler(this.LoadPhotos_Shown);
            this.ResumeLayout(false);

        }
    }
}
