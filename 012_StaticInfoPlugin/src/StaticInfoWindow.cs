/*
 * Title window whose layout storyboards are found by name when controls load. A numbered chain of
 * next-page steps, appearance variants and additive storyboards are added to the storyboards list
 * it is given, and period names are gathered from TextBlocks. SetAppearanceSbType swaps the
 * storyboard inside the shared appearance descriptor between a variant and the saved default. The
 * preview methods start and stop these storyboards on mainCanvas, re-posting themselves to the
 * dispatcher of _titleWndCtrl when called from another thread. ResetCtrlsInternal drops what
 * loading found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using TitlePluginsInterfaces;
using TitlePluginsInterfaces.Helpers;

namespace StaticInfoPlugin
{
    /// <summary>
    /// Kinds of storyboard a descriptor can carry; Stopped is 0, the enum's default value.
    /// </summary>
    public enum TitleWindowStoryboardTypes
    {
        Stopped = 0,
        AppearanceSb,
        DisappearanceSb,
        IdleSb,
        NextSb,
        NextIdleSb,
        Add
    }

    /// <summary>
    /// Title window of the static info plug-in. Besides the appearance, idle and disappearance
    /// storyboards, the layout may hold the next-page steps "NextStoryboard_0", "NextStoryboard_1", ...
    /// (each with an optional "NextIdleStoryboard_N"; tag: the step index), appearance variants
    /// "AppearanceStoryboard_&lt;type&gt;" and additive storyboards "AddStoryboard_&lt;type&gt;" (tag: the
    /// type) chosen by the appearance-type selection script.
    /// </summary>
    public class StaticInfoWindow : TitleWindowBase<TitleWindowStoryboardTypes>
    {
        static readonly string s_periodPrefix = "Period";
        static readonly string s_appearanceStoryboard = "AppearanceStoryboard";
        static readonly string s_disappearanceStoryboard = "DisappearanceStoryboard";
        static readonly string s_idleStoryboard = "IdleStoryboard";
        static readonly string s_nextStoryboardTemplate = "NextStoryboard_{0}";
        static readonly string s_nextIdleStoryboardTemplate = "NextIdleStoryboard_{0}";
        static readonly string s_appearanceVariantPrefix = "AppearanceStoryboard_";
        static readonly string s_addStoryboardPrefix = "AddStoryboard_";

        readonly StoryboardDesc<TitleWindowStoryboardTypes> _appearanceSB
            = new StoryboardDesc<TitleWindowStoryboardTypes>(s_appearanceStoryboard, TitleWindowStoryboardTypes.AppearanceSb, true);

        readonly StoryboardDesc<TitleWindowStoryboardTypes> _disappearanceSB
            = new StoryboardDesc<TitleWindowStoryboardTypes>(s_disappearanceStoryboard, TitleWindowStoryboardTypes.DisappearanceSb, true);

        readonly StoryboardDesc<TitleWindowStoryboardTypes> _idleSB
            = new StoryboardDesc<TitleWindowStoryboardTypes>(s_idleStoryboard, TitleWindowStoryboardTypes.IdleSb, true);

        /// <summary>
        /// Next-step descriptors in index order, also added to the storyboards list, so the preview
        /// can start a step by its index.
        /// </summary>
        readonly List<StoryboardDesc<TitleWindowStoryboardTypes>> _nextSbs = new List<StoryboardDesc<TitleWindowStoryboardTypes>>();
        /// <summary>
        /// Appearance variants keyed by the text after AppearanceStoryboard_, for example Goal for
        /// AppearanceStoryboard_Goal.
        /// </summary>
        readonly Dictionary<string, StoryboardDescBase> _appearanceVariants = new Dictionary<string, StoryboardDescBase>();
        /// <summary>
        /// The plain appearance storyboard and its duration, kept aside so a variant put into
        /// _appearanceSB can be undone.
        /// </summary>
        Storyboard _defaultAppearanceSb;
        TimeSpan _defaultAppearanceDuration;

        readonly List<string> _periodNames = new List<string>();
        /// <summary>
        /// The live list, refilled on each load.
        /// </summary>
        public IList<string> PeriodNames { get { return _periodNames; } }

        public int NextSbCount { get { return _nextSbs.Count; } }
        public bool HasNextSb { get { return _nextSbs.Count > 0; } }

        /// <summary>
        /// Plays "AppearanceStoryboard_&lt;type&gt;" as the appearance when the layout has it, else the
        /// plain appearance storyboard. It only swaps loaded storyboards, so any thread may call it.
        /// </summary>
        public void SetAppearanceSbType(string appearanceType)
        {
            // Before a load or after a reset there is no default, so the descriptor is left
            // untouched.
            if (_defaultAppearanceSb == null)
                return;

            StoryboardDescBase variant;
            // An empty or unknown type falls back to the default. Example: with
            // AppearanceStoryboard_Goal loaded, Goal copies that variant's Sb and SbDuration in,
            // while Penalty restores the plain one.
            if (!string.IsNullOrEmpty(appearanceType) && _appearanceVariants.TryGetValue(appearanceType, out variant))
            {
                _appearanceSB.Sb = variant.Sb;
                _appearanceSB.SbDuration = variant.SbDuration;
            }
            else
            {
                _appearanceSB.Sb = _defaultAppearanceSb;
                _appearanceSB.SbDuration = _defaultAppearanceDuration;
            }
        }

        public void StartPreviewAnimation()
        {
            // Begun as controllable on mainCanvas, so StopPreviewAnimation can later stop it with
            // Stop(mainCanvas).
            if (_appearanceSB.Sb != null)
                _appearanceSB.Sb.Begin(mainCanvas, HandoffBehavior.SnapshotAndReplace, true);
        }

        public void StopPreviewAnimation()
        {
            if (_titleWndCtrl == null)
                return;

            // Off the dispatcher thread, the call is queued again asynchronously and this
            // invocation ends.
            if (!_titleWndCtrl.Dispatcher.CheckAccess())
            {
                _titleWndCtrl.Dispatcher.BeginInvoke(new Action(StopPreviewAnimation));
                return;
            }

            _appearanceSB.Sb?.Stop(mainCanvas);
            foreach (var sbDesc in _nextSbs)
                sbDesc.Sb?.Stop(mainCanvas);
        }

        /// <summary>
        /// Shows next step nextSbIndex in the preview; called from the animation threads, so it is
        /// queued on the preview's dispatcher.
        /// </summary>
        public void StartPreviewNextStepAnimation(int nextSbIndex)
        {
            if (_titleWndCtrl == null)
                return;

            if (!_titleWndCtrl.Dispatcher.CheckAccess())
            {
                _titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => StartPreviewNextStepAnimation(nextSbIndex)));
                return;
            }

            // An index with no matching step makes Find return null, and nothing starts.
            var sbDesc = _nextSbs.Find(s => s.EqualsTo(TitleWindowStoryboardTypes.NextSb, nextSbIndex));
            sbDesc?.Sb?.Begin(mainCanvas, HandoffBehavior.SnapshotAndReplace, true);
        }

        void EnumAllPeriodTextBlocks()
        {
            TitleWindowHelper.EnumAllChildElementsOfType<TextBlock>(mainCanvas, (t) =>
            {
                if ((t != null)
                    && (!String.IsNullOrEmpty(t.Name))
                    && !_restrictedNames.Contains(t.Name)
                    && t.Name.Contains(s_periodPrefix))
                {
                    // Splitting at the first underscore only keeps the rest whole:
                    // Period_First_Half yields First_Half, while MyPeriod_1 fails the prefix
                    // compare. The Contains test is case-sensitive, but the compare is not.
                    var tokens = t.Name.Split(new[] { '_' }, 2);

                    if ((tokens.Length == 2) && (0 == String.Compare(tokens[0], s_periodPrefix, true)))
                    {
                        _periodNames.Add(tokens[1]);
                    }
                }
            });
        }

        /// <summary>
        /// Next steps are numbered from 0 without gaps; the first missing NextStoryboard_N ends them.
        /// </summary>
        protected override void LoadCtrlsInternal(UserControl ctrl, List<StoryboardDesc<TitleWindowStoryboardTypes>> storyboards)
        {
            _periodNames.Clear();
            EnumAllPeriodTextBlocks();

            Storyboard sb;
            TimeSpan duration;

            _nextSbs.Clear();
            // Example: a layout with NextStoryboard_0, _1 and _3 yields two steps, because the
            // loop stops at the missing _2.
            for (int i = 0; ; i++)
            {
                TitleWindowHelper.TryLoadStoryboardInternal(ctrl, string.Format(s_nextStoryboardTemplate, i), out sb, out duration);
                if (sb == null)
                    break;
                var nextSb = new StoryboardDesc<TitleWindowStoryboardTypes>(string.Format(s_nextStoryboardTemplate, i), TitleWindowStoryboardTypes.NextSb, false, i) { Sb = sb, SbDuration = duration };
                _nextSbs.Add(nextSb);
                storyboards.Add(nextSb);

                TitleWindowHelper.TryLoadStoryboardInternal(ctrl, string.Format(s_nextIdleStoryboardTemplate, i), out sb, out duration);
                // Each step gets a NextIdleSb entry with the same index even when
                // NextIdleStoryboard_N cannot be loaded.
                storyboards.Add(new StoryboardDesc<TitleWindowStoryboardTypes>(string.Format(s_nextIdleStoryboardTemplate, i), TitleWindowStoryboardTypes.NextIdleSb, false, i) { Sb = sb, SbDuration = duration });
            }

            _appearanceVariants.Clear();
            // Every string resource key is tried. Keys whose storyboard loads and that start with
            // one of the two prefixes become variants or Add descriptors tagged with the suffix;
            // for example, AddStoryboard_Card gets tag Card. The plain AppearanceStoryboard key
            // lacks the underscore and matches neither prefix.
            foreach (var key in ctrl.Resources.Keys.OfType<string>())
            {
                TitleWindowHelper.TryLoadStoryboardInternal(ctrl, key, out sb, out duration);
                if (sb == null)
                    continue;
                if (key.StartsWith(s_appearanceVariantPrefix))
                {
                    _appearanceVariants[key.Substring(s_appearanceVariantPrefix.Length)] = new StoryboardDescBase(key, false) { Sb = sb, SbDuration = duration };
                }
                else if (key.StartsWith(s_addStoryboardPrefix))
                {
                    storyboards.Add(new StoryboardDesc<TitleWindowStoryboardTypes>(key, TitleWindowStoryboardTypes.Add, false, key.Substring(s_addStoryboardPrefix.Length)) { Sb = sb, SbDuration = duration });
                }
            }

            // Loaded last into the saved default, so SetAppearanceSbType has the plain storyboard
            // to return to.
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_appearanceStoryboard, out _defaultAppearanceSb, out _defaultAppearanceDuration);
        }

        protected override void ResetCtrlsInternal()
        {
            _nextSbs.Clear();
            _appearanceVariants.Clear();
            // With no default, SetAppearanceSbType does nothing until the next load.
            _defaultAppearanceSb = null;
        }

        /// <summary>
        /// Adds nothing to absentElements, so this class reports no required elements of its own.
        /// </summary>
        protected override void CheckXamlInternal(UserControl ctrl, List<AbsentElementDesc> absentElements)
        {
        }

        protected override void SetAnimationFramesInternal(StoryboardState<TitleWindowStoryboardTypes>[] sbStates)
        {
        }

        protected override void SetAnimationFrameInternal(int index, StoryboardState<TitleWindowStoryboardTypes> sbState)
        {
        }

        protected override void OnSbTypeChangedInternal(int index)
        {
        }
    }
}
