/*
 * Holds the validation rules for phone numbers and serial baud rates.
 */
using DRANEZA.Common.Models;

namespace DRANEZA.Common.Helpers
{
    public class ValidationHelper
    {
        /// <summary>
        /// Digits only, 3 to 14 of them; "+123456" fails because of the plus sign.
        /// </summary>
        public static readonly string PhoneNumberPattern = "^[0-9]{3,14}$";

        public static readonly int[] ComPortBaudRates = { 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600 };

        public static bool ValidateBaudRate(int rate)
        {
            foreach (int item in ComPortBaudRates)
            {
                if (rate == item)
                    return true;
            }
            return false;
        }
    }
}
