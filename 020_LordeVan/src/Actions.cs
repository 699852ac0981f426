/*
 * Defines the application's shortcut catalogue, four groups of Actions with default keys, and
 * shows them in a property grid. At construction, bindings saved in the registry override the
 * defaults. Each group is a collection that supplies its own property list through
 * ICustomTypeDescriptor, with one descriptor per action. The converters make a group show as
 * "Actions group" and each action show by its Name. Key presses are matched per group by
 * PerformClick, so the same key can be bound in different groups. SR and SRDescriptionAttribute
 * turn resource keys into localized grid descriptions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace LordeVan
{
    #region Actions Groups Collection class
    /// <summary>
    /// Holds ActionsGroup items, which are found by group Id through the string indexer.
    /// </summary>
    internal class ActionsGroupCollection : CollectionBase
    {
        public ActionsGroupCollection()
            : base()
        {
            // Groups and actions are added in a fixed order, and that order is the order the grid
            // lists them. Insert, Delete and F2 appear in several groups, which works because
            // PerformClick only searches one group.
            ActionsGroup group;
            group = new ActionsGroup(ActionsIds.Layer, Resources.Strings.Layer);
            group.Add(new Action(ActionsIds.AddTemplate, Resources.Strings.AddTemplate, Keys.Insert));
            group.Add(new Action(ActionsIds.RemoveTemplates, Resources.Strings.RemoveTemplates, Keys.Delete));
            group.Add(new Action(ActionsIds.RenameTemplate, Resources.Strings.RenameTemplate, Keys.F2));
            group.Add(new Action(ActionsIds.TemplateProperties, Resources.Strings.TemplateProperties, Keys.Enter));
            this.List.Add(group);

            group = new ActionsGroup(ActionsIds.TemplateDataSources, Resources.Strings.TemplateDataSources);
            group.Add(new Action(ActionsIds.AddRow, Resources.Strings.AddRow, Keys.Insert));
            group.Add(new Action(ActionsIds.RemoveRow, Resources.Strings.RemoveRow, Keys.Delete));
            group.Add(new Action(ActionsIds.ModifyRow, Resources.Strings.ModifyRow, Keys.Enter));
            group.Add(new Action(ActionsIds.RefreshData, Resources.Strings.RefreshData, Keys.F5));
            group.Add(new Action(ActionsIds.ExportData, Resources.Strings.ExportData, Keys.None));
            this.List.Add(group);

            group = new ActionsGroup(ActionsIds.TemplateBroadcast, Resources.Strings.TemplateBroadcast);
            group.Add(new Action(ActionsIds.StartTemplateBroadcast, Resources.Strings.StartTemplateBroadcast, Keys.None));
            group.Add(new Action(ActionsIds.StopTemplateBroadcast, Resources.Strings.StopTemplateBroadcast, Keys.None));
            this.List.Add(group);

            group = new ActionsGroup(ActionsIds.PagesGroup, Resources.Strings.PagesGroup);
            group.Add(new Action(ActionsIds.StartPagesBroadcast, Resources.Strings.StartPagesBroadcast, Keys.None));
            group.Add(new Action(ActionsIds.StopPagesBroadcast, Resources.Strings.StopPagesBroadcast, Keys.None));
            group.Add(new Action(ActionsIds.StartPagesPreview, Resources.Strings.StartPagesPreview, Keys.None));
            group.Add(new Action(ActionsIds.StopPagesPreview, Resources.Strings.StopPagesPreview, Keys.None));
            group.Add(new Action(ActionsIds.AddPage, Resources.Strings.AddPage, Keys.Insert));
            group.Add(new Action(ActionsIds.RemovePages, Resources.Strings.RemovePages, Keys.Delete));
            group.Add(new Action(ActionsIds.RenamePage, Resources.Strings.RenamePage, Keys.F2));
            group.Add(new Action(ActionsIds.PageProperties, Resources.Strings.PageProperties, Keys.F4));
            group.Add(new Action(ActionsIds.PageMoveDown, Resources.Strings.PageDown, Keys.None));
            group.Add(new Action(ActionsIds.PageMoveUp, Resources.Strings.PageUp, Keys.None));
            group.Add(new Action(ActionsIds.SwitchViewMode, Resources.Strings.SwitchViewMode, Keys.None));
            this.List.Add(group);

            // The registry layout is HKCU\<SLRegistryKey>\Shortcuts\<group Id>\<action Id>.
            // CreateSubKey opens the key or creates an empty one, so with no saved data every
            // default stays in place.
            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(Program.SLRegistryKey + "\\" + "Shortcuts"))
            {
                foreach (ActionsGroup ag in this.List)
                    ag.load(regKey);
            }
        }

        internal void Add(ActionsGroup actions)
        {
            List.Add(actions);
        }

        /// <summary>
        /// Linear scan; the first group with a matching Id wins, and an unknown Id yields null
        /// instead of throwing.
        /// </summary>
        internal ActionsGroup this[string index]
        {
            get
            {
                foreach (ActionsGroup group in this.List)
                    if (group.Id == index)
                        return group;
                return null;
            }
        }
    }
    #endregion

    #region Actions Group Converter
    internal class ActionsGroupConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Only the text for a group is replaced; expansion into child properties still comes
            // from the base ExpandableObjectConverter.
            if (destinationType == typeof(string) && value is ActionsGroup)
                return "Actions group";
            else return base.ConvertTo(context, culture, value, destinationType);
        }
    }
    #endregion

    #region Action Group Property Descriptor
    /// <summary>
    /// Presents one Action of a group as a grid property, named by the action's Id. Its value is
    /// the Action object itself, so the grid edits the action's Keys in place instead of calling
    /// SetValue.
    /// </summary>
    internal class ActionGroupPropertyDescriptor : PropertyDescriptor
    {
        private ActionsGroup _collection = null;
        /// <summary>
        /// The index is fixed when the descriptor is made. GetProperties builds new descriptors on
        /// each call, so the index matches the list as it was at that call.
        /// </summary>
        private int _index = -1;

        /// <summary>
        /// collection[index] must exist here, because base needs the action's Id as the property
        /// name.
        /// </summary>
        public ActionGroupPropertyDescriptor(ActionsGroup collection, int index)
            : base(collection[index].Id, null)
        {
            _collection = collection;
            _index = index;
        }

        public override bool CanResetValue(object component)
        {
            return true;
        }

        public override Type ComponentType
        {
            get { return _collection.GetType(); }
        }

        /// <summary>
        /// The component argument is ignored; the value always comes from the stored group and
        /// index.
        /// </summary>
        public override object GetValue(object component)
        {
            return _collection[_index];
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            // Reports Action as the property type, which brings in ActionConverter for display and
            // expansion.
            get { return _collection[_index].GetType(); }
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException();
        }

        public override void SetValue(object component, object value)
        {
            throw new NotSupportedException();
        }

        public override bool ShouldSerializeValue(object component)
        {
            return true;
        }
    }
    #endregion

    #region Actions Group
    /// <summary>
    /// An ordered list of Actions that is also its own type descriptor, so a grid shows one row per
    /// action instead of the class's CLR properties.
    /// </summary>
    internal class ActionsGroup : System.Collections.CollectionBase, ICloneable, ICustomTypeDescriptor
    {
        public ActionsGroup(string id, string name)
        {
            Id = id;
            Name = name;
        }
        public string Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns the group itself, labelled "Actions group" by ActionsGroupConverter, so it can
        /// be shown as one expandable entry.
        /// </summary>
        [TypeConverterAttribute(typeof(ActionsGroupConverter))]
        public ActionsGroup Shortcuts
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Deep copy: every Action is cloned, so changing Keys on the copy does not affect this
        /// group.
        /// </summary>
        public object Clone()
        {
            ActionsGroup ag = new ActionsGroup(Id, Name);
            foreach (Action a in List)
                ag.Add((Action)a.Clone());
            return ag;
        }

        public void Add(Action action)
        {
            List.Add(action);
        }

        public Action this[int index]
        {
            get { return (Action)List[index]; }
        }

        /// <summary>
        /// Returns the first action with this Id, or null when there is none.
        /// </summary>
        public Action this[string id]
        {
            get
            {
                foreach (Action action in this.List)
                    if (action.Id == id)
                        return action;
                return null;
            }
        }

        /// <summary>
        /// Compares the stored binding with the pressed key plus modifiers. For example Ctrl+F2
        /// gives Keys.F2 | Keys.Control. The first match stops the search and returns that action's
        /// perform result, so a match with no handler returns false without trying later actions.
        /// </summary>
        public bool PerformClick(KeyEventArgs e)
        {
            foreach (Action action in this.List)
                if ((Keys)action.Keys == (e.KeyCode | e.Modifiers))
                    return action.perform();
            return false;
        }

        public void save(Microsoft.Win32.RegistryKey baseRegKey)
        {
            // Each group writes to its own subkey named by Id, so the same action Id in two groups
            // keeps separate values.
            using (Microsoft.Win32.RegistryKey regKey = baseRegKey.CreateSubKey(this.Id))
            {
                foreach (Action action in this.List)
                    action.save(regKey);
            }
        }

        public void load(Microsoft.Win32.RegistryKey baseRegKey)
        {
            // Uses CreateSubKey instead of OpenSubKey, so loading also creates a group key that
            // does not exist yet.
            using (Microsoft.Win32.RegistryKey regKey = baseRegKey.CreateSubKey(this.Id))
            {
                foreach (Action action in this.List)
                    action.load(regKey);
            }
        }

        #region ICustomTypeDescriptor Members

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// The attribute filter is ignored; the grid always gets the full list of actions.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return GetProperties();
        }

        /// <summary>
        /// Builds one ActionGroupPropertyDescriptor per action in list order. An empty group gives
        /// an empty collection, so the grid shows nothing to expand.
        /// </summary>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection pdc = new PropertyDescriptorCollection(null);
           
            for (int i = 0; i < List.Count; i++)
            {
                ActionGroupPropertyDescriptor pd = new ActionGroupPropertyDescriptor(this, i);
                pdc.Add(pd);
            }
            return pdc;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion
    }
    #endregion

    #region Action Group Property Converter
     /// <summary>
     /// Shows an Action as its Name in the grid while still letting it expand into Keys.
     /// </summary>
     internal class ActionConverter : System.ComponentModel.ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, 
            object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Action)
                return (value as Action).Name;
            else return base.ConvertTo(context, culture, value, destinationType);
        }
    }
     #endregion

    #region SR helper class (localization)
    /// <summary>
    /// Lazily created singleton holding the resource manager for LordeVan.SLActionStrings in this
    /// assembly.
    /// </summary>
    internal class SR 
    {
        /// <summary>
        /// The lock object is made on first use. CompareExchange installs only the first object
        /// created, so threads that race here still end up locking the same instance.
        /// </summary>
        private static object s_InternalSyncObject;
        private static object InternalSyncObject
        {
            get
            {
                if (s_InternalSyncObject == null)
                {
                    object value = new object();
                    System.Threading.Interlocked.CompareExchange(ref s_InternalSyncObject, value, null);
                }
                return s_InternalSyncObject;
            }
        }

        #region Static Variables
        /// <summary>
        /// The single shared loader, created lazily by GetLoader.
        /// </summary>
        private static SR loader;
        #endregion Static Variables

        #region Instance Variables
        private System.Resources.ResourceManager resources;
        #endregion Instance Variables

        #region Virtual Properties

        private static System.Globalization.CultureInfo Culture
        {
            get
            {
                // A null culture makes ResourceManager look strings up in the current UI culture.
                return null;
            }
        }

        public System.Resources.ResourceManager Resources
        {
            get
            {
                return GetLoader().resources;
            }
        }
        #endregion Virtual Properties

        #region Constructors

        internal SR() {
            // Reads the LordeVan.SLActionStrings resources embedded in the assembly that defines
            // SR.
            this.resources = new System.Resources.ResourceManager("LordeVan.SLActionStrings", this.GetType().Assembly);
        }

        #endregion Constructors

        #region Private and Internal static methods

        /// <summary>
        /// Double-checked locking: the null test is repeated under the lock so that only one SR
        /// instance is ever built.
        /// </summary>
        private static SR GetLoader() {

            if (loader == null) {
                System.Threading.Monitor.Enter(InternalSyncObject);
                try {
                    if (loader == null) {
                        loader = new SR();
                    }
                } finally {
                    System.Threading.Monitor.Exit(InternalSyncObject);
                }
            }

            return loader;
        }

        #endregion Private and Internal static methods 

        #region Public static methods

        public static string GetString(string name, params object[] args) {
            SR sys = GetLoader();
            if (sys == null)
                return null;

            string res = sys.resources.GetString(name, SR.Culture);

            // String arguments longer than 1024 characters are cut to 1021 plus "..." (exactly
            // 1024) before formatting. The cut is written back into the caller's args array.
            if (args != null && args.Length > 0) {
                for (int i = 0; i < args.Length; i ++) {
                    String value = args[i] as String;
                    if (value != null && value.Length > 1024) {
                        args[i] = value.Substring(0, 1021) + "..."; 
                    }
                }
                // The resource text is used as the format string with the current culture; with no
                // args it is returned unformatted.
                return String.Format(System.Globalization.CultureInfo.CurrentCulture, res, args);
            } else {
                return res;
            }
        }
        public static string GetString(string name) {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            return sys.resources.GetString(name, SR.Culture);
        }
        public static object GetObject(string name) {
            SR sys = GetLoader();
            if (sys == null)
                return null;
            return sys.resources.GetObject(name, SR.Culture);
        }
        #endregion Public static methods
    }

    /// <summary>
    /// Holds a resource key instead of text and swaps in the localized string the first time it is
    /// read, for example "SHORTCUTACTION" on Action.Keys.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : DescriptionAttribute
    {
        private bool replaced;

        public SRDescriptionAttribute(string description) : base(description)
        {
        }

        public override string Description
        {
            get
            {
                // The flag makes the lookup run once, and later reads return the stored text.
                // Without it, the looked-up text would itself be treated as a key on the next
                // read.
                if (!replaced)
                {
                    replaced = true;
                    DescriptionValue = SR.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }
    #endregion
}
