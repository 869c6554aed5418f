/*
 * Wraps an asynchronous delegate as a WPF ICommand. Execute records the call, then runs the
 * delegate on a thread-pool task and awaits it, while CanExecute defers to an optional predicate.
 * The two derived classes adapt parameterless and typed delegates to the object-based base
 * signature.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Bribebex.WPF.Core
{
    public abstract class AsyncCommandBase : ICommand
    {
        private readonly Func<object, Task> _execute;
        private readonly Predicate<object> _canExecute;

        protected AsyncCommandBase(Func<object, Task> execute) : this(execute, null) { }

        protected AsyncCommandBase(Func<object, Task> execute, Predicate<object> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute), "不能为空");
            _canExecute = canExecute;
        }

        /// <summary>
        /// Subscribers are forwarded to CommandManager.RequerySuggested, so WPF re-asks CanExecute
        /// on its own input events and no raise method is needed here.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// 执行方法
        /// </summary>
        public async void Execute(object parameter)
        {
            CommandRecord.AddCommandRecord(_execute?.Target, parameter);
            // Task.Run moves the delegate off the calling thread, so UI access inside it must be
            // marshalled back; Execute is async void, so callers cannot await completion.
            if (_execute != null) await Task.Run(async () => await _execute(parameter));
        }

        /// <summary>
        /// 是否可执行
        /// </summary>
        public bool CanExecute(object parameter)
        {
            // A missing predicate means the command is always executable.
            return _canExecute == null || _canExecute(parameter);
        }
    }

    public class AsyncCommand : AsyncCommandBase
    {
        public AsyncCommand(Func<Task> execute) : base(o => execute()) { }

        public AsyncCommand(Func<Task> execute, Func<bool> canExecute) : base(o => execute(), o => canExecute()) { }
    }

    public class AsyncCommand<T> : AsyncCommandBase
    {
        /// <summary>
        /// The parameter is cast to T, so a parameter of another type throws InvalidCastException
        /// when the command runs.
        /// </summary>
        public AsyncCommand(Func<T, Task> execute) : base(o => execute((T)o)) { }

        public AsyncCommand(Func<T, Task> execute, Predicate<T> canExecute) : base(o => execute((T)o), o => canExecute((T)o)) { }
    }
}
