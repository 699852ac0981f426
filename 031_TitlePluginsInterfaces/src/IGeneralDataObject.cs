/*
 * Contract for a data object that fills a name-to-value dictionary, detaches from its users,
 * resets and reports changes.
 */
using System.Collections.Generic;

namespace TitlePluginsInterfaces
{
    public interface IGeneralDataObject
    {
        void GetData(Dictionary<string, string> data);

        void RemoveFromAllUsers();

        void ResetState();

        event OnDataChangedHandler onDataChanged;
    }
}
