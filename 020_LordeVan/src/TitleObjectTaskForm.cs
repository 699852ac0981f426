/*
 * Docked panel that edits where the selected template object takes its data: one data source and
 * column for the whole object (complex task), or a source chosen per element in a dialog (simple
 * task). It follows the parent form's selection through SelectedObjectChanged, subscribed on Load
 * and removed on FormClosing, and UpdateObjectInfo rebuilds every control from the newly selected
 * object. User edits only set IsModified, which enables the Apply button; ApplyChanges then writes
 * the chosen mode to the object. While controls are filled from code, _isChangingTitleObject keeps
 * their change handlers from marking the panel modified. The element list's column layout is
 * restored on Load and saved on closing under the same registry path.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace LordeVan
{
	/// <summary>
	/// Панель свойств объекта-шаблона - работы
	/// </summary>
	internal class TitleObjectTaskForm : WeifenLuo.WinFormsUI.Docking.DockContent
	{
		/// <summary>
		/// Класс-обёртка для хранения в списке
		/// </summary>
		private class LocalData
		{
			/// <summary>
			/// Wrapped so the source combo box can display Name (DisplayMember) while SelectedValue
			/// returns the DataSource itself (ValueMember "Value").
			/// </summary>
			private DataSource _dataSource;

			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="dataSource">источник данных</param>
			public LocalData(DataSource dataSource)
			{
				_dataSource = dataSource;
			}

			/// <summary>
			/// Имя источника данных
			/// </summary>
			public string Name
			{
				get { return _dataSource.Name; }
			}

			/// <summary>
			/// Источник данных
			/// </summary>
			public DataSource Value
			{
				get { return _dataSource; }
			}
		}


		private TemplatePropertiesForm _parentForm;		// родительская форма
		private TemplateTitleObject _titleObject;		// активный объект

		bool _isChangingTitleObject;	// признак, что идёт изменение активного объекта, в этом состоянии игнорируются события
										// об изменении исходного файла, количества записей и т.п.
		bool _isModified;               // модифицируемый ли объект

		
        private IContainer components;
        private TableLayoutPanel _tableLayoutPanel;
        private GroupBox _dataSourceGroupBox;
        private RadioButton _complexTaskRadioButton;
        private TableLayoutPanel _dataSourceTableLayoutPanel;
        private Label _dataSourceLabel;
        private ComboBox _columnComboBox;
        private Label _columnLabel;
        private ComboBox _sourceComboBox;
        private GroupBox groupBox1;
        private RadioButton _simpleTaskRadioButton;
        private TableLayoutPanel tableLayoutPanel1;
        private Button _setTaskButton;
        private ListView _elementsListView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Button _applyButton;


		/// <summary>
		/// Конструктор - создать объект формы	
		/// </summary>
		/// <param name="parentForm">родительская форма</param>
		public TitleObjectTaskForm(TemplatePropertiesForm parentForm)
		{
			InitializeComponent();
			// Scrolls the panel instead of squeezing its controls when the dock area is smaller
			// than the layout's preferred size.
			_tableLayoutPanel.AutoScrollMinSize = _tableLayoutPanel.GetPreferredSize(new Size(0, 0));
			_parentForm = parentForm;
			// Fills the controls for the current selection at construction; later selection
			// changes arrive only after Load has subscribed the handler.
			UpdateObjectInfo();
		}

		/// <summary>
		/// Вызывается при загрузке формы
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TitleObjectTaskForm_Load(object sender, EventArgs e)
		{
            FormSerializer.LoadListView(Program.SLRegistryKey + "\\TemplatePropertiesForm\\TitleObjectTaskForm\\TitleElementsListView",
                _elementsListView);
			
			// обработчики событий от главной формы
			_parentForm.SelectedObjectChanged += new EventHandler(_SelectedObjectChanged);
		}
		
		/// <summary>
		/// Вызывается при закрытии формы
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TitleObjectTaskForm_FormClosing(object sender, FormClosingEventArgs e)
		{
            // сохраняем параметры формы
            FormSerializer.SaveListView(Program.SLRegistryKey + "\\TemplatePropertiesForm\\TitleObjectTaskForm\\TitleElementsListView",
                _elementsListView);

			// обработчики событий от главной формы
			_parentForm.SelectedObjectChanged -= new EventHandler(_SelectedObjectChanged);
		}

		/// <summary>
		/// Модифицируемый ли объект - свойство. При изменении устанавливаются параметры кнопок
		/// </summary>
		public bool IsModified
		{
			get { return _isModified; }

			set
			{
				// The button is touched only on a real change, so repeated assignments of the same
				// value do nothing.
				if (_isModified != value)
				{
					_isModified = value;
					_applyButton.Enabled = _isModified;
				}
			}
		}

		/// <summary>
		/// Применить изменения
		/// </summary>
		/// <returns></returns>
		public bool ApplyChanges()
		{
			// если объект неактивен - всё выполнено
			if (_titleObject == null || !IsModified)
			{
				// With no object, or nothing changed, nothing is written and the call still
				// reports success.
				return true;
			}
			
			// установка задания
			if (_complexTaskRadioButton.Checked)
			{
				// SelectedValue is cast with "as", so an empty selection passes null; an
				// unselected column passes -1.
				_titleObject.SetComplexTask(_sourceComboBox.SelectedValue as DataSource, _columnComboBox.SelectedIndex);
			}
			else
			{
				// The elements go to the object in list view order, taken from each row's Tag;
				// their individual sources were already stored on the element objects by the
				// dialog in _setTaskButton_Click.
				List<TemplateTitleElement> list = new List<TemplateTitleElement>();

				foreach (ListViewItem item in _elementsListView.Items)
				{
					list.Add(item.Tag as TemplateTitleElement);
				}

				_titleObject.SetElementsTasks(list.ToArray());
			}

			IsModified = false;
			return true;
		}

		#region обработчики событий

		/// <summary>
		/// Вызывается при смене активного объекта
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _SelectedObjectChanged(object sender, EventArgs e)
		{
			UpdateObjectInfo();		// обновить информацию об объекте
		}

		#endregion

		#region вспомогательные функции

		/// <summary>
		/// обновить инфо об активном объекте
		/// </summary>
		private void UpdateObjectInfo()
		{
			// The controls are cleared before the null check so nothing from the previous object
			// remains when the selection becomes empty.
			_titleObject = _parentForm.SelectedObject;
			
			_elementsListView.Items.Clear();
			_sourceComboBox.DataSource = null;
			_columnComboBox.Items.Clear();
			
			// если объект не задан
			if (_titleObject == null)
			{
				// Unchecking the radio buttons runs their handlers, which disable the dependent
				// controls but also set IsModified, because the guard is off here; resetting it
				// afterwards keeps Apply disabled.
				_complexTaskRadioButton.Checked = false;
				_complexTaskRadioButton.Enabled = false;
				_simpleTaskRadioButton.Checked = false;
				_simpleTaskRadioButton.Enabled = false;
				IsModified = false;				
				return;
			}

			// Everything from here until the guard is cleared below changes controls from code,
			// not from the user.
			_isChangingTitleObject = true;

			IsModified = false;
			_complexTaskRadioButton.Enabled = true;
			_simpleTaskRadioButton.Enabled = true;

			// текущий источник данных
			ArrayList sources = new ArrayList();
			DataSource activeDataSource = null;
			
			// составить список источников данных
			foreach (DataSource ds in MainForm.Project.DataSources)
			{
				sources.Add(new LocalData(ds));

				// если текущий источник - источник данных объекта
				if (ds == _titleObject.DataSource)
				{
					activeDataSource = ds;
				}
			}

			// установить список источников данных в панели
			if (sources.Count > 0)
			{
				// Under the guard, binding the list raises SelectedValueChanged, which fills the
				// column list without marking a change. The members are named first, so the value
				// is already the source then (Mono raises no change when ValueMember is set later).
				_sourceComboBox.DisplayMember = "Name";
				_sourceComboBox.ValueMember = "Value";
				_sourceComboBox.DataSource = sources;
				if (sources.Count > 0 && activeDataSource != null)
				{
					// Selecting a value raises SelectedValueChanged, which fills the column list
					// and, because this is the object's own source, restores its column; a source
					// not found in the project falls back to the first entry.
					_sourceComboBox.SelectedValue = activeDataSource;
				}
				else
				{
					_sourceComboBox.SelectedIndex = 0;
				}
				_sourceComboBox.Enabled = true;
			}
			else
			{
				_sourceComboBox.Enabled = false;
			}

			// выдать инфо об элементах
			foreach (TemplateTitleElement e in _titleObject.TitleElements)
			{
				// Three columns: element name, source name and column header; the last two stay
				// blank when the element has no source or the column has no description.
				ListViewItem item = new ListViewItem(new string[] { e.Name, "", "" });
				item.Tag = e;

				// если есть источник данных
				if (e.DataSource != null)
				{
					item.SubItems[1].Text = e.DataSource.Name;
					ColumnDescription desc = e.DataSource.GetColumnDescription(e.SourceColumn);
					if (desc != null)
					{
						item.SubItems[2].Text = desc.Header;
					}
				}
					
				_elementsListView.Items.Add(item);
			}

			// признак вида задания
			if (_titleObject.HasComplexTask)
			{
				// Setting Checked runs the radio handler, which unchecks the other mode and
				// enables that mode's controls; the guard keeps this from counting as an edit.
				_complexTaskRadioButton.Checked = true;
			}
			else
			{
				_simpleTaskRadioButton.Checked = true;
			}

			_isChangingTitleObject = false;
		}
		#endregion

		#region обработчики событий формы

		/// <summary>
		/// Применить изменения - нажата соответствующая кнопка
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _applyButton_Click(object sender, EventArgs e)
		{
			ApplyChanges();
		}

		/// <summary>
		/// Был изменён выбранный элемент в списке элементов
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _elementsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Assigning a task is possible only in simple mode with a row selected.
			_setTaskButton.Enabled = _simpleTaskRadioButton.Checked && (_elementsListView.SelectedItems.Count > 0);
		}
		
		/// <summary>
		/// Произошло планирование задания: когда произошло изменение состояние радиокнопки
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _complexTaskRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// если задание - одно
			if (_complexTaskRadioButton.Checked)
			{
				// The two radio buttons sit in separate group boxes, so WinForms does not uncheck
				// one when the other is checked; the handlers do it themselves, and each one
				// disables its own controls in the process.
				_simpleTaskRadioButton.Checked = false;
				_sourceComboBox.Enabled = true;
				_columnComboBox.Enabled = true;
			}
			else
			{
				_sourceComboBox.Enabled = false;
				_columnComboBox.Enabled = false;
			}

			if (!_isChangingTitleObject)
			{
				IsModified = true;
			}
		}

		/// <summary>
		/// Произошло планирование задания: когда произошло изменение состояние радиокнопки
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _simpleTaskRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// если задания множественные
			if (_simpleTaskRadioButton.Checked)
			{
				_complexTaskRadioButton.Checked = false;
				_elementsListView.Enabled = true;
				// Re-evaluated here because the list selection may have changed while the list was
				// disabled.
				_setTaskButton.Enabled = (_elementsListView.SelectedItems.Count > 0);
			}
			else
			{
				_elementsListView.Enabled = false;
				_setTaskButton.Enabled = false;
			}

			if (!_isChangingTitleObject)
			{
				IsModified = true;
			}
		}

		/// <summary>
		/// Была нажата кнопка установки задания на выбранный элемент
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _setTaskButton_Click(object sender, EventArgs e)
		{
			// The focused row is used rather than the selected one; with no focused row the click
			// does nothing.
			if (_elementsListView.FocusedItem == null)
			{
				return;
			}

			// выбранный элемент
			TemplateTitleElement element = _elementsListView.FocusedItem.Tag as TemplateTitleElement;

			// создать диалог 
			using (SelectDataSourceForm dialog = new SelectDataSourceForm(
				element))
			{
				// On OK the dialog has already changed the element, so the row is refreshed from
				// the element's DataSource and SourceColumn; a column without a description blanks
				// the header cell.
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					if (element.DataSource == null)
					{
						_elementsListView.FocusedItem.SubItems[1].Text = "";
						_elementsListView.FocusedItem.SubItems[2].Text = "";
					}
					else 
					{
						_elementsListView.FocusedItem.SubItems[1].Text = element.DataSource.Name;
						ColumnDescription desc = element.DataSource.GetColumnDescription(element.SourceColumn);
						if (desc != null)
						{
							_elementsListView.FocusedItem.SubItems[2].Text = desc.Header;
						}
						else
						{
							_elementsListView.FocusedItem.SubItems[2].Text = "";
						}
					}

					if (!_isChangingTitleObject)
					{
						IsModified = true;
					}
				}
			}		
		}

		/// <summary>
		/// Был изменён исходный файл - обновить содержимое комбобокса
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _sourceComboBox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Rebuilds the column list for the newly selected source; clearing the source list
			// earlier in UpdateObjectInfo also lands here with a null source and leaves the list
			// empty.
			_columnComboBox.Items.Clear();

			// текущий источник данных
			DataSource source = _sourceComboBox.SelectedValue as DataSource;
			if (source != null)
			{
				// обновить комбо-бокс
				int count = source.GetHeadersCount();
				for (int i = 0; i < count; i++)
				{
					_columnComboBox.Items.Add(source.GetColumnDescription(i).Header);
				}

				if (_columnComboBox.Items.Count > 0)
				{
					// если текущий источник - источник данных объекта
					if (_titleObject.DataSource == source)
					{
						_columnComboBox.SelectedIndex = _titleObject.SourceColumn;
					}
					else
					{
						_columnComboBox.SelectedIndex = 0;
					}
				}
			}
			
			// Setting SelectedIndex above also raises _columnComboBox_SelectedIndexChanged, which
			// follows the same guard.
			if (!_isChangingTitleObject)
			{
				IsModified = true;
			}
		}

		/// <summary>
		/// Был изменён выбранный столбец исходного файла
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _columnComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_isChangingTitleObject)
			{
				IsModified = true;
			}
		}


		/// <summary>
		/// Обработчик события ItemActivate для списка задействованных на элементах источников
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void _elementsListView_ItemActivate(object sender, EventArgs e)
		{
			// Double-click or Enter on a row acts like the button only when the button is enabled,
			// so it obeys the same mode and selection rule.
			if (_setTaskButton.Enabled)
			{
				_setTaskButton.PerformClick();
			}
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
			    if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleObjectTaskForm));
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._simpleTaskRadioButton = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this._setTaskButton = new System.Windows.Forms.Button();
            this._elementsListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this._dataSourceGroupBox = new System.Windows.Forms.GroupBox();
            this._complexTaskRadioButton = new System.Windows.Forms.RadioButton();
            this._dataSourceTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._dataSourceLabel = new System.Windows.Forms.Label();
            this._columnComboBox = new System.Windows.Forms.ComboBox();
            this._columnLabel = new System.Windows.Forms.Label();
            this._sourceComboBox = new System.Windows.Forms.ComboBox();
            this._applyButton = new System.Windows.Forms.Button();
            this._tableLayoutPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this._dataSourceGroupBox.SuspendLayout();
            this._dataSourceTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this._tableLayoutPanel, "_tableLayoutPanel");
            this._tableLayoutPanel.Controls.Add(this.groupBox1, 0, 1);
            this._tableLayoutPanel.Controls.Add(this._dataSourceGroupBox, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._applyButton, 0, 2);
            this._tableLayoutPanel.Name = "_tableLayoutPanel";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._simpleTaskRadioButton);
            this.groupBox1.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // _simpleTaskRadioButton
            // 
            resources.ApplyResources(this._simpleTaskRadioButton, "_simpleTaskRadioButton");
            this._simpleTaskRadioButton.Name = "_simpleTaskRadioButton";
            this._simpleTaskRadioButton.TabStop = true;
            this._simpleTaskRadioButton.UseVisualStyleBackColor = true;
            this._simpleTaskRadioButton.CheckedChanged += new System.EventHandler(this._simpleTaskRadioButton_CheckedChanged);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this._setTaskButton, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._elementsListView, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _setTaskButton
            // 
            resources.ApplyResources(this._setTaskButton, "_setTaskButton");
            this._setTaskButton.Name = "_setTaskButton";
            this._setTaskButton.UseVisualStyleBackColor = true;
            this._setTaskButton.Click += new System.EventHandler(this._setTaskButton_Click);
            // 
            // _elementsListView
            // 
            this._elementsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            resources.ApplyResources(this._elementsListView, "_elementsListView");
            this._elementsListView.FullRowSelect = true;
            this._elementsListView.HideSelection = false;
            this._elementsListView.MultiSelect = false;
            this._elementsListView.Name = "_elementsListView";
            this._elementsListView.UseCompatibleStateImageBehavior = false;
            this._elementsListView.View = System.Windows.Forms.View.Details;
            this._elementsListView.ItemActivate += new System.EventHandler(this._elementsListView_ItemActivate);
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
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // _dataSourceGroupBox
            // 
            resources.ApplyResources(this._dataSourceGroupBox, "_dataSourceGroupBox");
            this._dataSourceGroupBox.Controls.Add(this._complexTaskRadioButton);
            this._dataSourceGroupBox.Controls.Add(this._dataSourceTableLayoutPanel);
            this._dataSourceGroupBox.Name = "_dataSourceGroupBox";
            this._dataSourceGroupBox.TabStop = false;
            // 
            // _complexTaskRadioButton
            // 
            resources.ApplyResources(this._complexTaskRadioButton, "_complexTaskRadioButton");
            this._complexTaskRadioButton.Name = "_complexTaskRadioButton";
            this._complexTaskRadioButton.UseVisualStyleBackColor = true;
            this._complexTaskRadioButton.CheckedChanged += new System.EventHandler(this._complexTaskRadioButton_CheckedChanged);
            // 
            // _dataSourceTableLayoutPanel
            // 
            resources.ApplyResources(this._dataSourceTableLayoutPanel, "_dataSourceTableLayoutPanel");
            this._dataSourceTableLayoutPanel.Controls.Add(this._dataSourceLabel, 0, 0);
            this._dataSourceTableLayoutPanel.Controls.Add(this._columnComboBox, 1, 1);
            this._dataSourceTableLayoutPanel.Controls.Add(this._columnLabel, 0, 1);
            this._dataSourceTableLayoutPanel.Controls.Add(this._sourceComboBox, 1, 0);
            this._dataSourceTableLayoutPanel.Name = "_dataSourceTableLayoutPanel";
            // 
            // _dataSourceLabel
            // 
            resources.ApplyResources(this._dataSourceLabel, "_dataSourceLabel");
            this._dataSourceLabel.Name = "_dataSourceLabel";
            // 
            // _columnComboBox
            // 
            resources.ApplyResources(this._columnComboBox, "_columnComboBox");
            this._columnComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._columnComboBox.FormattingEnabled = true;
            this._columnComboBox.Name = "_columnComboBox";
            this._columnComboBox.SelectedIndexChanged += new System.EventHandler(this._columnComboBox_SelectedIndexChanged);
            // 
            // _columnLabel
            // 
            resources.ApplyResources(this._columnLabel, "_columnLabel");
            this._columnLabel.Name = "_columnLabel";
            // 
            // _sourceComboBox
            // 
            resources.ApplyResources(this._sourceComboBox, "_sourceComboBox");
            this._sourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._sourceComboBox.FormattingEnabled = true;
            this._sourceComboBox.Items.AddRange(new object[] {
            resources.GetString("_sourceComboBox.Items")});
            this._sourceComboBox.Name = "_sourceComboBox";
            this._sourceComboBox.SelectedValueChanged += new System.EventHandler(this._sourceComboBox_SelectedValueChanged);
            // 
            // _applyButton
            // 
            resources.ApplyResources(this._applyButton, "_applyButton");
            this._applyButton.Name = "_applyButton";
            this._applyButton.UseVisualStyleBackColor = true;
            this._applyButton.Click += new System.EventHandler(this._applyButton_Click);
            // 
            // TitleObjectTaskForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.CloseButtonVisible = false;
            this.Controls.Add(this._tableLayoutPanel);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight)
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop)
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Name = "TitleObjectTaskForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TitleObjectTaskForm_FormClosing);
            this.Load += new System.EventHandler(this.TitleObjectTaskForm_Load);
            this._tableLayoutPanel.ResumeLayout(false);
            this._tableLayoutPanel.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this._dataSourceGroupBox.ResumeLayout(false);
            this._dataSourceGroupBox.PerformLayout();
            this._dataSourceTableLayoutPanel.ResumeLayout(false);
            this._dataSourceTableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
