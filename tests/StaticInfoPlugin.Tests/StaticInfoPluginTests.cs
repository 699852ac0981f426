/*
 * Checks StaticInfoPlugin's script loading, group parsing and replace handling. RoslynHelper
 * compiles a script file that holds only a GetAppearanceType method. Success is signalled by a
 * null result, and failure by error text with compiler codes. The replace test runs the chain from
 * replace file to view models to PluginConfigModel and then through an XML save and load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using StaticInfoPlugin;
using TitlePluginsInterfaces;
using Xunit;

namespace StaticInfoPlugin.Tests
{
    public class StaticInfoPluginTests
    {
        [Fact]
        public void AppearanceScriptIsCompiledAndRunInItsOwnDomain()
        {
            // The script is a bare method taking GameModel; it returns "Goalkeeper" when the
            // player's Position is G.
            var file = WriteScript(@"public string GetAppearanceType(GameModel game)
                {
                    return game.Player[""Position""] == ""G"" ? ""Goalkeeper"" : """";
                }");

            // The static TryLoadFile and the instance LoadFile both return null when the file
            // compiles. Only the instance path exposes AppearanceTypeSelector.
            Assert.Null(RoslynHelper.TryLoadFile(file));
            using (var roslyn = new RoslynHelper())
            {
                Assert.Null(roslyn.LoadFile(file));
                var player = new Dictionary<string, string> { { "Position", "G" } };
                Assert.Equal("Goalkeeper", roslyn.AppearanceTypeSelector.GetAppearanceType(new GameModel(player, null, null, null)));
            }
        }

        [Fact]
        public void AppearanceScriptErrorsAreReported()
        {
            // Returning an int from a string method is C# error CS0029, which both loaders report
            // as text. The selector stays null.
            var file = WriteScript("public string GetAppearanceType(GameModel game) { return 1; }");

            Assert.Contains("CS0029", RoslynHelper.TryLoadFile(file));
            using (var roslyn = new RoslynHelper())
            {
                Assert.Contains("CS0029", roslyn.LoadFile(file));
                Assert.Null(roslyn.AppearanceTypeSelector);
            }
        }

        [Fact]
        public void GroupsFileGivesSortColumns()
        {
            var root = XElement.Parse(@"<PlayerGroups>
                <Group Min='1' Max='3' ColumnName='Position' ColumnValue='G' />
                <Group Min='4' Max='9' ColumnName='Number' Sorted='-1' SortedStartPos='0' SortByInt='Goals' />
                <Group Min='10' Max='12' ColumnName='Number' Sorted='1' SortedStartPos='2' SortByStr='Name' />
            </PlayerGroups>");

            var groups = root.Elements("Group").Select(e => { var g = new GroupDesc(); g.Load(e); return g; }).ToList();

            // Groups without SortByInt or SortByStr read them as empty strings.
            Assert.Equal(new[] { "", "Goals", "" }, groups.Select(g => g.SortByInt));
            Assert.Equal(new[] { "", "", "Name" }, groups.Select(g => g.SortByStr));
        }

        [Fact]
        public void ReplacesChosenAtRunTimeAreSavedWithTheProject()
        {
            var replacesFile = XElement.Parse(@"<Replaces>
                <Replace DesignName='Arena' UserName='Arena' Editable='true'><Data Value='ArenaKey' /><Data Value='Other' /></Replace>
                <Replace DesignName='Sponsor' UserName='Sponsor'><Data Value='S1' /></Replace>
            </Replaces>");
            var model = new PluginConfigModel();
            // "Gone" is not in the replace file, so RemoveReplaceIfNotExistIn drops it; "Sponsor"
            // survives.
            model.Replaces["Gone"] = "old";
            model.Replaces["Sponsor"] = "S1";

            var replaces = replacesFile.Elements("Replace").Select(e =>
            {
                var vm = new ReplaceViewModel();
                // The dictionary maps the data value ArenaKey to "Main arena", and that mapped
                // text is what ends up in the saved replaces.
                vm.Load(e, new Dictionary<string, string> { { "ArenaKey", "Main arena" } });
                return vm;
            }).ToDictionary(vm => vm.DesignName);
            model.RemoveReplaceIfNotExistIn(replaces);
            model.SetupSelectedDesignValuesInViewModels(replaces);

            var runtime = new PluginRuntimeConfigViewModel();
            runtime.FromReplacesViewModels(replaces);
            // The runtime view model writes the chosen values back into the model's Replaces
            // before Save, so the run-time choice persists through the XML round trip.
            runtime.AppendToReplaces(model.Replaces);

            var doc = new XmlDocument();
            var element = doc.CreateElement("Plugin");
            doc.AppendChild(element);
            model.Save(element);
            var loaded = new PluginConfigModel();
            loaded.Load(element);

            Assert.Equal(new Dictionary<string, string> { { "Sponsor", "S1" }, { "Arena", "Main arena" } }, loaded.Replaces);
            Assert.Equal(model.Id, loaded.Id);
            // A Replace without DesignName is rejected with ConfigFormatException.
            Assert.Throws<ConfigFormatException>(() => new ReplaceViewModel().Load(XElement.Parse("<Replace UserName='x' />"), null));
        }

        /// <summary>
        /// Writes the script text to a new temporary file and returns its path for the loaders.
        /// </summary>
        private static string WriteScript(string text)
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }
    }
}
