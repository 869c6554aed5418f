// Stand-in for DevExpress (DevExpress.Mvvm, DevExpress.Xpf.Core.Commands): commands and the event-argument converter interface.
using System;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public class DelegateCommand : ICommand
    {
        readonly Action execute;

        public DelegateCommand(Action execute) { this.execute = execute; }

        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute();
    }
}

namespace DevExpress.Xpf.Core.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        readonly Action<T> execute;

        public DelegateCommand(Action<T> execute) { this.execute = execute; }

        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute((T)parameter);
    }
}

namespace DevExpress.Mvvm.UI
{
    /// <summary>Turns an event's arguments into the parameter of the command that the event runs.</summary>
    public interface IEventArgsConverter
    {
        object Convert(object sender, object args);
    }
}
