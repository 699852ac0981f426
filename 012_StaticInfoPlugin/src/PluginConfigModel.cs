/*
 * Holds the plug-in's settings and moves them to and from one XmlElement. Load reads each setting
 * from the attribute of the same name and rebuilds the design-name map from the Replace children;
 * Save writes everything back the same way. RemoveReplaceIfNotExistIn and
 * SetupSelectedDesignValuesInViewModels reconcile that map with view models built from a replaces
 * file: the first prunes names the file lacks, and the second pushes stored choices into the view
 * models. Clone gives an independent copy for editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TitlePluginsInterfaces;

namespace StaticInfoPlugin
{
    /// <summary>
    /// The plug-in's settings, kept as attributes of the project's plug-in element; the chosen
    /// replaces are its "Replace" children (DesignName, Value).
    /// </summary>
    public class PluginConfigModel : ICloneable
    {
        /// <summary>
        /// Element and attribute names used for the XML form of Replaces.
        /// </summary>
        private static readonly string s_replace = "Replace";
        private static readonly string s_designName = "DesignName";
        private static readonly string s_value = "Value";

        public Guid Id { get; set; } = Guid.NewGuid();
        public string XamlFile { get; set; }
        public string DatabaseAddr { get; set; } = Constants.s_databaseAddrDefault;
        public bool ShowPreview { get; set; }
        public bool UseGroups { get; set; }
        public string GroupsFile { get; set; }
        public string Title { get; set; }
        public bool UsePlayerSelection { get; set; }
        public uint MaxPlayersCount { get; set; }
        public bool UseReplaces { get; set; }
        public string ReplacesFile { get; set; }
        public bool ShowRuntimeConfigurationOnStart { get; set; }
        public bool UseCSV { get; set; }
        public string CSVFile { get; set; }
        public string Delimiter { get; set; } = ",";
        public string Quote { get; set; } = "\"";
        public bool UseAppearanceTypeSelection { get; set; }
        public string AppearanceTypeSelectionFile { get; set; }
        public bool UseSQL { get; set; }
        public string SQLConfigFile { get; set; }
        /// <summary>
        /// Maps a design name to the value chosen for it; keys are unique, so each design name
        /// carries one value.
        /// </summary>
        public Dictionary<string, string> Replaces { get; private set; } = new Dictionary<string, string>();

        /// <summary>
        /// A null element leaves the settings as they are; a missing attribute keeps its default.
        /// </summary>
        public void Load(XmlElement element)
        {
            if (element == null)
                return;

            Guid id;
            // An Id attribute that is missing or not a valid Guid leaves the Id generated when the
            // object was created.
            if (Guid.TryParse(element.GetAttribute(nameof(Id)), out id))
                Id = id;
            // GetAttribute returns an empty string for a missing attribute, so plain string
            // settings like this one become empty. Only DatabaseAddr, Delimiter and Quote are
            // checked with HasAttribute first, which keeps their defaults when absent.
            XamlFile = element.GetAttribute(nameof(XamlFile));
            if (element.HasAttribute(nameof(DatabaseAddr)))
                DatabaseAddr = element.GetAttribute(nameof(DatabaseAddr));
            ShowPreview = ReadBool(element, nameof(ShowPreview));
            UseGroups = ReadBool(element, nameof(UseGroups));
            GroupsFile = element.GetAttribute(nameof(GroupsFile));
            Title = element.GetAttribute(nameof(Title));
            UsePlayerSelection = ReadBool(element, nameof(UsePlayerSelection));
            uint maxPlayersCount;
            // TryParse leaves 0 on failure, so a missing, negative, non-numeric or too large count
            // reads as 0.
            uint.TryParse(element.GetAttribute(nameof(MaxPlayersCount)), out maxPlayersCount);
            MaxPlayersCount = maxPlayersCount;
            UseReplaces = ReadBool(element, nameof(UseReplaces));
            ReplacesFile = element.GetAttribute(nameof(ReplacesFile));
            ShowRuntimeConfigurationOnStart = ReadBool(element, nameof(ShowRuntimeConfigurationOnStart));
            UseCSV = ReadBool(element, nameof(UseCSV));
            CSVFile = element.GetAttribute(nameof(CSVFile));
            if (element.HasAttribute(nameof(Delimiter)))
                Delimiter = element.GetAttribute(nameof(Delimiter));
            if (element.HasAttribute(nameof(Quote)))
                Quote = element.GetAttribute(nameof(Quote));
            UseAppearanceTypeSelection = ReadBool(element, nameof(UseAppearanceTypeSelection));
            AppearanceTypeSelectionFile = element.GetAttribute(nameof(AppearanceTypeSelectionFile));
            UseSQL = ReadBool(element, nameof(UseSQL));
            SQLConfigFile = element.GetAttribute(nameof(SQLConfigFile));

            // The map is emptied first so entries from an earlier Load do not survive. Only direct
            // Replace children count, and for a repeated DesignName the later element wins because
            // the indexer overwrites.
            Replaces.Clear();
            foreach (var replace in element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == s_replace))
            {
                Replaces[replace.GetAttribute(s_designName)] = replace.GetAttribute(s_value);
            }
        }

        public void Save(XmlElement element)
        {
            if (element == null)
                return;

            // Booleans are written by ToString as True or False, and the Id in its standard
            // hyphenated form; the parsers in Load read both back.
            element.SetAttribute(nameof(Id), Id.ToString());
            element.SetAttribute(nameof(XamlFile), XamlFile);
            element.SetAttribute(nameof(DatabaseAddr), DatabaseAddr);
            element.SetAttribute(nameof(ShowPreview), ShowPreview.ToString());
            element.SetAttribute(nameof(UseGroups), UseGroups.ToString());
            element.SetAttribute(nameof(GroupsFile), GroupsFile);
            element.SetAttribute(nameof(Title), Title);
            element.SetAttribute(nameof(UsePlayerSelection), UsePlayerSelection.ToString());
            element.SetAttribute(nameof(MaxPlayersCount), MaxPlayersCount.ToString());
            element.SetAttribute(nameof(UseReplaces), UseReplaces.ToString());
            element.SetAttribute(nameof(ReplacesFile), ReplacesFile);
            element.SetAttribute(nameof(ShowRuntimeConfigurationOnStart), ShowRuntimeConfigurationOnStart.ToString());
            element.SetAttribute(nameof(UseCSV), UseCSV.ToString());
            element.SetAttribute(nameof(CSVFile), CSVFile);
            element.SetAttribute(nameof(Delimiter), Delimiter);
            element.SetAttribute(nameof(Quote), Quote);
            element.SetAttribute(nameof(UseAppearanceTypeSelection), UseAppearanceTypeSelection.ToString());
            element.SetAttribute(nameof(AppearanceTypeSelectionFile), AppearanceTypeSelectionFile);
            element.SetAttribute(nameof(UseSQL), UseSQL.ToString());
            element.SetAttribute(nameof(SQLConfigFile), SQLConfigFile);

            // One Replace child is appended per map entry, created through the owner document so
            // it can be attached to this element.
            foreach (var replace in Replaces)
            {
                var child = element.OwnerDocument.CreateElement(s_replace);
                child.SetAttribute(s_designName, replace.Key);
                child.SetAttribute(s_value, replace.Value);
                element.AppendChild(child);
            }
        }

        /// <summary>
        /// Drops the chosen values whose design name the replaces file no longer has.
        /// </summary>
        public void RemoveReplaceIfNotExistIn(Dictionary<string, ReplaceViewModel> replacesViewModels)
        {
            // ToList copies the stale keys before removal, since removing from a Dictionary while
            // enumerating its Keys throws. Example: Replaces holds Logo and Font, the file defines
            // only Logo, so Font is removed.
            foreach (var designName in Replaces.Keys.Where(k => !replacesViewModels.ContainsKey(k)).ToList())
            {
                Replaces.Remove(designName);
            }
        }

        /// <summary>
        /// Each view model shows the value chosen before, or its first variant when none was.
        /// </summary>
        public void SetupSelectedDesignValuesInViewModels(Dictionary<string, ReplaceViewModel> replacesViewModels)
        {
            foreach (var replaceViewModel in replacesViewModels.Values)
            {
                string value;
                // Example: with Replaces holding Logo=Red, view model Logo gets Red, while view
                // model Font with variants Arial and Tahoma gets Arial. With no variants,
                // FirstOrDefault gives null.
                if (Replaces.TryGetValue(replaceViewModel.DesignName, out value))
                    replaceViewModel.SelectedDesignValue = value;
                else
                    replaceViewModel.SelectedDesignValue = replaceViewModel.DesignValuesVariants.FirstOrDefault();
            }
        }

        public object Clone()
        {
            // MemberwiseClone shares the Replaces dictionary, so the clone gets its own copy; the
            // other members are strings and value types and need no deeper copy.
            var cloned = (PluginConfigModel)MemberwiseClone();
            cloned.Replaces = new Dictionary<string, string>(Replaces);
            return cloned;
        }

        private static bool ReadBool(XmlElement element, string name)
        {
            bool value;
            // A missing or unparsable value yields false, which TryParse leaves on failure;
            // parsing ignores case, so True and true both read as true.
            bool.TryParse(element.GetAttribute(name), out value);
            return value;
        }
    }
}
