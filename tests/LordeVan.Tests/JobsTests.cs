/*
 * Runs pieces of LordeVan outside the full app: CSV and directory data sources, a CSV export round
 * trip, DataSourcesCollection, SLTimer stepping, Playlist ordering, pages groups and templates. It
 * also shows several forms inside a plain host Form to check layout and behaviour. Each test gets
 * its own temp directory, created in the constructor and deleted recursively in Dispose. Tests
 * that touch the static MainForm.Project first construct MainForm(null) in a using block. The
 * "LordeVan" collection keeps all of this from running alongside ProjectTests.
 */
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
		/// <summary>
		/// The GUID in "N" format gives a unique directory name with no hyphens.
		/// </summary>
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
			// A header and two rows. The first data field is quoted because it contains the ';'
			// separator.
			File.WriteAllText(csv, "Name;Title\n\"Anna; A.\";Host\nBoris;Guest\n", Encoding.UTF8);
			// The arguments after the path are the code page, the field separator ';' and the
			// quote character '"'.
			CSVDataSource source = new CSVDataSource("People", csv, Encoding.UTF8.CodePage, ';', '"');
			source.UpdateData();
			Assert.Equal(new[] { "Name", "Title" }, source.Columns.Select(c => c.Header));
			// The quotes are removed and the separator inside them stays part of the field, giving
			// "Anna; A.".
			Assert.Equal(new[] { "Anna; A.", "Host" }, source.Rows[0]);
			Assert.Equal(2, source.Rows.Count);

			// A file that is gone leaves the rows read before.
			File.Delete(csv);
			// The file is deleted before this UpdateData, so the count still being 2 shows the
			// earlier rows are kept.
			source.UpdateData();
			Assert.Equal(2, source.Rows.Count);

			// The files are empty; only their extensions matter to the filter.
			File.WriteAllText(Path.Combine(_dir, "a.png"), "");
			File.WriteAllText(Path.Combine(_dir, "b.txt"), "");
			DirectoryDataSource images = new DirectoryDataSource("Images", _dir, "*.png");
			images.UpdateData();
			// "*.png" leaves only a.png. Column 0 of its row describes the file by name.
			Assert.Equal("a.png", images.GetElementDescription(images.Rows.Single(), 0));

			// The dialog of a new directory source offers the filter of every file.
			using (DirectorySourcePropertiesForm form = new DirectorySourcePropertiesForm())
			{
				// people.csv was deleted earlier, so this filter from a new dialog sees a.png and
				// b.txt, which gives 2 rows.
				DirectoryDataSource all = new DirectoryDataSource("All", _dir, form.Filter);
				all.UpdateData();
				Assert.Equal(2, all.Rows.Count);
			}
		}

		[Fact]
		public void ExportedCsvReadsBackWithTheSameFields()
		{
			string csv = Path.Combine(_dir, "people.csv");
			// The doubled quotes inside the second quoted field stand for single quotes, so the
			// field reads The "Host".
			File.WriteAllText(csv, "Name;Title\n\"Anna; A.\";\"The \"\"Host\"\"\"\n", Encoding.UTF8);
			CSVDataSource source = new CSVDataSource("People", csv, Encoding.UTF8.CodePage, ';', '"');
			string copy = Path.Combine(_dir, "copy.csv");
			// Export is called without UpdateData and still writes the row.
			Assert.True(source.Export(copy));
			CSVDataSource exported = new CSVDataSource("Copy", copy, Encoding.UTF8.CodePage, ';', '"');
			// The copy is never updated by hand, yet its single row already has both fields, with
			// the separator and quotes restored.
			Assert.Equal(new[] { "Anna; A.", "The \"Host\"" }, exported.Rows.Single());
		}

		[Fact]
		public void EmptyCsvSourceIsTakenIntoTheProject()
		{
			string csv = Path.Combine(_dir, "empty.csv");
			// A zero-byte file has no header and no rows.
			File.WriteAllText(csv, "");
			DataSourcesCollection sources = new DataSourcesCollection();
			sources.SetDataSources(new DataSource[] { new CSVDataSource("Empty", csv, Encoding.UTF8.CodePage, ';', '"') });
			// SetDataSources still keeps the empty source, giving a count of 1.
			Assert.Equal(1, sources.Count);
		}

		[Fact]
		public void TimerCountsDownToItsStopAndRewindsWhenAutoReset()
		{
			using (new MainForm(null))
			{
				SLTimer timer = new SLTimer { Name = "Clock", Start = TimeSpan.FromSeconds(2), Stop = TimeSpan.Zero, AutoReset = true, Started = true };
				// Worked step: Start 2 s, minus 1.5 s, leaves Current at 0.5 s, which is still
				// above Stop 0, so the timer keeps running.
				timer.NextStepOrStop(TimeSpan.FromSeconds(1.5), false);
				Assert.Equal(TimeSpan.FromSeconds(0.5), timer.Current);
				Assert.True(timer.Started);
				// A further 1 s would go past Stop 0, so the timer stops. Because AutoReset is
				// true, Current goes back to Start, 2 s.
				timer.NextStepOrStop(TimeSpan.FromSeconds(1), false);
				Assert.False(timer.Started);
				Assert.Equal(TimeSpan.FromSeconds(2), timer.Current);
			}
		}

		[Fact]
		public void PlaylistItemsMoveAndAreRemoved()
		{
			Playlist playlist = new Playlist("Clips");
			// AddFiles returns list nodes, whose Value is the item; the files themselves are never
			// opened.
			var files = playlist.AddFiles(new[] { Path.Combine(_dir, "a.avi"), Path.Combine(_dir, "b.avi") });
			var live = playlist.AddLive(SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live3);
			// The order is a, b, live. Moving live up gives a, live, b.
			playlist.MoveUp(live);
			Assert.Same(live.Value, playlist.Items.ElementAt(1));
			// Moving a down gives live, a, b. Removing a then leaves live, b.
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
				// The video device is set before Init takes the layer.
				Assert.True(MainForm.Project.SetVideoDevice(VideoDeviceType.FD300, 0));
				Assert.True(MainForm.Project.Init(new[] { layer }));
				TitlesTemplate template = layer.Templates.Add("Lower third");
				PagesGroup group = new PagesGroup("Morning");
				TitlesPage first = new TitlesPage(template, "1", new System.Drawing.Bitmap(4, 4), group);
				TitlesPage second = new TitlesPage(template, "2", new System.Drawing.Bitmap(4, 4), group);
				group.Add(first);
				group.Add(second);
				// MoveDown(0) swaps the two pages to second, first. MoveUp(1) puts first back at
				// index 0.
				group.MoveDown(0);
				Assert.Equal(new[] { second, first }, group.Cast<TitlesPage>());
				group.MoveUp(1);
				Assert.Equal(0, group.IndexOf(first));

				// Removing the selected template also clears the project's SelectedTemplate.
				MainForm.Project.SelectedTemplate = template;
				layer.Templates.Remove(template);
				Assert.False(layer.Templates.Contains(template));
				Assert.Null(MainForm.Project.SelectedTemplate);
			}
		}

		[Fact]
		public void PlaylistWindowAddsLiveInputsMovesAndShowsThePlayState()
		{
			using (new MainForm(null))
			using (Form host = new Form())
			{
				Assert.True(MainForm.Project.SetVideoDevice(VideoDeviceType.FD300, 0));
				// Playback is started and the player's Live2 line enabled before the form's Input
				// 2 menu item is used.
				Assert.True(MainForm.Project.InitPlayback());
				((SLTMPlaybackLib.ISLTMLive4VideoPlayer)MainForm.Project.VideoPlayer).set_EnableLive(SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live2, 1);
				Playlist playlist = new Playlist("Clips");
				playlist.AddFiles(new[] { Path.Combine(_dir, "a.avi") });
				// TopLevel is false so the form can sit inside the host's controls. The host is
				// shown first so the child can be shown.
				PlaylistForm form = new PlaylistForm(playlist) { TopLevel = false };
				host.Controls.Add(form);
				host.Show();
				form.Show();
				ListView list = (ListView)form.Controls.Find("_playlistListView", true)[0];
				ToolStrip tools = (ToolStrip)form.Controls.Find("_toolStrip", true)[0];
				((ToolStripSplitButton)tools.Items["_addLiveSplitButton"]).DropDownItems["_input2MenuItem"].PerformClick();
				// The Input 2 item is appended after a.avi, so it is selected at index 1 and moved
				// up to the front.
				list.Items[1].Selected = true;
				tools.Items["_moveUpButton"].PerformClick();
				// Both the playlist model and the list view now show the live line first.
				Assert.Equal(SLTMPlaybackLib.SLTMVPVideoLineType.SLTMVPVideo_Live2, playlist.Items.First.Value.LiveLine);
				Assert.Equal("Input 2", list.Items[0].Text);

				// The item's play state is shown by the image of that state.
				MainForm.Project.PlayItem(playlist.Items.First.Next);
				// PlayItem on the second item, a.avi, sets that row's state image to the index of
				// PlayStatus.play, from an image list of four.
				Assert.Equal((int)PlayStatus.play, list.Items[1].StateImageIndex);
				Assert.Equal(4, list.StateImageList.Images.Count);
				// Playback is stopped before MainForm is disposed.
				MainForm.Project.UninitPlayback();
			}
		}

		[Fact]
		public void TemplateDataSourceTabsAreRebuiltWhileARowHasTheFocus()
		{
			using (new MainForm(null))
			using (Form host = new Form())
			{
				TitlerProjectComponent project = MainForm.Project;
				Assert.True(project.SetVideoDevice(VideoDeviceType.FD300, 0));
				File.WriteAllText(Path.Combine(_dir, "news.xml"), "<TitleProject><TitleObject Name='Caption'/></TitleProject>");
				File.WriteAllText(Path.Combine(_dir, "people.csv"), "Name\nAnna\n");
				Guid id = Guid.NewGuid();
				// The project binds the template's Caption object to column 0 of a CSV source by
				// Id. Its separators match those the CSV tests pass to the constructor.
				string file = Path.Combine(_dir, "show.LordeVanProj");
				File.WriteAllText(file, "<Project ProjectVersion='1.0'><DataSources><DataSource Id='" + id + "' Path='people.csv' Name='People' Type='CSV' CodePage='65001' Separator=';' TextSeparator='\"'/></DataSources>" +
					"<Layers><Layer Name='News' Id='" + Guid.NewGuid() + "' Project='news.xml'><Template Name='Lower'><TitleObject Name='Caption'><DataSource Id='" + id + "' Column='0'/></TitleObject><Event/></Template></Layer></Layers><Layout>x</Layout></Project>");
				string layout;
				// LastErrorString is used as the failure message if Load returns false.
				Assert.True(project.Load(file, new SLTMTitleRunTime.TitleRenderTarget(720, 576), out layout), project.LastErrorString);
				// The layer has one template, Lower, so the loop leaves that template selected.
				foreach (TitlesTemplate template in project.TitlesLayers.Cast<TitlesLayer>().Single().Templates)
					project.SelectedTemplate = template;

				TemplateDataSourcesForm form = new TemplateDataSourcesForm { TopLevel = false };
				host.Controls.Add(form);
				host.Show();
				form.Show();
				// One tab is built for each data source that the selected template uses, named
				// after the source.
				form.UpdateDataSources();
				TabControl tabs = (TabControl)form.Controls[0];
				Assert.Equal("People", tabs.TabPages[0].Text);
				// Focus moves into the list view on the first tab, so the rebuild below removes
				// the control that has focus.
				form.ActiveControl = tabs.TabPages[0].Controls[0].Controls.OfType<ListView>().Single();

				// Deselecting the template takes the tabs away from under the focus.
				project.SelectedTemplate = null;
				// With no template selected, the update removes every tab, TabCount 0, without
				// failing on the focused control.
				form.UpdateDataSources();
				Assert.Equal(0, tabs.TabCount);
				project.Close();
			}
		}

		[Fact]
		public void NameDialogStaysOpenOnAnEmptyNameAndClosesOnAValidOne()
		{
			using (SetNameForm form = new SetNameForm("Add") { ObjectName = string.Empty, ObjectList = new ListView() })
			using (Timer timer = new Timer { Interval = 100 })
			{
				// ShowDialog blocks, so a WinForms Timer ticking on the dialog's message loop
				// clicks for the test. The first tick clicks Accept with the empty name; the
				// second stops the timer, sets a valid name and clicks again.
				int ticks = 0;
				timer.Tick += delegate
				{
					if (++ticks == 1)
						form.AcceptButton.PerformClick();
					else
					{
						timer.Stop();
						form.ObjectName = "Clips";
						form.AcceptButton.PerformClick();
					}
				};
				timer.Start();
				Assert.Equal(DialogResult.OK, form.ShowDialog());
				// Two ticks prove the first click kept the dialog open. Had it closed, ShowDialog
				// would have returned after one tick.
				Assert.Equal(2, ticks);
			}
		}

		[Fact]
		public void ShortcutsAreStoredAndAKeyInUseIsRefused()
		{
			using (new MainForm(null))
			using (ShortcutsForm form = new ShortcutsForm())
			{
				bool modified = false;
				// The handler is attached before onOK, which raises ShortcutsModified.
				MainForm.Project.ShortcutsModified += delegate { modified = true; };
				// The actions of all groups are flattened in order; the first two are taken from
				// it.
				Action[] actions = form.Groups.SelectMany(g => g.Cast<Action>()).ToArray();
				actions[0].Keys = Keys.Control | Keys.F11;
				// FindShortcut returns the other action that holds the key. For the holder itself,
				// or for Keys.None, it returns null.
				Assert.Same(actions[0], form.FindShortcut(actions[1], Keys.Control | Keys.F11));
				Assert.Null(form.FindShortcut(actions[0], Keys.Control | Keys.F11));
				Assert.Null(form.FindShortcut(actions[1], Keys.None));
				// Keys are unique within a group only: a data source action may take the layer's F2.
				Assert.Same(form.Groups[0]["RenameTemplate"], form.FindShortcut(actions[1], Keys.F2));
				// ExportData in group 1 asking for F2 finds nothing, even though RenameTemplate in
				// group 0 holds it.
				Assert.Null(form.FindShortcut(form.Groups[1]["ExportData"], Keys.F2));
				ComboBox groups = form.Controls.OfType<ComboBox>().Single();
				// The group selector opens on the Layer group.
				Assert.Equal(Resources.Strings.Layer, groups.GetItemText(groups.SelectedItem));
				try
				{
					// onOK copies the edited keys into MainForm.Project.ActionsGroups, so the
					// first action there now has Ctrl+F11.
					form.onOK(form, EventArgs.Empty);
					Assert.True(modified);
					Assert.Equal(Keys.Control | Keys.F11, MainForm.Project.ActionsGroups.Cast<ActionsGroup>().SelectMany(g => g.Cast<Action>()).First().Keys);
				}
				finally
				{
					// With false as the second argument, deleting the Shortcuts subkey does not
					// throw when it is missing.
					Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(Program.SLRegistryKey + "\\Shortcuts", false);
				}
			}
		}

		[Fact]
		public void PageWindowShowsEveryButtonAndPagePropertiesShowTheSelectedObject()
		{
			// The host is only 170 pixels wide, so the docked page window has to fit all its tool
			// buttons in that width.
			using (new MainForm(null))
			using (Form host = new Form { ClientSize = new System.Drawing.Size(170, 400) })
			{
				TitlerProjectComponent project = MainForm.Project;
				Assert.True(project.SetVideoDevice(VideoDeviceType.FD300, 0));
				// Two title objects, each with one region: Caption has Text and Logo has Pic.
				File.WriteAllText(Path.Combine(_dir, "news.xml"), "<TitleProject><TitleObject Name='Caption'><Region Name='Text'/></TitleObject><TitleObject Name='Logo'><Region Name='Pic'/></TitleObject></TitleProject>");
				string file = Path.Combine(_dir, "show.LordeVanProj");
				File.WriteAllText(file, "<Project ProjectVersion='1.0'><Layers><Layer Name='News' Id='" + Guid.NewGuid() + "' Project='news.xml'>" +
					"<Template Name='Lower'><TitleObject Name='Caption'/><TitleObject Name='Logo'/><Event/></Template></Layer></Layers><Layout>x</Layout></Project>");
				string layout;
				Assert.True(project.Load(file, new SLTMTitleRunTime.TitleRenderTarget(720, 576), out layout), project.LastErrorString);
				TitlesLayer layer = project.TitlesLayers.Cast<TitlesLayer>().Single();
				PagesGroup group = new PagesGroup("Morning");
				// The group is registered with the project, and the page is added to both the
				// layer's Pages and the group.
				project.SetPagesGroups(new[] { group });
				System.Collections.Generic.IEnumerator<TitlesTemplate> templates = layer.Templates.GetEnumerator();
				Assert.True(templates.MoveNext());
				TitlesPage page = new TitlesPage(templates.Current, "1", new System.Drawing.Bitmap(4, 4), group);
				layer.Pages.Add(page);
				group.Add(page);

				// A narrow page window still lays out every tool button, none left on the overflow.
				PagesGroupForm form = new PagesGroupForm(group) { TopLevel = false, Dock = DockStyle.Fill };
				host.Controls.Add(form);
				host.Show();
				form.Show();
				ToolStrip tools = (ToolStrip)form.Controls.Find("_toolStrip", true)[0];
				// Each item must be off the overflow and within the tool strip's client area; the
				// item name is the failure message.
				Assert.All(tools.Items.Cast<ToolStripItem>(), item => Assert.True(!item.IsOnOverflow && tools.ClientRectangle.Contains(item.Bounds), item.Name));

				using (PagePropertiesForm properties = new PagePropertiesForm(page))
				{
					// Show instead of ShowDialog lets the test go on and use the form's controls.
					properties.Show();
					ListView objects = (ListView)properties.Controls.Find("_objectsListView", true)[0];
					Assert.Equal(new[] { "Caption", "Logo" }, objects.Items.Cast<ListViewItem>().Select(i => i.Text));
					// Selecting Logo makes it the SelectedObject and fills the elements list with
					// its region, Pic.
					objects.Items[1].Selected = true;
					Assert.Equal("Logo", properties.SelectedObject.Name);
					ListView elements = (ListView)properties.Controls.Find("_elementsListView", true)[0];
					Assert.Equal("Pic", elements.Items[0].Text);
				}
				// Close releases the loaded project before MainForm is disposed.
				project.Close();
			}
		}
	}
}
