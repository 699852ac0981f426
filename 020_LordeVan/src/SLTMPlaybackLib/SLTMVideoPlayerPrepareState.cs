/*
 * Lists the preparation states of a video player as integer codes, from none through a transition
 * state.
 */
namespace SLTMPlaybackLib
{
    public enum SLTMVideoPlayerPrepareState
    {
        SLTMVideoPlayerNone = 0,
        SLTMVideoPlayerStandby = 1,
        SLTMVideoPlayerPreparingVideo = 2,
        SLTMVideoPlayerPreparedVideo = 3,
        SLTMVideoPlayerWasError = 4,
        SLTMVideoPlayerInTransition = 5
    };
}
