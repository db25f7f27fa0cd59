using System;
using System.Windows.Input;

namespace WelriVik.ViewModels
{
    /// <summary>
    /// RelayCommand implementation for ICommand
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        /// <summary>
        /// A null value means the command can always execute.
        /// </summary>
        private readonly Func<bool>? _canExecute;

        public RelayCommand(Action execute, Func<bool>? canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler? CanExecuteChanged;

        public bool CanExecute(object? parameter)
        {
            // Default to CanExecute if no underlying check function given (standard MVVM)
            return _canExecute == null || _canExecute();
        }

        /// <summary>
        /// The parameter is ignored; the stored action takes no arguments.
        /// </summary>
        public void Execute(object? parameter)
        {
            _execute();
        }
    }
}
