/*
 * Static service locator with three replaceable delegates that resolve one instance, resolve all
 * instances, or fill in an existing object; the generic helpers only call these delegates and cast
 * the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// 简易依赖注入容器
    /// </summary>
    public static class IoC
    {
        /// <summary>
        /// Each hook throws until a bootstrapper assigns its own resolver, as
        /// BootstrapperBase.Start does.
        /// </summary>
        public static Func<Type, string, object> GetInstance = delegate
        {
            throw new InvalidOperationException(Resource.IOCInvalid);
        };
        public static Func<Type, IEnumerable<object>> GetAllInstances = delegate
        {
            throw new InvalidOperationException(Resource.IOCInvalid);
        };
        public static Action<object> BuildUp = delegate
        {
            throw new InvalidOperationException(Resource.IOCInvalid);
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Get<T>(string key = null)
        {
            // The cast fails if the resolver returns an object that is not a T.
            return (T)GetInstance(typeof(T), key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> GetAll<T>()
        {
            return GetAllInstances(typeof(T)).Cast<T>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<T> GetAll<T, TService>()
        {
            // Resolves by TService but casts each result to T; Cast is lazy, so a mismatch shows
            // only during enumeration.
            return GetAllInstances(typeof(TService)).Cast<T>();
        }
    }
}
