/*
 * Edits one titles template in a window of three dockable child forms: the constructor builds a
 * TitlesTemplate from the given XML node and passes it or this form to each child. On load the
 * window and dock layout are restored from settings under Program.SLRegistryKey, with a default
 * layout as fallback; on closing they are saved and the children closed. CheckChanges guards both
 * a change of selected object and OK against unapplied edits, and GetTemplateCfg turns the edited
 * template back into an XML node.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using SLTMTitleRunTime;
using System.Xml;
using System.IO;

namespace LordeVan
{
    /// <summary>
    /// Template Properties form.
    /// </summary>
    internal class TemplatePropertiesForm : Form
    {
        /// <summary>
        /// Set by each constructor to the newest instance, so only that form's children can be
        /// resolved by the static GetDockContent.
        /// </summary>
        private static TemplatePropertiesForm Current;

        /// <summary>
        /// Holds All Data for one template
        /// </summary>
        private TitlesLayer _layer;
        private TitlesTemplate _template;
        private TitleObjectsListForm _titleObjectsListForm;
        private TimelineForm _timelineForm;
        private TitleObjectTaskForm _objectDataSourcesForm;
        private TemplateTitleObject _selectedObject;

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel3;
        private Button _okButton;
        private Button _cancelButton;
        private DockPanel _dockPanel;

        /// <summary>
        /// Matches a saved persist string against each child form's full type name; any other
        /// string gives null, so that saved content gets no form.
        /// </summary>
        private static IDockContent GetDockContent(string persistString)
        {
            if (Current._titleObjectsListForm.GetType().ToString() == persistString)
                return Current._titleObjectsListForm;
            else if (Current._timelineForm.GetType().ToString() == persistString)
                return Current._timelineForm;
            else if (Current._objectDataSourcesForm.GetType().ToString() == persistString)
                return Current._objectDataSourcesForm;
            return null;
        }

        /// <summary>
        /// Occurs when the selected title object changed.
        /// </summary>
        public event EventHandler SelectedObjectChanged;

        /// <summary>
        /// Creates a new template properties form.
        /// </summary>
        public TemplatePropertiesForm(TitlesLayer layer, XmlNode xmlTemplate)
        {
            InitializeComponent();
            Current = this;
            _layer = layer;
            // The template is built before the child forms because the objects list form is
            // constructed with it.
            _template = new TitlesTemplate(layer, xmlTemplate);
            _titleObjectsListForm = new TitleObjectsListForm(this, _template);
            _timelineForm = new TimelineForm(this);
            _objectDataSourcesForm = new TitleObjectTaskForm(this);

            Text = String.Format(Resources.Captions.TemplateProperties, _template.Name);
        }

        #region "Form Events"

        /// <summary>
        /// Executes when the form is loaded.
        /// </summary>
        private void TemplatePropertiesForm_Load(object sender, EventArgs e)
        {
            // Paired with the removal in FormClosing, so the list form stops following timeline
            // changes once this form closes.
            _timelineForm.ObjectTimeLineChanged += _titleObjectsListForm._ObjectTimeLineChanged;

            FormSerializer.LoadForm(Program.SLRegistryKey + "\\TemplatePropertiesForm", this);
            // When no saved layout loads, the list fills the document area, the timeline docks at
            // the bottom and the task form takes the right half of the timeline's pane; the
            // timeline must be shown first or its Pane is not yet there.
            if (!FormSerializer.LoadDockPanel(Program.SLRegistryKey + "\\TemplatePropertiesForm\\DockPanel", _dockPanel, new DeserializeDockContent(GetDockContent)))
            {
                _titleObjectsListForm.Show(_dockPanel, DockState.Document);
                _timelineForm.Show(_dockPanel, DockState.DockBottom);
                _objectDataSourcesForm.Show(_timelineForm.Pane, DockAlignment.Right, 0.5);
            }
        }

        /// <summary>
        /// Executes when the form is closing.
        /// </summary>
        private void TemplatePropertiesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _timelineForm.ObjectTimeLineChanged -= _titleObjectsListForm._ObjectTimeLineChanged;
            
            // Placement and dock layout are saved before the child forms are closed, while they
            // are still in the panel.
            FormSerializer.SaveForm(Program.SLRegistryKey + "\\TemplatePropertiesForm", this);
            FormSerializer.SaveDockPanel(Program.SLRegistryKey + "\\TemplatePropertiesForm\\DockPanel", _dockPanel);
            _titleObjectsListForm.Close();
            _timelineForm.Close();
            _objectDataSourcesForm.Close();
        }

        /// <summary>
        /// Executes when the OK button is clickeds.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            // The dialog stays open when changes were cancelled or could not be applied. If the
            // user answers No, the dialog closes and the edits are not applied.
            if (CheckChanges())
                DialogResult = DialogResult.None;
            else
                DialogResult = DialogResult.OK;
        }

        #endregion

        /// <summary>
        /// Gets or sets the selected title object.
        /// </summary>
        public TemplateTitleObject SelectedObject
        {
            get
            {
                return _selectedObject;
            }
            set
            {
                // Assigning the current object does nothing. For a different one, a true result
                // from CheckChanges keeps the old selection and raises no event.
                if (_selectedObject != value)
                {
                    if (CheckChanges())
                        return;
                    _selectedObject = value;
                    // Listeners get this form as sender and null event args.
                    if (SelectedObjectChanged != null)
                        SelectedObjectChanged(this, null);
                }
            }
        }

        /// <summary>
        /// Checks if the selected title has any pending changes.
        /// </summary>
        /// <returns>True if has some changes that couldn't be saved.</returns>
        public bool CheckChanges()
        {
            // True means the caller must stay put. Cancel gives true; Yes gives true if the
            // timeline's ApplyChanges fails, and then the task form's ApplyChanges is not called;
            // No or no pending edits gives false and leaves edits unapplied.
            if (_timelineForm.IsModified ||
                _objectDataSourcesForm.IsModified)
            {
                DialogResult answer = MessageBox.Show(this, Resources.Messages.TitleObjectChanged,
                    Resources.Captions.ApplyChanges, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (answer == DialogResult.Cancel)
                    return true;
                if (answer == DialogResult.Yes &&
                    !(_timelineForm.ApplyChanges() && _objectDataSourcesForm.ApplyChanges()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the XML configuration of the template.
        /// </summary>
        /// <returns>XML configuration.</returns>
        public XmlNode GetTemplateCfg()
        {
            // The template is written under a temporary Templates root in a new document, with
            // paths relative to the project file's folder, and its first Template element is
            // returned.
            XmlDocument xmlDocument = new XmlDocument();
            XmlNode xmlTemplates = xmlDocument.AppendChild(xmlDocument.CreateElement("Templates"));
            string projectDirectory = Path.GetDirectoryName(MainForm.Project.ProjectFile);
            _template.Save(xmlTemplates, projectDirectory);

            return XmlHelper.GetFirtsElementByName(xmlTemplates.ChildNodes, "Template");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // The form owns the template it built, so disposing the form disposes it.
                _template.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The dock panel takes the top row and OK and Cancel the row below; Cancel closes through
        /// its own DialogResult, while OK sets the result in its click handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplatePropertiesForm));
            DockPanelSkin dockPanelSkin1 = new DockPanelSkin();
            AutoHideStripSkin autoHideStripSkin1 = new AutoHideStripSkin();
            DockPanelGradient dockPanelGradient1 = new DockPanelGradient();
            TabGradient tabGradient1 = new TabGradient();
            DockPaneStripSkin dockPaneStripSkin1 = new DockPaneStripSkin();
            DockPaneStripGradient dockPaneStripGradient1 = new DockPaneStripGradient();
            TabGradient tabGradient2 = new TabGradient();
            DockPanelGradient dockPanelGradient2 = new DockPanelGradient();
            TabGradient tabGradient3 = new TabGradient();
            DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new DockPaneStripToolWindowGradient();
            TabGradient tabGradient4 = new TabGradient();
            TabGradient tabGradient5 = new TabGradient();
            DockPanelGradient dockPanelGradient3 = new DockPanelGradient();
            TabGradient tabGradient6 = new TabGradient();
            TabGradient tabGradient7 = new TabGradient();
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel3 = new TableLayoutPanel();
            _okButton = new Button();
            _cancelButton = new Button();
            _dockPanel = new DockPanel();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 1);
            tableLayoutPanel1.Controls.Add(_dockPanel, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(_okButton, 1, 0);
            tableLayoutPanel3.Controls.Add(_cancelButton, 2, 0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _okButton
            // 
            resources.ApplyResources(_okButton, "_okButton");
            _okButton.Name = "_okButton";
            _okButton.UseVisualStyleBackColor = true;
            _okButton.Click += new EventHandler(_okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(_cancelButton, "_cancelButton");
            _cancelButton.DialogResult = DialogResult.Cancel;
            _cancelButton.Name = "_cancelButton";
            _cancelButton.UseVisualStyleBackColor = true;
            // 
            // _dockPanel
            // 
            _dockPanel.ActiveAutoHideContent = null;
            resources.ApplyResources(_dockPanel, "_dockPanel");
            _dockPanel.DockBackColor = System.Drawing.SystemColors.Control;
            _dockPanel.DockBottomPortion = 0.5;
            _dockPanel.DockLeftPortion = 0.5;
            _dockPanel.DockRightPortion = 0.5;
            _dockPanel.DockTopPortion = 0.5;
            _dockPanel.DocumentStyle = DocumentStyle.DockingSdi;
            _dockPanel.Name = "_dockPanel";
            dockPanelGradient1.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient1.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = System.Drawing.SystemColors.Control;
            tabGradient1.StartColor = System.Drawing.SystemColors.Control;
            tabGradient1.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            autoHideStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.StartColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient2.EndColor = System.Drawing.SystemColors.Control;
            dockPanelGradient2.StartColor = System.Drawing.SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
            tabGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            dockPaneStripSkin1.TextFont = new System.Drawing.Font("Segoe UI", 9F);
            tabGradient4.EndColor = System.Drawing.SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = System.Drawing.SystemColors.Control;
            tabGradient5.StartColor = System.Drawing.SystemColors.Control;
            tabGradient5.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
            tabGradient6.EndColor = System.Drawing.SystemColors.InactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = System.Drawing.SystemColors.InactiveCaptionText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = System.Drawing.Color.Transparent;
            tabGradient7.StartColor = System.Drawing.Color.Transparent;
            tabGradient7.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            _dockPanel.Theme = new PlainTheme();
            // 
            // TemplatePropertiesForm
            // 
            AcceptButton = _okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _cancelButton;
            Controls.Add(tableLayoutPanel1);
            Name = "TemplatePropertiesForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(TemplatePropertiesForm_FormClosing);
            Load += new EventHandler(TemplatePropertiesForm_Load);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
