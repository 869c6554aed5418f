namespace Bribebex.PTrade.SystemSetting.Selectors
{
    #region using

    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Bribebex.Core;

    #endregion

    /// <summary>
    ///     自定义DataTemplateSelector类
    ///     <remarks>如果TabItem包含子TabItem则使用CTabContentTemplate选择TabControl模版显示否则使用CTabItemContentTemplate选择TabItem模版显示</remarks>
    /// </summary>
    public class CTabSelector : DataTemplateSelector
    {
        /// <summary>
        ///     CTabSelector模版
        /// </summary>
        public DataTemplate CTabContentTemplate { get; set; }

        /// <summary>
        ///     CTabItemSelector模版
        /// </summary>
        public DataTemplate CTabItemContentTemplate { get; set; }

        /// <summary>
        ///     当派生类中被重写时，返回基于自定义逻辑的 DataTemplate。
        /// </summary>
        /// <param name="item">要为其选择模板的数据对象。</param>
        /// <param name="container">内容。</param>
        /// <returns>返回 DataTemplate 或 null。如果未返回任何模板，还会返回默认值：null。</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // This cast throws if the item is not a ConfigItem, including a null item.
            var configItem = (ConfigItem) item;

            // An item with child items gets CTabContentTemplate (a tab control of its children) and
            // one with none gets CTabItemContentTemplate, as the class summary says.
            if (configItem.Items.Count() > 0)
            {
                return this.CTabContentTemplate;
            }

            return this.CTabItemContentTemplate;
        }
    }
}
