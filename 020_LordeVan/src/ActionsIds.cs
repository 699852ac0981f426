/*
 * Names the shortcut groups and actions. Each string is used both as an Id and as a registry key
 * or value name under Shortcuts. Renaming a constant therefore changes where the binding is
 * stored, and a binding saved under the old name no longer loads. Ids need to be unique within a
 * group because lookups and registry values go by Id.
 */
namespace LordeVan
{
    internal class ActionsIds
    {
        /// <summary>
        /// Pages group Id and its actions.
        /// </summary>
        public const string PagesGroup = "PagesGroup";
        public const string StartPagesBroadcast = "StartPagesBroadcast";
        public const string StopPagesBroadcast = "StopPagesBroadcast";
        public const string StartPagesPreview = "StartPagesPreview";
        public const string StopPagesPreview = "StopPagesPreview";
        public const string AddPage = "AddPage";
        public const string RemovePages = "RemovePages";
        public const string RenamePage = "RenamePage";
        public const string PageProperties = "PageProperties";
        public const string PageMoveDown = "PageMoveDown";
        public const string PageMoveUp = "PageMoveUp";
        public const string SwitchViewMode = "SwitchViewMode";

        /// <summary>
        /// Layer, TemplateDataSources and TemplateBroadcast group Ids, each followed by the Ids of
        /// its actions.
        /// </summary>
        public const string Layer = "Layer";
        public const string AddTemplate = "AddTemplate";
        public const string RemoveTemplates = "RemoveTemplates";
        public const string RenameTemplate = "RenameTemplate";
        public const string TemplateProperties = "TemplateProperties";
        public const string TemplateDataSources = "TemplateDataSources";
        public const string AddRow = "AddRow";
        public const string RemoveRow = "RemoveRow";
        public const string ModifyRow = "ModifyRow";
        public const string RefreshData = "RefreshData";
        public const string ExportData = "ExportData";
        public const string TemplateBroadcast = "TemplateBroadcast";
        public const string StartTemplateBroadcast = "StartTemplateBroadcast";
        public const string StopTemplateBroadcast = "StopTemplateBroadcast";
    }
}
