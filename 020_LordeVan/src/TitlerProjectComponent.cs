using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;

using LordeVan.Playlists;
using LordeVan.Timers;
using SLTMPlaybackLib;

namespace LordeVan
{
    /// <summary>
    /// The open project: its layers (each one title project run on the preview engine and on the
    /// chosen board), templates, pages and page groups, data sources, timers, playlists, the live
    /// inputs of the video player and the dock layout, loaded from and saved to one XML file.
    /// </summary>
    class TitlerProjectComponent : Component
    {
        /// <summary>
        /// One device per VideoDeviceType, in the enum's order.
        /// </summary>
        internal SLTitleDevice[] _devices;
        internal TimerCollection _Timers = new TimerCollection();
        /// <summary>
        /// Timer regions by the id of the timer data source they are bound to.
        /// </summary>
        internal Dictionary<Guid, TitleElement> _TimerElements = new Dictionary<Guid, TitleElement>();

        private const int LiveLinesCount = 6;
        private readonly int[] _liveSet = new int[LiveLinesCount];
        private readonly int[] _audioLines = new int[LiveLinesCount];
        private IPreviewProvider _previewProvider;
        private TitlesTemplate _selectedTemplate;
        private DateTime _projectFileTime;
        private LinkedListNode<PlaylistItem> _playingItem;

        public TitlerProjectComponent()
        {
            _devices = new SLTitleDevice[Enum.GetValues(typeof(VideoDeviceType)).Length];
            foreach (VideoDeviceType type in Enum.GetValues(typeof(VideoDeviceType)))
                _devices[(int)type] = new SLTitleDevice(type);
            TitlesLayers = new TitlesLayerCollection();
            PagesGroups = new PagesGroupCollection();
            Playlists = new PlaylistCollection();
            DataSources = new DataSourcesCollection();
            ActionsGroups = new ActionsGroupCollection();
            PlaylistLock = new object();
            DeviceIndex = -1;
            for (int i = 0; i < LiveLinesCount; i++)
                _audioLines[i] = i;
        }

        public TitlerProjectComponent(IContainer container)
            : this()
        {
            container.Add(this);
        }

        #region Events
        public event EventHandler ProjectModified;
        public event EventHandler SelectedTemplateChanged;
        public event EventHandler SelectedTemplateDataSourcesChanged;
        public event EventHandler ShortcutsModified;
        #endregion

        #region Properties
        public bool IsModified { get; set; }
        public string LastErrorString { get; set; }
        /// <summary>
        /// The file of the open project; a new project gets the default name in the data folder
        /// until it is saved under another.
        /// </summary>
        public string ProjectFile { get; private set; }
        /// <summary>
        /// The version the open file was written in; null for a file without one.
        /// </summary>
        public string ProjectVersion { get; private set; }
        public VideoDeviceType VideoDevice { get; private set; }
        public int DeviceIndex { get; private set; }
        public int FrameWidth { get; private set; }
        public int FrameHeight { get; private set; }
        public double FrameRate { get; private set; }
        internal TitlesLayerCollection TitlesLayers { get; private set; }
        internal PagesGroupCollection PagesGroups { get; private set; }
        internal PlaylistCollection Playlists { get; private set; }
        internal DataSourcesCollection DataSources { get; private set; }
        internal ActionsGroupCollection ActionsGroups { get; private set; }
        /// <summary>
        /// The video player while playback is enabled, else null.
        /// </summary>
        public object VideoPlayer { get; private set; }
        /// <summary>
        /// Held while a playlist changes, so the item playing is not changed under the player.
        /// </summary>
        public object PlaylistLock { get; private set; }

        /// <summary>
        /// The preview window; it is given the board's frame size when set.
        /// </summary>
        internal IPreviewProvider PreviewProvider
        {
            get { return _previewProvider; }
            set
            {
                _previewProvider = value;
                if (_previewProvider != null && FrameWidth > 0)
                    _previewProvider.SetPreviewParams(FrameWidth, FrameHeight, FrameRate);
            }
        }

        internal TitlesTemplate SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                if (_selectedTemplate != value)
                {
                    _selectedTemplate = value;
                    if (SelectedTemplateChanged != null)
                        SelectedTemplateChanged(this, EventArgs.Empty);
                    if (SelectedTemplateDataSourcesChanged != null)
                        SelectedTemplateDataSourcesChanged(this, EventArgs.Empty);
                }
            }
        }

        private object PreviewTitleEngine
        {
            get { return _previewProvider == null ? null : _previewProvider.GetTitleEngine(); }
        }

        private SLTitleDevice Device
        {
            get { return _devices[(int)VideoDevice]; }
        }
        #endregion

        public void SetProjectModified()
        {
            IsModified = true;
            if (ProjectModified != null)
                ProjectModified(this, EventArgs.Empty);
        }

        internal void onTemplateDataSourcesChanged(TitlesTemplate template)
        {
            if (template == _selectedTemplate && SelectedTemplateDataSourcesChanged != null)
                SelectedTemplateDataSourcesChanged(this, EventArgs.Empty);
        }

        internal void OnShortcutsModified()
        {
            if (ShortcutsModified != null)
                ShortcutsModified(this, EventArgs.Empty);
        }

        #region Device
        /// <summary>
        /// Makes the board the layers play on; the index counts valid boards of the device. The
        /// open layers are moved to the new board.
        /// </summary>
        public bool SetVideoDevice(VideoDeviceType device, int deviceIndex)
        {
            SLTitleDevice titleDevice = _devices[(int)device];
            if (!titleDevice.IsPresent)
            {
                LastErrorString = device == VideoDeviceType.FD300 ? Resources.Messages.NoFD300Boards : Resources.Messages.NoBoard;
                return false;
            }
            int realIndex = titleDevice.ValidIndex2RealIndex(deviceIndex);
            if (!titleDevice.IsValidIndex(realIndex))
            {
                LastErrorString = Resources.Messages.DeviceIndexOutOfRange;
                return false;
            }
            VideoDeviceType oldDevice = VideoDevice;
            int oldIndex = DeviceIndex;
            VideoDevice = device;
            DeviceIndex = deviceIndex;
            FrameWidth = titleDevice.FrameWidth;
            FrameHeight = titleDevice.FrameHeight;
            FrameRate = titleDevice.FrameRate;
            if (_previewProvider != null)
                _previewProvider.SetPreviewParams(FrameWidth, FrameHeight, FrameRate);
            try
            {
                foreach (TitlesLayer layer in TitlesLayers)
                    layer.Init(titleDevice.TargetMgr, realIndex, PreviewTitleEngine);
            }
            catch (Exception e)
            {
                VideoDevice = oldDevice;
                DeviceIndex = oldIndex;
                LastErrorString = Resources.Messages.CreateDeviceError + "\n\n" + e.Message;
                return false;
            }
            if (string.IsNullOrEmpty(ProjectFile))
                ProjectFile = DefaultProjectFile;
            return true;
        }

        private static string DefaultProjectFile
        {
            get { return Path.Combine(Program.SLDataPath, Resources.Strings.DefaultProjectName + ".LordeVanProj"); }
        }
        #endregion

        #region Layers
        /// <summary>
        /// Makes the given layers the project's layers: each is initialised on the current board,
        /// and the layers left out are released.
        /// </summary>
        public bool Init(TitlesLayer[] layers)
        {
            try
            {
                foreach (TitlesLayer layer in layers)
                    layer.Init(Device.TargetMgr, Device.ValidIndex2RealIndex(DeviceIndex), PreviewTitleEngine);
            }
            catch (Exception e)
            {
                // The layers that the project does not hold are stopped again.
                foreach (TitlesLayer layer in layers)
                    if (!TitlesLayers.Contains(layer))
                        layer.Uninit();
                LastErrorString = e.Message;
                return false;
            }
            foreach (TitlesLayer layer in TitlesLayers)
            {
                if (Array.IndexOf(layers, layer) < 0)
                {
                    layer.Uninit();
                    layer.Dispose();
                }
            }
            TitlesLayers.Clear();
            foreach (TitlesLayer layer in layers)
                TitlesLayers.Add(layer);
            if (_selectedTemplate != null && !TitlesLayers.Contains(_selectedTemplate.TitlesLayer))
                SelectedTemplate = null;
            return true;
        }

        internal void SetPagesGroups(PagesGroup[] groups)
        {
            PagesGroups.Clear();
            foreach (PagesGroup group in groups)
                PagesGroups.Add(group);
        }

        internal void SetPlaylists(Playlist[] playlists)
        {
            Playlists.Clear();
            foreach (Playlist playlist in playlists)
                Playlists.Add(playlist);
        }

        /// <summary>
        /// The timer region whose timer is the given one, or null.
        /// </summary>
        internal TitleElement GetTitleElement(SLTimer timer)
        {
            foreach (TitleElement element in _TimerElements.Values)
                if (element.TimerName == timer.FullName)
                    return element;
            return null;
        }
        #endregion

        #region Load, save, close
        /// <summary>
        /// Reads the project file. Timers come first (timer data sources follow them), then data
        /// sources and page groups (pages look both up), then the layers, playlists, playback and
        /// the dock layout, which is handed back as it was saved.
        /// </summary>
        public bool Load(string projectFile, object previewTitleEngine, out string dockProperties)
        {
            dockProperties = null;
            LastErrorString = null;
            if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile))
            {
                LastErrorString = Resources.Messages.ProjectInvalid;
                return false;
            }
            Close();
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(projectFile);
                XmlNode xmlProject = document.DocumentElement;
                if (string.Compare(xmlProject.Name, XmlTags.Project, true) != 0)
                    throw new XmlException(xmlProject.Name);

                string baseDirectory = Path.GetDirectoryName(Path.GetFullPath(projectFile));
                ProjectFile = Path.GetFullPath(projectFile);
                XmlAttribute version = XmlHelper.GetAttributeByName(xmlProject, XmlTags.ProjectVersion);
                ProjectVersion = version == null ? null : version.Value;

                foreach (XmlNode xmlTimer in Elements(xmlProject, XmlTags.Timers, XmlTags.Timer))
                    _Timers.Add(new SLTimer().Load(xmlTimer));

                DataSources.LoadDataSources(XmlHelper.GetFirtsElementByName(xmlProject.ChildNodes, XmlTags.DataSources), baseDirectory);

                foreach (XmlNode xmlGroup in Elements(xmlProject, XmlTags.PagesGroups, XmlTags.PagesGroup))
                    PagesGroups.Add(new PagesGroup(xmlGroup));

                int realIndex = Device.ValidIndex2RealIndex(DeviceIndex);
                foreach (XmlNode xmlLayer in Elements(xmlProject, XmlTags.Layers, XmlTags.Layer))
                {
                    TitlesLayer layer = new TitlesLayer();
                    layer.Load(Device.TargetMgr, realIndex, previewTitleEngine, xmlLayer, baseDirectory);
                    TitlesLayers.Add(layer);
                }
                // Files of this version list each group's pages in their order.
                if (ProjectVersion == XmlTags.CurrentVersion)
                    PagesGroups.UpdatePages();

                foreach (XmlNode xmlPlaylist in Elements(xmlProject, XmlTags.Playlists, XmlTags.Playlist))
                    Playlists.Add(new Playlist(xmlPlaylist, baseDirectory));

                foreach (XmlNode xmlLive in Elements(xmlProject, null, XmlTags.Live))
                {
                    int line = Convert.ToInt32(XmlHelper.GetAttributeByName(xmlLive, XmlTags.LiveLine).Value);
                    XmlAttribute audioLine = XmlHelper.GetAttributeByName(xmlLive, XmlTags.AudioLine);
                    if (line >= 0 && line < LiveLinesCount)
                        _liveSet[line] = XmlHelper.GetAttributeByName(xmlLive, XmlTags.Active).Value == "1" ? 1 : 0;
                    if (line >= 0 && line < LiveLinesCount && audioLine != null)
                        _audioLines[line] = Convert.ToInt32(audioLine.Value);
                }
                XmlAttribute playback = XmlHelper.GetAttributeByName(xmlProject, XmlTags.EnableVideoPlayback);
                if (playback != null && playback.Value == "1" && !InitPlayback())
                    throw new Exception(LastErrorString);

                XmlNode xmlLayout = XmlHelper.GetFirtsElementByName(xmlProject.ChildNodes, XmlTags.Layout);
                dockProperties = xmlLayout == null ? null : xmlLayout.InnerText;
                if (string.IsNullOrEmpty(dockProperties))
                    throw new XmlException(XmlTags.Layout);

                _projectFileTime = File.GetLastWriteTimeUtc(projectFile);
                IsModified = false;
                if (ProjectModified != null)
                    ProjectModified(this, EventArgs.Empty);
                return true;
            }
            catch (Exception e)
            {
                Close();
                LastErrorString = Resources.Messages.ProjectInvalid + "\n\n" + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes the project with the given dock layout. When the file was written by someone
        /// else since this project read or wrote it, the user is asked first.
        /// </summary>
        public bool Save(string projectFile, string dockProperties)
        {
            LastErrorString = null;
            string fullName = Path.GetFullPath(projectFile);
            if (fullName == ProjectFile && File.Exists(fullName) && _projectFileTime != DateTime.MinValue &&
                File.GetLastWriteTimeUtc(fullName) != _projectFileTime && !ConfirmProjectInUse())
            {
                LastErrorString = Resources.Messages.ProjectInUse;
                return false;
            }
            try
            {
                string baseDirectory = Path.GetDirectoryName(fullName);
                XmlDocument document = new XmlDocument();
                XmlNode xmlProject = document.AppendChild(document.CreateElement(XmlTags.Project));
                XmlHelper.AppendAttribute(xmlProject, XmlTags.ProjectVersion, XmlTags.CurrentVersion);
                XmlHelper.AppendAttribute(xmlProject, XmlTags.EnableVideoPlayback, VideoPlayer != null ? "1" : "0");

                XmlNode xmlTimers = xmlProject.AppendChild(document.CreateElement(XmlTags.Timers));
                foreach (SLTimer timer in _Timers)
                    timer.Save(xmlTimers);

                DataSources.SaveDataSources(xmlProject.AppendChild(document.CreateElement(XmlTags.DataSources)), baseDirectory);

                XmlNode xmlGroups = xmlProject.AppendChild(document.CreateElement(XmlTags.PagesGroups));
                foreach (PagesGroup group in PagesGroups)
                    group.Save(xmlGroups);

                XmlNode xmlLayers = xmlProject.AppendChild(document.CreateElement(XmlTags.Layers));
                foreach (TitlesLayer layer in TitlesLayers)
                    layer.Save(xmlLayers, baseDirectory);

                XmlNode xmlPlaylists = xmlProject.AppendChild(document.CreateElement(XmlTags.Playlists));
                foreach (Playlist playlist in Playlists)
                    playlist.Save(xmlPlaylists, baseDirectory);

                for (int line = 0; line < LiveLinesCount; line++)
                {
                    XmlNode xmlLive = xmlProject.AppendChild(document.CreateElement(XmlTags.Live));
                    XmlHelper.AppendAttribute(xmlLive, XmlTags.LiveLine, line.ToString());
                    XmlHelper.AppendAttribute(xmlLive, XmlTags.Active, _liveSet[line] != 0 ? "1" : "0");
                    XmlHelper.AppendAttribute(xmlLive, XmlTags.AudioLine, _audioLines[line].ToString());
                }

                // The layout comes from a whole memory buffer: the unused zero tail and the byte
                // order mark are not part of it.
                xmlProject.AppendChild(document.CreateElement(XmlTags.Layout)).InnerText =
                    (dockProperties ?? "").TrimEnd('\0').TrimStart('\uFEFF');

                document.Save(fullName);
            }
            catch (Exception e)
            {
                LastErrorString = Resources.Messages.ProjectSavingFailed + "\n\n" + e.Message;
                return false;
            }
            ProjectFile = fullName;
            ProjectVersion = XmlTags.CurrentVersion;
            _projectFileTime = File.GetLastWriteTimeUtc(fullName);
            IsModified = false;
            if (ProjectModified != null)
                ProjectModified(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Asked when the project file changed on disk since it was read: another titler uses it.
        /// </summary>
        protected virtual bool ConfirmProjectInUse()
        {
            return MessageBox.Show(Resources.Messages.ProjectInUse, Resources.Captions.SaveProject,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        /// <summary>
        /// Stops and releases everything of the open project and leaves a new, empty one.
        /// </summary>
        public void Close()
        {
            SelectedTemplate = null;
            foreach (TitlesLayer layer in TitlesLayers)
            {
                layer.Stop(ViewMode.Broadcast);
                layer.Stop(ViewMode.Preview);
                layer.Uninit();
                layer.Dispose();
            }
            TitlesLayers.Clear();
            PagesGroups.Clear();
            Playlists.Clear();
            DataSources.Clear();
            _Timers.Clear();
            _TimerElements.Clear();
            if (VideoPlayer != null)
                UninitPlayback();
            Array.Clear(_liveSet, 0, _liveSet.Length);
            _playingItem = null;
            ProjectVersion = null;
            ProjectFile = DeviceIndex >= 0 ? DefaultProjectFile : null;
            _projectFileTime = DateTime.MinValue;
            IsModified = false;
        }

        /// <summary>
        /// The elements named itemName, under the first child element named listName (or right
        /// under the node when listName is null).
        /// </summary>
        private static IEnumerable<XmlNode> Elements(XmlNode xmlNode, string listName, string itemName)
        {
            XmlNode xmlList = listName == null ? xmlNode : XmlHelper.GetFirtsElementByName(xmlNode.ChildNodes, listName);
            if (xmlList == null)
                yield break;
            foreach (XmlNode xmlItem in xmlList.ChildNodes)
                if (xmlItem.NodeType == XmlNodeType.Element && string.Compare(xmlItem.Name, itemName, true) == 0)
                    yield return xmlItem;
        }
        #endregion

        #region Playback
        /// <summary>
        /// Creates the video player of the board and applies the project's live inputs to it.
        /// </summary>
        public bool InitPlayback()
        {
            try
            {
                VideoPlayer = new SLTMVideoPlayer4TE_OEM();
                LoadLiveSet();
                for (int line = 0; line < LiveLinesCount; line++)
                    SetAudioLine(line, _audioLines[line]);
                return true;
            }
            catch (Exception e)
            {
                VideoPlayer = null;
                LastErrorString = Resources.Messages.InitPlaybackFailed + "\n\n" + e.Message;
                return false;
            }
        }

        public bool UninitPlayback()
        {
            try
            {
                lock (PlaylistLock)
                {
                    if (_playingItem != null)
                        _playingItem.Value.State = PlayStatus.stop;
                    _playingItem = null;
                }
                if (VideoPlayer != null && Marshal.IsComObject(VideoPlayer))
                    Marshal.ReleaseComObject(VideoPlayer);
                VideoPlayer = null;
                return true;
            }
            catch (Exception e)
            {
                LastErrorString = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Keeps the player's live input enables as the project's.
        /// </summary>
        public void SaveLiveSet()
        {
            ISLTMLive4VideoPlayer live = VideoPlayer as ISLTMLive4VideoPlayer;
            if (live == null)
                return;
            for (int line = 0; line < LiveLinesCount; line++)
                _liveSet[line] = live.get_EnableLive((SLTMVPVideoLineType)(line + 1));
            SetProjectModified();
        }

        /// <summary>
        /// Gives the player the project's live input enables again.
        /// </summary>
        public void LoadLiveSet()
        {
            ISLTMLive4VideoPlayer live = VideoPlayer as ISLTMLive4VideoPlayer;
            if (live == null)
                return;
            for (int line = 0; line < LiveLinesCount; line++)
                live.set_EnableLive((SLTMVPVideoLineType)(line + 1), _liveSet[line]);
            live.ApplyEnables();
        }

        /// <summary>
        /// The audio line assigned to a live input (0-based).
        /// </summary>
        public int GetAudioLine(int liveLine)
        {
            return _audioLines[liveLine];
        }

        public void SetAudioLine(int liveLine, int audioLine)
        {
            _audioLines[liveLine] = audioLine;
            ISLTMAudio4VideoPlayer audio = VideoPlayer as ISLTMAudio4VideoPlayer;
            if (audio != null && audioLine >= 0 && audioLine < audio.LineCount)
                audio.AssignLine((SLTMVPAudioVolumeType)(liveLine + 1), audioLine);
        }

        /// <summary>
        /// Puts a live input on air; the preview window names it.
        /// </summary>
        public void ShowLive(SLTMVPVideoLineType liveLine)
        {
            lock (PlaylistLock)
            {
                if (_playingItem != null)
                    _playingItem.Value.State = PlayStatus.stop;
                _playingItem = null;
            }
            ISLTMLive4VideoPlayer live = VideoPlayer as ISLTMLive4VideoPlayer;
            if (MainForm.PreviewForm != null)
            {
                MainForm.PreviewForm.SetText(live != null ? live[liveLine] : liveLine.ToString());
                MainForm.PreviewForm.SetTime(-1);
            }
        }

        internal void ShowLive(LinkedListNode<PlaylistItem> item)
        {
            ShowLive(item.Value.LiveLine);
            SetPlaying(item);
        }

        /// <summary>
        /// Plays a file of a playlist: it becomes the item playing.
        /// </summary>
        internal void PlayItem(LinkedListNode<PlaylistItem> item)
        {
            SetPlaying(item);
            if (MainForm.PreviewForm != null)
            {
                MainForm.PreviewForm.SetText(item.Value.Text);
                MainForm.PreviewForm.SetTime(0);
            }
        }

        /// <summary>
        /// Cues a file: its first frame is shown and it is marked selected.
        /// </summary>
        internal void ShowItemFirstFrame(LinkedListNode<PlaylistItem> item)
        {
            lock (PlaylistLock)
            {
                if (item != _playingItem)
                    item.Value.State = PlayStatus.select;
            }
            if (MainForm.PreviewForm != null)
                MainForm.PreviewForm.SetText(item.Value.Text);
        }

        /// <summary>
        /// Called under PlaylistLock before an item leaves its playlist.
        /// </summary>
        internal void OnItemRemoval(LinkedListNode<PlaylistItem> item)
        {
            if (item == _playingItem)
                _playingItem = null;
        }

        private void SetPlaying(LinkedListNode<PlaylistItem> item)
        {
            lock (PlaylistLock)
            {
                if (_playingItem != null && _playingItem != item)
                    _playingItem.Value.State = PlayStatus.stop;
                _playingItem = item;
                item.Value.State = PlayStatus.play;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }
}
