/*
 * Tests sorting players by number in both directions and how PlayerViewPluginModel merges database
 * column names into its column list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using PlayerViewPluginNS;
using Xunit;

namespace TitlePlugins002015.Tests
{
    public class TitlePluginsTests
    {
        [Fact]
        public void PlayerNumbersSortAsNumbersBothWays()
        {
            // "x" is not a number; it sorts last ascending and first descending, while "9" comes
            // before "10" as numbers, not as strings.
            var players = new[] { "20", "9", "19", "x", "10" }.Select(n => new PlayerInfo { Number = n }).ToList();
            // ArrayList.Sort takes a non-generic IComparer, which the comparer is used as here.
            var list = new ArrayList(players);
            list.Sort(new PlayerComparerByNumber(ListSortDirection.Ascending));
            Assert.Equal(new[] { "9", "10", "19", "20", "x" }, list.Cast<PlayerInfo>().Select(p => p.Number));
            list.Sort(new PlayerComparerByNumber(ListSortDirection.Descending));
            Assert.Equal(new[] { "x", "20", "19", "10", "9" }, list.Cast<PlayerInfo>().Select(p => p.Number));
        }

        [Fact]
        public void DatabaseColumnsJoinTheModelUnusedAndKeepTheirSettings()
        {
            var model = new PlayerViewPluginModel();
            model.Columns.Add(new PlayerViewColumn { UseColumn = true, GUIColumnName = "Player", DatabaseColumnName = "Name" });
            // "Name" is already bound to the "Player" column, so only ID and Pos are added, named
            // after themselves and unused; the existing column keeps its settings.
            model.AddDatabaseColumns(new[] { "ID", "Name", "Pos" });
            Assert.Equal(new[] { "Player:Name:True", "ID:ID:False", "Pos:Pos:False" },
                model.Columns.Select(c => $"{c.GUIColumnName}:{c.DatabaseColumnName}:{c.UseColumn}"));
        }
    }
}
