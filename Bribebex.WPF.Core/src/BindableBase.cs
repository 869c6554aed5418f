/*
 * Stores view-model property values in a private dictionary keyed by property name, and raises
 * PropertyChanged only when a value actually changes. Derived classes pass a lambda such as () =>
 * Name to GetValue and SetValue. ConvertPropertyName turns that lambda into the key, GetValue
 * reads the stored value, and each SetValue variant compares, stores, runs an optional callback
 * and then notifies. Nothing is stored until the first effective set, so a property that was never
 * set reads as default(T).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// 实现了INotifyPropertyChanged的基类，Viewmodels继承自这个类
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ConvertPropertyName(LambdaExpression expr)
        {
            //此处如果出现错误，是绑定方法中参输入错误
            var member = expr.Body as MemberExpression;
            // Only a lambda whose body is a member access, like () => Name, gets past here; a
            // method call such as () => GetName() throws.
            if (member == null)
            {
                throw new ArgumentNullException(Resource.PropertyNameError);
            }
            var propertyInfo = member.Member as System.Reflection.PropertyInfo;
            return propertyInfo.Name;
        }

        /// <summary>
        /// Shared by every property of the instance; a key appears only once a value different from
        /// the current one has been set.
        /// </summary>
        private Dictionary<string, object> TempValues = new Dictionary<string, object>();

        /// <summary>
        /// 获取值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private T GetValue<T>(string property)
        {
            object result;
            // A missing key yields default(T), so a first SetValue of 0 on an int property counts
            // as unchanged and does nothing.
            if (TempValues.TryGetValue(property, out result))
            {
                return (T)result;
            }
            return default(T);
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected T GetValue<T>(Expression<Func<T>> property)
        {
            var propertyName = ConvertPropertyName(property);
            return GetValue<T>(propertyName);
        }

        /// <summary>
        /// 设置值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SetValue<T>(Expression<Func<T>> property, T value, Action action = null)
        {
            //之前的值
            var key = ConvertPropertyName(property);
            var originalValue = GetValue<T>(key);

            //如果值改变了，更新key
            if (!object.Equals(originalValue, value))
            {
                // The value is stored before the callback and the event run, so both already read
                // the new value through the getter. Example: Count goes from unset (0) to 5.
                // Because 0 and 5 differ, 5 is stored, the action runs, and then
                // PropertyChanged("Count") fires.
                TempValues[key] = value;
                if (action != null)
                {
                    action();
                }
                OnPropertyChanged(key);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void SetValue<T>(Expression<Func<T>> property, T value, Action<T, T> action)
        {
            //之前的值
            var key = ConvertPropertyName(property);
            var originalValue = GetValue<T>(key);

            //如果值改变了，更新key
            if (!object.Equals(originalValue, value))
            {
                TempValues[key] = value;
                if (action != null)
                {
                    // The callback receives the old and new values; the old value is default(T) if
                    // the property was never set.
                    action(originalValue, value);
                }
                OnPropertyChanged(key);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void AsyncSetValue<T>(Expression<Func<T>> property, T value, Func<Task> action)
        {
            //之前的值
            var key = ConvertPropertyName(property);
            var originalValue = GetValue<T>(key);

            //如果值改变了，更新key
            if (!object.Equals(originalValue, value))
            {
                TempValues[key] = value;
                // Blocks the calling thread until the async action completes; called from the UI
                // thread while the action needs the UI thread, it never returns. An exception
                // from the action is rethrown to this caller.
                Task.Run(async () =>
                {
                    if (action != null)
                    {
                        await action();
                    }
                }).GetAwaiter().GetResult();
                // Raised only after the action has finished; if the action threw, the new value
                // stays stored but no event fires.
                OnPropertyChanged(key);
            }
        }

        /// <summary>
        /// INotifyPropertyChanged接口属性变化事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 触发INotifyPropertyChanged接口事件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnPropertyChanged(string propertyName)
        {
            // Runs the handlers synchronously on the calling thread; with no subscribers nothing
            // happens.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
