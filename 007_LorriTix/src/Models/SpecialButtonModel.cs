/*
 * Ties one special button's name to its shortcut and to the processor that runs the command
 * registered under that name.
 */
using SLSportTitler.Models;
using TitlePluginsInterfaces;

namespace SLBasketballFIBAReferee.Models
{
    /// <summary>
    /// One special button: its name (the command it runs in SpecialButtonsProcessor) and its shortcut.
    /// </summary>
    public class SpecialButtonModel : IModelWithShortCut
    {
        private SpecialButtonsProcessor _processor;

        public SpecialButtonModel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ShortCutKey ShortCut { get; private set; } = new ShortCutKey();

        public void SetShortCut(ShortCutKey shortCut)
        {
            // Null is replaced by an empty ShortCutKey, so ShortCut is not null after this call.
            ShortCut = shortCut ?? new ShortCutKey();
        }

        public void SetSpecialButtonProcessor(SpecialButtonsProcessor processor)
        {
            _processor = processor;
        }

        public bool Execute()
        {
            // Returns false until a processor is set, and also whenever Process finds no runnable
            // command.
            return _processor != null && _processor.Process(Name);
        }
    }
}
