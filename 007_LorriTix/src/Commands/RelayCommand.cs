/*
 * Wraps delegates as WPF commands, in a parameterless form and a typed form. Neither raises
 * CanExecuteChanged itself; both rely on CommandManager requerying, which WPF does after input and
 * focus changes.
 */
using System;
using System.Windows.Input;

namespace SLBasketballFIBAReferee.Commands
{
    /// <summary>
    /// ICommand over delegates; without a predicate it can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers subscribe to the global RequerySuggested event, so bound controls re-read
            // CanExecute whenever WPF suggests a requery.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter) => _execute();
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            // A missing execute delegate fails at construction rather than at the first Execute.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// The parameter is cast to T for both the predicate and the action. A parameter that is
        /// not a T throws here.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute((T)parameter);

        public void Execute(object parameter) => _execute((T)parameter);
    }
}
