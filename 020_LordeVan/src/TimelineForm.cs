/*
 * Edits when the title object selected in the parent properties form starts and stops, by choosing
 * which event its start and stop events hang under and with what offset. When the parent raises
 * SelectedObjectChanged, the handler loads the object's events into the type combo boxes, the
 * offset boxes and the object lists built by UpdateStartObjects and UpdateStopObjects, with
 * _isChangingTitleObject set so that control events are not counted as edits. User edits set
 * IsModified, which enables the apply button. ApplyChanges runs the four validators, which also
 * store the parsed offsets and chosen objects it relies on, then moves each event under its new
 * parent and raises ObjectTimeLineChanged.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

namespace LordeVan
{
    internal partial class TimelineForm : DockContent
    {
        /// <summary>
        /// Inclusive bound on both sides for start and stop offsets, so valid offsets run from -999
        /// to 999; the validators also use -MaxEventOffset - 1 as an out-of-range value for text
        /// that does not parse.
        /// </summary>
        private double MaxEventOffset = 999;
        #region Construction
        public TimelineForm(TemplatePropertiesForm parentForm)
        {
            InitializeComponent();
            ResetErrorProviders();

            _parentForm = parentForm;
            // The minimum scroll size is the layout's preferred size, so the docked pane shows
            // scroll bars instead of squeezing the controls when it is made smaller than that.
            _tableLayoutPanel1.AutoScrollMinSize = _tableLayoutPanel1.GetPreferredSize(new System.Drawing.Size(0, 0));
        }

        private void TimelineForm_Load(object sender, EventArgs e)
        {
            // Subscribed here and removed in TimelineForm_FormClosing; removal with a new delegate
            // works because delegates that share target and method compare equal.
            _parentForm.SelectedObjectChanged += new EventHandler(this._SelectedObjectChanged);

            _startTypeComboBox.Enabled = false;
            _startObjectComboBox.Enabled = false;
            _startObjectComboBox.DataSource = null;
            _startOffsetTextBox.Enabled = false;
            _startOffsetTextBox.Text = String.Empty;
            _stopTypeComboBox.Enabled = false;
            _stopObjectComboBox.Enabled = false;
            _stopObjectComboBox.DataSource = null;
            _stopOffsetTextBox.Enabled = false;
            _stopOffsetTextBox.Text = String.Empty;
            // Setting SelectedIndex below fires onStartTypeChanged and onStopTypeChanged, which
            // set IsModified to true; with _titleObject still null this does no harm, since cases
            // 0 and 3 of the Update methods never read it, and the second reset below clears the
            // flag again.
            IsModified = false;
            _startTypeComboBox.SelectedIndex = 0;
            _stopTypeComboBox.SelectedIndex = 3; // Endless!
            IsModified = false;
        }
        #endregion
        #region Private Data
        /// <summary>
        /// Source of SelectedObject and of the SelectedObjectChanged event that drives this panel.
        /// </summary>
        private TemplatePropertiesForm _parentForm;
        /// <summary>
        /// Title object being edited; null when nothing is selected, and then ApplyChanges does
        /// nothing.
        /// </summary>
        private TemplateTitleObject _titleObject;

        /// <summary>
        /// True while _SelectedObjectChanged fills the controls, so their change events clear error
        /// icons but skip setting IsModified.
        /// </summary>
        private bool _isChangingTitleObject;

        /// <summary>
        /// Object whose start or stop event becomes the new parent of the start event; written by
        /// IsStartTypeValid and read by ApplyChanges.
        /// </summary>
        private TemplateTitleObject _startObject; 
        /// <summary>
        /// Start offset as loaded or last applied; the Leave handler compares the text box with it
        /// to decide whether anything changed.
        /// </summary>
        private double _lastStartOffset;
        /// <summary>
        /// Start offset parsed by IsStartOffsetValid, and the value ApplyChanges writes to the
        /// start event.
        /// </summary>
        private double _currentStartOffset;

        /// <summary>
        /// Same role as _startObject for the stop event, written by IsStopTypeValid.
        /// </summary>
        private TemplateTitleObject _stopObject;
        private double _lastStopOffset;
        private double _currentStopOffset;

        private bool _isModified;
        #endregion
        #region Public Properties
        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            set
            {
                if (_isModified != value)
                {
                    _isModified = value;
                    // The apply button is only enabled while there are unapplied edits; the setter
                    // touches it only when the value really changes.
                    _applyButton.Enabled = _isModified;
                }
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns false when the user declines or a check fails, true when there was nothing to do
        /// or the changes were written.
        /// </summary>
        public bool ApplyChanges()
        {
            if (_titleObject == null || !IsModified)
                return true;

            // Choosing Endless for a looped object detaches its stop event, so if other events
            // hang under it the user is asked first; answering No drops the pending edit instead
            // of applying it.
            if (_titleObject.IsLooped && 
                _stopTypeComboBox.SelectedIndex == 3 && 
                _titleObject.StopEvent.HasChilds() && 
                System.Windows.Forms.DialogResult.No == MessageBox.Show(this, 
                    Resources.Messages.RemoveChildsEvents, 
                    Resources.Captions.ApplyChanges, 
                    MessageBoxButtons.YesNo, 
                    MessageBoxIcon.Hand))
            {
                IsModified = false;
                return false;
            }

            // Validate
            if (!IsStartOffsetValid() || !IsStopOffsetValid() ||
                !IsStartTypeValid() || !IsStopTypeValid())
            {
                IsModified = false;
                return false;
            }
            
            // The start event is detached from its old parent first so it sits under exactly one
            // parent after the switch below attaches it again.
            if (_titleObject.StartEvent.ParentEvent != null)
            {
                _titleObject.StartEvent.ParentEvent.RemoveChild(_titleObject.StartEvent);
            }
            _titleObject.StartEvent.Offset = _currentStartOffset;
            switch (_startTypeComboBox.SelectedIndex)
            {
                // Index 0 hangs the event under the template's own start event; indexes 1 and 2
                // use the start or stop event of the object chosen in the list.
                case 0: // Beginning
                    _titleObject.TitlesTemplate.StartEvent.AddChild(_titleObject.StartEvent);
                    break;
                case 1: // Start
                    _startObject.StartEvent.AddChild(_titleObject.StartEvent);
                    break;
                case 2: // Stop
                    _startObject.StopEvent.AddChild(_titleObject.StartEvent);
                    break;
            }

            // A stop event is only placed when the object is looped; otherwise it keeps its parent
            // and offset.
            if (_titleObject.IsLooped)
            {
                if (_titleObject.StopEvent.ParentEvent != null)
                {
                    _titleObject.StopEvent.ParentEvent.RemoveChild(_titleObject.StopEvent);
                }
                // For index 3 (Endless) no case matches, so the stop event stays detached and its
                // offset is not written; this keeps the out-of-range value that IsStopOffsetValid
                // may store from ever reaching the event.
                switch (_stopTypeComboBox.SelectedIndex)
                {
                    case 0: // Beginning
                        _titleObject.TitlesTemplate.StartEvent.AddChild(_titleObject.StopEvent);
                        _titleObject.StopEvent.Offset = _currentStopOffset;
                        break;
                    case 1: // Start
                        _stopObject.StartEvent.AddChild(_titleObject.StopEvent);
                        _titleObject.StopEvent.Offset = _currentStopOffset;
                        break;
                    case 2: // Stop
                        _stopObject.StopEvent.AddChild(_titleObject.StopEvent);
                        _titleObject.StopEvent.Offset = _currentStopOffset;
                        break;
                }
                _titleObject.IsEndless = (_stopTypeComboBox.SelectedIndex == 3);
            }
            IsModified = false;
            // The applied offsets become the new baseline for the Leave handlers, so retyping the
            // same number does not count as an edit.
            _lastStartOffset = _titleObject.StartEvent.Offset;
            _lastStopOffset = _titleObject.StopEvent.Offset;

            if (ObjectTimeLineChanged != null)
            {
                // Raised with null event arguments; handlers get only the sender.
                ObjectTimeLineChanged(this, null);
            }

            return true;
        }
        #endregion
        public event EventHandler ObjectTimeLineChanged;
        #region Private Methods
        private void TimelineForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            _parentForm.SelectedObjectChanged -= new EventHandler(this._SelectedObjectChanged);
        }
        #region Tooltip and Error Provider
        /// <summary>
        /// Clears the error icon of each of the four checked controls; the change handlers call it
        /// first so that a stale icon disappears as soon as the user edits a control.
        /// </summary>
        private void ResetErrorProviders()
        {
            errorProvider1.SetError(this._startTypeComboBox, string.Empty);
            errorProvider1.SetError(this._startOffsetTextBox, string.Empty);
            errorProvider1.SetError(this._stopTypeComboBox, string.Empty);
            errorProvider1.SetError(this._stopOffsetTextBox, string.Empty);
        }
        #endregion
        #region Control Events
        private void _SelectedObjectChanged(object sender, EventArgs e)
        {
            ResetErrorProviders();

            _isChangingTitleObject = true;

            _titleObject = _parentForm.SelectedObject;
            // With no selection every input is disabled and emptied, and the flag is cleared
            // before the early return so later user edits are counted again.
            if(_titleObject == null)
            {
                _startTypeComboBox.Enabled = false;
                _startObjectComboBox.Enabled = false;
                _startObjectComboBox.DataSource = null;
                _startOffsetTextBox.Enabled = false;
                _startOffsetTextBox.Text = String.Empty;
                _stopTypeComboBox.Enabled = false;
                _stopObjectComboBox.Enabled = false;
                _stopObjectComboBox.DataSource = null;
                _stopOffsetTextBox.Enabled = false;
                _stopOffsetTextBox.Text = String.Empty;
                IsModified = false;

                _isChangingTitleObject = false;
                return;
            }

            IsModified = false;
            _startTypeComboBox.Enabled = true;
            _startOffsetTextBox.Enabled = true;

            _lastStartOffset = _titleObject.StartEvent.Offset;
            _lastStopOffset = _titleObject.StopEvent.Offset;

            // The type index is worked out from the event's current parent: the template's start
            // event gives 0, another start event gives 1, anything else gives 2, so the combo box
            // matches the existing tree.
            if (_titleObject.StartEvent.ParentEvent == _titleObject.TitlesTemplate.StartEvent)
            {
                _startTypeComboBox.SelectedIndex = 0; // Beginning of template
            }
            else if (_titleObject.StartEvent.ParentEvent.IsStartEvent)
            {
                _startTypeComboBox.SelectedIndex = 1; // Start
            }
            else
            {
                _startTypeComboBox.SelectedIndex = 2; // Stop
            }
            _startOffsetTextBox.Text = _titleObject.StartEvent.Offset.ToString();
            
            if (!_titleObject.IsLooped)
            {
                _stopTypeComboBox.Enabled = false;
                _stopOffsetTextBox.Enabled = false;
            }
            else if (_titleObject.IsEndless)
            {
                _stopTypeComboBox.Enabled = true;
                // With index 3 the call to UpdateStopObjects below disables the object list and
                // the offset box.
                _stopTypeComboBox.SelectedIndex = 3; // Endless
            }
            else
            {
                _stopTypeComboBox.Enabled = true;
                _stopOffsetTextBox.Enabled = true;
                if (_titleObject.StopEvent.ParentEvent == _titleObject.TitlesTemplate.StartEvent)
                {
                    _stopTypeComboBox.SelectedIndex = 0; // Beginning of template
                }
                else if (_titleObject.StopEvent.ParentEvent.IsStartEvent)
                {
                    _stopTypeComboBox.SelectedIndex = 1; // Start
                }
                else
                {
                    _stopTypeComboBox.SelectedIndex = 2; // Stop
                }
                _stopOffsetTextBox.Text = _titleObject.StopEvent.Offset.ToString();
            }

            // Runs after the type indexes are set, since each list depends on the chosen type, and
            // while the flag is still set, so that rebinding the lists does not mark the form
            // modified.
            UpdateStartObjects();
            UpdateStopObjects();

            _isChangingTitleObject = false;
        }

        private void _applyButton_Click(object sender, EventArgs e)
        {
            ApplyChanges();
        }

        private void onStartTypeChanged(object sender, EventArgs e)
        {
            ResetErrorProviders();

            if (_isChangingTitleObject)
                return;

            // The object list is rebuilt for the new type before the form is marked modified.
            UpdateStartObjects();
            IsModified = true;
        }
        private void _startTypeComboBox_Validated(object sender, EventArgs e)
        {
            IsStartTypeValid();
        }
        private bool IsStartTypeValid()
        {
            // Cleared first so a stale object from an earlier check never survives; with index 0
            // it stays null, and ApplyChanges does not need it then.
            _startObject = null;
            // Validate Object to be filled in.
            if (_startTypeComboBox.SelectedIndex > 0 &&
                ((_startObject = _startObjectComboBox.SelectedValue as TemplateTitleObject) == null))
            {
                errorProvider1.SetError(this._startTypeComboBox, Resources.Messages.StartObjectInvalid);
                // A failed check also turns IsModified off, which disables the apply button until
                // the user edits again.
                IsModified = false;
                return false;
            }
            errorProvider1.SetError(this._startTypeComboBox, string.Empty);
            return true;
        }

        /// <summary>
        /// Fills the start object list with the candidates for the chosen type and preselects the
        /// one the start event now hangs under.
        /// </summary>
        private void UpdateStartObjects()
        {
            switch (_startTypeComboBox.SelectedIndex)
            {
                case 0: // Beginning of template
                    _startObjectComboBox.Enabled = false;
                    _startObjectComboBox.DataSource = null;
                    break;
                case 1: // Start
                    {
                        _startObjectComboBox.Enabled = true;

                        ArrayList list = new ArrayList();
                        TemplateTitleObject selectedObject = null;
                        // Skips the object that owns the edited start event, and any object whose
                        // start event HasChild reports as under the edited start event. Example:
                        // template objects A, B, C, editing B whose start hangs under A's start:
                        // the list is A and C, and A is preselected.
                        foreach (TemplateTitleObject obj in _titleObject.TitlesTemplate.TitleObjects)
                        {
                            if(obj != _titleObject.StartEvent.TitleObject && 
                                !_titleObject.StartEvent.HasChild(obj.StartEvent))
                            {
                                // Wrapped in LocalObject so the combo box can show Name while
                                // SelectedValue returns the title object itself.
                                list.Add(new LocalObject(obj));
                                if(obj.StartEvent == _titleObject.StartEvent.ParentEvent)
                                {
                                    selectedObject = obj;
                                }
                            }
                        }
                        if (list.Count > 0)
                        {
                            _startObjectComboBox.DataSource = list;
                            _startObjectComboBox.DisplayMember = "Name";
                            _startObjectComboBox.ValueMember = "Value";
                            // When the current parent is not in the list, for example after
                            // switching from Beginning, the first candidate is selected.
                            if (selectedObject == null)
                            {
                                _startObjectComboBox.SelectedIndex = 0;
                            }
                            else
                            {
                                _startObjectComboBox.SelectedValue = selectedObject;
                            }
                            _startObjectComboBox.Enabled = true;
                        }
                        else
                        {
                            // With no candidates the list cannot be used, and IsStartTypeValid
                            // then reports the missing object on apply.
                            _startObjectComboBox.Enabled = false;
                        }
                    }
                    break;
                case 2: // Stop
                    {
                        _startObjectComboBox.Enabled = true;

                        ArrayList list = new ArrayList();
                        TemplateTitleObject selectedObject = null;
                        // Same as the Start case, but candidates and the preselection are matched
                        // on each object's stop event.
                        foreach (TemplateTitleObject obj in _titleObject.TitlesTemplate.TitleObjects)
                        {
                            if(obj != _titleObject.StartEvent.TitleObject && 
                                !_titleObject.StartEvent.HasChild(obj.StopEvent))
                            {
                                list.Add(new LocalObject(obj));
                                if(obj.StopEvent == _titleObject.StartEvent.ParentEvent)
                                {
                                    selectedObject = obj;
                                }
                            }
                        }
                        if (list.Count > 0)
                        {
                            _startObjectComboBox.DataSource = list;
                            _startObjectComboBox.DisplayMember = "Name";
                            _startObjectComboBox.ValueMember = "Value";
                            if (selectedObject == null)
                            {
                                _startObjectComboBox.SelectedIndex = 0;
                            }
                            else
                            {
                                _startObjectComboBox.SelectedValue = selectedObject;
                            }
                            _startObjectComboBox.Enabled = true;
                        }
                        else
                        {
                            _startObjectComboBox.Enabled = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same flow as onStartTypeChanged, for the stop side.
        /// </summary>
        private void onStopTypeChanged(object sender, EventArgs e)
        {
            ResetErrorProviders();

            if (_isChangingTitleObject)
                return;

            UpdateStopObjects();
            IsModified = true;
        }
        private void _stopTypeComboBox_Validated(object sender, EventArgs e)
        {
            // Mono validates every child when the dialog closes, also with no object selected.
            if (_titleObject != null)
                IsStopTypeValid();
        }
        /// <summary>
        /// Reads _titleObject without a null check, so callers must ensure an object is selected,
        /// as ApplyChanges and the Validated handler do.
        /// </summary>
        private bool IsStopTypeValid()
        {
            _stopObject = null;
            // Validate Object to be filled in.
            if(_titleObject.IsLooped && 
                _stopTypeComboBox.SelectedIndex > 0 && 
                _stopTypeComboBox.SelectedIndex < 3 &&
                ((_stopObject = _stopObjectComboBox.SelectedValue as TemplateTitleObject) == null))
            {
                errorProvider1.SetError(this._stopTypeComboBox, Resources.Messages.StopObjectInvalid);
                IsModified = false;
                return false;
            }
            errorProvider1.SetError(this._stopTypeComboBox, string.Empty);
            return true;
        }

        /// <summary>
        /// Like UpdateStartObjects, but also enables the offset box for indexes 0 to 2 and disables
        /// it for Endless, whose stop event gets no offset.
        /// </summary>
        private void UpdateStopObjects()
        {
            switch (_stopTypeComboBox.SelectedIndex)
            {
                case 0: // Beginning of template
                    _stopObjectComboBox.Enabled = false;
                    _stopObjectComboBox.DataSource = null;
                    _stopOffsetTextBox.Enabled = true;
                    break;
                case 1: // Start
                    {
                        _stopObjectComboBox.Enabled = true;
                        _stopOffsetTextBox.Enabled = true;

                        ArrayList list = new ArrayList();
                        TemplateTitleObject selectedObject = null;
                        // Candidates exclude the object owning the edited stop event and objects
                        // whose start event HasChild reports as under the edited stop event.
                        foreach (TemplateTitleObject obj in _titleObject.TitlesTemplate.TitleObjects)
                        {
                            if(obj != _titleObject.StopEvent.TitleObject && 
                                !_titleObject.StopEvent.HasChild(obj.StartEvent))
                            {
                                list.Add(new LocalObject(obj));
                                if(obj.StartEvent == _titleObject.StopEvent.ParentEvent)
                                {
                                    selectedObject = obj;
                                }
                            }
                        }
                        if (list.Count > 0)
                        {
                            _stopObjectComboBox.DataSource = list;
                            _stopObjectComboBox.DisplayMember = "Name";
                            _stopObjectComboBox.ValueMember = "Value";
                            if (selectedObject == null)
                            {
                                _stopObjectComboBox.SelectedIndex = 0;
                            }
                            else
                            {
                                _stopObjectComboBox.SelectedValue = selectedObject;
                            }
                            _stopObjectComboBox.Enabled = true;
                        }
                        else
                        {
                            _stopObjectComboBox.Enabled = false;
                        }

                    }
                    break;
                case 2: // Stop
                    {
                        _stopObjectComboBox.Enabled = true;
                        _stopOffsetTextBox.Enabled = true;


                        ArrayList list = new ArrayList();
                        TemplateTitleObject selectedObject = null;
                        // Same filtering as the Start case, matched on each object's stop event.
                        foreach (TemplateTitleObject obj in _titleObject.TitlesTemplate.TitleObjects)
                        {
                            if(obj != _titleObject.StopEvent.TitleObject && 
                                !_titleObject.StopEvent.HasChild(obj.StopEvent))
                            {
                                list.Add(new LocalObject(obj));
                                if(obj.StopEvent == _titleObject.StopEvent.ParentEvent)
                                {
                                    selectedObject = obj;
                                }
                            }
                        }
                        if (list.Count > 0)
                        {
                            _stopObjectComboBox.DataSource = list;
                            _stopObjectComboBox.DisplayMember = "Name";
                            _stopObjectComboBox.ValueMember = "Value";
                            if (selectedObject == null)
                            {
                                _stopObjectComboBox.SelectedIndex = 0;
                            }
                            else
                            {
                                _stopObjectComboBox.SelectedValue = selectedObject;
                            }
                            _stopObjectComboBox.Enabled = true;
                        }
                        else
                        {
                            _stopObjectComboBox.Enabled = false;
                        }
                    }
                    break;
                // Endless: no parent object and no offset.
                case 3:
                    _stopObjectComboBox.Enabled = false;
                    _stopObjectComboBox.DataSource = null;
                    _stopOffsetTextBox.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Rebinding DataSource also raises this event, so the flag check keeps loading from
        /// counting as an edit.
        /// </summary>
        private void _startObjectComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ResetErrorProviders();

            if (_isChangingTitleObject)
                return;

            IsModified = true;
        }

        private void _stopObjectComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ResetErrorProviders();

            if (_isChangingTitleObject)
                return;

            IsModified = true;
        }

        /// <summary>
        /// Marks an edit only when the text differs from the last loaded or applied offset.
        /// Example: last offset 2.5 and text "2.5" returns early; text "abc" fails to parse, the
        /// exception is swallowed, and the form is marked modified.
        /// </summary>
        private void _startOffsetTextBox_Leave(object sender, EventArgs e)
        {
            if (_isChangingTitleObject)
                return;

            try
            {
                if (_lastStartOffset == Convert.ToDouble(_startOffsetTextBox.Text))
                    return;
            }
            catch
            { }
            IsModified = true;
        }
        /// <summary>
        /// Any keystroke counts as an edit, even one that restores the old value.
        /// </summary>
        private void _startOffsetTextBox_TextChanged(object sender, EventArgs e)
        {
            ResetErrorProviders();

            if (_isChangingTitleObject)
                return;

            IsModified = true;
        }

        private void _startOffsetTextBox_Validated(object sender, EventArgs e)
        {
            IsStartOffsetValid();
        }

        /// <summary>
        /// Text that does not parse becomes -1000, outside the range, so one range test covers both
        /// cases. Examples: "12.5" is stored and passes; "1000", "" or "x" show the error and
        /// return false. Only a passing value is written to _currentStartOffset.
        /// </summary>
        private bool IsStartOffsetValid()
        {
            double startOffset;
            try
            {
                startOffset = Convert.ToDouble(_startOffsetTextBox.Text);
            }
            catch
            {
                startOffset = -MaxEventOffset - 1;
            }
            if (-MaxEventOffset <= startOffset && startOffset <= MaxEventOffset)
            {
                _currentStartOffset = startOffset;
                errorProvider1.SetError(this._startOffsetTextBox, string.Empty);
                return true;
            }
            else
            {
                errorProvider1.SetError(this._startOffsetTextBox, Resources.Messages.StartOffsetInvalid);
                IsModified = false;
                return false;
            }
        }

        /// <summary>
        /// Same comparison as the start Leave handler, against _lastStopOffset.
        /// </summary>
        private void _stopOffsetTextBox_Leave(object sender, EventArgs e)
        {
            if (_isChangingTitleObject)
                return;

            try
            {
                if (_lastStopOffset == Convert.ToDouble(_stopOffsetTextBox.Text))
                    return;
            }
            catch
            { }
            IsModified = true;
        }

        private void _stopOffsetTextBox_TextChanged(object sender, EventArgs e)
        {
            ResetErrorProviders();

            if (_isChangingTitleObject)
                return;

            IsModified = true;
        }

        private void _stopOffsetTextBox_Validated(object sender, EventArgs e)
        {
            if (_titleObject != null)
                IsStopOffsetValid();
        }

        /// <summary>
        /// Unlike the start check, any text passes when the object is not looped or Endless is
        /// chosen, even unparsable text stored as -1000; ApplyChanges never writes the stop offset
        /// in those cases.
        /// </summary>
        private bool IsStopOffsetValid()
        {
            double stopOffset;
            try
            {
                stopOffset = Convert.ToDouble(_stopOffsetTextBox.Text);
            }
            catch
            {
                stopOffset = -MaxEventOffset - 1;
            }
            // For a looped object with type 0 to 2 the same inclusive range from -999 to 999
            // applies.
            if (!_titleObject.IsLooped || (_stopTypeComboBox.SelectedIndex == 3) ||
                (-MaxEventOffset <= stopOffset && stopOffset <= MaxEventOffset))
            {
                _currentStopOffset = stopOffset;
                errorProvider1.SetError(this._stopOffsetTextBox, string.Empty);
                return true;
            }
            else
            {
                errorProvider1.SetError(this._stopOffsetTextBox, Resources.Messages.StopOffsetInvalid);
                IsModified = false;
                return false;
            }
        }

        #endregion
        #endregion
        #region Local Private classes
        /// <summary>
        /// Binding item for the object combo boxes: DisplayMember "Name" shows the object's name
        /// and ValueMember "Value" lets SelectedValue get and set the wrapped TemplateTitleObject.
        /// </summary>
        private class LocalObject
        {
            public LocalObject(TemplateTitleObject obj)
            {
                _object = obj;
            }
            public string Name
            {
                get
                {
                    return _object.Name;
                }
            }
            public TemplateTitleObject Value
            {
                get
                {
                    return _object;
                }
            }
            private TemplateTitleObject _object;
        }
        #endregion
    }
}
