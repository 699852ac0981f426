namespace LordeVan
{
    /// <summary>
    /// Index of a title's instance: each layer runs its title project on the preview and on the
    /// broadcast board.
    /// </summary>
    public enum ViewMode
    {
        Preview = 0,
        Broadcast = 1
    }

    /// <summary>
    /// The video boards the titler plays on; the value indexes TitlerProjectComponent._devices.
    /// </summary>
    public enum VideoDeviceType
    {
        FD300 = 0,
        FDExt = 1,
        VideoProcessor = 2
    }

    /// <summary>
    /// How a page group window lists its pages.
    /// </summary>
    public enum ListViewMode
    {
        GraphicsMode = 0,
        ExcelMode = 1
    }
}

namespace LordeVan.Playlists
{
    /// <summary>
    /// State of a playlist item; the value is the index of its image in the playlist window.
    /// </summary>
    enum PlayStatus
    {
        stop = 0,
        select = 1,
        play = 2
    }
}

namespace LordeVan.Timers
{
    public enum RunTimeState
    {
        Stop,
        Play
    }

    public enum TimerType
    {
        Master,
        Slave
    }
}
