/*
 * Runs TitlerProjectComponent through a save and load of layers, templates, pages, timers, data
 * sources, playlists and audio lines. It also covers a missing or broken file being refused, a
 * failed Init stopping the layers it already added, a loaded timer region taking its timer's task,
 * and the guard against overwriting a project written by someone else. The last test covers
 * MruStripMenu order kept in the registry. Each test writes into its own temp directory, and
 * TitleProject() writes a minimal title project with one object, Caption, that has one region.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LordeVan;
using LordeVan.DataSources;
using LordeVan.Playlists;
using LordeVan.Timers;
using Xunit;

namespace LordeVan.Tests
{
	/// <summary>
	/// This collection is shared with JobsTests, since both use the static MainForm.Project.
	/// </summary>
	[Collection("LordeVan")]
	public class ProjectTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "LordeVanTests" + Guid.NewGuid().ToString("N"));

		public ProjectTests()
		{
			Directory.CreateDirectory(_dir);
		}

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		string TitleProject()
		{
			string file = Path.Combine(_dir, "news.xml");
			File.WriteAllText(file, "<TitleProject><TitleObject Name='Caption' Duration='5'><Region Name='Text1' Rect='0,0,100,40'/></TitleObject></TitleProject>");
			return file;
		}

		[Fact]
		public void SavedProjectLoadsBackWithItsParts()
		{
			using (MainForm form = new MainForm(null))
			{
				TitlerProjectComponent project = MainForm.Project;
				SLTMTitleRunTime.TitleRenderTarget engine = new SLTMTitleRunTime.TitleRenderTarget(1920, 1080);
				Assert.True(project.SetVideoDevice(VideoDeviceType.FD300, 0));

				TitlesLayer layer = new TitlesLayer("News", TitleProject());
				Assert.True(project.Init(new[] { layer }));
				TitlesTemplate template = layer.Templates.Add("Lower third");
				PagesGroup group = new PagesGroup("Morning");
				project.SetPagesGroups(new[] { group });
				TitlesPage page = new TitlesPage(template, "Page 1", new Bitmap(8, 8), group);
				layer.Pages.Add(page);
				group.Add(page);
				// The timer Clock is named both by the TimerDataSource's path and by its one row.
				project._Timers.Add(new SLTimer { Name = "Clock" });
				TimerDataSource source = new TimerDataSource("Timers", "Clock");
				source.AddRow(new[] { "Clock" });
				project.DataSources.SetDataSources(new DataSource[] { source });
				Playlist playlist = new Playlist("Clips");
				playlist.AddLive(SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live2);
				project.SetPlaylists(new[] { playlist });
				// The audio line is 0 when saved and changed to 3 afterwards; reading 0 after Load
				// shows that Load restores the saved value.
				project.SetAudioLine(1, 0);

				string file = Path.Combine(_dir, "show.LordeVanProj");
				// The layout string ends with two NUL characters, and the layout read back is
				// returned without them.
				Assert.True(project.Save(file, "<DockPanel Layout='1' />\0\0"));
				// Save clears IsModified.
				Assert.False(project.IsModified);
				project.SetAudioLine(1, 3);

				string layout;
				Assert.True(project.Load(file, engine, out layout), project.LastErrorString);
				Assert.Equal("<DockPanel Layout='1' />", layout);
				// A file that was just saved loads back at the current format version.
				Assert.Equal(XmlTags.CurrentVersion, project.ProjectVersion);
				TitlesLayer loaded = project.TitlesLayers.Cast<TitlesLayer>().Single();
				// The layer keeps its Id through the round trip.
				Assert.Equal(layer.Id, loaded.Id);
				System.Collections.Generic.IEnumerator<TitlesTemplate> templates = loaded.Templates.GetEnumerator();
				Assert.True(templates.MoveNext());
				Assert.Equal("Lower third", templates.Current.Name);
				PagesGroup loadedGroup = project.PagesGroups.Cast<PagesGroup>().Single();
				Assert.Equal("Page 1", loadedGroup.Cast<TitlesPage>().Single().Name);
				Assert.NotNull(project._Timers["Clock"]);
				// The loaded source is still a TimerDataSource with the same path and row.
				TimerDataSource loadedSource = (TimerDataSource)project.DataSources.Cast<DataSource>().Single();
				Assert.Equal("Clock", loadedSource.Path);
				Assert.Equal("Clock", loadedSource.Rows.Single()[0]);
				Playlist loadedPlaylist = project.Playlists.Cast<Playlist>().Single();
				Assert.Equal(SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live2, loadedPlaylist.Items.First.Value.LiveLine);
				Assert.Equal(0, project.GetAudioLine(1));
				// The layer plays the title project on the preview engine it was loaded with.
				SLTMTitleCommon.TitleObjectsCollection.ITitleObjectsCollectionEnumerator objects = loaded.PreviewTitleProjectMgr.GetEnumerator();
				// The layer's preview title project lists Caption from the title project file.
				Assert.True(objects.MoveNext());
				Assert.Equal("Caption", objects.Current.Name);
				project.Close();
			}
		}

		[Fact]
		public void MissingOrBrokenProjectFileIsRefused()
		{
			using (MainForm form = new MainForm(null))
			{
				TitlerProjectComponent project = MainForm.Project;
				string layout;
				// A missing file gives exactly ProjectInvalid; a null engine is enough, since
				// nothing gets loaded.
				Assert.False(project.Load(Path.Combine(_dir, "none.LordeVanProj"), null, out layout));
				Assert.Equal(Resources.Messages.ProjectInvalid, project.LastErrorString);

				string broken = Path.Combine(_dir, "broken.LordeVanProj");
				// The layer Id is not a GUID, which makes the file invalid.
				File.WriteAllText(broken, "<Project><Layers><Layer Name='x' Id='not a guid' Project='a.xml'/></Layers><Layout>x</Layout></Project>");
				Assert.False(project.Load(broken, null, out layout));
				// The message starts with ProjectInvalid and may carry more detail. No layer
				// remains afterwards.
				Assert.StartsWith(Resources.Messages.ProjectInvalid, project.LastErrorString);
				Assert.Equal(0, project.TitlesLayers.Count);
			}
		}

		[Fact]
		public void RefusedLayersLeaveNoAddedLayerRunning()
		{
			using (MainForm form = new MainForm(null))
			{
				Assert.True(MainForm.Project.SetVideoDevice(VideoDeviceType.FD300, 0));
				TitlesLayer good = new TitlesLayer("News", TitleProject());
				// bad.xml is never written, so Init fails, and the good layer added before it is
				// not left running.
				Assert.False(MainForm.Project.Init(new[] { good, new TitlesLayer("Bad", Path.Combine(_dir, "bad.xml")) }));
				Assert.False(good.IsRunning);
			}
		}

		[Fact]
		public void LoadedTimerRegionTakesTheTaskOfItsTimer()
		{
			using (MainForm form = new MainForm(null))
			{
				TitlerProjectComponent project = MainForm.Project;
				Assert.True(project.SetVideoDevice(VideoDeviceType.FD300, 0));
				// The region Time is of type Timer. In the project file below it is bound to
				// column 0 of the timer source.
				File.WriteAllText(Path.Combine(_dir, "clock.xml"), "<TitleProject><TitleObject Name='Clock' Looped='1'><Region Name='Time' Type='Timer'/></TitleObject></TitleProject>");
				Guid id = Guid.NewGuid();
				string file = Path.Combine(_dir, "clock.LordeVanProj");
				File.WriteAllText(file, "<Project ProjectVersion='1.0'><Timers><Timer Active='False' Master='Master' Name='Clock' Parent='no parent' Start='00:00:30' Stop='00:01:00' AutoReset='False' HideOnStop='True'/></Timers>" +
					"<DataSources><DataSource Id='" + id + "' Path='Clock' Name='Timers' Type='Timers'><Column Width='-1'/><Item Name='Clock'/></DataSource></DataSources>" +
					"<Layers><Layer Name='Sport' Id='" + Guid.NewGuid() + "' Project='clock.xml'><Template Name='Score'><TitleObject Name='Clock'><TitleElement Name='Time' DataSource='" + id + "' Column='0'/></TitleObject><Event/></Template></Layer></Layers><Layout>x</Layout></Project>");
				string layout;
				Assert.True(project.Load(file, new SLTMTitleRunTime.TitleRenderTarget(720, 576), out layout), project.LastErrorString);

				// Selecting the timer's row in the template data sources loads its task into the region.
				DataSource source = project.DataSources.GetDataSourceById(id);
				// Selecting the row with the timer's name is what links the region to that timer.
				source.SelectedRow = source.Rows[0];
				// Timer regions are found by the Id of their data source.
				TitleElement region = project._TimerElements[id];
				Assert.True(region.LoadTask(ViewMode.Preview));
				// The region's preview task is the timer's own Task.
				Assert.Equal(project._Timers["Clock"].Task, region[ViewMode.Preview].Task);
				project.Close();
			}
		}

		/// <summary>
		/// This override answers no, so the in-use guard refuses the save without showing a dialog.
		/// </summary>
		class AnswerNoProject : TitlerProjectComponent
		{
			protected override bool ConfirmProjectInUse() { return false; }
		}

		[Fact]
		public void ProjectWrittenByAnotherTitlerIsNotOverwrittenWithoutConsent()
		{
			using (AnswerNoProject project = new AnswerNoProject())
			{
				Assert.True(project.SetVideoDevice(VideoDeviceType.FDExt, 0));
				string file = Path.Combine(_dir, "shared.LordeVanProj");
				Assert.True(project.Save(file, "<DockPanel />"));
				// The last write time is moved an hour ahead, so the file looks changed since this
				// project saved it.
				File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddHours(1));
				string before = File.ReadAllText(file);
				// The save is refused with ProjectInUse and the file keeps its earlier content.
				Assert.False(project.Save(file, "<DockPanel Other='1' />"));
				Assert.Equal(Resources.Messages.ProjectInUse, project.LastErrorString);
				Assert.Equal(before, File.ReadAllText(file));
				// Index 5 is out of range for FDExt and gives DeviceIndexOutOfRange.
				Assert.False(project.SetVideoDevice(VideoDeviceType.FDExt, 5));
				Assert.Equal(Resources.Messages.DeviceIndexOutOfRange, project.LastErrorString);
			}
		}

		[Fact]
		public void RecentFilesKeepNewestFirstAcrossRuns()
		{
			// A unique subkey under the program's registry key keeps runs apart; it is deleted at
			// the end.
			string key = Program.SLRegistryKey + @"\TestMRU" + Guid.NewGuid().ToString("N");
			ToolStripMenuItem menu = new ToolStripMenuItem();
			MruStripMenu mru = new MruStripMenu(menu, delegate { }, key, true, 2);
			mru.AddFile(Path.Combine(_dir, "a.LordeVanProj"));
			// With room for two entries and the newest first, adding a, b and c leaves c, b.
			mru.AddFile(Path.Combine(_dir, "b.LordeVanProj"));
			mru.AddFile(Path.Combine(_dir, "c.LordeVanProj"));
			// SetFirstFile(1) moves b to the front, giving b, c, which the reloaded menu reads
			// back.
			mru.SetFirstFile(1);
			mru.SaveToRegistry();

			MruStripMenu reloaded = new MruStripMenu(new ToolStripMenuItem(), delegate { }, key, true, 2);
			Assert.Equal(2, reloaded.MenuItems.Count);
			Assert.Equal(Path.Combine(_dir, "b.LordeVanProj"), reloaded.GetFileAt(0));
			Assert.Equal(Path.Combine(_dir, "c.LordeVanProj"), reloaded.GetFileAt(1));
			// Removing entry 0, b, leaves c at index 0.
			reloaded.RemoveFile(0);
			Assert.Equal(Path.Combine(_dir, "c.LordeVanProj"), reloaded.GetFileAt(0));
			Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key);
		}
	}
}
