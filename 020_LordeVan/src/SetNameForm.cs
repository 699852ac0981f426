/*
 * Asks the user for a name and accepts it only when it is non-empty and no item of the ListView
 * given as ObjectList has the same text. A rejected name is shown as an error on the text box, and
 * the dialog stays open.
 */
using LordeVan.Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace LordeVan
{
	internal class SetNameForm : Form
	{
		private IContainer components = null;

		private Button _okButton;

		private Label _directoryLabel;

		private TextBox _nameTextBox;

		private Button _cancelButton;

		private ErrorProvider errorProvider1;

		public SetNameForm(string caption)
		{
			this.InitializeComponent();
			this.errorProvider1.SetError(this._nameTextBox, string.Empty);
			this.Text = caption;
		}

		private void onLoad(object sender, EventArgs e)
		{
			this.errorProvider1.SetError(this._nameTextBox, string.Empty);
			this._nameTextBox.Select();
		}

		internal string ObjectName
		{
			get
			{
				return this._nameTextBox.Text;
			}
			set
			{
				this._nameTextBox.Text = value;
			}
		}

		/// <summary>
		/// Must be set by the caller before OK is pressed; while it is null, every OK shows an
		/// internal error.
		/// </summary>
		internal ListView ObjectList { get; set; }

		/// <summary>
		/// OK closes the dialog only when the name is accepted; on an error it stays open and shows
		/// it.
		/// </summary>
		private void onOK(object sender, EventArgs e)
		{
			// The OK button has no DialogResult of its own, so each branch sets it; None keeps the
			// dialog open.
			if (this.ObjectList == null)
			{
				this.errorProvider1.SetError(this._nameTextBox, "Internal error: Not defined list view.");
				this.DialogResult = DialogResult.None;
			}
			else if (string.IsNullOrEmpty(this._nameTextBox.Text))
			{
				this.errorProvider1.SetError(this._nameTextBox, Messages.NameEmpty);
				this.DialogResult = DialogResult.None;
			}
			else
			{
				// A name equal to an item's name in the list view counts as a duplicate.
				if (!this.ObjectList.Items.Cast<ListViewItem>().Any(item => item.Text == this._nameTextBox.Text))
				{
					this.DialogResult = DialogResult.OK;
					return;
				}
				this.errorProvider1.SetError(this._nameTextBox, string.Format(Messages.DuplicateName, this._nameTextBox.Text));
				this.DialogResult = DialogResult.None;
			}
		}

		private void _nameTextBox_TextChanged(object sender, EventArgs e)
		{
			// Typing clears any shown error, so a rejected name stays marked only until it is
			// edited.
			this.errorProvider1.SetError(this._nameTextBox, string.Empty);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SetNameForm));
			this._okButton = new Button();
			this._directoryLabel = new Label();
			this._nameTextBox = new TextBox();
			this._cancelButton = new Button();
			this.errorProvider1 = new ErrorProvider(this.components);
			((ISupportInitialize)this.errorProvider1).BeginInit();
			this.SuspendLayout();
			resources.ApplyResources(this._okButton, "_okButton");
			this._okButton.Name = "_okButton";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new EventHandler(this.onOK);
			resources.ApplyResources(this._directoryLabel, "_directoryLabel");
			this._directoryLabel.Name = "_directoryLabel";
			this.errorProvider1.SetError(this._nameTextBox, resources.GetString("_nameTextBox.Error"));
			this.errorProvider1.SetIconPadding(this._nameTextBox, (int)resources.GetObject("_nameTextBox.IconPadding"));
			resources.ApplyResources(this._nameTextBox, "_nameTextBox");
			this._nameTextBox.Name = "_nameTextBox";
			this._nameTextBox.TextChanged += new EventHandler(this._nameTextBox_TextChanged);
			resources.ApplyResources(this._cancelButton, "_cancelButton");
			this._cancelButton.DialogResult = DialogResult.Cancel;
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.UseVisualStyleBackColor = true;
			this.errorProvider1.ContainerControl = this;
			this.AcceptButton = this._okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._cancelButton;
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._nameTextBox);
			this.Controls.Add(this._directoryLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = nameof(SetNameForm);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new EventHandler(this.onLoad);
			((ISupportInitialize)this.errorProvider1).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
