using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace QUABERIX.Core
{
    /// <summary>
    /// 组件的基类：一个可放进视图的 WPF 控件。模板应用并布局后内容就绪（ComponentContentInitialized），
    /// 可见时激活、隐藏或卸载时停用，派生组件在这些时刻加载或停止数据。
    /// </summary>
    public class ComponentBase : Control, INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        public const string LoggerName = "QUABERIX.Component";

        public static readonly RoutedEvent ComponentContentInitializedEvent =
            EventManager.RegisterRoutedEvent("ComponentContentInitialized", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComponentBase));

        public ComponentBase()
        {
            IsVisibleChanged += (s, e) => UpdateActived();
            Unloaded += (s, e) => UpdateActived();
            Loaded += (s, e) => UpdateActived();
        }

        public event RoutedEventHandler ComponentContentInitialized
        {
            add { AddHandler(ComponentContentInitializedEvent, value); }
            remove { RemoveHandler(ComponentContentInitializedEvent, value); }
        }

        /// <summary>模板已应用，组件内容已就绪</summary>
        public bool IsComponentContentInitialized { get; private set; }

        /// <summary>组件已加载且可见</summary>
        public bool IsActived { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // 等本次布局完成、模板内各控件的模板也已应用后再通知，组件才能在可视树里找到其中的部件
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                IsComponentContentInitialized = true;
                OnComponentContentInitialized(new RoutedEventArgs(ComponentContentInitializedEvent, this));
            }));
        }

        protected virtual void OnComponentContentInitialized(RoutedEventArgs e)
        {
            RaiseEvent(e);
        }

        protected virtual void OnComponentActived(RoutedEventArgs e)
        {
        }

        protected virtual void OnComponentDeactived(RoutedEventArgs e)
        {
        }

        protected T GetValue<T>(Expression<Func<T>> property)
        {
            object value;
            return values.TryGetValue(((MemberExpression)property.Body).Member.Name, out value) ? (T)value : default(T);
        }

        protected void SetValue<T>(Expression<Func<T>> property, T value)
        {
            string name = ((MemberExpression)property.Body).Member.Name;
            object old;
            if (values.TryGetValue(name, out old) && Equals(old, value)) return;
            values[name] = value;
            OnPropertyChanged(name);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void UpdateActived()
        {
            bool actived = IsLoaded && IsVisible;
            if (actived == IsActived) return;
            IsActived = actived;
            if (actived)
            {
                OnComponentActived(new RoutedEventArgs());
            }
            else
            {
                OnComponentDeactived(new RoutedEventArgs());
            }
        }
    }
}
