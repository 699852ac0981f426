/*
 * Drives a title window whose layout is a loaded XAML control: it maps each
 * TitleWindowStoryboardTypes value to a storyboard named in that XAML and holds up to two
 * storyboards at given frames. LoadCtrlsInternal fills the period names and the storyboard list
 * _sbs, which SetAnimationFrames, GetStoryboardDuration and the seek helpers read, so frames set
 * before loading find no storyboard and only record type and frame. SetAnimationFrames hands each
 * slot to SetAnimationFrame, which plays out and stops the old storyboard when the type changes.
 * Text setters write scores and feeding marks into named TextBlocks, and CheckXamlInternal checks
 * a XAML file by parsing it separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using TitlePluginsInterfaces;
using TalroVio;

namespace SOLVOVEXWindow
{
    /// <summary>
    /// The numeric values are explicit; every type except Stopped gets a StoryboardDesc field
    /// below, and StoryboardState.SbType and the frame calls identify storyboards by these values.
    /// </summary>
    public enum TitleWindowStoryboardTypes
    {
        Stopped=0,
        AppearanceSb=1,
        DisappearanceSb=2,
        IdleSb=3,
        Team1GoalInSb=4,
        Team1GoalOutSb=5,
        Team2GoalInSb=6,
        Team2GoalOutSb=7,
        Team1SetPoint=8,
        Team2SetPoint=9,
        Team1MatchPoint=10,
        Team2MatchPoint=11,
        Team1Timeout=12,
        Team2Timeout=13,
        TechnicalTimeout=14,
        ChallengeSystem=15,
        Team1SetPointDisappearance=16,
        Team2SetPointDisappearance=17,
        Team1MatchPointDisappearance=18,
        Team2MatchPointDisappearance=19,
        Team1TimeoutDisappearance=20,
        Team2TimeoutDisappearance=21,
        TechnicalTimeoutDisappearance=22,
        ChallengeSystemDisappearance=23
    }

    internal class SOLVOVEXWindow : TitleWindowBase
    {
        /// <summary>
        /// Storyboard names passed, with their types, to the StoryboardDesc fields below.
        /// </summary>
        static readonly string s_appearanceStoryboard = "AppearanceStoryboard";
        static readonly string s_disappearanceStoryboard = "DisappearanceStoryboard";
        static readonly string s_idleStoryboard = "IdleStoryboard";
        static readonly string s_team1GoalInStoryboard = "Team1GoalInStoryboard";
        static readonly string s_team1GoalOutStoryboard = "Team1GoalOutStoryboard";
        static readonly string s_team2GoalInStoryboard = "Team2GoalInStoryboard";
        static readonly string s_team2GoalOutStoryboard = "Team2GoalOutStoryboard";
        static readonly string s_team1SetPointStoryboard = "Team1SetPointStoryboard";
        static readonly string s_team2SetPointStoryboard = "Team2SetPointStoryboard";
        static readonly string s_team1MatchPointStoryboard = "Team1MatchPointStoryboard";
        static readonly string s_team2MatchPointStoryboard = "Team2MatchPointStoryboard";
        static readonly string s_team1TimeoutStoryboard = "Team1TimeoutStoryboard";
        static readonly string s_team2TimeoutStoryboard = "Team2TimeoutStoryboard";
        static readonly string s_technicalTimeoutStoryboard = "TechnicalTimeoutStoryboard";
        static readonly string s_challengeSystemStoryboard = "ChallengeSystemStoryboard";
        static readonly string s_team1SetPointDisappearanceStoryboard = "Team1SetPointDisappearanceStoryboard";
        static readonly string s_team2SetPointDisappearanceStoryboard = "Team2SetPointDisappearanceStoryboard";
        static readonly string s_team1MatchPointDisappearanceStoryboard = "Team1MatchPointDisappearanceStoryboard";
        static readonly string s_team2MatchPointDisappearanceStoryboard = "Team2MatchPointDisappearanceStoryboard";
        static readonly string s_team1TimeoutDisappearanceStoryboard = "Team1TimeoutDisappearanceStoryboard";
        static readonly string s_team2TimeoutDisappearanceStoryboard = "Team2TimeoutDisappearanceStoryboard";
        static readonly string s_technicalTimeoutDisappearanceStoryboard = "TechnicalTimeoutDisappearanceStoryboard";
        static readonly string s_challengeSystemDisappearanceStoryboard = "ChallengeSystemDisappearanceStoryboard";
        /// <summary>
        /// Prefix that marks period TextBlocks: a TextBlock named Period_Extra yields the period
        /// name Extra in EnumAllPeriodTextBlocks.
        /// </summary>
        static readonly string s_periodPrefix = "Period";
        /// <summary>
        /// Names of the TextBlocks that the score and feeding setters below write into through
        /// SetTextBlockText.
        /// </summary>
        static readonly string s_team1ScoreInPeriod = "Team_1_ScoreInPeriod";
        static readonly string s_team2ScoreInPeriod = "Team_2_ScoreInPeriod";
        static readonly string s_team1ScoreInGame = "Team_1_ScoreInGame";
        static readonly string s_team2ScoreInGame = "Team_2_ScoreInGame";
        static readonly string s_team1Feeding = "Team_1_Feeding";
        static readonly string s_team2Feeding = "Team_2_Feeding";

        /// <summary>
        /// Appearance, disappearance and idle are critical (required in the layout), unlike the
        /// event storyboards below which pass false.
        /// </summary>
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _appearanceSB = new StoryboardDesc<TitleWindowStoryboardTypes>(s_appearanceStoryboard, TitleWindowStoryboardTypes.AppearanceSb, true);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _disappearanceSB = new StoryboardDesc<TitleWindowStoryboardTypes>(s_disappearanceStoryboard, TitleWindowStoryboardTypes.DisappearanceSb, true);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _idleSB = new StoryboardDesc<TitleWindowStoryboardTypes>(s_idleStoryboard, TitleWindowStoryboardTypes.IdleSb, true);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team1GoalInSB = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team1GoalInStoryboard, TitleWindowStoryboardTypes.Team1GoalInSb, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team1GoalOutSB = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team1GoalOutStoryboard, TitleWindowStoryboardTypes.Team1GoalOutSb, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team2GoalInSB = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team2GoalInStoryboard, TitleWindowStoryboardTypes.Team2GoalInSb, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team2GoalOutSB = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team2GoalOutStoryboard, TitleWindowStoryboardTypes.Team2GoalOutSb, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team1SetPointSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team1SetPointStoryboard, TitleWindowStoryboardTypes.Team1SetPoint, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team2SetPointSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team2SetPointStoryboard, TitleWindowStoryboardTypes.Team2SetPoint, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team1MatchPointSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team1MatchPointStoryboard, TitleWindowStoryboardTypes.Team1MatchPoint, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team2MatchPointSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team2MatchPointStoryboard, TitleWindowStoryboardTypes.Team2MatchPoint, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team1TimeoutSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team1TimeoutStoryboard, TitleWindowStoryboardTypes.Team1Timeout, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team2TimeoutSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team2TimeoutStoryboard, TitleWindowStoryboardTypes.Team2Timeout, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _technicalTimeoutSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_technicalTimeoutStoryboard, TitleWindowStoryboardTypes.TechnicalTimeout, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _challengeSystemSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_challengeSystemStoryboard, TitleWindowStoryboardTypes.ChallengeSystem, false);

        /// <summary>
        /// Disappearance descriptors for the set point, match point, timeout and challenge types;
        /// like the other event descriptors they pass false.
        /// </summary>
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team1SetPointDisappearanceSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team1SetPointDisappearanceStoryboard, TitleWindowStoryboardTypes.Team1SetPointDisappearance, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team2SetPointDisappearanceSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team2SetPointDisappearanceStoryboard, TitleWindowStoryboardTypes.Team2SetPointDisappearance, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team1MatchPointDisappearanceSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team1MatchPointDisappearanceStoryboard, TitleWindowStoryboardTypes.Team1MatchPointDisappearance, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team2MatchPointDisappearanceSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team2MatchPointDisappearanceStoryboard, TitleWindowStoryboardTypes.Team2MatchPointDisappearance, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team1TimeoutDisappearanceSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team1TimeoutDisappearanceStoryboard, TitleWindowStoryboardTypes.Team1TimeoutDisappearance, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _team2TimeoutDisappearanceSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_team2TimeoutDisappearanceStoryboard, TitleWindowStoryboardTypes.Team2TimeoutDisappearance, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _technicalTimeoutDisappearanceSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_technicalTimeoutDisappearanceStoryboard, TitleWindowStoryboardTypes.TechnicalTimeoutDisappearance, false);
        readonly StoryboardDesc<TitleWindowStoryboardTypes> _challengeSystemDisappearanceSb = new StoryboardDesc<TitleWindowStoryboardTypes>(s_challengeSystemDisappearanceStoryboard, TitleWindowStoryboardTypes.ChallengeSystemDisappearance, false);
        /// <summary>
        /// Filled anew by each LoadCtrlsInternal call and exposed through PeriodNames as this same
        /// list, so callers see later reloads and can change its contents.
        /// </summary>
        readonly List<string> _periodNames = new List<string>();
        /// <summary>
        /// Storyboard descriptors from the loaded control; null until LoadCtrlsInternal runs and
        /// again after ResetCtrlsInternal, and then every lookup through ?. yields no storyboard
        /// and a zero duration.
        /// </summary>
        List<StoryboardDesc<TitleWindowStoryboardTypes>> _sbs;
        /// <summary>
        /// Two animation slots, each null when nothing is set; this length is the only one
        /// SetAnimationFrames accepts.
        /// </summary>
        StoryboardState[] _sbStates = new StoryboardState[2];

        public IList<string> PeriodNames { get { return _periodNames; } }
        public void SetTeam1ScoreInPeriod(string score) { SetTextBlockText(s_team1ScoreInPeriod, score); }
        public void SetTeam2ScoreInPeriod(string score) { SetTextBlockText(s_team2ScoreInPeriod, score); }
        public void SetTeam1ScoreInGame(string score) { SetTextBlockText(s_team1ScoreInGame, score); }
        public void SetTeam2ScoreInGame(string score) { SetTextBlockText(s_team2ScoreInGame, score); }
        public void SetTeam1Feeding(string state) { SetTextBlockText(s_team1Feeding, state); }
        public void SetTeam2Feeding(string state) { SetTextBlockText(s_team2Feeding, state); }
        /// <summary>
        /// Takes the first descriptor whose type matches; when _sbs is null or has none, the result
        /// is zero rather than an exception.
        /// </summary>
        public TimeSpan GetStoryboardDuration(TitleWindowStoryboardTypes sbType) { return _sbs?.Find(s => s.SbType == sbType)?.SbDuration ?? TimeSpan.FromSeconds(0); }
        /// <summary>
        /// Rejects null and any array whose length is not two, then applies each slot in index
        /// order, each one on its own.
        /// </summary>
        public void SetAnimationFrames(StoryboardState[] sbStates){
            if (sbStates == null) { throw new ArgumentNullException("sbStates"); }
            if (sbStates.Length != _sbStates.Length) { throw new InvalidOperationException("Storyboard's arrays must have identical length"); }
            for (int i = 0; i < _sbStates.Length; ++i) {
                SetAnimationFrame(i, sbStates[i]);
            }
        }

        /// <summary>
        /// Brings one slot to the requested type and frame. A null request or a different type
        /// first lets OnSbTypeChanged play out and stop the old storyboard, and a null request then
        /// empties the slot. A new type copies type and behavior, looks up the storyboard, begins
        /// it controllable and pauses it; a repeated type keeps its storyboard and behavior and
        /// changes only the frame.
        /// </summary>
        void SetAnimationFrame(int index, StoryboardState sbState){
            if (_sbStates[index] != null){
                if (sbState == null || (_sbStates[index].SbType != sbState.SbType)) {
                    OnSbTypeChanged(index);
                }
            }
            if (sbState == null) {
                _sbStates[index] = null;
                return;
            }
            if (_sbStates[index] == null || (_sbStates[index].SbType != sbState.SbType)) {
                if (_sbStates[index] == null) { _sbStates[index] = new StoryboardState(); }
                _sbStates[index].SbType = sbState.SbType;
                _sbStates[index].Behavior = sbState.Behavior;
                _sbStates[index].Sb = _sbs?.Find(s => s.SbType == sbState.SbType)?.Sb;
                // Begin with isControllable true is what lets the later Pause and Seek calls
                // against mainCanvas act on this storyboard; the pause holds it so that only seeks
                // move it.
                _sbStates[index].Sb?.Begin(mainCanvas, _sbStates[index].Behavior, true);
                _sbStates[index].Sb?.Pause(mainCanvas);
            }
            _sbStates[index].CurrFrame = sbState.CurrFrame;
            // Seeks every frame from 0 up to CurrFrame inclusive, s_frameDuration apart; for
            // CurrFrame 3 it seeks to 0, 1, 2 and 3 frame lengths, so each call steps from the
            // start again, and a missing storyboard ends the loop at once.
            for (int i = 0; i <= _sbStates[index].CurrFrame && _sbStates[index].Sb != null; ++i)
            {
                _sbStates[index].Sb.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(i * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
            }
        }
        /// <summary>
        /// Called only for an occupied slot whose type is about to change or be cleared. Converts
        /// the storyboard duration into a frame count and seeks from the current frame through that
        /// last frame before stopping: with a 1000 ms storyboard and 40 ms frames, dur is 25 and
        /// frame 10 seeks frames 10 to 25. A current frame past dur seeks nothing.
        /// </summary>
        void OnSbTypeChanged(int index) {
            if (_sbStates[index].Sb != null)
            {
                var dur = (int)GetStoryboardDuration(_sbStates[index].SbType).TotalMilliseconds / Constants.s_frameDuration;
                for (int i = _sbStates[index].CurrFrame; i <= dur; ++i)
                {
                    _sbStates[index].Sb.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(i * Constants.s_frameDuration), TimeSeekOrigin.BeginTime);
                }
                _sbStates[index].Sb.Stop();
            }
        }
        /// <summary>
        /// Collects period names from TextBlocks under mainCanvas. A name must contain Period
        /// (case-sensitive), not be restricted, and split at its first underscore into a first part
        /// equal to Period ignoring case: Period_Final_Set adds Final_Set, while MyPeriod_1 and a
        /// bare Period are skipped.
        /// </summary>
        void EnumAllPeriodTextBlocks() {
            TitleWindowHelper.EnumAllChildElementsOfType<TextBlock>(mainCanvas, t => {
                if (t != null && !string.IsNullOrEmpty(t.Name) && !_restrictedNames.Contains(t.Name) && t.Name.Contains(s_periodPrefix))
                {
                    var lst = t.Name.Split(new[] { '_' }, 2);
                    if (lst.Length == 2 && string.Compare(lst[0], s_periodPrefix, true) == 0) { _periodNames.Add(lst[1]); }
                }
            });
        }

        /// <summary>
        /// Empties the restricted-name list, and with it empty EnumAllPeriodTextBlocks excludes no
        /// TextBlock by name.
        /// </summary>
        protected override void FillRestrictedNames() {
            _restrictedNames.Clear();
        }
        /// <summary>
        /// Rebuilds both lookups for a newly loaded control: clearing first keeps period names from
        /// piling up across loads, the period scan reads mainCanvas rather than ctrl, and the
        /// storyboard helper fills sbsTags.
        /// </summary>
        protected override void LoadCtrlsInternal(UserControl ctrl)
        {
            if (ctrl == null) { throw new NullReferenceException("FIBATimePlugin::LoadCtrlsInternal"); }
            _periodNames.Clear();
            EnumAllPeriodTextBlocks();
            var sbsTags = new List<object>();
            TitleWindowHelper.LoadStoryboards(ctrl, this, sbsTags);
            // Keeps only tags that are descriptors of this window's storyboard types; other
            // objects in the list are dropped.
            _sbs = sbsTags.OfType<StoryboardDesc<TitleWindowStoryboardTypes>>().ToList();
        }
        /// <summary>
        /// Drops the storyboard list so later lookups find nothing; the slots in _sbStates keep
        /// whatever they hold.
        /// </summary>
        protected override void ResetCtrlsInternal() {
            _sbs = null;
        }
        /// <summary>
        /// Parses a XAML file on its own, records whether it has a Canvas named mainCanvas, lets
        /// the helper add storyboard checks, and derives the plugin state from the collected
        /// entries.
        /// </summary>
        protected override void CheckXamlInternal(string fileName, List<AbsentElementDesc> absentElements, out PluginState state)
        {
            // Starts as Error so an exception from reading or parsing leaves that state.
            state = PluginState.Error;
            absentElements.Clear();
            using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName))
            {
                // The base URI is the file's folder with a trailing backslash, so relative
                // references inside the XAML resolve against that folder rather than its parent.
                var ctrl = System.Windows.Markup.XamlReader.Load(sr.BaseStream, new System.Windows.Markup.ParserContext { BaseUri = new Uri(System.IO.Path.GetDirectoryName(fileName) + "\\") }) as UserControl;
                // A root that is not a UserControl ends the check with Error and an empty element
                // list.
                if (ctrl == null) { state = PluginState.Error; return; }
                // An element named mainCanvas that is not a Canvas counts the same as a missing
                // one.
                absentElements.Add(new AbsentElementDesc(string.Format("<Canvas x:Name='{0}' />", "mainCanvas"), ctrl.FindName("mainCanvas") is Canvas, true));
                TitleWindowHelper.CheckStoryboards(ctrl, this, absentElements);
                TitleWindowHelper.GetPluginState(absentElements, out state);
            }
        }
    }
}
