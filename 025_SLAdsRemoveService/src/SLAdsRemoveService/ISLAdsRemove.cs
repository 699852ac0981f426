/*
 * WCF service contract through which clients list devices and signals, browse paths, read
 * settings, and get or set each player's configuration, state, error text and preview frames, with
 * the player chosen by a string ID.
 */
namespace SLAdsRemoveService
{
    using System.ServiceModel;

    [ServiceContract]
    public interface ISLAdsRemove
    {
        [OperationContract]
        string GetDevices(int lcid);
        [OperationContract]
        string GetSignals(int lcid);
        [OperationContract]
        string GetSettings();
        [OperationContract]
        string Browse(string path, string filter);

        [OperationContract]
        bool SetConfig(string szPlayerID, string szConfig);
        [OperationContract]
        string GetConfig(string szPlayerID);

        [OperationContract]
        string GetState();
        [OperationContract]
        string GetError(string szPlayerID);
        [OperationContract]
        byte[] GetPreview(string szPlayerID, int nSourceType, ref uint nFrameIndex);
        [OperationContract]
        bool SetState(string szPlayerID, enumSLAdsRemoverState nState);

    }

    /// <summary>
    /// Values match eSLAdsRemoverState one for one (0 to 4), so a cast between the two enums keeps
    /// each state.
    /// </summary>
    public enum enumSLAdsRemoverState
    {
        None = 0,
        Bypass = 1,
        Live = 2,
        Task = 3,
        Error = 4
    }

}
