/*
 * Shows the templates of one titles layer as an owner-drawn icon list in a dockable panel, where
 * the user can add, remove, rename and edit them. The constructor fills the list from the layer.
 * Load subscribes to layer and project events and routes the project's "Layer" shortcut actions to
 * the same toolbar handlers, and FormClosing undoes both. The list selection is pushed into the
 * project's SelectedTemplate, and a template chosen elsewhere clears this list's selection. Every
 * change goes into the layer's template collection and marks the project modified.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using WeifenLuo.WinFormsUI.Docking;

namespace LordeVan
{
    class LayerForm : DockContent
    {
        #region Constructor

        /// <summary>
        /// Конструктор класса LayerForm.
        /// </summary>
        /// <param name="titlesLayer">Слой с шаблонами титров.</param>
        public LayerForm(TitlesLayer titlesLayer)
        {
            InitializeComponent();
            this.TitlesLayer = titlesLayer;
            // TitlesLayer must be assigned first because UpdateLayer reads its name and templates;
            // the list is therefore filled before any event subscription made in Load.
            UpdateLayer();
        }

        #endregion

        #region Events

        private void LayerForm_Load(object sender, EventArgs e)
        {
            this.TitlesLayer.LayerChanged += new EventHandler(_titlesLayer_LayerChanged);
            MainForm.Project.SelectedTemplateChanged += new EventHandler(_project_SelectedTemplateChanged);
            MainForm.Project.ShortcutsModified += new EventHandler(_project_ShortcutsModified);
            // true attaches the action Performed handlers once; later shortcut changes call with
            // false so only tooltips are refreshed and handlers are not attached twice.
            ShortcutsModified(true);
        }

        private void LayerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches exactly the four Performed handlers attached by ShortcutsModified(true),
            // together with the layer and project subscriptions made in Load.
            ActionsGroup layerGroup = MainForm.Project.ActionsGroups["Layer"];
            if (layerGroup != null)
            {
                layerGroup["AddTemplate"].Performed -= new EventHandler(_addButton_Click);
                layerGroup["RemoveTemplates"].Performed -= new EventHandler(_removeButton_Click);
                layerGroup["RenameTemplate"].Performed -= new EventHandler(_renameButton_Click);
                layerGroup["TemplateProperties"].Performed -= new EventHandler(_propertiesButton_Click);
            }
            
            this.TitlesLayer.LayerChanged -= new EventHandler(_titlesLayer_LayerChanged);
            MainForm.Project.SelectedTemplateChanged -= new EventHandler(_project_SelectedTemplateChanged);
            MainForm.Project.ShortcutsModified -= new EventHandler(_project_ShortcutsModified);
        }

        /// <summary>
        /// Обработка сочетаний клавиш.
        /// </summary>
        /// <param name="msg">Message, передаваемое обработчику ControlKeys.</param>
        /// <param name="keyData">Keys, которые представляют нажатую клавишу.</param>
        /// <returns>Значение true указывает, что клавиша обработана, иначе — false.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // The "Layer" group is tried before "TemplateBroadcast"; the first group whose action
            // matches the key consumes it, otherwise normal key processing continues.
            if (MainForm.Project.ActionsGroups["Layer"].PerformClick(new KeyEventArgs(keyData)))
                return true;

            if (MainForm.Project.ActionsGroups["TemplateBroadcast"].PerformClick(new KeyEventArgs(keyData)))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion
        
        #region Public Properties

        /// <summary>
        /// Слой с шаблонами титров.
        /// </summary>
        public TitlesLayer TitlesLayer { get; private set; }

        /// <summary>
        /// For a layer whose Id is 3 the result is "LordeVan.LayerForm 3".
        /// </summary>
        protected override string GetPersistString()
        {
            // MainForm.GetDockContent finds the layer by the Id after the type name.
            return GetType().ToString() + " " + TitlesLayer.Id;
        }

        /// <summary>
        /// Размер иконок шаблонов титров.
        /// </summary>
        public Size IconsSize
        {
            get { return _largeImageList.ImageSize; }
            set 
            {
                _largeImageList.ImageSize = value;
                // Invalidate is needed because DrawItem sizes and centres each icon from the
                // ImageList's ImageSize rather than from stored images.
                Invalidate();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Обновить визуальное представление слоя.
        /// </summary>
        public void UpdateLayer()
        {
            // After the rebuild nothing is selected, so the buttons that need a selection start
            // disabled until SelectedIndexChanged enables them.
            _removeButton.Enabled = false;
            _propertiesButton.Enabled = false;
            _renameButton.Enabled = false;

            DockHandler.TabText = string.Format(Resources.Captions.Layer, this.TitlesLayer.Name);

            _templatesListView.Clear();
            foreach(TitlesTemplate template in this.TitlesLayer.Templates)
            {
                ListViewItem templateItem = new ListViewItem(template.Name) { Tag = template };
                // Each item keeps its template in Tag, which every handler and DrawItem read back.
                _templatesListView.Items.Add(templateItem);
                // При изменении иконки шаблона, перерисовываем визуальный элемент.
                template.IconChanged += new EventHandler(_template_IconChanged);
            }
        }

        #endregion

        #region Add, Remove, Rename, Properties

        private void _addButton_Click(object sender, EventArgs e)
        {
            // Besides the toolbar click, this handler is attached to a shared project action, so
            // only the activated dock content reacts.
            if (!IsActivated) return;

            SetNameForm form = new SetNameForm(Resources.Captions.CreateNewTemplate);
            form.ObjectName = string.Empty;
            // The dialog receives the existing template list along with an empty starting name.
            form.ObjectList = _templatesListView;

            using (form)
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // Добавляем шаблон в слой.
                    TitlesTemplate template = this.TitlesLayer.Templates.Add(form.ObjectName);
                    // Создаем новый элемент слоя.
                    ListViewItem templateItem = new ListViewItem(template.Name) { Tag = template };
                    _templatesListView.Items.Add(templateItem);
                    // Other items are deselected so that the new item is the single selection,
                    // which the properties handler requires before the click below.
                    _templatesListView.SelectedItems.Clear();
                    templateItem.EnsureVisible();
                    templateItem.Focused = true;
                    templateItem.Selected = true;
                    // При изменении иконки шаблона, перерисовываем визуальный элемент.
                    template.IconChanged += new EventHandler(_template_IconChanged);

                    // Opens the properties dialog for the new template straight away; this works
                    // only because exactly one item is selected at this point.
                    _propertiesButton.PerformClick();

                    MainForm.Project.SetProjectModified();
                }
            }
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            if (!IsActivated) return;

            if (_templatesListView.SelectedItems.Count < 1) return;

            if (MessageBox.Show(this, Resources.Messages.RemoveTemplates, Resources.Captions.RemoveTemplates, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                return;

            // Items are always taken at index 0 because each removal shrinks SelectedItems; with
            // three items selected the loop runs three times. The layer is changed only after the
            // list has been emptied of them.
            List<TitlesTemplate> templates = new List<TitlesTemplate>();
            // Удаляем выбранные элементы из титровального слоя.
            while (_templatesListView.SelectedItems.Count > 0)
            {
                templates.Add(_templatesListView.SelectedItems[0].Tag as TitlesTemplate);
                _templatesListView.Items.Remove(_templatesListView.SelectedItems[0]);
            }

            foreach (TitlesTemplate template in templates)
            {
                this.TitlesLayer.Templates.Remove(template);
            }

            MainForm.Project.SetProjectModified();
        }

        private void _renameButton_Click(object sender, EventArgs e)
        {
            if (!IsActivated) return;

            // Renaming needs exactly one selected item; zero or several do nothing.
            if (_templatesListView.SelectedItems.Count != 1) return;

            TitlesTemplate oldTemplate = _templatesListView.SelectedItems[0].Tag as TitlesTemplate;
            SetNameForm form = new SetNameForm(Resources.Captions.RenameTemplate);
            form.ObjectName = oldTemplate.Name;
            form.ObjectList = _templatesListView;
            using (form)
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // An unchanged name leaves the project unmodified.
                    if (oldTemplate.Name != form.ObjectName)
                    {
                        oldTemplate.Name = form.ObjectName;
                        _templatesListView.SelectedItems[0].Text = form.ObjectName;
                        MainForm.Project.SetProjectModified();
                    }
                }
            }
        }

        private void _propertiesButton_Click(object sender, EventArgs e)
        {
            if (!IsActivated) return;

            if (_templatesListView.SelectedItems.Count != 1) return;

            TitlesTemplate oldTemplate = _templatesListView.SelectedItems[0].Tag as TitlesTemplate;

            XmlDocument document = new XmlDocument();

            // The template is serialized into a throwaway document under a "Templates" root, with
            // paths relative to the project folder, and its first "Template" element is edited in
            // the dialog. The template object changes only through Load when the dialog returns
            // OK.
            XmlNode xmlObject = document.AppendChild(document.CreateElement("Templates"));
            string projectDirectory = System.IO.Path.GetDirectoryName(MainForm.Project.ProjectFile);
            oldTemplate.Save(xmlObject, projectDirectory);
            XmlNode xmlElement = XmlHelper.GetFirtsElementByName(xmlObject.ChildNodes, "Template");

            using (TemplatePropertiesForm form = new TemplatePropertiesForm(this.TitlesLayer, xmlElement))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    XmlNode templateCfg = form.GetTemplateCfg();
                    oldTemplate.Load(templateCfg);
                    // After reloading, the project is told the template's data sources changed,
                    // and then it is marked modified.
                    MainForm.Project.onTemplateDataSourcesChanged(oldTemplate);
                    MainForm.Project.SetProjectModified();
                }
            }
        }

        private void _template_IconChanged(object sender, EventArgs e)
        {
            // The whole list is redrawn because DrawItem reads the template's Icon directly each
            // time.
            _templatesListView.Invalidate();
        }

        #endregion

        #region Shortcuts Processing

        private void _templatesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Remove works on any selection, whereas rename and properties need exactly one item.
            _removeButton.Enabled = _templatesListView.SelectedItems.Count > 0;
            _renameButton.Enabled = _propertiesButton.Enabled = (_templatesListView.SelectedItems.Count == 1);

            if (_templatesListView.SelectedItems.Count < 1)
            {
                // With nothing selected, the project's template is cleared only if it belongs to
                // this layer, so deselecting here does not cancel a template chosen in another
                // layer's form.
                if (MainForm.Project.SelectedTemplate != null &&
                    this.TitlesLayer.Templates.Contains(MainForm.Project.SelectedTemplate))
                {
                    MainForm.Project.SelectedTemplate = null;
                }
            }
            else
            {
                // With several items selected, the first selected one becomes the project's
                // template.
                MainForm.Project.SelectedTemplate = _templatesListView.SelectedItems[0].Tag as TitlesTemplate;
            }
        }

        #endregion

        #region ListView Drawing

        /// <summary>
        /// For bounds 100 wide starting at x 10 and a 32-pixel icon, the icon's left edge is (100 -
        /// 32) / 2 + 10 = 44. The icon sits at the top of the item and the name is centred at the
        /// bottom.
        /// </summary>
        private void _templatesListView_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // Рисуем фон.
            if (e.Item.Selected)
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            else
                e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
            // Рисуем рамку.
            e.DrawFocusRectangle();

            // Получаем ассоциированный с визуальным элементом шаблон.
            TitlesTemplate template = e.Item.Tag as TitlesTemplate;

            // Рисуем иконку.
            int iconLeftPoint = (e.Bounds.Width - _largeImageList.ImageSize.Width) / 2 + e.Bounds.Left;
            e.Graphics.DrawImage(template.Icon,
                                 new Rectangle(iconLeftPoint, e.Bounds.Top,
                                    _largeImageList.ImageSize.Width, _largeImageList.ImageSize.Height));

            // Рисуем текст.
            e.DrawText(TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter);
        }

        /// <summary>
        /// Обработка смены выбранного шаблона в проекте.
        /// </summary>
        private void _project_SelectedTemplateChanged(object sender, EventArgs e)
        {
            // Clearing here can raise SelectedIndexChanged, which leaves the project's choice
            // alone because that template is not in this layer.
            if (!this.TitlesLayer.Templates.Contains(MainForm.Project.SelectedTemplate))
                _templatesListView.SelectedItems.Clear();
        }

        /// <summary>
        /// Обработка переопределения назначения комбинаций клавиш.
        /// </summary>
        private void _project_ShortcutsModified(object sender, EventArgs e)
        {
            ShortcutsModified(false);
        }

        /// <summary>
        /// Обработка переопределения назначения комбинаций клавиш.
        /// </summary>
        private void ShortcutsModified(bool bSetPerformed)
        {
            ActionsGroup layerGroup = MainForm.Project.ActionsGroups["Layer"];
            if (layerGroup != null)
            {
                // ApplyResources restores each button's base tooltip from resources before the key
                // text is appended, so repeated calls do not pile up suffixes. For keys Control+N
                // the tooltip gains " (N, Control)".
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerForm));

                Action action;

                action = layerGroup["AddTemplate"];
                if (bSetPerformed)
                {
                    action.Performed += new EventHandler(_addButton_Click);
                }
                resources.ApplyResources(_addButton, "_addButton");
                if (action.Keys != Keys.None)
                    _addButton.ToolTipText += " (" + action.Keys + ")";

                action = layerGroup["RemoveTemplates"];
                if (bSetPerformed)
                {
                    action.Performed += new EventHandler(_removeButton_Click);
                }
                resources.ApplyResources(_removeButton, "_removeButton");
                if (action.Keys != Keys.None)
                    _removeButton.ToolTipText += " (" + action.Keys + ")";

                action = layerGroup["RenameTemplate"];
                if (bSetPerformed)
                {
                    action.Performed += new EventHandler(_renameButton_Click);
                }
                resources.ApplyResources(_renameButton, "_renameButton");
                if (action.Keys != Keys.None)
                    _renameButton.ToolTipText += " (" + action.Keys + ")";

                action = layerGroup["TemplateProperties"];
                if (bSetPerformed)
                {
                    action.Performed += new EventHandler(_propertiesButton_Click);
                }
                resources.ApplyResources(_propertiesButton, "_propertiesButton");
                if (action.Keys != Keys.None)
                    _propertiesButton.ToolTipText += " (" + action.Keys + ")";
            }
        }

        private void _titlesLayer_LayerChanged(object sender, EventArgs e)
        {
            // Any change to the layer rebuilds the whole list and the tab caption.
            UpdateLayer();
        }

        /// <summary>
        /// Обработка двойного клика по шаблону титра.
        /// </summary>
        private void _templatesListView_ItemActivate(object sender, EventArgs e)
        {
            // Double-click goes through the properties button, so the same single-selection and
            // activation checks apply.
            _propertiesButton.PerformClick();
        }

        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private ToolStrip _mainToolStrip;
        private ToolStripButton _addButton;
        private ListView _templatesListView;
        private ToolStripButton _removeButton;
        private ColumnHeader columnHeader1;
        private ImageList _largeImageList;
        private ToolStripButton _propertiesButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton _renameButton;

        /// <summary>
        /// The components container owns the image list created with it, so disposing it also frees
        /// that list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OwnerDraw makes DrawItem paint every item, and HideOnClose makes closing the tab hide
        /// the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerForm));
            this._mainToolStrip = new ToolStrip();
            this._addButton = new ToolStripButton();
            this._removeButton = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this._renameButton = new ToolStripButton();
            this._propertiesButton = new ToolStripButton();
            this._templatesListView = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this._largeImageList = new ImageList(this.components);
            this._mainToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _mainToolStrip
            // 
            this._mainToolStrip.ImageScalingSize = new Size(32, 32);
            this._mainToolStrip.Items.AddRange(new ToolStripItem[] {
                this._addButton,
                this._removeButton,
                this.toolStripSeparator1,
                this._renameButton,
                this._propertiesButton});
            resources.ApplyResources(this._mainToolStrip, "_mainToolStrip");
            this._mainToolStrip.Name = "_mainToolStrip";
            // 
            // _addButton
            // 
            this._addButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this._addButton.Image = global::LordeVan.Properties.Resources.add_32;
            resources.ApplyResources(this._addButton, "_addButton");
            this._addButton.Name = "_addButton";
            this._addButton.Click += new EventHandler(this._addButton_Click);
            // 
            // _removeButton
            // 
            this._removeButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._removeButton, "_removeButton");
            this._removeButton.Image = global::LordeVan.Properties.Resources.minus;
            this._removeButton.Name = "_removeButton";
            this._removeButton.Click += new EventHandler(this._removeButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // _renameButton
            // 
            this._renameButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._renameButton, "_renameButton");
            this._renameButton.Image = global::LordeVan.Properties.Resources.rename_32;
            this._renameButton.Name = "_renameButton";
            this._renameButton.Click += new EventHandler(this._renameButton_Click);
            // 
            // _propertiesButton
            // 
            this._propertiesButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._propertiesButton, "_propertiesButton");
            this._propertiesButton.Image = global::LordeVan.Properties.Resources.configure_32;
            this._propertiesButton.Name = "_propertiesButton";
            this._propertiesButton.Click += new EventHandler(this._propertiesButton_Click);
            // 
            // _templatesListView
            // 
            this._templatesListView.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1});
            resources.ApplyResources(this._templatesListView, "_templatesListView");
            this._templatesListView.FullRowSelect = true;
            this._templatesListView.HeaderStyle = ColumnHeaderStyle.None;
            this._templatesListView.HideSelection = false;
            this._templatesListView.LargeImageList = this._largeImageList;
            this._templatesListView.Name = "_templatesListView";
            this._templatesListView.OwnerDraw = true;
            this._templatesListView.UseCompatibleStateImageBehavior = false;
            this._templatesListView.DrawItem += new DrawListViewItemEventHandler(this._templatesListView_DrawItem);
            this._templatesListView.ItemActivate += new EventHandler(this._templatesListView_ItemActivate);
            this._templatesListView.SelectedIndexChanged += new EventHandler(this._templatesListView_SelectedIndexChanged);
            // 
            // _largeImageList
            // 
            this._largeImageList.ColorDepth = ColorDepth.Depth32Bit;
            resources.ApplyResources(this._largeImageList, "_largeImageList");
            this._largeImageList.TransparentColor = Color.Transparent;
            // 
            // LayerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._templatesListView);
            this.Controls.Add(this._mainToolStrip);
            this.HideOnClose = true;
            this.KeyPreview = true;
            this.Name = "LayerForm";
            this.FormClosing += new FormClosingEventHandler(this.LayerForm_FormClosing);
            this.Load += new EventHandler(this.LayerForm_Load);
            this._mainToolStrip.ResumeLayout(false);
            this._mainToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
