/*
 * Implements ICommand on top of an object-typed execute delegate and an optional predicate.
 * Execute records the call through CommandRecord and then runs the delegate only if CanExecute
 * agrees. CanExecuteChanged is tied to WPF's CommandManager rather than raised by this class.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// 包裝代理命令的ICommand类. 
    /// 该命令本身没有提供附加的事件或行为.　
    /// 被派生类创建出来以提供一些特殊行为
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        private Action<object> _executeMethod;
        /// <summary>
        /// Null means the command can always run.
        /// </summary>
        private Predicate<object> _canExecuteMethod;

        /// <summary>  
        /// 初始化类型的新实例 <see cref="DelegateCommandBase"/>.  
        /// </summary>  
        /// <param name="execute">执行委托.</param>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DelegateCommandBase(Action<object> execute) : this(execute, null)
        {
        }

        /// <summary>  
        /// 初始化类型的新实例 <see cref="DelegateCommandBase"/> 
        /// 支持执行逻辑和可执行逻辑.
        /// </summary>  
        /// <param name="execute">执行委托.</param>  
        /// <param name="canExecute">判断是否可执行的方法委托.</param>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DelegateCommandBase(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(Resource.ExecuteNullExection, Resource.ParameterCanTBeNull);
            }

            _executeMethod = execute;
            _canExecuteMethod = canExecute;
        }

        /// <summary>  
        /// 在执行逻辑或可执行逻辑发生更改时发生
        /// </summary>  
        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries
            // CanExecute on its own, for example after input or focus changes.
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { CommandManager.RequerySuggested += value; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { CommandManager.RequerySuggested -= value; }
        }


        /// <summary>  
        ///  通知<see cref="ICommand"/>这个命令可执行. 
        /// </summary>  
        /// <param name="parameter">执行逻辑方法传输过来的参数.</param>  
        /// <returns>如果命令可执行，则为True,否则为false.</returns>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null || _canExecuteMethod(parameter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void Execute(object parameter)
        {
            // Recorded before the check, so calls blocked by CanExecute are logged too; Target is
            // the delegate's owning object, or null for a static method.
            CommandRecord.AddCommandRecord(_executeMethod?.Target, parameter);
            // Checked again here so that calls made from code, not only from bound controls,
            // respect the predicate.
            if (CanExecute(parameter))
            {
                _executeMethod?.Invoke(parameter);
            }
        }

    }
}
