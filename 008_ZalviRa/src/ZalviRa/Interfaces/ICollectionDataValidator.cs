/*
 * Declares a contract with a single parameterless method, ValidateAll, that returns nothing.
 */
namespace ZalviRa.Interfaces
{
    interface ICollectionDataValidator
    {
        void ValidateAll();
    }
}
