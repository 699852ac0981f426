using System.Linq;
using SLBasketballFIBAReferee.Models;
using TitlePluginsInterfaces;

namespace ShortCutsHelper.Implementations
{
    /// <summary>
    /// Tells which special button already holds a shortcut, so one key isn't given twice.
    /// </summary>
    public class ShortCutsCombiner
    {
        private readonly SpecialButtonsRepository _repository;

        public ShortCutsCombiner(SpecialButtonsRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// The name of the button holding the shortcut, or an empty string; an empty shortcut is held by none.
        /// </summary>
        public string GetExistingSource(ShortCutKey shortCut)
        {
            if (shortCut == null || shortCut.Key == System.Windows.Input.Key.None)
                return string.Empty;
            return _repository.SpecialButtons.FirstOrDefault(b => b.ShortCut == shortCut)?.Name ?? string.Empty;
        }
    }
}
