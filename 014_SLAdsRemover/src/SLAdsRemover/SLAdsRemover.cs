/*
 * Enumerations for process state, server state and preview source, plus a pair of unique and user
 * names; ProcessStateEnum uses the same numbers as enumSLAdsRemoverState.
 */
namespace SLAdsRemover
{
    public enum ProcessStateEnum : int
    {
        None = 0,
        Bypass,
        Live,
        Task,
		Error
    };

    public enum ServerStateEnum : int
    {
        OK = 0,
        Error,
    };

    public enum PreviewSourceEnum : int
    {
        Logo = 0,
        Input = 1,
        Output = 2
    };

    public struct NamePair
    {
        public string Unique;
        public string User;
    };
}
