using System.Collections.Generic;
using System.Windows.Input;

namespace SLBasketballFIBAReferee.Models
{
    /// <summary>
    /// The commands the shown controls register for the special buttons, by button name.
    /// </summary>
    public class SpecialButtonsProcessor
    {
        private readonly Dictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        public void RegisterCommand(string name, ICommand command)
        {
            lock (_commands)
                _commands[name] = command;
        }

        public void UnregisterCommand(string name)
        {
            lock (_commands)
                _commands.Remove(name);
        }

        /// <summary>
        /// Runs the command registered under the name; false when there is none or it can't run.
        /// </summary>
        public bool Process(string name)
        {
            ICommand command;
            lock (_commands)
                _commands.TryGetValue(name, out command);
            if (command == null || !command.CanExecute(null))
                return false;
            command.Execute(null);
            return true;
        }
    }
}
