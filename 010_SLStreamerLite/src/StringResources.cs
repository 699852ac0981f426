/*
 * Exposes localized UI text as static read-only properties, each looking up a string by key in the
 * running WPF application's resources on every access. Nothing is cached, so a replaced resource
 * dictionary takes effect on the next read. Many getters also turn the two-character sequence
 * backslash-n stored in a resource into a real line break, so one resource entry can show as
 * several lines in a message box. The element and window classes read these values as message box
 * captions and texts, file dialog titles and filters, and labels.
 */
using System;
using System.Windows;

namespace SLStreamerLite
{
	/// <summary>
	/// Holds only static members. FindResource throws when a key is missing, and the cast throws
	/// when the resource is not a string. Every key used here must therefore exist as a string
	/// resource reachable from Application.Current, and the getters work only while the WPF
	/// application object exists.
	/// </summary>
	class StringResources
	{
		internal static string ErrorCap
		{
			// Returns the resource text unchanged; the export, import and apply error boxes use it
			// as their caption.
			get { return (string)Application.Current.FindResource("ErrorCap"); }
		}

		internal static string SaveCap
		{
			get { return (string)Application.Current.FindResource("SaveCap"); }
		}

		internal static string ApplyCfgError
		{
			// Replace swaps the literal two characters backslash and n for a newline. A resource
			// holding "Cannot apply.\nCheck settings.", with a real backslash in it, shows on two
			// lines. Text without that sequence comes back as it is.
			get { return ((string)Application.Current.FindResource("ApplyCfgError")).Replace("\\n", "\n"); }
		}

		internal static string EmptyGraphNameError
		{
			get { return (string)Application.Current.FindResource("EmptyGraphNameError"); }
		}

		internal static string SelectProgramError
		{
			get { return (string)Application.Current.FindResource("SelectProgramError"); }
		}

		internal static string ProgramNumberError
		{
			// Plain lookup with no newline handling, so a backslash-n written in this resource
			// would appear literally.
			get { return (string)Application.Current.FindResource("ProgramNumberError"); }
		}

		internal static string StartCfgError
		{
			get { return ((string)Application.Current.FindResource("StartCfgError")).Replace("\\n", "\n"); }
		}

		internal static string SaveCfgMsg
		{
			get { return (string)Application.Current.FindResource("SaveCfgMsg"); }
		}

		internal static string Graph
		{
			get { return (string)Application.Current.FindResource("Graph"); }
		}

		internal static string GraphHeader
		{
			get { return (string)Application.Current.FindResource("GraphHeader"); }
		}

		internal static string GraphHeaderToolTip
		{
			// Tooltips get the same newline conversion as message texts, so the tooltip can span
			// several lines.
			get { return ((string)Application.Current.FindResource("GraphHeaderToolTip")).Replace("\\n", "\n"); }
		}

		internal static string Configuring
		{
			get { return (string)Application.Current.FindResource("Configuring"); }
		}

		internal static string Running
		{
			get { return (string)Application.Current.FindResource("Running"); }
		}

		internal static string Stopped
		{
			get { return (string)Application.Current.FindResource("Stopped"); }
		}

		internal static string About
		{
			get { return (string)Application.Current.FindResource("About"); }
		}

		internal static string Version
		{
			get { return (string)Application.Current.FindResource("Version"); }
		}

		internal static string Company
		{
			get { return (string)Application.Current.FindResource("Company"); }
		}

		internal static string AdvancedProperties
		{
			get { return (string)Application.Current.FindResource("AdvancedProperties"); }
		}

		internal static string Name
		{
			get { return (string)Application.Current.FindResource("Name"); }
		}

		internal static string Type
		{
			get { return (string)Application.Current.FindResource("Type"); }
		}

		internal static string Number
		{
			get { return (string)Application.Current.FindResource("Number"); }
		}

		internal static string ComponentsCfgError
		{
			// Same lookup-then-Replace pattern as the other error texts; the result is a new
			// string, and the stored resource is not modified.
			get { return ((string)Application.Current.FindResource("ComponentsCfgError")).Replace("\\n", "\n"); }
		}

		internal static string DeleteCap
		{
			get { return (string)Application.Current.FindResource("DeleteCap"); }
		}

		internal static string DeleteGraphMsg
		{
			get { return ((string)Application.Current.FindResource("DeleteGraphMsg")).Replace("\\n", "\n"); }
		}

		internal static string AbortCfgCap
		{
			get { return (string)Application.Current.FindResource("AbortCfgCap"); }
		}

		internal static string UpdateCfgError
		{
			get { return ((string)Application.Current.FindResource("UpdateCfgError")).Replace("\\n", "\n"); }
		}

		internal static string EndCfgError
		{
			get { return ((string)Application.Current.FindResource("EndCfgError")).Replace("\\n", "\n"); }
		}

		internal static string ParseError
		{
			get { return ((string)Application.Current.FindResource("ParseError")).Replace("\\n", "\n"); }
		}

		internal static string ErrorMessage
		{
			get { return ((string)Application.Current.FindResource("ErrorMessage")).Replace("\\n", "\n"); }
		}

		internal static string SelectStreamError
		{
			get { return ((string)Application.Current.FindResource("SelectStreamError")).Replace("\\n", "\n"); }
		}

		internal static string StreamPIDError
		{
			get { return ((string)Application.Current.FindResource("StreamPIDError")).Replace("\\n", "\n"); }
		}

		internal static string ConfigureGraph
		{
			get { return (string)Application.Current.FindResource("ConfigureGraph"); }
		}

		internal static string FinishGraphCfg
		{
			get { return (string)Application.Current.FindResource("FinishGraphCfg"); }
		}

		internal static string CPU
		{
			get { return (string)Application.Current.FindResource("CPU"); }
		}

		public static string GetStatisticsError
		{
			// Passed with the component to ErrorMessageBox.Show when fetching statistics fails, so
			// the box shows this text together with details from the component.
			get { return ((string)Application.Current.FindResource("GetStatisticsError")).Replace("\\n", "\n"); }
		}

		public static string TaskExistsError
		{
			get { return ((string)Application.Current.FindResource("TaskExistsError")).Replace("\\n", "\n"); }
		}

		public static string GraphExistsError
		{
			get { return ((string)Application.Current.FindResource("GraphExistsError")).Replace("\\n", "\n"); }
		}

		public static string InvalidPIDError
		{
			get { return ((string)Application.Current.FindResource("InvalidPIDError")).Replace("\\n", "\n"); }
		}

		public static string EncoderPropertiesCap
		{
			get { return (string)Application.Current.FindResource("EncoderPropertiesCap"); }
		}

		public static string ProgramExistError
		{
			get { return ((string)Application.Current.FindResource("ProgramExistError")).Replace("\\n", "\n"); }
		}

		public static string SetClocksError
		{
			get { return ((string)Application.Current.FindResource("SetClocksError")).Replace("\\n", "\n"); }
		}

		public static string SaveLogError
		{
			get { return ((string)Application.Current.FindResource("SaveLogError")).Replace("\\n", "\n"); }
		}

		public static string LogFilter
		{
			// Assigned to a file dialog Filter, so the text must use the "description|pattern"
			// pairs that the dialog accepts; a malformed value makes the assignment throw.
			get { return (string)Application.Current.FindResource("LogFilter"); }
		}

		public static string SelectFileCap
		{
			// Used as the title of both the export and import file dialogs.
			get { return (string)Application.Current.FindResource("SelectFileCap"); }
		}

		public static string XmlFilter
		{
			// Filter for the XML configuration export and import dialogs; it has the same format
			// rule as LogFilter.
			get { return (string)Application.Current.FindResource("XmlFilter"); }
		}

		public static string ExportPropertiesError
		{
			get { return ((string)Application.Current.FindResource("ExportPropertiesError")).Replace("\\n", "\n"); }
		}

		public static string NotInputDeviceCfg
		{
			get { return ((string)Application.Current.FindResource("NotInputDeviceCfg")).Replace("\\n", "\n"); }
		}

		public static string ImportPropertiesError
		{
			get { return ((string)Application.Current.FindResource("ImportPropertiesError")).Replace("\\n", "\n"); }
		}

		public static string DeviceTypeInvalid
		{
			get { return ((string)Application.Current.FindResource("DeviceTypeInvalid")).Replace("\\n", "\n"); }
		}

		public static string DeviceTypeDiffers
		{
			get { return ((string)Application.Current.FindResource("DeviceTypeDiffers")).Replace("\\n", "\n"); }
		}

		public static string ImportCap
		{
			get { return (string)Application.Current.FindResource("ImportCap"); }
		}

		public static string FilterNameDiffers
		{
			get { return ((string)Application.Current.FindResource("FilterNameDiffers")).Replace("\\n", "\n"); }
		}

		public static string NotOutputDeviceCfg
		{
			get { return ((string)Application.Current.FindResource("NotOutputDeviceCfg")).Replace("\\n", "\n"); }
		}

		public static string NotTitleEngineCfg
		{
			// Shown when an imported file's root element is not TitleEngine, instead of the
			// generic import error.
			get { return ((string)Application.Current.FindResource("NotTitleEngineCfg")).Replace("\\n", "\n"); }
		}

		public static string NotEncoderCfg
		{
			get { return ((string)Application.Current.FindResource("NotEncoderCfg")).Replace("\\n", "\n"); }
		}

		public static string EncoderTypeInvalid
		{
			get { return ((string)Application.Current.FindResource("EncoderTypeInvalid")).Replace("\\n", "\n"); }
		}

		public static string EncoderTypeDiffers
		{
			get { return ((string)Application.Current.FindResource("EncoderTypeDiffers")).Replace("\\n", "\n"); }
		}

		public static string CreateGraphError
		{
			get { return ((string)Application.Current.FindResource("CreateGraphError")).Replace("\\n", "\n"); }
		}

		public static string NoStatisticsCap
		{
			get { return (string)Application.Current.FindResource("NoStatisticsCap"); }
		}

		public static string NoStatisticsMsg
		{
			// Shown when statistics were read successfully but came back null or empty;
			// NoStatisticsCap is its caption.
			get { return ((string)Application.Current.FindResource("NoStatisticsMsg")).Replace("\\n", "\n"); }
		}

		public static string None
		{
			get { return (string)Application.Current.FindResource("None"); }
		}

		public static string ProgramIDError
		{
			get { return ((string)Application.Current.FindResource("ProgramIDError")).Replace("\\n", "\n"); }
		}

		public static string Err_InvalidChar
		{
			// Returned without newline conversion, unlike most of the error texts here.
			get { return (string)Application.Current.FindResource("Err_InvalidChar"); }
		}

		public static string ProgramDescription
		{
			get { return (string)Application.Current.FindResource("ProgramDescription"); }
		}

		public static string DeleteSplicerError
		{
			get { return ((string)Application.Current.FindResource("DeleteSplicerError")).Replace("\\n", "\n"); }
		}

		public static string NotSplicerCfg
		{
			get { return ((string)Application.Current.FindResource("NotSplicerCfg")).Replace("\\n", "\n"); }
		}

		public static string AddSplicerError
		{
			// Last of the message texts; like the others, it is looked up fresh on each read.
			get { return ((string)Application.Current.FindResource("AddSplicerError")).Replace("\\n", "\n"); }
		}
	}
}
