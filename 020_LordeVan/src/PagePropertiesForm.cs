/*
 * Builds a dialog for one page as a docked layout: a DockPanel filling the client area holds the
 * object list as the document, the timeline at the bottom and the task pane on the right. The
 * three panes are created in the constructor and shown in the panel only when the form loads.
 * SelectedObject holds the current title object, and SelectedObjectChanged fires only when a
 * different object is set, null included. When the form closes, the list pane and the task pane
 * save their layouts before the base closing runs.
 */
using System;
using System.Windows.Forms;

using LordeVan.Pages;
using WeifenLuo.WinFormsUI.Docking;

namespace LordeVan
{
    /// <summary>
    /// Shows a page's title objects, with the timing and the task of the one selected, in three
    /// docked panes.
    /// </summary>
    class PagePropertiesForm : Form
    {
        private readonly DockPanel _dockPanel = new DockPanel();
        private readonly Pages.TitleObjectsListForm _objectsListForm;
        private readonly Pages.TimelineForm _timelineForm;
        private readonly Pages.TitleObjectTaskForm _taskForm;
        private PageTitleObject _selectedObject;

        public PagePropertiesForm(TitlesPage page)
        {
            Text = Resources.Captions.PageProperties + " - " + page.Name;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(640, 480);
            ShowInTaskbar = false;
            _dockPanel.Theme = new PlainTheme();
            _dockPanel.Dock = DockStyle.Fill;
            _dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            Controls.Add(_dockPanel);

            // Only the object list is given the page itself; the timeline and task panes receive
            // just this form.
            _objectsListForm = new Pages.TitleObjectsListForm(this, page);
            _timelineForm = new Pages.TimelineForm(this);
            _taskForm = new Pages.TitleObjectTaskForm(this);
        }

        /// <summary>
        /// The panes are shown on Load, as TemplatePropertiesForm does: forms open before
        /// ShowDialog are disabled with the dialog's owner under Mono.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _objectsListForm.Show(_dockPanel, DockState.Document);
            _timelineForm.Show(_dockPanel, DockState.DockBottom);
            _taskForm.Show(_dockPanel, DockState.DockRight);
        }

        public event EventHandler SelectedObjectChanged;

        public PageTitleObject SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                if (_selectedObject != value)
                {
                    // The field is updated before the event is raised, so handlers that read
                    // SelectedObject see the new object.
                    _selectedObject = value;
                    if (SelectedObjectChanged != null)
                        SelectedObjectChanged(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _objectsListForm.SaveLayout();
            _taskForm.SaveLayout();
            base.OnFormClosing(e);
        }
    }
}
