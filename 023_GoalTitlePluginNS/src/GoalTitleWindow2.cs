/*
 * Drives a WPF scoreboard title built from a XAML UserControl. CheckXamlInternal loads a XAML file
 * and reports which named text blocks and storyboards it contains. LoadCtrlsInternal binds those
 * elements and storyboards, and the public setters then push score, timer and penalty texts into
 * them on the control's dispatcher thread. Animation does not play freely: callers pass a set of
 * storyboard types and a frame number, and each matching storyboard is begun paused and stepped to
 * that frame; when the set changes, the old set is first stepped to its end and stopped. A
 * separate single-slot track does the same for the last-player storyboards, and a nested class
 * caches scores and penalty player numbers so repeated updates can be skipped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media;
using System.Windows.Markup;
using System.Xml.XPath;

using TablesManagerNS;
using TitlePluginsInterfaces;

namespace GoalTitlePluginNS
{
    /// <summary>
    /// Uses m_titleWndCtrl, mainCanvas and _restrictedNames and calls SetTextBlockText, SetImage
    /// and SetImageBrush, none of which are declared in this class, so they come from
    /// TitleWindowBase or its ancestors. LoadCtrlsInternal must run before the setters and
    /// animation methods do anything: until then every element and storyboard reference is null and
    /// each call falls through its null checks.
    /// </summary>
    internal class GoalTitleWindow2 : TitleWindowBase
    {
        /// <summary>
        /// Read-only views of the durations that LoadCtrlsInternal fills through out parameters.
        /// Each holds TimeSpan.Zero until a load has run.
        /// </summary>
        public TimeSpan AddTimeAppearanceSbDuration => _addTimeAppearanceSbDuration;
        public TimeSpan AddTimeDisappearanceSbDuration => _addTimeDisappearanceSbDuration;
        public TimeSpan DisappearanceDeleteTeamSbDuration => _disappearanceDeleteTeamSbDuration;
        public TimeSpan TeamDeleteSbDuration => _teamDeleteSbDuration;
        public TimeSpan DeleteTeamToTeamSbDuration => _deleteTeamToTeamSbDuration;
        public TimeSpan FullStrengthSbDuration => _fullStrengthSbDuration;
        public TimeSpan AppearanceSbDuration => _appearanceSbDuration;
        public TimeSpan DisappearanceSbDuration => _disappearanceSbDuration;
        public TimeSpan IdleSbDuration => _idleSbDuration;
        public TimeSpan Goal1SbDuration => _goal1SbDuration;
        public TimeSpan Goal2SbDuration => _goal2SbDuration;
        public TimeSpan TeamEmptyNetAppearanceDuration => _teamEmptyNetAppearanceDuration;
        public TimeSpan TeamEmptyNetDisappearanceDuration => _teamEmptyNetDisappearanceDuration;
        public TimeSpan TeamDelayedPenaltyAppearanceDuration => _teamDelayedPenaltyAppearanceDuration;
        public TimeSpan TeamDelayedPenaltyDisappearanceDuration => _teamDelayedPenaltyDisappearanceDuration;

        /// <summary>
        /// For each Team1/Team2 or Delete1/Delete2 family, only the first storyboard of the family
        /// writes its duration here. The others are loaded into a throwaway variable, so
        /// GetStoryboardDuration returns that one shared value for every member of the family.
        /// </summary>
        TimeSpan _addTimeAppearanceSbDuration;
        TimeSpan _addTimeDisappearanceSbDuration;
        TimeSpan _disappearanceDeleteTeamSbDuration;
        TimeSpan _teamDeleteSbDuration;
        TimeSpan _deleteTeamToTeamSbDuration;
        TimeSpan _fullStrengthSbDuration;
        TimeSpan _appearanceSbDuration;
        TimeSpan _disappearanceSbDuration;
        TimeSpan _idleSbDuration;
        TimeSpan _goal1SbDuration;
        TimeSpan _goal2SbDuration;
        TimeSpan _teamEmptyNetAppearanceDuration;
        TimeSpan _teamEmptyNetDisappearanceDuration;
        TimeSpan _teamDelayedPenaltyAppearanceDuration;
        TimeSpan _teamDelayedPenaltyDisappearanceDuration;
        /// <summary>
        /// Durations of the last-player track. GetStoryboardDuration4LP uses them to compute how
        /// many frames to step through when it finishes a storyboard on that track.
        /// </summary>
        TimeSpan _lastScoreSbDuration;
        TimeSpan _lastFoulSbDuration;
        TimeSpan _lastIdleSbDuration;
        TimeSpan _nonStopPlayAppearanceSbDuration;
        TimeSpan _nonStopPlayDisappearanceDuration;

        /// <summary>
        /// Element names that CheckXamlInternal and LoadCtrlsInternal look up with FindName in the
        /// loaded XAML. Most of them are also added to _restrictedNames, which keeps them out of
        /// the prefix scans.
        /// </summary>
        static string s_team1Score = "Team_1_Score";
        static string s_team2Score = "Team_2_Score";
        static string s_addTime = "AddTime";
        static string s_maxAddTime = "MaxAddTime";
        static string s_periodNum = "PeriodNum";
        /// <summary>
        /// Two alternative names for the main timer block. LoadCtrlsInternal takes TimerBlock if it
        /// exists and otherwise falls back to Timer, and CheckXamlInternal accepts either one.
        /// </summary>
        static string s_timer1 = "TimerBlock";
        static string s_timer2 = "Timer";
        static string s_timerMM = "TimerMM";
        static string s_timerSS = "TimerSS";
        static string s_localTime = "Time";
        static string s_NonStopTimer = "NonStopTimer";
        /// <summary>
        /// Takes the 1-based team number and then the 1-based penalty number. For example, team 2
        /// and penalty 1 give "Team_2_Delete_1_", and every control whose name starts with that
        /// string is collected for that penalty slot.
        /// </summary>
        static string s_teamDeletePrefix = "Team_{0}_Delete_{1}_";
        static string s_team1Delete1Time = "Team_1_Delete1";
        static string s_team1Delete2Time = "Team_1_Delete2";
        static string s_team2Delete1Time = "Team_2_Delete1";
        static string s_team2Delete2Time = "Team_2_Delete2";
        static string s_team1PenDesc = "Team_1_PenaltyDesc";
        static string s_team2PenDesc = "Team_2_PenaltyDesc";

        /// <summary>
        /// Names under which the storyboards are looked up in the XAML. The TitleWindowHelper load
        /// and check calls receive these strings together with the loaded control.
        /// </summary>
        static string s_appearanceStoryboard = "AppearanceStoryboard";
        static string s_disappearanceStoryboard = "DisappearanceStoryboard";
        static string s_idleStoryboard = "IdleStoryboard";

        static string s_delete1Team1Storyboard = "Delete1Team1Storyboard";
        static string s_delete1Team2Storyboard = "Delete1Team2Storyboard";
        static string s_delete2Team1Storyboard = "Delete2Team1Storyboard";
        static string s_delete2Team2Storyboard = "Delete2Team2Storyboard";

        static string s_disappearanceDelete1Team1Storyboard = "DisappearanceDelete1Team1Storyboard";
        static string s_disappearanceDelete1Team2Storyboard = "DisappearanceDelete1Team2Storyboard";
        static string s_disappearanceDelete2Team1Storyboard = "DisappearanceDelete2Team1Storyboard";
        static string s_disappearanceDelete2Team2Storyboard = "DisappearanceDelete2Team2Storyboard";

        static string s_deleteTeam1toTeam2Storyboard = "DeleteTeam1toTeam2Storyboard";
        static string s_deleteTeam2toTeam1Storyboard = "DeleteTeam2toTeam1Storyboard";

        static string s_fullStrengthTeam1Storyboard = "Team1FullStrengthStoryboard";
        static string s_fullStrengthTeam2Storyboard = "Team2FullStrengthStoryboard";

        static string s_team1EmptyNetAppearanceStoryboard = "Team1EmptyNetAppearanceStoryboard";
        static string s_team2EmptyNetAppearanceStoryboard = "Team2EmptyNetAppearanceStoryboard";
        static string s_team1EmptyNetDisappearanceStoryboard = "Team1EmptyNetDisappearanceStoryboard";
        static string s_team2EmptyNetDisappearanceStoryboard = "Team2EmptyNetDisappearanceStoryboard";

        static string s_team1DelayedPenaltyAppearanceStoryboard = "Team1DelayedPenaltyAppearanceStoryboard";
        static string s_team2DelayedPenaltyAppearanceStoryboard = "Team2DelayedPenaltyAppearanceStoryboard";
        static string s_team1DelayedPenaltyDisappearanceStoryboard = "Team1DelayedPenaltyDisappearanceStoryboard";
        static string s_team2DelayedPenaltyDisappearanceStoryboard = "Team2DelayedPenaltyDisappearanceStoryboard";

        static string s_addTimeAppearanceStoryboard = "AddTimeAppearanceStoryboard";
        static string s_addTimeDisappearanceStoryboard = "AddTimeDisappearanceStoryboard";

        static string s_goal1TeamStoryboard = "Goal1TeamStoryboard";
        static string s_goal2TeamStoryboard = "Goal2TeamStoryboard";

        /// <summary>
        /// This name is passed as it stands to both CheckXamlInternal and LoadCtrlsInternal, so the
        /// identifier spelling does not affect which storyboard name is looked up.
        /// </summary>
        static string s_lastScoreStroyboard = "LastScoreStoryboard";
        static string s_lastFoulStoryboard = "LastFoulStoryboard";
        static string s_lastIdleStoryboard = "LastIdleStoryboard";
        /// <summary>
        /// Fixed last-player controls, filled with the score, fouls and total fouls numbers in
        /// SetLastPlayerParams.
        /// </summary>
        static string s_lastPlayerScore = "LastPlayer_Score";
        static string s_lastPlayerFouls = "LastPlayer_Fouls";
        static string s_lastPlayerFoulsTotal = "LastPlayer_FoulsTotal";
        /// <summary>
        /// SetLastPlayerParams joins these prefixes to dictionary keys with an underscore. For
        /// example, a player key "Name" gives "LastPlayer_Name" and a team key "Logo" gives
        /// "LastPlayer_Team_Logo".
        /// </summary>
        static string s_lastPlayerPrefix = "LastPlayer";
        static string s_lastPlayerTeamPrefix = "LastPlayer_Team";

        static string s_NonStopPlayAppearanceStoryboard = "NonStopPlayAppearanceStoryboard";
        static string s_NonStopPlayDisappearanceStoryboard = "NonStopPlayDisappearanceStoryboard";

        /// <summary>
        /// EnumAllPeriodsTextBlocks uses this prefix to find TextBlocks named
        /// "Period_&lt;something&gt;".
        /// </summary>
        static string s_periodPrefix = "Period";
        
        /// <summary>
        /// Parallel arrays: slot i of _currSbTypes names the type whose storyboard sits in slot i
        /// of _currSB, and SetAnimationFrame keeps both arrays at the same length. They start with
        /// one slot whose type is the enum's default value and whose storyboard is null.
        /// </summary>
        TitleWindowStoryboardTypes[] _currSbTypes = new TitleWindowStoryboardTypes[1];
        TitleWindowStoryboardTypes4LP _currSbType4LP = TitleWindowStoryboardTypes4LP.LastPlayerNone;

        /// <summary>
        /// The last frame number passed to SetAnimationFrame. It is shared by all slots, so every
        /// active storyboard is positioned at the same frame.
        /// </summary>
        int _currSBFrame = 0;
        Storyboard[] _currSB = new Storyboard[1];
        /// <summary>
        /// Single-slot track for the last-player storyboards. It is managed only by
        /// SetAnimationFrame4LP and is independent of the main slots.
        /// </summary>
        Storyboard _currSB4LP = null;
        int _currSBFrame4LP = 0;

        /// <summary>
        /// Element references resolved in LoadCtrlsInternal. Any of them is null when the XAML has
        /// no element of that name and type, and the property setters then do nothing.
        /// </summary>
        TextBlock team1Goals;
        TextBlock team2Goals;

        TextBlock periodNum;
        TextBlock timerBlock;
        TextBlock timerMM;
        TextBlock timerSS;
        TextBlock maxAdditionTime;
        TextBlock additionTime;
        TextBlock localTime;
        TextBlock nonStopTimer;

        TextBlock team1Delete1;
        TextBlock team1Delete2;
        TextBlock team2Delete1;
        TextBlock team2Delete2;
        TextBlock team1PenDesc;
        TextBlock team2PenDesc;

        Storyboard appearanceSB;
        Storyboard disappearanceSB;
        Storyboard goal1TeamSB;
        Storyboard goal2TeamSB;
        Storyboard idleSB;
        Storyboard addTimeAppearanceSB;
        Storyboard addTimeDisappearanceSB;

        Storyboard delete1Team1SB;
        Storyboard delete1Team2SB;
        Storyboard delete2Team1SB;
        Storyboard delete2Team2SB;

        Storyboard disappearanceDelete1Team1SB;
        Storyboard disappearanceDelete1Team2SB;
        Storyboard disappearanceDelete2Team1SB;
        Storyboard disappearanceDelete2Team2SB;

        Storyboard deleteTeam1toTeam2SB;
        Storyboard deleteTeam2toTeam1SB;

        Storyboard fullStrengthTeam1SB;
        Storyboard fullStrengthTeam2SB;

        Storyboard Team1EmptyNetAppearanceSb;
        Storyboard Team2EmptyNetAppearanceSb;

        Storyboard Team1EmptyNetDisappearanceSb;
        Storyboard Team2EmptyNetDisappearanceSb;

        Storyboard Team1DelayedPenaltyAppearanceSb;
        Storyboard Team2DelayedPenaltyAppearanceSb;

        Storyboard Team1DelayedPenaltyDisappearanceSb;
        Storyboard Team2DelayedPenaltyDisappearanceSb;

        Storyboard lastScoreSB;
        Storyboard lastFoulSB;
        Storyboard lastIdleSB;

        Storyboard NonStopPlayAppearanceSb;
        Storyboard NonStopPlayDisappearanceSb;
        
        /// <summary>
        /// Holds the last values actually applied, so setters and UpdatePlayerPenaltyInfo can skip
        /// redundant work.
        /// </summary>
        private readonly TitleWindowChangingParam _changingParams = new TitleWindowChangingParam();
        /// <summary>
        /// The team and player currently shown on the last-player track. The -1 sentinel makes
        /// IsAnotherLastPlayer return true for the first real player.
        /// </summary>
        int _teamId4LP = -1;
        int _playerId4LP = -1;
        /// <summary>
        /// Supplies GetFullPath, which turns the text values of player and team fields into paths
        /// for image controls.
        /// </summary>
        GoalTitlePlugin _titlePlugin;
        /// <summary>
        /// A 2x2 matrix indexed by zero-based team and penalty slot. Each cell lists the TextBlock
        /// and Image names that start with that slot's Team_N_Delete_M_ prefix. The cells stay null
        /// until LoadCtrlsInternal fills them.
        /// </summary>
        List<string>[,] _penaltyPlayerCtrlNames = new List<string>[2,2];
        /// <summary>
        /// Indices must be 0 or 1, otherwise the array access throws IndexOutOfRangeException. The
        /// result can be null before a load has run.
        /// </summary>
        List<string> PenaltyPlayerCtrlNames(int teamIndex, int penaltyIndex)
        {
            return _penaltyPlayerCtrlNames[teamIndex, penaltyIndex];
        }

        /// <summary>
        /// Replaces the slot's list with an empty one, so each load starts the prefix scan from
        /// scratch instead of adding to names left over from an earlier XAML.
        /// </summary>
        void InitPenaltyPlayerCtrlNames(int teamIndex, int penaltyIndex)
        {
             _penaltyPlayerCtrlNames[teamIndex, penaltyIndex] = new List<string>();
        }

        /// <summary>
        /// Suffixes of "Period_..." TextBlocks found in the last loaded XAML. The list is cleared
        /// and refilled on each load.
        /// </summary>
        readonly List<string> _periodNames = new List<string>();
        public List<string> PeriodNames => _periodNames;

        /// <summary>
        /// Setting a new score writes it to the Team_1_Score TextBlock on the dispatcher thread.
        /// Setting the value already cached does nothing.
        /// </summary>
        public string Team1Goals
        {
            get
            {
                return _changingParams.Team1Goals;
            }
            set
            {
                // Without a loaded control there is no dispatcher to marshal onto, so the value is
                // dropped and not cached.
                if (m_titleWndCtrl == null)
                    return;
                
                // This comparison runs on the caller's thread against the cached value. Because of
                // that, SetTeam1Goals checks again once it is running on the UI thread.
                if (value != _changingParams.Team1Goals)
                {
                    // BeginInvoke only queues the update, so the setter returns before the text
                    // changes. Several updates set quickly from another thread are applied in the
                    // order they were queued.
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => SetTeam1Goals(value)));
                    else
                        SetTeam1Goals(value);
                }
            }
        }

        /// <summary>
        /// Takes object so it can be queued as a dispatcher callback. The cache is updated only
        /// when the TextBlock exists, so with no Team_1_Score element every later set is compared
        /// against a stale value and dispatched again.
        /// </summary>
        void SetTeam1Goals(object val)
        {
            // A null value gives a null str here. That still differs from a non-null cached score,
            // so the TextBlock text is set to null.
            string str = val as string;
            if (str != _changingParams.Team1Goals)
            {
                if (team1Goals != null)
                {
                    team1Goals.Text = str;
                    _changingParams.Team1Goals = str;
                }
            }
        }

        /// <summary>
        /// Works the same way as Team1Goals, for the Team_2_Score TextBlock and the Team2Goals
        /// cache.
        /// </summary>
        public string Team2Goals
        {
            get
            {
                return _changingParams.Team2Goals;
            }
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (value != _changingParams.Team2Goals)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => SetTeam2Goals(value)));
                    else
                        SetTeam2Goals(value);
                }
            }
        }

        /// <summary>
        /// Same check-then-apply logic as SetTeam1Goals. The cache changes only after the TextBlock
        /// has been written.
        /// </summary>
        void SetTeam2Goals(object val)
        {
            string str = val as string;
            if (str != _changingParams.Team2Goals)
            {
                if (team2Goals != null)
                {
                    team2Goals.Text = str;
                    _changingParams.Team2Goals = str;
                }
            }
        }

        /// <summary>
        /// The penalty time setters cache nothing, so every assignment writes to the TextBlock
        /// again, even when the value is unchanged.
        /// </summary>
        public string Team1Delete1Time
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team1Delete1 != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => team1Delete1.Text = value));
                    else
                        team1Delete1.Text = value;
                }
            }
        }

        public string Team1Delete2Time
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team1Delete2 != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => team1Delete2.Text = value));
                    else
                        team1Delete2.Text = value;
                }
            }
        }

        public string Team2Delete1Time
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team2Delete1 != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => team2Delete1.Text = value));
                    else
                        team2Delete1.Text = value;
                }
            }
        }

        public string Team2Delete2Time
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team2Delete2 != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => team2Delete2.Text = value));
                    else
                        team2Delete2.Text = value;
                }
            }
        }

        /// <summary>
        /// Shows the details of the player serving a given penalty. It looks the player up by team
        /// and shirt number, then fills each control collected for that penalty slot with the value
        /// stored under the control's name suffix, and clears every control when no player is
        /// found.
        /// </summary>
        public void UpdatePlayerPenaltyInfo(int teamIndex, int penaltyIndex, int playerNumber, Dictionary<string, List<TablesManager.PlayerDesc>> allPlayers)
        {
            // Comparing with the cached player number turns repeated calls for the same player
            // into no-ops. After a load has reset the cache to -1, any other number goes through.
            if (_changingParams.GetPenaltyId(teamIndex, penaltyIndex) == playerNumber)
                return;

            // The number is cached before the controls and dictionary are checked. A call that
            // returns early below still marks this player as applied, and the same number will not
            // be retried.
            _changingParams.SetPenaltyId(teamIndex, penaltyIndex, playerNumber);

            List<string> penCtrlNames = PenaltyPlayerCtrlNames(teamIndex, penaltyIndex);
            // With no collected controls or no player data there is nothing to write.
            if (penCtrlNames == null || penCtrlNames.Count == 0 || allPlayers == null)
                return;

            List<TablesManager.PlayerDesc> players;
            // The teams dictionary is keyed by the zero-based team index as a string, so team
            // index 0 looks up key "0", while the control names use "Team_1_".
            if (!allPlayers.TryGetValue((teamIndex).ToString(), out players))
                return;

            // Matches on the number as a string. A player whose Number is stored with padding, for
            // example "07", does not match playerNumber 7, and the lookup leaves player null.
            TablesManager.PlayerDesc player = players.Find(x => x.Number == playerNumber.ToString());

            // игнорим префикс, т.к. все должны начинаться одинаково как например Team_1_Delete_1_Name,Team_1_Delete_1_Photo. Team_1_Delete_1_
            int start = string.Format(s_teamDeletePrefix, teamIndex + 1, penaltyIndex + 1).Length;
            // The start offset skips the whole prefix. For team 0 and penalty 0 the prefix
            // "Team_1_Delete_1_" is 16 characters long, so "Team_1_Delete_1_Photo" yields the
            // suffix "Photo", which is then used as the key into the player's KeyValueDict.
            foreach(string ctrlName in penCtrlNames)
            {
                // уберем префикс Team_1_Delete_1_
                string suffix = ctrlName.Substring(start);

                string text, path;
                // When no player matched, every collected control is blanked, so details of the
                // previous player do not stay on screen.
                if (player != null)
                {
                    // A control whose suffix has no key in the player's KeyValueDict is cleared
                    // with empty text and path.
                    if (player.KeyValueDict.TryGetValue(suffix, out text))
                        path = _titlePlugin.GetFullPath(text);
                    else
                    {
                        text = "";
                        path = "";
                    }
                }
                else
                {
                    text = "";
                    path = "";
                }
                    
                // The same name is passed to all three setters whatever kind of element it is.
                // Text, image source and image brush are each tried with the one name, and the
                // image path comes from GetFullPath of the same value.
                SetTextBlockText(ctrlName, text);
                SetImage(ctrlName, path);
                SetImageBrush(ctrlName, path);
            }
        }

        /// <summary>
        /// The main timer block is either TimerBlock or Timer, whichever LoadCtrlsInternal found.
        /// The null checks make this setter a no-op before a load and when neither element exists.
        /// </summary>
        public string PeriodTimer
        {
            set
            {
                if (m_titleWndCtrl != null && timerBlock != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => timerBlock.Text = value));
                    else
                        timerBlock.Text = value;
                }
            }
        }

        /// <summary>
        /// Minutes and seconds have their own blocks. These setters are independent of PeriodTimer,
        /// so a XAML can use either form or both.
        /// </summary>
        public string TimerMM
        {
            set
            {
                if (m_titleWndCtrl != null && timerMM != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => timerMM.Text = value));
                    else
                        timerMM.Text = value;
                }
            }
        }
        public string TimerSS
        {
            set
            {
                if (m_titleWndCtrl != null && timerSS != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => timerSS.Text = value));
                    else
                        timerSS.Text = value;
                }
            }
        }

        public string MaxAdditionTime
        {
            set
            {
                if (m_titleWndCtrl != null && maxAdditionTime != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => maxAdditionTime.Text = value));
                    else
                        maxAdditionTime.Text = value;
                }
            }
        }

        public string AdditionTime
        {
            set
            {
                if (m_titleWndCtrl != null && additionTime != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => additionTime.Text = value));
                    else
                        additionTime.Text = value;
                }
            }
        }

        /// <summary>
        /// Writes the raw period text with no caching. Each assignment made off the UI thread
        /// queues a dispatcher call.
        /// </summary>
        public string PeriodNum
        {
            set
            {
                if (m_titleWndCtrl != null && periodNum != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => periodNum.Text = value));
                    else
                        periodNum.Text = value;
                }
            }
        }

        /// <summary>
        /// Follows the same dispatch pattern as the other text setters. Writes are skipped while
        /// the Time element is missing.
        /// </summary>
        public string LocalTime
        {
            set
            {
                if (m_titleWndCtrl != null && localTime != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => localTime.Text = value));
                    else
                        localTime.Text = value;
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for the NonStopTimer TextBlock. The value is written as given,
        /// with no formatting.
        /// </summary>
        public string NonStopTimer
        {
            set
            {
                if (m_titleWndCtrl != null && nonStopTimer != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => nonStopTimer.Text = value));
                    else
                        nonStopTimer.Text = value;
                }
            }
        }

        /// <summary>
        /// Penalty description setters for each team. They use the same guard and dispatch pattern
        /// as the penalty time setters and cache nothing.
        /// </summary>
        public string Team1PenDesc
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team1PenDesc != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => team1PenDesc.Text = value));
                    else
                        team1PenDesc.Text = value;
                }
            }
        }

        public string Team2PenDesc
        {
            set
            {
                if (m_titleWndCtrl == null)
                    return;

                if (team2PenDesc != null)
                {
                    if (!m_titleWndCtrl.Dispatcher.CheckAccess())
                        m_titleWndCtrl.Dispatcher.BeginInvoke(new Action(() => team2PenDesc.Text = value));
                    else
                        team2PenDesc.Text = value;
                }
            }
        }
        
        /// <summary>
        /// Only stores the plugin. Elements, storyboards and control-name lists stay empty until
        /// LoadCtrlsInternal runs.
        /// </summary>
        public GoalTitleWindow2(GoalTitlePlugin plugin)
        {
            _titlePlugin = plugin;
        }

        /// <summary>
        /// Walks the visual tree depth-first from obj and adds the part after "Period_" of each
        /// matching TextBlock name to _periodNames. A null root, such as a mainCanvas that is not
        /// set, adds nothing.
        /// </summary>
        private void EnumAllPeriodsTextBlocks(DependencyObject obj)
        {
            if (obj == null)
                return;

            // Splitting into at most two parts keeps any later underscores in the suffix. For
            // example, "Period_Extra_1" gives "Extra_1".
            char[] splitter = new char[] { '_' };
            int cnt = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < cnt; i++)
            {
                DependencyObject childObj = VisualTreeHelper.GetChild(obj, i);
                if (childObj != null)
                {
                    // The Contains test is case-sensitive, so a name like "period_X" is skipped
                    // here, even though the later comparison ignores case. Restricted names such
                    // as PeriodNum are excluded first.
                    if (childObj is TextBlock txtBlock && !string.IsNullOrEmpty(txtBlock.Name) && !_restrictedNames.Contains(txtBlock.Name) && txtBlock.Name.Contains(s_periodPrefix))
                    {
                        string[] parts = txtBlock.Name.Split(splitter, 2);
                        // Requires the text before the first underscore to be exactly "Period",
                        // ignoring case. "PeriodNum" has no underscore and gives one part, and
                        // "MyPeriod_X" gives first part "MyPeriod"; both are rejected.
                        if (parts.Length == 2 && string.Compare(parts[0], s_periodPrefix, true) == 0)
                        {
                            _periodNames.Add(parts[1]);
                        }
                    }

                    // Recursion goes into every child, including matched TextBlocks, so nested
                    // elements are also visited.
                    EnumAllPeriodsTextBlocks(childObj);
                }
            }
        }

        /// <summary>
        /// Depth-first collection of TextBlock and Image names that start with sPrefix, excluding
        /// restricted names. Results are appended to the caller's list, so the caller must pass a
        /// fresh list to avoid duplicates.
        /// </summary>
        private void EnumAllTextBlocksWithPrefix(DependencyObject obj, string sPrefix, List<string> sTextBoxName)
        {
            if (obj == null)
                return;

            int cnt = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < cnt; i++)
            {
                DependencyObject childObj = VisualTreeHelper.GetChild(obj, i);
                if (childObj != null)
                {
                    // StartsWith means "Team_1_Delete_1_Name" matches the prefix
                    // "Team_1_Delete_1_", while "Team_1_Delete1", the penalty time block, does
                    // not, because it has no underscore after "Delete".
                    if (childObj is TextBlock txtBlock && !string.IsNullOrEmpty(txtBlock.Name) && !_restrictedNames.Contains(txtBlock.Name) && txtBlock.Name.StartsWith(sPrefix))
                    {
                        sTextBoxName.Add(txtBlock.Name);
                    }

                    // Images are collected alongside TextBlocks, so UpdatePlayerPenaltyInfo can
                    // set photo paths through the same list.
                    if (childObj is Image imgBlock && !string.IsNullOrEmpty(imgBlock.Name) && !_restrictedNames.Contains(imgBlock.Name) && imgBlock.Name.StartsWith(sPrefix))
                    {
                        sTextBoxName.Add(imgBlock.Name);
                    }

                    // Children of matched elements are searched as well, so matches inside
                    // templates or panels are not missed.
                    EnumAllTextBlocksWithPrefix(childObj, sPrefix, sTextBoxName);
                }
            }
        }

		/// <summary>
		/// Brings every storyboard of the outgoing set to its last frame and then stops it, before
		/// SetAnimationFrame switches to a new set. The stepping continues from the shared
		/// _currSBFrame, not from zero.
		/// </summary>
		void OnSbTypeChanged()
		{
            TimeSpan sbDuration;
            int numFrame = 0;
            for (int i = 0; i < _currSbTypes.Length; i++)
            {
                sbDuration = GetStoryboardDuration(_currSbTypes[i]);
                // Converts the type's duration into a frame count, rounding at just under half a
                // frame. A duration of 10.6 frame lengths gives 11, 10.4 gives 10, and exactly
                // 10.5 gives 10 because 10.5 + 0.499 truncates to 10.
                numFrame = (int)(sbDuration.TotalMilliseconds / Constants.s_frameDuration + 0.499);
                // Seeks one frame at a time from the current frame to the last frame. If the
                // current frame is already past the end, the loop does not run and the storyboard
                // is stopped where it is.
                for (int j = _currSBFrame; j <= numFrame; j++)
                    _currSB[i]?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(j * Constants.s_frameDuration), System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);
                    
                // Null slots, for example from the Stopped type or a storyboard missing from the
                // XAML, are skipped by the null-conditional calls.
                _currSB[i]?.Stop();
            }
        }

        /// <summary>
        /// Compares element by element, and only when the lengths are equal. In this class the
        /// first argument is always _currSbTypes, which is also what the loop reads.
        /// </summary>
        bool IsSbTypesEquals(TitleWindowStoryboardTypes[] currSbTypes, TitleWindowStoryboardTypes[] sbTypes)
        {
            if (currSbTypes.Length != sbTypes.Length)
                return false;

            for (int i = 0; i < sbTypes.Length; i++)
            {
                if (sbTypes[i] != _currSbTypes[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Positions the given set of storyboards at frameNum. If the set differs from the current
        /// one, the old set is finished and stopped first, and each new storyboard is begun paused
        /// at time zero. Then every slot is stepped from frame 0 up to frameNum, so a call for
        /// frame 100 does 101 seeks on each slot.
        /// </summary>
        public void SetAnimationFrame(TitleWindowStoryboardTypes[] sbTypes, int frameNum)
        {
            // Any difference in one slot counts as a change for the whole set. Going from
            // [Goal1Sb, Delete1Team1] to [Goal1Sb, Delete2Team1] finishes and restarts the Goal1
            // storyboard too, and it is then stepped from zero to the new frame.
            if (!IsSbTypesEquals(_currSbTypes, sbTypes))
            {
                // This must run before the arrays are replaced, because it reads the old types,
                // storyboards and frame number.
                OnSbTypeChanged();
                // создаем массивы с позициями действий, если их кол-во не равно предыдущьму. Если кол-во не равно, то предыдущего и не существует, это его перезаписывает создание
                if (_currSbTypes.Length != sbTypes.Length)
                {
                    // New arrays are made only when the count changes. With the same count, the
                    // slots are overwritten in place.
                    _currSbTypes = new TitleWindowStoryboardTypes[sbTypes.Length];
                    _currSB = new Storyboard[sbTypes.Length];
                }

                for (int i = 0; i < _currSbTypes.Length; i++)
                {
                    // By default a new storyboard replaces any animations already running on the
                    // properties it targets. The disappearance, delete-disappearance and non-stop
                    // cases switch to Compose, which adds their animations after the existing ones
                    // instead of cutting those off.
                    var handOff = HandoffBehavior.SnapshotAndReplace;
                    _currSbTypes[i] = sbTypes[i];
                    switch (sbTypes[i])
                    {
                        case TitleWindowStoryboardTypes.AppearanceSb:
                            _currSB[i] = appearanceSB;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceSb:
                            _currSB[i] = disappearanceSB;
                            break;
                        case TitleWindowStoryboardTypes.AddTimeAppearance:
                            _currSB[i] = addTimeAppearanceSB;
                            break;
                        case TitleWindowStoryboardTypes.AddTimeDisappearance:
                            _currSB[i] = addTimeDisappearanceSB;
                            break;
                        case TitleWindowStoryboardTypes.Goal1Sb:
                            _currSB[i] = goal1TeamSB;
                            break;
                        case TitleWindowStoryboardTypes.Goal2Sb:
                            _currSB[i] = goal2TeamSB;
                            break;
                        case TitleWindowStoryboardTypes.IdleSb:
                            _currSB[i] = idleSB;
                            break;
                        case TitleWindowStoryboardTypes.Delete1Team1:
                            _currSB[i] = delete1Team1SB;
                            break;
                        case TitleWindowStoryboardTypes.Delete1Team2:
                            _currSB[i] = delete1Team2SB;
                            break;
                        case TitleWindowStoryboardTypes.Delete2Team1:
                            _currSB[i] = delete2Team1SB;
                            break;
                        case TitleWindowStoryboardTypes.Delete2Team2:
                            _currSB[i] = delete2Team2SB;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceDelete1Team1:
                            _currSB[i] = disappearanceDelete1Team1SB;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceDelete1Team2:
                            _currSB[i] = disappearanceDelete1Team2SB;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceDelete2Team1:
                            _currSB[i] = disappearanceDelete2Team1SB;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.DisappearanceDelete2Team2:
                            _currSB[i] = disappearanceDelete2Team2SB;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.DeleteTeam1toTeam2:
                            _currSB[i] = deleteTeam1toTeam2SB;
                            break;
                        case TitleWindowStoryboardTypes.DeleteTeam2toTeam1:
                            _currSB[i] = deleteTeam2toTeam1SB;
                            break;
                        case TitleWindowStoryboardTypes.FullStrengthTeam1:
                            _currSB[i] = fullStrengthTeam1SB;
                            break;
                        case TitleWindowStoryboardTypes.FullStrengthTeam2:
                            _currSB[i] = fullStrengthTeam2SB;
                            break;
                        case TitleWindowStoryboardTypes.Team1EmptyNetAppearance:
                            _currSB[i] = Team1EmptyNetAppearanceSb;
                            break;
                        case TitleWindowStoryboardTypes.Team2EmptyNetAppearance:
                            _currSB[i] = Team2EmptyNetAppearanceSb;
                            break;
                        case TitleWindowStoryboardTypes.Team1EmptyNetDisappearance:
                            _currSB[i] = Team1EmptyNetDisappearanceSb;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.Team2EmptyNetDisappearance:
                            _currSB[i] = Team2EmptyNetDisappearanceSb;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.Team1DelayedPenaltyAppearance:
                            _currSB[i] = Team1DelayedPenaltyAppearanceSb;
                            break;
                        case TitleWindowStoryboardTypes.Team2DelayedPenaltyAppearance:
                            _currSB[i] = Team2DelayedPenaltyAppearanceSb;
                            break;
                        case TitleWindowStoryboardTypes.Team1DelayedPenaltyDisappearance:
                            _currSB[i] = Team1DelayedPenaltyDisappearanceSb;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.Team2DelayedPenaltyDisappearance:
                            _currSB[i] = Team2DelayedPenaltyDisappearanceSb;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.NonStopPlayAppearance:
                            _currSB[i] = NonStopPlayAppearanceSb;
                            handOff = HandoffBehavior.Compose;
                            break;
                        case TitleWindowStoryboardTypes.NonStopPlayDisappearance:
                            _currSB[i] = NonStopPlayDisappearanceSb;
                            handOff = HandoffBehavior.Compose;
                            break;
                        // The Stopped type leaves its slot empty, so nothing is begun or stepped
                        // for it.
                        case TitleWindowStoryboardTypes.Stopped:
                            _currSB[i] = null;
                            break;
                    }

                    // A storyboard missing from the XAML leaves a null slot, and that slot is
                    // skipped here and in the seek loops.
                    if (_currSB[i] != null)
                    {
                        // Passing true makes the storyboard controllable through mainCanvas, which
                        // the Pause, SeekAlignedToLastTick and Stop calls on the same object
                        // depend on. Pausing right after Begin stops the clock so that only the
                        // seeks move it.
                        _currSB[i].Begin(mainCanvas, handOff, true);
                        _currSB[i].Pause(mainCanvas);
                    }
                }
            }
            // Saved even when the set has not changed, so the next OnSbTypeChanged continues
            // stepping from here.
            _currSBFrame = frameNum;

            // вдруг данный СБ использую для разных действий и какой то уже был выполнен, то мы его снова выполним с кадра текущего
            for (int i = 0; i < _currSB.Length; i++)
            {
                // Seeking starts again from frame 0 on every call, not from the previous frame.
                // The cost grows with the frame number: stepping to frame 250 takes 251 seeks per
                // slot, even when the frame advanced by just one.
                for (int j = 0; j <= _currSBFrame; j++)
                    _currSB[i]?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(j * Constants.s_frameDuration), System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);
            }
        }

        /// <summary>
        /// Single-slot version of SetAnimationFrame for the last-player storyboards. Besides a type
        /// change, a frame number lower than the previous one also finishes and restarts the
        /// storyboard, so the same type moving from frame 50 to frame 10 starts again from zero.
        /// </summary>
        public void SetAnimationFrame4LP(TitleWindowStoryboardTypes4LP sbType, int frameNum)
        {
            if (_currSbType4LP != sbType || (frameNum < _currSBFrame4LP))
            {
                // если СБ-шка выполнялась, то окончательно ее выполним
                TimeSpan sbDuration = GetStoryboardDuration4LP(_currSbType4LP);
                // Uses the same rounding as OnSbTypeChanged. GetStoryboardDuration4LP returns zero
                // for LastPlayerIdle and LastPlayerNone, which gives numFrame 0, so finishing
                // those does at most one seek, to frame 0.
                int numFrame = (int)(sbDuration.TotalMilliseconds / Constants.s_frameDuration + 0.499);
                for (int j = _currSBFrame4LP; j <= numFrame; j++)
                    _currSB4LP?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(j * Constants.s_frameDuration), System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);

                // The new type is stored only after the old storyboard has been stopped, because
                // the finishing code above reads the old type.
                _currSB4LP?.Stop();
                _currSbType4LP = sbType;
                switch (_currSbType4LP)
                {
                    case TitleWindowStoryboardTypes4LP.LastPlayerScore:
                        _currSB4LP = lastScoreSB;
                        break;
                    case TitleWindowStoryboardTypes4LP.LastPlayerFouls:
                        _currSB4LP = lastFoulSB;
                        break;
                    case TitleWindowStoryboardTypes4LP.LastPlayerIdle:
                        _currSB4LP = lastIdleSB;
                        break;
                    case TitleWindowStoryboardTypes4LP.LastPlayerNone:
                        _currSB4LP = null;
                        break;
                }

                if (_currSB4LP != null)
                {
                    // Unlike the main slots, the last-player storyboards always begin with
                    // Compose, on top of whatever the main slots are animating.
                    _currSB4LP.Begin(mainCanvas, HandoffBehavior.Compose, true);
                    _currSB4LP.Pause(mainCanvas);
                }
            }
            // The frame is recorded before the seek loop, and the loop steps from 0 to this frame
            // on every call, as in SetAnimationFrame.
            _currSBFrame4LP = frameNum;
            // вдруг данный СБ использую для разных действий и какой то уже был выполнен, то мы его снова выполним с кадра текущего
            for (int j = 0; j <= _currSBFrame4LP; j++)
                _currSB4LP?.SeekAlignedToLastTick(mainCanvas, TimeSpan.FromMilliseconds(j * Constants.s_frameDuration), System.Windows.Media.Animation.TimeSeekOrigin.BeginTime);

        }

        /// <summary>
        /// True when either id differs from the stored pair. It is true for every real pair until
        /// SetLastPlayerParams first runs, because both ids start at -1.
        /// </summary>
        public bool IsAnotherLastPlayer(int teamId, int playerId)
        {
            return (teamId != _teamId4LP || playerId != _playerId4LP);
        }

        /// <summary>
        /// Records the ids that IsAnotherLastPlayer compares against, fills the three fixed number
        /// blocks, and then writes each dictionary entry to the control named by its prefix and
        /// key. None of these writes is marshalled to the dispatcher here, unlike the property
        /// setters.
        /// </summary>
        public void SetLastPlayerParams(int teamId, int playerId, int score, int fouls, int foulsTotal, Dictionary<string, string> playerParamsDict, Dictionary<string, string> teamParamsDict)
        {
            _teamId4LP = teamId;
            _playerId4LP = playerId;

            // The counts are written with int.ToString, so a score of 0 shows as "0" and is not
            // left blank.
            SetTextBlockText(s_lastPlayerScore, score.ToString());
            SetTextBlockText(s_lastPlayerFouls, fouls.ToString());
            SetTextBlockText(s_lastPlayerFoulsTotal, foulsTotal.ToString());
            if (playerParamsDict != null)
            {
                foreach (var key in playerParamsDict.Keys)
                {
                    string text = playerParamsDict[key];
                    // Each value is tried as text, as an image source and as an image brush under
                    // the same name. The image forms use GetFullPath of the value.
                    string ctrlName = string.Format("{0}_{1}", s_lastPlayerPrefix, key);

                    SetTextBlockText(ctrlName, text);
                    SetImage(ctrlName, _titlePlugin.GetFullPath(text));
                    SetImageBrush(ctrlName, _titlePlugin.GetFullPath(text));
                }
            }
            if (teamParamsDict != null)
            {
                foreach (var key in teamParamsDict.Keys)
                {
                    string text = teamParamsDict[key];
                    // The team entries are written after the player entries. A player key
                    // "Team_Logo" and a team key "Logo" both produce "LastPlayer_Team_Logo", and
                    // the team value is the one that remains.
                    string ctrlName = string.Format("{0}_{1}", s_lastPlayerTeamPrefix, key);

                    SetTextBlockText(ctrlName, text);
                    SetImage(ctrlName, _titlePlugin.GetFullPath(text));
                    SetImageBrush(ctrlName, _titlePlugin.GetFullPath(text));
                }
            }
        }
        
        /// <summary>
        /// Maps each storyboard type to the duration loaded for it. For families that share a
        /// duration, such as the four Delete types, every member returns the duration of its first
        /// storyboard.
        /// </summary>
        public TimeSpan GetStoryboardDuration(TitleWindowStoryboardTypes sbType)
        {
            switch (sbType)
            {
                // Stopped falls through to the appearance duration, so OnSbTypeChanged steps a
                // Stopped slot over that many frames, although the slot holds no storyboard and
                // the seeks do nothing.
                case TitleWindowStoryboardTypes.Stopped:
                case TitleWindowStoryboardTypes.AppearanceSb:
                    return _appearanceSbDuration;
                case TitleWindowStoryboardTypes.DisappearanceSb:
                    return _disappearanceSbDuration;
                case TitleWindowStoryboardTypes.IdleSb:
                    return _idleSbDuration;
                case TitleWindowStoryboardTypes.Goal1Sb:
                    return _goal1SbDuration;
                case TitleWindowStoryboardTypes.Goal2Sb:
                    return _goal2SbDuration;
                case TitleWindowStoryboardTypes.Delete1Team1:
                case TitleWindowStoryboardTypes.Delete1Team2:
                case TitleWindowStoryboardTypes.Delete2Team1:
                case TitleWindowStoryboardTypes.Delete2Team2:
                    return _teamDeleteSbDuration;
                case TitleWindowStoryboardTypes.DisappearanceDelete1Team1:
                case TitleWindowStoryboardTypes.DisappearanceDelete1Team2:
                case TitleWindowStoryboardTypes.DisappearanceDelete2Team1:
                case TitleWindowStoryboardTypes.DisappearanceDelete2Team2:
                    return _disappearanceDeleteTeamSbDuration;
                case TitleWindowStoryboardTypes.DeleteTeam1toTeam2:
                case TitleWindowStoryboardTypes.DeleteTeam2toTeam1:
                    return _deleteTeamToTeamSbDuration;
                case TitleWindowStoryboardTypes.FullStrengthTeam1:
                case TitleWindowStoryboardTypes.FullStrengthTeam2:
                    return _fullStrengthSbDuration;
                case TitleWindowStoryboardTypes.AddTimeAppearance:
                    return _addTimeAppearanceSbDuration;
                case TitleWindowStoryboardTypes.AddTimeDisappearance:
                    return _addTimeDisappearanceSbDuration;
                case TitleWindowStoryboardTypes.Team1EmptyNetAppearance:
                case TitleWindowStoryboardTypes.Team2EmptyNetAppearance:
                    return _teamEmptyNetAppearanceDuration;
                case TitleWindowStoryboardTypes.Team1EmptyNetDisappearance:
                case TitleWindowStoryboardTypes.Team2EmptyNetDisappearance:
                    return _teamEmptyNetDisappearanceDuration;
                case TitleWindowStoryboardTypes.Team1DelayedPenaltyAppearance:
                case TitleWindowStoryboardTypes.Team2DelayedPenaltyAppearance:
                    return _teamDelayedPenaltyAppearanceDuration;
                case TitleWindowStoryboardTypes.Team1DelayedPenaltyDisappearance:
                case TitleWindowStoryboardTypes.Team2DelayedPenaltyDisappearance:
                    return _teamDelayedPenaltyDisappearanceDuration;
                case TitleWindowStoryboardTypes.NonStopPlayAppearance:
                    return _nonStopPlayAppearanceSbDuration;
                case TitleWindowStoryboardTypes.NonStopPlayDisappearance:
                    return _nonStopPlayDisappearanceDuration;
            }
            // Types that no case lists get a zero duration, which gives a frame count of 0.
            return new TimeSpan();
        }

        /// <summary>
        /// Only the score and fouls storyboards have durations here. Idle and None return zero, so
        /// they are finished in at most one step.
        /// </summary>
        public TimeSpan GetStoryboardDuration4LP(TitleWindowStoryboardTypes4LP sbType)
        {
            switch (sbType)
            {
                case TitleWindowStoryboardTypes4LP.LastPlayerScore:
                    return _lastScoreSbDuration;
                case TitleWindowStoryboardTypes4LP.LastPlayerFouls:
                    return _lastFoulSbDuration;
            }
            return new TimeSpan();
        }
        
        /// <summary>
        /// Loads the XAML file on its own, separately from LoadCtrlsInternal, and records for each
        /// expected element or storyboard whether it is present. The overall state is derived from
        /// that list. The state starts as Error and is returned as Error when the root element is
        /// not a UserControl.
        /// </summary>
        protected override void CheckXamlInternal(string fileName, List<AbsentElementDesc> absentElements, out PluginState state)
        {
            state = PluginState.Error;

            // Clearing first makes the list describe only this file, not the results of an earlier
            // check.
            absentElements.Clear();

            using (var stream = new StreamReader(fileName))
            {
                ParserContext parserContext = new ParserContext();
                // The base URI is the file's folder with a trailing backslash, so relative
                // references in the XAML, such as image sources, resolve against that folder and
                // not the process working directory.
                parserContext.BaseUri = new Uri(Path.GetDirectoryName(fileName) + @"\");
                // The stream is disposed when the using block ends, and a root element that is not
                // a UserControl gives null from the as-cast.
                UserControl ctrl = XamlReader.Load(stream.BaseStream, parserContext) as UserControl;
                if (ctrl == null)
                {
                    state = PluginState.Error;
                    return;
                }

                // Each entry pairs a XAML snippet naming the element with a flag telling whether
                // an element of that name and type was found. MaxAddTime and the Team_N_Delete_M_
                // prefixed controls are not listed here.
                absentElements.Add(new AbsentElementDesc(string.Format("<Canvas x:Name='{0}' />", s_mainCanvas), ctrl.FindName(s_mainCanvas) as Canvas != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_team1Score), ctrl.FindName(s_team1Score) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_team2Score), ctrl.FindName(s_team2Score) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_addTime), ctrl.FindName(s_addTime) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_periodNum), ctrl.FindName(s_periodNum) as TextBlock != null));
                // Either timer name counts as present, matching the fallback in LoadCtrlsInternal.
                // Only s_timer1 appears in the snippet text, because the format string uses only
                // the first argument.
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_timer1, s_timer2), ctrl.FindName(s_timer1) as TextBlock != null || ctrl.FindName(s_timer2) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_timerMM), ctrl.FindName(s_timerMM) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_timerSS), ctrl.FindName(s_timerSS) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_localTime), ctrl.FindName(s_localTime) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_NonStopTimer), ctrl.FindName(s_NonStopTimer) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_team1Delete1Time), ctrl.FindName(s_team1Delete1Time) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_team1Delete2Time), ctrl.FindName(s_team1Delete2Time) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_team2Delete1Time), ctrl.FindName(s_team2Delete1Time) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_team2Delete2Time), ctrl.FindName(s_team2Delete2Time) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_team1PenDesc), ctrl.FindName(s_team1PenDesc) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_team2PenDesc), ctrl.FindName(s_team2PenDesc) as TextBlock != null));

                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_lastPlayerScore), ctrl.FindName(s_lastPlayerScore) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_lastPlayerFouls), ctrl.FindName(s_lastPlayerFouls) as TextBlock != null));
                absentElements.Add(new AbsentElementDesc(string.Format("<TextBlock x:Name='{0}' />", s_lastPlayerFoulsTotal), ctrl.FindName(s_lastPlayerFoulsTotal) as TextBlock != null));

                // Appearance, disappearance and idle are checked with true, the other storyboards
                // with false. LoadCtrlsInternal likewise loads these three with
                // LoadStoryboardInternal and the others with TryLoadStoryboardInternal.
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_appearanceStoryboard, absentElements, true);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_disappearanceStoryboard, absentElements, true);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_idleStoryboard, absentElements, true);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_delete1Team1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_delete1Team2Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_delete2Team1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_delete2Team2Storyboard, absentElements, false);
                
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_disappearanceDelete1Team1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_disappearanceDelete1Team2Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_disappearanceDelete2Team1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_disappearanceDelete2Team2Storyboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_deleteTeam1toTeam2Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_deleteTeam2toTeam1Storyboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_fullStrengthTeam1Storyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_fullStrengthTeam2Storyboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_team1EmptyNetAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_team2EmptyNetAppearanceStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_team1EmptyNetDisappearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_team2EmptyNetDisappearanceStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_team1DelayedPenaltyAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_team2DelayedPenaltyAppearanceStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_team1DelayedPenaltyDisappearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_team2DelayedPenaltyDisappearanceStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_addTimeAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_addTimeDisappearanceStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_goal1TeamStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_goal2TeamStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_lastScoreStroyboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_lastFoulStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_lastIdleStoryboard, absentElements, false);

                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_NonStopPlayAppearanceStoryboard, absentElements, false);
                TitleWindowHelper.CheckStoryboardInternal(ctrl, s_NonStopPlayDisappearanceStoryboard, absentElements, false);

                // The final state comes from the whole list, so it replaces the Error set at the
                // start.
                TitleWindowHelper.GetPluginState(absentElements, out state);
            }
        }

        /// <summary>
        /// Заполним имена элементов, которые не будем менять плагином через твики
        /// </summary>
        protected override void FillRestrictedNames()
        {
            // The prefix scans skip these names. Clearing first keeps the set from growing when it
            // is filled more than once. The last-player fixed names are not in the set.
            _restrictedNames.Clear();
            _restrictedNames.Add(s_team1Score);
            _restrictedNames.Add(s_team2Score);
            _restrictedNames.Add(s_periodNum);
            _restrictedNames.Add(s_addTime);
            _restrictedNames.Add(s_timer1);
            _restrictedNames.Add(s_timer2);
            _restrictedNames.Add(s_timerMM);
            _restrictedNames.Add(s_timerSS);
            _restrictedNames.Add(s_localTime);
            _restrictedNames.Add(s_NonStopTimer);
            _restrictedNames.Add(s_team1Delete1Time);
            _restrictedNames.Add(s_team1Delete2Time);
            _restrictedNames.Add(s_team2Delete1Time);
            _restrictedNames.Add(s_team2Delete2Time);
            _restrictedNames.Add(s_team1PenDesc);
            _restrictedNames.Add(s_team2PenDesc);
        }

        /// <summary>
        /// Resolves every element and storyboard from the loaded control and rebuilds the period
        /// and penalty control lists. The penalty cache is reset to -1, so the next
        /// UpdatePlayerPenaltyInfo calls repopulate the controls.
        /// </summary>
        protected override void LoadCtrlsInternal(UserControl ctrl)
        {
            // A null control is rejected with an exception here instead of leaving every reference
            // null.
            if (ctrl == null)
                throw new NotSupportedException();

            _periodNames.Clear();
            // The period scan walks mainCanvas rather than ctrl, so the names found depend on
            // mainCanvas already pointing into this control's tree.
            EnumAllPeriodsTextBlocks(mainCanvas);

            team1Goals = ctrl.FindName(s_team1Score) as TextBlock;
            team2Goals = ctrl.FindName(s_team2Score) as TextBlock;

            additionTime = ctrl.FindName(s_addTime) as TextBlock;
            maxAdditionTime = ctrl.FindName(s_maxAddTime) as TextBlock;
            periodNum = ctrl.FindName(s_periodNum) as TextBlock;

            // TimerBlock wins when both names exist, and Timer is used only when TimerBlock is
            // missing.
            timerBlock = ctrl.FindName(s_timer1) as TextBlock;
            if (timerBlock == null)
                timerBlock = ctrl.FindName(s_timer2) as TextBlock;

            timerMM = ctrl.FindName(s_timerMM) as TextBlock;
            timerSS = ctrl.FindName(s_timerSS) as TextBlock;

            localTime = ctrl.FindName(s_localTime) as TextBlock;

            nonStopTimer = ctrl.FindName(s_NonStopTimer) as TextBlock;

            // поиск моментов удаления, для каждой команды может быть по 2-е удаления, а ктриер может быть по 3-м
            // мы не будем искать всех, ищем тех, кто в {0}_Delete_{0}_($name) удовлевтаряет шаблону - Team_{1,2}_Delete_{1,2}_
            // Сначала Team_1_Delete_1_
            TimeSpan tmpTimeSpan;
            // Covers team indices 0 and 1 and penalty slots 0 and 1, four lists in all. These
            // bounds match the 2x2 arrays in this class and in TitleWindowChangingParam.
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                {
                    // For i = 1 and j = 0 the prefix is "Team_2_Delete_1_", because the format
                    // receives the 1-based numbers.
                    string team = string.Format(s_teamDeletePrefix, i + 1, j + 1);
                    InitPenaltyPlayerCtrlNames(i, j);
                    EnumAllTextBlocksWithPrefix(mainCanvas, team, PenaltyPlayerCtrlNames(i, j));
                    // -1 serves as the "no player applied" marker. Leaving the default 0 would
                    // make a later call for player number 0 return early without filling the
                    // freshly collected controls.
                    _changingParams.SetPenaltyId(i, j, -1);
                }

            team1Delete1 = ctrl.FindName(s_team1Delete1Time) as TextBlock;
            team1Delete2 = ctrl.FindName(s_team1Delete2Time) as TextBlock;
            team2Delete1 = ctrl.FindName(s_team2Delete1Time) as TextBlock;
            team2Delete2 = ctrl.FindName(s_team2Delete2Time) as TextBlock;

            team1PenDesc = ctrl.FindName(s_team1PenDesc) as TextBlock;
            team2PenDesc = ctrl.FindName(s_team2PenDesc) as TextBlock;

            // Appearance, disappearance and idle use the non-Try loader. The other storyboards use
            // the Try variant and their fields may stay null, which SetAnimationFrame treats as an
            // empty slot.
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_appearanceStoryboard, out appearanceSB, out _appearanceSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_disappearanceStoryboard, out disappearanceSB, out _disappearanceSbDuration);
            TitleWindowHelper.LoadStoryboardInternal(ctrl, s_idleStoryboard, out idleSB, out _idleSbDuration);

            // Goal storyboards keep separate durations, unlike the paired families below.
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_goal1TeamStoryboard, out goal1TeamSB, out _goal1SbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_goal2TeamStoryboard, out goal2TeamSB, out _goal2SbDuration);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_addTimeAppearanceStoryboard, out addTimeAppearanceSB, out _addTimeAppearanceSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_addTimeDisappearanceStoryboard, out addTimeDisappearanceSB, out _addTimeDisappearanceSbDuration);

            // Only the Delete1Team1 duration is kept. The other three delete storyboards write
            // into tmpTimeSpan, so GetStoryboardDuration returns this one value for all four
            // delete types.
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_delete1Team1Storyboard, out delete1Team1SB, out _teamDeleteSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_delete1Team2Storyboard, out delete1Team2SB, out tmpTimeSpan);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_delete2Team1Storyboard, out delete2Team1SB, out tmpTimeSpan);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_delete2Team2Storyboard, out delete2Team2SB, out tmpTimeSpan);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_disappearanceDelete1Team1Storyboard, out disappearanceDelete1Team1SB, out _disappearanceDeleteTeamSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_disappearanceDelete1Team2Storyboard, out disappearanceDelete1Team2SB, out tmpTimeSpan);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_disappearanceDelete2Team1Storyboard, out disappearanceDelete2Team1SB, out tmpTimeSpan);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_disappearanceDelete2Team2Storyboard, out disappearanceDelete2Team2SB, out tmpTimeSpan);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_deleteTeam1toTeam2Storyboard, out deleteTeam1toTeam2SB, out _deleteTeamToTeamSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_deleteTeam2toTeam1Storyboard, out deleteTeam2toTeam1SB, out tmpTimeSpan);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_fullStrengthTeam1Storyboard, out fullStrengthTeam1SB, out _fullStrengthSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_fullStrengthTeam2Storyboard, out fullStrengthTeam2SB, out tmpTimeSpan);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team1EmptyNetAppearanceStoryboard, out Team1EmptyNetAppearanceSb, out _teamEmptyNetAppearanceDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team2EmptyNetAppearanceStoryboard, out Team2EmptyNetAppearanceSb, out tmpTimeSpan);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team1EmptyNetDisappearanceStoryboard, out Team1EmptyNetDisappearanceSb, out _teamEmptyNetDisappearanceDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team2EmptyNetDisappearanceStoryboard, out Team2EmptyNetDisappearanceSb, out tmpTimeSpan);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team1DelayedPenaltyAppearanceStoryboard, out Team1DelayedPenaltyAppearanceSb, out _teamDelayedPenaltyAppearanceDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team2DelayedPenaltyAppearanceStoryboard, out Team2DelayedPenaltyAppearanceSb, out tmpTimeSpan);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team1DelayedPenaltyDisappearanceStoryboard, out Team1DelayedPenaltyDisappearanceSb, out _teamDelayedPenaltyDisappearanceDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_team2DelayedPenaltyDisappearanceStoryboard, out Team2DelayedPenaltyDisappearanceSb, out tmpTimeSpan);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_lastScoreStroyboard, out lastScoreSB, out _lastScoreSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_lastFoulStoryboard, out lastFoulSB, out _lastFoulSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_lastIdleStoryboard, out lastIdleSB, out _lastIdleSbDuration);

            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_NonStopPlayAppearanceStoryboard, out NonStopPlayAppearanceSb, out _nonStopPlayAppearanceSbDuration);
            TitleWindowHelper.TryLoadStoryboardInternal(ctrl, s_NonStopPlayDisappearanceStoryboard, out NonStopPlayDisappearanceSb, out _nonStopPlayDisappearanceDuration);
        }
        
        /// <summary>
        /// Drops the element and storyboard references so the property setters and animation
        /// methods do nothing until the next LoadCtrlsInternal call.
        /// </summary>
        protected override void ResetCtrlsInternal()
        {
            team1Goals = null;
            team2Goals = null;

            periodNum = null;
            timerBlock = null;
            timerMM = null;
            timerSS = null;

            additionTime = null;
            maxAdditionTime = null;

            localTime = null;

            nonStopTimer = null;

            appearanceSB = null;
            disappearanceSB = null;
            goal1TeamSB = null;
            goal2TeamSB = null;
            idleSB = null;

            delete1Team1SB = null;
            delete1Team2SB = null;
            delete2Team1SB = null;
            delete2Team2SB = null;

            disappearanceDelete1Team1SB = null;
            disappearanceDelete1Team2SB = null;
            disappearanceDelete2Team1SB = null;
            disappearanceDelete2Team2SB = null;

            deleteTeam1toTeam2SB = null;
            deleteTeam2toTeam1SB = null;

            fullStrengthTeam1SB = null;
            fullStrengthTeam2SB = null;
            addTimeAppearanceSB = null;
            addTimeDisappearanceSB = null;

            Team1EmptyNetAppearanceSb = null;
            Team2EmptyNetAppearanceSb = null;
            Team1EmptyNetDisappearanceSb = null;
            Team2EmptyNetDisappearanceSb = null;

            Team1DelayedPenaltyAppearanceSb = null;
            Team2DelayedPenaltyAppearanceSb = null;
            Team1DelayedPenaltyDisappearanceSb = null;
            Team2DelayedPenaltyDisappearanceSb = null;

            lastScoreSB = null;
            lastFoulSB = null;
            lastIdleSB = null;
        }

        /// <summary>
        /// Cache of the values last applied to the window: the two scores with their previous
        /// values, two per-team counters, and the penalty player numbers per team and slot.
        /// </summary>
        public class TitleWindowChangingParam
        {
            int m_team1GoalChangedShot;
            string m_team1Goals;
            int m_team2GoalChangedShot;
            string m_team2Goals;
            /// <summary>
            /// The previous scores start at "0" while the current scores start as null. After the
            /// first set of "1", the previous value becomes null; after a second set of "2", it
            /// becomes "1".
            /// </summary>
            string m_prevTeam1Goals = "0";
            string m_prevTeam2Goals = "0";

            /// <summary>
            /// Indexed by zero-based team and penalty slot. Cells hold 0 until LoadCtrlsInternal
            /// sets all four to -1.
            /// </summary>
            int [,] m_penaltyId = new int [2,2];
            
            public int Team1GoalChangedShot
            {
                set
                {
                    m_team1GoalChangedShot = value;
                }
                get
                {
                    return m_team1GoalChangedShot;
                }
            }
            public string Team1Goals
            {
                set
                {
                    // Every assignment shifts the current value into the previous one, even when
                    // the value is unchanged. Callers in this class only assign a score that
                    // differs from the cached one.
                    m_prevTeam1Goals = m_team1Goals;
                    m_team1Goals = value;
                }
                get
                {
                    return m_team1Goals;
                }
            }
            public int Team2GoalChangedShot
            {
                set
                {
                    m_team2GoalChangedShot = value;
                }
                get
                {
                    return m_team2GoalChangedShot;
                }
            }
            public string Team2Goals
            {
                set
                {
                    m_prevTeam2Goals = m_team2Goals;
                    m_team2Goals = value;
                }
                get
                {
                    return m_team2Goals;
                }
            }
            public string PrevTeam1Goals => m_prevTeam1Goals;
            public string PrevTeam2Goals => m_prevTeam2Goals;


            /// <summary>
            /// Both indices must be 0 or 1, otherwise the array access throws
            /// IndexOutOfRangeException.
            /// </summary>
            public int GetPenaltyId(int teamIndex, int penaltyIndex)
            {
                return m_penaltyId[teamIndex, penaltyIndex];
            }

            public void SetPenaltyId(int teamIndex, int penaltyIndex, int value)
            {
                m_penaltyId[teamIndex, penaltyIndex] = value;
            }
        }
    }
}
