/*
 * Adapts typed or parameterless delegates to DelegateCommandBase, which works with object
 * parameters. The non-generic command ignores the command parameter, while the generic one casts
 * it to T before calling execute or canExecute.
 */
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// 命令类
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        /// <summary>  
        /// 初始化类型的新实例<see cref="DelegateCommand"/>.  
        /// </summary>  
        /// <param name="execute">执行委托.</param>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateCommand([NonNull] Action execute) : base(o => execute.Invoke())
        {

        }
        /// <summary>  
        /// 初始化类型的新实例<see cref="DelegateCommand"/>.  
        /// </summary>  
        /// <param name="execute">执行委托.</param>  
        /// <param name="canExecute">判断是否可执行的方法委托.</param>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateCommand([NonNull] Action execute, Func<bool> canExecute)
              : base(o => execute.Invoke(), o => canExecute())
        {
            // The base only sees the wrapping lambda, which is never null, so a null execute is
            // rejected here rather than by the base.
            if (execute == null)
            {
                throw new ArgumentNullException(Resource.ExecuteNullExection, Resource.ParameterCanTBeNull);
            }
        }
    }

    /// <summary>
    /// 命令类（泛型）
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        /// <summary>  
        /// 初始化类型的新实例<see cref="DelegateCommand{T}"/>.  
        /// </summary>  
        /// <param name="execute">执行委托.</param>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateCommand([NonNull] Action<T> execute) : base(o => execute.Invoke((T)o))
        {

        }
        /// <summary>  
        /// 初始化类型的新实例<see cref="DelegateCommand{T}"/>.  
        /// </summary>  
        /// <param name="execute">执行委托.</param>  
        /// <param name="canExecute">判断是否可执行的方法委托.</param>  
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DelegateCommand([NonNull] Action<T> execute, Predicate<T> canExecute)
             : base(o => execute.Invoke(o == null ? default(T) : (T)o), o => canExecute(o == null ? default(T) : (T)o))
        {
            // Same check as in the non-generic command. In this overload a null command parameter
            // becomes default(T) for both delegates, so with T = int a binding that passes null
            // executes with 0.
            if (execute == null)
            {
                throw new ArgumentNullException(Resource.ExecuteNullExection, Resource.ParameterCanTBeNull);
            }
        }
    }
}
