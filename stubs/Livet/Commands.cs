// Stand-in for the Livet MVVM library: ViewModelCommand and ListenerCommand<T>.
using System;
using System.Windows.Input;

namespace Livet.Commands
{
    public class ViewModelCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public ViewModelCommand(Action execute)
            : this(execute, null)
        {
        }

        public ViewModelCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }
            // Posted to the UI thread once the application has set it: MailVM raises this from inside its own
            // can-execute method, which a bound button would otherwise re-enter at once.
            var dispatcher = DispatcherHelper.UIDispatcher;
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(new Action(() => handler(this, EventArgs.Empty)));
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class ListenerCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        public ListenerCommand(Action<T> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute((T)parameter);
        }
    }
}
