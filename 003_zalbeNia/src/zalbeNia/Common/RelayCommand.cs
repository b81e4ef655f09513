/*
 * ICommand wrappers around delegates, one without a parameter and one typed. CanExecuteChanged
 * fires only when RaiseCanExecuteChanged is called, so bound controls re-check CanExecute only
 * then. Execute itself does not consult the predicate.
 */
using System;
using System.Windows.Input;

namespace zalbeNia
{
    /// <summary>
    /// 命令
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            // A null execute delegate throws at construction; a null predicate means the command
            // can always execute.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute();

        public void Execute(object parameter) => _execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// 带参数的命令
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(Cast(parameter));

        public void Execute(object parameter) => _execute(Cast(parameter));

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// null becomes default(T), e.g. 0 for int, and a value already of type T passes through.
        /// Anything else goes through Convert.ChangeType, so a string "3" with T int becomes 3, and
        /// a value that cannot be converted throws.
        /// </summary>
        private static T Cast(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }
            if (parameter is T t)
            {
                return t;
            }
            return (T)Convert.ChangeType(parameter, typeof(T));
        }
    }
}
