/*
 * Wraps an action and an optional predicate as an ICommand whose parameter is cast to TArgs.
 */
using System;
using System.Windows.Input;

namespace pelsaZo.Framework
{
    public class RelayCommand<TArgs> : ICommand where TArgs : class
    {
        private readonly Action<TArgs> execute;
        private readonly Func<TArgs, bool> canExecute;

        public RelayCommand(Action<TArgs> execute, Func<TArgs, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Without a predicate the command is always executable.
        /// </summary>
        public RelayCommand(Action<TArgs> execute)
        : this(execute, t => true)
        {
        }

        /// <summary>
        /// Subscribers are forwarded to CommandManager.RequerySuggested, so WPF re-asks CanExecute
        /// whenever it requeries; with a null predicate nothing is subscribed.
        /// </summary>
        public event System.EventHandler CanExecuteChanged
        {
            add
            {
                if (canExecute != null)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (canExecute != null)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            // A parameter that is not a TArgs becomes null through as, so the predicate and the
            // action then receive null.
            return this.CanExecute(parameter as TArgs);
        }

        public bool CanExecute(TArgs parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            this.Execute(parameter as TArgs);
        }

        public void Execute(TArgs parameter)
        {
            execute(parameter);
        }
    }
}
