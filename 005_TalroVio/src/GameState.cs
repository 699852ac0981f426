using System.Collections.Generic;
using TitlePluginsInterfaces.Helpers;
using SOLVOVEXWindow;

namespace TalroVio
{
    public enum enumGameState
    {
        Normal,
        Team1SetPoint,
        Team2SetPoint,
        Team1MatchPoint,
        Team2MatchPoint,
        Team1Timeout,
        Team2Timeout,
        TechnicalTimeout,
        ChallengeSystem
    };

    internal class GameState
    {
        /// <summary>
        /// Exactly one team serves at a time; the setters keep the two flags opposite. Team 1
        /// serves initially.
        /// </summary>
        bool _bTeam1Feeding = true;
        bool _bTeam2Feeding = false;
        bool _bUseFeeding = false;

        public enumGameState State { get; set; }
        public string Team1Score { get; set; }
        public string Team2Score { get; set; }
        public string Team1ScoreInGames { get; set; }
        public string Team2ScoreInGames { get; set; }
        public bool IsTeam1Feeding { get { return _bTeam1Feeding; } set { _bTeam1Feeding = value; _bTeam2Feeding = !value; } }
        public bool IsTeam2Feeding { get { return _bTeam2Feeding; } set { _bTeam2Feeding = value; _bTeam1Feeding = !value; } }
        public bool UseFeeding { get { return _bUseFeeding; } set { _bUseFeeding = value; } }

        /// <summary>
        /// Clears scores to empty strings and gives the serve back to team 1; UseFeeding is left
        /// unchanged.
        /// </summary>
        public void Reset() {
            State = enumGameState.Normal;
            Team1Score = string.Empty;
            Team2Score = string.Empty;
            Team1ScoreInGames = string.Empty;
            Team2ScoreInGames = string.Empty;
            IsTeam1Feeding = true;
        }

        /// <summary>
        /// Cleared by a change of state that passes bCanChangeStateAfter = false (the stop); the
        /// plugin sets it again when data updating starts.
        /// </summary>
        public bool CanChangeState { get; set; }

        /// <summary>
        /// Queues the overlay storyboards of a change of state on the overlay queue of the plugin;
        /// nextLock is the plugin's lock of the animation threads, which take from that queue.
        /// </summary>
        public void SetState(enumGameState state, bool bCanChangeStateAfter, Queue<QueuedStoryboard<TitleWindowStoryboardTypes>> overlays, object nextLock)
        {
            // Once a call passes bCanChangeStateAfter = false, as StopInternal does, later
            // calls are ignored until StartDataUpdating sets the flag again.
            if (!CanChangeState)
                return;

            // Asking for the current state again queues nothing, so an overlay is not
            // replayed.
            if (state == State)
                return;

            // The order matters. First stale queue entries are cleared, then the old overlay's
            // disappearance is queued, then the new overlay's appearance.
            ResetTransition(overlays, nextLock);
            TransiteFromPrevState(overlays);
            TransitTo(state, overlays);
            CanChangeState = bCanChangeStateAfter;
        }

        private void ResetTransition(Queue<QueuedStoryboard<TitleWindowStoryboardTypes>> overlays, object nextLock)
        {
            // Removing the waiting end storyboard for last transition
            if (overlays.Count > 0)
            {
                lock (nextLock)
                {
                    QueuedStoryboard<SOLVOVEXWindow.TitleWindowStoryboardTypes> storyboard = overlays.Dequeue();
                    overlays.Clear();

                    // Only a pending disappearance storyboard is kept in the queue
                    if (storyboard != null)
                    {
                        switch (storyboard.SbType)
                        {
                            case TitleWindowStoryboardTypes.Team1SetPointDisappearance:
                            case TitleWindowStoryboardTypes.Team2SetPointDisappearance:
                            case TitleWindowStoryboardTypes.Team1MatchPointDisappearance:
                            case TitleWindowStoryboardTypes.Team2MatchPointDisappearance:
                            case TitleWindowStoryboardTypes.Team1TimeoutDisappearance:
                            case TitleWindowStoryboardTypes.Team2TimeoutDisappearance:
                            case TitleWindowStoryboardTypes.TechnicalTimeoutDisappearance:
                            case TitleWindowStoryboardTypes.ChallengeSystemDisappearance:
                                overlays.Enqueue(storyboard);
                                break;
                            default:
                                return;
                        }
                    }
                }
            }
        }

        private void TransitTo(enumGameState newState, Queue<QueuedStoryboard<TitleWindowStoryboardTypes>> overlays)
        {
            QueuedStoryboard<TitleWindowStoryboardTypes> st = null;

            switch (newState)
            {
                case enumGameState.Team1SetPoint:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team1SetPoint,
                            null);
                    break;
                case enumGameState.Team2SetPoint:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team2SetPoint,
                            null);
                    break;
                case enumGameState.Team1MatchPoint:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team1MatchPoint,
                            null);
                    break;
                case enumGameState.Team2MatchPoint:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team2MatchPoint,
                            null);
                    break;
                case enumGameState.Team1Timeout:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team1Timeout,
                            null);
                    break;
                case enumGameState.Team2Timeout:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team2Timeout,
                            null);
                    break;
                case enumGameState.TechnicalTimeout:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.TechnicalTimeout,
                            null);
                    break;
                case enumGameState.ChallengeSystem:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.ChallengeSystem,
                            null);
                    break;
            }

            if (st != null)
                overlays.Enqueue(st);

            State = newState;
        }

        private void TransiteFromPrevState(Queue<QueuedStoryboard<TitleWindowStoryboardTypes>> overlays)
        {
            QueuedStoryboard<TitleWindowStoryboardTypes> st = null;

            switch (State)
            {
                case enumGameState.Team1SetPoint:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team1SetPointDisappearance,
                            null);
                    break;
                case enumGameState.Team2SetPoint:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team2SetPointDisappearance,
                            null);
                    break;
                case enumGameState.Team1MatchPoint:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team1MatchPointDisappearance,
                            null);
                    break;
                case enumGameState.Team2MatchPoint:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team2MatchPointDisappearance,
                            null);
                    break;
                case enumGameState.Team1Timeout:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team1TimeoutDisappearance,
                            null);
                    break;
                case enumGameState.Team2Timeout:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.Team2TimeoutDisappearance,
                            null);
                    break;
                case enumGameState.TechnicalTimeout:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.TechnicalTimeoutDisappearance,
                            null);
                    break;
                case enumGameState.ChallengeSystem:
                    st = new QueuedStoryboard
                       <TitleWindowStoryboardTypes>(
                            TitleWindowStoryboardTypes.ChallengeSystemDisappearance,
                            null);
                    break;
                default:
                    return;
            }

            if (st != null)
                overlays.Enqueue(st);
        }
    }
}
