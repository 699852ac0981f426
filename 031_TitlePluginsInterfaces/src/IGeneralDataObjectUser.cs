/*
 * Contract for a consumer that holds general data objects, added and removed one at a time or all
 * at once.
 */
namespace TitlePluginsInterfaces
{
    public interface IGeneralDataObjectUser
    {
        void AddDataObject(IGeneralDataObject dataObj);

        void RemoveDataObject(IGeneralDataObject dataObj);

        void RemoveAllDataObjects();
    }
}
