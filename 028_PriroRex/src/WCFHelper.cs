/*
 * Shuts down a WCF communication object according to its current state, ignoring null.
 */
using System.ServiceModel;

namespace PriroRex
{
    static class WCFHelper
    {
        public static void CloseCommunicationObject(ICommunicationObject obj)
        {
            if (obj == null)
                return;

            CommunicationState state = obj.State;

            // Close is used while the object can still shut down gracefully; a Faulted object
            // would throw from Close, so it, Closed and any other state get Abort.
            switch (state)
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
