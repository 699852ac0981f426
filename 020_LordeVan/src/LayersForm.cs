/*
 * Dialog that edits the ordered list of titles layers of MainForm.Project. Each list item keeps
 * its TitlesLayer in Tag, so the list itself holds the working copy until OK is pressed. Add,
 * modify and remove can be started from buttons, double activation or keys, and each of them first
 * clears the error mark. OK passes the layers in list order to Project.Init and keeps the dialog
 * open with the error shown if Init fails. Load and FormClosed read and write, under the current
 * user's registry key, the form layout, the list view state and the last folder used for title
 * projects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

namespace LordeVan
{
   ///////////////////////////////////////////////////////////////////////////
   // Implements the Projects Layers Properties Dialog Box

   internal class LayersForm : Form
   {
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
      private System.Windows.Forms.Button _okButton;
      private System.Windows.Forms.Button _cancelButton;
      private System.Windows.Forms.ListView _layersListView;
      private System.Windows.Forms.ColumnHeader columnHeader1;
      private System.Windows.Forms.Button _addButton;
      private System.Windows.Forms.Button _modifyButton;
      private System.Windows.Forms.Button _removeButton;
      /// <summary>
      /// One file dialog serves both adding and modifying, so its InitialDirectory carries the last
      /// chosen folder between the two and is saved when the form closes.
      /// </summary>
      private System.Windows.Forms.OpenFileDialog openTitleProjectDialog;
      /// <summary>
      /// Shows the error text from Project.Init next to the list; every user action clears it
      /// again.
      /// </summary>
      private System.Windows.Forms.ErrorProvider errorProvider1;

      public LayersForm()
      {
         InitializeComponent();

         errorProvider1.SetError(this._layersListView, String.Empty);

         foreach (TitlesLayer titlesLayer in MainForm.Project.TitlesLayers)
         {
            ListViewItem item = new ListViewItem(titlesLayer.Name);
            item.Tag = titlesLayer;
            this._layersListView.Items.Add(item);
         }

         // The minimum size is the outer panel's preferred size plus its margins and the form's
         // padding, so shrinking the form cannot clip the buttons or the list.
         Size proposedSize = this.tableLayoutPanel2.GetPreferredSize(new Size(0, 0));
         Size formSize = new Size(proposedSize.Width + this.tableLayoutPanel2.Margin.Horizontal + this.Padding.Horizontal, proposedSize.Height + this.tableLayoutPanel2.Margin.Vertical + this.Padding.Vertical);
         this.MinimumSize = formSize;
      }

      private void LayersForm_Load(object sender, System.EventArgs e)
      {
         FormSerializer.LoadForm(Program.SLRegistryKey + "\\ProjectPropertiesForm", this);

         FormSerializer.LoadListView(Program.SLRegistryKey + "\\ProjectPropertiesForm\\TitlesLayerListView", this._layersListView);

         using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
         {
            // If the value is missing, SLDataPath is used; if it is not a string, the as cast
            // gives null.
            openTitleProjectDialog.InitialDirectory = key.GetValue("TitleProjectDirectory", Program.SLDataPath) as string;
         }
      }

      private void LayersForm_FormClosed(object sender, FormClosedEventArgs e)
      {
         using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey))
         {
            // The folder is written only when it is set, because RegistryKey.SetValue rejects
            // null.
            if (this.openTitleProjectDialog.InitialDirectory != null)
            {
               key.SetValue("TitleProjectDirectory", this.openTitleProjectDialog.InitialDirectory);
            }
         }

         // The form and list view state are saved under the same key paths that LayersForm_Load
         // reads.
         FormSerializer.SaveForm(Program.SLRegistryKey + "\\ProjectPropertiesForm", this);

         FormSerializer.SaveListView(Program.SLRegistryKey + "\\ProjectPropertiesForm\\TitlesLayerListView", this._layersListView);
      }

      private void onOK(object sender, EventArgs e)
      {
         var layers = new List<TitlesLayer>();

         foreach (ListViewItem item in this._layersListView.Items)
         {
            // Every item is created with a TitlesLayer in Tag, and the list's current order,
            // including any sort by column, becomes the layer order.
            layers.Add(item.Tag as TitlesLayer);
         }

         if (!MainForm.Project.Init(layers.ToArray()))
         {
            errorProvider1.SetError(this._layersListView, MainForm.Project.LastErrorString);
            // The dialog stays open to show the error.
            DialogResult = DialogResult.None;
            return;
         }
         // The OK button has no DialogResult of its own, so setting the form's DialogResult here
         // is what closes the modal dialog.
         DialogResult = DialogResult.OK;
      }

      private void _addButton_Click(object sender, EventArgs e)
      {
         errorProvider1.SetError(this._layersListView, String.Empty);

         AddLayer();
      }

      private void _modifyButton_Click(object sender, EventArgs e)
      {
         errorProvider1.SetError(this._layersListView, String.Empty);

         ModifyLayer();
      }

      private void _removeButton_Click(object sender, EventArgs e)
      {
         errorProvider1.SetError(this._layersListView, String.Empty);

         RemoveLayers();
      }

      /////////////////////////////////////////////////////////////////////////
      // Update the state of the _modidyButton and _removeButton controls 
      // whether or not the selected items are valid

      private void _layersListView_SelectedIndexChanged(object sender, EventArgs e)
      {
         errorProvider1.SetError(this._layersListView, String.Empty);

         // Modify works on a single item, while remove works on any non-empty selection.
         this._modifyButton.Enabled = (this._layersListView.SelectedItems.Count == 1);
         this._removeButton.Enabled = (this._layersListView.SelectedItems.Count > 0);
      }

      private void _layersListView_ItemActivate(object sender, EventArgs e)
      {
         errorProvider1.SetError(this._layersListView, String.Empty);

         ModifyLayer();
      }

      private void _layersListView_KeyDown(object sender, KeyEventArgs e)
      {
         errorProvider1.SetError(this._layersListView, String.Empty);

         // Alt and Shift combinations are ignored, and of the Ctrl combinations only Ctrl+A acts,
         // selecting every item.
         if (e.Alt || e.Shift)
         {
            return;
         }

         if (e.Control)
         {
            if (e.KeyCode == Keys.A)
            {
               foreach (ListViewItem item in this._layersListView.Items)
               {
                  item.Selected = true;
               }
            }

            return;
         }

         if (e.KeyCode == Keys.Insert)
         {
            AddLayer();
            return;
         }

         if (e.KeyCode == Keys.Space)
         {
            ModifyLayer();
            return;
         }

         if (e.KeyCode == Keys.Delete)
         {
            RemoveLayers();
            return;
         }
      }

      private void RemoveLayers()
      {
         if (this._layersListView.SelectedItems.Count < 1)
         {
            return;
         }

         DialogResult result = System.Windows.Forms.MessageBox.Show(this, Resources.Messages.RemoveLayers, Resources.Captions.RemoveLayers, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
         if (result != DialogResult.Yes)
         {
            return;
         }

         // The first selected item is removed each time because SelectedItems shrinks with every
         // removal, and a foreach loop over it would change the collection while enumerating it.
         while (this._layersListView.SelectedItems.Count > 0)
         {
            this._layersListView.Items.Remove(this._layersListView.SelectedItems[0]);
         }

         this._okButton.Enabled = true;
      }


      private void ModifyLayer()
      {
         if (this._layersListView.SelectedItems.Count < 1)
         {
            return;
         }

         ListViewItem item = this._layersListView.SelectedItems[0];
         TitlesLayer titlesLayer = item.Tag as TitlesLayer;

         // The dialog opens with the current layer's file name already filled in.
         this.openTitleProjectDialog.FileName = System.IO.Path.GetFileName(titlesLayer.TitleProjectFile);

         if (this.openTitleProjectDialog.ShowDialog(this) != DialogResult.OK)
         {
            return;
         }

         // The next browse starts in the chosen file's folder, or in SLDataPath when the name or
         // its folder is empty.
         openTitleProjectDialog.InitialDirectory = String.IsNullOrEmpty(openTitleProjectDialog.FileName) ? Program.SLDataPath : String.IsNullOrEmpty(System.IO.Path.GetDirectoryName(openTitleProjectDialog.FileName)) ? Program.SLDataPath : System.IO.Path.GetDirectoryName(openTitleProjectDialog.FileName);

         // A new TitlesLayer replaces the old one only when the path differs by ordinal
         // comparison; its name is the file name without extension, so a file named
         // Intro.SLTitleProj gives Intro.
         if (titlesLayer.TitleProjectFile != this.openTitleProjectDialog.FileName)
         {
            titlesLayer = new TitlesLayer(System.IO.Path.GetFileNameWithoutExtension(this.openTitleProjectDialog.FileName), this.openTitleProjectDialog.FileName);
            item.Tag = titlesLayer;
            item.Text = titlesLayer.Name;

            this._okButton.Enabled = true;
         }
      }

      private void AddLayer()
      {
         this.openTitleProjectDialog.FileName = "";

         if (this.openTitleProjectDialog.ShowDialog(this) != DialogResult.OK)
         {
            return;
         }

         openTitleProjectDialog.InitialDirectory = String.IsNullOrEmpty(openTitleProjectDialog.FileName) ? Program.SLDataPath : String.IsNullOrEmpty(System.IO.Path.GetDirectoryName(openTitleProjectDialog.FileName)) ? Program.SLDataPath : System.IO.Path.GetDirectoryName(openTitleProjectDialog.FileName);

         this.openTitleProjectDialog.InitialDirectory = System.IO.Path.GetDirectoryName(this.openTitleProjectDialog.FileName);
         // The selection is cleared so that only the new item ends up selected and focused.
         this._layersListView.SelectedItems.Clear();

         TitlesLayer titlesLayer = new TitlesLayer(System.IO.Path.GetFileNameWithoutExtension(this.openTitleProjectDialog.FileName), this.openTitleProjectDialog.FileName);
         ListViewItem item = new ListViewItem(titlesLayer.Name);
         item.Tag = titlesLayer;
         this._layersListView.Items.Add(item);
         item.Selected = true;
         item.Focused = true;
         item.EnsureVisible();

         this._okButton.Enabled = true;
      }

      private void _layersListView_ColumnClick(object sender, ColumnClickEventArgs e)
      {
         errorProvider1.SetError(this._layersListView, String.Empty);

         // Setting ListViewItemSorter makes the list view sort at once; a new comparer for the
         // clicked column index is made on each click.
         this._layersListView.ListViewItemSorter = new ListViewItemComparer(e.Column);
      }

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            // The container holds errorProvider1, which is created with it in InitializeComponent.
            components.Dispose();
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the controls, reads their text and layout from the form's resources, and wires the
      /// events. The Cancel button carries DialogResult.Cancel and so closes the dialog without a
      /// handler, while OK goes through onOK.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayersForm));
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         this._layersListView = new System.Windows.Forms.ListView();
         this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
         this._addButton = new System.Windows.Forms.Button();
         this._modifyButton = new System.Windows.Forms.Button();
         this._removeButton = new System.Windows.Forms.Button();
         this._okButton = new System.Windows.Forms.Button();
         this._cancelButton = new System.Windows.Forms.Button();
         this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
         this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
         this.openTitleProjectDialog = new System.Windows.Forms.OpenFileDialog();
         this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
         this.tableLayoutPanel1.SuspendLayout();
         this.tableLayoutPanel2.SuspendLayout();
         this.tableLayoutPanel3.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
         this.SuspendLayout();
         // 
         // tableLayoutPanel1
         // 
         resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
         this.tableLayoutPanel1.Controls.Add(this._layersListView, 0, 0);
         this.tableLayoutPanel1.Controls.Add(this._addButton, 1, 0);
         this.tableLayoutPanel1.Controls.Add(this._modifyButton, 1, 1);
         this.tableLayoutPanel1.Controls.Add(this._removeButton, 1, 2);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         // 
         // _layersListView
         // 
         this._layersListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
         resources.ApplyResources(this._layersListView, "_layersListView");
         this.errorProvider1.SetError(this._layersListView, resources.GetString("_layersListView.Error"));
         this._layersListView.FullRowSelect = true;
         this._layersListView.HideSelection = false;
         this.errorProvider1.SetIconPadding(this._layersListView, ((int)(resources.GetObject("_layersListView.IconPadding"))));
         this._layersListView.Name = "_layersListView";
         this.tableLayoutPanel1.SetRowSpan(this._layersListView, 4);
         this._layersListView.ShowItemToolTips = true;
         this._layersListView.UseCompatibleStateImageBehavior = false;
         this._layersListView.View = System.Windows.Forms.View.Details;
         this._layersListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._layersListView_ColumnClick);
         this._layersListView.ItemActivate += new System.EventHandler(this._layersListView_ItemActivate);
         this._layersListView.SelectedIndexChanged += new System.EventHandler(this._layersListView_SelectedIndexChanged);
         this._layersListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this._layersListView_KeyDown);
         // 
         // columnHeader1
         // 
         resources.ApplyResources(this.columnHeader1, "columnHeader1");
         // 
         // _addButton
         // 
         resources.ApplyResources(this._addButton, "_addButton");
         this._addButton.Name = "_addButton";
         this._addButton.UseVisualStyleBackColor = true;
         this._addButton.Click += new System.EventHandler(this._addButton_Click);
         // 
         // _modifyButton
         // 
         resources.ApplyResources(this._modifyButton, "_modifyButton");
         this._modifyButton.Name = "_modifyButton";
         this._modifyButton.UseVisualStyleBackColor = true;
         this._modifyButton.Click += new System.EventHandler(this._modifyButton_Click);
         // 
         // _removeButton
         // 
         resources.ApplyResources(this._removeButton, "_removeButton");
         this._removeButton.Name = "_removeButton";
         this._removeButton.UseVisualStyleBackColor = true;
         this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
         // 
         // _okButton
         // 
         resources.ApplyResources(this._okButton, "_okButton");
         this._okButton.Name = "_okButton";
         this._okButton.UseVisualStyleBackColor = true;
         this._okButton.Click += new System.EventHandler(this.onOK);
         // 
         // _cancelButton
         // 
         resources.ApplyResources(this._cancelButton, "_cancelButton");
         this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this._cancelButton.Name = "_cancelButton";
         this._cancelButton.UseVisualStyleBackColor = true;
         // 
         // tableLayoutPanel2
         // 
         resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
         this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
         this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 1);
         this.tableLayoutPanel2.Name = "tableLayoutPanel2";
         // 
         // tableLayoutPanel3
         // 
         resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
         this.tableLayoutPanel3.Controls.Add(this._okButton, 1, 0);
         this.tableLayoutPanel3.Controls.Add(this._cancelButton, 2, 0);
         this.tableLayoutPanel3.Name = "tableLayoutPanel3";
         // 
         // openTitleProjectDialog
         // 
         this.openTitleProjectDialog.DefaultExt = "SLTitleProj";
         resources.ApplyResources(this.openTitleProjectDialog, "openTitleProjectDialog");
         // 
         // errorProvider1
         // 
         this.errorProvider1.ContainerControl = this;
         // 
         // LayersForm
         // 
         this.AcceptButton = this._okButton;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this._cancelButton;
         this.Controls.Add(this.tableLayoutPanel2);
         this.Name = "LayersForm";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LayersForm_FormClosed);
         this.Load += new System.EventHandler(this.LayersForm_Load);
         this.tableLayoutPanel1.ResumeLayout(false);
         this.tableLayoutPanel1.PerformLayout();
         this.tableLayoutPanel2.ResumeLayout(false);
         this.tableLayoutPanel2.PerformLayout();
         this.tableLayoutPanel3.ResumeLayout(false);
         this.tableLayoutPanel3.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
         this.ResumeLayout(false);
      }
   }
}
