/*
 * Drives a two-team shootout title loaded from a XAML UserControl: it validates the XAML's named
 * elements and storyboards, loads them into per-team, per-shot arrays, updates the two score
 * TextBlocks on the UI thread and shows storyboards frame by frame on demand. Storyboards sit at
 * slot teamIndex * 5 + shootoutIndex, matching names built from 1-based numbers. Whenever
 * SetAnimationFrame switches storyboard, the old one is sought to its end and stopped before the
 * new one begins paused. LoadCtrlsInternal must run first so arrays and durations are filled;
 * ResetCtrlsInternal clears the storyboard references.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TitlePluginsInterfaces;

namespace ShootoutPluginNS
{
    public class ShootoutWindow : TitleWindowBase
    {
        /// <summary>
        /// The arrays below hold s_teamCount * s_maxShootoutCount = 10 slots: team 1 uses 0–4, team
        /// 2 uses 5–9.
        /// </summary>
        const int s_teamCount = 2;
        public const int s_maxShootoutCount = 5;

        #region Reflection constants
        static readonly String s_team1Score = "Team_1_Score";
        static readonly String s_team2Score = "Team_2_Score";

        static readonly String s_appearanceStoryboard = "AppearanceStoryboard";
        static readonly String s_disappearanceStoryboard = "DisappearanceStoryboard";
        static readonly String s_idleStoryboard = "IdleStoryboard";

        /// <summary>
        /// Format arguments are 1-based team and shot numbers: team index 1 with shootout index 2
        /// gives Team2Init3, stored at slot 1 * 5 + 2 = 7.
        /// </summary>
        static readonly String s_teamInitStoryboardTemplate = "Team{0}Init{1}";
        static readonly String s_teamHitStoryboardTemplate = "Team{0}Hit{1}";
        static readonly String s_teamMissStoryboardTemplate = "Team{0}Miss{1}";

        /// <summary>
        /// Number of shots found at load time, counted from team 1's Init storyboards; it bounds
        /// the searches in OnSbTypeChanged.
        /// </summary>
        int _shootoutCount;
        #endregion

        #region Animation constants
        /// <summary>
        /// Fixed frame step of 20 ms, so a 1000 ms storyboard spans 50 frames.
        /// </summary>
        static readonly double s_oneFrameTime = 20; //msec
        #endregion

        #region Title animation settings
        readonly Storyboard[] _missSb = new Storyboard[s_teamCount * s_maxShootoutCount];
        readonly Storyboard[] _hitSb = new Storyboard[s_teamCount * s_maxShootoutCount];
        readonly Storyboard[] _initSb = new Storyboard[s_teamCount * s_maxShootoutCount];

        Storyboard appearanceSb;
        Storyboard disappearanceSb;
        Storyboard idleSb;

        /// <summary>
        /// Durations use the same slot layout as the storyboard arrays; a zero Init duration marks
        /// a shot with no Init storyboard.
        /// </summary>
        readonly TimeSpan[] _missSbDuration = new TimeSpan[s_teamCount * s_maxShootoutCount];
        readonly TimeSpan[] _hitSbDuration = new TimeSpan[s_teamCount * s_maxShootoutCount];
        readonly TimeSpan[] _initSbDuration = new TimeSpan[s_teamCount * s_maxShootoutCount];

        public int ShootoutCount { get { return _shootoutCount; } }

        public TimeSpan[] MissSbDuration { get { return _missSbDuration; }  }
        public TimeSpan[] HitSbDuration { get { return _hitSbDuration; } }
        public TimeSpan[] InitSbDuration { get { return _initSbDuration; } }

        TimeSpan _disappearanceSbDuration;
        TimeSpan _appearanceSbDuration;
        TimeSpan _idleSbDuration;

        public TimeSpan DisappearanceSbDuration { get { return _disappearanceSbDuration; } }
        public TimeSpan AppearanceSbDuration { get { return _appearanceSbDuration; } }
        public TimeSpan IdleSbDuration { get { return _idleSbDuration; } }

        /// <summary>
        /// Starts as Stopped with team and shootout indices 0, so a first SetAnimationFrame call
        /// with a Stopped descriptor changes nothing.
        /// </summary>
        ShootoutWindow.StoryboardType _currSbType = StoryboardType.Stopped;
        #endregion

        #region TitleWindowChangingParam
        /// <summary>
        /// Holds the displayed score strings and the value each held before its last assignment.
        /// </summary>
        public class TitleWindowChangingParam
        {
            int _team1GoalChangedShot;
            public int Team1GoalChangedShot
            {
                get { return _team1GoalChangedShot; }
                set { _team1GoalChangedShot = value; }
            }

            /// <summary>
            /// Reads "0" only before the first assignment: the first Team1Goals set copies the
            /// still-null current value here, so after setting "1" PrevTeam1Goals is null.
            /// </summary>
            String _prevTeam1Goals = "0";
            String _team1Goals;
            public String Team1Goals
            {
                get { return _team1Goals; }
                set
                {
                    _prevTeam1Goals = _team1Goals;
                    _team1Goals = value;
                }
            }
        
            int _team2GoalChangedShot;
            public int Team2GoalChangedShot
            {
                get { return _team2GoalChangedShot ; }
                set { _team2GoalChangedShot = value; }
            }

            String _prevTeam2Goals = "0";
            String _team2Goals ;
            public String Team2Goals
            {
                get { return _team2Goals ; }
                set
                {
                    _prevTeam2Goals = _team2Goals;
                    _team2Goals = value;
                }
            }

            public String PrevTeam1Goals
            {
                get { return _prevTeam1Goals; }
            }

            public String PrevTeam2Goals
            {
                get { return _prevTeam2Goals; }
            }
        }
        #endregion

        #region Instance variables
        TextBlock team1Goals;
        TextBlock team2Goals;

        readonly ShootoutPlugin _titlePlugin;
        readonly TitleWindowChangingParam _changingParams = new TitleWindowChangingParam();

        /// <summary>
        /// Storyboard currently begun and paused on mainCanvas, or null when Stopped or the chosen
        /// slot was never loaded; _currSbFrame is the last frame requested for it.
        /// </summary>
        Storyboard _currSb;
        int _currSbFrame;
        int _currTeamIndex;
        int _currShootoutIndex;
        #endregion

        #region Constructors

        public ShootoutWindow(ShootoutPlugin plugin)
        {
            _titlePlugin = plugin;
        }

        #endregion

        #region Dependency funnctions
        /// <summary>
        /// Runs on the UI thread. The cached value changes only when the TextBlock exists, so the
        /// getter keeps reporting the last value actually shown.
        /// </summary>
        void SetTeam1Goals(Object val)
        {
            String toSet = val as String;
            if (toSet != _changingParams.Team1Goals)
            {
                if (team1Goals != null)
                {
                    team1Goals.Text = toSet;
                    _changingParams.Team1Goals = toSet;
                }
            }
        }

        public String Team1Goals
        {
            get { return _changingParams.Team1Goals; }
            set
            {
                // Strings compare by value, so assigning the same score again does nothing.
                if (value != _changingParams.Team1Goals)
                {
                    if (m_titleWndCtrl != null)
                    {
                        // Calls from other threads are queued asynchronously on the control's
                        // dispatcher, and until that runs the getter still returns the old score;
                        // with no title control the value is dropped.
                        if (m_titleWndCtrl.Dispatcher.Thread != Thread.CurrentThread)
                        {
                            m_titleWndCtrl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SendOrPostCallback(SetTeam1Goals), value);
                        }
                        else
                        {
                            SetTeam1Goals(value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as SetTeam1Goals, applied to the second team's TextBlock.
        /// </summary>
        void SetTeam2Goals(Object val)
        {
            String toSet = val as String;
            if (toSet != _changingParams.Team2Goals)
            {
                if (team2Goals != null)
                {
                    team2Goals.Text = toSet;
                    _changingParams.Team2Goals = toSet;
                }
            }
        }

        public String Team2Goals
        {
            get { return _changingParams.Team2Goals; }
            set
            {
                if (value != _changingParams.Team2Goals)
                {
                    if (m_titleWndCtrl != null)
                    {
                        if (m_titleWndCtrl.Dispatcher.Thread != Thread.CurrentThread)
                        {
                            m_titleWndCtrl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new SendOrPostCallback(SetTeam2Goals), value);
                        }
                        else
                        {
                            SetTeam2Goals(value);
                        }
                    }
                }
            }
        }
        #endregion

        #region Service functions
        /// <summary>
        /// Plays the outgoing storyboard to its end before a switch: it finds that storyboard's
        /// duration, converts it to a frame count, seeks every frame from the last requested one up
        /// to that count, then stops it.
        /// </summary>
        private void OnSbTypeChanged()
        {
            if (_currSb != null)
            {
                int currSbCount = 0;
                if (_currSb == appearanceSb)
                    currSbCount = (int)(AppearanceSbDuration.TotalMilliseconds / s_oneFrameTime);
                else
                    if (_currSb == disappearanceSb)
                        currSbCount = (int)(DisappearanceSbDuration.TotalMilliseconds / s_oneFrameTime);
                    else
                        if (_currSb == idleSb)
                            currSbCount = (int)(IdleSbDuration.TotalMilliseconds / s_oneFrameTime);
                        else
                        {
                            // Hit, then Miss, then Init slots are searched for shots below
                            // _shootoutCount, checking both teams' slots i and 5 + i; loopExit
                            // skips the later searches after a match. The frame count comes from
                            // the duration stored at slot i.
                            bool loopExit = false;
                            for (int i = 0; i < _shootoutCount; i++)
                            {
                                if ((_currSb == _hitSb[i]) || (_currSb == _hitSb[s_maxShootoutCount + i]))
                                {
                                    currSbCount = (int)(HitSbDuration[i].TotalMilliseconds / s_oneFrameTime);
                                    loopExit = true;
                                    break;
                                }
                            }

                            for (int i = 0; (i < _shootoutCount) && !loopExit; i++)
                            {
                                if ((_currSb == _missSb[i]) || (_currSb == _missSb[s_maxShootoutCount + i]))
                                {
                                    currSbCount = (int)(MissSbDuration[i].TotalMilliseconds / s_oneFrameTime);
                                    loopExit = true;
                                    break;
                                }
                            }

                            for (int i = 0; (i < _shootoutCount) && !loopExit; i++)
                            {
                                if ((_currSb == _initSb[i]) || (_currSb == _initSb[s_maxShootoutCount + i]))
                                {
                                    currSbCount = (int)(InitSbDuration[i].TotalMilliseconds / s_oneFrameTime);
                                    loopExit = true;
                                    break;
                                }
                            }
                        }

                // Example: leaving frame 10 of a 1000 ms storyboard seeks 200, 220 … 1000 ms, that
                // is frames 10 to 50. If no slot matched, the count stays 0 and nothing is sought
                // unless the last frame was 0.
                for (int j = _currSbFrame; j <= currSbCount; j++)
                {
                    _currSb.SeekAlignedToLastTick(mainCanvas, new TimeSpan(0,0,0,0, j * (int)s_oneFrameTime), TimeSeekOrigin.BeginTime);
                }
                _currSb.Stop();
            }
        }

        #endregion

        #region Overridable functions
        /// <summary>
        /// Shows one frame of the storyboard named by sbDesc. A change of type, team or shot first
        /// finishes the old storyboard, then selects the new one, begins it as controllable with
        /// SnapshotAndReplace and pauses it at once, so only seeks move it.
        /// </summary>
        public void SetAnimationFrame(StoryboardDesc sbDesc, int frameNum)
        {
            if ((_currSbType != sbDesc.SbType) || (_currTeamIndex != sbDesc.TeamIndex) || (_currShootoutIndex != sbDesc.ShootoutIndex))
            {
                OnSbTypeChanged();
                _currSbType = sbDesc.SbType;
                _currTeamIndex = sbDesc.TeamIndex;
                _currShootoutIndex = sbDesc.ShootoutIndex;
                
                switch(sbDesc.SbType)
                {
                    case StoryboardType.Appearance:
                        _currSb = appearanceSb;
                        break;

                    case StoryboardType.Disappearance:
                        _currSb = disappearanceSb;
                        break;

                    case StoryboardType.Idle:
                        _currSb = idleSb;
                        break;

                    case StoryboardType.Stopped:
                        _currSb = null;
                        break;

                    case StoryboardType.Hit:
                        // TeamIndex must be 0 or 1 and ShootoutIndex 0 to 4, otherwise the array
                        // access throws; slots beyond the loaded shot count hold null.
                        _currSb = _hitSb[sbDesc.TeamIndex * s_maxShootoutCount + sbDesc.ShootoutIndex];
                        break;

                    case StoryboardType.Miss:
                        _currSb = _missSb[sbDesc.TeamIndex * s_maxShootoutCount + sbDesc.ShootoutIndex];
                        break;

                    case StoryboardType.Init:
                        _currSb = _initSb[sbDesc.TeamIndex * s_maxShootoutCount + sbDesc.ShootoutIndex];
                        break;
                }

                if (_currSb != null)
                {
                    _currSb.Begin(mainCanvas, HandoffBehavior.SnapshotAndReplace, true);
                    _currSb.Pause(mainCanvas);
                }
            }

            // Every call seeks from frame 0 up to frameNum in order, e.g. frame 3 seeks 0, 20, 40
            // and 60 ms; with no current storyboard the loop does not run.
            _currSbFrame = frameNum;
            for (int i = 0; (i <= _currSbFrame) && (_currSb != null); i++)
            {
                _currSb.SeekAlignedToLastTick(mainCanvas, new TimeSpan(0,0,0,0,i*(int)s_oneFrameTime), TimeSeekOrigin.BeginTime);
            }
        }

        /// <summary>
        /// Validates a XAML file without binding it to the window: each expected element adds an
        /// AbsentElementDesc whose second argument says whether the name exists with the right
        /// type, and GetPluginState then derives the final state from the whole list.
        /// </summary>
        protected override void CheckXamlInternal(String fileName, List<AbsentElementDesc> absentElements, out PluginState state)
        {
            state = PluginState.Ok;
            absentElements.Clear();

            using (System.IO.StreamReader reader = new System.IO.StreamReader(fileName))
            {
                System.Windows.Markup.ParserContext context = new System.Windows.Markup.ParserContext();
                // The base URI is the file's folder, so relative references inside the XAML
                // resolve next to the file.
                context.BaseUri = new Uri(System.IO.Path.GetDirectoryName(fileName) + "\\");

                // XAML parse errors are not caught here and reach the caller. A root that is not a
                // UserControl gives Error with an empty list.
                UserControl ctrl = System.Windows.Markup.XamlReader.Load(reader.BaseStream, context) as UserControl;
                if (ctrl == null)
                {
                    state = PluginState.Error;
                    return;
                }

                absentElements.Add(new AbsentElementDesc(String.Format("<Canvas x:Name='{0}' />", s_mainCanvas),
                                                         ctrl.FindName(s_mainCanvas) is Canvas, false));

                absentElements.Add(new AbsentElementDesc(String.Format("<TextBlock x:Name='{0}' />", s_team1Score),
                                                         ctrl.FindName(s_team1Score) is TextBlock, false));

                absentElements.Add(new AbsentElementDesc(String.Format("<TextBlock x:Name='{0}' />", s_team2Score),
                                                         ctrl.FindName(s_team2Score) is TextBlock, false));

                // The three general storyboards are checked with the flag set to true.
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_appearanceStoryboard, absentElements, true);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_disappearanceStoryboard, absentElements, true);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_idleStoryboard, absentElements, true);
                

                for (int j = 0; j < s_teamCount; j++)
                {
                    for (int i = 0; i < s_maxShootoutCount; i++)
                    {
                        // The flag is true for shots 1 to 3 (i < 3) and false for shots 4 and 5,
                        // for both teams.
                        TitleWindowHelper.CheckStoryboardInternal(ctrl, String.Format(s_teamInitStoryboardTemplate, j + 1, i + 1), absentElements, i < 3);
                        TitleWindowHelper.CheckStoryboardInternal(ctrl, String.Format(s_teamHitStoryboardTemplate, j + 1, i + 1), absentElements, i < 3);
                        TitleWindowHelper.CheckStoryboardInternal(ctrl, String.Format(s_teamMissStoryboardTemplate, j + 1, i + 1), absentElements, i < 3);
                    }
                }

                TitleWindowHelper.GetPluginState(absentElements, out state);
            }
        }

        protected override void FillRestrictedNames()
        {
            // Cleared first so repeated calls leave exactly the two score names.
            _restrictedNames.Clear();

            _restrictedNames.Add(s_team1Score);
            _restrictedNames.Add(s_team2Score);
        }

        /// <summary>
        /// Binds the loaded control's score TextBlocks and storyboards. FindName with as yields
        /// null when a score element is absent or not a TextBlock, and the score setters then skip
        /// the update.
        /// </summary>
        protected override void LoadCtrlsInternal(UserControl ctrl)
        {
            if(ctrl == null)
            {
                throw new ArgumentNullException("ShootoutPlugin::LoadCtrlsInternal");
            }

            team1Goals = ctrl.FindName(s_team1Score) as TextBlock;
            team2Goals  = ctrl.FindName(s_team2Score) as TextBlock;

            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_appearanceStoryboard, out appearanceSb, out _appearanceSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_disappearanceStoryboard, out disappearanceSb, out _disappearanceSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_idleStoryboard, out idleSb, out _idleSbDuration);

            // Counts consecutive shots from 1: for each shot both teams try Init, and a zero Init
            // duration ends the team loop for that shot, so its Hit and Miss and any later team
            // are not loaded. Once Init exists, Hit and Miss use the non-Try loader.
            _shootoutCount = 0;
            for (int i = 0; i < s_maxShootoutCount; i++)
            {
                for (int j = 0; j < s_teamCount; j++)
                {
                    TitleWindowHelper.TryLoadStoryboardInternal(ctrl, String.Format(s_teamInitStoryboardTemplate, j + 1, i + 1), out _initSb[j * s_maxShootoutCount + i], out _initSbDuration[j * s_maxShootoutCount + i]);
                    if (_initSbDuration[j * s_maxShootoutCount + i].TotalMilliseconds == 0)
                        break;

                    TitleWindowHelper.LoadStoryboardInternal(ctrl, String.Format(s_teamHitStoryboardTemplate, j + 1, i + 1), out _hitSb[j * s_maxShootoutCount + i], out _hitSbDuration[j * s_maxShootoutCount + i]);
                    TitleWindowHelper.LoadStoryboardInternal(ctrl, String.Format(s_teamMissStoryboardTemplate, j + 1, i + 1), out _missSb[j * s_maxShootoutCount + i], out _missSbDuration[j * s_maxShootoutCount + i]);
                }

                // Only team 1's Init slot (index i) decides whether counting continues: Team1Init1
                // to Team1Init3 present and Team1Init4 absent gives 3 shots.
                if (_initSbDuration[i].TotalMilliseconds == 0)
                    break;

                _shootoutCount++;
            }
         
            // At least one shot is required; the message names both first Init storyboards.
            if(_shootoutCount == 0)
            {
                throw new NotSupportedException(String.Format("There is no <Storyboard x:Name='{0}' /> or <Storyboard x:Name='{1}' /> resource.",
                    String.Format(s_teamInitStoryboardTemplate, 1, 1), String.Format(s_teamInitStoryboardTemplate, 2, 1)));
            }
        }

        /// <summary>
        /// Drops storyboard references only; durations, _shootoutCount, _currSb and the score
        /// TextBlocks keep their values.
        /// </summary>
        protected override void ResetCtrlsInternal()
        {
            appearanceSb = null;
            disappearanceSb = null;
            idleSb = null;

            for(int i = 0; i < s_teamCount * s_maxShootoutCount; i++)
            {
                _hitSb[i] = null;
                _missSb[i] = null;
                _initSb[i] = null;
            }
        }
        #endregion

        /// <summary>
        /// Selects which storyboard SetAnimationFrame shows; Hit, Miss and Init also use the team
        /// and shot indices to pick a slot, while for the others the indices matter only in the
        /// change check, where a different index also restarts the storyboard.
        /// </summary>
        public enum StoryboardType
        {
            Miss,
            Init,
            Hit,
            Appearance,
            Disappearance,
            Stopped,
            Idle
        }
    }

    /// <summary>
    /// Request passed to SetAnimationFrame: storyboard type plus 0-based team and shot indices.
    /// </summary>
    public class StoryboardDesc
    {
        ShootoutWindow.StoryboardType _sbType;
        public ShootoutWindow.StoryboardType SbType
        {
            get { return _sbType; }
            set { _sbType = value; }
        }

        int _teamIndex;
        public int TeamIndex
        {
            get { return _teamIndex; }
            set { _teamIndex = value; }
        }

        int _shootoutIndex;
        public int ShootoutIndex
        {
            get { return _shootoutIndex; }
            set { _shootoutIndex = value; }
        }

        public StoryboardDesc(ShootoutWindow.StoryboardType sbType, int teamInd, int shootoutInd)
        {
            _sbType = sbType;
            _teamIndex = teamInd;
            _shootoutIndex = shootoutInd;
        }

        /// <summary>
        /// Indices default to 0, which for Hit, Miss or Init means team 1's first shot.
        /// </summary>
        public StoryboardDesc(ShootoutWindow.StoryboardType sbType)
        {
            _sbType = sbType;
            _teamIndex = 0;
            _shootoutIndex = 0;
        }
    }
}
