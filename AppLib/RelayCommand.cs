using System;
using System.Windows.Input;
using NLog;

namespace AppLib
{
    public class RelayCommand : ICommand
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;
        private readonly string _name;

        public RelayCommand(Action<object> execute, string name) : this(execute, null, name)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute, string name)
        {
            _execute = execute;
            _canExecute = canExecute;
            _name = name;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _logger.Debug("command " + _name);
            _execute(parameter);
        }
    }
}
