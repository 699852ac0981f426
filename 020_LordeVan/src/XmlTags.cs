/*
 * Holds the element and attribute names used in project XML, so the reading and writing code share
 * one spelling. Lookups through XmlHelper ignore case, so a file whose names differ only in case
 * still matches on reading.
 */
namespace LordeVan
{
	public class XmlTags
	{
		/// <summary>
		/// SLTimer.Save writes, and Load reads, the attributes Active, Master, Name, Parent, Start,
		/// Stop, AutoReset and HideOnStop inside a Timer element.
		/// </summary>
		public const string Active = "Active";
		public const string AudioLine = "AudioLine";
		public const string AutoReset = "AutoReset";
		public const string CodePage = "CodePage";
		public const string Column = "Column";
		public const string CSV = "CSV";
		public const string DataSources = "DataSources";
		public const string DataSource = "DataSource";
		public const string Device = "Device";
		public const string Directory = "Directory";
		public const string DockPanel = "DockPanel";
		public const string Duration = "Duration";
		public const string EnableVideoPlayback = "EnableVideoPlayback";
		public const string Endless = "Endless";
		public const string Event = "Event";
		public const string File = "File";
		public const string Filter = "Filter";
		public const string HideOnStop = "HideOnStop";
		public const string Id = "Id";
		public const string IsTaskFile = "IsTaskFile";
		public const string Item = "Item";
		public const string Layer = "Layer";
		public const string Layers = "Layers";
		public const string Layout = "Layout";
		public const string Live = "Live";
		/// <summary>
		/// LiveLine maps to the text LineType, so LineType is the attribute name that appears in
		/// the file.
		/// </summary>
		public const string LiveLine = "LineType";
		/// <summary>
		/// For timers this attribute stores the TimerType name.
		/// </summary>
		public const string Master = "Master";
		public const string Name = "Name";
		public const string ProjectVersion = "ProjectVersion";
		/// <summary>
		/// Unlike its neighbours, this holds a version value, not a tag name.
		/// </summary>
		public const string CurrentVersion = "1.0";
		public const string Offset = "Offset";
		public const string Page = "Page";
		public const string PagesGroup = "PagesGroup";
		public const string PagesGroups = "PagesGroups";
		/// <summary>
		/// For a timer this holds the parent's Name, or an empty string when it has none.
		/// </summary>
		public const string Parent = "Parent";
		public const string Path = "Path";
		public const string Playlist = "Playlist";
		public const string Playlists = "Playlists";
		public const string Project = "Project";
		public const string Separator = "Separator";
		public const string SnapShot = "SnapShot";
		public const string Start = "Start";
		public const string Stop = "Stop";
		public const string Task = "Task";
		public const string Template = "Template";
		public const string Templates = "Templates";
		public const string TextSeparator = "TextSeparator";
		public const string Timer = "Timer";
		public const string Timers = "Timers";
		public const string TitleElement = "TitleElement";
		public const string TitleObject = "TitleObject";
		public const string TitleProject = "TitleProject";
		public const string Type = "Type";
		public const string ViewMode = "ViewMode";
		public const string Width = "Width";
	}
}
