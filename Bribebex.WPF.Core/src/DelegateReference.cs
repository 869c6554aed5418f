/*
 * Holds a delegate either strongly or, when keepAlive is false, as a weak reference to its target
 * plus its method and delegate type. In the weak mode, Target rebuilds a fresh delegate on each
 * read until the target object is collected.
 */
using System;
using System.Reflection;

namespace Bribebex.WPF.Core
{
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate @delegate;
        private readonly Type delegateType;
        private readonly MethodInfo method;
        private readonly WeakReference weakReference;

        public DelegateReference(Delegate @delegate, bool keepAlive)
        {
            if (@delegate == null)
                throw new ArgumentNullException(nameof(@delegate));
            // Only one storage mode is filled: keepAlive leaves method and weakReference null,
            // which is harmless because Target then never reaches TryGetDelegate.
            if (keepAlive)
                this.@delegate = @delegate;
            else
            {
                weakReference = new WeakReference(@delegate.Target);
                method = @delegate.Method;
                this.@delegate = null;
                this.delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get { return @delegate ?? TryGetDelegate(); }
        }

        private Delegate TryGetDelegate()
        {
            if (method.IsStatic)
            {
                return Delegate.CreateDelegate(delegateType, null, method);
            }
            var target = weakReference.Target;
            if (target != null)
                return Delegate.CreateDelegate(delegateType, target, method);

            return null;
        }
    }
}
