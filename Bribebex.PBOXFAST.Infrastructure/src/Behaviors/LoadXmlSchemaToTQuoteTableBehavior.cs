/*
 * Loads the T-type quote board layout from a JSON file under the application base directory once
 * the QuaberixQuoteTBoard raises ComponentInitialized. It then reloads the same file whenever the
 * TReload dependency property changes value. The reload listener is registered only after the
 * first load, so toggling TReload before initialization has no effect. OnDetaching removes both
 * subscriptions.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Interactivity;
using QUABERIX.Component.Quote;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    /// <summary>
    /// T型报价界面加载json格式布局配置
    /// </summary>
    public class LoadXmlSchemaToTQuoteTableBehavior : Behavior<QuaberixQuoteTBoard>
    {
        // 配置文件路径
        string _layoutXmlPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration/Quote/TDefaultLayout.json");

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ComponentInitialized += OnAssociatedContentLoaded;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDetaching()
        {
            // Both removals are harmless when the matching subscription was never added or was
            // already removed.
            AssociatedObject.ComponentInitialized -= OnAssociatedContentLoaded;
            DependencyPropertyDescriptor.FromProperty(ReloadProperty, typeof(LoadXmlSchemaToTQuoteTableBehavior)).RemoveValueChanged(this, OnAssociatedObjectValueChanged);
            base.OnDetaching();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAssociatedContentLoaded(object sender, RoutedEventArgs e)
        {
            // The layout is applied first and only then is the TReload listener added, so the
            // first load cannot be followed by a reload from an earlier toggle.
            QuaberixQuoteBoardHelper.LoadXmlSchemaToQuoteTable(_layoutXmlPath, AssociatedObject,true);
            DependencyPropertyDescriptor.FromProperty(ReloadProperty, typeof(LoadXmlSchemaToTQuoteTableBehavior)).AddValueChanged(this, OnAssociatedObjectValueChanged);
            // Unsubscribing makes the initial load run once per attachment.
            AssociatedObject.ComponentInitialized -= OnAssociatedContentLoaded;
        }
        /// <summary>
        /// 重载属性改变时刷新T型报价表布局
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnAssociatedObjectValueChanged(object sender, EventArgs e)
        {
            // Any change of TReload's value reloads, so a view model reloads by flipping the bool;
            // setting the same value again does nothing.
            QuaberixQuoteBoardHelper.LoadXmlSchemaToQuoteTable(_layoutXmlPath, AssociatedObject,true);
        }
        /// <summary>
        /// Reload依赖对象
        /// </summary>
        public static readonly DependencyProperty ReloadProperty = DependencyProperty.Register("TReload", typeof(bool), typeof(LoadXmlSchemaToTQuoteTableBehavior));
        /// <summary>
        /// T型报价加载
        /// </summary>
        public bool TReload
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)GetValue(ReloadProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(ReloadProperty, value); }
        }
    }
}
