/*
 * Loads a XAML file into a UserControl and indexes its named parts so callers can change them by
 * name: Images and TextBlocks found under the Canvas named mainCanvas, plus SolidColorBrush and
 * ImageBrush resources. LoadXaml first clears m_titleWndCtrl, then parses the file and fills the
 * name-keyed dictionaries, and only at the end stores the control again. Every public setter does
 * nothing while m_titleWndCtrl is null, and re-posts itself to the control's dispatcher when
 * called from another thread. A text change can also set a dependent TextBlock through regex
 * rules, switch storyboards whose resource keys have the form "<element>+<regex>", and update a
 * matching "<name>_COPY" element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml;
using TitlePluginsInterfaces.Interfaces;

namespace TitlePluginsInterfaces
{
    /// <summary>
    /// Union of all images, colors, image brushes and text blocks within loaded
    /// title screen window.
    /// Also provides several useful methods for extracting lists of
    /// images, colors, image brushes and text blocks.
    /// </summary>
    public abstract class TitleWindowBase : IUIElementsContainer, IDependencyPairUser
    {
        /// <summary>
        /// Image <c>x:Name="beginVideoImg"</c> element name that is used for showing title splash window
        /// </summary>
        private static readonly string s_beginVideoImg = "beginVideoImg";

        /// <summary>
        /// Image <c>x:Name="idleVideoImg"</c> element name that is used for showing title splash window
        /// </summary>
        private static readonly string s_idleVideoImg = "idleVideoImg";

        /// <summary>
        /// Image <c>x:Name="endVideoImg"</c> element name that is used for showing title splash window
        /// </summary>
        private static readonly string s_endVideoImg = "endVideoImg";

        /// <summary>
        /// "BeginVideoFileName" resource name. The Resource target type is a string (path to video) that must be located in XAML file directory.
        /// </summary>
        private static readonly string s_beginVideoFileName = "BeginVideoFileName";

        /// <summary>
        /// "IdleVideoFileName" resource name. The Resource target type is a string (path to video) that must be located in XAML file directory.
        /// </summary>
        private static readonly string s_idleVideoFileName = "IdleVideoFileName";

        /// <summary>
        /// "EndVideoFileName" resource name. The Resource target type is a string (path to video) that must be located in XAML file directory.
        /// </summary>
        private static readonly string s_endVideoFileName = "EndVideoFileName";

        /// <summary>
        /// Named Images under mainCanvas, keyed by element Name, excluding restricted names;
        /// cleared and refilled on each load.
        /// </summary>
        protected readonly Dictionary<string, Image> _images =
            new Dictionary<string, Image>();

        /// <summary>
        /// ImageBrush resources of the loaded control, keyed by the resource key's string form; the
        /// first entry wins when two keys give the same string.
        /// </summary>
        private readonly Dictionary<string, ImageBrush> _imageBrushes =
            new Dictionary<string, ImageBrush>();

        /// <summary>
        /// SolidColorBrush resources keyed by resource key string; SetColorBrushInternal changes
        /// these brush objects in place, so every element that uses the resource picks up the new
        /// color.
        /// </summary>
        private readonly Dictionary<string, SolidColorBrush> _colorBrushes =
            new Dictionary<string, SolidColorBrush>();

        /// <summary>
        /// Named TextBlocks under mainCanvas, keyed by Name; only names in this dictionary can be
        /// set by the text setters.
        /// </summary>
        protected readonly Dictionary<string, TextBlock> _textBlocks =
            new Dictionary<string, TextBlock>();

        // Dictionary <Element name, <Regex of found string, found storyboards with their Duration.TimeSpan is HasTimeSpan=true>>
        protected readonly Dictionary<string, Dictionary<string, Storyboard>> _textBlocksValueStoryboards =
            new Dictionary<string, Dictionary<string, Storyboard>>();

        /// <summary>
        /// Element names left out of image and text-block enumeration; FillRestrictedNames adds to
        /// it at the start of each load, before enumeration reads it.
        /// </summary>
        protected readonly List<string> _restrictedNames =
            new List<string>();

        /// <summary>
        /// Dependency rules keyed by the Main text block name; only the first pair added for a
        /// given Main is kept. Add and clear take a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<string, TextBlockDependencyPair> _txtBlocksDependencies =
            new Dictionary<string, TextBlockDependencyPair>();

        /// <summary>
        /// Optional logger; the Log helpers below do nothing when it is null.
        /// </summary>
        protected ILogger _logger;

        /// <summary>
        /// Splash video element: means that BeginVideo is playing
        /// </summary>
        protected Image _beginVideoImg;

        /// <summary>
        /// Splash video element: means that IdleVideo is playing
        /// </summary>
        protected Image _idleVideoImg;

        /// <summary>
        /// Splash video element: means that EndVideo is playing
        /// </summary>
        protected Image _endVideoImg;

        /// <summary>
        /// Full video path, built by joining the XAML file's directory with the resource value; it
        /// is assigned only when the matching resource exists and is a non-empty string.
        /// </summary>
        protected string _beginVideoFileName;
        protected string _idleVideoFileName;
        protected string _endVideoFileName;
        /// <summary>
        /// Blank Bgr32 bitmap, sized to the video Image and set as its Source; it is null when that
        /// Image is missing or has no explicit Width and Height.
        /// </summary>
        protected WriteableBitmap _beginVideoBmp;
        protected WriteableBitmap _idleVideoBmp;
        protected WriteableBitmap _endVideoBmp;

        /// <summary>
        /// Container of all loaded user controls.
        /// As reading of control's children must be performed in the same context as control itself.
        /// This property must be checked in UI thread.
        /// </summary>
        protected UserControl m_titleWndCtrl;

        /// <summary>
        /// <c>Canvas</c> element whose name is <c>mainCanvas</c>.
        /// This is the container for extracting all element of type <c>Image</c> and <c>TextBlock</c>..
        /// </summary>
        protected Canvas mainCanvas;

        /// <summary>
        /// The XAML that is loaded last time.
        /// </summary>
        protected string _lastLoadedXAML;

        /// <summary>
        /// Method that will load internal
        /// plugin's controls to identify them within myinternal wrappers.
        /// </summary>
        /// <param name="ctrl">The parameter may be <c>UserControl</c> that is loading.</param>
        protected abstract void LoadCtrlsInternal(UserControl ctrl);
        /// <summary>
        /// Method that will reset internal
        /// plugin's controls.
        /// </summary>
        protected abstract void ResetCtrlsInternal();
        /// <summary>
        /// Called first in every LoadCtrls, so the names it adds are already excluded when the
        /// Images and TextBlocks are enumerated.
        /// </summary>
        protected abstract void FillRestrictedNames();
        /// <summary>
        /// Called by CheckXaml after the arguments are checked, the list is cleared and state is
        /// preset to Error.
        /// </summary>
        protected abstract void CheckXamlInternal(string fileName, List<AbsentElementDesc> absentElements, out PluginState state);

        public string BeginVideoFileName { get { return _beginVideoFileName; } }
        public string IdleVideoFileName { get { return _idleVideoFileName; } }
        public string EndVideoFileName { get { return _endVideoFileName; } }
        public WriteableBitmap BeginVideoBmp { get { return _beginVideoBmp; } }
        public WriteableBitmap IdleVideoBmp { get { return _idleVideoBmp; } }
        public WriteableBitmap EndVideoBmp { get { return _endVideoBmp; } }

        /// <summary>
        /// These return the live dictionaries, so a caller that edits them changes what the setters
        /// and Contains methods see.
        /// </summary>
        public Dictionary<string, Image> Images { get { return _images; } }
        public Dictionary<string, ImageBrush> ImageBrushes { get { return _imageBrushes; } }
        public Dictionary<string, SolidColorBrush> ColorBrushes { get { return _colorBrushes; } }
        public Dictionary<string, TextBlock> TextBlocks { get { return _textBlocks; } }

        /// <summary>
        /// Each logging helper forwards to _logger only when one was set through SetLogger.
        /// </summary>
        private void LogText(string text)
        {
            if (_logger != null)
                _logger.LogText(text);
        }
        private void LogException(Exception ex, string format, params object[] args)
        {
            if (_logger != null)
                _logger.LogException(ex, format, args);
        }
        private void LogException(Exception ex)
        {
            if (_logger != null)
                _logger.LogException(ex);
        }
        /// <summary>
        /// Finds the named Image and, when it has explicit dimensions, gives it a writable bitmap.
        /// For example, Width 640.7 and Height 360 give a 640x360 bitmap at 96 dpi, because the int
        /// cast truncates. An auto-sized Image (NaN Width) is still returned but gets no bitmap.
        /// </summary>
        private void LoadVideoImage(UserControl ctrl, string name, out Image img, out WriteableBitmap bmp)
        {
            img = null;
            bmp = null;

            if (ctrl == null)
                return;

            img = ctrl.FindName(name) as Image;
            if (img != null && !double.IsNaN(img.Width) && !double.IsNaN(img.Height))
            {
                bmp = new WriteableBitmap((int)img.Width, (int)img.Height, 96, 96, PixelFormats.Bgr32, null);
                if (bmp != null)
                    img.Source = bmp;
            }
        }
        /// <summary>
        /// Fill <c>BeginVideoFileName</c>, <c>IdleVideoFileName</c>, <c>EndVideoFileName</c>.
        /// </summary>
        /// <param name="ctrl"></param>
        private void LoadVideoCtrls(UserControl ctrl)
        {
            // Each call overwrites its Image and bitmap fields, so a reload with no such element
            // leaves them null.
            LoadVideoImage(ctrl, s_beginVideoImg, out _beginVideoImg, out _beginVideoBmp);
            LoadVideoImage(ctrl, s_idleVideoImg, out _idleVideoImg, out _idleVideoBmp);
            LoadVideoImage(ctrl, s_endVideoImg, out _endVideoImg, out _endVideoBmp);

            // Any exception here is swallowed: a null ctrl or an invalid path in Path.Combine
            // stops the scan quietly, and the file-name fields keep whatever values they already
            // had.
            try
            {
                foreach (object o in ctrl.Resources.Keys)
                {
                    var s = o.ToString();
                    // Key matching ignores case, so a key "beginvideofilename" is accepted too.
                    if (string.Compare(s, s_beginVideoFileName, true) == 0)
                    {
                        var video = ctrl.Resources[o] as string;
                        if (!string.IsNullOrEmpty(video))
                        {
                            // Relative names resolve next to the XAML file. For example,
                            // "C:\titles\a.xaml" with "intro.avi" gives "C:\titles\intro.avi". A
                            // rooted video path is returned by Path.Combine as it stands.
                            _beginVideoFileName = Path.Combine(Path.GetDirectoryName(_lastLoadedXAML), video);
                        }
                    }
                    else if (string.Compare(s, s_idleVideoFileName, true) == 0)
                    {
                        var video = ctrl.Resources[o] as string;
                        if (!string.IsNullOrEmpty(video))
                        {
                            _idleVideoFileName = Path.Combine(Path.GetDirectoryName(_lastLoadedXAML), video);
                        }
                    }
                    else if (string.Compare(s, s_endVideoFileName, true) == 0)
                    {
                        var video = ctrl.Resources[o] as string;
                        if (!string.IsNullOrEmpty(video))
                        {
                            _endVideoFileName = Path.Combine(Path.GetDirectoryName(_lastLoadedXAML), video);
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Parses without a ParserContext, so the loaded XAML gets no base URI; a root that is not
        /// a UserControl becomes null and makes LoadCtrls(UserControl) throw.
        /// </summary>
        private void LoadCtrls(XmlTextReader xmlReader)
        {
            LoadCtrls(XamlReader.Load(xmlReader) as UserControl);
        }
        /// <summary>
        /// Clears the published control first, so the setters return early while a reload is in
        /// progress; the element dictionaries themselves are cleared later, in LoadCtrls.
        /// </summary>
        private void ResetCtrls()
        {
            m_titleWndCtrl = null;

            ResetCtrlsInternal();
        }
        /// <summary>
        /// Get all element of type <c>SolidColorBrush</c> within <c>UserControl</c>.
        /// </summary>
        /// <param name="ctrl">The <c>UserControl</c> contained in <c>Plugin</c>.</param>
        private void EnumAllColorBrushes(UserControl ctrl)
        {
            if (ctrl == null)
                return;

            foreach (DictionaryEntry item in ctrl.Resources)
            {
                if (item.Value is SolidColorBrush)
                {
                    SolidColorBrush scb = item.Value as SolidColorBrush;
                    var name = item.Key.ToString();

                    if (!string.IsNullOrEmpty(name) && scb != null)
                        if (!_colorBrushes.ContainsKey(name))
                            _colorBrushes.Add(name, scb);
                }
            }
        }
        /// <summary>
        /// Collects ImageBrush resources by the same rules as the color brushes: string key,
        /// non-empty, first one wins.
        /// </summary>
        private void EnumAllImageBrushes(UserControl ctrl)
        {
            if (ctrl == null)
                return;

            foreach (DictionaryEntry item in ctrl.Resources)
            {
                if (item.Value is ImageBrush)
                {
                    ImageBrush ib = item.Value as ImageBrush;
                    var name = item.Key.ToString();

                    if (!string.IsNullOrEmpty(name) && ib != null)
                        if (!_imageBrushes.ContainsKey(name))
                            _imageBrushes.Add(name, ib);
                }
            }
        }
        /// <summary>
        /// Walks mainCanvas rather than ctrl, so Images outside the canvas are ignored; ctrl is
        /// used only to look up storyboards in its resources.
        /// </summary>
        private void EnumAllImages(UserControl ctrl)
        {
            TitleWindowHelper.EnumAllChildElementsOfType<Image>(
                mainCanvas,
                delegate (Image img)
                {
                    if (img != null && !string.IsNullOrEmpty(img.Name) && _restrictedNames.Contains(img.Name) == false)
                    {
                        // Add throws if a second Image with the same Name is found.
                        _images.Add(img.Name, img);

                        LoadRegexStoryboards(ctrl, img.Name);

                        // Sets high-quality bitmap scaling on every indexed Image, so a picture
                        // drawn at a size other than its own is scaled smoothly.
                        RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
                    }
                });
        }
        /// <summary>
        /// Indexes named TextBlocks under mainCanvas the same way as Images and loads their value
        /// storyboards; a duplicate Name makes Add throw.
        /// </summary>
        private void EnumAllTextBlocks(UserControl ctrl)
        {
            TitleWindowHelper.EnumAllChildElementsOfType<TextBlock>(
                mainCanvas,
                delegate (TextBlock t)
                {
                    if (t != null && !string.IsNullOrEmpty(t.Name) && _restrictedNames.Contains(t.Name) == false)
                    {
                        _textBlocks.Add(t.Name, t);

                        LoadRegexStoryboards(ctrl, t.Name);
                    }
                });
        }

        /// <summary>
        /// Builds the map from regex to storyboard for one element from resource keys of the form
        /// "&lt;name&gt;+&lt;pattern&gt;". For example, for "score", the keys "score+Default" and
        /// "score+\d+" give {"Default", "\d+"}. Only storyboards with a fixed TimeSpan duration are
        /// kept, because ProcessRegexStoryboard seeks to that duration.
        /// </summary>
        private void LoadRegexStoryboards(UserControl ctrl, string name)
        {
            if (ctrl == null || string.IsNullOrEmpty(name))
                return;

            // Drops any earlier entry first, so that a reload replaces the element's storyboards
            // rather than failing on a duplicate key.
            _textBlocksValueStoryboards.Remove(name);

            Dictionary<string, Storyboard> sbList = new Dictionary<string, Storyboard>();

            string searchFor = name + s_regexStoryBoardNameDelimeter;

            foreach (var obj in ctrl.Resources.Keys)
            {
                var key = obj.ToString();

                if (key.StartsWith(searchFor))
                {
                    Storyboard sb = ctrl.Resources[obj] as Storyboard;
                    if (sb != null)
                        if (sb.Duration.HasTimeSpan)
                        {
                            // The pattern is the key text after "name+", and the first storyboard
                            // found for a pattern is kept.
                            string pattern = key.Substring(searchFor.Length);
                            if (!sbList.ContainsKey(pattern))
                                sbList.Add(pattern, sb);
                        }
                }
            }

            // An element gets storyboards only when an exact "Default" pattern exists; without it,
            // every pattern for that element is discarded.
            if (sbList.Count > 0 && sbList.ContainsKey(s_defaultRegexSbName) == true)
                _textBlocksValueStoryboards.Add(name, sbList);
        }

        #region IUIElementsContainer Members
        /// <summary>
        /// Sets log to store plugin exceptions.
        /// </summary>
        /// <param name="logger">The log-storage instance.</param>
        public void SetLogger(ILogger logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Checks that the pair and both of its names are non-empty, then keeps the pair unless a
        /// rule for the same Main name already exists. A later pair for that name is ignored
        /// without any error.
        /// </summary>
        public void AddTxtBlockDependencyPair(TextBlockDependencyPair dependencyPair)
        {
            if (dependencyPair == null)
                throw new ArgumentNullException("dependencyPair");
            if (string.IsNullOrEmpty(dependencyPair.Dependent))
                throw new ArgumentException("dependencyPair.Dependant");
            if (string.IsNullOrEmpty(dependencyPair.Main))
                throw new ArgumentException("dependencyPair.Main");

            lock (_txtBlocksDependencies)
            {
                if (_txtBlocksDependencies.ContainsKey(dependencyPair.Main) == false)
                    _txtBlocksDependencies.Add(dependencyPair.Main, dependencyPair);
            }
        }
        public void ClearTxtBlockDependencies()
        {
            lock (_txtBlocksDependencies)
            {
                _txtBlocksDependencies.Clear();
            }
        }
        /// <summary>
        /// Sends every key and value to all four setters, and each setter ignores keys it does not
        /// hold. A name held in several dictionaries gets the same string as text, as a file path
        /// and as a color. Calls from other threads are queued with BeginInvoke and return before
        /// anything is applied.
        /// </summary>
        public void SetSeveralParams(Dictionary<string, string> parameters)
        {
            if (m_titleWndCtrl == null)
                return;

            if (m_titleWndCtrl.Dispatcher.CheckAccess() == false)
            {
                m_titleWndCtrl.Dispatcher.BeginInvoke(
                    (Action)delegate () { SetSeveralParams(parameters); });
                return;
            }

            foreach (var kvp in parameters)
            {
                SetTextBlockTextInternal(kvp.Key, kvp.Value);
                SetImageInternal(kvp.Key, kvp.Value);
                SetImageBrushInternal(kvp.Key, kvp.Value);
                SetColorBrushInternal(kvp.Key, kvp.Value);
            }
        }
        /// <summary>
        /// Applies each text entry on the UI thread; a call from another thread is queued to the
        /// dispatcher and returns at once.
        /// </summary>
        public void SetSeveralTextBlocksText(Dictionary<string, string> textBlocks)
        {
            if (m_titleWndCtrl == null)
                return;

            if (m_titleWndCtrl.Dispatcher.CheckAccess() == false)
            {
                m_titleWndCtrl.Dispatcher.BeginInvoke(
                    (Action)delegate () { SetSeveralTextBlocksText(textBlocks); });
                return;
            }

            foreach (var kvp in textBlocks)
            {
                SetTextBlockTextInternal(kvp.Key, kvp.Value);
            }
        }
        /// <summary>
        /// Unknown or empty names are dropped before any dispatch; otherwise the change is applied
        /// now or queued on the UI thread.
        /// </summary>
        public void SetTextBlockText(string name, string value)
        {
            if (m_titleWndCtrl == null || String.IsNullOrEmpty(name) || !_textBlocks.ContainsKey(name))
                return;

            if (m_titleWndCtrl.Dispatcher.CheckAccess() == false)
            {
                m_titleWndCtrl.Dispatcher.BeginInvoke(
                    (Action)delegate () { SetTextBlockTextInternal(name, value); });
                return;
            }

            SetTextBlockTextInternal(name, value);
        }
        /// <summary>
        /// Runs only when the text actually changes, which also ends any loop of copy or dependency
        /// updates. The dependent TextBlock is updated first. Storyboards are then switched while
        /// tb.Text still holds the old value, and only after that is the new text assigned. The
        /// value is then pushed to "&lt;name&gt;_COPY"; the recursion stops when no such TextBlock
        /// exists.
        /// </summary>
        private void SetTextBlockTextInternal(string name, string value)
        {
            TextBlock tb;
            if (_textBlocks.TryGetValue(name, out tb) && tb != null && value != tb.Text)
            {
                // If the value of this TextBlock is a part of value of one of other TextBlock
                ResolveTextBlockDependency(tb, value);

                ProcessRegexStoryboard(tb.Name, tb.Text, value);

                tb.Text = value;
                SetTextBlockTextInternal(name + "_COPY", value);
            }
        }
        /// <summary>
        /// Sets the Dependent TextBlock from the first rule in pair.Dependencies whose pattern
        /// matches the whole value, or from DefaultValue when none does. For example, with the rule
        /// {"[0-9]+" → "Number"} and default "None", the value "42" gives "Number" and "4a" gives
        /// "None".
        /// </summary>
        private void ResolveTextBlockDependency(TextBlock mainTxtBlock, string value)
        {
            TextBlockDependencyPair pair;
            if (_txtBlocksDependencies.TryGetValue(mainTxtBlock.Name, out pair) == false || pair == null)
                return;

            TextBlock tbToChange;
            if (_textBlocks.TryGetValue(pair.Dependent, out tbToChange) == false)
                return;

            foreach (var item in pair.Dependencies)
            {
                Regex r = new Regex(item.Key);
                Match m = r.Match(value);
                // The whole value must match: the pattern "\d+" on "12ab" gives the first match
                // "12", which is not equal to the value, so the rule is skipped.
                if (m.Success && m.ToString() == value)
                {
                    SetTextBlockTextInternal(pair.Dependent, item.Value);
                    return;
                }
            }

            SetTextBlockTextInternal(pair.Dependent, pair.DefaultValue);
        }
        /// <summary>
        /// Changes the storyboard only when the old and new values map to different storyboards.
        /// The old one is stopped. The new one is started as controllable, paused, and sought to
        /// its full duration, so the element shows its final animated state. For example, a
        /// 1-second storyboard is sought to 0:0:1.
        /// </summary>
        private void ProcessRegexStoryboard(string name, string old_value, string new_value)
        {
            Storyboard old_sb = GetRegexStoryboardForValue(name, old_value);
            Storyboard new_sb = GetRegexStoryboardForValue(name, new_value);

            if (old_sb != null && old_sb != new_sb)
                old_sb.Stop(mainCanvas);

            if (new_sb != null && old_sb != new_sb)
            {
                // isControllable must be true; without it, the Pause and Seek calls that follow
                // would have no effect on this storyboard.
                new_sb.Begin(mainCanvas, HandoffBehavior.Compose, true);
                new_sb.Pause(mainCanvas);
                new_sb.SeekAlignedToLastTick(mainCanvas, new_sb.Duration.TimeSpan, TimeSeekOrigin.BeginTime);
            }
        }
        /// <summary>
        /// Tries each non-Default pattern in dictionary order and returns the first one that
        /// matches the whole value. Otherwise it falls back to the "Default" storyboard. It returns
        /// null when the element has no storyboard map.
        /// </summary>
        private Storyboard GetRegexStoryboardForValue(string name, string value)
        {
            Dictionary<string, Storyboard> sbRegex;
            if (_textBlocksValueStoryboards.TryGetValue(name, out sbRegex) && sbRegex != null)
            {
                foreach (string regex in sbRegex.Keys)
                {
                    if (string.Compare(regex, s_defaultRegexSbName, true) != 0)
                    {
                        Regex r = new Regex(regex);
                        Match m = r.Match(value);
                        if (m.Success && m.ToString() == value)
                        {
                            Storyboard sb;
                            sbRegex.TryGetValue(regex, out sb);
                            return sb;
                        }
                    }
                }

                Storyboard sbDef;
                sbRegex.TryGetValue(s_defaultRegexSbName, out sbDef);
                return sbDef;
            }

            return null;
        }
        /// <summary>
        /// Ignores a null dictionary and otherwise applies each brush on the UI thread; calls from
        /// other threads are queued.
        /// </summary>
        public void SetSeveralImageBrushes(Dictionary<string, string> brushes)
        {
            if (m_titleWndCtrl == null || brushes == null)
                return;
            if (m_titleWndCtrl.Dispatcher.CheckAccess() == false)
            {
                m_titleWndCtrl.Dispatcher.BeginInvoke(
                    (Action)delegate () { SetSeveralImageBrushes(brushes); });
                return;
            }
            foreach (var kvp in brushes)
            {
                SetImageBrushInternal(kvp.Key, kvp.Value);
            }
        }
        /// <summary>
        /// Validates the key, file name and that the brush exists before dispatching the change to
        /// the UI thread.
        /// </summary>
        public void SetImageBrush(string key, string fileName)
        {
            if (m_titleWndCtrl == null ||
                String.IsNullOrEmpty(key) || String.IsNullOrEmpty(fileName) ||
                !_imageBrushes.ContainsKey(key))
                return;

            if (m_titleWndCtrl.Dispatcher.CheckAccess() == false)
            {
                m_titleWndCtrl.Dispatcher.BeginInvoke(
                    (Action)delegate () { SetImageBrushInternal(key, fileName); });
                return;
            }

            SetImageBrushInternal(key, fileName);
        }
        /// <summary>
        /// Puts a new BitmapImage on the shared resource brush, so every element painted with it
        /// changes. new Uri needs an absolute path or URI; a relative name throws
        /// UriFormatException, which is logged, and the brush stays as it was.
        /// </summary>
        private void SetImageBrushInternal(string key, string fileName)
        {
            try
            {
                ImageBrush ib;
                if (_imageBrushes.TryGetValue(key, out ib) && ib != null)
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    bi.UriSource = new Uri(fileName);
                    bi.EndInit();

                    ib.ImageSource = bi;
                }
            }
            catch (Exception ex)
            {
                LogText(
                    "Plugin: " + GetType().Name +
                        ". Unable to load image brush. Name: " + key +
                        ". FileName: " + fileName +
                        ". Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Parses strings that ColorConverter accepts, such as "Red", "#FF0000" or "#80FF0000"; a
        /// parse failure or an error setting the color is logged and leaves the brush unchanged.
        /// </summary>
        private void SetColorBrushInternal(string key, string color)
        {
            try
            {
                SolidColorBrush scb;
                if (_colorBrushes.TryGetValue(key, out scb) && scb != null)
                {
                    scb.Color = (Color)ColorConverter.ConvertFromString(color);
                }
            }
            catch (Exception ex)
            {
                LogText(
                    "Plugin: " + GetType().Name +
                        ". Unable to set color. Name: " + key +
                        ". Color: " + color +
                        ". Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Ignores a null dictionary and applies each image on the UI thread, queuing the work when
        /// called from another thread.
        /// </summary>
        public void SetSeveralImages(Dictionary<string, string> images)
        {
            if (m_titleWndCtrl == null || images == null)
                return;
            if (m_titleWndCtrl.Dispatcher.CheckAccess() == false)
            {
                m_titleWndCtrl.Dispatcher.BeginInvoke(
                    (Action)delegate () { SetSeveralImages(images); });
                return;
            }
            foreach (var kvp in images)
            {
                SetImageInternal(kvp.Key, kvp.Value);
            }
        }
        /// <summary>
        /// Drops empty arguments and unknown image names, then applies the change now or queues it
        /// on the dispatcher.
        /// </summary>
        public void SetImage(string key, string fileName)
        {
            if (m_titleWndCtrl == null ||
                String.IsNullOrEmpty(key) || String.IsNullOrEmpty(fileName) ||
                !_images.ContainsKey(key))
                return;

            if (m_titleWndCtrl.Dispatcher.CheckAccess() == false)
            {
                m_titleWndCtrl.Dispatcher.BeginInvoke(
                    (Action)delegate () { SetImageInternal(key, fileName); });
                return;
            }

            SetImageInternal(key, fileName);
        }
        /// <summary>
        /// Storyboard patterns for an Image are matched against the string form of its Source
        /// before and after loading, with "" when there is none. After that, "&lt;key&gt;_COPY"
        /// gets the same file; that call has its own try, so a failure there is logged on its own.
        /// </summary>
        private void SetImageInternal(string key, string fileName)
        {
            try
            {
                Image img;
                if (_images.TryGetValue(key, out img) && img != null)
                {
                    string old_value = img.Source != null ? img.Source.ToString() : "";

                    SetImageFromFile(img, fileName);

                    string new_value = img.Source != null ? img.Source.ToString() : "";

                    ProcessRegexStoryboard(img.Name, old_value, new_value);

                    SetImageInternal(key + "_COPY", fileName);
                }
            }
            catch (Exception ex)
            {
                LogText(
                    "Plugin: " + GetType().Name +
                        ". Unable to load image. Name: " + key +
                        ". FileName: " + fileName +
                        ". Exception: " + ex.Message);
            }
        }
        /// <summary>
        /// Shared loader for subclasses: a null Image is ignored. A bad path is not caught here;
        /// the exception goes to the caller, where SetImageInternal logs it.
        /// </summary>
        protected void SetImageFromFile(Image img, string fileName)
        {
            if (img != null)
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = new Uri(fileName);
                bi.EndInit();

                img.Source = bi;
            }
        }

        /// <summary>
        /// Replaces the caller's list contents with the indexed TextBlock names; a null list is
        /// ignored, and restricted names never appear.
        /// </summary>
        public void GetWindowTextBlocksNames(List<string> textBlocks)
        {
            if (textBlocks == null)
                return;
            textBlocks.Clear();

            foreach (var name in _textBlocks.Keys)
            {
                if (textBlocks.Contains(name) == false)
                    textBlocks.Add(name);
            }
        }
        /// <summary>
        /// Fills the caller's list, after clearing it, with the indexed Image names; a null list is
        /// ignored.
        /// </summary>
        public void GetWindowImagesNames(List<string> images)
        {
            if (images == null)
                return;

            images.Clear();

            foreach (var name in _images.Keys)
            {
                if (images.Contains(name) == false)
                    images.Add(name);
            }
        }
        #endregion IUIElementsContainer Members

        #region ITitlePluginsWindows Members
        /// <summary>
        /// Clears the current control before parsing, so a failed parse leaves the setters
        /// disabled. _lastLoadedXAML is set before loading because LoadVideoCtrls resolves video
        /// paths against it. The StreamReader is used only to open the file, and its base stream
        /// goes to the XAML parser.
        /// </summary>
        public void LoadXaml(string fileName)
        {
            ResetCtrls();
            using (StreamReader reader = new StreamReader(fileName))
            {
                _lastLoadedXAML = fileName;
                LoadCtrls(reader.BaseStream, fileName);
            }
        }
        private void LoadCtrls(Stream stream, string fileName)
        {
            ParserContext context = new ParserContext();
            // Ends the directory with a backslash so that relative URIs in the XAML resolve to
            // files beside it. For example, "C:\t\a.xaml" gives the base "C:\t\".
            context.BaseUri = new Uri(Path.GetDirectoryName(fileName) + "\\");
            LoadCtrls(XamlReader.Load(stream, context) as UserControl);
        }
        /// <summary>
        /// Throws when the root is not a UserControl or has no mainCanvas. The video parts and the
        /// subclass controls load before enumeration. The dictionaries are cleared just before they
        /// are refilled. m_titleWndCtrl is assigned last, so the setters see the control only once
        /// indexing is complete.
        /// </summary>
        private void LoadCtrls(UserControl ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException();

            FillRestrictedNames();

            mainCanvas = ctrl.FindName(s_mainCanvas) as Canvas;
            if (mainCanvas == null)
                throw new NotSupportedException("There is no <Canvas x:Name='mainCanvas' /> element.");

            LoadVideoCtrls(ctrl);
            LoadCtrlsInternal(ctrl);

            // TextBlocks and Images both record their storyboards in the same
            // _textBlocksValueStoryboards map, keyed by element name.
            _textBlocks.Clear();
            EnumAllTextBlocks(ctrl);

            _images.Clear();
            EnumAllImages(ctrl);

            _imageBrushes.Clear();
            EnumAllImageBrushes(ctrl);

            _colorBrushes.Clear();
            EnumAllColorBrushes(ctrl);


            m_titleWndCtrl = ctrl;
        }
        /// <summary>
        /// Returns null before the first successful load or after a failed one.
        /// </summary>
        public void GetUserControl(out UserControl ctrlWnd)
        {
            ctrlWnd = m_titleWndCtrl;
        }
        /// <summary>
        /// Rejects an empty file name or a null list, clears the list and presets state to Error
        /// before the subclass check runs.
        /// </summary>
        public void CheckXaml(string fileName, List<AbsentElementDesc> absentElements, out PluginState state)
        {
            if (String.IsNullOrEmpty(fileName))
                throw new ArgumentException("fileName");
            if (absentElements == null)
                throw new ArgumentNullException("absentElements");

            state = PluginState.Error;
            absentElements.Clear();

            CheckXamlInternal(fileName, absentElements, out state);
        }

        /// <summary>
        /// These lookups reflect the last load; a null name makes Dictionary.ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public bool ContainsImage(string name)
        {
            return _images.ContainsKey(name);
        }
        public bool ContainsImageBrush(string name)
        {
            return _imageBrushes.ContainsKey(name);
        }
        public bool ContainsTextBlock(string name)
        {
            return _textBlocks.ContainsKey(name);
        }
        public bool ContainsColor(string name)
        {
            return _colorBrushes.ContainsKey(name);
        }

        /// <summary>
        /// Separates the element name from the regex in storyboard resource keys, as in
        /// "title+Default".
        /// </summary>
        private static readonly char s_regexStoryBoardNameDelimeter = '+';
        /// <summary>
        /// Required fallback pattern: LoadRegexStoryboards checks for it with a case-sensitive
        /// lookup, while GetRegexStoryboardForValue skips it case-insensitively when matching
        /// patterns.
        /// </summary>
        private static readonly string s_defaultRegexSbName = "Default";

        #endregion ITitlePluginsWindows Members
        /// <summary>
        /// The required Canvas name; LoadCtrls throws NotSupportedException when no element with
        /// this name is found.
        /// </summary>
        protected static readonly string s_mainCanvas = "mainCanvas";
    }
}
