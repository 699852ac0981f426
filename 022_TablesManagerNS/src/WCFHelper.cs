/*
 * Shuts down a WCF channel or factory based on its state: Close when it is still live or closing,
 * Abort when it is closed, faulted or in any other state, because Close on a faulted object
 * throws. Null is ignored.
 */
using System.ServiceModel;

namespace TablesManagerNS
{
    internal static class WCFHelper
    {
        public static void CloseCommunicationObject(ICommunicationObject obj)
        {
            if (obj == null)
            {
                return;
            }

            switch (obj.State)
            {
                case CommunicationState.Created:
                case CommunicationState.Opening:
                case CommunicationState.Opened:
                case CommunicationState.Closing:
                    obj.Close();
                    break;
                case CommunicationState.Closed:
                case CommunicationState.Faulted:
                default:
                    obj.Abort();
                    break;
            }
        }
    }
}
