using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LordeVan;
using LordeVan.Playlists;
using LordeVan.Timers;
using Xunit;

namespace LordeVan.Tests
{
	// MainForm.Project and the registry are shared: these tests run one at a time with ProjectTests.
	[Collection("LordeVan")]
	public class JobsTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "LordeVanJobs" + Guid.NewGuid().ToString("N"));

		public JobsTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		[Fact]
		public void DataSourcesReadCsvWithItsSeparatorsAndDirectoryWithItsFilter()
		{
			string csv = Path.Combine(_dir, "people.csv");
			File.WriteAllText(csv, "Name;Title\n\"Anna; A.\";Host\nBoris;Guest\n", Encoding.UTF8);
			CSVDataSource source = new CSVDataSource("People", csv, Encoding.UTF8.CodePage, ';', '"');
			source.UpdateData();
			Assert.Equal(new[] { "Name", "Title" }, source.Columns.Select(c => c.Header));
			Assert.Equal(new[] { "Anna; A.", "Host" }, source.Rows[0]);
			Assert.Equal(2, source.Rows.Count);

			// A file that is gone leaves the rows read before.
			File.Delete(csv);
			source.UpdateData();
			Assert.Equal(2, source.Rows.Count);

			File.WriteAllText(Path.Combine(_dir, "a.png"), "");
			File.WriteAllText(Path.Combine(_dir, "b.txt"), "");
			DirectoryDataSource images = new DirectoryDataSource("Images", _dir, "*.png");
			images.UpdateData();
			Assert.Equal("a.png", images.GetElementDescription(images.Rows.Single(), 0));
		}

		[Fact]
		public void TimerCountsDownToItsStopAndRewindsWhenAutoReset()
		{
			using (new MainForm(null))
			{
				SLTimer timer = new SLTimer { Name = "Clock", Start = TimeSpan.FromSeconds(2), Stop = TimeSpan.Zero, AutoReset = true, Started = true };
				timer.NextStepOrStop(TimeSpan.FromSeconds(1.5), false);
				Assert.Equal(TimeSpan.FromSeconds(0.5), timer.Current);
				Assert.True(timer.Started);
				timer.NextStepOrStop(TimeSpan.FromSeconds(1), false);
				Assert.False(timer.Started);
				Assert.Equal(TimeSpan.FromSeconds(2), timer.Current);
			}
		}

		[Fact]
		public void PlaylistItemsMoveAndAreRemoved()
		{
			Playlist playlist = new Playlist("Clips");
			var files = playlist.AddFiles(new[] { Path.Combine(_dir, "a.avi"), Path.Combine(_dir, "b.avi") });
			var live = playlist.AddLive(SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live3);
			playlist.MoveUp(live);
			Assert.Same(live.Value, playlist.Items.ElementAt(1));
			playlist.MoveDown(files[0]);
			Assert.Same(files[0].Value, playlist.Items.ElementAt(1));
			playlist.RemoveItem(files[0]);
			Assert.Equal(new[] { live.Value, files[1].Value }, playlist.Items.ToArray());
		}

		[Fact]
		public void PagesMoveWithinTheirGroupAndTemplatesAreRemovedWithTheSelection()
		{
			using (new MainForm(null))
			{
				File.WriteAllText(Path.Combine(_dir, "news.xml"), "<TitleProject><TitleObject Name='Caption'/></TitleProject>");
				TitlesLayer layer = new TitlesLayer("News", Path.Combine(_dir, "news.xml"));
				Assert.True(MainForm.Project.SetVideoDevice(VideoDeviceType.FD300, 0));
				Assert.True(MainForm.Project.Init(new[] { layer }));
				TitlesTemplate template = layer.Templates.Add("Lower third");
				PagesGroup group = new PagesGroup("Morning");
				TitlesPage first = new TitlesPage(template, "1", new System.Drawing.Bitmap(4, 4), group);
				TitlesPage second = new TitlesPage(template, "2", new System.Drawing.Bitmap(4, 4), group);
				group.Add(first);
				group.Add(second);
				group.MoveDown(0);
				Assert.Equal(new[] { second, first }, group.Cast<TitlesPage>());
				group.MoveUp(1);
				Assert.Equal(0, group.IndexOf(first));

				MainForm.Project.SelectedTemplate = template;
				layer.Templates.Remove(template);
				Assert.False(layer.Templates.Contains(template));
				Assert.Null(MainForm.Project.SelectedTemplate);
			}
		}

		[Fact]
		public void ShortcutsAreStoredAndAKeyInUseIsRefused()
		{
			using (new MainForm(null))
			using (ShortcutsForm form = new ShortcutsForm())
			{
				bool modified = false;
				MainForm.Project.ShortcutsModified += delegate { modified = true; };
				Action[] actions = form.Groups.SelectMany(g => g.Cast<Action>()).ToArray();
				actions[0].Keys = Keys.Control | Keys.F11;
				Assert.Same(actions[0], form.FindShortcut(actions[1], Keys.Control | Keys.F11));
				Assert.Null(form.FindShortcut(actions[0], Keys.Control | Keys.F11));
				Assert.Null(form.FindShortcut(actions[1], Keys.None));
				try
				{
					form.onOK(form, EventArgs.Empty);
					Assert.True(modified);
					Assert.Equal(Keys.Control | Keys.F11, MainForm.Project.ActionsGroups.Cast<ActionsGroup>().SelectMany(g => g.Cast<Action>()).First().Keys);
				}
				finally
				{
					Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(Program.SLRegistryKey + "\\Shortcuts", false);
				}
			}
		}
	}
}
