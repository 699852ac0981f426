/*
 * Contract for receiving the title data object to work with.
 */
namespace TitlePluginsInterfaces
{
    public interface ITitleDataObjectUser
    {
        void SetDataObject(ITitleDataObject obj);
    }
}
