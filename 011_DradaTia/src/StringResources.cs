/*
 * Exposes the application's user-visible text as static read-only properties. Each getter looks up
 * a resource whose key is the same as the property name by calling
 * Application.Current.FindResource, then casts the result to string. Nothing is cached, so every
 * read does a fresh lookup and returns whatever value the application's resources hold at that
 * moment. Message and most error properties also turn each two-character backslash-n sequence in
 * the stored text into a real line break. Captions, menu labels, format strings and filters come
 * back exactly as stored. TaskGraphTreeViewItem, for example, builds its header from
 * TaskGraphNodeFormat and labels its menu items from the menu properties.
 */
using System.Windows;

namespace DradaTia
{
    /// <summary>
    /// Every getter dereferences Application.Current, so these properties need a running WPF
    /// Application. A missing key makes FindResource throw. A resource that exists but is not a
    /// string turns into null through the as cast. The lookup goes through the application object,
    /// so it searches application-level and system resources only, never resources attached to a
    /// particular window or control.
    /// </summary>
    internal class StringResources
    {
        #region Captions
        /// <summary>
        /// Captions get no newline conversion. A backslash-n stored in one of these resources
        /// reaches the screen as two visible characters rather than a line break.
        /// </summary>
        public static string ErrorCap { get { return Application.Current.FindResource("ErrorCap") as string; } }
        public static string DeleteTaskCap { get { return Application.Current.FindResource("DeleteTaskCap") as string; } }
        public static string CreateGraphCap { get { return Application.Current.FindResource("CreateGraphCap") as string; } }
        public static string CreateTaskCap { get { return Application.Current.FindResource("CreateTaskCap") as string; } }
        public static string DeleteGraphCap { get { return Application.Current.FindResource("DeleteGraphCap") as string; } }
        public static string RenameTaskCap { get { return Application.Current.FindResource("RenameTaskCap") as string; } }
        public static string RemoveTaskFromScheduleCap { get { return Application.Current.FindResource("RemoveTaskFromScheduleCap") as string; } }
        public static string AbortCfgCap { get { return Application.Current.FindResource("AbortCfgCap") as string; } }
        public static string SaveCap { get { return Application.Current.FindResource("SaveCap") as string; } }
        public static string SelectFileCap { get { return Application.Current.FindResource("SelectFileCap") as string; } }
        public static string EncoderPropertiesCap { get { return Application.Current.FindResource("EncoderPropertiesCap") as string; } }
        public static string ImportCap { get { return Application.Current.FindResource("ImportCap") as string; } }
        public static string DeleteComponentCap { get { return Application.Current.FindResource("DeleteComponentCap") as string; } }
        public static string AddTaskToScheduleCap { get { return Application.Current.FindResource("AddTaskToScheduleCap") as string; } }
        public static string NoStatisticsCap { get { return Application.Current.FindResource("NoStatisticsCap") as string; } }
        #endregion

        #region Messages
        /// <summary>
        /// Replace is called on the result of the as cast. If the key resolves to something other
        /// than a string, the cast gives null and this getter throws NullReferenceException instead
        /// of returning null. Example: a stored value of "Line one\nLine two", written with
        /// backslash and n as two separate characters, comes back as two lines joined by a newline
        /// character.
        /// </summary>
        public static string ErrorMessage { get { return (Application.Current.FindResource("ErrorMessage") as string).Replace("\\n", "\n"); } }
        public static string EmptyAddressError { get { return (Application.Current.FindResource("EmptyAddressError") as string).Replace("\\n", "\n"); } }
        public static string EmptyNameError { get { return (Application.Current.FindResource("EmptyNameError") as string).Replace("\\n", "\n"); } }
        public static string CreateTaskError { get { return (Application.Current.FindResource("CreateTaskError") as string).Replace("\\n", "\n"); } }
        public static string CreateGraphError { get { return (Application.Current.FindResource("CreateGraphError") as string).Replace("\\n", "\n"); } }
        public static string LoadGraphError { get { return (Application.Current.FindResource("LoadGraphError") as string).Replace("\\n", "\n"); } }
        public static string SaveGraphError { get { return (Application.Current.FindResource("SaveGraphError") as string).Replace("\\n", "\n"); } }
        public static string DeleteGraphError { get { return (Application.Current.FindResource("DeleteGraphError") as string).Replace("\\n", "\n"); } }
        public static string ApplyCfgError { get { return (Application.Current.FindResource("ApplyCfgError") as string).Replace("\\n", "\n"); } }
        public static string AddInputDeviceError { get { return (Application.Current.FindResource("AddInputDeviceError") as string).Replace("\\n", "\n"); } }
        public static string AddOutputDeviceError { get { return (Application.Current.FindResource("AddOutputDeviceError") as string).Replace("\\n", "\n"); } }
        public static string AddInputProgramError { get { return (Application.Current.FindResource("AddInputProgramError") as string).Replace("\\n", "\n"); } }
        public static string AddVideoprocessorError { get { return (Application.Current.FindResource("AddVideoprocessorError") as string).Replace("\\n", "\n"); } }
        public static string AddEncoderError { get { return (Application.Current.FindResource("AddEncoderError") as string).Replace("\\n", "\n"); } }
        public static string AddSplicerError { get { return (Application.Current.FindResource("AddSplicerError") as string).Replace("\\n", "\n"); } }
        public static string AddOutputProgramError { get { return (Application.Current.FindResource("AddOutputProgramError") as string).Replace("\\n", "\n"); } }
        public static string DeleteInputDeviceError { get { return (Application.Current.FindResource("DeleteInputDeviceError") as string).Replace("\\n", "\n"); } }
        public static string DeleteOutputDeviceError { get { return (Application.Current.FindResource("DeleteOutputDeviceError") as string).Replace("\\n", "\n"); } }
        public static string DeleteInputProgramError { get { return (Application.Current.FindResource("DeleteInputProgramError") as string).Replace("\\n", "\n"); } }
        public static string DeleteVideoprocessorError { get { return (Application.Current.FindResource("DeleteVideoprocessorError") as string).Replace("\\n", "\n"); } }
        public static string DeleteEncoderError { get { return (Application.Current.FindResource("DeleteEncoderError") as string).Replace("\\n", "\n"); } }
        public static string DeleteSplicerError { get { return (Application.Current.FindResource("DeleteSplicerError") as string).Replace("\\n", "\n"); } }
        public static string DeleteOutputProgramError { get { return (Application.Current.FindResource("DeleteOutputProgramError") as string).Replace("\\n", "\n"); } }
        /// <summary>
        /// These error getters all apply the same conversion, so their resource texts may use
        /// backslash-n to break a long message into several lines.
        /// </summary>
        public static string StopEarlyStartError { get { return (Application.Current.FindResource("StopEarlyStartError") as string).Replace("\\n", "\n"); } }
        public static string UpdateCfgError { get { return (Application.Current.FindResource("UpdateCfgError") as string).Replace("\\n", "\n"); } }
        public static string ParseError { get { return (Application.Current.FindResource("ParseError") as string).Replace("\\n", "\n"); } }
        public static string SelectProgramError { get { return (Application.Current.FindResource("SelectProgramError") as string).Replace("\\n", "\n"); } }
        public static string SelectStreamError { get { return (Application.Current.FindResource("SelectStreamError") as string).Replace("\\n", "\n"); } }
        public static string ProgramNumberError { get { return (Application.Current.FindResource("ProgramNumberError") as string).Replace("\\n", "\n"); } }
        public static string StreamPIDError { get { return (Application.Current.FindResource("StreamPIDError") as string).Replace("\\n", "\n"); } }
        public static string StartCfgError { get { return (Application.Current.FindResource("StartCfgError") as string).Replace("\\n", "\n"); } }
        public static string ComponentsCfgError { get { return (Application.Current.FindResource("ComponentsCfgError") as string).Replace("\\n", "\n"); } }
        public static string EndCfgError { get { return (Application.Current.FindResource("EndCfgError") as string).Replace("\\n", "\n"); } }
        public static string GetStatisticsError { get { return (Application.Current.FindResource("GetStatisticsError") as string).Replace("\\n", "\n"); } }
        /// <summary>
        /// The Msg entries in this region are converted in the same way as the Error entries.
        /// Whether a string gets line breaks depends on its getter, not on which region it sits in.
        /// </summary>
        public static string DeleteScheduledTaskMsg { get { return (Application.Current.FindResource("DeleteScheduledTaskMsg") as string).Replace("\\n", "\n"); } }
        public static string DeleteTaskMsg { get { return (Application.Current.FindResource("DeleteTaskMsg") as string).Replace("\\n", "\n"); } }
        public static string DeleteGraphMsg { get { return (Application.Current.FindResource("DeleteGraphMsg") as string).Replace("\\n", "\n"); } }
        public static string RemoveTaskFromScheduleMsg { get { return (Application.Current.FindResource("RemoveTaskFromScheduleMsg") as string).Replace("\\n", "\n"); } }
        public static string SaveCfgMsg { get { return (Application.Current.FindResource("SaveCfgMsg") as string).Replace("\\n", "\n"); } }
        public static string DeleteComponentMsg { get { return (Application.Current.FindResource("DeleteComponentMsg") as string).Replace("\\n", "\n"); } }
        public static string CreateTaskMsg { get { return (Application.Current.FindResource("CreateTaskMsg") as string).Replace("\\n", "\n"); } }
        public static string TaskAlreadyInScheduleMsg { get { return (Application.Current.FindResource("TaskAlreadyInScheduleMsg") as string).Replace("\\n", "\n"); } }
        public static string NoStatisticsMsg { get { return (Application.Current.FindResource("NoStatisticsMsg") as string).Replace("\\n", "\n"); } }
        #endregion

        #region Filters
        /// <summary>
        /// Filter strings are returned unconverted. Any separator characters they contain pass
        /// through exactly as stored in the resources.
        /// </summary>
        public static string XmlFilter { get { return Application.Current.FindResource("XmlFilter") as string; } }
        public static string LogFilter { get { return Application.Current.FindResource("LogFilter") as string; } }
        #endregion

        #region Program Tree
        /// <summary>
        /// These are composite format strings, not finished text. Callers fill the placeholders
        /// with String.Format, so a placeholder index beyond the supplied arguments makes
        /// String.Format throw FormatException. TaskGraphNodeFormat, for instance, receives the
        /// graph name as {0} and the server name as {1}.
        /// </summary>
        public static string ServerNodeFormat { get { return Application.Current.FindResource("ServerNodeFormat") as string; } }
        public static string GraphNodeFormat { get { return Application.Current.FindResource("GraphNodeFormat") as string; } }
        public static string TaskNodeFormat { get { return Application.Current.FindResource("TaskNodeFormat") as string; } }
        public static string TaskGraphNodeFormat { get { return Application.Current.FindResource("TaskGraphNodeFormat") as string; } }
        #endregion

        /// <summary>
        /// These plain labels get no newline conversion, so each read returns the resource text
        /// unchanged.
        /// </summary>
        public static string Error { get { return Application.Current.FindResource("Error") as string; } }
        public static string Stopped { get { return Application.Current.FindResource("Stopped") as string; } }
        public static string Running { get { return Application.Current.FindResource("Running") as string; } }
        public static string Configuration { get { return Application.Current.FindResource("Configuration") as string; } }
        public static string Others { get { return Application.Current.FindResource("Others") as string; } }

        /// <summary>
        /// Each access performs a new lookup. A caller that stores the returned string keeps that
        /// text even if the resources are replaced later.
        /// </summary>
        public static string GraphName { get { return Application.Current.FindResource("GraphName") as string; } }
        public static string TaskName { get { return Application.Current.FindResource("TaskName") as string; } }

        public static string CPU { get { return Application.Current.FindResource("CPU") as string; } }

        #region Menus
        /// <summary>
        /// Menu headers are read once, when the menu item is created, as in TaskGraphTreeViewItem's
        /// constructor. A resource change after that point does not alter the text of a menu that
        /// already exists.
        /// </summary>
        public static string CreateTaskMenu { get { return Application.Current.FindResource("CreateTaskMenu") as string; } }
        public static string RenameTaskMenu { get { return Application.Current.FindResource("RenameTaskMenu") as string; } }
        public static string DeleteTaskMenu { get { return Application.Current.FindResource("DeleteTaskMenu") as string; } }
        public static string GraphDependenciesMenu { get { return Application.Current.FindResource("GraphDependenciesMenu") as string; } }
        public static string RemoveGraphMenu { get { return Application.Current.FindResource("RemoveGraphMenu") as string; } }
        public static string RenameGraphMenu { get { return Application.Current.FindResource("RenameGraphMenu") as string; } }
        public static string DeleteGraphMenu { get { return Application.Current.FindResource("DeleteGraphMenu") as string; } }
        public static string CPUUsageMenu { get { return Application.Current.FindResource("CPUUsageMenu") as string; } }
        public static string LicencesMenu { get { return Application.Current.FindResource("LicencesMenu") as string; } }
        public static string CreateGraphMenu { get { return Application.Current.FindResource("CreateGraphMenu") as string; } }
        public static string CreateGraphFromTemplateMenu { get { return Application.Current.FindResource("CreateGraphFromTemplateMenu") as string; } }
        public static string LoadGraphMenu { get { return Application.Current.FindResource("LoadGraphMenu") as string; } }
        public static string SaveGraphMenu { get { return Application.Current.FindResource("SaveGraphMenu") as string; } }
        public static string ShowGraphMenu { get { return Application.Current.FindResource("ShowGraphMenu") as string; } }
        #endregion

        /// <summary>
        /// The key is a plain string literal spelled exactly like the property name, as everywhere
        /// in this class. Renaming one without the other is not caught at compile time; the
        /// mismatch only shows when FindResource throws as the property is read.
        /// </summary>
        public static string DateTimeFromat { get { return Application.Current.FindResource("DateTimeFromat") as string; } }
        public static string Yes { get { return Application.Current.FindResource("Yes") as string; } }
        public static string No { get { return Application.Current.FindResource("No") as string; } }
        public static string About { get { return Application.Current.FindResource("About") as string; } }
        public static string Version { get { return Application.Current.FindResource("Version") as string; } }
        public static string ConfigureGraph { get { return Application.Current.FindResource("ConfigureGraph") as string; } }
        public static string FinishGraphCfg { get { return Application.Current.FindResource("FinishGraphCfg") as string; } }
        public static string RenameGraph { get { return Application.Current.FindResource("RenameGraph") as string; } }

        public static string Graph { get { return Application.Current.FindResource("Graph") as string; } }
        public static string Configuring { get { return Application.Current.FindResource("Configuring") as string; } }
        public static string DeleteCap { get { return Application.Current.FindResource("DeleteCap") as string; } }
        /// <summary>
        /// Unlike its neighbours, this entry applies the newline conversion. Its resource text may
        /// therefore contain backslash-n sequences that become line breaks.
        /// </summary>
        public static string EmptyGraphNameError { get { return (Application.Current.FindResource("EmptyGraphNameError") as string).Replace("\\n", "\n"); } }
        public static string GraphHeaderToolTip { get { return Application.Current.FindResource("GraphHeaderToolTip") as string; } }
        public static string GraphHeader { get { return Application.Current.FindResource("GraphHeader") as string; } }
        /// <summary>
        /// The two title strings are separate resources, so each can be changed independently of
        /// the other.
        /// </summary>
        public static string MainWindowTitle { get { return Application.Current.FindResource("MainWindowTitle") as string; } }
        public static string ConnectedMainWindowTitle { get { return Application.Current.FindResource("ConnectedMainWindowTitle") as string; } }

        #region Errors in Message Boxes
        /// <summary>
        /// Every getter in this region converts backslash-n to a newline, so these texts can span
        /// several lines when shown. Each one still throws if its key is missing or its resource is
        /// not a string.
        /// </summary>
        public static string TaskExistsError { get { return (Application.Current.FindResource("TaskExistsError") as string).Replace("\\n", "\n"); } }
        public static string GraphExistsError { get { return (Application.Current.FindResource("GraphExistsError") as string).Replace("\\n", "\n"); } }
        public static string InvalidPIDError { get { return (Application.Current.FindResource("InvalidPIDError") as string).Replace("\\n", "\n"); } }
        public static string ProgramExistError { get { return (Application.Current.FindResource("ProgramExistError") as string).Replace("\\n", "\n"); } }
        public static string SetClocksError { get { return (Application.Current.FindResource("SetClocksError") as string).Replace("\\n", "\n"); } }
        public static string SaveLogError { get { return (Application.Current.FindResource("SaveLogError") as string).Replace("\\n", "\n"); } }

        /// <summary>
        /// The import and export texts follow the same conversion rule and the same failure
        /// behaviour as the other message-box errors above.
        /// </summary>
        public static string ExportPropertiesError { get { return (Application.Current.FindResource("ExportPropertiesError") as string).Replace("\\n", "\n"); } }
        public static string NotInputDeviceCfg { get { return (Application.Current.FindResource("NotInputDeviceCfg") as string).Replace("\\n", "\n"); } }
        public static string ImportPropertiesError { get { return (Application.Current.FindResource("ImportPropertiesError") as string).Replace("\\n", "\n"); } }
        public static string DeviceTypeInvalid { get { return (Application.Current.FindResource("DeviceTypeInvalid") as string).Replace("\\n", "\n"); } }
        public static string DeviceTypeDiffers { get { return (Application.Current.FindResource("DeviceTypeDiffers") as string).Replace("\\n", "\n"); } }
        public static string FilterNameDiffers { get { return (Application.Current.FindResource("FilterNameDiffers") as string).Replace("\\n", "\n"); } }
        public static string NotOutputDeviceCfg { get { return (Application.Current.FindResource("NotOutputDeviceCfg") as string).Replace("\\n", "\n"); } }
        public static string NotTitleEngineCfg { get { return (Application.Current.FindResource("NotTitleEngineCfg") as string).Replace("\\n", "\n"); } }
        public static string NotEncoderCfg { get { return (Application.Current.FindResource("NotEncoderCfg") as string).Replace("\\n", "\n"); } }
        public static string NotSplicerCfg { get { return (Application.Current.FindResource("NotSplicerCfg") as string).Replace("\\n", "\n"); } }
        public static string EncoderTypeInvalid { get { return (Application.Current.FindResource("EncoderTypeInvalid") as string).Replace("\\n", "\n"); } }
        public static string EncoderTypeDiffers { get { return (Application.Current.FindResource("EncoderTypeDiffers") as string).Replace("\\n", "\n"); } }
        #endregion

        #region ToolTips
        public static string None { get { return Application.Current.FindResource("None") as string; } }
        /// <summary>
        /// ProgramIDError is converted like the message texts. None and Err_InvalidChar beside it
        /// are returned unchanged.
        /// </summary>
        public static string ProgramIDError { get { return (Application.Current.FindResource("ProgramIDError") as string).Replace("\\n", "\n"); } }
        public static string Err_InvalidChar { get { return Application.Current.FindResource("Err_InvalidChar") as string; } }
        #endregion

        /// <summary>
        /// Both of these texts are returned unconverted. A line break in them has to be stored as a
        /// real newline in the resource.
        /// </summary>
        public static string ProgramDescription { get { return Application.Current.FindResource("ProgramDescription") as string; } }
        public static string UnableToConnect { get { return Application.Current.FindResource("UnableToConnect") as string; } }

        #region ScheduleTask Dialog
        /// <summary>
        /// None of the schedule-dialog strings are converted. Any line break in them must be stored
        /// as an actual newline rather than as backslash-n.
        /// </summary>
        public static string ErrWeeklySelect { get { return Application.Current.FindResource("ErrWeeklySelect") as string; } }
        public static string ErrStartTimeGreater { get { return Application.Current.FindResource("ErrStartTimeGreater") as string; } }
        public static string ErrNoDaySelected { get { return Application.Current.FindResource("ErrNoDaySelected") as string; } }
        public static string ErrStartTimeToday { get { return Application.Current.FindResource("ErrStartTimeToday") as string; } }
        public static string InfoSeeTooltip { get { return Application.Current.FindResource("InfoSeeTooltip") as string; } }
        /// <summary>
        /// InfoTooltipFormat is a format string like the tree node formats. The placeholders it
        /// needs depend on the caller that formats it.
        /// </summary>
        public static string InfoTooltipFormat { get { return Application.Current.FindResource("InfoTooltipFormat") as string; } }
        /// <summary>
        /// There is one label per key from InfoMon to InfoSun, each looked up separately. A
        /// resource set that lacks one of these keys throws only when that particular property is
        /// read.
        /// </summary>
        public static string InfoMon { get { return Application.Current.FindResource("InfoMon") as string; } }
        public static string InfoTue { get { return Application.Current.FindResource("InfoTue") as string; } }
        public static string InfoWed { get { return Application.Current.FindResource("InfoWed") as string; } }
        public static string InfoThu { get { return Application.Current.FindResource("InfoThu") as string; } }
        public static string InfoFri { get { return Application.Current.FindResource("InfoFri") as string; } }
        public static string InfoSat { get { return Application.Current.FindResource("InfoSat") as string; } }
        public static string InfoSun { get { return Application.Current.FindResource("InfoSun") as string; } }
        /// <summary>
        /// QstStartTimeGreater is returned unconverted, like the Err entries earlier in this
        /// region.
        /// </summary>
        public static string QstStartTimeGreater { get { return Application.Current.FindResource("QstStartTimeGreater") as string; } }
        #endregion

    }
}
