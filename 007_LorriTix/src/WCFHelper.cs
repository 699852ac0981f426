/*
 * Shuts down a WCF communication object: Close for the live states, Abort for the rest, and
 * nothing for null.
 */
using System.ServiceModel;

namespace LorriTix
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

                // Faulted and Closed land here, because calling Close on a faulted object throws,
                // while Abort does not.
                default:
                    obj.Abort();
                    break;
            }
        }
    }
}
