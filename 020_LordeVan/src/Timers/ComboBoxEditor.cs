/*
 * Shows a property-grid drop-down list for picking a value. EditValue gets the host's editor
 * service, has the subclass fill DataList through RetrieveDataList, shows the one shared ListBox,
 * and waits until the drop-down closes. A click on an item closes the drop-down. Escape marks the
 * edit as cancelled, so the original value comes back. Otherwise the subclass maps the selection
 * to the result through GetDataObjectSelected; a null result also keeps the original value.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Design = System.Windows.Forms.Design;

namespace LordeVan.Timers
{
	public abstract class ComboBoxEditor : UITypeEditor
	{
		/// <summary>
		/// Created once per editor and reused for every edit, so its items are cleared and refilled
		/// each time.
		/// </summary>
		readonly ListBox _listBox;
		bool _escKeyPressed;

		public ComboBoxEditor()
		{
			_listBox = new ListBox {BorderStyle = System.Windows.Forms.BorderStyle.None};
			_listBox.Click += this._listBox_Click;
			_listBox.PreviewKeyDown += new PreviewKeyDownEventHandler(this._listBox_PreviewKeyDown);
		}

		void _listBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Escape) {
				_escKeyPressed = true;
			}
		}

		void _listBox_Click(object sender, System.EventArgs e)
		{
			if (_editorService != null) {
				_editorService.CloseDropDown();
			}
		}
		
		protected ListBox ListBox {
			get { return _listBox; }
		}

		protected IList DataList { get; set; }

		void PopulateListBox(ITypeDescriptorContext context, object currentValue)
		{
			_listBox.Items.Clear();

			RetrieveDataList(context);

			if (DataList != null) {
				foreach (var data in DataList) {
					_listBox.Items.Add(data);
				}
				if (currentValue != null) {
					_listBox.SelectedItem = currentValue;
				}
			}

			// Fits the list height to all its items.
			_listBox.Height = _listBox.PreferredHeight;
		}

		protected abstract object GetDataObjectSelected(ITypeDescriptorContext context);
		
		protected abstract void RetrieveDataList(ITypeDescriptorContext context);
		
		/// <summary>
		/// Kept in a field so the click handler can close the drop-down that EditValue opened.
		/// </summary>
		Design.IWindowsFormsEditorService _editorService;

		public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			if (context != null && provider != null)
			{
				_editorService = provider.GetService(typeof(Design.IWindowsFormsEditorService)) as Design.IWindowsFormsEditorService;
				if (_editorService != null)
				{
					PopulateListBox(context, value);
					
					_escKeyPressed = false;
					_editorService.DropDownControl(_listBox);

					if (!_escKeyPressed) {
						object newValue = GetDataObjectSelected(context);
						if (newValue != null) {
							return newValue;
						}
					}
				}
			}
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
