/*
 * Adapts a delegate to WPF's ICommand so view models can expose button actions with an optional
 * predicate that enables or disables them.
 */
using System;
using System.Diagnostics;

using System.Windows.Input;

namespace MelnoRo
{
    public class RelayCommand : ICommand
    {
        #region Members
        private readonly Action<object> mExecute;
        private readonly Func<bool> mCanExecute;
        #endregion

        #region Constructors
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        { }

        public RelayCommand(Action<object> execute, Func<bool> canExecute)
        {
            // execute is required, while canExecute may be null.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            mExecute = execute;
            mCanExecute = canExecute;
        }
        #endregion

        #region ICommand Members
        [DebuggerStepThrough]
        public Boolean CanExecute(Object parameter)
        {
            // Without a predicate the command is always enabled. The parameter is ignored here but
            // is passed to the action in Execute.
            return (mCanExecute == null) ? true : mCanExecute();
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Only commands with a predicate subscribe to CommandManager.RequerySuggested, so
                // WPF re-queries them when it suggests a requery. Predicate-free commands never
                // raise the event, since their answer never changes.
                if (mCanExecute != null)
                {
                    CommandManager.RequerySuggested += value;
                }
            }

            remove
            {
                if (mCanExecute != null)
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        public void Execute(Object parameter)
        {
            mExecute(parameter);
        }
        #endregion // ICommand Members
    }
}
