/*
 * Declares a contract with one method that takes a COM port string and returns a bool.
 */
namespace ZalviRa.Interfaces
{
    interface IMultiDataValidator
    {
        bool ValidateComPort(string comPort);
    }
}
