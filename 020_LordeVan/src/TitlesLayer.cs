/*
 * Manages layers of broadcast titles. Each layer holds a preview and a broadcast title project
 * manager, plus named templates of title objects that are started, stopped and saved separately
 * for each view mode. A TitlesLayer loads its project into both managers and builds its template
 * and page collections from XML. It then runs a background thread that about every 30 ms asks each
 * page and template to try stopping in both modes. TitleObjectWrappersCollection keeps a running
 * flag per mode and raises RunningStateChanged when it changes. TitlesTemplate adds data-source
 * bookkeeping and a scaled icon that marks bound regions green and unbound ones gray.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Drawing;

using SLTMTitleCommon;
using SLTMTitleRunTime;

namespace LordeVan
{
    /// <summary>
    /// Base for groups of title object wrappers that play together; state is kept per ViewMode, so
    /// preview and broadcast run independently.
    /// </summary>
    class TitleObjectWrappersCollection
    {
        /// <summary>
        /// One slot per ViewMode, indexed by casting the mode to int; set by Start and cleared by
        /// Stop or SetStopped.
        /// </summary>
        bool[] _isRunning = new bool[] { false, false };
        /// <summary>
        /// Set by Start and cleared by TryStop once every wrapper accepts the stop, so later
        /// TryStop calls for that mode return true without touching the wrappers again.
        /// </summary>
        bool[] _isStopNotSet = new bool[] { false, false };
        /// <summary>
        /// Play base time from the last wrapper whose GetPlayInfo succeeded in Start, plus 0.1;
        /// TryStop hands it to each wrapper.
        /// </summary>
        double _baseTime = 0;
        /// <summary>
        /// Root event whose children Load fills from the template's Event element; Start
        /// recalculates its time for each wrapper whose task loads.
        /// </summary>
        TimelineEvent _startEvent = new TimelineEvent(null, null);
        TitlesLayer _titlesLayer;
        protected TitleObjectWrapper[] _titleObjects;

        internal TitleObjectWrappersCollection(TitlesLayer titlesLayer)
        {
            _titlesLayer = titlesLayer;
        }

        internal TitlesLayer TitlesLayer
        {
            get { return _titlesLayer; }
        }

        internal TimelineEvent StartEvent
        {
            get { return _startEvent; }
        }

        internal TitleObjectWrapper[] TitleObjects
        {
            get { return _titleObjects; }
        }

        internal event EventHandler RunningStateChanged;

        /// <summary>
        /// Linear search returning the first wrapper with an exactly equal name, or null when none
        /// matches or no objects are loaded.
        /// </summary>
        internal TitleObjectWrapper this[string name]
        {
            get
            {
                if (null != _titleObjects)
                {
                    foreach (TitleObjectWrapper p in _titleObjects)
                        if (p.Name == name)
                            return p;
                }
                return null;
            }
        }

        internal bool IsRunning(ViewMode mode)
        {
            return _isRunning[(int)mode];
        }
        /// <summary>
        /// Raises RunningStateChanged only on a running-to-stopped transition, so repeated calls
        /// for an already stopped mode stay silent.
        /// </summary>
        internal void SetStopped(ViewMode mode)
        {
            if (_isRunning[(int)mode])
            {
                _isRunning[(int)mode] = false;
                if (null != RunningStateChanged)
                    RunningStateChanged(this, null);
            }
        }
        /// <summary>
        /// Does nothing for a null or empty set; otherwise stops the whole layer in this mode
        /// first, then starts each wrapper whose task loads and whose play info is available.
        /// </summary>
        internal void Start(ViewMode mode)
        {
            if (null == _titleObjects || _titleObjects.Length < 1)
                return;
            // Aborts every active title object of this mode's project manager and waits until all
            // are idle, so objects from another page or template do not keep playing over these.
            _titlesLayer.Stop(mode);

            foreach (TitleObjectWrapper to in _titleObjects)
            {
                if (to.LoadTask(mode))
                {
                    // Done for each loaded wrapper, just before its play info is read.
                    _startEvent.CalculateTime(mode);
                    double duration, elementStartTime;
                    bool loop;
                    // GetPlayInfo overwrites _baseTime for each wrapper; only the value from the
                    // last successful one survives for TryStop.
                    if (to.GetPlayInfo(
                        mode,
                        out _baseTime,
                        out duration,
                        out elementStartTime,
                        out loop))
                    {
                        DateTime timeBase = DateTime.Now;
                        timeBase.AddSeconds(0.1);
                        // The base time is moved 0.1 s later, e.g. a returned 2.0 becomes 2.1
                        // before the wrapper is started with it.
                        _baseTime += 0.1;
                        to.Start(timeBase, _baseTime, mode);
                    }
                }
            }
            // The flags are set and the event is raised even when no wrapper actually started.
            _isStopNotSet[(int)mode] = true;
            _isRunning[(int)mode] = true;
            if (null != RunningStateChanged)
                RunningStateChanged(this, null);
        }
        /// <summary>
        /// Acts only while this mode is marked running; every wrapper is stopped and the event
        /// fires once.
        /// </summary>
        internal void Stop(ViewMode mode)
        {
            if (null != _titleObjects && _isRunning[(int)mode])
            {
                foreach (TitleObjectWrapper titleObject in _titleObjects)
                {
                    titleObject.Stop(mode);
                }
                _isRunning[(int)mode] = false;
                if (null != RunningStateChanged)
                    RunningStateChanged(this, null);
            }
        }
        /// <summary>
        /// Called by the layer's checking thread about every 30 ms. Returns true at once when
        /// nothing is loaded, the mode is not running, or a stop was already accepted. Otherwise it
        /// asks every wrapper, with no early exit, so each still gets the request after one
        /// refuses. The running flag stays set here; CheckStopped clears it.
        /// </summary>
        internal bool TryStop(ViewMode mode)
        {
            if (null == _titleObjects || !_isRunning[(int)mode] || !_isStopNotSet[(int)mode])
                return true;

            bool isStopped = true;
            foreach (TitleObjectWrapper titleObject in _titleObjects)
            {
                if (!titleObject.Stop(_baseTime, mode))
                {
                    isStopped = false;
                }
            }

            if (isStopped)
            {
                _isStopNotSet[(int)mode] = false;
            }

            return isStopped;
        }
        /// <summary>
        /// Returns false at the first wrapper still playing; when all are stopped it clears the
        /// running flag through SetStopped, which fires RunningStateChanged.
        /// </summary>
        internal bool CheckStopped(ViewMode mode)
        {
            if (null == _titleObjects || !_isRunning[(int)mode])
                return true;
            foreach (TitleObjectWrapper titleObject in _titleObjects)
            {
                if (!titleObject.IsStopped(mode))
                {
                    return false;
                }
            }
            SetStopped(mode);
            return true;
        }
    }
    /// <summary>
    /// Adds to the wrapper set a name, an ordered list of the data sources its objects use, and an
    /// icon bitmap that needs disposing.
    /// </summary>
    class TitlesTemplate : TitleObjectWrappersCollection, IDisposable
    {
        DataSource[] _dataSources;
        /// <summary>
        /// Icon scale: frame dimensions are divided by 4, e.g. 720 x 576 gives 180 x 144, the size
        /// of the initial bitmap.
        /// </summary>
        int _scaleFactor = 4;
        /// <summary>
        /// Alpha of the overlay rectangles, on the 0 to 255 scale.
        /// </summary>
        int _alpha = 200;
        Bitmap _icon = new Bitmap(180, 144);

        /// <summary>
        /// UpdateIcon reads the MainForm.Project frame size, so the project must exist before a
        /// template is created.
        /// </summary>
        public TitlesTemplate(TitlesLayer titlesLayer, string name)
            :base(titlesLayer)
        {
            Name = name;
            UpdateIcon();
        }
        /// <summary>
        /// Builds the template from a Template element; Load takes Name from its Name attribute.
        /// </summary>
        public TitlesTemplate(TitlesLayer titlesLayer, XmlNode xmlTemplate)
            :base(titlesLayer)
        {
            Load(xmlTemplate);
        }
        public string Name
        {
            get;
            set;
        }
        public event EventHandler IconChanged;
        public Bitmap Icon
        {
            get { return _icon; }
        }
        public int DataSourcesCount
        {
            get
            {
                if (null == _dataSources)
                    return 0;
                return _dataSources.Length;
            }
        }

        public void Load(XmlNode xmlTemplate)
        {
            Name = XmlHelper.GetAttributeByName(xmlTemplate, "Name").Value;
            // Clears the earlier start-event children so that reloading does not add to them.
            StartEvent.RemoveAllChilds();

            List<TitleObjectWrapper> titles = new List<TitleObjectWrapper>();
            // TitleObject children are matched case-insensitively; one that throws while being
            // built is dropped silently and the rest still load.
            foreach (XmlNode tn in xmlTemplate)
            {
                if (tn.NodeType == XmlNodeType.Element && 0 == string.Compare(tn.Name, "TitleObject", true))
                {
                    try
                    {
                        titles.Add(new TemplateTitleObject(this, tn));
                    }
                    catch { }
                }
            }
            // Assigned before the Event element is loaded, so LoadChilds receives this collection
            // already holding the parsed objects.
            _titleObjects = titles.ToArray();

            XmlNode evNode = XmlHelper.GetFirtsElementByName(xmlTemplate.ChildNodes, "Event");
            if (null != evNode)
                StartEvent.LoadChilds(this, evNode);

            //update new tasks
            titles.Clear();
            // Keeps only objects that update against both managers; && skips the broadcast update
            // when the preview one fails. Unlike UpdateTitleObjects, an exception here propagates
            // out of Load.
            for (int i = 0; i < _titleObjects.Length; i++)
            {
                if (_titleObjects[i].UpdateTitleObject(TitlesLayer.PreviewTitleProjectMgr, ViewMode.Preview) &&
                    _titleObjects[i].UpdateTitleObject(TitlesLayer.BroadcastTitleProjectMgr, ViewMode.Broadcast))
                    titles.Add(_titleObjects[i]);
            }
            _titleObjects = titles.ToArray();

            // Also redraws the icon.
            UpdateDataSources();
        }
        /// <summary>
        /// Rebinds each object to the current preview and broadcast managers after the layer's
        /// Init. Objects that fail or throw are dropped from the template, and then the icon is
        /// redrawn.
        /// </summary>
        public void UpdateTitleObjects()
        {
            List<TitleObjectWrapper> titles = new List<TitleObjectWrapper>();

            if (null != _titleObjects)
            {
                foreach (TitleObjectWrapper titleO in _titleObjects)
                {
                    try
                    {
                        if (titleO.UpdateTitleObject(TitlesLayer.PreviewTitleProjectMgr, ViewMode.Preview) &&
                            titleO.UpdateTitleObject(TitlesLayer.BroadcastTitleProjectMgr, ViewMode.Broadcast))
                            titles.Add(titleO);
                    }
                    catch { };
                }
            }

            _titleObjects = titles.ToArray();
            UpdateIcon();
        }
        /// <summary>
        /// Writes a Template element with a Name attribute, followed by each title object's own XML
        /// and then the start event.
        /// </summary>
        public void Save(XmlNode xmlParent, string baseDirectory)
        {
            XmlNode xmlTemplate = xmlParent.AppendChild(xmlParent.OwnerDocument.CreateElement("Template"));
            XmlHelper.AppendAttribute(xmlTemplate, "Name", Name);
            if (null != _titleObjects)
            {
                foreach (TitleObjectWrapper titleObject in _titleObjects)
                    titleObject.Save(xmlTemplate,  baseDirectory);
            }
            StartEvent.Save(xmlTemplate);
        }

        /// <summary>
        /// A missing list or an out-of-range index returns null instead of throwing.
        /// </summary>
        public DataSource GetDataSource(int index)
        {
            if (null == _dataSources || index < 0 || index >= _dataSources.Length)
                return null;
            return _dataSources[index];
        }

        /// <summary>
        /// Swaps the entry with its predecessor; index 0 or an out-of-range index returns false.
        /// The new order lasts until the next UpdateDataSources, which sorts by name again.
        /// </summary>
        public bool MoveDataSourceUp(int index)
        {
            if (null == _dataSources || index < 1 || index >= _dataSources.Length)
                return false;

            DataSource tmp = _dataSources[index];
            _dataSources[index] = _dataSources[index - 1];
            _dataSources[index - 1] = tmp;
            return true;
        }

        /// <summary>
        /// Swaps the entry with the next one; the last index returns false, e.g. with 3 sources
        /// index 2 fails because 3 &gt;= 3.
        /// </summary>
        public bool MoveDataSourceDown(int index)
        {
            if (null == _dataSources || index < 0 || index + 1 >= _dataSources.Length)
                return false;

            DataSource tmp = _dataSources[index];
            _dataSources[index] = _dataSources[index + 1];
            _dataSources[index + 1] = tmp;
            return true;
        }

        /// <summary>
        /// True only when every bound data source has a selected row. Complex-task objects check
        /// their own source, others check each element's source; entries with no source do not
        /// count. Every wrapper is cast to TemplateTitleObject.
        /// </summary>
        public bool HasDataSources()
        {
            bool ret = true;
            foreach (TemplateTitleObject tto in _titleObjects)
            {
                if (tto.HasComplexTask)
                {
                    if (null != tto.DataSource && null == tto.DataSource.SelectedRow)
                        ret = false;
                }
                else
                {
                    foreach (TemplateTitleElement element in tto.TitleElements)
                    {
                        if (null != element.DataSource && null == element.DataSource.SelectedRow)
                            ret = false;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Replaces each bound source with the project's current instance that has the same Id,
        /// rebinding with the same source column, then rebuilds the list.
        /// </summary>
        public void CheckDataSources()
        {
            if (null != _titleObjects)
            {
                foreach (TemplateTitleObject tto in _titleObjects)
                {
                    if (tto.HasComplexTask)
                    {
                        if (null != tto.DataSource)
                            tto.SetComplexTask(
                                MainForm.Project.DataSources.GetDataSourceById(tto.DataSource.Id),
                                tto.SourceColumn);
                    }
                    else
                    {
                        foreach (TemplateTitleElement element in tto.TitleElements)
                        {
                            if (null != element.DataSource)
                                element.SetTask(
                                    MainForm.Project.DataSources.GetDataSourceById(element.DataSource.Id),
                                    element.SourceColumn);
                        }
                    }
                }
            }
            UpdateDataSources();
        }

        /// <summary>
        /// Gathers the distinct sources in use and puts those already listed, in their old order,
        /// ahead of new ones. It then sorts all of them by name and redraws the icon.
        /// </summary>
        public void UpdateDataSources()
        {
            List<DataSource> datasources = new List<DataSource>();

            if (null != _titleObjects)
            {
                foreach (TemplateTitleObject tto in _titleObjects)
                {
                    if (tto.HasComplexTask)
                    {
                        if (null != tto.DataSource && !datasources.Contains(tto.DataSource))
                            datasources.Add(tto.DataSource);
                    }
                    else
                    {
                        // Non-complex objects contribute each element's source; elements without
                        // one are skipped.
                        IEnumerator en = tto.GetElementsEnumerator();
                        en.Reset();
                        while (en.MoveNext())
                        {
                            DataSource ds = (en.Current as TemplateTitleElement).DataSource;
                            if (null != ds && !datasources.Contains(ds))
                                datasources.Add(ds);
                        }
                    }
                }
            }
            // Sources no longer in use drop out here, since only those found above are carried
            // over.
            List<DataSource> sortedDs = new List<DataSource>();
            if (null != _dataSources)
            {
                foreach (DataSource ds in _dataSources)
                {
                    if (datasources.Contains(ds))
                    {
                        datasources.Remove(ds);
                        sortedDs.Add(ds);
                    }
                }
            }

            sortedDs.AddRange(datasources);
            // The final order is by name; the earlier pass decides only the input order handed to
            // the sort.
            sortedDs.Sort(CompareDataSources);
            _dataSources = sortedDs.ToArray();
            UpdateIcon();
        }

        /// <summary>
        /// Nulls sort first: (null, null) gives 0, (null, x) gives -1 and (x, null) gives 1.
        /// Otherwise the names compare with string.CompareTo, which is culture-sensitive.
        /// </summary>
        static int CompareDataSources(DataSource x, DataSource y)
        {
            if (null == x)
            {
                if (null == y) return 0;
                return -1;
            }
            else
            {
                if (null == y) return 1;
                return x.Name.CompareTo(y.Name);
            }
        }
        /// <summary>
        /// Copies the array, so later changes to the caller's array do not alter the template; the
        /// wrappers themselves are shared. Then it rebuilds the data sources and the icon.
        /// </summary>
        public void SetTitleObjects(TitleObjectWrapper[] titleObjects)
        {
            _titleObjects = new TitleObjectWrapper[titleObjects.Length];
            titleObjects.CopyTo(_titleObjects, 0);
            UpdateDataSources();
        }
        /// <summary>
        /// The size is recomputed on every call, so a frame-size change gives a new bitmap; e.g.
        /// 1920 x 1080 at scale 4 yields 480 x 270.
        /// </summary>
        public void UpdateIcon()
        {
            int width = MainForm.Project.FrameWidth / _scaleFactor;
            int height = MainForm.Project.FrameHeight / _scaleFactor;
            if (_icon.Size.Width != width || _icon.Size.Height != height)
                _icon = new Bitmap(width, height);
            Graphics gr = Graphics.FromImage(_icon);
            gr.FillRectangle(Brushes.Black, new Rectangle(0, 0, _icon.Width, _icon.Height));
            // With no objects the icon stays plain black and IconChanged is not raised.
            if (null == _titleObjects) return;
            // First pass paints gray over regions not tied to a data source. Complex-task objects
            // without a source are skipped in both passes.
            foreach (TemplateTitleObject titleO in _titleObjects)
            {
                if (titleO.HasComplexTask && null == titleO.DataSource)
                    continue;
                // Regions come from the preview-mode title object.
                TitleObjectBase tob = titleO[ViewMode.Preview];
                if (null == tob) continue;
                TitleRegionsCollection.ITitleRegionsCollectionEnumerator en = tob.GetEnumerator();
                en.Reset();
                while (en.MoveNext())
                {
                    TemplateTitleElement element = titleO.GetElementByName(en.Current.Name);
                    // Complex-task objects get every region painted here, and again in green
                    // below.
                    if (!titleO.HasComplexTask && null != element && null != element.DataSource)
                        continue;
                    // Region coordinates use integer division, e.g. a left edge at 101 pixels
                    // lands at 25 at scale 4.
                    gr.FillRectangle(
                        new SolidBrush(Color.FromArgb(_alpha, Color.Gray)), 
                        new Rectangle(en.Current.Rect.Left / _scaleFactor, en.Current.Rect.Top / _scaleFactor, en.Current.Rect.Width / _scaleFactor, en.Current.Rect.Height / _scaleFactor));
                }
            }
            // Second pass, drawn over the first, paints bound regions green; for a complex-task
            // object with a source, every region ends up green.
            foreach (TemplateTitleObject titleO in _titleObjects)
            {
                if (titleO.HasComplexTask && null == titleO.DataSource)
                    continue;
                TitleObjectBase tob = titleO[ViewMode.Preview];
                if (null == tob) continue;
                TitleRegionsCollection.ITitleRegionsCollectionEnumerator en = tob.GetEnumerator();
                en.Reset();
                while (en.MoveNext())
                {
                    TemplateTitleElement element = titleO.GetElementByName(en.Current.Name);
                    if (!titleO.HasComplexTask && (null == element || null == element.DataSource))
                        continue;
                    gr.FillRectangle(
                        new SolidBrush(Color.FromArgb(_alpha, Color.Green)),
                        new Rectangle(en.Current.Rect.Left / _scaleFactor, en.Current.Rect.Top / _scaleFactor, en.Current.Rect.Width / _scaleFactor, en.Current.Rect.Height / _scaleFactor));
                }
            }
            if (null != IconChanged)
                IconChanged(this, null);
        }

        /// <summary>
        /// Only the icon bitmap is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {                
                _icon.Dispose();
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    /// <summary>
    /// Plain list of layers exposing ICollection; it reports itself as not synchronized, and
    /// SyncRoot is the instance itself.
    /// </summary>
    class TitlesLayerCollection : ICollection
    {
        List<TitlesLayer> _titlesLayers = new List<TitlesLayer>();

        internal void Add(TitlesLayer layer)
        {
            _titlesLayers.Add(layer);
        }

        internal bool Contains(TitlesLayer layer)
        {
            return _titlesLayers.Contains(layer);
        }

        internal void Clear()
        {
            _titlesLayers.Clear();
        }

        /// <summary>
        /// Linear search by Id; returns null when none matches.
        /// </summary>
        internal TitlesLayer this[Guid index]
        {
            get
            {
                foreach (TitlesLayer layer in _titlesLayers)
                {
                    if (layer.Id == index)
                        return layer;
                }
                return null;
            }
        }

        #region ICollection Members

        /// <summary>
        /// Writes the layers in list order starting at index; Array.SetValue throws if the array is
        /// too short or of an incompatible type.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            foreach (TitlesLayer layer in _titlesLayers)
            {
                array.SetValue(layer, index++);
            }
        }

        public int Count
        {
            get { return _titlesLayers.Count; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _titlesLayers.GetEnumerator();
        }

        #endregion
    }
    /// <summary>
    /// One title layer holds two project managers, one per ViewMode, along with templates and
    /// pages. It also owns a checking thread that runs between Init and Uninit.
    /// </summary>
    class TitlesLayer : IDisposable
    {
        #region variables
        Thread _checkingThread   = null;
        /// <summary>
        /// volatile because the checking thread reads it while Init and Uninit write it from the
        /// calling thread.
        /// </summary>
        volatile bool _isRunning = false;
        /// <summary>
        /// Lets Uninit wake the checking loop before its 30 ms wait ends.
        /// </summary>
        AutoResetEvent _stopCheckEvent = new AutoResetEvent(false);
        SLTMTitleRunTime.TitleProjectMgr[] _titleProjectMgr = new SLTMTitleRunTime.TitleProjectMgr[] { 
            new SLTMTitleRunTime.TitleProjectMgr(), new SLTMTitleRunTime.TitleProjectMgr()
        };
        #endregion
        /// <summary>
        /// Leaves Templates and Pages null; only Load can set them afterwards.
        /// </summary>
        internal TitlesLayer()
        {
            Id = Guid.NewGuid();
            Name = string.Empty;
            TitleProjectFile = string.Empty;
        }
        /// <summary>
        /// Creates a layer with empty collections; an error while building them is rethrown as a
        /// plain Exception with a prefixed message, so the original type is lost.
        /// </summary>
        internal TitlesLayer(string name, string projectFile)
        {
            Id = Guid.NewGuid();
            Name = name;
            TitleProjectFile = projectFile;
            try
            {
                Templates = new TitlesTemplatesCollection(this);
                Pages = new TitlesPagesCollection(this);
            }
            catch(Exception e)
            {
                throw new Exception("TitlesLayer.Load: " + e.Message);
            }
        }
        /// <summary>
        /// Reads Id, Name and the project path, which is relative in the XML and combined with
        /// baseDirectory. It then runs Init on the managers and builds the templates and pages.
        /// Templates reconcile their objects with both managers while loading, so Init has to come
        /// first.
        /// </summary>
        internal void Load(SLTMTitleRunTime.ISLTitleServerTargetMgr serverTargetMgr, int boardNumber, object previewTitleEngine, XmlNode xmlLayer, string baseDirectory)
        {
            try
            {
                Id = new Guid(XmlHelper.GetAttributeByName(xmlLayer, "Id").Value);
                Name = XmlHelper.GetAttributeByName(xmlLayer, "Name").Value;
                TitleProjectFile = System.IO.Path.Combine(baseDirectory, XmlHelper.GetAttributeByName(xmlLayer, "Project").Value);
            }
            catch (Exception e)
            {
                throw new Exception("TitlesLayer.Load - TitleProjectFile: " + e.Message);
            }
            Init(serverTargetMgr, boardNumber, previewTitleEngine);
            try
            {
                Templates = new TitlesTemplatesCollection(this, xmlLayer);
                Pages = new TitlesPagesCollection(this, xmlLayer, baseDirectory);
            }
            catch (Exception e)
            {
                // Stops the thread and releases the managers started by Init before reporting the
                // failure.
                Uninit();
                throw new Exception("TitlesLayer.Load - Templates: " + e.Message);
            }
        }
        internal void Save(XmlNode xmlParent, string baseDirectory)
        {
            XmlNode xmlLayer = xmlParent.AppendChild(xmlParent.OwnerDocument.CreateElement("Layer"));
            XmlHelper.AppendAttribute(xmlLayer, "Name", Name);
            XmlHelper.AppendAttribute(xmlLayer, "Id", Id.ToString());
            // The project path is stored relative to baseDirectory, the reverse of the combine
            // done in Load.
            XmlHelper.AppendAttribute(xmlLayer, "Project", Utils.GetRelativePath(TitleProjectFile, baseDirectory));
            Templates.Save(xmlLayer, baseDirectory);
            Pages.Save(xmlLayer, baseDirectory);
        }

        internal string Name
        {
            get;
            set;
        }
        internal Guid Id
        {
            get;
            private set;
        }
        internal string TitleProjectFile
        {
            get;
            set;
        }
        internal bool IsRunning
        {
            get { return _isRunning; }
        }
        internal TitlesTemplatesCollection Templates
        {
            get;
            private set;
        }
        internal TitlesPagesCollection Pages
        {
            get;
            private set;
        }
        internal SLTMTitleRunTime.TitleProjectMgr PreviewTitleProjectMgr
        {
            get { return _titleProjectMgr[(int)ViewMode.Preview]; }
        }
        internal SLTMTitleRunTime.TitleProjectMgr BroadcastTitleProjectMgr
        {
            get { return _titleProjectMgr[(int)ViewMode.Broadcast]; }
        }

        internal event EventHandler LayerChanged;

        #region Init and Uninit
        /// <summary>
        /// Can be called again, since Uninit first shuts down any earlier thread and managers. The
        /// broadcast manager is initialized on the board target, the preview manager on the given
        /// engine. errorText names the failing step for the thrown message.
        /// </summary>
        internal void Init(SLTMTitleRunTime.ISLTitleServerTargetMgr serverTargetMgr, int boardNumber, object previewTitleEngine)
        {
            string errorText = "";
            try
            {
                Uninit();

                // The board number is shown 1-based in the message: board 0 reports as 1.
                errorText = string.Format(Resources.Messages.FailedToAcquireBoard, boardNumber + 1);
                object target = null;
                try
                {
                    target = serverTargetMgr[boardNumber];
                    errorText = string.Format(Resources.Messages.FailedToLoadTitleProject, TitleProjectFile);
                    SLTMTitleRunTime.ISLTMTitleSecurity titleSecurity = _titleProjectMgr[(int)ViewMode.Broadcast] as SLTMTitleRunTime.ISLTMTitleSecurity;
                    if (null != titleSecurity)
                        titleSecurity.SetSoftwareID(12323);
                    _titleProjectMgr[(int)ViewMode.Broadcast].SuppressWarningBoxes(true, false);
                    _titleProjectMgr[(int)ViewMode.Broadcast].Init(TitleProjectFile, target);
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    // Releases the target COM reference whether Init succeeded or threw; the
                    // manager received it during Init.
                    if(null!=target)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(target);
                }

                // Cleared here, so failures from this point on report only the exception message
                // after the blank lines.
                errorText = "";
                _titleProjectMgr[(int)ViewMode.Preview].SuppressWarningBoxes(true, false);
                _titleProjectMgr[(int)ViewMode.Preview].Init(TitleProjectFile, previewTitleEngine);
                // Rebinds existing templates and pages to the newly initialized managers.
                if (null != Templates)
                    Templates.UpdateTitleObjects();
                if (null != Pages)
                    Pages.UpdateTitleObjects();

                _checkingThread = new Thread(CheckingFunc);
                // Set before the thread starts, so the loop's first check of _isRunning sees true.
                _isRunning = true;
                _checkingThread.Start(this);

                if (null != LayerChanged)
                    LayerChanged(this, null);
            }
            catch (Exception e)
            {
                // Uninit does its work only when the running flag was set, that is after the
                // thread started. The step text and the original message are then joined by a
                // blank line in the rethrown exception.
                Uninit();
                throw new Exception((errorText + "\n\n" + e.Message));
            }
        }
        /// <summary>
        /// Clears the flag so CheckingLoop exits, wakes the loop, and polls the thread state every
        /// 50 ms until it has stopped. It then uninitializes the broadcast and preview managers,
        /// ignoring their exceptions. Does nothing when not running.
        /// </summary>
        internal void Uninit()
        {
            if (_isRunning)
            {
                _isRunning = false;
                if (null != _checkingThread)
                {
                    AutoResetEvent tmp = new AutoResetEvent(false);
                    _stopCheckEvent.Set();
                    while (_checkingThread.ThreadState != ThreadState.Stopped)
                    {
                        tmp.WaitOne(50, false);
                    }
                    _checkingThread = null;
                    tmp.Close();
                }
                try
                {
                    _titleProjectMgr[(int)ViewMode.Broadcast].Uninit();
                    _titleProjectMgr[(int)ViewMode.Preview].Uninit();
                }
                catch { }
            }
        }
        #endregion

        #region DataSources
        internal void CheckDataSources()
        {
            Templates.CheckDataSources();
        }
        #endregion
        #region Play
        /// <summary>
        /// Aborts every title object of this mode's manager that is neither idle nor null, then
        /// polls every 10 ms until all are. There is no timeout, so it waits as long as any object
        /// stays active. Finally it marks pages, and for Preview also templates, as stopped. Any
        /// exception ends the method silently.
        /// </summary>
        internal void Stop(ViewMode mode)
        {
            try
            {
                TitleObjectsCollection.ITitleObjectsCollectionEnumerator toc = _titleProjectMgr[(int)mode].GetEnumerator();
                toc.Reset();
                while (toc.MoveNext())
                {
                    TitleObject o = toc.Current as TitleObject;
                    if (o.Status != SLTMTitleRunTime.SLTMRunTimeStatus.slTitleStatusIdle && o.Status != SLTMTitleRunTime.SLTMRunTimeStatus.slTitleStatusNull)
                    {
                        o.Abort(0);
                    }
                }

                AutoResetEvent sleeper = new AutoResetEvent(false);

                while (true)
                {
                    bool stopped = true;
                    toc.Reset();
                    while (toc.MoveNext())
                    {
                        TitleObject o = toc.Current as TitleObject;
                        if (o.Status != SLTMTitleRunTime.SLTMRunTimeStatus.slTitleStatusIdle && o.Status != SLTMTitleRunTime.SLTMRunTimeStatus.slTitleStatusNull)
                        {
                            stopped = false;
                            break;
                        }
                    }
                    if (stopped)
                        break;
                    sleeper.WaitOne(10, false);                    
                }
                sleeper.Close();
                foreach (TitlesPage p in Pages)
                {
                    p.SetStopped(mode);
                }
                // Templates are marked stopped only in Preview mode.
                if (ViewMode.Preview == mode) foreach (TitlesTemplate t in Templates)
                    t.SetStopped(mode);
            }
            catch { }
        }
        #endregion
 
        #region CheckingThread
        /// <summary>
        /// Thread entry point; exceptions from the loop are swallowed, which ends the thread
        /// quietly.
        /// </summary>
        static void CheckingFunc(object pthis)
        {
            try
            {
                (pthis as TitlesLayer).CheckingLoop();
            }
            catch { }
        }
        /// <summary>
        /// About every 30 ms, or sooner when Uninit signals, asks each page and template to try
        /// stopping in both modes. Templates are enumerated from a locked copy, so they can be
        /// added or removed meanwhile.
        /// </summary>
        void CheckingLoop()
        {
            while (_isRunning)
            {
                if (null != Pages)
                {
                    foreach (TitlesPage p in Pages)
                    {
                        p.TryStop(ViewMode.Preview);
                        p.TryStop(ViewMode.Broadcast);
                    }
                }
                if (null != Templates)
                {
                    foreach (TitlesTemplate t in Templates)
                    {
                        t.TryStop(ViewMode.Preview);
                        t.TryStop(ViewMode.Broadcast);
                    }
                }
                _stopCheckEvent.WaitOne(30, false);
            }
        }
        #endregion

        /// <summary>
        /// Closes only the wake event; the thread and the managers are shut down by Uninit, not
        /// here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {                
                _stopCheckEvent.Close();
            }
        }
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
    /// <summary>
    /// Templates of one layer; Add, Remove and enumeration lock the list, while the other members
    /// iterate without the lock.
    /// </summary>
    class TitlesTemplatesCollection
    {
        private List<TitlesTemplate> _titlesTemplates = new List<TitlesTemplate>();
        private TitlesLayer _layer;

        public TitlesTemplatesCollection(TitlesLayer layer)
        {
            _layer = layer;
        }
        /// <summary>
        /// Loads every Template child, matched case-insensitively; an exception from a template's
        /// constructor propagates and aborts the whole collection.
        /// </summary>
        public TitlesTemplatesCollection(TitlesLayer layer, XmlNode xmlLayer)
        {
            _layer = layer;
            foreach (XmlNode tn in xmlLayer.ChildNodes)
                if (tn.NodeType == XmlNodeType.Element && 0 == string.Compare(tn.Name, "Template", true))
                    _titlesTemplates.Add(new TitlesTemplate(_layer, tn));
        }
        public TitlesTemplate Add(string name)
        {
            TitlesTemplate tml = new TitlesTemplate(_layer, name);
            lock (_titlesTemplates)
                _titlesTemplates.Add(tml);
            return tml;
        }
        /// <summary>
        /// Also clears the project's selected template when it is the one removed.
        /// </summary>
        public void Remove(TitlesTemplate tml)
        {
            lock (_titlesTemplates)
                _titlesTemplates.Remove(tml);
            if (MainForm.Project.SelectedTemplate == tml)
                MainForm.Project.SelectedTemplate = null;
        }
        public IEnumerator<TitlesTemplate> GetEnumerator()
        {
            // A copy, so the layer's checking thread can enumerate while templates are added or
            // removed.
            lock (_titlesTemplates)
                return new List<TitlesTemplate>(_titlesTemplates).GetEnumerator();
        }
        public bool Contains(TitlesTemplate tml)
        {
            return _titlesTemplates.Contains(tml);
        }
        public void Save(XmlNode xmlLayer, string baseDirectory)
        {
            foreach (TitlesTemplate template in _titlesTemplates)
                template.Save(xmlLayer, baseDirectory);
        }
        /// <summary>
        /// Called from TitlesLayer.Init after the managers are reinitialized.
        /// </summary>
        public void UpdateTitleObjects()
        {
            foreach (TitlesTemplate template in _titlesTemplates)
                template.UpdateTitleObjects();
        }
        public void CheckDataSources()
        {
            foreach (TitlesTemplate template in _titlesTemplates)
                template.CheckDataSources();
        }
    }
}
