/*
 * Applies option-market layout settings to a QuaberixQuoteBoard the first time its content is
 * initialized with a MarketMenuItemKey set. When IsExtension is true, it loads the Option category
 * layout from ComponentFieldsConfigOper and applies it through QuaberixQuoteBoardHelper. It then
 * sets the board's key to null and back again so that the board handles its market once more with
 * the new layout in place. The initialization handler removes itself only after a run where the
 * key is present.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Interactivity;
using QUABERIX.Component.Quote;
using QUABERIX.Component.Quote.Common.Model;
using System.Runtime.CompilerServices;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    /// <summary>
    /// 行情加载布局配置
    /// </summary>
    public class LoadXmlSchemaToQuoteTableBehavior : Behavior<QuaberixQuoteBoard>
    {
        // 配置文件路径
        string _layoutXmlPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration/Quote/DefaultLayoutXML.xml");
        /// <summary>
        /// These paths resolve against the application base directory, not the current working
        /// directory.
        /// </summary>
        string _TLayoutXmlPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration/Quote/TDefaultLayoutXML.xml");
        string _OLayoutXmlPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration/Quote/ODefaultLayoutXML.xml");

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.ComponentContentInitialized += OnAssociatedContentLoaded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnAssociatedContentLoaded(object sender, RoutedEventArgs e)
        {
            // The handler stays subscribed on this early return, so the next
            // ComponentContentInitialized tries again.
            if (AssociatedObject.MarketMenuItemKey == null)
                return;
            #region 全局配置
            // Without IsExtension, the board keeps whatever layout it already has.
            if (this.IsExtension)
            {
                // 仅期权加载期权配置
                var eqdDefaultLayout = ComponentFieldsConfigOper.Instance.GetQuoteBoardLayout(QUABERIX.Component.Quote.Common.Model.MarketCategoryType.Option);
                QuaberixQuoteBoardHelper.LoadQuoteBoardLayout(AssociatedObject, eqdDefaultLayout);

                var okey = AssociatedObject.MarketMenuItemKey;
                // Two assignments are needed because giving the key its current value again would
                // not register as a change.
                AssociatedObject.MarketMenuItemKey = null;
                AssociatedObject.MarketMenuItemKey = okey;
            }
            #endregion

            DependencyPropertyDescriptor.FromProperty(ReloadProperty, typeof(LoadXmlSchemaToQuoteTableBehavior)).AddValueChanged(this, delegate { });
            // The handler is removed only after a run with a key present, so the layout is applied
            // once per attachment.
            AssociatedObject.ComponentContentInitialized -= OnAssociatedContentLoaded;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDetaching()
        {
            // Covers detaching before the board ever raised the event with a key set.
            AssociatedObject.ComponentContentInitialized -= OnAssociatedContentLoaded;
            base.OnDetaching();
        }
        /// <summary>
        /// Reload依赖对象
        /// </summary>
        public static readonly DependencyProperty ReloadProperty = DependencyProperty.Register("Reload", typeof(bool), typeof(LoadXmlSchemaToQuoteTableBehavior));
        /// <summary>
        /// 行情重载
        /// </summary>
        public bool Reload
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)GetValue(ReloadProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(ReloadProperty, value); }
        }
        /// <summary>
        /// 是否为期权
        /// </summary>
        public static readonly DependencyProperty IsExtensionProperty =
            DependencyProperty.Register("IsExtension", typeof(bool), typeof(LoadXmlSchemaToQuoteTableBehavior));
        /// <summary>
        /// 是否为期权
        /// </summary>
        public bool IsExtension
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)GetValue(IsExtensionProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(IsExtensionProperty, value); }
        }
        /// <summary>
        /// 是否为期权MRI
        /// </summary>
        public static readonly DependencyProperty IsMRIProperty =
            DependencyProperty.Register("IsMRI", typeof(bool), typeof(LoadXmlSchemaToQuoteTableBehavior));
        /// <summary>
        /// 是否为期权MRI
        /// </summary>
        public bool IsMRI
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (bool)GetValue(IsMRIProperty); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(IsMRIProperty, value); }
        }
    }
}
