/*
 * Wraps a delegate and an optional predicate as a WPF ICommand whose parameter is cast to T.
 * Execute checks CanExecute first and runs the delegate only for a non-null parameter.
 * CanExecuteChanged hooks into CommandManager's global requery only when a predicate exists.
 */
using System;
using System.Windows.Input;

namespace DRANEZA.Common.Commands
{
    /// <summary>
    /// T must be a reference type because the parameter is cast with as, which yields null when the
    /// argument is of another type.
    /// </summary>
    public class RelayCommand<T> : ICommand where T : class
    {
        #region Fields

        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialise RelayCommand
        /// </summary>
        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Initialise RelayCommand
        /// </summary>
        public RelayCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            this._execute = execute;
            if (canExecute != null)
            {
                this._canExecute = canExecute;
            }
        }
        #endregion

        #region AddHandler CommandManager - Events

        /// <summary>
        /// With no predicate CanExecute is always true, so handlers are never attached and the
        /// command never asks to be re-queried.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (this._canExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }

            remove
            {
                if (this._canExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }
        #endregion

        #region ICommand Members

        /// <summary>
        /// Checks if canExecute
        /// </summary>
        public bool CanExecute(object parameter)
        {
            // A parameter that is not a T reaches the predicate as null; e.g. an int 5 passed to a
            // RelayCommand<string> becomes _canExecute(null).
            return this._canExecute == null || this._canExecute(parameter as T);
        }

        /// <summary>
        /// Execute
        /// </summary>
        public virtual void Execute(object parameter)
        {
            // A null parameter makes Execute do nothing, even when no predicate was given.
            if (parameter != null)
            {
                if (this.CanExecute(parameter))
                {
                    if (_execute != null)
                        _execute(parameter as T);
                }
            }
        }
        #endregion
    }
}
