using TitlePluginsInterfaces;

namespace SLSportTitler.Models
{
    /// <summary>
    /// A model that carries one shortcut, edited by ShortCutConfigViewModel.
    /// </summary>
    public interface IModelWithShortCut
    {
        string Name { get; }
        ShortCutKey ShortCut { get; }
        void SetShortCut(ShortCutKey shortCut);
    }
}
