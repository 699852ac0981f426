namespace LordeVan.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LordeVan.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nothing to save. Please, specify nonempty name for at least one row..
        /// </summary>
        internal static string AllElementsEmpty {
            get {
                return ResourceManager.GetString("AllElementsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Apply changes to &quot;{0}&quot; project before switching a board?.
        /// </summary>
        internal static string ApplyChangesFailed {
            get {
                return ResourceManager.GetString("ApplyChangesFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to create video device..
        /// </summary>
        internal static string CreateDeviceError {
            get {
                return ResourceManager.GetString("CreateDeviceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CSV File does not exist, or cannot be accessed. Specify the correct path to CSV file..
        /// </summary>
        internal static string CSVFileInvalid {
            get {
                return ResourceManager.GetString("CSVFileInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Data source with the same name already exists. Specify unique name..
        /// </summary>
        internal static string DataSourceExists {
            get {
                return ResourceManager.GetString("DataSourceExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specify name for data source..
        /// </summary>
        internal static string DataSourceNameEmpty {
            get {
                return ResourceManager.GetString("DataSourceNameEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video device index out of range. Unable to create device..
        /// </summary>
        internal static string DeviceIndexOutOfRange {
            get {
                return ResourceManager.GetString("DeviceIndexOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Directory does not exist, or cannot be accessed. Specify the correct path to directory..
        /// </summary>
        internal static string DirectoryInvalid {
            get {
                return ResourceManager.GetString("DirectoryInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Row with the same name already exists. Specify unique name..
        /// </summary>
        internal static string DuplicateName {
            get {
                return ResourceManager.GetString("DuplicateName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified price is invalid. Specify time stamp in HH:mm:ss:ff format, or left this field empty to use default price value..
        /// </summary>
        internal static string DurationInvalid {
            get {
                return ResourceManager.GetString("DurationInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Saving CSV data failed. The specified file either already exists and cannot be overwritten, or the directory specified is invalid..
        /// </summary>
        internal static string ExportCSVFailed {
            get {
                return ResourceManager.GetString("ExportCSVFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to acquire board for sources project..
        /// </summary>
        internal static string FailedToAcquireBoard {
            get {
                return ResourceManager.GetString("FailedToAcquireBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to load title project. Create or open the new project to continue..
        /// </summary>
        internal static string FailedToLoadTitleProject {
            get {
                return ResourceManager.GetString("FailedToLoadTitleProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to open title project: error id = {0}. Check the correctness of project file path. Create or open the new project to continue..
        /// </summary>
        internal static string FailedToOpenTitleProject {
            get {
                return ResourceManager.GetString("FailedToOpenTitleProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specify filter..
        /// </summary>
        internal static string FilterEmpty {
            get {
                return ResourceManager.GetString("FilterEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified filter is invalid. Correct filter before applying changes..
        /// </summary>
        internal static string FilterInvalid {
            get {
                return ResourceManager.GetString("FilterInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to initialize playback on the board..
        /// </summary>
        internal static string InitPlaybackFailed {
            get {
                return ResourceManager.GetString("InitPlaybackFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to initialize title project..
        /// </summary>
        internal static string InitProjectFailed {
            get {
                return ResourceManager.GetString("InitProjectFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device is not yet initialized or filter graph building is failed..
        /// </summary>
        internal static string InvalidVideoDevice {
            get {
                return ResourceManager.GetString("InvalidVideoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specify name..
        /// </summary>
        internal static string NameEmpty {
            get {
                return ResourceManager.GetString("NameEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Board is absent in the system..
        /// </summary>
        internal static string NoBoard {
            get {
                return ResourceManager.GetString("NoBoard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No FD-300 boards is found in the sytem..
        /// </summary>
        internal static string NoFD300Boards {
            get {
                return ResourceManager.GetString("NoFD300Boards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DirectShow capture block is absent for this board. This device will be ignored. Install edition of FlexTitle with DirectShow support to enable the feature..
        /// </summary>
        internal static string NoLicenseForDevice {
            get {
                return ResourceManager.GetString("NoLicenseForDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No registration information is found. Using the product for evaluation purposes only..
        /// </summary>
        internal static string NoRegistration {
            get {
                return ResourceManager.GetString("NoRegistration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на All data sources must be defined to run title project..
        /// </summary>
        internal static string NotAllDataSources {
            get {
                return ResourceManager.GetString("NotAllDataSources", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specify project file name..
        /// </summary>
        internal static string ProjectEmpty {
            get {
                return ResourceManager.GetString("ProjectEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Project is already in use. All changes made after last refresh may be lost. Continue?.
        /// </summary>
        internal static string ProjectInUse {
            get {
                return ResourceManager.GetString("ProjectInUse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified file either does not exist or has an invalid data..
        /// </summary>
        internal static string ProjectInvalid {
            get {
                return ResourceManager.GetString("ProjectInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rollback to committed project impossible..
        /// </summary>
        internal static string ProjectRollbackImpossible {
            get {
                return ResourceManager.GetString("ProjectRollbackImpossible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Saving project failed. The specified file either already exists and cannot be overwritten, or the directory specified is invalid..
        /// </summary>
        internal static string ProjectSavingFailed {
            get {
                return ResourceManager.GetString("ProjectSavingFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Do you also want to remove refering child events?.
        /// </summary>
        internal static string RemoveChildsEvents {
            get {
                return ResourceManager.GetString("RemoveChildsEvents", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remove selected groups?.
        /// </summary>
        internal static string RemoveGroups {
            get {
                return ResourceManager.GetString("RemoveGroups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No layer selected to remove..
        /// </summary>
        internal static string RemoveLayer {
            get {
                return ResourceManager.GetString("RemoveLayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remove selected layers?.
        /// </summary>
        internal static string RemoveLayers {
            get {
                return ResourceManager.GetString("RemoveLayers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No pages selected for removing..
        /// </summary>
        internal static string RemovePages {
            get {
                return ResourceManager.GetString("RemovePages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No playlists selected for removing..
        /// </summary>
        internal static string RemovePlaylists {
            get {
                return ResourceManager.GetString("RemovePlaylists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remove current project?.
        /// </summary>
        internal static string RemoveProject {
            get {
                return ResourceManager.GetString("RemoveProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на One or more playlists are running now. Stop playlists before cleaning title cache? Current project will be rolled back to committed state..
        /// </summary>
        internal static string RemoveRunningPlaylists {
            get {
                return ResourceManager.GetString("RemoveRunningPlaylists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No rows selected for removing..
        /// </summary>
        internal static string RemoveSelectedRows {
            get {
                return ResourceManager.GetString("RemoveSelectedRows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remove selected data sources?.
        /// </summary>
        internal static string RemoveSources {
            get {
                return ResourceManager.GetString("RemoveSources", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Remove selected templates?.
        /// </summary>
        internal static string RemoveTemplates {
            get {
                return ResourceManager.GetString("RemoveTemplates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Saving CSV data failed. The specified file either already exists and cannot be overwritten, or the directory specified is invalid..
        /// </summary>
        internal static string SaveCSVData {
            get {
                return ResourceManager.GetString("SaveCSVData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Saving project failed. The specified file either already exists and cannot be overwritten, or the directory specified is invalid..
        /// </summary>
        internal static string SaveProject {
            get {
                return ResourceManager.GetString("SaveProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Saving timer data failed. The specified file either already exists and cannot be overwritten, or the directory specified is invalid..
        /// </summary>
        internal static string SaveTimerData {
            get {
                return ResourceManager.GetString("SaveTimerData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на This shortcut binding is already used by some command. Select another shortcut binding..
        /// </summary>
        internal static string ShortcutChanged {
            get {
                return ResourceManager.GetString("ShortcutChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified start time is invalid. Specify time stamp in HH:mm:ss:ff format, or left this field empty to use default start value..
        /// </summary>
        internal static string StartObjectInvalid {
            get {
                return ResourceManager.GetString("StartObjectInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified start offset is invalid. Specify time stamp in HH:mm:ss:ff format, or left this field empty to use default offset value..
        /// </summary>
        internal static string StartOffsetInvalid {
            get {
                return ResourceManager.GetString("StartOffsetInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified stop time is invalid. Specify time stamp in HH:mm:ss:ff format, or left this field empty to use default stop value..
        /// </summary>
        internal static string StopObjectInvalid {
            get {
                return ResourceManager.GetString("StopObjectInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specified stop offset is invalid. Specify time stamp in HH:mm:ss:ff format, or left this field empty to use default offset value..
        /// </summary>
        internal static string StopOffsetInvalid {
            get {
                return ResourceManager.GetString("StopOffsetInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Another title object is selected, apply changes or refresh data sources?.
        /// </summary>
        internal static string TitleObjectChanged {
            get {
                return ResourceManager.GetString("TitleObjectChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Specify title project file..
        /// </summary>
        internal static string TitleProjectEmpty {
            get {
                return ResourceManager.GetString("TitleProjectEmpty", resourceCulture);
            }
        }
    }
}
