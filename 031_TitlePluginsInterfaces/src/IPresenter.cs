/*
 * Two contracts that update data in, or load data into, a given array of title windows.
 */
namespace TitlePluginsInterfaces
{
    public interface IPresenter
    {
        void UpdateData(ITitleWindow[] wnds);
    }

    public interface IDataLoader
    {
        void LoadData(ITitleWindow[] wnds);
    }    
}
