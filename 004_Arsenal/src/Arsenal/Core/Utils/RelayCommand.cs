using System;
using System.Windows.Input;

namespace Arsenal.Core.Utils
{
    /// <summary>
    /// Command that hands its parameter to the given action. It can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        readonly Action<object> mExecute;

        public RelayCommand(Action<object> execute)
        {
            mExecute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            mExecute(parameter);
        }
    }
}
