using System;
using System.Windows.Input;

namespace AtenaStudio
{
    /// <summary>
    /// Command that relays its work to delegates; both programs bind their buttons and menus to it.
    /// Without a canExecute delegate the command can always run.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        private event EventHandler _canExecuteChanged;
        private object _lastParameter;
        private bool? _lastCanExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Raised when the WPF command manager requeries, and by RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                _canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                _canExecuteChanged -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            _lastParameter = parameter;
            _lastCanExecute = _canExecute == null || _canExecute(parameter);
            return _lastCanExecute.Value;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Tells the bound controls to ask CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            _canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks CanExecute again with the last parameter the controls passed, and tells them only
        /// when the answer differs from the last one they got.
        /// </summary>
        public void RaiseLastCanExecuteChanged()
        {
            bool? last = _lastCanExecute;
            if (last == null || CanExecute(_lastParameter) != last.Value)
                RaiseCanExecuteChanged();
        }
    }
}
