using SLMessageQueue2Lib;
using System;
using System.Runtime.InteropServices;

namespace DRANEZA.Common.Security
{
    public class SecurityHelper
    {
        public static readonly uint SLTelephoneSoftwareId = 12321;
        public static readonly uint SLTelephoneSoftwareId2 = 22102;

        /// <summary>
        /// Asks the licence component (the message-queue connection) to accept either software id. The
        /// second id is checked only when the first yields zero. Any exception, including during
        /// creation, returns false.
        /// </summary>
        public static bool CheckSoftwareID()
        {
            try
            {
                // The connection coclass (CLSID F392FA1B-1348-4AAD-8A0E-F1B0FFE6A893), created by its name.
                ISLRemoteSecurity remoteSecurity = new SLMSConnection() as ISLRemoteSecurity;

                if (remoteSecurity == null)
                    return false;

                int validation;

                remoteSecurity.CheckSoftwareId("LOCALHOST", SLTelephoneSoftwareId, out validation);

                if (validation == 0)
                    remoteSecurity.CheckSoftwareId("LOCALHOST", SLTelephoneSoftwareId2, out validation);

                return validation != 0;
            }
            catch
            {
            }

            return false;
        }
    }
}
