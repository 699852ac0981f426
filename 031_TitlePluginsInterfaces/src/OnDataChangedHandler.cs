/*
 * Delegate for data-change notifications; the changed data object is passed as an untyped object.
 */
namespace TitlePluginsInterfaces
{
    public delegate void OnDataChangedHandler(object dataObj);
}
